/*
 * Shows an about box: a read-only text box holds the notes from the album settings, and a label
 * shows the trial status. When the form is shown, those notes go to the clipboard. Clicking them
 * opens them as an http address, the link label opens a fixed web page, and the feedback button
 * opens a mail message that carries the settings caption.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PritaVan
{
    class AboutForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Settings caption, kept only so it can be placed in the feedback mail body.
        /// </summary>
        private string version = String.Empty;
        private TextBox linkTextBox = new TextBox();
        private Label versionLabel = new Label();
        private Button closeButton = new Button();
        private GroupBox copyGroupBox = new GroupBox();
        private Button feedbackButton = new Button();
        private LinkLabel websiteLink = new LinkLabel();

        internal AboutForm(AlbumItemList items)
        {
            InitializeComponent();
            linkTextBox.Text = items.Settings.Notes;
            version = items.Settings.Caption;
            Icon = Program.Icon;
        }

        private void AboutForm_Load(Object sender,
            EventArgs e)
        {
            // The designer text holds a {0} slot for the trial status, and the AutoSize label is
            // then centred by its new width; e.g. form width 421 and label width 247 give x = 87.
            versionLabel.Text = String.Format(versionLabel.Text, Program.TrialStatusText);
            versionLabel.Location = new Point((Width - versionLabel.Width) / 2, versionLabel.Location.Y);
        }

        private void AboutForm_Shown(Object sender,
            EventArgs e)
        {
            Clipboard.SetText(linkTextBox.Text, TextDataFormat.Text);
        }

        private void LinkTextBox_Click(Object sender,
            EventArgs e)
        {
            // The notes are read as an address without a scheme, so text that does not form a
            // valid URI makes the Uri constructor throw.
            var uri = new
                Uri("http://" + linkTextBox.Text);
            GalriLix.SharedHelpers.OpenInBrowser(this, uri);
        }

        private void WebsiteLink_LinkClicked(Object sender,
            LinkLabelLinkClickedEventArgs e)
        {
            string url = "https://paypal.me/SampleAuthor";
            GalriLix.SharedHelpers.OpenInBrowser(this, new Uri(url));
        }

        private void FeedbackButton_Click(Object sender,
            EventArgs e)
        {
            // Subject and body are already percent-encoded, and %0A%0A ends the body with two line
            // breaks after the version text.
            GalriLix.SharedHelpers.OpenInBrowser(this, new Uri(
                "mailto:feedback@mail.example" +
                String.Format(
                "?subject=PritaVan%20Feedback" +
                "&body=I%27m%20running%20PritaVan%20{0}%0A%0A",
                version)));
        }

        private void WebsiteLink_MouseEnter(Object sender,
            System.EventArgs e)
        {
            websiteLink.Cursor = Cursors.Hand;
        }

        private void WebsiteLink_MouseLeave(Object sender,
            System.EventArgs e)
        {
            websiteLink.Cursor = Cursors.Arrow;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            versionLabel = new Label();
            copyGroupBox.SuspendLayout();
            this.SuspendLayout();

            #region <versionLabel>
            versionLabel.Anchor = AnchorStyles.Top;
            versionLabel.AutoSize = true;
            versionLabel.Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 12f,
                FontStyle.Regular,
                GraphicsUnit.Point, 0);
            versionLabel.Location = new Point(54, 20);
            versionLabel.Name = "VersionLabel";
            versionLabel.Size = new Size(247, 19);
            versionLabel.TabIndex = 0;
            versionLabel.Text = "Lanvodex\'s Web Album {0}";
            #endregion //versionLabel

            #region <closeButton>
            closeButton.Anchor = AnchorStyles.Bottom;
            closeButton.BackColor =
                System.Drawing.SystemColors.Control;
            closeButton.DialogResult = DialogResult.OK;
            closeButton.FlatAppearance.BorderColor =
                System.Drawing.Color.SteelBlue;
            closeButton.FlatAppearance.BorderSize = 3;
            closeButton.FlatAppearance.MouseDownBackColor =
                System.Drawing.Color.Chocolate;
            closeButton.FlatAppearance.MouseOverBackColor =
                System.Drawing.Color.FromArgb(255,
                189, 50);
            closeButton.Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 9.75F,
                FontStyle.Regular,
                GraphicsUnit.Point, 0);
            closeButton.ForeColor =
                System.Drawing.SystemColors.ControlText;
            closeButton.Location = new Point(163, 189);
            closeButton.Name = "CloseButton";
            closeButton.Size = new Size(79, 29);
            closeButton.TabIndex = 3;
            closeButton.Text = "Close";
            closeButton.UseVisualStyleBackColor = true;
            #endregion //closeButton

            #region <websiteLink>
            websiteLink.Anchor = AnchorStyles.Bottom;
            websiteLink.AutoSize = true;
            websiteLink.Font = new System.Drawing.Font(
                "Microsoft Sans Serif", 12f,
                FontStyle.Regular,
                GraphicsUnit.Point, 0);
            websiteLink.Location = new Point(159, 158);
            websiteLink.Name = "VisitWebsiteLabel";
            websiteLink.Size = new Size(90, 19);
            websiteLink.TabIndex = 2;
            websiteLink.TabStop = true;
            websiteLink.Text = "Visit website";
            websiteLink.LinkClicked += WebsiteLink_LinkClicked;
            #endregion //websiteLink

            #region <feedbackButton>
            feedbackButton.Name = "ClipboardButton";
            feedbackButton.Location = new Point(120, 52);
            feedbackButton.Size = new System.Drawing.Size(140, 27);
            feedbackButton.TabIndex = 1;
            feedbackButton.Text ="Send to clipboard";
            feedbackButton.Anchor = AnchorStyles.Top;
            feedbackButton.UseVisualStyleBackColor = true;
            feedbackButton.Click += new
                EventHandler(FeedbackButton_Click);
            #endregion //feedbackButton

            #region <linkTextBox>
            linkTextBox.Cursor = Cursors.Hand;
            linkTextBox.Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 9.75F,
                FontStyle.Underline,
                GraphicsUnit.Point, 0);
            linkTextBox.ForeColor = System.Drawing.Color.Blue;
            linkTextBox.Location = new Point(10, 22);
            linkTextBox.Name = "LinkText";
            linkTextBox.ReadOnly = true;
            linkTextBox.Size = new Size(361, 23);
            linkTextBox.TabIndex = 0;
            linkTextBox.Anchor = AnchorStyles.Top;
            linkTextBox.BackColor = Color.White;
            linkTextBox.Click += new
                EventHandler(LinkTextBox_Click);
            #endregion //linkTextBox

            #region <copyGroupBox>
            copyGroupBox.Anchor = (AnchorStyles.Bottom |
                AnchorStyles.Left) |
                AnchorStyles.Right;
            copyGroupBox.Controls.Add(linkTextBox);
            copyGroupBox.Controls.Add(feedbackButton);
            copyGroupBox.Location = new Point(12, 58);
            copyGroupBox.Name = "CopyGroupBox";
            copyGroupBox.Size = new Size(381, 90);
            copyGroupBox.TabIndex = 1;
            copyGroupBox.TabStop = false;
            copyGroupBox.Text = "Please copy and paste the above " +
                "link into a message to me.";
            #endregion //copyGroupBox

            #region <AboutForm>
            this.AutoScaleDimensions = new
                System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(405, 230);
            Controls.Add(versionLabel);
            Controls.Add(copyGroupBox);
            Controls.Add(websiteLink);
            Controls.Add(closeButton);
            Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 9F,
                FontStyle.Regular,
                GraphicsUnit.Point, 0);
            FormBorderStyle =
                FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutDlg";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition
                .CenterParent;
            Text = "Lanvodex\'s Web Album Details";
            Load += new
                EventHandler(AboutForm_Load);
            Shown += new
                EventHandler(AboutForm_Shown);
            websiteLink.MouseEnter += WebsiteLink_MouseEnter;
            websiteLink.MouseLeave += WebsiteLink_MouseLeave;
            copyGroupBox.ResumeLayout(false);
            copyGroupBox.PerformLayout();
            #endregion //AboutForm

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
