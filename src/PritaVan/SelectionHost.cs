using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PritaVan
{
    /// <summary>
    /// Wraps a SliderControl so it can be placed on a ToolStrip and forwards its clicks as
    /// SelectionEventArgs.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    internal class SelectionHost : ToolStripControlHost
    {
        private SliderControl btns;
        internal event EventHandler<SelectionEventArgs> ButtonClick;
        private IContainer components = null;

        /// <summary>
        /// The base constructor stores the new slider as Control, so the cast below always
        /// succeeds.
        /// </summary>
        internal SelectionHost() : base(new SliderControl())
        {
            InitializeComponent();
            btns = (SliderControl)Control;
            // Background transparency is applied on Load rather than here, once the slider has
            // loaded.
            btns.Load += btns_Load;
        }

        private void btns_Load(object sender, EventArgs e)
        {
            btns.MakeBackgroundTransparent();
        }

        internal SliderControl MyButtons
        {
            get { return btns; }
        }

        /// <summary>
        /// The host calls this for the hosted control; subscribing here keeps the click forwarding
        /// paired with the unsubscribe below.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control control)
        {
            SliderControl buttons = (SliderControl)control;
            buttons.ValueChanged += buttons_ButtonClick;
            base.OnSubscribeControlEvents(control);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            SliderControl buttons = (SliderControl)control;
            buttons.ValueChanged -= buttons_ButtonClick;
            base.OnUnsubscribeControlEvents(control);
        }

        void buttons_ButtonClick(object sender, MouseEventArgs e)
        {
            // Reads Value and IsDragging from the slider at click time, not from the mouse
            // arguments.
            int buttonId = btns.Value;
            if (ButtonClick != null) ButtonClick(sender, new SelectionEventArgs(buttonId, btns.IsDragging));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (!(components == null))
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            //
            // SelectionHost
            //
            components = new System.ComponentModel.Container();
        }
    }
}
