/*
 * Shows one photo at a time in a top-most window, scaled from a thumbnail, and lets the user step
 * forward or back, remove the photo or close. Initialize has to run before the form is shown: Load
 * builds and displays the first image, and Shown closes the window if that threw. Navigation goes
 * through the caller's PhotoRequestHandler, which picks the next photo. The form then swaps its
 * photo field, disposes the old bitmap and resizes itself to fit maxClientRect. The actionBusy
 * flag, cleared later by a queued UnlockIt, stops keys and removal from starting a second action
 * while one runs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;


namespace GalriLix
{
	/// <summary>
	/// Through TPhoto the form reads FilePath and RotationAngle, sets OriginalImage and calls
	/// ReleaseImages; through TPortal it reads PhotoCount and calls RemoveByPath.
	/// </summary>
	internal class PhotoViewerForm<TPhoto, TPortal> : Form
	where TPhoto : class, IImage
	where TPortal : class, IAlbumView
	{
		#region Constants
		/// <summary>
		/// ControlsHeight is a const, so this reads 40 whatever the declaration order; it is the
		/// horizontal margin kept free when fitting, and it is also subtracted from the height when
		/// the height has to be cut.
		/// </summary>
		private static readonly double HorizMarginForHorizFit = ControlsHeight * 2;
		private const int ControlsHeight = 20;
		/// <summary>
		/// How long UnlockIt blocks the UI thread before navigation and removal are accepted again.
		/// </summary>
		private const int MillisecondsBeforeButtons = 200;
		/// <summary>
		/// Pause on the UI thread after each new image is painted.
		/// </summary>
		private const int InitialWait = 150;
		#endregion Constants


		/// <summary>
		/// Receives the current photo and the direction and returns its neighbour; a null result
		/// makes ChangePhoto close the window.
		/// </summary>
		internal delegate void PhotoRequestHandler (TPhoto currentPhoto, bool wantNext, out TPhoto nextPhoto);

		#region Fields
		private PhotoRequestHandler changePhoto;
		private TPhoto photo;
		private TPortal portal;
		/// <summary>
		/// Area the window must fit in; DisplayThisImage sizes the picture against its width and
		/// height.
		/// </summary>
		private Rectangle maxClientRect;
		/// <summary>
		/// Size limit handed to SharedHelpers.CreateThumbnail for every image shown.
		/// </summary>
		private int maxImageSize;
		/// <summary>
		/// Set only by AbandonPhoto.
		/// </summary>
		private bool abandoned;
		/// <summary>
		/// Set while a navigation runs and until the queued UnlockIt clears it; while set, every
		/// dialog key is swallowed and removal is ignored.
		/// </summary>
		private bool actionBusy;
		/// <summary>
		/// Set by Load only when the first photo was shown without an exception; Shown closes the
		/// form while it is still false.
		/// </summary>
		private bool wantResize;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button NoRotateButton;
		private System.Windows.Forms.Button CwRotateButton;
		private System.Windows.Forms.Panel picturePanel;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Panel bottomPanel;
		#endregion Fields


		#region Constructor
		internal PhotoViewerForm ()
		{
			InitializeComponent ();
		}
		#endregion Constructor


		#region Methods
		/// <summary>
		/// Must be called before the form is shown, because Load immediately displays inPhoto.
		/// buttonBitmaps needs at least three entries: previous, OK and remove.
		/// </summary>
		internal void Initialize (TPortal inPortal, TPhoto inPhoto, PhotoRequestHandler changeDelegate, Icon inIcon,
			Rectangle clientArea, Image[] buttonBitmaps, int inImageSize)
		{
			portal = inPortal;
			changePhoto = changeDelegate;
			Icon = inIcon;
			photo = inPhoto;
			maxClientRect = clientArea;
			maxImageSize = inImageSize;

			// Index 0 goes to the button wired to the previous photo, 1 to OK (next) and 2 to the
			// remove button, matching the handlers attached in InitializeComponent.
			NoRotateButton.Image = buttonBitmaps[0];
			OkButton.Image = buttonBitmaps[1];
			CwRotateButton.Image = buttonBitmaps[2];
		}

		private void GettingFormInitially (object sender, EventArgs e)
		{
			// The wait cursor stays until Shown resets it.
			Cursor = Cursors.WaitCursor;
			try
			{
				ShowNextPhoto (true);
				// This records only that no exception occurred; a false result from ShowNextPhoto
				// has already been handled inside it, by the file-not-found message or the queued
				// AbandonPhoto.
				wantResize = true;
			}
			catch (Exception ex)
			{
				CacheManager.LogException ("GettingFormInitially", ex);
				Dialogs.ShowMessage (this, AppResources.PhotoNotShown, AppResources.Error);
			}
		}


		private void ShowingFormInitially (object sender, EventArgs e)
		{
			if (!wantResize)
			{
				// Closing is posted, not done inline, so it runs after the Shown event has
				// returned.
				BeginInvoke (new MethodInvoker (Close));
				return;
			}
			picturePanel.Focus ();
			picturePanel.Cursor = Cursors.Arrow;
			Cursor = Cursors.Arrow;
		}


		private void PhotoViewerForm_FormClosing (object sender, FormClosingEventArgs e)
		{
			// Frees the images held by whichever photo is current when the window closes.
			photo.ReleaseImages (false);
		}


		/// <summary>
		/// True only when the window closed because no image could be built for the photo.
		/// </summary>
		internal bool Abandoned { get { return abandoned; } }


		/// <summary>
		/// Runs from the message queue after ShowNextPhoto has returned, so the close does not
		/// happen in the middle of Load or a navigation.
		/// </summary>
		private void AbandonPhoto ()
		{
			string photoPath = photo.FilePath;
			CacheManager.WriteLogEntry (LogLevel.Warning, string.Format (
				AppCommands.PhotoNotLoaded, photoPath));
			abandoned = true;
			Close ();
		}


		/// <summary>
		/// Builds and shows the image for the photo field. Returns true only when an image was
		/// built and its file still exists. A null image posts AbandonPhoto, and a missing file
		/// shows a message; both return false, which makes ChangePhoto close the window.
		/// </summary>
		internal bool ShowNextPhoto (bool wantNext)
		{
			bool retval = false;
			string imagePath = photo.FilePath;
			Image newImage = GetRelevantImage (imagePath, photo.RotationAngle);
			if (newImage == null)
				BeginInvoke (new MethodInvoker (AbandonPhoto));
			else
			{
				if (File.Exists (photo.FilePath))
				{
					DisplayThisImage (newImage, imagePath);
					retval = true;
					if (retval)
						return retval;
				}
				Dialogs.ShowMessage (this, AppResources.FileNotFoundPrefix
					+ photo.FilePath + AppResources.FileNotFoundSuffix, AppResources.FileNotFoundCaption);
			}
			return retval;
		}


		/// <summary>
		/// Builds a thumbnail bounded by maxImageSize and rotates it by the stored angle when that
		/// is positive. It then releases what the photo held and stores the result as its
		/// OriginalImage, even when the result is null.
		/// </summary>
		private Image GetRelevantImage (string pictureFilePath, int degreesRotated)
		{
			Image retval = null;
			retval = SharedHelpers.CreateThumbnail (pictureFilePath, maxImageSize);
			if (degreesRotated > 0)
				RotateImage (ref retval, degreesRotated);
			photo.ReleaseImages (false);
			photo.OriginalImage = retval;
			return retval;
		}


		/// <summary>
		/// Rotates pic in place and returns false for a null image or after a logged exception.
		/// </summary>
		private bool RotateImage (ref Image pic, int degreesToAdd)
		{
			bool retval = pic != null;
			if (pic != null)
			{
				string fileName = Path.GetFileNameWithoutExtension (photo.FilePath);
				CacheManager.WriteLogEntry (LogLevel.Diagnostic, string.Format (AppCommands.RotatingFile, fileName, degreesToAdd));
				try
				{
					RotateFlipType rotateFlip = RotateFlipType.RotateNoneFlipNone;
					// Negative angles are raised in steps of 360, so -90 becomes 270. Only exactly
					// 90, 180 and 270 rotate; any other value, such as 45 or 360, keeps
					// RotateNoneFlipNone and leaves the image as it is.
					while (degreesToAdd < 0)
						degreesToAdd += 360;
					if (degreesToAdd == 90)
						rotateFlip = RotateFlipType.Rotate90FlipNone;
					else if (degreesToAdd == 180)
						rotateFlip = RotateFlipType.Rotate180FlipNone;
					else if (degreesToAdd == 270)
						rotateFlip = RotateFlipType.Rotate270FlipNone;
					pic.RotateFlip (rotateFlip);
				}
				catch (Exception ex)
				{
					CacheManager.LogException ("RotateImage", ex);
					retval = false;
				}
			}
			return retval;
		}


		private void DisplayThisImage (Image pic, string fileFullyQualified)
		{
			double imageWidth = pic.Width;
			double imageHeight = pic.Height;
			// Width over height; for example 1.333 for a 400x300 thumbnail.
			double zoomFactorW = imageWidth / imageHeight;
			Size border = SystemInformation.Border3DSize;
			int captionHeight = SystemInformation.CaptionHeight;
			// The image is drawn at twice its pixel size when that fits. For a 400x300 thumbnail
			// in a 1200x900 area: 800 < 1160, and the height 800/1.333 = 600 < 900, so the picture
			// is 800x600.
			double useWidth = imageWidth * 2;
			bool widthFits = useWidth < maxClientRect.Width - HorizMarginForHorizFit;
			if (!widthFits)
				useWidth = maxClientRect.Width - HorizMarginForHorizFit;
			double zoomedHeightW = useWidth / zoomFactorW;
			bool heightFits = (int)zoomedHeightW < maxClientRect.Height;  //"int" truncates.
			// If the height is too big, it becomes the area height minus 40 and the width follows
			// the ratio. For 300x400 in 1200x700: width 600 fits, but height 800 does not, so the
			// picture is 495x660.
			if (!heightFits)
			{
				zoomedHeightW = maxClientRect.Height - HorizMarginForHorizFit;
				useWidth = zoomedHeightW * zoomFactorW;
				heightFits = (int)useWidth < maxClientRect.Height;  //"int" truncates.
			}
			int wi = (int)useWidth;
			int hi = (int)zoomedHeightW;
			Text = AppResources.TitlePrefix + fileFullyQualified;
			// When the doubled width fit and the height with them still fits, the window adds the
			// border, caption and button panel around the image. Otherwise the outer size is
			// trimmed so the window stays within the area.
			int outerHeight = hi + captionHeight + bottomPanel.Height + border.Height;
			// In the 300x400 example, outerHeight exceeds 700, so the window becomes 491x636: four
			// pixels narrower and ControlsHeight plus four shorter than the picture.
			if (widthFits && outerHeight <= maxClientRect.Height)
				Size = new Size (wi + border.Width * 2, outerHeight);
			else
				Size = new Size (wi - 4, hi - ControlsHeight - 4);
			// The buttons are hidden while the window is centred on its parent and shown again
			// afterwards; the bottom panel then lays them out for the new width.
			ClientScenePreparation (false);
			CenterToParent ();
			ClientScenePreparation (true);
			bottomPanel.PerformLayout ();
			// The panel stretches its background image to fill itself, so the window size set
			// above sets the displayed scale.
			picturePanel.BackgroundImage = pic;
			picturePanel.Refresh ();
			Thread.Sleep (InitialWait);
		}


		private void ClientScenePreparation (bool visible)
		{
			OkButton.Visible = visible;
			NoRotateButton.Visible = visible;
			CwRotateButton.Visible = visible;
		}


		/// <summary>
		/// Asks changePhoto for the neighbour and shows it. The window closes when there is no
		/// delegate, when the delegate returns null, when the new photo cannot be shown, or after a
		/// reported exception. It stays open only on success or when an earlier action is still
		/// busy.
		/// </summary>
		private void ChangePhoto (bool wantNext)
		{
			bool closeIt = true;
			if (changePhoto != null)
			{
				if (!actionBusy)
				{
					actionBusy = true;
					Cursor = Cursors.WaitCursor;
					try
					{
						TPhoto nextPhoto;
						changePhoto (photo, wantNext, out nextPhoto);
						if (nextPhoto != null)
						{
							// The old bitmap is detached from the panel before it is disposed, so
							// the panel never paints a disposed image; the old photo releases its
							// own images first.
							Image pic = picturePanel.BackgroundImage;
							photo.ReleaseImages (false);
							photo = nextPhoto;
							picturePanel.BackgroundImage = null;
							if (pic != null)
								pic.Dispose ();
							closeIt = !ShowNextPhoto (false);
						}
					}
					catch (Exception ex)
					{
						CacheManager.LogException ("ChangePhoto", ex);
						Dialogs.ShowMessage (this, AppResources.PhotoNotShown, AppResources.Error);
					}
					// Unlocking is posted, so actionBusy stays set until the queue reaches
					// UnlockIt, which then waits a further MillisecondsBeforeButtons.
					BeginInvoke (new MethodInvoker (UnlockIt));
					Cursor = Cursors.Arrow;
				}
				else
					closeIt = false;
			}
			if (closeIt)
				Close ();
		}


		private void UnlockIt ()
		{
			// Sleeps on the UI thread, so the window does not respond during this wait.
			Thread.Sleep (MillisecondsBeforeButtons);
			actionBusy = false;
		}


		/// <summary>
		/// Path and count are read before navigating because ChangePhoto replaces photo. With more
		/// than one photo, the viewer first moves to the next one; with exactly one, it hides and
		/// posts its close; with zero, neither happens. In every case the old photo is then removed
		/// from the portal by its path.
		/// </summary>
		private void RemoveCurrentPhoto ()
		{
			if (actionBusy)
				return;
			string photoPath = photo.FilePath;
			int remaining = portal.PhotoCount;
			if (remaining > 1)
				ChangePhoto (true);
			if (remaining == 1)
			{
				Hide ();
				BeginInvoke (new MethodInvoker (CloseForm));
			}
			portal.RemoveByPath (photoPath);
		}


		private void CloseForm ()
		{
			Close ();
		}


		/// <summary>
		/// Disposes the panel's current bitmap and detaches it.
		/// </summary>
		private void SetImageToNothing ()
		{
			Image pic = picturePanel.BackgroundImage;
			if (pic != null)
				pic.Dispose ();
			picturePanel.BackgroundImage = null;
		}


		private void OnClick_RetireFormInvisibly (object sender, EventArgs e)
		{
			CloseForm ();
		}


		/// <summary>
		/// While actionBusy is set, each dialog key is reported handled without reaching the base
		/// class. Right, Space and Tab go forward; Left, Backspace and Shift+Tab go back; Escape
		/// and Enter close; Delete removes. Other keys go to the base class.
		/// </summary>
		protected override bool ProcessDialogKey (Keys keyData)
		{
			bool handled = false;
			if (actionBusy)
			{
				handled = true;
			}

			if (!handled)
			{
				switch (keyData)
				{
					case Keys.Right:
					case Keys.Space:
					case Keys.Tab:
						ChangePhoto (true);
						handled = true;
						break;
					case Keys.Left:
					case Keys.Back:
					case Keys.Shift | Keys.Tab:
						ChangePhoto (false);
						handled = true;
						break;
					case Keys.Escape:
					case Keys.Enter:
						CloseForm ();
						handled = true;
						break;
					case Keys.Delete:
						RemoveCurrentPhoto ();
						handled = true;
						break;
					default:
						handled = base.ProcessDialogKey (keyData);
						break;
				}
			}
			return handled;
		}


		/// <summary>
		/// The mouse handlers below are attached in InitializeComponent: OK goes forward,
		/// NoRotateButton goes back, CwRotateButton removes, and a click on the picture closes.
		/// </summary>
		private void OnMouseClick_Next (object sender, MouseEventArgs e)
		{
			ChangePhoto (true);
		}

		private void OnMouseClick_Remove (object sender, MouseEventArgs e)
		{
			RemoveCurrentPhoto ();
		}

		private void OnMouseClick_Previous (object sender, MouseEventArgs e)
		{
			ChangePhoto (false);
		}

		private void OnMouseClick_RetireFormInvisibly (object sender, MouseEventArgs e)
		{
			CloseForm ();
		}


		/// <summary>
		/// Disposes the designer container when disposing is true, then lets the base form dispose
		/// its controls.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}



		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.NoRotateButton = new System.Windows.Forms.Button ();
			this.CwRotateButton = new System.Windows.Forms.Button ();
			this.picturePanel = new System.Windows.Forms.Panel ();
			this.OkButton = new System.Windows.Forms.Button ();
			this.bottomPanel = new System.Windows.Forms.Panel ();
			this.bottomPanel.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// NoRotateButton
			// 
			this.NoRotateButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.NoRotateButton.BackColor = System.Drawing.SystemColors.ControlLight;
			this.NoRotateButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
			this.NoRotateButton.FlatAppearance.BorderSize = 2;
			this.NoRotateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
			this.NoRotateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkGray;
			this.NoRotateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.NoRotateButton.Font = new System.Drawing.Font ("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
			  ( (byte) (0) ));
			this.NoRotateButton.ForeColor = System.Drawing.Color.Black;
			this.NoRotateButton.Location = new System.Drawing.Point (212, 1);
			this.NoRotateButton.Name = "NoRotateButton";
			this.NoRotateButton.Size = new System.Drawing.Size (89, 28);
			this.NoRotateButton.TabIndex = 0;
			this.NoRotateButton.Text = "      Unchanged";
			this.NoRotateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.NoRotateButton.UseVisualStyleBackColor = false;
			// A click on this button moves to the previous photo.
			this.NoRotateButton.MouseClick += new System.Windows.Forms.MouseEventHandler (this.OnMouseClick_Previous);
			// 
			// CwRotateButton
			// 
			this.CwRotateButton.Anchor = ( (System.Windows.Forms.AnchorStyles)
			  ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right) ) );
			this.CwRotateButton.BackColor = System.Drawing.SystemColors.ControlLight;
			this.CwRotateButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
			this.CwRotateButton.FlatAppearance.BorderSize = 2;
			this.CwRotateButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
			this.CwRotateButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkGray;
			this.CwRotateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CwRotateButton.Font = new System.Drawing.Font ("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
			  ( (byte) (0) ));
			this.CwRotateButton.ForeColor = System.Drawing.Color.Black;
			this.CwRotateButton.Location = new System.Drawing.Point (507, 1);
			this.CwRotateButton.Name = "CwRotateButton";
			this.CwRotateButton.Size = new System.Drawing.Size (86, 28);
			this.CwRotateButton.TabIndex = 2;
			this.CwRotateButton.Text = "      Rotated";
			this.CwRotateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.CwRotateButton.UseVisualStyleBackColor = false;
			// A click on this button removes the current photo.
			this.CwRotateButton.MouseClick += new System.Windows.Forms.MouseEventHandler (this.OnMouseClick_Remove);
			// 
			// picturePanel
			// 
			this.picturePanel.Anchor = ( (System.Windows.Forms.AnchorStyles)
			  ( ( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				  | System.Windows.Forms.AnchorStyles.Left)
				  | System.Windows.Forms.AnchorStyles.Right) ) );
			// Stretch makes the image fill the panel at whatever size DisplayThisImage gave the
			// window.
			this.picturePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.picturePanel.Location = new System.Drawing.Point (0, 0);
			this.picturePanel.Name = "picturePanel";
			this.picturePanel.Size = new System.Drawing.Size (600, 610);
			this.picturePanel.TabIndex = 0;
			// Clicking the picture closes the viewer.
			this.picturePanel.MouseClick += new System.Windows.Forms.MouseEventHandler (this.OnMouseClick_RetireFormInvisibly);
			// 
			// OkButton
			// 
			this.OkButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.OkButton.BackColor = System.Drawing.SystemColors.ControlLight;
			this.OkButton.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
			this.OkButton.FlatAppearance.BorderSize = 2;
			this.OkButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
			this.OkButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkGray;
			this.OkButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.OkButton.Font = new System.Drawing.Font ("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
			  ( (byte) (0) ));
			this.OkButton.ForeColor = System.Drawing.Color.Black;
			this.OkButton.Location = new System.Drawing.Point (307, 1);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size (77, 28);
			this.OkButton.TabIndex = 1;
			this.OkButton.Text = "     OK";
			this.OkButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.OkButton.UseVisualStyleBackColor = false;
			// A click on OK moves to the next photo.
			this.OkButton.MouseClick += new System.Windows.Forms.MouseEventHandler (this.OnMouseClick_Next);
			// 
			// bottomPanel
			// 
			this.bottomPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.bottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bottomPanel.Controls.Add (this.NoRotateButton);
			this.bottomPanel.Controls.Add (this.OkButton);
			this.bottomPanel.Controls.Add (this.CwRotateButton);
			// Docked at the bottom, while picturePanel is anchored on all sides and fills the rest
			// as the window is resized.
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point (0, 610);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size (600, 33);
			this.bottomPanel.TabIndex = 1;
			// 
			// PhotoViewerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size (600, 643);
			this.Controls.Add (this.bottomPanel);
			this.Controls.Add (this.picturePanel);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.Font = new System.Drawing.Font ("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
			  ( (byte) (0) ));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size (200, 200);
			this.Name = "InternalFormParent";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			// DisplayThisImage replaces this caption with the title prefix and the photo's full
			// path.
			this.Text = "1567494";
			this.TopMost = true;
			// Load shows the first photo, Shown closes the form if that failed, FormClosing
			// releases the current images, and a click on the form closes it.
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler (this.PhotoViewerForm_FormClosing);
			this.Load += new System.EventHandler (this.GettingFormInitially);
			this.Shown += new System.EventHandler (this.ShowingFormInitially);
			this.Click += new System.EventHandler (this.OnClick_RetireFormInvisibly);
			this.bottomPanel.ResumeLayout (false);
			this.ResumeLayout (false);

		}
		#endregion
		#endregion Methods
	}
}
