/*
 * Hosts a SliderControl inside a ToolStrip and relays its value changes as SelectionEventArgs,
 * pairing the slider's current Value with its IsDragging flag. The subscribe and unsubscribe
 * overrides attach and detach the handler on the hosted slider's ValueChanged event, and the
 * slider's Load event makes its background transparent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PritaVan
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    internal class SelectionHost : ToolStripControlHost
    {
        private SliderControl slider;
        internal event EventHandler<SelectionEventArgs> ValueChanged;
        private IContainer components = null;

        internal SelectionHost() : base(new SliderControl())
        {
            InitializeComponent();
            // The base constructor already holds the new SliderControl as Control; casting it
            // keeps a typed reference without creating a second slider.
            slider = (SliderControl)Control;
            slider.Load += slider_Load;
        }

        private void slider_Load(object sender, EventArgs e)
        {
            slider.MakeBackgroundTransparent();
        }

        internal SliderControl Slider
        {
            get { return slider; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            SliderControl hostedSlider = (SliderControl)control;
            hostedSlider.ValueChanged += slider_ValueChanged;
            base.OnSubscribeControlEvents(control);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            SliderControl hostedSlider = (SliderControl)control;
            hostedSlider.ValueChanged -= slider_ValueChanged;
            base.OnUnsubscribeControlEvents(control);
        }

        /// <summary>
        /// Reads Value from the stored slider rather than the event args and forwards the original
        /// sender; nothing is raised when there are no subscribers.
        /// </summary>
        void slider_ValueChanged(object sender, MouseEventArgs e)
        {
            int value = slider.Value;
            if (ValueChanged != null) ValueChanged(sender, new SelectionEventArgs(value, slider.IsDragging));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// The finally block makes sure the base host is disposed even if disposing components
        /// throws.
        /// </summary>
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
