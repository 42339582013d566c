/*
 * A progress display for a long operation, made of a bar, a stage label, a detail label and a
 * blinking radio-button indicator. SetProgress, SetDetail and SetStage can be called from any
 * thread: each one calls itself again through Invoke on the UI thread before it touches controls.
 * SetProgress restarts the blink timer, and its tick handler alternates the indicator between a
 * short checked phase and a long unchecked phase. Hovering the panel or its labels, bar or
 * indicator shows a wait cursor, which is restored on leave.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace PritaVan
{
    internal partial class ProgressPanel : UserControl
    {
        private string m_TextOperatingOn = ResourceStrings.LookupString(9155);
        private string m_TextAlbumTitle;
        private Cursor m_CursorInsideParent;
        private bool m_IsRunning;

        public ProgressPanel(string text)
        {
            InitializeComponent();

            m_TextAlbumTitle = text;
        }

        private void OnPanelLoad(object sender, EventArgs e)
        {
            this.Anchor = AnchorStyles.None;
        }

        /// <summary>
        /// Width is the parent's width minus the vertical scroll bar width and 2 pixels, clamped
        /// between the minimum and maximum widths (400 and 680 as set in the designer). For
        /// example, a 500-pixel parent with a 17-pixel scroll bar gives 481. A 300-pixel parent
        /// gives 281, which is raised to 400.
        /// </summary>
        internal void FitToPanel(Panel panelParent)
        {
            int iMaximizedWidth = panelParent.Width - SystemInformation.VerticalScrollBarWidth - 2;

            Size size = this.MaximumSize;
            int iWidthMax = size.Width;

            size = this.MinimumSize;
            int iWidthMin = size.Width;

            int iCalcWidth;

            if (iMaximizedWidth <= iWidthMin)
            {
                // If our panel is smaller than or equal to our minimum, set min regardless of what we say
                iCalcWidth = iWidthMin;
            }
            else
            {
                // It's above the minimum, so check if it's above maximum
                iCalcWidth = Math.Min(iMaximizedWidth, iWidthMax);
            }


            this.Width = iCalcWidth;
        }

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        internal bool IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                m_IsRunning = value;
            }
        }

        internal void ApplyColors(Color barColor, Color barBackgroundColor, Color textColorLeft, Color textColorRight)
        {
            m_LabelCurrentProcess.BackColor = textColorRight;
            m_ProgressBarFormulateProgress.BarColor = barColor;
            m_ProgressBarFormulateProgress.BarBackgroundColor = barBackgroundColor;
            m_ProgressBarFormulateProgress.TextColorBarLeft = textColorLeft;
            m_ProgressBarFormulateProgress.TextColorBarRight = textColorRight;
        }

        const int m_IntervalShortMs = 300;
        const int m_IntervalLongMs = 700;

        internal void SetProgress(float percentDone)
        {
            // We're only going to update progress in steps, so figure out which step we display
            int displaySegment;

            // Invoke blocks the calling thread until the UI-thread call has finished, and this
            // branch then returns without updating anything itself.
            if (this.InvokeRequired)
            {
                PercentHandler handler = new PercentHandler(SetProgress);
                this.Invoke(handler, new object[] { percentDone });
            }
            else
            {
                string formatString = "000.0";
                
                double percent = Math.Min(percentDone, 100.0);

                // The percentage is capped at 100 and scaled to tenths with rounding, matching the
                // bar's Maximum of 1000. For example, 42.37 gives (42.37 + 0.05) * 10 = 424.2,
                // which becomes 424, and 100 gives 1000.
                displaySegment = (int)((percent + 0.05f) * 10);

                m_TimerBlink.Enabled = false;

                // At zero progress the blink cycle restarts in its short, checked phase.
                if (displaySegment == 0)
                {
                    m_TimerBlink.Interval = m_IntervalShortMs;
                    m_RadioBlink.Checked = true;
                }

                m_ProgressBarFormulateProgress.Value = displaySegment;

                // Segments 1 to 10 use two integer digits and all others use three. For example,
                // 0.5 gives "00.5 %" and 42.37 gives "042.4 %".
                if (displaySegment > 0 && displaySegment <= 10)
                {
                    formatString = "00.0";
                }

                m_ProgressBarFormulateProgress.OverlayText = percent.ToString(formatString) + " %";

                m_ProgressBarFormulateProgress.Refresh();
                this.Refresh();
                // The sleep runs on the UI thread after repainting. Callers on other threads wait
                // inside Invoke, so each update costs them at least 150 ms.
                System.Threading.Thread.Sleep(150);

                // Re-enabling the timer restarts its current interval, counting from this update.
                m_TimerBlink.Enabled = true;
            }
        }

        internal void SetDetail(string strCurrentProcess)
        {
            if (this.InvokeRequired)
            {
                StatusTextHandler handler = new StatusTextHandler(SetDetail);
                this.Invoke(handler, new object[] { strCurrentProcess });
            }
            else
            {
                // The looked-up string acts as a composite format, with the album title as
                // argument 0 and the detail text as argument 1. Update repaints the label at once,
                // without waiting for the message loop.
                m_LabelCurrentProcess.Text = String.Format(m_TextOperatingOn, m_TextAlbumTitle, strCurrentProcess);
                m_LabelCurrentProcess.Update();
            }
        }

        internal void SetStage(string text)
        {
            if (this.InvokeRequired)
            {
                StatusTextHandler handler = new StatusTextHandler(SetStage);
                this.Invoke(handler, new object[] { text });
            }
            else
            {
                m_LabelFormulateState.Text = text;
                m_LabelFormulateState.Refresh();
            }
        }

        void OnBlinkTimerTick(object sender, EventArgs e)
        {
            m_TimerBlink.Enabled = false;
            // The interval doubles as the phase state. A short interval means the indicator was
            // checked, so the tick clears it for 700 ms; otherwise the tick sets it for 300 ms.
            if (m_TimerBlink.Interval == m_IntervalShortMs)
            {
                m_RadioBlink.Checked = false;
                m_TimerBlink.Interval = m_IntervalLongMs;
            }
            else
            {
                m_RadioBlink.Checked = true;
                m_TimerBlink.Interval = m_IntervalShortMs;
            }
            m_TimerBlink.Enabled = true;
        }

        private void OnLabelMouseEnter(object sender, EventArgs e)
        {
            // The cursor is saved on every enter, and OnLabelMouseLeave puts the saved one back.
            m_CursorInsideParent = Cursor;
            Cursor = Cursors.WaitCursor;
        }

        private void OnLabelMouseLeave(object sender, EventArgs e)
        {
            Cursor = m_CursorInsideParent;
        }

        private delegate void StatusTextHandler(string parameter);
        private delegate void PercentHandler(float percentDone);
    }
}
