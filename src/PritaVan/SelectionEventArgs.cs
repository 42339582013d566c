/*
 * Carries a selected index and whether it came from an in-progress drag; both are set once at
 * construction and exposed read-only.
 */
using System;

namespace PritaVan
{
    internal class SelectionEventArgs:EventArgs
    {
        int index;
        bool isDragging;


        internal SelectionEventArgs(int index, bool isDragging)
        {
            this.index = index;
            this.isDragging = isDragging;
        }
                
        internal int Index
        {
            get { return index; }
        }

        internal bool IsDragging
        {
            get { return isDragging; }
        }
    }
}
