/*
 * Manages the thumbnail tiles inside itemPanel: rubber-band selection, tile resizing that keeps
 * the scroll position, lookup of a reference tile, and removal of tiles. UpdateDragRect keeps
 * FrameBounds up to date while dragging, and SelectIntersecting then selects the tiles under it
 * and records one undo step. ResizeTiles waits out any resize still running, has BeginResize save
 * the scroll ratio and resize each panel, then lays out again and calls ApplyScrollPosition to
 * bring the scroll bar back to the same relative place. The methods share FrameBounds,
 * selectedItems, IsResizing, AbortResize, ScrollRatio and CachedItem.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using GalriLix;

namespace PritaVan
{
    internal partial class AlbumView : UserControl, IAlbumView
    {
        /// <summary>
        /// Acts only when the frame is more than 10 pixels wide and more than 10 tall. A frame that
        /// is wide enough but too short still clears selectedItems, but selects nothing and pushes
        /// no undo step.
        /// </summary>
        void SelectIntersecting()
        {
            if (FrameBounds.Width > 10)
			{
				selectedItems.Clear();
				if (FrameBounds.Height > 10)
				{
					foreach (Control control in itemPanel.Controls)
					{
						ThumbnailPanel panel = control as ThumbnailPanel;
						if (panel != null)
						{
							// Hit-testing uses the thumbnail image in itemPanel coordinates, not
							// the whole panel. For example, a panel at (100,200) whose thumbnail
							// sits at (5,8) with size 80x60 gives the rectangle (105,208,80,60).
							Rectangle bounds = new Rectangle(panel.Bounds.X + panel.Thumbnail.Location.X, panel.Bounds.Y + panel.Thumbnail.Location.Y, panel.Thumbnail.Width, panel.Thumbnail.Height);
							if (bounds.IntersectsWith(FrameBounds))
							{
								SetItemSelected(panel, true);
								selectedItems.Add(panel.Item);
							}
						}
					}
					// PushSelectUndo pushes nothing when no tile was hit.
					PushSelectUndo();            //Undo
					UpdateButtons();
				}
			}
        }

        void PushSelectUndo()
        {
            if (selectedItems.Count > 0)
            {
                // The step gets its own array copied from selectedItems, so later changes to the
                // list do not change it.
                ItemsUndoStep step = new ItemsUndoStep(selectedItems.ToArray(), this, DUndoType.Select);
                Owner.PushUndo(step);
            }
        }

        void UpdateDragRect()
        {
            // Both drag points are clamped to the visible part of itemPanel. Because the panel
            // scrolls by moving to a negative Y, Location.Y = -300 with a control height of 500
            // and a 25-pixel toolbar gives top 300 and bottom 775.
            int left = 0, right, top, bottom;

            right = itemPanel.Width;
            top = Math.Max(0, -itemPanel.Location.Y);
            bottom = -itemPanel.Location.Y + this.Height - toolStrip.Height;
            dragOrigin.X = Math.Max(dragOrigin.X, left);
            dragOrigin.Y = Math.Max(dragOrigin.Y, top);
            dragOrigin.X = Math.Min(dragOrigin.X, right);
            dragOrigin.Y = Math.Min(dragOrigin.Y, bottom);
            LastMousePoint.X = Math.Max(LastMousePoint.X, left);
            LastMousePoint.Y = Math.Max(LastMousePoint.Y, top);
            LastMousePoint.X = Math.Min(LastMousePoint.X, right);
            LastMousePoint.Y = Math.Min(LastMousePoint.Y, bottom);

            // The signed differences make the rectangle come out the same whichever way the user
            // drags. With origin (50,40) and mouse (120,10), width is -70, so X is 50 and Width is
            // 70; height is 30, so Y is 10 and Height is 30.
            int width = dragOrigin.X - LastMousePoint.X;
            int height = dragOrigin.Y - LastMousePoint.Y;
            // A rectangle with zero width or height is never drawn, and FrameBounds keeps its
            // previous value.
            if (width == 0 || height == 0)
            {
                return;
            }
            if (width > 0)
            {
                FrameBounds.X = LastMousePoint.X;
                FrameBounds.Width = width;
            }
            else
            {
                FrameBounds.X = dragOrigin.X;
                FrameBounds.Width = -width;
            }

            if (height > 0)
            {
                FrameBounds.Y = LastMousePoint.Y;
                FrameBounds.Height = height;
            }
            else
            {
                FrameBounds.Y = dragOrigin.Y;
                FrameBounds.Height = -height;
            }
            // The reversible frame is drawn in screen coordinates; drawing the same screen
            // rectangle a second time restores the pixels under it.
            ControlPaint.DrawReversibleFrame(itemPanel.RectangleToScreen(FrameBounds), this.BackColor, FrameStyle.Dashed);
        }

        /// <summary>
        /// Panels whose item was taken from the album are detached from itemPanel and reset,
        /// and the taken files are returned. Every child of itemPanel is cast to ThumbnailPanel
        /// here, so another kind of control throws InvalidCastException.
        /// </summary>
        internal PhotoFile[] ExtractSelectedItems()
        {
            List<PhotoFile> files = new List<PhotoFile>();
            // Panels are matched to these files with List.Contains, which compares items by
            // Equals.
            files.AddRange(CurrentAlbum.TakeSelected());
            // Matching panels are collected first and removed in a second loop, because removing
            // from itemPanel.Controls while the foreach runs over it would change the collection
            // being enumerated.
            List<ThumbnailPanel> panels = new List<ThumbnailPanel>();
            foreach (Control control in itemPanel.Controls)
            {
                ThumbnailPanel panel = (ThumbnailPanel)control;
                if (files.Contains(panel.Item))
                {
                    panels.Add(panel);
                }
            }
            foreach (ThumbnailPanel panel in panels)
            {
                itemPanel.Controls.Remove(panel);
                panel.Reset();
            }
            return files.ToArray();
        }

        internal bool IsSlotCurrent()
        {
            // True when the two counts are equal, including when both are zero.
            return PhotoCount == SelectedCount;
        }

        /// <summary>
        /// Waits while IsResizing is set, raising AbortResize on each pass so that a running
        /// BeginResize leaves its resize loop early.
        /// </summary>
        internal void ResizeTiles(int size, bool keepVisible)
        {
            // Only a change to IsResizing made elsewhere ends this loop; each pass sets
            // AbortResize again and sleeps for 1 ms.
            while (IsResizing)
            {
                AbortResize = true;
                Thread.Sleep(1);
            }

            if (!IsResizing)
            {
                // BeginResize resets AbortResize to false and leaves layout suspended, so the
                // branch below always runs and each panel is shown again after being hidden.
                BeginResize(size, keepVisible);

                if (!AbortResize)
                {
                    if (!keepVisible)
                    {
                        foreach (Control control in itemPanel.Controls)
                        {
                            control.Show();
                        }
                    }
                    LayoutItems();
                }
                // Balances the SuspendLayout in BeginResize; ResumeLayout(false) defers the layout
                // to the explicit PerformLayout call on the next line.
                itemPanel.ResumeLayout(false);
                // The scroll position is applied only after layout and after IsResizing is
                // cleared, so the scroll bar's Maximum already matches the new tile sizes.
                itemPanel.PerformLayout();
                itemPanel.Refresh();
                IsResizing = false;
                ApplyScrollPosition();
            }
        }

        /// <summary>
        /// Saves the scroll ratio before sizes change. Unless keepVisible is set, every child is
        /// hidden while the panels are resized. If AbortResize becomes true partway through, the
        /// loop breaks and the remaining panels keep their old size.
        /// </summary>
        void BeginResize(int size, bool keepVisible)
        {
            IsResizing = true;

            UpdateScrollRatio();
            AbortResize = false;
            itemPanel.SuspendLayout();

            if (!keepVisible)
            {
                foreach (Control control in itemPanel.Controls)
                {
                    control.Hide();
                }
            }
            foreach (Control control in itemPanel.Controls)
            {
                ThumbnailPanel panel = control as ThumbnailPanel;
                if (panel != null)
                {
                    if (AbortResize)
                    {
                        break;
                    }
                    panel.Resize(size, false);
                }
            }
        }

        void UpdateScrollRatio()
        {
            if (scrollBar.Visible)
            {
                // Records scroll position as a fraction of the range: Value 300, Maximum 1000 and
                // ViewportSize 400 give 0.5. While the scroll bar is hidden, ScrollRatio keeps its
                // previous value.
                ScrollRatio = (double)scrollBar.Value / (scrollBar.Maximum - scrollBar.ViewportSize);
            }
        }

        void ApplyScrollPosition()
        {
            if (scrollBar.Visible)
            {
                if (NavigationShown)
                {
                    // Maps the saved fraction onto the new range: a ratio of 0.5 with Maximum 2000
                    // and ViewportSize 400 gives position 800. SetScrollPosition is queued with
                    // BeginInvoke, so it runs after the current message has been handled.
                    int position = (int)(ScrollRatio * (scrollBar.Maximum - scrollBar.ViewportSize));
                    scrollBar.Value = position;
                    ScrollOffsetHandler handler = new ScrollOffsetHandler(SetScrollPosition);
                    BeginInvoke(handler, new object[] { position });
                }
            }
        }

        /// <summary>
        /// With useCache set, the first lookup is stored in CachedItem and reused on later calls.
        /// Without it, the cached value is cleared and a fresh lookup is done.
        /// </summary>
        ThumbnailPanel GetCachedItem(bool useCache)
        {
            // Only a cache miss with useCache set stores the lookup. A null result is stored too,
            // so later cached calls look up again until a panel is found.
            bool store = false;
            ThumbnailPanel item = null;
            if (useCache)
            {
                if (CachedItem != null)
                {
                    item = CachedItem;
                }
                else
                {
                    store = true;
                }
            }
            else
            {
                CachedItem = null;
            }

            if (item == null)
            {
                item = FindItemAtCenter();
            }

            if (store)
            {
                CachedItem = item;
            }
            return item;
        }

        ThumbnailPanel FindItemAtCenter()
        {
            ThumbnailPanel found = null;
            // A single selected panel that is not disposed is returned at once. Otherwise, when
            // HasSelection is set, the first ThumbnailPanel whose bounds contain the view's
            // center, shifted down by LayoutState.Position, is returned; with no selection or no
            // hit, the result is null.
            if (SelectedCount == 1)
            {
                if (SelectedItem != null)
                {
                    if (!SelectedItem.IsDisposed)
                    {
                        return SelectedItem;
                    }
                }
            }
            if (HasSelection)
            {
                Point center = new Point(this.Width / 2, LayoutState.Position + this.Height / 2);
                foreach (Control control in itemPanel.Controls)
                {
                    ThumbnailPanel panel = control as ThumbnailPanel;
                    if (panel != null)
                    {
                        if (control.Bounds.Contains(center))
                        {
                            found = panel;
                            break;
                        }
                    }
                }
            }
            return found;
        }

        internal void ResetDragStates()
        {
            // Blocks the calling thread for 10 ms, then clears the drag state of each
            // ThumbnailPanel.
            Thread.Sleep(10);
            foreach (Control control in itemPanel.Controls)
            {
                ThumbnailPanel panel = control as ThumbnailPanel;
                if (panel != null)
                {
                    panel.ResetDragState();
                }
            }
        }

        public void RemoveByPath(string path)
        {
            foreach (Control control in itemPanel.Controls)
            {
                ThumbnailPanel panel = control as ThumbnailPanel;
                if (panel != null)
                {
                    // The path comparison is an exact, case-sensitive string match. The break
                    // stops after the first match, so only one panel is removed even if several
                    // share the path, and the foreach does not go on after RemoveItem has changed
                    // Controls.
                    if (panel.Item.FilePath == path)
                    {
                        RemoveItem(panel);
                        break;
                    }
                }
            }
        }

        internal void RemoveItem(ThumbnailPanel panel)
        {
            if (panel != null && itemPanel.Controls.Count > 0)
            {
                PhotoFile[] files = new PhotoFile[1];
                files[0] = panel.Item;
                // The index is taken before the album and the owner drop the file. IndexOf returns
                // -1 when the panel is not a child; the check further down then skips removal and
                // disposal, even though the album and owner removals have already run.
                int index = itemPanel.Controls.IndexOf(panel);
                itemPanel.SuspendLayout();
                CurrentAlbum.RemoveItems(files);
                Owner.RemovePhotos(files, false);

                // When the panel is not the last one, the following panel's ShowButtons is posted
                // with BeginInvoke after a refresh.
                if (index < itemPanel.Controls.Count - 1)
                {
                    ThumbnailPanel next = (ThumbnailPanel)itemPanel.Controls[index + 1];
                    this.Refresh();
                    this.BeginInvoke(new MethodInvoker(next.ShowButtons));
                }
                if (index >= 0 && index < itemPanel.Controls.Count)
                {
                    itemPanel.Controls.RemoveAt(index);
                    panel.Dispose();
                }
                // ResumeLayout(true) balances the SuspendLayout above and lays out at once.
                itemPanel.ResumeLayout(true);
                RefreshView();
            }
        }

        /// <summary>
        /// For each file, the first panel holding that exact item is collected; the panels are
        /// removed only after every search has finished. Unlike RemoveItem, these panels are not
        /// disposed, and a child that is not a ThumbnailPanel makes the cast throw.
        /// </summary>
        internal void RemoveItems(PhotoFile[] files)
        {
            PhotoFile file;
            List<Control> removed = new List<Control>();
            for (int i = 0; i < files.Length; i++)
            {
                file = files[i];
                foreach (Control control in itemPanel.Controls)
                {
                    ThumbnailPanel panel = (ThumbnailPanel)control;
                    if (panel.Item == file)
                    {
                        removed.Add(control);
                        break;
                    }
                }
            }
            foreach (Control control in removed)
            {
                itemPanel.Controls.Remove(control);
            }
        }
    }
}
