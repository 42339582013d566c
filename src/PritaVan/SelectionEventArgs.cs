using System;

namespace PritaVan
{
    /// <summary>
    /// Carries the slider value and its dragging state from SelectionHost clicks.
    /// </summary>
    internal class SelectionEventArgs:EventArgs
    {
        int buttonId;
        bool ctrlPressed;


        internal SelectionEventArgs(int b, bool c)
        {
            this.buttonId = b;
            this.ctrlPressed = c;
        }
                
        internal int Index
        {
            get { return buttonId; }
        }

        /// <summary>
        /// Returns the second constructor argument, which SelectionHost fills from IsDragging.
        /// </summary>
        internal bool IsSelected
        {
            get { return ctrlPressed; }
        }
    }
}
