/*
 * A Windows Forms user control that shows an album's photos as thumbnail panels in a scrollable
 * host, with a toolbar and a context menu for adding, pasting, deleting, selecting all, undo and
 * redo, plus a thumbnail size slider. The constructor builds the designer components, keeps a copy
 * of the add menu items, creates the album and registers the upload progress callbacks.
 * UpdateButtons derives toolbar state from the album and the owner form's undo history, and moves
 * itself onto the UI thread when needed. ResetLayout clears the controls and offset, then calls
 * RefreshAll2, RebuildDropDownItems and UpdateButtons in that order. MoveSelection uses
 * TryGetNeighbourIndex and AdjustIndex to find the next thumbnail, records an undo entry and
 * scrolls it into view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan
{
	[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
	internal partial class AlbumView : UserControl, IAlbumView
	{
		private static readonly string DefaultButtonText;

		private static readonly string DefaultCaption;

		private static readonly int IdleTickInterval;

		private static readonly int BusyTickInterval;

		private static readonly int InlineLoadLimit;

		/// <summary>
		/// Shared by all instances and used as the total horizontal and vertical spacing around a
		/// thumbnail cell.
		/// </summary>
		private static Size CellMargin;

		private Rectangle FrameBounds = default(Rectangle);

		private Point dragOrigin = default(Point);

		private Point LastMousePoint = default(Point);

		private bool IsFrameSelecting;

		private bool IsFrameDrawn;

		private MainForm Owner;

		private ToolStripItem[] CachedDropDownItems;

		/// <summary>
		/// Replaced with a new album by CreateAlbum, both in the constructor and in RefreshAll2.
		/// </summary>
		private AlbumItemList CurrentAlbum;

		private ThumbnailPanel SelectedItem;

		private ThumbnailPanel HoverItem;

		private Rectangle HighlightBounds;

		private DropPosition DropSide;

		private ThumbnailPanel CachedItem;

		/// <summary>
		/// During MoveSelection this holds the previously selected item followed by the newly
		/// selected one, and PushSelectUndo is called right after it is filled.
		/// </summary>
		private List<PhotoFile> selectedItems = new List<PhotoFile>();

		private List<PhotoFile> LoadedItems = new List<PhotoFile>();

		private GridLayout LayoutState = new GridLayout();

		private TreeNode RootNode = new TreeNode();

		private GalriLix.ProgressDialog progressDialog;

		private Size thumbnailSize;

		private Point ToolTipLocation = new Point(0, 0);

		private object SyncRoot = new object();

		private object syncLock = new object();

		private string DropDownToolTip = "";

		private double ScrollRatio;

		/// <summary>
		/// Grows through AddOffset and is set back to zero only by ResetLayout.
		/// </summary>
		private int AccumulatedOffset;

		private int ItemsPerRow;

		private int ValidImageCount;

		private int AddedCount;

		private int MissingCount;

		private int PageCapacity;

		/// <summary>
		/// Holds the raw slider value, while thumbnailSize holds the pixel size that
		/// ThumbnailPanel.CalculateSize derives from it.
		/// </summary>
		private int ThumbnailSizeSetting;

		private bool IsBackgroundLoad;

		private bool IsBusy;

		private bool IsInitialized;

		private bool IsLimitReached;

		private bool IsUploadCancelled;

		private bool ThumbnailsShown = true;

		private bool NavigationShown = true;

		private bool CaptionsShown = true;

		private bool AbortResize;

		private bool IsResizing;

		private bool IsFirstLoad = true;

		private IContainer components;

		private Timer refreshTimer;

		private Panel thumbnailHost;

		private ToolStrip toolStrip;

		private ToolStripDropDownButton AddMenuButton;

		private ToolStripMenuItem OpenFilesMenuItem;

		private ToolStripSeparator OpenFilesSeparator;

		private ToolStripMenuItem PasteMenuItem;

		private ToolStripSeparator PasteSeparator;

		private ToolStripMenuItem CameraImportMenuItem;

		private ToolStripButton DeleteButton;

		private ToolStripButton SelectAllButton;

		private ToolStripButton UndoButton;

		private ToolStripButton RedoButton;

		private ToolStripSeparator ToolbarSeparator;

		private ChannelScrollBar scrollBar;

		private SelectionHost SizeSliderHost;

		private Panel itemPanel;

		private ContextMenuStrip contextMenu;

		private ToolStripMenuItem ContextOpenMenuItem;

		private ToolStripSeparator ContextSeparatorOne;

		private ToolStripMenuItem ContextPasteItem;

		private ToolStripSeparator ContextSeparatorTwo;

		private ToolStripMenuItem ContextCameraImportItem;

		private ImageList ThumbnailImages;

		private ToolTip HoverToolTip;

		private Panel overlayPanel;

		private Label StatusLabel;

		private ImageList IconImages;

		private ToolStripMenuItem BrowseFolderMenuItem;

		private ToolStripSeparator BrowseFolderSeparator;

		private ToolStripMenuItem ContextBrowseFolderItem;

		private ToolStripSeparator ContextBrowseFolderSeparator;

		internal AlbumView(MainForm owner)
		{
			InitializeComponent();
			Owner = owner;
			// Matches the custom scroll bar width to the system's standard vertical scroll bar
			// width.
			scrollBar.Width = SystemInformation.VerticalScrollBarWidth;
			SelectAllButton.AutoSize = false;
			SelectAllButton.Text = DefaultButtonText;
			SelectAllButton.Image = Properties.Resources.SelectAll;
			// Lays out the tool strip again because the select-all button was switched to a fixed
			// size and given new text and an image.
			toolStrip.PerformLayout();
			ThumbnailSizeSetting = SizeSliderHost.Slider.Value;
			thumbnailSize = ThumbnailPanel.CalculateSize(SizeSliderHost.Slider.Value);
			// Keeps a copy of the add menu items, so RebuildDropDownItems can add them back after
			// the drop-down has been emptied.
			CachedDropDownItems = new ToolStripItem[AddMenuButton.DropDownItems.Count];
			AddMenuButton.DropDownItems.CopyTo(CachedDropDownItems, 0);
			MouseWheel += new MouseEventHandler(OnMouseWheel);
			SizeSliderHost.ValueChanged += new EventHandler<SelectionEventArgs>(OnSizeSliderChanged);
			Dock = DockStyle.Fill;
			CreateAlbum();
			Padding margin = itemPanel.Margin;
			// The cell margin is the sum of the panel margins. For example, margins of 3 on each
			// side give 6 by 6. This static value is overwritten by every new instance.
			CellMargin = new Size(margin.Left + itemPanel.Margin.Right, itemPanel.Margin.Top + itemPanel.Margin.Bottom);
			// Registers the handlers that receive progress and completion events from the upload
			// workers.
			UploadWorkerPool.SetCallbacks(new ProgressChangedEventHandler(OnUploadProgressChanged), new RunWorkerCompletedEventHandler(OnUploadWorkerCompleted));
		}

		private void HandleInitialized(object sender, EventArgs e)
		{
			IsFirstLoad = false;
		}

		internal Panel ThumbnailHost
		{
			get
			{
				return thumbnailHost;
			}
		}

		internal GridLayout LayoutStateView
		{
			get
			{
				return LayoutState;
			}
		}

		internal Panel ItemsContainer
		{
			get
			{
				return itemPanel;
			}
		}

		internal AlbumItemList Album
		{
			get
			{
				return CurrentAlbum;
			}
		}

		internal bool NavigationEnabled
		{
			get
			{
				return NavigationShown;
			}
			set
			{
				NavigationShown = value;
			}
		}

		internal bool CaptionsEnabled
		{
			get
			{
				return CaptionsShown;
			}
			set
			{
				CaptionsShown = value;
			}
		}

		internal bool ThumbnailsEnabled
		{
			get
			{
				return ThumbnailsShown;
			}
			set
			{
				ThumbnailsShown = value;
			}
		}

		internal int ThumbnailWidth
		{
			get
			{
				return thumbnailSize.Width;
			}
			set
			{
				// Sets the slider, the stored setting and the derived size together. The getter
				// returns the derived width, so reading the property back can give a different
				// number from the value that was set.
				SizeSliderHost.Slider.Value = value;
				ThumbnailSizeSetting = value;
				thumbnailSize = ThumbnailPanel.CalculateSize(value);
			}
		}

		internal ImageList ThumbnailImageList => ThumbnailImages;

		/// <summary>
		/// Adds the tool strip height to the screen Y coordinate returned by PointToScreen, then
		/// casts the sum to short.
		/// </summary>
		internal short ToolStripBottom => (short)(toolStrip.PointToScreen(toolStrip.Location).Y + toolStrip.Height);

		internal TreeNode TreeRoot => RootNode;

		private void CloseProgressDialog()
		{
			// Does nothing during a background load, or when there is no dialog or it has already
			// been disposed.
			if (IsBackgroundLoad || progressDialog == null || progressDialog.IsDisposed)
			{
				return;
			}
			IsBackgroundLoad = false;
			// Invoke runs Close on the UI thread and waits for it to finish before returning.
			Invoke(new MethodInvoker(progressDialog.Close));
		}

		internal bool HasSelection => CurrentAlbum.HasItems;

		internal int CurrentOffset => AccumulatedOffset;

		public int PhotoCount => CurrentAlbum.Count;

		internal int SelectedCount => CurrentAlbum.SelectedCount;

		internal void AddOffset(int offset)
		{
			AccumulatedOffset += offset;
		}

		internal void UpdateButtons()
		{
			// When called from another thread, this queues the same method on the UI thread and
			// returns at once without waiting for it.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(UpdateButtons));
				return;
			}
			bool hasSelection = HasSelection;
			DeleteButton.Enabled = SelectedCount > 0;
			SelectAllButton.Enabled = hasSelection;
			SizeSliderHost.Enabled = hasSelection;
			// Captions are turned off whenever the album has items and turned back on when it is
			// empty.
			CaptionsShown = !hasSelection;
			UndoButton.Enabled = Owner.HasUndo;
			RedoButton.Enabled = Owner.HasRedo;
			UpdateSelectAllButton();
		}

		internal void SetEmptyStateHidden(bool hasPhotos)
		{
			// The overlay is visible only when there are no photos.
			overlayPanel.Visible = !hasPhotos;
		}

		internal void RebuildDropDownItems()
		{
			// Puts the cached add menu items back into the drop-down and restores the saved
			// tooltip text.
			AddMenuButton.DropDownItems.AddRange(CachedDropDownItems);
			AddMenuButton.ToolTipText = DropDownToolTip;
			Refresh();
		}

		internal void SelectAll()
		{
			SetAlbumItemsSelected(true);
		}

		internal void SetPasteEnabled(bool enabled)
		{
			// Changes are ignored while the control is hidden, so the paste items keep their
			// previous state until the next call made while visible.
			if (Visible)
			{
				PasteMenuItem.Enabled = enabled;
				ContextPasteItem.Enabled = enabled;
			}
		}

		internal void ResetLayout()
		{
			// The controls and the offset are cleared first, so the new album built by RefreshAll2
			// starts from an empty panel. UpdateButtons runs last so that it reads the fresh
			// album.
			ClearControls();
			AccumulatedOffset = 0;
			toolStrip.PerformLayout();
			toolStrip.Refresh();
			RefreshAll2();
			RebuildDropDownItems();
			UpdateButtons();
		}

		internal void RefreshAll2()
		{
			ClearControls();
			// Empties the tree, creates a new album, shows the empty overlay and hides the scroll
			// bar. It then forces a garbage collection and deletes the files in the cache folder.
			RootNode.Nodes.Clear();
			CreateAlbum();
			overlayPanel.Visible = true;
			scrollBar.Visible = false;
			GC.Collect();
			Refresh();
			ScanService.ClearDirectoryFiles(AlbumStorage.GetFolderPath(FolderKind.Cache));
		}

		internal void UpdateToolbarState()
		{
			SyncControls();
			RefreshLayout();
			// Refresh is queued with BeginInvoke, so it runs after the current message has been
			// handled.
			BeginInvoke(new MethodInvoker(Refresh));
			Owner.UpdateStatus();
			UpdateButtons();
		}

		internal void ScrollToTop()
		{
			// Scrolling happens only while the scroll bar is visible and navigation is enabled.
			if (scrollBar.Visible && NavigationShown)
			{
				scrollBar.Value = 0;
			}
		}

		internal void ScrollToItem(PhotoFile item)
		{
			ScrollToControl(FindItem(item), true);
		}

		internal void ScrollToControl(ThumbnailPanel panel, bool centered)
		{
			if (panel == null || !NavigationShown)
			{
				return;
			}
			AlbumItemList album = panel.Item.Album;
			Point location = itemPanel.PointToScreen(panel.Center);
			Rectangle bounds = RectangleToScreen(thumbnailHost.Bounds);
			// Nothing moves when the panel's centre is already inside the visible host area, or
			// when the item has no album.
			if (bounds.Contains(location) || album == null)
			{
				return;
			}
			int y;
			if (centered)
			{
				// Centres the thumbnail vertically. For example, a panel at Y 900 with a thumbnail
				// offset of 10, a control height of 500 and a thumbnail height of 100 gives 910 -
				// 200 = 710.
				y = panel.Location.Y + panel.Thumbnail.Location.Y - (Height - thumbnailSize.Height) / 2;
			}
			else if (location.Y < bounds.Top)
			{
				// For an item above the view, the position moves up by the overshoot plus one
				// thumbnail height. For example, position 1000, top 200 and centre 150 give 1000 -
				// 50 - 100 = 850.
				y = LayoutState.Position - (bounds.Top - location.Y) - thumbnailSize.Height;
			}
			else
			{
				y = LayoutState.Position + location.Y - bounds.Bottom + thumbnailSize.Height;
			}
			// Clamps the position to zero and to the scroll bar maximum minus the viewport size
			// before applying it to both the layout state and the scroll bar.
			y = Math.Max(0, y);
			y = Math.Min(y, scrollBar.Maximum - scrollBar.ViewportSize);
			LayoutState.Position = y;
			scrollBar.Value = y;
		}

		internal void MoveSelection(bool forward)
		{
			// Only moves when exactly one item counts toward SelectedCount and the selected panel
			// still exists.
			if (!NavigationShown || SelectedCount != 1 || SelectedItem == null || SelectedItem.IsDisposed || !TryGetNeighbourIndex(SelectedItem, forward, out var index))
			{
				return;
			}
			// This is null when the control at that index is not a ThumbnailPanel. In that case
			// the old item is deselected and nothing new is selected.
			ThumbnailPanel next = itemPanel.Controls[index] as ThumbnailPanel;
			SetItemSelected(SelectedItem, false);
			selectedItems.Clear();
			selectedItems.Add(SelectedItem.Item);
			if (next != null)
			{
				SetItemSelected(next, true);
				selectedItems.Add(next.Item);
			}
			PushSelectUndo();
			ScrollToControl(next, false);
		}

		private bool TryGetNeighbourIndex(ThumbnailPanel panel, bool forward, out int index)
		{
			bool result = false;
			index = itemPanel.Controls.IndexOf(panel);
			// Controls that are not thumbnails are stepped over. For example, with five controls,
			// moving forward from index 4 gives 5, which wraps to 0, and becomes 1 when control 0
			// is not a ThumbnailPanel.
			if (IsValidIndex(index))
			{
				// Records the current item before moving. MoveSelection clears the list
				// afterwards, so this entry does not survive.
				selectedItems.Add(panel.Item);
				int step = forward ? 1 : -1;
				index += step;
				index = AdjustIndex(index, step);
				if (index >= itemPanel.Controls.Count)
				{
					index = 0;
				}
				else if (index < 0)
				{
					index = itemPanel.Controls.Count - 1;
				}
				index = AdjustIndex(index, step);
				result = true;
			}
			return result;
		}

		private bool IsValidIndex(int index)
		{
			return index >= 0 && index < itemPanel.Controls.Count;
		}

		private int AdjustIndex(int index, int step)
		{
			// Out-of-range indexes are returned unchanged so that the caller can wrap them.
			if (!IsValidIndex(index))
			{
				return index;
			}
			// Steps over at most one non-thumbnail control and does not check the range again
			// after stepping.
			if (!(itemPanel.Controls[index] is ThumbnailPanel))
			{
				index += step;
			}
			return index;
		}
	}
}
