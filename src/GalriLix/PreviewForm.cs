/*
 * Displays HTML in a dialog that fits its height to the content. The constructor builds the
 * controls, sets the icon and title, and has _SetContent store the final HTML. On Load the browser
 * navigates to a resource address. On Shown the stored HTML is written into a new document, and
 * _AdjustSizeAndLocation sets the form height to the body's scroll height, capped at
 * _MaximumHeight, and shifts the form so its vertical centre stays roughly in place.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Threading;

namespace GalriLix
{
    ///<summary>Window that shows HTML content in a browser control.</summary>
    internal class PreviewForm : Form
    {
        #region Constructors -----------------------------------------------------------------------

        ///<summary>Initializes a new instance of the <see cref="PreviewForm"/> class.</summary>
        internal PreviewForm(string applicationName, Icon applicationIcon, string key,
            string value, string content)
        {
            _InitializeComponent();

            Icon = applicationIcon;
            Text = applicationName + ResourceStrings.LookupString(2567);
            _SetContent(key, value, content);
        }

        #endregion

        #region Internal Fields --------------------------------------------------------------------

        private static readonly string _Template = ResourceStrings.LookupString(2662);
        private static readonly string _EmptyContent = ResourceStrings.LookupString(2818);

        private string _Content;
        private int _MaximumHeight = 600;

        ///<summary>Gets the content shown when no usable content is given.</summary>
        internal static string DefaultContent
        {
            get { return _EmptyContent; }
        }

        #endregion

        #region Private Methods --------------------------------------------------------------------

        private void _BrowserLoad(object sender, EventArgs e)
        {
            _Browser.Navigate(ResourceStrings.LookupString(2617));
        }

        private void _DialogShown(object sender, EventArgs e)
        {
            // Replaces whatever the Load navigation produced with the stored HTML.
            var htmlDocument = _Browser.Document.OpenNew(false);
            htmlDocument.Write(_Content);

            // With scroll bars off, the sizing loop ends after one pass when the content fits;
            // scroll bars come back on only when the content reaches the maximum height.
            _Browser.ScrollBarsEnabled = false;
            SuspendLayout();

            // If the written text is not yet reported back, the code waits a quarter second once
            // before measuring and does not check again.
            if (_Browser.DocumentText != _Content)
            {
                Thread.Sleep(250);
            }
            _AdjustSizeAndLocation();
            ResumeLayout(true);
        }

        private void _SetContent(string key,
            string value, string content)
        {
            // Content that is empty or lacks the resource marker is replaced by the default text.
            var contentIsUsable = !string.IsNullOrEmpty(content) &&
                content.Contains(ResourceStrings.LookupString(2613));

            if (contentIsUsable)
            {
                var valueIsEmpty = string.IsNullOrEmpty(value);
                if (!valueIsEmpty)
                {
                    content = SharedHelpers.ExtractXmlValue(content, key,
                        value.Replace(ResourceStrings.LookupString(2594), ResourceStrings.LookupString(7520)));
                }
            }
            else
            {
                content = _EmptyContent;
            }

            // string.Format needs the template's placeholder, and any literal braces in the
            // template must be doubled.
            _Content = string.Format(_Template, content);
        }

        private void _AdjustSizeAndLocation()
        {
            var actualHeight = Height;
            var browserHeightLast = _Browser.Height;
            // This is the height of everything besides the browser: a form 150 tall with a browser
            // 60 tall gives 90, so content 300 tall yields a form 390 tall.
            var scrollDelta = actualHeight - browserHeightLast;
            var browserHeight = _MaximumHeight;

            // browserHeight starts at the maximum, so the loop body always runs at least once.
            while (browserHeight == _MaximumHeight ||
                _Browser.ScrollBarsEnabled)
            {
                // Without a body there is nothing to measure, so the size is left as it is.
                if (_Browser.Document.Body == null)
                {
                    return;
                }

                var scrollRectangle = _Browser.Document.Body.ScrollRectangle;

                browserHeight = scrollRectangle.Height;
                if (browserHeight >= _MaximumHeight)
                {
                    Height = _MaximumHeight;

                    var thisLocation = Location;
                    // The form moves up by half its growth to keep its centre: growing from 150 to
                    // 600 shifts Y by -225.
                    Location = new Point(thisLocation.X,
                        thisLocation.Y + ((actualHeight -
                        _MaximumHeight) / 2));

                    PerformLayout();
                    _Browser.ScrollBarsEnabled = true;
                    return;
                }

                Height = browserHeight + scrollDelta;

                var thisLocationNext = Location;
                // Half the height change, rounded toward zero, keeps the centre: going from a
                // browser 60 tall to content 300 tall shifts Y by -120.
                Location = new Point(thisLocationNext.X,
                    thisLocationNext.Y + ((browserHeightLast -
                    browserHeight) / 2));

                PerformLayout();
            }
        }

        private void _OkayButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The Load and Shown handlers are wired here; the Manual start position means the form
        /// opens at whatever Location it holds.
        /// </summary>
        private void _InitializeComponent()
        {
            this._okayButton = new System.Windows.Forms.Button();
            this._Browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            //
            // _Browser
            //
            this._Browser.AllowNavigation = false;
            this._Browser.AllowWebBrowserDrop = false;
            this._Browser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._Browser.IsWebBrowserContextMenuEnabled = false;
            this._Browser.Location = new System.Drawing.Point(0, 0);
            this._Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this._Browser.Name = ResourceStrings.LookupString(2637);
            this._Browser.ScriptErrorsSuppressed = true;
            this._Browser.Size = new System.Drawing.Size(584, 60);
            this._Browser.TabIndex = 0;
            this._Browser.TabStop = false;
            this._Browser.WebBrowserShortcutsEnabled = false;
            //
            // _okayButton
            //
            this._okayButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._okayButton.BackColor = System.Drawing.SystemColors.Control;
            this._okayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okayButton.ImageKey = ResourceStrings.LookupString(2593);
            this._okayButton.Location = new System.Drawing.Point(252, 71);
            this._okayButton.Name = ResourceStrings.LookupString(2667);
            this._okayButton.Size = new System.Drawing.Size(80, 27);
            this._okayButton.TabIndex = 1;
            this._okayButton.Text = ResourceStrings.LookupString(2680);
            this._okayButton.UseVisualStyleBackColor = true;
            this._okayButton.Click += _OkayButtonClick;
            //
            // PreviewForm
            //
            this.AcceptButton = this._okayButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(584, 110);
            this.Controls.Add(this._okayButton);
            this.Controls.Add(this._Browser);
            this.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(200, 100);
            this.Name = ResourceStrings.LookupString(2674);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = ResourceStrings.LookupString(2648);
            this.TopMost = true;
            this.Load += _BrowserLoad;
            Shown += _DialogShown;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button _okayButton;
        private System.Windows.Forms.WebBrowser _Browser;

        #endregion
    }
}
