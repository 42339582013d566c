/*
 * Handles the album control's events. The size slider resizes thumbnails with them hidden, and
 * records an undo step only when the drag ends. A timer shows thumbnails and captions on its
 * idle-interval tick, then stops on the next tick. Scrolling clamps the position and shifts the
 * item panel. Toolbar clicks pass to the owner, some deferred with BeginInvoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan
{
	internal partial class AlbumView : UserControl, IAlbumView
	{
		private void OnSizeSliderChanged(object sender, SelectionEventArgs e)
		{
			// Restores the earlier visibility afterwards rather than forcing thumbnails on.
			bool wasShown = ThumbnailsShown;
			ThumbnailsShown = false;
			thumbnailSize = ThumbnailPanel.CalculateSize(e.Index);

			if (HasSelection)
			{
				ResizeTiles(e.Index, e.IsDragging);
				// While dragging, only the tiles resize, so one drag yields one undo step, which
				// captures the old setting before it is overwritten.
				if (!e.IsDragging)
				{
					Owner.PushUndo(new MoveUndoStep(this, ThumbnailSizeSetting, e.Index));
					ThumbnailSizeSetting = e.Index;
				}
				Refresh();
			}
			ThumbnailsShown = wasShown;
		}

		void OnPollTick(object sender, EventArgs e)
		{
			// The first tick at the idle interval replays a mouse move at the cursor and switches
			// to the busy interval; a tick at any other interval stops the timer.
			if (refreshTimer.Interval == IdleTickInterval)
			{
				ThumbnailsShown = true;

				if (SelectedItem != null && !SelectedItem.IsDisposed)
				{
					Point pos = SelectedItem.PointToClient(Cursor.Position);
					SelectedItem.ProcessMouseMove(pos);
				}

				refreshTimer.Interval = BusyTickInterval;
				CaptionsEnabled = true;
				return;
			}
			refreshTimer.Stop();
		}

		void OnScrolled(object sender, ScrollEventArgs e)
		{
			SetScrollPosition(e.NewValue);
		}

		void SetScrollPosition(int value)
		{
			// Clamps to 0..Maximum, e.g. -5 becomes 0; the panel then moves up by that many
			// pixels.
			int newValue = Math.Max(0, value);
			newValue = Math.Min(newValue, scrollBar.Maximum);
			LayoutState.Position = newValue;
			itemPanel.Location = new Point(0, -newValue);
			itemPanel.Refresh();
		}

		void OnOpenFilesClick(object sender, EventArgs e)
		{
			// Deferred so the owner call runs after this click handler returns.
			BeginInvoke(new MethodInvoker(Owner.OpenPhotoFiles));
		}

		void OnBrowseFolderClick(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(Owner.BrowseFolder));
		}

		private void OnPasteClick(object sender, EventArgs e)
		{
			Owner.PasteFiles();
		}

		private void OnCameraImportClick(object sender, EventArgs e)
		{
			ImportFromCamera();
		}

		private void OnDeleteClick(object sender, EventArgs e)
		{
			Owner.DeleteSelected();
		}

		private void OnSelectAllClick(object sender, EventArgs e)
		{
			// The button's current text decides whether everything is selected or deselected.
			SetAllSelected(SelectAllButton.Text.Contains(ResourceStrings.LookupString(14766)));
		}

		private void OnUndoClick(object sender, EventArgs e)
		{
			TryUndo();
		}

		internal void TryUndo()
		{
			// Refreshes only when the owner reports that a step was applied.
			if (Owner.UndoStep())
				RefreshView();
		}

		private void OnRedoClick(object sender, EventArgs e)
		{
			TryRedo();
		}

		internal void TryRedo()
		{
			if (Owner.RedoStep())
				RefreshView();
		}

		private void OnRefreshRequested(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(Owner.OpenPhotoFiles));
		}

		private void OnItemMouseDown(object sender, MouseEventArgs e)
		{
			Button button = sender as Button;

			// The button's Tag string is passed to the dialog.
			Program.ShowDialogAt(Owner, button.Tag as string);
		}

		private void OnItemHover(object sender, EventArgs e)
		{
			Button button = sender as Button;

			HoverToolTip.Show(ResourceStrings.LookupString(15783), button, 3000);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void OnPaintThumbnails(object sender, PaintEventArgs e)
		{
			// Paints the black highlight only while an item is hovered.
			if (HoverItem != null)
			{
				e.Graphics.FillRectangle(Brushes.Black, HighlightBounds);
			}
		}
	}
}
