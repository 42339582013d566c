using System;

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;


using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Devices;

using GalriLix;

namespace PritaVan
{
    internal partial class AlbumView : UserControl, IAlbumView
    {
        void UpdateLayout(object sender, EventArgs e)
        {
            // Layout is skipped while the owner is missing or minimized.
            if (Owner == null || Owner.WindowState == FormWindowState.Minimized)
                return;

            this.SuspendLayout();
            this.UpdateScrollRatio();
            this.RefreshLayout();
            this.ResumeLayout(true);

            // The scroll bar is shown only when the item panel is narrower than the view.
            if (this.HasSelection)
                scrollBar.Visible = itemPanel.Width < this.Width;
            this.ApplyScrollPosition();
        }
        internal String GetItemName(PhotoFile item)
        {
            return CurrentViewState.JoinNames(item);
        }
        void OnPanelDragEnter(object sender, DragEventArgs e)
        {
            // Image files or "DWA_Track" data are accepted as a copy. Plain text (dragged
            // thumbnails) is accepted as a move.
            Boolean cc = e.Data.GetDataPresent(DataFormats.FileDrop);
            Boolean cd = e.Data.GetDataPresent("DWA_Track");
            if ((cc && GalriLix.SharedHelpers.ContainsImageFiles(e.Data.GetData(DataFormats.FileDrop) as String[])) || cd)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        void OnPanelDragDrop(object sender, DragEventArgs e)
        {
            ThumbnailPanel target = this.FindControlAt(new Point(e.X, e.Y));
            if (target != null)
            {
                // A tile with a drag border is part of the dragged set, so hovering it clears the
                // drop marker.
                if (!target.ShowDragBorder)
                {
                    String data = (String)e.Data.GetData(DataFormats.StringFormat);
                    if (data != null && this.IsNotInIndexList(target, data))
                    {
                        HighlightBounds = itemPanel.RectangleToClient(target.GetDropBounds(ScrollState, ItemSize.Width));
                        HoverItem = target;
                    }
                }
                else
                {
                    HoverItem = null;
                    ScrollState = DropPosition.None;
                }

                itemPanel.Refresh();
                target.Refresh();
            }
        }
        void HandleDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && GalriLix.SharedHelpers.ContainsImageFiles(e.Data.GetData(DataFormats.FileDrop) as String[]))
            {
                // Dropped image files go to the owner as if passed as arguments, so they are added
                // rather than reordered.
                Owner.ReceiveArguments(e.Data.GetData(DataFormats.FileDrop) as String[]);
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                // Text data is a comma-separated list of item indices from dragged thumbnails.
                // Entries that don't parse as integers are skipped.
                String data = (String)e.Data.GetData(DataFormats.StringFormat);
                if (!String.IsNullOrEmpty(data))
                {
                    String[] songs = data.Split(',');
                    // Drag borders are cleared before the reorder, while the indices still match
                    // the controls in itemPanel.
                    this.RemoveIndices(songs);
                    if (HoverItem != null)
                    {
                        Int32 i = HoverItem.Item.Position;
                        // Dropping after the hovered item inserts one slot further. For example,
                        // hovering position 4 with After gives 5.
                        if (ScrollState == DropPosition.After) i++;
                        HoverItem = null;
                        ScrollState = DropPosition.None;
                        this.ReorderItems(i, songs);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when the neighbour on the drop side is itself one of the dragged items.
        /// For example, hovering position 6 with Before and dragging index 5 returns false, so no
        /// highlight is drawn for a drop that would change nothing.
        /// </summary>
        Boolean IsNotInIndexList(ThumbnailPanel target, String indices)
        {
            Int32 i, i2;
            Boolean loc = false;

            String[] songs = indices.Split(',');
            Int32 position = target.Item.Position;
            if (ScrollState == DropPosition.Before)
                i2 = position - 1;
            else
                i2 = position + 1;

            foreach (String song in songs)
            {
                if (Int32.TryParse(song, out i) && i == i2)
                {
                    loc = true;
                    break;
                }
            }

            return !loc;
        }
        void RemoveIndices(String[] songs)
        {
            String sss;
            String[] ps;
            Int32 j;

            Int32 num = 0;
            ps = songs;
            for (j = 0; j < ps.Length; j++)
            {
                sss = ps[j];
                if (!Int32.TryParse(sss, out num))
                    continue;

                ThumbnailPanel m = (ThumbnailPanel)itemPanel.Controls[num];
                m.ShowDragBorder = false;
            }
        }
        /// <summary>
        /// Moves the listed items so they start at insertion index i, keeping their listed order.
        /// </summary>
        void ReorderItems(Int32 i, String[] songs)
        {
            List<PhotoFile> llist = new List<PhotoFile>();
            List<PhotoFile> moved = new List<PhotoFile>();
            Int32 c = 0;
            String sss;
            String[] ps;
            Int32 j;
            ps = songs;
            for (j = 0; j < ps.Length; j++)
            {
                sss = ps[j];
                if (!Int32.TryParse(sss, out c))
                    continue;

                PhotoFile track = CurrentViewState[c];
                llist.Add(track);
            }

            // Both undo steps share this stamp, so the remove and the re-add belong to one stamp
            // until ResetStamp.
            Int32 index = Owner.NextStamp();

            // Each moved item that sits before the insertion point shifts it left by one once
            // removed. For example, moving positions 1 and 2 to index 5 gives i = 3.
            foreach (PhotoFile per in llist)
            {
                if ((per != null) && (per.Position < i))
                    i--;
            }

            CurrentViewState.RemoveItems(llist.ToArray());
            Owner.PushUndo(new ItemsUndoStep(llist.ToArray(), this, DUndoType.Remove, index));
            foreach (PhotoFile track in llist)
            {
                // Copies carry the new positions, so the items recorded in the remove undo step
                // keep their old positions.
                PhotoFile track2 = track.Copy();
                track2.Position = i;
                i++;
                moved.Add(track2);
            }

            this.RemoveItems(llist.ToArray());
            CurrentViewState.ReorderItems(moved.ToArray());
            Owner.PushUndo(new ItemsUndoStep(moved.ToArray(), this, DUndoType.Add, index));
            Owner.ResetStamp();
            this.RefreshView();
        }
        void OnPanelMouseClickOff(object sender, MouseEventArgs e)
        {
            // The click that ends a frame comes before its mouse-up; with Ctrl held the selection
            // is kept for the frame to add to.
            if (!new Keyboard().CtrlKeyDown)
                this.ReloadSelection(false);
        }
        void OnTileMouseDown(object sender, MouseEventArgs e)
        {
            ThumbnailPanel label = sender as ThumbnailPanel;
            this.RouteMouseDown(e, label);
        }
        void OnPanelRightClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Control nya = sender as Control;
                this.ShowContextMenu(nya.PointToScreen(e.Location));
            }
        }
        internal void RouteMouseDown(MouseEventArgs e, ThumbnailPanel s)
        {
            if (e.Button == MouseButtons.Left)
            {
                BeginDragSelection(e, s);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                Point loc;
                if (s != null)
                    loc = s.PointToScreen(e.Location);
                else
                    loc = itemPanel.PointToScreen(e.Location);

                this.ShowContextMenu(loc);
            }
        }
        void BeginDragSelection(MouseEventArgs e, ThumbnailPanel s)
        {
            Boolean ctrl = false;
            Keyboard ks = new Keyboard();

            itemPanel.Capture = true;
            this.IsLoading = true;
            this.IsRefreshing = false;
            ctrl = ks.CtrlKeyDown;
            // Holding Ctrl adds to the existing selection instead of replacing it.
            if (!ctrl)
            {
                this.ReloadSelection(false);
            }

            if (s == null)
            {
                dragOrigin = e.Location;
            }
            else
            {
                // Tile-relative coordinates are shifted by the tile's location so the origin is in
                // panel coordinates.
                Point src = s.Location, dest = e.Location;
                this.dragOrigin = new Point(src.X + dest.X, src.Y + dest.Y);
            }
        }
        void CompleteDragSelect(object sender, MouseEventArgs e)
        {
            if (HasSelection && e.Button == MouseButtons.Left && IsLoading)
            {
                // IsLoading is cleared while the rectangle updates and restored afterwards.
                IsLoading = false;
                if (IsRefreshing)
                    this.UpdateDragRect();
                LastMousePoint = e.Location;
                this.UpdateDragRect();
                IsRefreshing = true;
                IsLoading = true;
            }
        }
        void CancelDragSelect(object sender, MouseEventArgs e)
        {
            if (HasSelection && e.Button == MouseButtons.Left && IsLoading)
            {
                IsLoading = false;

                itemPanel.Capture = false;
                if (IsRefreshing)
                {
                    this.UpdateDragRect();
                    // Holding Ctrl adds the framed tiles to the existing selection.
                    if (!new Keyboard().CtrlKeyDown)
                        this.ReloadSelection(false);
                    this.SelectIntersecting();

                    // Zeroing the bounds ends the marquee, so the next drag starts fresh.
                    ContentBounds.Width = 0;
                    ContentBounds.Height = 0;
                    IsRefreshing = false;
                }
            }
        }
        void RouteMouseDownNoTile(object sender, MouseEventArgs e)
        {
            this.RouteMouseDown(e, null);
        }
        void OnMouseWheel(object sender, MouseEventArgs e)
        {
            if (HasSelection && LayoutState != null)
            {
                // Delta divided by MouseWheelScrollDelta gives whole notches, and any partial
                // notch is truncated to zero. For example, a delta of 240 with a = 100 scrolls 2 *
                // 100 / 10 = 20. A positive delta lowers Value.
                Int32 amount = e.Delta / SystemInformation.MouseWheelScrollDelta * scrollBar.ViewportSize / 10;
                scrollBar.Value = scrollBar.Value - amount;
            }
        }
    }
}
