/*
 * Shows a small top-most window with a marquee progress bar and a cancel button, and holds flags
 * that other code reads or sets while work runs. KeepRunning, IsPaused and Caption are plain
 * stored values that the form itself never acts on; the cancel button sets IsCancelRequested,
 * clears KeepRunning and closes the window with a Cancel result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PritaVan
{
    internal class ProgressDialog : Form
    {
        private bool isCancelRequested;

        private bool keepRunning;

        private bool isPaused;

        private bool hasShown;

        private IContainer components;

        private ProgressBar progressBar;

        private Button cancelButton;

        private string caption = "";

        internal ProgressDialog(string title)
        {
            // This must run before the title line below, because that format reads this.Text,
            // which InitializeComponent sets.
            this.InitializeComponent();
            Icon = Program.Icon;
            this.Text = string.Format(ResourceStrings.LookupString(9357), this.Text, title);
        }

        private void OnShown(object sender, EventArgs e)
        {
            // Only this handler sets the flag, and nothing here clears it again.
            this.hasShown = true;
        }

        internal bool HasShown
        {
            get
            {
                return this.hasShown;
            }
        }

        internal bool IsCancelRequested
        {
            get
            {
                return this.isCancelRequested;
            }
        }

        internal bool KeepRunning
        {
            get
            {
                return this.keepRunning;
            }
            set
            {
                this.keepRunning = value;
            }
        }

        internal bool IsPaused
        {
            get
            {
                return this.isPaused;
            }
            set
            {
                this.isPaused = value;
            }
        }

        internal string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Both flags change, so a reader of either one afterward sees the stop.
            this.isCancelRequested = true;
            this.keepRunning = false;
            this.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // The components field is never assigned here, so it may still be null.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.progressBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.progressBar.BackColor = SystemColors.Control;
            this.progressBar.ForeColor = Color.Green;
            this.progressBar.Location = new Point(12, 15);
            this.progressBar.MarqueeAnimationSpeed = 20;
            this.progressBar.Name = ResourceStrings.LookupString(9024);
            this.progressBar.Size = new Size(308, 23);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 0;
            this.cancelButton.AutoSize = true;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(129, 57);
            this.cancelButton.Name = ResourceStrings.LookupString(638);
            this.cancelButton.Size = new Size(75, 26);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = ResourceStrings.LookupString(599);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(332, 94);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.progressBar);
            this.Font = new Font(ResourceStrings.LookupString(7775), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ResourceStrings.LookupString(9386);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = ResourceStrings.LookupString(9403);
            this.TopMost = true;
            this.Shown += new EventHandler(this.OnShown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
