/*
 * Shows a help dialog whose label gets the version number passed to the constructor. While the
 * text box is visible, Load fills it read-only from the helpLines array; otherwise the form
 * shrinks to hide the box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PritaVan
{
    class TextViewerForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button okButton = new Button();
        private TextBox helpTextBox = new TextBox();
        private Label versionLabel = new Label();
        /// <summary>
        /// Entries 5 and 7 go through String.Format in Load, so any braces in them are read as
        /// format items.
        /// </summary>
        private readonly string[] helpLines =
            { "", "PritaVan is free software and comes with" +
            " ABSOLUTELY NO WARRANTY.", "", "This software is " +
            "licensed using the GNU General Public License " +
            "version 3.0 or later.", "", "PARAMETERS", "",
                "PritaVan [-SLIDE:x] [-SHUFFLE] [-MAXIMIZE] " +
                "[-BORDERLESS] [group path]", "" };

        internal TextViewerForm(int version)
        {
            InitializeComponent();
            versionLabel.Text = String.Format(versionLabel.Text, version);
            Icon = Program.Icon;
        }

        private void TextViewerForm_Load(Object sender,
            EventArgs e)
        {
            if (helpTextBox.Visible)
            {
                helpLines[5] =
                    String.Format(helpLines[5],
                    Program.FormatTrialLeft(false));
                helpTextBox.Lines = helpLines;
                helpLines[7] =
                    String.Format(helpLines[7],
                    Program.FormatTrialLeft(true));
                helpTextBox.ReadOnly = true;
            }
            else
            {
                // Removes the text box height plus an 8-pixel gap; e.g. height 281 with a
                // 150-pixel box becomes 123.
                Size = new Size(Width, Height -
                    helpTextBox.Height - 8);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK is both the AcceptButton and a DialogResult.OK button, so Enter or a click closes the
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            #region <versionLabel>
            this.versionLabel.AutoSize = true;
            this.versionLabel.Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 9.75F,
                FontStyle.Regular,
                GraphicsUnit.Point,
                ((byte)(0)));
            this.versionLabel.Location = new Point(12, 15);
            this.versionLabel.Name = "SettingsLabel";
            this.versionLabel.Size = new Size(225, 16);
            this.versionLabel.TabIndex = 0;
            this.versionLabel.Text = "Reader Help (-h or -?). " +
                "Version {0}.";
            #endregion //versionLabel

            #region <okButton>
            this.okButton.Anchor = AnchorStyles.Bottom;
            this.okButton.AutoSize = true;
            this.okButton.BackColor = Color.Gainsboro;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.ImageAlign = ContentAlignment
                .MiddleLeft;
            this.okButton.ImageKey =
                "document-save-2.png";
            this.okButton.Location = new Point(180, 200);
            this.okButton.Name = "OKButton";
            this.okButton.Size = new Size(75, 30);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseCompatibleTextRendering = true;
            this.okButton.UseVisualStyleBackColor = true;
            #endregion //okButton

            #region <helpTextBox>
            this.helpTextBox.Anchor = AnchorStyles.Top |
                AnchorStyles.Left |
                AnchorStyles.Right;
            this.helpTextBox.BackColor =
                System.Drawing.SystemColors.Info;
            this.helpTextBox.ForeColor = System.Drawing
                .SystemColors.InfoText;
            this.helpTextBox.Location = new Point(12, 41);
            this.helpTextBox.Multiline = true;
            this.helpTextBox.Name = "SettingsBox";
            this.helpTextBox.Size = new Size(411, 150);
            this.helpTextBox.TabIndex = 1;
            this.helpTextBox.TabStop = false;
            #endregion //helpTextBox

            #region <TextViewerForm>
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new
                System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(435, 242);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.helpTextBox);
            this.Font = new
                System.Drawing.Font(
                "Microsoft Sans Serif", 9F,
                FontStyle.Regular,
                GraphicsUnit.Point,
                ((byte)(0)));
            this.FormBorderStyle =
                FormBorderStyle
                .FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition
                .CenterParent;
            this.Text = "Reader Help " +
                "(-h or -?)";
            this.Load += new
                EventHandler(TextViewerForm_Load);
            #endregion //TextViewerForm

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
