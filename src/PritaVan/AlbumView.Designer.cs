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
      // DefaultCaption uses the same string id as the text of RefreshButton, so the caption and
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
      this.ThumbnailPanel = new System.Windows.Forms.Panel();
      this.overlayPanel = new System.Windows.Forms.Panel();
      this.StatusLabel = new System.Windows.Forms.Label();
      this.itemPanel = new System.Windows.Forms.Panel();
      this.scrollBar = new ChannelScrollBar();
      this.IconImages = new System.Windows.Forms.ImageList(this.components);
      this.ThumbnailImages = new System.Windows.Forms.ImageList(this.components);
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.ViewMenuButton = new System.Windows.Forms.ToolStripDropDownButton();
      this.ViewModeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ViewMenuSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.SettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.SettingsSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.SlideshowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.SlideshowSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.FullscreenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.PreviousButton = new System.Windows.Forms.ToolStripButton();
      this.RefreshButton = new System.Windows.Forms.ToolStripButton();
      this.NextButton = new System.Windows.Forms.ToolStripButton();
      this.LastButton = new System.Windows.Forms.ToolStripButton();
      this.ToolbarSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.NavigatorHost = new SelectionHost();
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ContextOpenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ContextSeparatorOne = new System.Windows.Forms.ToolStripSeparator();
      this.HelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.HelpSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.ContextSlideshowItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ContextSeparatorTwo = new System.Windows.Forms.ToolStripSeparator();
      this.ContextDeleteItem = new System.Windows.Forms.ToolStripMenuItem();
      this.HoverToolTip = new System.Windows.Forms.ToolTip(this.components);

      this.ThumbnailPanel.SuspendLayout();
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
      // ThumbnailPanel
      // 
      this.ThumbnailPanel.AllowDrop = true;
      this.ThumbnailPanel.BackColor = System.Drawing.Color.White;
      this.ThumbnailPanel.Controls.Add(this.overlayPanel);
      this.ThumbnailPanel.Controls.Add(this.itemPanel);
      this.ThumbnailPanel.Controls.Add(this.scrollBar);
      this.ThumbnailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ThumbnailPanel.Location = new System.Drawing.Point(0, 25);
      this.ThumbnailPanel.Name = ResourceStrings.LookupString(15738);
      this.ThumbnailPanel.Size = new System.Drawing.Size(984, 566);
      this.ThumbnailPanel.TabIndex = 2;
      this.ThumbnailPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnPanelDragDrop);
      this.ThumbnailPanel.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnPanelDragEnter);
      this.ThumbnailPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.OnPanelDragOver);
      this.ThumbnailPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RouteMouseDownNoTile);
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
      this.itemPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTileMouseDown);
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
            this.ViewMenuButton,
            this.PreviousButton,
            this.RefreshButton,
            this.NextButton,
            this.LastButton,
            this.ToolbarSeparator,
            this.NavigatorHost});
      this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = ResourceStrings.LookupString(16327);
      this.toolStrip.Size = new System.Drawing.Size(984, 25);
      this.toolStrip.TabIndex = 5;
      this.toolStrip.Text = ResourceStrings.LookupString(16327);
      // 
      // ViewMenuButton
      // 
      this.ViewMenuButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.ViewMenuButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewModeMenuItem,
            this.ViewMenuSeparator,
            this.SettingsMenuItem,
            this.SettingsSeparator,
            this.SlideshowMenuItem,
            this.SlideshowSeparator,
            this.FullscreenMenuItem});
      this.ViewMenuButton.Image = PritaVan.Properties.Resources.Picture01;
      this.ViewMenuButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.ViewMenuButton.Name = ResourceStrings.LookupString(16381);
      this.ViewMenuButton.Size = new System.Drawing.Size(42, 22);
      this.ViewMenuButton.Text = ResourceStrings.LookupString(14820);
      this.ViewMenuButton.ToolTipText = ResourceStrings.LookupString(16154);
      // 
      // ViewModeMenuItem
      // 
      this.ViewModeMenuItem.Name = ResourceStrings.LookupString(16134);
      this.ViewModeMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.ViewModeMenuItem.Size = new System.Drawing.Size(276, 22);
      this.ViewModeMenuItem.Text = ResourceStrings.LookupString(16175);
      this.ViewModeMenuItem.Click += new System.EventHandler(this.OnOpenFilesClick);
      // 
      // ViewMenuSeparator
      // 
      this.ViewMenuSeparator.Name = ResourceStrings.LookupString(16223);
      this.ViewMenuSeparator.Size = new System.Drawing.Size(273, 6);
      // 
      // SettingsMenuItem
      // 
      this.SettingsMenuItem.Name = ResourceStrings.LookupString(15830);
      this.SettingsMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.SettingsMenuItem.Size = new System.Drawing.Size(276, 22);
      this.SettingsMenuItem.Text = ResourceStrings.LookupString(15813);
      this.SettingsMenuItem.Click += new System.EventHandler(this.OnBrowseFolderClick);
      // 
      // SettingsSeparator
      // 
      this.SettingsSeparator.Name = ResourceStrings.LookupString(15840);
      this.SettingsSeparator.Size = new System.Drawing.Size(273, 6);
      // 
      // SlideshowMenuItem
      // 
      this.SlideshowMenuItem.Name = ResourceStrings.LookupString(15636);
      this.SlideshowMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.SlideshowMenuItem.Size = new System.Drawing.Size(276, 22);
      this.SlideshowMenuItem.Text = ResourceStrings.LookupString(15672);
      this.SlideshowMenuItem.Click += new System.EventHandler(this.OnPasteClick);
      // 
      // SlideshowSeparator
      // 
      this.SlideshowSeparator.Name = ResourceStrings.LookupString(12495);
      this.SlideshowSeparator.Size = new System.Drawing.Size(273, 6);
      // 
      // FullscreenMenuItem
      // 
      this.FullscreenMenuItem.Name = ResourceStrings.LookupString(12535);
      this.FullscreenMenuItem.Size = new System.Drawing.Size(276, 22);
      this.FullscreenMenuItem.Text = ResourceStrings.LookupString(12310);
      this.FullscreenMenuItem.Click += new System.EventHandler(this.OnCameraImportClick);
      // 
      // PreviousButton
      // 
      this.PreviousButton.AutoToolTip = false;
      this.PreviousButton.Enabled = false;
      this.PreviousButton.Image = PritaVan.Properties.Resources.Picture05;
      this.PreviousButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.PreviousButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.PreviousButton.Name = ResourceStrings.LookupString(12328);
      this.PreviousButton.Size = new System.Drawing.Size(71, 22);
      this.PreviousButton.Text = ResourceStrings.LookupString(12778);
      this.PreviousButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.PreviousButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.PreviousButton.ToolTipText = ResourceStrings.LookupString(12770);
      this.PreviousButton.Click += new System.EventHandler(this.OnDeleteClick);
      // 
      // RefreshButton
      // 
      this.RefreshButton.AutoToolTip = false;
      this.RefreshButton.Enabled = false;
      this.RefreshButton.Image = PritaVan.Properties.Resources.Picture39;
      this.RefreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.RefreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.RefreshButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.RefreshButton.Name = ResourceStrings.LookupString(15667);
      this.RefreshButton.Size = new System.Drawing.Size(90, 22);
      this.RefreshButton.Text = ResourceStrings.LookupString(15706);
      this.RefreshButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.RefreshButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.RefreshButton.ToolTipText = ResourceStrings.LookupString(15700);
      this.RefreshButton.Click += new System.EventHandler(this.OnSelectAllClick);
      // 
      // NextButton
      // 
      this.NextButton.AutoToolTip = false;
      this.NextButton.Enabled = false;
      this.NextButton.Image = PritaVan.Properties.Resources.Picture38;
      this.NextButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.NextButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.NextButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.NextButton.Name = ResourceStrings.LookupString(16304);
      this.NextButton.Size = new System.Drawing.Size(56, 22);
      this.NextButton.Text = ResourceStrings.LookupString(16294);
      this.NextButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.NextButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.NextButton.ToolTipText = ResourceStrings.LookupString(16344);
      this.NextButton.Click += new System.EventHandler(this.OnUndoClick);
      // 
      // LastButton
      // 
      this.LastButton.AutoToolTip = false;
      this.LastButton.Enabled = false;
      this.LastButton.Image = PritaVan.Properties.Resources.Picture21;
      this.LastButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.LastButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.LastButton.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
      this.LastButton.Name = ResourceStrings.LookupString(12365);
      this.LastButton.Size = new System.Drawing.Size(55, 22);
      this.LastButton.Text = ResourceStrings.LookupString(12403);
      this.LastButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.LastButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.LastButton.ToolTipText = ResourceStrings.LookupString(12405);
      this.LastButton.Click += new System.EventHandler(this.OnRedoClick);
      // 
      // ToolbarSeparator
      // 
      this.ToolbarSeparator.Name = ResourceStrings.LookupString(12388);
      this.ToolbarSeparator.Size = new System.Drawing.Size(6, 25);
      // 
      // NavigatorHost
      // 
      this.NavigatorHost.BackColor = System.Drawing.Color.Transparent;
      this.NavigatorHost.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.LookupString(16199))));
      this.NavigatorHost.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.NavigatorHost.Font = new System.Drawing.Font(ResourceStrings.LookupString(7775), 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.NavigatorHost.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
      this.NavigatorHost.Name = ResourceStrings.LookupString(12438);
      this.NavigatorHost.Size = new System.Drawing.Size(142, 22);
      this.NavigatorHost.ToolTipText = ResourceStrings.LookupString(12416);
      // 
      // contextMenu
      // 
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextOpenMenuItem,
            this.ContextSeparatorOne,
            this.HelpMenuItem,
            this.HelpSeparator,
            this.ContextSlideshowItem,
            this.ContextSeparatorTwo,
            this.ContextDeleteItem});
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
      // HelpMenuItem
      // 
      this.HelpMenuItem.Name = ResourceStrings.LookupString(16063);
      this.HelpMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.HelpMenuItem.Size = new System.Drawing.Size(233, 22);
      this.HelpMenuItem.Text = ResourceStrings.LookupString(16093);
      this.HelpMenuItem.Click += new System.EventHandler(this.OnBrowseFolderClick);
      // 
      // HelpSeparator
      // 
      this.HelpSeparator.Name = ResourceStrings.LookupString(16120);
      this.HelpSeparator.Size = new System.Drawing.Size(230, 6);
      // 
      // ContextSlideshowItem
      // 
      this.ContextSlideshowItem.Name = ResourceStrings.LookupString(12680);
      this.ContextSlideshowItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.ContextSlideshowItem.Size = new System.Drawing.Size(233, 22);
      this.ContextSlideshowItem.Text = ResourceStrings.LookupString(15672);
      this.ContextSlideshowItem.Click += new System.EventHandler(this.OnPasteClick);
      // 
      // ContextSeparatorTwo
      // 
      this.ContextSeparatorTwo.Name = ResourceStrings.LookupString(12733);
      this.ContextSeparatorTwo.Size = new System.Drawing.Size(230, 6);
      // 
      // ContextDeleteItem
      // 
      this.ContextDeleteItem.Name = ResourceStrings.LookupString(12705);
      this.ContextDeleteItem.Size = new System.Drawing.Size(233, 22);
      this.ContextDeleteItem.Text = ResourceStrings.LookupString(12747);
      this.ContextDeleteItem.Click += new System.EventHandler(this.OnCameraImportClick);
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
      this.Controls.Add(this.ThumbnailPanel);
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
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTileMouseDown);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseMove);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnPanelMouseUp);
      this.Resize += new System.EventHandler(this.UpdateLayout);
      this.ThumbnailPanel.ResumeLayout(false);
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
