using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using GalriLix;

namespace PritaVan
{
  internal partial class AlbumView : UserControl, IAlbumView
  {

    // ************************************************************************
    //
    //
    //
    // INITIALIZATION STUFF
    //
    //
    //
    // ************************************************************************

    static AlbumView()
    {
      // The static constructor runs once per type, before any AlbumView instance is created.
      DefaultButtonText = ResourceStrings.LookupString(12586);
      // DefaultCaption uses the same string id as the text of SelectAllButton, so the caption and
      // that button's default label read the same.
      DefaultCaption = ResourceStrings.LookupString(15706);

      // Busy ticks are eight times slower than idle ticks (2000 / 250 = 8). The designer sets
      // refreshTimer to 1000 on its own, so these values take effect only where other code assigns
      // them.
      IdleTickInterval = 250;
      BusyTickInterval = 2000;
      InlineLoadLimit = 5;

    }// End of constructor of initialize stuff

    // ************************************************************************
    //
    //
    //
    // WINDOW STUFF - LAYOUT, NAMES, ...
    //
    //
    //
    // ************************************************************************

    // ========================================================================
    //
    // Set up stuff
    //
    // ========================================================================
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlbumView));
      this.refreshTimer = new System.Windows.Forms.Timer(this.components);
      this.thumbnailHost = new System.Windows.Forms.Panel();
      this.overlayPanel = new System.Windows.Forms.Panel();
      this.StatusLabel = new System.Windows.Forms.Label();
      this.itemPanel = new System.Windows.Forms.Panel();
      this.scrollBar = new ChannelScrollBar();
      this.IconImages = new System.Windows.Forms.ImageList(this.components);
      this.ThumbnailImages = new System.Windows.Forms.ImageList(this.components);
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.AddMenuButton = new System.Windows.Forms.ToolStripDropDownButton();
      this.OpenFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.OpenFilesSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.BrowseFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.BrowseFolderSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.PasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.PasteSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.CameraImportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.DeleteButton = new System.Windows.Forms.ToolStripButton();
      this.SelectAllButton = new System.Windows.Forms.ToolStripButton();
      this.UndoButton = new System.Windows.Forms.ToolStripButton();
      this.RedoButton = new System.Windows.Forms.ToolStripButton();
      this.ToolbarSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.SizeSliderHost = new SelectionHost();
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ContextOpenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ContextSeparatorOne = new System.Windows.Forms.ToolStripSeparator();
      this.ContextBrowseFolderItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ContextBrowseFolderSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.ContextPasteItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ContextSeparatorTwo = new System.Windows.Forms.ToolStripSeparator();
      this.ContextCameraImportItem = new System.Windows.Forms.ToolStripMenuItem();
      this.HoverToolTip = new System.Windows.Forms.ToolTip(this.components);

      this.thumbnailHost.SuspendLayout();
      this.overlayPanel.SuspendLayout();
      this.toolStrip.SuspendLayout();
      this.contextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // refreshTimer
      // 
      this.refreshTimer.Interval = 1000;
      this.refreshTimer.Tick += new System.EventHandler(this.OnPollTick);
      // 
      // thumbnailHost
      // 
      this.thumbnailHost.AllowDrop = true;
      this.thumbnailHost.BackColor = System.Drawing.Color.White;
      this.thumbnailHost.Controls.Add(this.overlayPanel);
      this.thumbnailHost.Controls.Add(this.itemPanel);
      this.thumbnailHost.Controls.Add(this.scrollBar);
      this.thumbnailHost.Dock = System.Windows.Forms.DockStyle.Fill;
      this.thumbnailHost.Location = new System.Drawing.Point(0, 25);
      this.thumbnailHost.Name = ResourceStrings.LookupString(15738);
      this.thumbnailHost.Size = new System.Drawing.Size(984, 566);
      this.thumbnailHost.TabIndex = 2;
      this.thumbnailHost.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnPanelDragDrop);
      this.thumbnailHost.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnPanelDragEnter);
      this.thumbnailHost.DragOver += new System.Windows.Forms.DragEventHandler(this.OnPanelDragOver);
      this.thumbnailHost.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RouteMouseDownNoTile);
      // 
      // overlayPanel
      // 
      this.overlayPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.overlayPanel.Controls.Add(this.StatusLabel);
      this.overlayPanel.Location = new System.Drawing.Point(156, 178);
      this.overlayPanel.Name = ResourceStrings.LookupString(12380);
      this.overlayPanel.Size = new System.Drawing.Size(655, 207);
      this.overlayPanel.TabIndex = 0;
      this.overlayPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnPanelDragDrop);
      this.overlayPanel.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnPanelDragEnter);
      this.overlayPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.OnPanelDragOver);
      this.overlayPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseClickOff);
      this.overlayPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnPanelRightClick);
      // 
      // StatusLabel
      // 
      this.StatusLabel.AllowDrop = true;
      this.StatusLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.StatusLabel.Font = new System.Drawing.Font(ResourceStrings.LookupString(15731), 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.StatusLabel.ForeColor = System.Drawing.Color.DimGray;
      this.StatusLabel.Location = new System.Drawing.Point(127, 83);
      this.StatusLabel.Name = ResourceStrings.LookupString(15733);
      this.StatusLabel.Size = new System.Drawing.Size(400, 41);
      this.StatusLabel.TabIndex = 7;
      this.StatusLabel.Text = ResourceStrings.LookupString(16283);
      this.StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.StatusLabel.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnPanelDragDrop);
      this.StatusLabel.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnPanelDragEnter);
      this.StatusLabel.DragOver += new System.Windows.Forms.DragEventHandler(this.OnPanelDragOver);
      this.StatusLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnPanelRightClick);
      // 
      // itemPanel
      // 
      this.itemPanel.AllowDrop = true;
      this.itemPanel.BackColor = System.Drawing.Color.Transparent;
      this.itemPanel.Location = new System.Drawing.Point(0, 0);
      this.itemPanel.Margin = new System.Windows.Forms.Padding(2);
      this.itemPanel.Name = ResourceStrings.LookupString(16260);
      this.itemPanel.Size = new System.Drawing.Size(966, 563);
      this.itemPanel.TabIndex = 2;
      this.itemPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnPanelDragDrop);
      this.itemPanel.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnPanelDragEnter);
      this.itemPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.OnPanelDragOver);
      this.itemPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaintThumbnails);
      this.itemPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseClickOff);
      this.itemPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseDown);
      this.itemPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseMove);
      this.itemPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseUp);
      // 
      // scrollBar
      // 
      this.scrollBar.BackColor = System.Drawing.Color.Gainsboro;
      this.scrollBar.CausesValidation = false;
      this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
      this.scrollBar.LargeChange = 10;
      this.scrollBar.Location = new System.Drawing.Point(967, 0);
      this.scrollBar.Maximum = 100;
      this.scrollBar.Minimum = 0;
      this.scrollBar.MinimumSize = new System.Drawing.Size(17, 84);
      this.scrollBar.Name = ResourceStrings.LookupString(12607);
      this.scrollBar.Size = new System.Drawing.Size(17, 566);
      this.scrollBar.SmallChange = 1;
      this.scrollBar.TabIndex = 1;
      this.scrollBar.Value = 0;
      this.scrollBar.Visible = false;
      this.scrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnScrolled);
      // 
      // IconImages
      // 
      this.IconImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(ResourceStrings.LookupString(15891))));
      this.IconImages.TransparentColor = System.Drawing.Color.Fuchsia;
      this.IconImages.Images.SetKeyName(0, ResourceStrings.LookupString(15908));
      // 
      // ThumbnailImages
      // 
      this.ThumbnailImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(ResourceStrings.LookupString(15965))));
      this.ThumbnailImages.TransparentColor = System.Drawing.Color.Fuchsia;
      this.ThumbnailImages.Images.SetKeyName(0, ResourceStrings.LookupString(15992));
      this.ThumbnailImages.Images.SetKeyName(1, ResourceStrings.LookupString(16108));
      this.ThumbnailImages.Images.SetKeyName(2, ResourceStrings.LookupString(15913));
      this.ThumbnailImages.Images.SetKeyName(3, ResourceStrings.LookupString(15929));
      this.ThumbnailImages.Images.SetKeyName(4, ResourceStrings.LookupString(15982));
      // 
      // toolStrip
      // 
      this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
      this.toolStrip.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddMenuButton,
            this.DeleteButton,
            this.SelectAllButton,
            this.UndoButton,
            this.RedoButton,
            this.ToolbarSeparator,
            this.SizeSliderHost});
      this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = ResourceStrings.LookupString(16327);
      this.toolStrip.Size = new System.Drawing.Size(984, 25);
      this.toolStrip.TabIndex = 5;
      this.toolStrip.Text = ResourceStrings.LookupString(16327);
      // 
      // AddMenuButton
      // 
      this.AddMenuButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.AddMenuButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpenFilesMenuItem,
            this.OpenFilesSeparator,
            this.BrowseFolderMenuItem,
            this.BrowseFolderSeparator,
            this.PasteMenuItem,
            this.PasteSeparator,
            this.CameraImportMenuItem});
      this.AddMenuButton.Image = PritaVan.Properties.Resources.AddPhotos;
      this.AddMenuButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.AddMenuButton.Name = ResourceStrings.LookupString(16381);
      this.AddMenuButton.Size = new System.Drawing.Size(42, 22);
      this.AddMenuButton.Text = ResourceStrings.LookupString(14820);
      this.AddMenuButton.ToolTipText = ResourceStrings.LookupString(16154);
      // 
      // OpenFilesMenuItem
      // 
      this.OpenFilesMenuItem.Name = ResourceStrings.LookupString(16134);
      this.OpenFilesMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.OpenFilesMenuItem.Size = new System.Drawing.Size(276, 22);
      this.OpenFilesMenuItem.Text = ResourceStrings.LookupString(16175);
      this.OpenFilesMenuItem.Click += new System.EventHandler(this.OnOpenFilesClick);
      // 
      // OpenFilesSeparator
      // 
      this.OpenFilesSeparator.Name = ResourceStrings.LookupString(16223);
      this.OpenFilesSeparator.Size = new System.Drawing.Size(273, 6);
      // 
      // BrowseFolderMenuItem
      // 
      this.BrowseFolderMenuItem.Name = ResourceStrings.LookupString(15830);
      this.BrowseFolderMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.BrowseFolderMenuItem.Size = new System.Drawing.Size(276, 22);
      this.BrowseFolderMenuItem.Text = ResourceStrings.LookupString(15813);
      this.BrowseFolderMenuItem.Click += new System.EventHandler(this.OnBrowseFolderClick);
      // 
      // BrowseFolderSeparator
      // 
      this.BrowseFolderSeparator.Name = ResourceStrings.LookupString(15840);
      this.BrowseFolderSeparator.Size = new System.Drawing.Size(273, 6);
      // 
      // PasteMenuItem
      // 
      this.PasteMenuItem.Name = ResourceStrings.LookupString(15636);
      this.PasteMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.PasteMenuItem.Size = new System.Drawing.Size(276, 22);
      this.PasteMenuItem.Text = ResourceStrings.LookupString(15672);
      this.PasteMenuItem.Click += new System.EventHandler(this.OnPasteClick);
      // 
      // PasteSeparator
      // 
      this.PasteSeparator.Name = ResourceStrings.LookupString(12495);
      this.PasteSeparator.Size = new System.Drawing.Size(273, 6);
      // 
      // CameraImportMenuItem
      // 
      this.CameraImportMenuItem.Name = ResourceStrings.LookupString(12535);
      this.CameraImportMenuItem.Size = new System.Drawing.Size(276, 22);
      this.CameraImportMenuItem.Text = ResourceStrings.LookupString(12310);
      this.CameraImportMenuItem.Click += new System.EventHandler(this.OnCameraImportClick);
      // 
      // DeleteButton
      // 
      this.DeleteButton.AutoToolTip = false;
      this.DeleteButton.Enabled = false;
      this.DeleteButton.Image = PritaVan.Properties.Resources.Delete;
      this.DeleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.DeleteButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.DeleteButton.Name = ResourceStrings.LookupString(12328);
      this.DeleteButton.Size = new System.Drawing.Size(71, 22);
      this.DeleteButton.Text = ResourceStrings.LookupString(12778);
      this.DeleteButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.DeleteButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.DeleteButton.ToolTipText = ResourceStrings.LookupString(12770);
      this.DeleteButton.Click += new System.EventHandler(this.OnDeleteClick);
      // 
      // SelectAllButton
      // 
      this.SelectAllButton.AutoToolTip = false;
      this.SelectAllButton.Enabled = false;
      this.SelectAllButton.Image = PritaVan.Properties.Resources.SelectNone;
      this.SelectAllButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.SelectAllButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.SelectAllButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.SelectAllButton.Name = ResourceStrings.LookupString(15667);
      this.SelectAllButton.Size = new System.Drawing.Size(90, 22);
      this.SelectAllButton.Text = ResourceStrings.LookupString(15706);
      this.SelectAllButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.SelectAllButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.SelectAllButton.ToolTipText = ResourceStrings.LookupString(15700);
      this.SelectAllButton.Click += new System.EventHandler(this.OnSelectAllClick);
      // 
      // UndoButton
      // 
      this.UndoButton.AutoToolTip = false;
      this.UndoButton.Enabled = false;
      this.UndoButton.Image = PritaVan.Properties.Resources.Undo;
      this.UndoButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.UndoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.UndoButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.UndoButton.Name = ResourceStrings.LookupString(16304);
      this.UndoButton.Size = new System.Drawing.Size(56, 22);
      this.UndoButton.Text = ResourceStrings.LookupString(16294);
      this.UndoButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.UndoButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.UndoButton.ToolTipText = ResourceStrings.LookupString(16344);
      this.UndoButton.Click += new System.EventHandler(this.OnUndoClick);
      // 
      // RedoButton
      // 
      this.RedoButton.AutoToolTip = false;
      this.RedoButton.Enabled = false;
      this.RedoButton.Image = PritaVan.Properties.Resources.Redo;
      this.RedoButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.RedoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.RedoButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.RedoButton.Name = ResourceStrings.LookupString(12365);
      this.RedoButton.Size = new System.Drawing.Size(55, 22);
      this.RedoButton.Text = ResourceStrings.LookupString(12403);
      this.RedoButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.RedoButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.RedoButton.ToolTipText = ResourceStrings.LookupString(12405);
      this.RedoButton.Click += new System.EventHandler(this.OnRedoClick);
      // 
      // ToolbarSeparator
      // 
      this.ToolbarSeparator.Name = ResourceStrings.LookupString(12388);
      this.ToolbarSeparator.Size = new System.Drawing.Size(6, 25);
      // 
      // SizeSliderHost
      // 
      this.SizeSliderHost.BackColor = System.Drawing.Color.Transparent;
      this.SizeSliderHost.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.LookupString(16199))));
      this.SizeSliderHost.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.SizeSliderHost.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.SizeSliderHost.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
      this.SizeSliderHost.Name = ResourceStrings.LookupString(12438);
      this.SizeSliderHost.Size = new System.Drawing.Size(142, 22);
      this.SizeSliderHost.ToolTipText = ResourceStrings.LookupString(12416);
      // 
      // contextMenu
      // 
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextOpenMenuItem,
            this.ContextSeparatorOne,
            this.ContextBrowseFolderItem,
            this.ContextBrowseFolderSeparator,
            this.ContextPasteItem,
            this.ContextSeparatorTwo,
            this.ContextCameraImportItem});
      this.contextMenu.Name = ResourceStrings.LookupString(16225);
      this.contextMenu.Size = new System.Drawing.Size(234, 110);
      // 
      // ContextOpenMenuItem
      // 
      this.ContextOpenMenuItem.Name = ResourceStrings.LookupString(12504);
      this.ContextOpenMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.ContextOpenMenuItem.Size = new System.Drawing.Size(233, 22);
      this.ContextOpenMenuItem.Text = ResourceStrings.LookupString(15719);
      this.ContextOpenMenuItem.Click += new System.EventHandler(this.OnOpenFilesClick);
      // 
      // ContextSeparatorOne
      // 
      this.ContextSeparatorOne.Name = ResourceStrings.LookupString(16011);
      this.ContextSeparatorOne.Size = new System.Drawing.Size(230, 6);
      // 
      // ContextBrowseFolderItem
      // 
      this.ContextBrowseFolderItem.Name = ResourceStrings.LookupString(16063);
      this.ContextBrowseFolderItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.ContextBrowseFolderItem.Size = new System.Drawing.Size(233, 22);
      this.ContextBrowseFolderItem.Text = ResourceStrings.LookupString(16093);
      this.ContextBrowseFolderItem.Click += new System.EventHandler(this.OnBrowseFolderClick);
      // 
      // ContextBrowseFolderSeparator
      // 
      this.ContextBrowseFolderSeparator.Name = ResourceStrings.LookupString(16120);
      this.ContextBrowseFolderSeparator.Size = new System.Drawing.Size(230, 6);
      // 
      // ContextPasteItem
      // 
      this.ContextPasteItem.Name = ResourceStrings.LookupString(12680);
      this.ContextPasteItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.ContextPasteItem.Size = new System.Drawing.Size(233, 22);
      this.ContextPasteItem.Text = ResourceStrings.LookupString(15672);
      this.ContextPasteItem.Click += new System.EventHandler(this.OnPasteClick);
      // 
      // ContextSeparatorTwo
      // 
      this.ContextSeparatorTwo.Name = ResourceStrings.LookupString(12733);
      this.ContextSeparatorTwo.Size = new System.Drawing.Size(230, 6);
      // 
      // ContextCameraImportItem
      // 
      this.ContextCameraImportItem.Name = ResourceStrings.LookupString(12705);
      this.ContextCameraImportItem.Size = new System.Drawing.Size(233, 22);
      this.ContextCameraImportItem.Text = ResourceStrings.LookupString(12747);
      this.ContextCameraImportItem.Click += new System.EventHandler(this.OnCameraImportClick);
      // 
      // HoverToolTip
      // 
      this.HoverToolTip.AutomaticDelay = 10;
      this.HoverToolTip.AutoPopDelay = 2000;
      this.HoverToolTip.InitialDelay = 10;
      this.HoverToolTip.ReshowDelay = 2;
      this.HoverToolTip.ShowAlways = true;
      // 
      // AlbumView
      // 
      this.AllowDrop = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.thumbnailHost);
      this.Controls.Add(this.toolStrip);
      this.DoubleBuffered = true;
      this.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = ResourceStrings.LookupString(16329);
      this.Size = new System.Drawing.Size(984, 591);
      this.Load += new System.EventHandler(this.HandleInitialized);
      this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnPanelDragDrop);
      this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnPanelDragEnter);
      this.DragOver += new System.Windows.Forms.DragEventHandler(this.OnPanelDragOver);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseClickOff);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseDown);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseMove);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseUp);
      this.Resize += new System.EventHandler(this.UpdateLayout);
      this.thumbnailHost.ResumeLayout(false);
      this.overlayPanel.ResumeLayout(false);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.contextMenu.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }// End of method InitializeComponent



    // ************************************************************************
    //
    //
    //
    // DELEGATES TO ACTUALLY DO THE WORK
    //
    //
    //
    // ************************************************************************

    private delegate void AlbumNodeHandler(XmlNode xmlAlbumNode);
    private delegate void PhotoControlHandler(ThumbnailPanel photoControl);
    private delegate void UploadPhotosHandler(List<PhotoFile> uploadPhotos);
    private delegate void ImportHandler(StringCollection photoFiles);
    private delegate void FolderNamesHandler(StringCollection folderNames, string rootFolder);
    private delegate void ScrollOffsetHandler(int newScrollOffset);

  }// End of class AlbumView
}// End of namespace PritaVan
