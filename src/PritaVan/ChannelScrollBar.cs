using System;
using System.Windows.Forms;

namespace PritaVan
{
    /// <summary>
    /// The album view's vertical scroll bar. Its position runs from Minimum to Maximum less the
    /// viewport's height; setting Value clamps to that range and raises Scroll, so the view
    /// follows.
    /// </summary>
    internal class ChannelScrollBar : VScrollBar
    {
        private int viewportSize;

        /// <summary>
        /// The visible part of the scrolled content; it is also the bar's page step.
        /// </summary>
        internal int ViewportSize
        {
            get { return viewportSize; }
            set
            {
                viewportSize = value;
                LargeChange = Math.Max(1, value);
            }
        }

        internal new int Value
        {
            get { return base.Value; }
            set
            {
                int position = Math.Max(Minimum, Math.Min(value, Maximum - viewportSize));
                base.Value = position;
                OnScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, position));
            }
        }

        /// <summary>
        /// Back to the top with nothing to scroll, for content that fits.
        /// </summary>
        internal void Reset()
        {
            Maximum = Minimum;
            ViewportSize = 0;
            Value = Minimum;
        }
    }
}
