/*
 * A modal WinForms dialog that collects one line of text behind a gray placeholder and lets only
 * digits, letters and characters from PhotoService.ClientLabel into the box. On load it either
 * shows the album item's 64x64 thumbnail, description link and path, or hides those controls and
 * shortens the form. KeyPress and TextChanged both filter characters, and code-driven text writes
 * are guarded by suppressTextChanged. OK closes the dialog only when EmailValidator.IsValidEmail
 * accepts the text, which is then exposed through EnteredText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace GalriLix
{
	internal class TextEntryDialog : System.Windows.Forms.Form
	{
		AlbumItem item;
		/// <summary>
		/// Set while this class assigns inputTextBox.Text itself, so inputTextBox_TextChanged skips
		/// its filtering pass instead of reprocessing its own write.
		/// </summary>
		bool suppressTextChanged;
		System.ComponentModel.IContainer components;
		System.Windows.Forms.Button cancelButton;
		System.Windows.Forms.Button okButton;
		System.Windows.Forms.TextBox inputTextBox;
		System.Windows.Forms.Label headerLabel;
		System.Windows.Forms.Label hintLabel;
		System.Windows.Forms.LinkLabel linkLabel;
		System.Windows.Forms.Label pathLabel;
		System.Windows.Forms.Button thumbnailButton;
		string placeholderText = "";
		string enteredText = "";
		string allowedCharacters = PhotoService.ClientLabel;
		internal TextEntryDialog(System.Drawing.Icon icon, AlbumItem albumItem)
		{
			this.InitializeComponent();
			Icon = icon;
			item = albumItem;
			// Read after InitializeComponent has set the initial text, because later handlers
			// compare the box's text against it to tell "still showing placeholder" from real
			// input.
			placeholderText = inputTextBox.Text;
		}
		private void TextEntryDialog_Load(object sender, System.EventArgs e)
		{
			string format = ResourceStrings.LookupString(4474);
			string argument = ResourceStrings.LookupString(6265);
			System.Drawing.Bitmap bitmap;
			System.Drawing.Point hintLocation, pathLocation;
			if (item != null && item.HasPath)
			{
				bitmap = new System.Drawing.Bitmap(item.Thumbnail, new System.Drawing.Size(64, 64));
				this.thumbnailButton.Image = bitmap;
				this.linkLabel.Text = item.Description;
				argument = ResourceStrings.LookupString(4453);
				this.pathLabel.Text = item.Path;
			}
			else
			{
				this.pathLabel.Visible = false;
				this.linkLabel.Visible = false;
				this.thumbnailButton.Visible = false;
				int width = this.Width;
				int height = this.Height;
				hintLocation = hintLabel.Location;
				int hintTop = hintLocation.Y;
				pathLocation = this.pathLabel.Location;
				// Removes the gap between the path label's top and the hint label's top, then adds
				// 8 back; with the designer values (153 - 28) the form gets 117 pixels shorter.
				Size = new System.Drawing.Size(width, height - (hintTop - pathLocation.Y) + 8);
			}
			headerLabel.Text = string.Format(format, argument);
		}
		private void TextEntryDialog_Shown(object sender, EventArgs e)
		{
			inputTextBox.Focus();
			// Selects the existing text so the first keystroke replaces it.
			inputTextBox.Select(0, -1);
		}
		internal string EnteredText { get { return enteredText; } }
		private void ShowInvalidCharacterWarning()
		{
			Dialogs.ShowWarning(this, ResourceStrings.LookupString(4745), ResourceStrings.LookupString(7274));
		}
		private bool IsAllowedChar(char c)
		{
			bool allowed;
			// Digits and any Unicode letter pass; every other character must appear in
			// allowedCharacters.
			if (c < '0' || c > '9')
			{
				if (!char.IsLetter(c))
				{
					allowed = allowedCharacters.Contains(c.ToString());
				}
				else
				{
					allowed = true;
				}
			}
			else
			{
				allowed = true;
			}
			return allowed;
		}
		private void inputTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			System.Windows.Forms.TextBox textBox = sender as System.Windows.Forms.TextBox;
			bool allowed = IsAllowedChar(e.KeyChar);
			// While the placeholder shows, the first allowed key replaces the whole placeholder,
			// and Handled stops WinForms from also inserting it.
			if (textBox.Text == placeholderText)
			{
				if (allowed)
				{
					textBox.ForeColor = System.Drawing.Color.Black;
					textBox.Text = e.KeyChar.ToString();
					textBox.Select(1, 0);
					e.Handled = true;
					return;
				}
				if (!char.IsControl(e.KeyChar))
				{
					// BeginInvoke shows the warning after the key event has finished, not inside
					// it.
					BeginInvoke(new System.Windows.Forms.MethodInvoker(this.ShowInvalidCharacterWarning));
					return;
				}
			}
			else if (!allowed)
			{
				// Control characters such as Backspace are never blocked, even though
				// IsAllowedChar rejects them.
				if (!char.IsControl(e.KeyChar))
				{
					e.Handled = true;
					BeginInvoke(new System.Windows.Forms.MethodInvoker(this.ShowInvalidCharacterWarning));
				}
			}
		}
		private void inputTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (!suppressTextChanged)
			{
				System.Windows.Forms.TextBox textBox = sender as System.Windows.Forms.TextBox;
				suppressTextChanged = true;
				string text = textBox.Text;
				int selectionStart = textBox.SelectionStart;
				string filtered = "";
				// This second filter catches text that bypasses KeyPress, such as pasted or
				// dropped text (AllowDrop is on).
				for (int index = 0; index < text.Length; index++)
				{
					char c = text[index];
					if (IsAllowedChar(c))
					{
						filtered += c;
					}
				}
				textBox.Text = filtered;
				textBox.Select(selectionStart, 0);
				// An empty result keeps the current color.
				if (!string.IsNullOrEmpty(filtered))
				{
					textBox.ForeColor = System.Drawing.Color.Black;
				}
				suppressTextChanged = false;
			}
		}
		private void inputTextBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.TextBox textBox = sender as System.Windows.Forms.TextBox;
			if (placeholderText.Equals(textBox.Text))
			{
				textBox.Select(0, -1);
			}
		}
		private void inputTextBox_Leave(object sender, System.EventArgs e)
		{
			System.Windows.Forms.TextBox textBox = sender as System.Windows.Forms.TextBox;
			// On leave, placeholder text counts as no entry, and an emptied box gets its gray
			// placeholder back under the guard.
			if (placeholderText.Equals(textBox.Text))
			{
				enteredText = "";
			}
			else
			{
				enteredText = textBox.Text;
				if (string.IsNullOrEmpty(textBox.Text))
				{
					suppressTextChanged = true;
					textBox.Text = placeholderText;
					textBox.ForeColor = System.Drawing.Color.Gray;
					suppressTextChanged = false;
				}
			}
		}
		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Uri uri = new System.Uri(this.linkLabel.Text);
			SharedHelpers.OpenInBrowser(this, uri);
		}
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Invalid text shows an error and leaves the dialog open; only the Cancel button
			// closes it without validation.
			if (EmailValidator.IsValidEmail(inputTextBox.Text))
			{
				enteredText = inputTextBox.Text;
				DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			}
			Dialogs.ShowError(this, ResourceStrings.LookupString(4826), ResourceStrings.LookupString(4837));
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// AcceptButton points at okButton, so Enter runs the same email check as clicking OK.
		/// </summary>
		private void InitializeComponent()
		{
			cancelButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			inputTextBox = new System.Windows.Forms.TextBox();
			headerLabel = new System.Windows.Forms.Label();
			hintLabel = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.pathLabel = new System.Windows.Forms.Label();
			this.thumbnailButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(191, 222);
			cancelButton.Name = ResourceStrings.LookupString(4669);
			cancelButton.Size = new System.Drawing.Size(89, 31);
			cancelButton.TabIndex = 7;
			cancelButton.Text = ResourceStrings.LookupString(4648);
			cancelButton.UseVisualStyleBackColor = true;
			okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			okButton.Location = new System.Drawing.Point(78, 222);
			okButton.Name = ResourceStrings.LookupString(5085);
			okButton.Size = new System.Drawing.Size(89, 31);
			okButton.TabIndex = 6;
			okButton.Text = ResourceStrings.LookupString(4665);
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(this.okButton_Click);
			inputTextBox.AllowDrop = true;
			inputTextBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			inputTextBox.BackColor = System.Drawing.Color.White;
			inputTextBox.ForeColor = System.Drawing.Color.Gray;
			inputTextBox.Location = new System.Drawing.Point(12, 188);
			inputTextBox.Name = ResourceStrings.LookupString(5113);
			inputTextBox.Size = new System.Drawing.Size(334, 22);
			inputTextBox.TabIndex = 5;
			inputTextBox.Text = ResourceStrings.LookupString(4642);
			inputTextBox.TextChanged += new System.EventHandler(this.inputTextBox_TextChanged);
			inputTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.inputTextBox_KeyPress);
			inputTextBox.Leave += new System.EventHandler(this.inputTextBox_Leave);
			inputTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.inputTextBox_MouseDown);
			headerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			headerLabel.Location = new System.Drawing.Point(12, 8);
			headerLabel.Name = ResourceStrings.LookupString(4623);
			headerLabel.Size = new System.Drawing.Size(334, 16);
			headerLabel.TabIndex = 0;
			headerLabel.Text = ResourceStrings.LookupString(5102);
			headerLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			hintLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			hintLabel.Location = new System.Drawing.Point(12, 153);
			hintLabel.Name = ResourceStrings.LookupString(4700);
			hintLabel.Size = new System.Drawing.Size(334, 34);
			hintLabel.TabIndex = 4;
			hintLabel.Text = ResourceStrings.LookupString(4684);
			hintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.linkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.linkLabel.Location = new System.Drawing.Point(14, 126);
			this.linkLabel.Name = ResourceStrings.LookupString(5042);
			this.linkLabel.Size = new System.Drawing.Size(329, 13);
			this.linkLabel.TabIndex = 3;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = ResourceStrings.LookupString(5066);
			this.linkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linkLabel.UseCompatibleTextRendering = true;
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			this.pathLabel.Location = new System.Drawing.Point(12, 28);
			this.pathLabel.Name = ResourceStrings.LookupString(4865);
			this.pathLabel.Size = new System.Drawing.Size(334, 16);
			this.pathLabel.TabIndex = 1;
			this.pathLabel.Text = ResourceStrings.LookupString(5057);
			this.pathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.thumbnailButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.thumbnailButton.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
			this.thumbnailButton.FlatAppearance.BorderSize = 2;
			this.thumbnailButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.thumbnailButton.Location = new System.Drawing.Point(145, 50);
			this.thumbnailButton.Name = ResourceStrings.LookupString(5025);
			this.thumbnailButton.Size = new System.Drawing.Size(68, 68);
			this.thumbnailButton.TabIndex = 2;
			this.thumbnailButton.UseCompatibleTextRendering = true;
			this.thumbnailButton.UseVisualStyleBackColor = false;
			AcceptButton = (System.Windows.Forms.IButtonControl)okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ClientSize = new System.Drawing.Size(358, 264);
			this.Controls.Add((System.Windows.Forms.Control)this.thumbnailButton);
			this.Controls.Add((System.Windows.Forms.Control)this.pathLabel);
			this.Controls.Add((System.Windows.Forms.Control)this.linkLabel);
			this.Controls.Add((System.Windows.Forms.Control)hintLabel);
			this.Controls.Add((System.Windows.Forms.Control)headerLabel);
			this.Controls.Add((System.Windows.Forms.Control)inputTextBox);
			this.Controls.Add((System.Windows.Forms.Control)okButton);
			this.Controls.Add((System.Windows.Forms.Control)cancelButton);
			this.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			this.Name = ResourceStrings.LookupString(4881);
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = ResourceStrings.LookupString(4890);
			Load += new System.EventHandler(this.TextEntryDialog_Load);
			Shown += new System.EventHandler(this.TextEntryDialog_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
