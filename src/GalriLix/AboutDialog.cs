/*
 * Shows a fixed About dialog with a title, two resource pictures and an OK button, and closes it
 * on a click on the form or the upper picture, or on any key that reaches the form, the button or
 * that picture.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Resources;

namespace GalriLix
{
	/// <summary>
	/// Small dialog that closes on any click or key press
	/// </summary>
	internal class AboutDialog: Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.PictureBox bugPicture;
		private System.Windows.Forms.PictureBox warningPicture;
		private System.Windows.Forms.Label titleLabel;
		
		/// <summary>
		/// Prepares a new instance of the <see cref="AboutDialog"/> form
		/// </summary>
		internal AboutDialog()
		{
			InitializeComponent();
		}
		
		private void OnClickClose( object sender, EventArgs e )
		{
			Close();
		}
		
		/// <summary>
		/// PreviewKeyDown fires even for arrow and Tab keys, so any key closes the dialog.
		/// </summary>
		private void OnPreviewKeyDownClose( object sender, PreviewKeyDownEventArgs e )
		{
			Close();
		}
		
		/// <summary>
		/// Disposes of all resources used by this form
		/// </summary>
		/// <param name="disposing">Whether the form is disposing of resources explecitly</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Layout stays suspended until every control is set, so positions apply in one pass.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AboutDialog ) );
			okButton = new System.Windows.Forms.Button();
			this.titleLabel = new System.Windows.Forms.Label();
			this.warningPicture = new System.Windows.Forms.PictureBox();
			bugPicture = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.warningPicture)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(bugPicture)).BeginInit();
			
			this.SuspendLayout();
			okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			okButton.BackColor = System.Drawing.SystemColors.Control;
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Location = new System.Drawing.Point( 123, 344 );
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size( 75, 28 );
			okButton.TabIndex = 1;
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = false;
			okButton.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler( this.OnPreviewKeyDownClose );
			this.titleLabel.AutoSize = true;
			this.titleLabel.Font = new System.Drawing.Font( "DejaVu Sans Condensed", 12.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0 );
			this.titleLabel.Location = new System.Drawing.Point( 53, 11 );
			this.titleLabel.Name = "biggerText";
			this.titleLabel.Size = new System.Drawing.Size( 212, 19 );
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Application Resilience Manager";
			this.warningPicture.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.warningPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.warningPicture.Image = ( ( System.Drawing.Image )( resources.GetObject( "warning.jpg" ) ) );
			this.warningPicture.Location = new System.Drawing.Point( 13, 207 );
			this.warningPicture.Name = "warning";
			this.warningPicture.Size = new System.Drawing.Size( 293, 126 );
			this.warningPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.warningPicture.TabIndex = 3;
			this.warningPicture.TabStop = false;
			bugPicture.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			bugPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			bugPicture.Image = ( ( System.Drawing.Image )( resources.GetObject( "bug.jpg" ) ) );
			bugPicture.Location = new System.Drawing.Point( 46, 34 );
			bugPicture.Name = "bug";
			bugPicture.Size = new System.Drawing.Size( 226, 161 );
			bugPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			bugPicture.TabIndex = 1;
			bugPicture.TabStop = false;
			bugPicture.Click += new System.EventHandler( this.OnClickClose );
			bugPicture.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler( this.OnPreviewKeyDownClose );
			this.AcceptButton = okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 96.0f, 96.0f );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.SkyBlue;
			this.CancelButton = okButton;
			this.ClientSize = new System.Drawing.Size( 319, 384 );
			this.ControlBox = false;
			this.Controls.Add( this.titleLabel );
			this.Controls.Add( this.warningPicture );
			this.Controls.Add( bugPicture );
			this.Controls.Add( okButton );
			this.Font = new System.Drawing.Font( "DejaVu Sans Condensed", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0 );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false ;
			this.MinimizeBox = false ;
			this.Name = "AppHang";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			
			//This code makes it so that clicking anywhere closes the dialog
			this.Click += new System.EventHandler( this.OnClickClose );
			this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler( this.OnPreviewKeyDownClose );
			((System.ComponentModel.ISupportInitialize)(this.warningPicture)).EndInit();
			((System.ComponentModel.ISupportInitialize)(bugPicture)).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
