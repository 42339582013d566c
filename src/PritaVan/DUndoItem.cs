/*
 * Undo and redo steps for an album view: a base step with no-op defaults, and three subclasses
 * that record enough to reverse an item add, remove or selection, a thumbnail rotation, or a
 * tile-width change. Each step keeps the view or panel it acts on and replays its change there
 * when Undo or Redo is called. HasItems gates every override of Undo and Redo, so a step with
 * nothing recorded does nothing. The add and remove steps keep the view's offset in balance by
 * adding or subtracting the item count.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;

using GalriLix;

namespace PritaVan {
    // base class
    abstract class UndoStep {
        /// <summary>
        /// Only stored and exposed through the Position property; the parameterless constructor
        /// leaves it at zero.
        /// </summary>
        private int position;

        protected UndoStep() {}
        protected UndoStep(int position) { this.position = position; }

        internal virtual bool HasItems {
            get { return false; }
        }
        internal int Position {
            get { return position;  }
            set { position = value; }
        }

        internal virtual bool IsReversible {
            get { return false; }
        }

        // undo text for undo and redo menu items
        internal virtual string Description {
            // Default menu text, looked up from the resource table, for steps that do not override
            // it.
            get { return ResourceStrings.LookupString(3743); }
        }

        internal virtual void Undo() {} // undo
        internal virtual void Redo() {} // redo
    }

    class ItemsUndoStep : UndoStep {
        private AlbumView view;
        private PhotoFile[] items;
        private DUndoType undoType;

        internal ItemsUndoStep(PhotoFile[] items, AlbumView view, DUndoType type) {
            this.Init(items, view, type);
        }
        internal ItemsUndoStep(PhotoFile[] items, AlbumView view, DUndoType type, int position) : base(position) {
            this.Init(items, view, type);
        }
        /// <summary>
        /// The array is cloned shallowly, so later edits to the caller's array do not reach this
        /// step, but the PhotoFile objects are shared. A null array leaves the field null, and
        /// HasItems then reports false.
        /// </summary>
        private void Init(PhotoFile[] items, AlbumView view, DUndoType type) {
            // copy images into array
            if (items != null) { this.items = (PhotoFile[])items.Clone(); }

            this.view = view;
            undoType = type;
        }

        /// <summary>
        /// Disposes each stored photo and nulls its slot, so a second call skips slots already
        /// freed.
        /// </summary>
        internal void DisposeItems() {
            // free images
            for (int k = 0; k < items.GetLength(0); k++) {
                if (items[k] != null) {
                    items[k].Dispose();
                    items[k] = null;
                }
            }
        }

        internal override bool HasItems {
            get { return (items != null && items.GetLength(0) > 0); }
        }
        internal override bool IsReversible {
            // Select steps report false here even though their Undo and Redo toggle the selection.
            get { return (undoType == DUndoType.Add || undoType == DUndoType.Remove); }
        }

        // undo text for undo and redo menu items
        internal override string Description {
            // The enum member's name serves as the menu text, for example Add or Remove.
            get { return undoType.ToString(); }
        }

        internal override void Undo() {
            if (HasItems) { Apply(true); }
        }
        internal override void Redo() {
            if (HasItems) { Apply(false); }
        }
        /// <summary>
        /// Undoing an Add removes the items again and undoing a Remove restores them, while redo
        /// does the opposite. Select runs the same toggle in both directions. Any other type does
        /// nothing.
        /// </summary>
        private void Apply(bool undo) {
            switch (undoType) {
            case DUndoType.Add:    SetRestored(!undo); break;
            case DUndoType.Remove: SetRestored(undo); break;
            case DUndoType.Select: ReapplySelection();  break;
            }
        }
        private void SetRestored(bool restore) {
            if (restore) { RestoreItems(); } else { RemoveItemsAgain(); }
        }

        private void RestoreItems() {
            if (HasItems) {
                // Layout is suspended so the container lays out once, on ResumeLayout(true),
                // rather than once per inserted tile.
                view.ItemsContainer.SuspendLayout();

                // undo delete
                AlbumItemList list = items[0].Album;
                int count = items.GetLength(0);

                list.InsertItems(items);
                // Restoring three photos adds 3 to the offset, and RemoveItemsAgain subtracts the
                // same 3, so an undo followed by a redo leaves the offset where it started.
                view.AddOffset(count);
                // Scrolls to the last restored item so that it is visible.
                view.ScrollToItem(items[count - 1]);

                view.ItemsContainer.ResumeLayout(true);
            }
        }
        private void RemoveItemsAgain() {
            if (HasItems) {
                view.ItemsContainer.SuspendLayout();

                // redo delete
                AlbumItemList list = items[0].Album;

                // The items leave the album list first, then the view drops their tiles and
                // refreshes its toolbar before the offset is lowered.
                list.RemoveItems(items);
                view.RemoveItems(items);
                view.UpdateToolbarState();
                view.AddOffset(-items.GetLength(0));  // update the offset with the negative number of images removed

                view.ItemsContainer.ResumeLayout(true);
            }
        }

        // undo/redo selection of images
        private void ReapplySelection() {
            // The same stored photos are toggled for both undo and redo, so each call reverses
            // the one before.
            if (HasItems && view != null) { view.ToggleSelected(items); }
        }
    }

    class ToggleUndoStep : UndoStep {
        private ThumbnailPanel panel;
        private bool clockwise;

        internal ToggleUndoStep(ThumbnailPanel panel, bool clockwise) { this.panel = panel; this.clockwise = clockwise; }

        internal override bool HasItems {
            // Any step holding a panel counts as having something to undo.
            get { return (panel != null); }
        }

        // undo text for undo and redo menu items
        internal override string Description {
            get { return ResourceStrings.LookupString(20814); }
        }

        /// <summary>
        /// Undo applies the opposite of the recorded direction, redo the recorded direction itself.
        /// </summary>
        internal override void Undo() { if (HasItems) { panel.Rotate(!clockwise); } }
        /// <summary>
        /// Undo rotates the opposite way, so a clockwise step is undone by an anticlockwise turn.
        /// </summary>
        internal override void Redo() { if (HasItems) { panel.Rotate( clockwise); } }
    }

    class MoveUndoStep : UndoStep {
        private AlbumView view;
        private Int32 oldWidth = -1;
        private Int32 newWidth = -1;

        internal MoveUndoStep(AlbumView view, Int32 oldWidth, Int32 newWidth) {
            this.view = view;
            this.oldWidth = oldWidth; this.newWidth = newWidth;
        }

        internal override bool HasItems {
            // A resize from 120 to 120 records nothing, so both Undo and Redo skip it.
            get { return (oldWidth != newWidth); }
        }
        internal override bool IsReversible {
            get { return true;  }
        }

        // undo text for undo and redo menu items
        internal override string Description {
            get { return ResourceStrings.LookupString(20801); }
        }

        internal override void Undo() {
            // The width field is set before ResizeTiles so both agree on the restored size.
            if (HasItems) { view.ThumbnailWidth = oldWidth; view.ResizeTiles(oldWidth, false); }
        }
        internal override void Redo() {
            if (HasItems) { view.ThumbnailWidth = newWidth; view.ResizeTiles(newWidth, false); }
        }
    }
}
