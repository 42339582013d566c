/*
 * Handles drag-and-drop and mouse input for the album's thumbnail panel. File drops that contain
 * images go to the owner. A text payload of comma-separated positions is treated as an in-album
 * reorder: drag-over tracks a hover tile and drop marker, and drop clears the drag flags, computes
 * the insertion index and rewrites the album with two undo steps that share one stamp. A left
 * mouse-down starts frame selection by capturing itemPanel and recording an origin; mouse-move
 * redraws the frame and mouse-up selects the tiles it intersects. Right clicks open the context
 * menu at screen coordinates, and the wheel scrolls by a fraction of the viewport.
 */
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
            // Nothing is laid out when there is no owner or the owner is minimized.
            if (Owner == null || Owner.WindowState == FormWindowState.Minimized)
                return;

            this.SuspendLayout();
            this.UpdateScrollRatio();
            this.RefreshLayout();
            this.ResumeLayout(true);

            // Scroll bar visibility is only recomputed when HasSelection is set, and only after
            // layout has resumed, so it uses the new itemPanel width.
            if (this.HasSelection)
                scrollBar.Visible = itemPanel.Width < this.Width;
            this.ApplyScrollPosition();
        }
        internal String GetItemName(PhotoFile item)
        {
            return CurrentAlbum.JoinPositions(item);
        }
        void OnPanelDragEnter(object sender, DragEventArgs e)
        {
            // Copy is offered for file drops containing images or for any "DWA_Track" payload,
            // Move for plain text such as the position list from an in-album drag, and nothing
            // otherwise.
            Boolean hasFiles = e.Data.GetDataPresent(DataFormats.FileDrop);
            Boolean hasTrackData = e.Data.GetDataPresent("DWA_Track");
            if ((hasFiles && GalriLix.SharedHelpers.ContainsImageFiles(e.Data.GetData(DataFormats.FileDrop) as String[])) || hasTrackData)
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
        void OnPanelDragOver(object sender, DragEventArgs e)
        {
            // When no tile is under the drop point, the marker state is left unchanged and nothing
            // is repainted.
            ThumbnailPanel target = this.FindControlAt(new Point(e.X, e.Y));
            if (target != null)
            {
                // A tile marked IsDragging is part of the dragged set, so hovering it clears the
                // drop marker.
                if (!target.IsDragging)
                {
                    String data = (String)e.Data.GetData(DataFormats.StringFormat);
                    // The marker only moves when the tile's neighbour on the current drop side is
                    // not in the dragged list; otherwise the previous HoverItem and
                    // HighlightBounds stay.
                    if (data != null && this.IsNotInIndexList(target, data))
                    {
                        // GetDropBounds is converted into itemPanel client coordinates, where the
                        // highlight is painted.
                        HighlightBounds = itemPanel.RectangleToClient(target.GetDropBounds(DropSide, CellMargin.Width));
                        HoverItem = target;
                    }
                }
                else
                {
                    HoverItem = null;
                    DropSide = DropPosition.None;
                }

                // Both the panel and the tile are repainted so the old marker is erased and the
                // new one drawn.
                itemPanel.Refresh();
                target.Refresh();
            }
        }
        void OnPanelDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && GalriLix.SharedHelpers.ContainsImageFiles(e.Data.GetData(DataFormats.FileDrop) as String[]))
            {
                Owner.ReceiveArguments(e.Data.GetData(DataFormats.FileDrop) as String[]);
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                String data = (String)e.Data.GetData(DataFormats.StringFormat);
                if (!String.IsNullOrEmpty(data))
                {
                    // The payload is a comma-separated list of positions, for example "1,2".
                    String[] indices = data.Split(',');
                    // IsDragging is cleared before the reorder, while the indices still match
                    // the controls in itemPanel.
                    this.ClearDragging(indices);
                    // Without a hover target the drop only clears the drag flags.
                    if (HoverItem != null)
                    {
                        Int32 insertIndex = HoverItem.Item.Position;
                        // Example: with the hover tile at position 4 and DropSide After,
                        // insertIndex is 5.
                        if (DropSide == DropPosition.After) insertIndex++;
                        HoverItem = null;
                        DropSide = DropPosition.None;
                        this.ReorderItems(insertIndex, indices);
                    }
                }
            }
        }
        /// <summary>
        /// The check looks at position-1 for Before and position+1 for any other side, and it
        /// ignores entries that do not parse. Example: with indices "2,3", a target at position 4
        /// and DropSide Before, the neighbour is 3, which is found, so the result is false.
        /// </summary>
        Boolean IsNotInIndexList(ThumbnailPanel target, String indices)
        {
            Int32 index, neighbour;
            Boolean found = false;

            String[] entries = indices.Split(',');
            Int32 position = target.Item.Position;
            if (DropSide == DropPosition.Before)
                neighbour = position - 1;
            else
                neighbour = position + 1;

            foreach (String entry in entries)
            {
                if (Int32.TryParse(entry, out index) && index == neighbour)
                {
                    found = true;
                    break;
                }
            }

            return !found;
        }
        void ClearDragging(String[] indices)
        {
            String entry;
            Int32 j;

            Int32 index = 0;
            // Each parsed number is used directly as an index into itemPanel.Controls, so it must
            // be in range and refer to a ThumbnailPanel; unparsable entries are skipped.
            for (j = 0; j < indices.Length; j++)
            {
                entry = indices[j];
                if (!Int32.TryParse(entry, out index))
                    continue;

                ThumbnailPanel panel = (ThumbnailPanel)itemPanel.Controls[index];
                panel.IsDragging = false;
            }
        }
        /// <summary>
        /// Moves the listed items so they start at insertIndex, keeping their listed order.
        /// </summary>
        void ReorderItems(Int32 insertIndex, String[] indices)
        {
            List<PhotoFile> items = new List<PhotoFile>();
            List<PhotoFile> moved = new List<PhotoFile>();
            Int32 itemIndex = 0;
            String entry;
            Int32 j;
            // Items are collected from CurrentAlbum in the payload's order, and that order is kept
            // after the move.
            for (j = 0; j < indices.Length; j++)
            {
                entry = indices[j];
                if (!Int32.TryParse(entry, out itemIndex))
                    continue;

                PhotoFile item = CurrentAlbum[itemIndex];
                items.Add(item);
            }

            // Both undo steps below carry this stamp; ResetStamp runs only after both have been
            // pushed.
            Int32 stamp = Owner.NextStamp();

            // Each moved item that sits before the insertion point shifts it left by one once
            // removed. For example, moving positions 1 and 2 to index 5 gives insertIndex = 3.
            foreach (PhotoFile item in items)
            {
                if ((item != null) && (item.Position < insertIndex))
                    insertIndex--;
            }

            // The album loses the items before copies are placed, so the adjusted insertIndex
            // refers to positions in the shortened list.
            CurrentAlbum.RemoveItems(items.ToArray());
            Owner.PushUndo(new ItemsUndoStep(items.ToArray(), this, DUndoType.Remove, stamp));
            foreach (PhotoFile item in items)
            {
                // Each copy gets the next consecutive position; an adjusted insertIndex of 3 with
                // two items yields positions 3 and 4.
                PhotoFile copy = item.Copy();
                copy.Position = insertIndex;
                insertIndex++;
                moved.Add(copy);
            }

            // The old tiles are removed from the view, and RefreshView runs once the album has
            // been reordered.
            this.RemoveItems(items.ToArray());
            CurrentAlbum.ReorderItems(moved.ToArray());
            Owner.PushUndo(new ItemsUndoStep(moved.ToArray(), this, DUndoType.Add, stamp));
            Owner.ResetStamp();
            this.RefreshView();
        }
        void OnPanelMouseClickOff(object sender, MouseEventArgs e)
        {
            // The click that ends a frame comes before its mouse-up; with Ctrl held the selection
            // is kept for the frame to add to.
            if (!new Keyboard().CtrlKeyDown)
                this.SetAllSelected(false);
        }
        void OnPanelMouseDown(object sender, MouseEventArgs e)
        {
            ThumbnailPanel tile = sender as ThumbnailPanel;
            this.RouteMouseDown(e, tile);
        }
        void OnPanelRightClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Control control = sender as Control;
                // The click location is relative to the control that raised the event, so it is
                // converted to screen coordinates for the menu.
                this.ShowContextMenu(control.PointToScreen(e.Location));
            }
        }
        /// <summary>
        /// Left starts frame selection, right opens the menu, and other buttons are ignored. The
        /// click point is converted from the tile's coordinates when a tile raised the event, and
        /// from itemPanel's otherwise.
        /// </summary>
        internal void RouteMouseDown(MouseEventArgs e, ThumbnailPanel tile)
        {
            if (e.Button == MouseButtons.Left)
            {
                BeginDragSelection(e, tile);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                Point location;
                if (tile != null)
                    location = tile.PointToScreen(e.Location);
                else
                    location = itemPanel.PointToScreen(e.Location);

                this.ShowContextMenu(location);
            }
        }
        void BeginDragSelection(MouseEventArgs e, ThumbnailPanel tile)
        {
            Boolean ctrl = false;
            Keyboard keyboard = new Keyboard();

            // Capture keeps itemPanel receiving mouse-move and mouse-up events while the pointer
            // leaves it during the frame drag.
            itemPanel.Capture = true;
            this.IsFrameSelecting = true;
            this.IsFrameDrawn = false;
            ctrl = keyboard.CtrlKeyDown;
            // Without Ctrl a new frame starts from an empty selection.
            if (!ctrl)
            {
                this.SetAllSelected(false);
            }

            if (tile == null)
            {
                dragOrigin = e.Location;
            }
            else
            {
                // Tile-relative mouse points are offset by the tile location to give itemPanel
                // coordinates; a tile at (100,40) clicked at (5,6) gives an origin of (105,46).
                Point tileLocation = tile.Location, mouseLocation = e.Location;
                this.dragOrigin = new Point(tileLocation.X + mouseLocation.X, tileLocation.Y + mouseLocation.Y);
            }
        }
        void OnPanelMouseMove(object sender, MouseEventArgs e)
        {
            if (HasSelection && e.Button == MouseButtons.Left && IsFrameSelecting)
            {
                // IsFrameSelecting is cleared while the rectangle updates and restored afterwards.
                IsFrameSelecting = false;
                // When a frame is already drawn, it is updated once with the old LastMousePoint
                // before the point changes, then again with the new one.
                if (IsFrameDrawn)
                    this.UpdateDragRect();
                LastMousePoint = e.Location;
                this.UpdateDragRect();
                IsFrameDrawn = true;
                IsFrameSelecting = true;
            }
        }
        void OnPanelMouseUp(object sender, MouseEventArgs e)
        {
            if (HasSelection && e.Button == MouseButtons.Left && IsFrameSelecting)
            {
                IsFrameSelecting = false;

                itemPanel.Capture = false;
                // A click without any movement leaves IsFrameDrawn false, so only the capture is
                // released.
                if (IsFrameDrawn)
                {
                    this.UpdateDragRect();
                    // Holding Ctrl adds the framed tiles to the existing selection.
                    if (!new Keyboard().CtrlKeyDown)
                        this.SetAllSelected(false);
                    this.SelectIntersecting();

                    // Zeroing the size marks that no frame is pending.
                    FrameBounds.Width = 0;
                    FrameBounds.Height = 0;
                    IsFrameDrawn = false;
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
                // Integer arithmetic runs left to right: one notch (Delta 120) over a 500 viewport
                // gives 120/120*500/10 = 50, so Value drops by 50. A Delta below one notch gives
                // 0.
                Int32 amount = e.Delta / SystemInformation.MouseWheelScrollDelta * scrollBar.ViewportSize / 10;
                scrollBar.Value = scrollBar.Value - amount;
            }
        }
    }
}
