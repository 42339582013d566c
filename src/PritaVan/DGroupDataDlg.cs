/*
 * Shows a fixed dialog with the program title, its description as a clickable link and its
 * thumbnail on a disabled image button, all filled in on Load from Program's static values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PritaVan
{
    public class DGroupDataDlg :
            Form
    {
        private System.ComponentModel.IContainer components =
            null;
        private Label messageLabel = new Label();
        private Label titleLabel = new Label();
        private Button imageButton = new Button();
        private Button cancelButton = new Button();
        private LinkLabel linkLabel = new LinkLabel();

        internal DGroupDataDlg()
        {
            InitializeComponent();
            Icon = Program.Icon;
        }

        private void DGroupDataDlg_Load(Object sender, EventArgs e)
        {
            titleLabel.Text = Program.Title;
            linkLabel.Text = Program.Description;
            imageButton.BackgroundImage = Program.Thumbnail;
            // The link area spans the whole description, so a click anywhere on the text raises
            // LinkClicked.
            linkLabel.LinkArea = new LinkArea(0, Program.Description.Length);
        }

        private void LinkLabel_LinkClicked(Object sender,
            LinkLabelLinkClickedEventArgs e)
        {
            // The description must be an absolute URI, or the Uri constructor throws.
            var uri = new Uri(Program.Description);
            GalriLix.SharedHelpers.OpenInBrowser(this, uri);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Accept and Cancel both point at the one Cancel button, so Enter and Escape each close
        /// the dialog with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            messageLabel = new Label();
            this.SuspendLayout();

            #region <messageLabel>
            messageLabel.Name = "MessageLabel";
            messageLabel.Size = new Size(332, 40);
            messageLabel.TabIndex = 0;
            messageLabel.Text = "Do you want to download a free copy of Lanvodex’s Web " +
                "Album, including MP3 audio?";
            messageLabel.Location = new Point(12, 9);
            #endregion //messageLabel

            #region <titleLabel>
            titleLabel.Location = new Point(15, 50);
            titleLabel.Name = ResourceStrings.LookupString(4865);
            titleLabel.Size = new Size(329, 13);
            titleLabel.TabIndex = 1;
            titleLabel.Text = "You can find my download of Lanvodex's Web Album at:";
            titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            #endregion //titleLabel

            #region <form>
            AcceptButton = cancelButton;
            this.AutoScaleDimensions = new
                SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(360, 230);
            Controls.Add(linkLabel);
            this.Controls.Add(messageLabel);
            FormBorderStyle =
                FormBorderStyle.FixedDialog;
            this.Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 9F,
                FontStyle.Regular,
                GraphicsUnit.Point,
                ((byte)(0)));
            CancelButton = cancelButton;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GroupDataForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition
                .CenterParent;
            Text = "Information needed for web files";
            this.Controls.Add(titleLabel);
            #endregion //form

            #region <imageButton>
            imageButton.FlatStyle = FlatStyle.Flat;
            imageButton.FlatAppearance.BorderColor = Color.DimGray;
            imageButton.FlatAppearance.BorderSize = 2;
            imageButton.Location = new Point(148, 74);
            imageButton.Name = "ImageButton";
            imageButton.Size = new Size(64, 64);
            imageButton.TabIndex = 2;
            imageButton.UseVisualStyleBackColor = true;
            imageButton.BackgroundImageLayout = ImageLayout.Stretch;
            imageButton.Enabled = false;
            imageButton.UseCompatibleTextRendering = true;
            this.Controls.Add(imageButton);
            #endregion //imageButton

            #region <cancelButton>
            cancelButton.Anchor = AnchorStyles.Bottom;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(143, 185);
            cancelButton.Name = "CancelButton";
            cancelButton.Size = new Size(75, 33);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.UseCompatibleTextRendering = true;
            this.Controls.Add(cancelButton);
            #endregion //cancelButton

            #region <linkLabel>
            linkLabel.Anchor = AnchorStyles.Bottom |
                AnchorStyles.Left;
            linkLabel.Location = new Point(15, 151);
            linkLabel.Name = "LinkLabel";
            linkLabel.Size = new Size(329, 13);
            linkLabel.TabIndex = 4;
            linkLabel.TabStop = true;
            linkLabel.Text = ResourceStrings.LookupString(5066);
            linkLabel.TextAlign =
                ContentAlignment.MiddleCenter;
            this.Load += new EventHandler(DGroupDataDlg_Load);
            linkLabel.LinkClicked += new
                LinkLabelLinkClickedEventHandler(LinkLabel_LinkClicked);
            linkLabel.UseCompatibleTextRendering = true;

            #endregion //linkLabel

            this.ResumeLayout(false);
        }
    }
}
