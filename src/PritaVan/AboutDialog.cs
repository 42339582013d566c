/*
 * Builds and fills an About dialog that shows product, version, owner and site details, with an
 * optional group button. The constructor runs InitializeComponent first. It then fills the
 * designer texts, using several of them as format templates, and reads the build time from the
 * executable's last write time. When Program.Thumbnail is set, it shows the group controls and
 * grows the form. The event handlers open the service site, the log file via CacheManager, the
 * startup file and a group data dialog, and they recolour the group button border on hover.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan {
    /// <summary>
    /// Логика работы диалога справки о программе.
    /// </summary>
    internal class AboutDialog : Form {
        #region Константы

        /// <summary>
        /// Название сайта, отображаемое в ссылке диалога.
        /// </summary>
        private static readonly String siteName = PhotoService.SiteName;

        #endregion

        #region Реализация

        /// <summary>
        /// Выполняет инициализацию нового экземпляра класса.
        /// </summary>
        internal AboutDialog(String owner, String company, String productName, String version) {
            // The file's last write time is used as the build time and shown as a short date and
            // short time in the version label.
            DateTime buildTime = File.GetLastWriteTime(Application.ExecutablePath);
            InitializeComponent();
            Icon = Program.Icon;
            Text = ResourceStrings.LookupString(13464) + productName;
            // The label text set in InitializeComponent acts as a format template, so these lines
            // only work after InitializeComponent has run.
            productLabel.Text = String.Format(productLabel.Text, productName);
            versionLabel.Text = String.Format(versionLabel.Text, version, buildTime.ToShortDateString(), buildTime.ToShortTimeString());
            addressLabel.Text = ResourceStrings.LookupString(13122);
            siteLinkLabel.Text = siteName;
            // With a null or empty company, the owner is shown followed by a fixed resource
            // suffix; otherwise both go into one template.
            if(!String.IsNullOrEmpty(company)) {
                ownerLabel.Text = String.Format(ResourceStrings.LookupString(13461), owner, company);
            } else {
                ownerLabel.Text = owner + ResourceStrings.LookupString(13459);
            }
            // Without a thumbnail, the group controls are hidden and the form keeps its designer
            // size.
            if(Program.Thumbnail == null) {
                groupLabel.Visible = false;
                groupButton.Visible = false;
            } else {
                // With the designer values (ownerLabel Y 352, groupLabel Y 343, height 14), the
                // offset is 352 - 343 + 14 + 12 = 35 pixels of extra height.
                Int32 offset = ownerLabel.Location.Y - groupLabel.Location.Y + ownerLabel.Height + 12;
                groupLabel.Text = Program.Title;
                // Keeps the OK button's right margin equal to dataButton's left margin: 420 - 80 -
                // 15 = 325.
                okButton.Location = new Point(ClientSize.Width - okButton.Width - dataButton.Location.X, okButton.Location.Y);
                groupButton.BackgroundImage = Program.Thumbnail;
                groupButton.FlatAppearance.BorderColor = Program.Tint;
                // Centres the button against the form's outer Width, which includes the window
                // borders.
                Int32 left = (Width - groupButton.Width) / 2;
                groupButton.Location = new Point(left, groupButton.Location.Y);
                // The OK, data and group controls are anchored to the bottom, so growing the form
                // moves them down by the offset while ownerLabel stays in place.
                Size = new Size(Width, Height + offset);
            }
        }

        /// <summary>
        /// Освобождает ресурсы, занятые компонентами формы.
        /// </summary>
        protected override void Dispose(Boolean disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Создает и выполняет инициализацию элементов управления.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutDialog));
            this.logoPanel = new Panel();
            this.logoPictureBox = new PictureBox();
            this.infoTable = new TableLayoutPanel();
            this.addressLabel = new Label();
            this.versionLabel = new Label();
            this.productLabel = new Label();
            this.siteLinkLabel = new LinkLabel();
            this.titleLabel = new Label();
            this.noteLabel = new Label();
            this.ownerLabel = new Label();
            this.okButton = new Button();
            this.dataButton = new Button();
            this.fileLinkLabel = new LinkLabel();
            this.groupButton = new Button();
            this.groupLabel = new Label();
            this.logoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.infoTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // logoPanel
            // 
            this.logoPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.logoPanel.BackColor = Color.White;
            this.logoPanel.BorderStyle = BorderStyle.Fixed3D;
            this.logoPanel.Controls.Add(this.logoPictureBox);
            this.logoPanel.Location = new Point(14, 9);
            this.logoPanel.Name = ResourceStrings.LookupString(13721);
            this.logoPanel.Size = new Size(394, 75);
            this.logoPanel.TabIndex = 0;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.BackColor = Color.Transparent;
            this.logoPictureBox.BackgroundImage = global::PritaVan.Properties.Resources.Logo;
            this.logoPictureBox.BackgroundImageLayout = ImageLayout.Center;
            this.logoPictureBox.Location = new Point(161, 12);
            this.logoPictureBox.Name = ResourceStrings.LookupString(14011);
            this.logoPictureBox.Size = new Size(68, 46);
            this.logoPictureBox.TabIndex = 41;
            this.logoPictureBox.TabStop = false;
            // 
            // infoTable
            // 
            this.infoTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.infoTable.BackColor = Color.White;
            this.infoTable.CellBorderStyle = TableLayoutPanelCellBorderStyle.OutsetDouble;
            this.infoTable.ColumnCount = 1;
            this.infoTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.infoTable.Controls.Add(this.addressLabel, 0, 2);
            this.infoTable.Controls.Add(this.versionLabel, 0, 1);
            this.infoTable.Controls.Add(this.productLabel, 0, 0);
            this.infoTable.Controls.Add(this.siteLinkLabel, 0, 3);
            this.infoTable.ForeColor = Color.Black;
            this.infoTable.Location = new Point(14, 128);
            this.infoTable.Margin = new Padding(2);
            this.infoTable.Name = ResourceStrings.LookupString(13677);
            this.infoTable.RowCount = 4;
            this.infoTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.infoTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.infoTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.infoTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.infoTable.Size = new Size(394, 97);
            this.infoTable.TabIndex = 3;
            // 
            // addressLabel
            // 
            this.addressLabel.AutoSize = true;
            this.addressLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.addressLabel.Location = new Point(5, 51);
            this.addressLabel.Margin = new Padding(2);
            this.addressLabel.Name = ResourceStrings.LookupString(13733);
            this.addressLabel.Size = new Size(273, 14);
            this.addressLabel.TabIndex = 2;
            this.addressLabel.Text = ResourceStrings.LookupString(13770);
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.versionLabel.Location = new Point(5, 28);
            this.versionLabel.Margin = new Padding(2);
            this.versionLabel.Name = ResourceStrings.LookupString(13795);
            this.versionLabel.Size = new Size(211, 14);
            this.versionLabel.TabIndex = 1;
            this.versionLabel.Text = ResourceStrings.LookupString(13596);
            this.versionLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // productLabel
            // 
            this.productLabel.AutoSize = true;
            this.productLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.productLabel.Location = new Point(5, 5);
            this.productLabel.Margin = new Padding(2);
            this.productLabel.Name = ResourceStrings.LookupString(13635);
            this.productLabel.Size = new Size(89, 14);
            this.productLabel.TabIndex = 0;
            this.productLabel.Text = ResourceStrings.LookupString(13680);
            // 
            // siteLinkLabel
            // 
            this.siteLinkLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.siteLinkLabel.BackColor = Color.White;
            this.siteLinkLabel.ForeColor = Color.Blue;
            this.siteLinkLabel.LinkColor = Color.Blue;
            this.siteLinkLabel.Location = new Point(5, 74);
            this.siteLinkLabel.Margin = new Padding(2);
            this.siteLinkLabel.Name = ResourceStrings.LookupString(13565);
            this.siteLinkLabel.Size = new Size(384, 18);
            this.siteLinkLabel.TabIndex = 3;
            this.siteLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.siteLinkLabel.VisitedLinkColor = Color.Yellow;
            this.siteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnSiteLinkClicked);
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.titleLabel.Location = new Point(14, 88);
            this.titleLabel.Margin = new Padding(2);
            this.titleLabel.Name = ResourceStrings.LookupString(13853);
            this.titleLabel.Size = new Size(394, 38);
            this.titleLabel.TabIndex = 1;
            this.titleLabel.Text = ResourceStrings.LookupString(14007);
            this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // noteLabel
            // 
            this.noteLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.noteLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.noteLabel.Location = new Point(15, 300);
            this.noteLabel.Margin = new Padding(2);
            this.noteLabel.Name = ResourceStrings.LookupString(5471);
            this.noteLabel.Size = new Size(388, 48);
            this.noteLabel.TabIndex = 3;
            this.noteLabel.Text = ResourceStrings.LookupString(13551);
            // 
            // ownerLabel
            // 
            this.ownerLabel.AutoSize = true;
            this.ownerLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.ownerLabel.ForeColor = Color.Black;
            this.ownerLabel.Location = new Point(15, 352);
            this.ownerLabel.Name = ResourceStrings.LookupString(13619);
            this.ownerLabel.Size = new Size(62, 14);
            this.ownerLabel.TabIndex = 4;
            this.ownerLabel.Text = ResourceStrings.LookupString(13602);
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom;
            this.okButton.BackColor = SystemColors.Control;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.okButton.ImageKey = ResourceStrings.LookupString(609);
            this.okButton.Location = new Point(170, 402);
            this.okButton.Name = ResourceStrings.LookupString(5085);
            this.okButton.Size = new Size(80, 33);
            this.okButton.TabIndex = 5;
            this.okButton.Text = ResourceStrings.LookupString(4665);
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // dataButton
            // 
            this.dataButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.dataButton.BackColor = SystemColors.Control;
            this.dataButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.dataButton.ImageKey = ResourceStrings.LookupString(609);
            this.dataButton.Location = new Point(15, 405);
            this.dataButton.Name = ResourceStrings.LookupString(13712);
            this.dataButton.Size = new Size(71, 27);
            this.dataButton.TabIndex = 6;
            this.dataButton.Text = ResourceStrings.LookupString(13698);
            this.dataButton.UseVisualStyleBackColor = true;
            this.dataButton.Click += new EventHandler(this.OnDataButtonClick);
            // 
            // fileLinkLabel
            // 
            this.fileLinkLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.fileLinkLabel.LinkArea = new LinkArea(206, 5);
            this.fileLinkLabel.Location = new Point(18, 236);
            this.fileLinkLabel.Name = ResourceStrings.LookupString(13752);
            this.fileLinkLabel.Size = new Size(385, 61);
            this.fileLinkLabel.TabIndex = 2;
            this.fileLinkLabel.TabStop = true;
            this.fileLinkLabel.Text = resources.GetString(ResourceStrings.LookupString(13971));
            this.fileLinkLabel.UseCompatibleTextRendering = true;
            this.fileLinkLabel.Click += new EventHandler(this.OnFileLinkClick);
            // 
            // groupButton
            // 
            this.groupButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.groupButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.groupButton.FlatAppearance.BorderColor = Color.DimGray;
            this.groupButton.FlatAppearance.BorderSize = 2;
            this.groupButton.FlatAppearance.MouseDownBackColor = SystemColors.Control;
            this.groupButton.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            this.groupButton.FlatStyle = FlatStyle.Flat;
            this.groupButton.Font = new Font(ResourceStrings.LookupString(7775), 22F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.groupButton.Location = new Point(315, 364);
            this.groupButton.Margin = new Padding(0);
            this.groupButton.Name = ResourceStrings.LookupString(5025);
            this.groupButton.Size = new Size(68, 68);
            this.groupButton.TabIndex = 8;
            this.groupButton.TextAlign = ContentAlignment.TopCenter;
            this.groupButton.UseVisualStyleBackColor = false;
            this.groupButton.Click += new EventHandler(this.OnGroupButtonClick);
            this.groupButton.MouseEnter += new EventHandler(this.OnGroupButtonMouseEnter);
            this.groupButton.MouseLeave += new EventHandler(this.OnGroupButtonMouseLeave);
            // 
            // groupLabel
            // 
            this.groupLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.groupLabel.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.groupLabel.Location = new Point(18, 343);
            this.groupLabel.Name = ResourceStrings.LookupString(13657);
            this.groupLabel.Size = new Size(385, 16);
            this.groupLabel.TabIndex = 7;
            this.groupLabel.Text = ResourceStrings.LookupString(13652);
            this.groupLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackgroundImageLayout = ImageLayout.Center;
            this.ClientSize = new Size(420, 445);
            this.Controls.Add(this.ownerLabel);
            this.Controls.Add(this.groupLabel);
            this.Controls.Add(this.groupButton);
            this.Controls.Add(this.fileLinkLabel);
            this.Controls.Add(this.dataButton);
            this.Controls.Add(this.noteLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.infoTable);
            this.Controls.Add(this.logoPanel);
            this.Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ResourceStrings.LookupString(13743);
            this.Padding = new Padding(10, 9, 10, 9);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = ResourceStrings.LookupString(13844);
            this.logoPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.infoTable.ResumeLayout(false);
            this.infoTable.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Обрабатывает событие перехода по ссылке сайта: открывает сайт сервиса.
        /// </summary>
        private void OnSiteLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e) {
            // Focus is returned to the OK button after the link action.
            MainForm.OpenServiceSite();
            okButton.Focus();
        }

        /// <summary>
        /// Обрабатывает нажатие кнопки данных: открывает файл кэша.
        /// </summary>
        private void OnDataButtonClick(Object sender, EventArgs e) {
            CacheManager.OpenLogFile(this);
            okButton.Focus();
        }

        /// <summary>
        /// Обрабатывает щелчок по ссылке на файл: открывает его или сообщает об отсутствии.
        /// </summary>
        private void OnFileLinkClick(Object sender, EventArgs e) {
            // If the file is missing, the error message includes the path that was checked.
            String path = Program.StartupFilePath;
            if(File.Exists(path)) {
                Process.Start(path);
            } else {
                Dialogs.ShowError(this, String.Format(ResourceStrings.LookupString(13487), path), ResourceStrings.LookupString(13504));
            }
        }

        /// <summary>
        /// Обрабатывает нажатие кнопки группы: показывает диалог данных группы.
        /// </summary>
        private void OnGroupButtonClick(Object sender, EventArgs e) {
            // The dialog is modal with groupButton as its owner and is disposed once it closes.
            DGroupDataDlg dialog = new DGroupDataDlg();
            dialog.ShowDialog(groupButton);
            dialog.Dispose();
        }

        /// <summary>
        /// Обрабатывает наведение указателя на кнопку группы.
        /// </summary>
        private void OnGroupButtonMouseEnter(Object sender, EventArgs e) {
            Button button = sender as Button;
            if(button != null) {
                button.Cursor = Cursors.Hand;
                // Leaving the button restores Program.Tint, the same border colour the constructor
                // sets.
                button.FlatAppearance.BorderColor = Color.Black;
            }
        }

        /// <summary>
        /// Обрабатывает уход указателя с кнопки группы.
        /// </summary>
        private void OnGroupButtonMouseLeave(Object sender, EventArgs e) {
            Button button = sender as Button;
            if(button != null) {
                button.Cursor = Cursors.Hand;
                button.FlatAppearance.BorderColor = Program.Tint;
            }
        }

        #endregion

        #region Components

        private IContainer components;
        private Panel logoPanel;
        private TableLayoutPanel infoTable;
        private Label addressLabel;
        private Label titleLabel;
        private Label versionLabel;
        private Label productLabel;
        private Button okButton;
        private LinkLabel siteLinkLabel;
        private Label noteLabel;
        private Label ownerLabel;
        private Button dataButton;
        private LinkLabel fileLinkLabel;
        private Button groupButton;
        private Label groupLabel;
        private PictureBox logoPictureBox;
        #endregion
    }
}
