/*
 * A modal dialog that collects a group token typed by the user. Clicking OK runs OnOkay, which
 * removes a looked-up substring from the entered text and stores the upper-cased remainder.
 * Callers read the result through GroupToken once the dialog has closed; it stays null when the
 * box was empty or too little text remained.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace PritaVan
{
    public class DGroupTokenDlg : Form
    {
        internal DGroupTokenDlg()
        {
            InitializeComponent();

            this.Icon = Program.Icon;
        }

        private string m_GroupToken = null;
        internal string GroupToken
        {
            get
            {
                return m_GroupToken;
            }
        }

        private void OnOkay(object o, EventArgs e)
        {
            string strEntered = m_TextBoxGroupInput.Text;

            if (!string.IsNullOrEmpty(strEntered))
            {
                strEntered = strEntered.Replace(ResourceStrings.LookupString(7520), string.Empty);

                // A remainder of four or more characters is accepted. Three or fewer leave the
                // token unset, so the caller sees null even though the dialog returned OK.
                if (strEntered.Length > 3)
                    m_GroupToken = strEntered.ToUpper(CultureInfo.CurrentCulture);
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_LabelDescription = new System.Windows.Forms.Label();
            this.m_TextBoxGroupInput = new System.Windows.Forms.TextBox();
            this.m_ButtonOk = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_LabelGroupPrompt = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_LabelDescription
            // 
            this.m_LabelDescription.Location = new System.Drawing.Point(16, 10);
            this.m_LabelDescription.Name = ResourceStrings.LookupString(5471);
            this.m_LabelDescription.Size = new System.Drawing.Size(349, 61);
            this.m_LabelDescription.TabIndex = 0;
            this.m_LabelDescription.Text = ResourceStrings.LookupString(8834);
            // 
            // m_TextBoxGroupInput
            // 
            this.m_TextBoxGroupInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_TextBoxGroupInput.Location = new System.Drawing.Point(16, 96);
            this.m_TextBoxGroupInput.MaxLength = 256;
            this.m_TextBoxGroupInput.Name = ResourceStrings.LookupString(8852);
            this.m_TextBoxGroupInput.Size = new System.Drawing.Size(349, 22);
            this.m_TextBoxGroupInput.TabIndex = 1;
            // 
            // m_ButtonOk
            // 
            this.m_ButtonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.m_ButtonOk.BackColor = System.Drawing.SystemColors.Control;
            this.m_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ButtonOk.ImageKey = ResourceStrings.LookupString(609);
            this.m_ButtonOk.Location = new System.Drawing.Point(207, 132);
            this.m_ButtonOk.Name = ResourceStrings.LookupString(5085);
            this.m_ButtonOk.Size = new System.Drawing.Size(80, 33);
            this.m_ButtonOk.TabIndex = 3;
            this.m_ButtonOk.Text = ResourceStrings.LookupString(2680);
            this.m_ButtonOk.UseVisualStyleBackColor = true;
            this.m_ButtonOk.Click += new System.EventHandler(this.OnOkay);
            // 
            // m_ButtonCancel
            // 
            this.m_ButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.m_ButtonCancel.BackColor = System.Drawing.SystemColors.Control;
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ButtonCancel.ImageKey = ResourceStrings.LookupString(609);
            this.m_ButtonCancel.Location = new System.Drawing.Point(90, 132);
            this.m_ButtonCancel.Name = ResourceStrings.LookupString(4669);
            this.m_ButtonCancel.Size = new System.Drawing.Size(80, 33);
            this.m_ButtonCancel.TabIndex = 4;
            this.m_ButtonCancel.Text = ResourceStrings.LookupString(4648);
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_LabelGroupPrompt
            // 
            this.m_LabelGroupPrompt.AutoSize = true;
            this.m_LabelGroupPrompt.Location = new System.Drawing.Point(16, 78);
            this.m_LabelGroupPrompt.Name = ResourceStrings.LookupString(10697);
            this.m_LabelGroupPrompt.Size = new System.Drawing.Size(318, 14);
            this.m_LabelGroupPrompt.TabIndex = 5;
            this.m_LabelGroupPrompt.Text = ResourceStrings.LookupString(9146);
            // 
            // DGroupTokenDlg
            // 
            this.AcceptButton = this.m_ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.m_ButtonCancel;
            this.ClientSize = new System.Drawing.Size(377, 177);
            this.Controls.Add(this.m_LabelGroupPrompt);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonOk);
            this.Controls.Add(this.m_TextBoxGroupInput);
            this.Controls.Add(this.m_LabelDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ResourceStrings.LookupString(8824);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = ResourceStrings.LookupString(8811);
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_LabelDescription;
        private System.Windows.Forms.TextBox m_TextBoxGroupInput;
        private System.Windows.Forms.Button m_ButtonOk;
        private System.Windows.Forms.Button m_ButtonCancel;
        private System.Windows.Forms.Label m_LabelGroupPrompt;
    }
}
