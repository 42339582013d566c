/*
 * Handles thumbnail lookup, scrolling, selection and progress polling for the album view, working
 * over the ThumbnailPanel controls held in itemPanel. Click and bulk selection paths keep three
 * things in step: the selectedItems list, each panel's IsSelected flag, and an undo entry pushed
 * through PushSelectUndo. Each of the public selection paths ends with UpdateButtons. SelectedItem
 * is reassigned on every panel change, so the last panel touched wins. The two polling methods let
 * a worker thread query or close the shared progressDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using GalriLix;
using PritaVan;
using Microsoft.VisualBasic.Devices;

namespace PritaVan
{
    internal partial class AlbumView : UserControl, IAlbumView
    {
        /// <summary>
        /// Linear search of itemPanel's child controls by reference equality on Item; returns null
        /// when no ThumbnailPanel holds the item.
        /// </summary>
        internal ThumbnailPanel FindItem(PhotoFile item)
        {
            ThumbnailPanel found = null;
            foreach (Control control in this.itemPanel.Controls)
            {
                if (control is ThumbnailPanel && ((ThumbnailPanel)control).Item == item) { found = (ThumbnailPanel)control; break; }
            }
            return found;
        }

        /// <summary>
        /// Keeps the control's Bounds width and X but starts below the toolstrip: with Bounds
        /// height 500 and a toolstrip of 25, the result has Y 25 and height 475.
        /// </summary>
        internal Rectangle GetContentBounds()
        {
            Rectangle bounds = Bounds; bounds.Y = toolStrip.Height;
            bounds.Height -= toolStrip.Height; return bounds;
        }

        internal int GetPanelHeight()
        {
            // Height left for the item panel after removing the toolstrip and the panel's own top
            // offset.
            return Height - toolStrip.Height - itemPanel.Location.Y;
        }

        internal void ScrollToFolder(AlbumItemList folder, bool centered)
        {
            // Scrolling happens when centered is set or when no panel of the folder is on screen,
            // so an already visible folder keeps its scroll position.
            if (centered || !IsFolderVisible(folder))
            {
                foreach (Control control in this.itemPanel.Controls)
                {
                    ThumbnailPanel panel = control as ThumbnailPanel;
                    if (panel != null && panel.Album == folder)
                    {
                        ScrollToControl(panel, centered);
                    }
                }
            }
        }
        private bool IsFolderVisible(AlbumItemList folder)
        {
            // A panel counts as visible when its vertical span overlaps the window from Position
            // to Position plus Height; with Position 400 and Height 300, a panel at Y 650 with
            // height 100 overlaps because 750 > 400 and 650 < 700.
            int bottom = LayoutState.Position + this.Height; bool visible = false;
            foreach (Control control in this.itemPanel.Controls)
            {
                ThumbnailPanel panel = control as ThumbnailPanel;
                if (panel != null && panel.Album == folder)
                {
                    Point location = control.Location;
                    if (location.Y + control.Height > LayoutState.Position && location.Y < bottom) { visible = true; break; }
                }
            }
            return visible;
        }

        internal void SetAllSelected(bool selected)
        {
            // The list is rebuilt from what the album's SelectItems returns, before the undo entry
            // is pushed, so the entry records the new selection.
            selectedItems.Clear();
            selectedItems.AddRange(CurrentAlbum.SelectItems(selected));
            PushSelectUndo();
            foreach (Control control in itemPanel.Controls)
            {
                ThumbnailPanel panel = control as ThumbnailPanel;
                // Every panel is set, including panels of other albums, unlike
                // SetAlbumItemsSelected, which filters by CurrentAlbum.
                if (panel != null) { SetItemSelected(panel, selected); }
            }
            UpdateButtons();
        }
        internal void SetAlbumItemsSelected(bool selected)
        {
            // With no current album nothing is selected, but the buttons still refresh.
            if (CurrentAlbum != null)
            {
                selectedItems.Clear();
                selectedItems.AddRange(CurrentAlbum.SelectItems(selected));
                PushSelectUndo();
                foreach (Control control in itemPanel.Controls)
                {
                    ThumbnailPanel panel = control as ThumbnailPanel;
                    if (panel != null && panel.Album == CurrentAlbum) { SetItemSelected(panel, selected); }
                }
            }
            UpdateButtons();
        }
        internal void SelectItem(ThumbnailPanel panel)
        {
            SetItemSelected(panel, true);
            UpdateButtons();
        }

        internal void HandleItemClick(ThumbnailPanel panel)
        {
            bool ctrl = false, shift = false;
            Keyboard keyboard;
            if (panel != null)
            {
                keyboard = new Keyboard();
                if (keyboard.CtrlKeyDown) { ctrl = true; }
                if (keyboard.ShiftKeyDown) { shift = true; }
                // A plain click clears everything and selects only this panel; the undo pushes
                // from SetAllSelected and from this branch fall between Owner's NextStamp and
                // ResetStamp calls.
                if (!ctrl && !shift)
                {
                    Owner.NextStamp();
                    SetAllSelected(false);
                    selectedItems.Clear();
                    SetItemSelected(panel, true);
                    selectedItems.Add(panel.Item);
                    PushSelectUndo();
                    Owner.ResetStamp();
                }
                else if (ctrl && !shift)
                {
                    selectedItems.Clear();
                    // Ctrl flips only this panel, and selectedItems is reduced to that one item
                    // whether it ended up on or off.
                    SetItemSelected(panel, !panel.IsSelected);
                    selectedItems.Add(panel.Item);
                    PushSelectUndo();
                }
                else if (shift)
                {
                    selectedItems.Clear();
                    // Shift, with or without Ctrl, goes to MarkSelectedRange; the list is cleared
                    // first.
                    MarkSelectedRange(panel);
                    PushSelectUndo();
                }
            }
            UpdateButtons();
        }

        internal void SetItemSelected(ThumbnailPanel panel, bool selected)
        {
            // Panels no longer in itemPanel are ignored and do not become SelectedItem.
            if (itemPanel.Controls.Contains(panel))
            {
                panel.IsSelected = selected; SelectedItem = panel;
            }
        }

        internal void ToggleSelected(PhotoFile[] items)
        {
            PhotoFile item; int i;
            // Null or empty input leaves the view untouched, layout included.
            if (items != null && items.GetLength(0) > 0)
            {
                // Layout stays suspended while every item toggles, and resumes after
                // SelectFirstItem has synced the panels.
                itemPanel.SuspendLayout();
                for (i = 0; i < items.Length; i++)
                {
                    item = items[i];
                    item.ToggleSelected();
                }
                SelectFirstItem(); itemPanel.ResumeLayout(true);
            }
        }

        private void SelectFirstItem()
        {
            ThumbnailPanel first = null;
            foreach (Control control in itemPanel.Controls)
            {
                ThumbnailPanel panel = control as ThumbnailPanel;
                // SyncSelection runs on every panel; the loop does not stop at the first one
                // returning true, and the first such panel is the one scrolled to, centered.
                if (panel != null && panel.SyncSelection())
                {
                    if (first == null) { first = panel; }
                }
            }
            ScrollToControl(first, true);
        }

        internal void RefreshView()
        {
            // Calls from another thread re-enter this method on the UI thread through a blocking
            // Invoke.
            if (this.InvokeRequired) { Invoke(new MethodInvoker(RefreshView)); return; }
            SyncControls();
            RefreshLayout();
            Owner.UpdateStatus();
            UpdateButtons();
        }

        internal bool PollProgressDialog(bool finish)
        {
            // Without a live dialog the result is false.
            bool result = false;
            if (progressDialog != null && !progressDialog.IsDisposed)
            {
                if (finish)
                {
                    this.Invoke(new MethodInvoker(Owner.Show));
                    this.BeginInvoke(new MethodInvoker(Owner.Show));
                    // On finish, the result is true unless the user cancelled, and the dialog is
                    // closed asynchronously on the UI thread, followed by a 250 ms pause.
                    result = !progressDialog.IsCancelled;
                    this.BeginInvoke(new MethodInvoker(progressDialog.ForceClose));
                    Thread.Sleep(250);
                }
                else { result = progressDialog.ProcessUpdates(); }
            }
            return result;
        }
        internal bool PollUploadDialog(bool finish)
        {
            bool result = false;
            // Also requires IsBusy; on finish IsInitialized is cleared before the owner is shown.
            if (IsBusy && progressDialog != null && !progressDialog.IsDisposed)
            {
                if (finish)
                {
                    IsInitialized = false;
                    this.Invoke(new MethodInvoker(Owner.Show));
                    result = !progressDialog.IsCancelled;
                    this.BeginInvoke(new MethodInvoker(progressDialog.ForceClose));
                    Thread.Sleep(250);
                }
                else { result = progressDialog.ProcessUpdates(); }
            }
            return result;
        }
    }
}
