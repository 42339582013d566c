/*
 * Shows a window that lists album index entries read from files on disk, one grid row per entry,
 * with links to open, extend or delete each album. The constructor collects the matching index
 * files, and LoadEntries parses each one through CacheStore and stores the parsed dictionary in
 * the row's Tag, which every click handler later reads back. A Name click opens the album's
 * location in a browser. An Extend click runs CheckExpiry, then RenewEntry, RequestExtension and
 * ApplyExtension, which query Program.Catalog and save the new expiry. A Delete click asks for
 * confirmation, removes the album through the catalog and then deletes the local file. Sorting
 * uses the nested ColumnSorter, whose shared per-column orders UpdateGridVisibility resets, and
 * Load and FormClosing restore and save the window's position and size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan
{
    internal class AlbumForm : Form
    {
        /// <summary>
        /// Read once, when the class is first used. When true, UpdateGridVisibility hides the
        /// column that InitializeComponent names with string 9437 (extendColumn), and LoadEntries
        /// leaves every extend cell blank.
        /// </summary>
        private static bool hasPage = Program.HasPage;

        private IContainer components;
        private ImageList imageList;
        private Button closeButton;
        private Panel gridPanel;
        private DataGridView albumGrid;
        private Label emptyLabel;
        private DataGridViewTextBoxColumn contentColumn;
        private DataGridViewTextBoxColumn createdColumn;
        private DataGridViewLinkColumn nameColumn;
        private DataGridViewTextBoxColumn expiresColumn;
        private DataGridViewLinkColumn extendColumn;
        private DataGridViewLinkColumn deleteColumn;

        /// <summary>
        /// The search pattern is a prefix string joined to the index file name.
        /// UpdateGridVisibility runs even when no file matched, so the empty label shows and the
        /// sort orders exist before Load calls SortByColumn.
        /// </summary>
        internal AlbumForm()
        {
            string[] files = Directory.GetFiles(AlbumStorage.GetFolderPath(FolderKind.AlbumIndex), ResourceStrings.LookupString(9439) + AlbumStorage.GetFileName(FileKind.AlbumIndex));

            InitializeComponent();

            Icon = Program.Icon;

            if (files.Length > 0)
            {
                LoadEntries(files);
            }

            UpdateGridVisibility();
        }

        /// <summary>
        /// Shows either the grid or the empty label. It also resets every column's sort order to
        /// Ascending, so the next ColumnSorter built for a column flips that column to Descending
        /// first.
        /// </summary>
        private void UpdateGridVisibility()
        {
            bool hasRows = albumGrid.Rows.Count > 0;

            albumGrid.Visible = hasRows;

            if (hasRows)
            {
                gridPanel.BackColor = Program.Tint;
            }
            else
            {
                gridPanel.BackColor = Color.DarkGray;
            }

            ColumnSorter.ResetSortOrders(albumGrid.ColumnCount);

            if (hasPage)
            {
                albumGrid.Columns[ResourceStrings.LookupString(9437)].Visible = false;
            }

            emptyLabel.Visible = !hasRows;
        }

        /// <summary>
        /// A file that TryLoadIndex cannot read is skipped without logging. An entry whose IsValid
        /// equals string 9456 is skipped without a row. An entry missing any required field has its
        /// file deleted and a warning logged. The values passed to Rows.Add follow the column order
        /// built in InitializeComponent: content, created, name, expires, extend, delete.
        /// </summary>
        private void LoadEntries(string[] files)
        {
            foreach (string file in files)
            {
                Dictionary<EntryField, string> entry = new Dictionary<EntryField, string>();

                string extendText = ResourceStrings.LookupString(9412);

                if (!CacheStore.TryLoadIndex(file, ref entry))
                {
                    continue;
                }

                if (entry[EntryField.IsValid] != ResourceStrings.LookupString(9456))
                {
                    if (!HasRequiredFields(entry))
                    {
                        File.Delete(file);

                        CacheManager.WriteLogEntry(LogLevel.Warning, string.Format(ResourceStrings.LookupString(9452), file));

                        continue;
                    }

                    // The expiry is shown in local time, with CacheStore.Extension used as the
                    // date format string.
                    DateTime expires = PhotoImporter.ParseDate(entry[EntryField.Expires]);
                    DateTime localExpires = expires.ToLocalTime();

                    string expiresText = localExpires.ToString(CacheStore.Extension);

                    // CheckExpiry is called with notify false, so loading shows no dialogs; an
                    // entry that fails the check simply gets no extend link text.
                    if (hasPage || !CheckExpiry(entry, false))
                    {
                        extendText = "";
                    }

                    int rowIndex = albumGrid.Rows.Add(entry[EntryField.Content], entry[EntryField.Created2], entry[EntryField.Name], expiresText, extendText, ResourceStrings.LookupString(9461));

                    DataGridViewRow row = albumGrid.Rows[rowIndex];

                    // The Tag holds the same dictionary object that the click handlers and
                    // ApplyExtension later read and update.
                    row.Tag = entry;
                }
            }
        }

        /// <summary>
        /// Returns true only when all four keys are present; their values may still be empty.
        /// </summary>
        private static bool HasRequiredFields(Dictionary<EntryField, string> entry)
        {
            if (entry.ContainsKey(EntryField.Content) && entry.ContainsKey(EntryField.Created2) && entry.ContainsKey(EntryField.Name) && entry.ContainsKey(EntryField.Expires))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The rule depends on whether the Count text equals Program.LimitCount written as a
        /// string. For example, "30" matches a LimitCount of 30, but "030" does not. An unparseable
        /// expiry sets missing, and ReportUnavailable runs only when notify is true.
        /// </summary>
        private bool CheckExpiry(Dictionary<EntryField, string> entry, bool notify)
        {
            bool missing = false;

            bool limited = entry[EntryField.Count] == Program.LimitCount.ToString();
            bool valid;

            if (limited)
            {
                valid = CheckLimitedExpiry(entry, notify, ref missing);
            }
            else
            {
                valid = CheckTrialExpiry(entry, ref missing);
            }

            if (missing)
            {
                if (notify)
                {
                    ReportUnavailable();
                }
            }

            return valid;
        }

        /// <summary>
        /// Adds LimitCount + 1 days to the local expiry, and the entry is valid only if that date
        /// is no later than three years from now. For example, with LimitCount 30 the expiry moves
        /// 31 days, so an expiry 2 years and 11 months away fails. A missing date also leaves valid
        /// false, so with notify both this dialog and the caller's report appear.
        /// </summary>
        private bool CheckLimitedExpiry(Dictionary<EntryField, string> entry, bool notify, ref bool missing)
        {
            DateTime now = DateTime.Now;
            DateTime expires = PhotoImporter.ParseDate(entry[EntryField.Expires]);
            DateTime localExpires = expires.ToLocalTime();
            double days = Convert.ToDouble(Program.LimitCount + 1);
            bool valid = false;

            missing = (localExpires == DateTime.MinValue);

            if (!missing)
            {
                DateTime extended = localExpires.AddDays(days);

                DateTime localExtended = extended.ToLocalTime();
                DateTime limit = now.AddYears(3);

                valid = (localExtended <= limit);
            }

            if (!valid)
            {
                if (notify)
                {
                    Dialogs.ShowError(this, ResourceStrings.LookupString(9276), ResourceStrings.LookupString(9608));
                }
            }

            return valid;
        }

        /// <summary>
        /// Valid only when the expiry is earlier than six months from now. For example, an expiry
        /// four months out passes and one seven months out fails. A missing date always fails.
        /// </summary>
        private static bool CheckTrialExpiry(Dictionary<EntryField, string> entry, ref bool missing)
        {
            DateTime now = DateTime.Now;
            DateTime expires = PhotoImporter.ParseDate(entry[EntryField.Expires]);
            DateTime localExpires = expires.ToLocalTime();
            bool valid;

            missing = (localExpires == DateTime.MinValue);

            if (!missing)
            {
                DateTime limit = now.AddMonths(6);

                valid = (limit > localExpires);
            }
            else
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Logs first, then shows a dialog owned by this form.
        /// </summary>
        private void ReportUnavailable()
        {
            CacheManager.WriteLogEntry(LogLevel.Warning, ResourceStrings.LookupString(9641));

            Dialogs.ShowError(this, ResourceStrings.LookupString(9498), ResourceStrings.LookupString(9555));
        }

        /// <summary>
        /// The displayed name comes from the grid cell in the column named by string 9596
        /// (nameColumn), not from the entry. Missing Url and Author become empty strings. Without
        /// Source, the file path is looked up from Location. The wait cursor is restored in
        /// finally, even if the deletion throws.
        /// </summary>
        private void ConfirmDelete(Dictionary<EntryField, string> entry, int rowIndex)
        {
            DataGridViewColumn column = albumGrid.Columns[ResourceStrings.LookupString(9596)];

            string name = albumGrid.Rows[rowIndex].Cells[column.Index].Value as string;

            DialogResult answer = Dialogs.ShowQuestion(this, string.Format(ResourceStrings.LookupString(9576), name), ResourceStrings.LookupString(9870), MessageBoxButtons.YesNo);

            if (answer == DialogResult.Yes)
            {
                Cursor previousCursor = this.Cursor;

                this.Cursor = Cursors.WaitCursor;

                try
                {
                    string url, author, filePath;

                    if (!entry.ContainsKey(EntryField.Url))
                    {
                        url = "";
                    }
                    else
                    {
                        url = entry[EntryField.Url];
                    }

                    if (entry.ContainsKey(EntryField.Author))
                    {
                        author = entry[EntryField.Author];
                    }
                    else
                    {
                        author = "";
                    }

                    if (entry.ContainsKey(EntryField.Source))
                    {
                        filePath = entry[EntryField.Source];
                    }
                    else
                    {
                        filePath = CacheStore.FindCacheFile(entry[EntryField.Location]);
                    }

                    DeleteEntry(name, filePath, url, author, rowIndex);
                }
                finally
                {
                    Cursor = previousCursor;
                }
            }
        }

        /// <summary>
        /// The local file is checked first, and it is deleted only after the catalog removal
        /// succeeds. A missing access token reports AppRegistry.KeyPath, and any other catalog
        /// failure reports its LastError. On success, error stays empty and ShowError shows
        /// nothing.
        /// </summary>
        private void DeleteEntry(string name, string filePath, string url, string author, int rowIndex)
        {
            string error = "";

            if (!File.Exists(filePath))
            {
                error = string.Format(ResourceStrings.LookupString(9915), name, filePath);

                CacheManager.WriteLogEntry(LogLevel.Warning, string.Format(ResourceStrings.LookupString(9982), filePath, name));
            }
            else if (AppRegistry.HasAccessToken() && Program.Catalog.RemoveAlbum(author, url))
            {
                File.Delete(filePath);

                albumGrid.Rows.RemoveAt(rowIndex);

                CacheManager.WriteLogEntry(LogLevel.Information, string.Format(ResourceStrings.LookupString(9772), name, url));

                // Removing the last row switches to the empty label. Otherwise, clearing the
                // selection is posted with BeginInvoke, so it runs after the current click
                // handling returns.
                if (albumGrid.Rows.Count == 0)
                {
                    UpdateGridVisibility();
                }
                else
                {
                    BeginInvoke(new MethodInvoker(albumGrid.ClearSelection));
                }
            }
            else if (string.IsNullOrEmpty(AppRegistry.AccessToken))
            {
                error = AppRegistry.KeyPath;
            }
            else
            {
                error = string.Format(ResourceStrings.LookupString(9852), name, Program.Catalog.LastError);

                CacheManager.WriteLogEntry(LogLevel.Warning, error);
            }

            ShowError(error, ResourceStrings.LookupString(10122));
        }

        /// <summary>
        /// The position is stored under SettingKey.Width and the size under SettingKey.Height;
        /// FormClosing writes the same keys. An X of -1234 or less centres the form on its parent
        /// instead.
        /// </summary>
        private void AlbumForm_Load(object sender, EventArgs e)
        {
            Point location = SettingsStore.GetPoint(GalriLix.SettingKey.Width);

            if (location.X > -1234)
            {
                Location = location;
            }
            else
            {
                CenterToParent();
            }

            Size = SettingsStore.GetSize(GalriLix.SettingKey.Height);

            // InitializeComponent sets the shared header style to centred; this puts only the name
            // header back to the left.
            albumGrid.Columns[ResourceStrings.LookupString(9596)].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Sorts by the hidden content column. Because the orders were just reset, this first
            // sort runs Descending.
            SortByColumn(0);

            albumGrid.ClearSelection();
        }

        private void AlbumForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SettingsStore.SetPoint(GalriLix.SettingKey.Width, Location);
            SettingsStore.SetSize(GalriLix.SettingKey.Height, Size);
        }

        /// <summary>
        /// Each call builds a new ColumnSorter, which flips the stored order for that column, so
        /// repeated calls on one column alternate direction. Clearing the selection is deferred
        /// like the one in DeleteEntry.
        /// </summary>
        private void SortByColumn(int column)
        {
            albumGrid.Sort(new ColumnSorter(column));

            BeginInvoke(new MethodInvoker(albumGrid.ClearSelection));
        }

        /// <summary>
        /// Columns whose name contains string 10169 are ignored. A click on column 1 (created)
        /// sorts column 0 (the hidden content column) instead.
        /// </summary>
        private void albumGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            int column = e.ColumnIndex;

            string columnName = albumGrid.Columns[column].Name;

            if (!string.IsNullOrEmpty(columnName))
            {
                if (!columnName.Contains(ResourceStrings.LookupString(10169)))
                {
                    if (column == 1)
                    {
                        column = 0;
                    }

                    SortByColumn(column);
                }
            }
        }

        /// <summary>
        /// Row index -1 is the header row and is filtered out. The action is chosen by comparing
        /// the column name with the names assigned in InitializeComponent.
        /// </summary>
        private void albumGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < albumGrid.Rows.Count)
            {
                Dictionary<EntryField, string> entry = (Dictionary<EntryField, string>)albumGrid.Rows[e.RowIndex].Tag;

                string columnName;

                if (e.RowIndex >= 0)
                {
                    albumGrid.ClearSelection();

                    columnName = albumGrid.Columns[e.ColumnIndex].Name;
                }
                else
                {
                    return;
                }

                if (columnName == ResourceStrings.LookupString(9596))
                {
                    OpenEntry(entry);
                }
                else if (columnName == ResourceStrings.LookupString(9437))
                {
                    ExtendEntry(e.RowIndex, e.ColumnIndex, entry);
                }
                else if (columnName == ResourceStrings.LookupString(10160))
                {
                    ConfirmDelete(entry, e.RowIndex);
                }
            }
        }

        /// <summary>
        /// CheckExpiry runs with notify true, so a failure shows dialogs before the else branch
        /// blanks the link text. When the entry's Count text equals Program.TrialDays, the link is
        /// blanked as well.
        /// </summary>
        private void ExtendEntry(int rowIndex, int columnIndex, Dictionary<EntryField, string> entry)
        {
            if (CheckExpiry(entry, true))
            {
                string expiresText = RenewEntry(ref entry);

                if (entry[EntryField.Count] == Program.TrialDays.ToString())
                {
                    albumGrid.Rows[rowIndex].Cells[columnIndex].Value = "";
                }

                // This relies on the Expires column sitting just left of the Extend column.
                // Reordering the columns would write the date into the wrong cell. An empty
                // result, a failed extension, leaves the date shown.
                if (!string.IsNullOrEmpty(expiresText))
                {
                    albumGrid.Rows[rowIndex].Cells[columnIndex - 1].Value = expiresText;

                    albumGrid.UpdateCellValue(columnIndex - 1, rowIndex);
                }
            }
            else
            {
                albumGrid.Rows[rowIndex].Cells[columnIndex].Value = "";
            }
        }

        /// <summary>
        /// The factor comes from the flag and the count, and the extension is allowed only when
        /// PageOffset is greater than it. If it is not, TryShowMessage can still allow it, and
        /// PageOffset is then read again. Otherwise the current expiry text is returned, so the
        /// date cell keeps its value. For example, offset 10 and factor 4 are allowed, and
        /// RequestExtension leaves PageOffset at 6.
        /// </summary>
        private string RenewEntry(ref Dictionary<EntryField, string> entry)
        {
            bool flagged = entry[EntryField.Flag] == ResourceStrings.LookupString(9456);

            int factor = Program.ComputeFactor(flagged, entry[EntryField.Count]);
            int offset = Program.PageOffset;

            bool allowed = (offset > factor);
            string result = "";

            if (!allowed)
            {
                if (Program.TryShowMessage(ResourceStrings.LookupString(10151)))
                {
                    allowed = true;

                    offset = Program.PageOffset;
                }
                else
                {
                    DateTime expires = PhotoImporter.ParseDate(entry[EntryField.Expires]);
                    DateTime localExpires = expires.ToLocalTime();

                    result = localExpires.ToString(CacheStore.Extension);
                }
            }

            if (allowed)
            {
                result = RequestExtension(entry, factor, offset);
            }

            if (string.IsNullOrEmpty(result))
            {
                ReportUnavailable();
            }

            return result;
        }

        /// <summary>
        /// An unparseable Count skips everything and returns empty. Otherwise the count is
        /// incremented for the request, and PageOffset is lowered by the factor before
        /// ApplyExtension runs, whatever its outcome.
        /// </summary>
        private string RequestExtension(Dictionary<EntryField, string> entry, int factor, int offset)
        {
            string error = "";
            string result = "";

            if (int.TryParse(entry[EntryField.Count], out int count))
            {
                count++;

                Program.PageOffset = offset - factor;

                result = ApplyExtension(entry, factor, count, ref error);
            }

            if (!string.IsNullOrEmpty(error))
            {
                ReportUnavailable();
            }

            return result;
        }

        /// <summary>
        /// On a successful query, the new expiry is written into the shared dictionary and saved;
        /// SaveIndex returns an error text, and empty means saved. The log entry and info dialog
        /// appear only if the returned date parses. A parsed MinValue leaves the result empty
        /// without setting error. The error branches match those in DeleteEntry.
        /// </summary>
        private string ApplyExtension(Dictionary<EntryField, string> entry, int factor, int count, ref string error)
        {
            string expiresValue = "";
            string result = "";

            if (AppRegistry.HasAccessToken() && Program.Catalog.QueryStatus(AppRegistry.AccessToken, entry[EntryField.Url], count, ref expiresValue))
            {
                entry[EntryField.Expires] = expiresValue;

                error = CacheStore.SaveIndex(entry);

                if (string.IsNullOrEmpty(error))
                {
                    DateTime expires = PhotoImporter.ParseDate(expiresValue);

                    if (expires != DateTime.MinValue)
                    {
                        DateTime localExpires = expires.ToLocalTime();

                        result = localExpires.ToString(CacheStore.Extension);

                        CacheManager.WriteLogEntry(LogLevel.Information, string.Format(ResourceStrings.LookupString(10065), count, entry[EntryField.Name], entry[EntryField.Url]));

                        Dialogs.ShowInfo(this, string.Format(ResourceStrings.LookupString(10210), entry[EntryField.Name], result, factor), ResourceStrings.LookupString(10018));
                    }
                }
            }
            else if (string.IsNullOrEmpty(AppRegistry.AccessToken))
            {
                error = AppRegistry.KeyPath;
            }
            else
            {
                error = string.Format(ResourceStrings.LookupString(22663), entry[EntryField.Name], Program.Catalog.LastError);

                CacheManager.WriteLogEntry(LogLevel.Warning, error);
            }

            return result;
        }

        /// <summary>
        /// An empty message shows nothing. The dialog is owned by Program.MainForm, not by this
        /// form.
        /// </summary>
        private static void ShowError(string message, string caption)
        {
            if (!string.IsNullOrEmpty(message))
            {
                Dialogs.ShowError(Program.MainForm, message, caption);
            }
        }

        /// <summary>
        /// An empty Location does nothing. Otherwise the Uri is built from a prefix string plus
        /// Location, and the Uri constructor throws if the combined text is not a valid URI.
        /// </summary>
        private void OpenEntry(Dictionary<EntryField, string> entry)
        {
            string location = entry[EntryField.Location];

            if (!string.IsNullOrEmpty(location))
            {
                Uri uri = new Uri(ResourceStrings.LookupString(11515) + location);

                SharedHelpers.OpenInBrowser(this, uri);
            }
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

        /// <summary>
        /// Builds six columns in a fixed order that LoadEntries' Rows.Add and ColumnSorter's column
        /// indices 3, 4 and 5 depend on. The column names set here are the strings the click
        /// handlers compare against. The content column is hidden, and only name sorts
        /// automatically; created and expires are programmatic.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AlbumForm));

            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle createdStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle expiresStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle extendStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle deleteStyle = new DataGridViewCellStyle();

            components = new Container();
            imageList = new ImageList(components);
            closeButton = new Button();
            gridPanel = new Panel();
            emptyLabel = new Label();
            albumGrid = new DataGridView();
            contentColumn = new DataGridViewTextBoxColumn();
            createdColumn = new DataGridViewTextBoxColumn();
            nameColumn = new DataGridViewLinkColumn();

            expiresColumn = new DataGridViewTextBoxColumn();
            extendColumn = new DataGridViewLinkColumn();
            deleteColumn = new DataGridViewLinkColumn();
            gridPanel.SuspendLayout();
            ((ISupportInitialize)albumGrid).BeginInit();
            SuspendLayout();

            imageList.ImageStream = (ImageListStreamer)resources.GetObject(ResourceStrings.LookupString(10515));

            imageList.TransparentColor = Color.Fuchsia;

            imageList.Images.SetKeyName(0, ResourceStrings.LookupString(2593));

            closeButton.Anchor = AnchorStyles.Bottom;
            closeButton.AutoSize = true;
            closeButton.BackColor = Color.Gainsboro;
            closeButton.DialogResult = DialogResult.OK;
            closeButton.ImageAlign = ContentAlignment.MiddleLeft;

            closeButton.ImageKey = ResourceStrings.LookupString(609);

            closeButton.ImageList = imageList;

            closeButton.Location = new Point(305, 422);
            closeButton.Name = ResourceStrings.LookupString(2667);
            closeButton.Size = new Size(75, 30);
            closeButton.TabIndex = 1;
            closeButton.Text = ResourceStrings.LookupString(14385);

            closeButton.UseCompatibleTextRendering = true;
            closeButton.UseVisualStyleBackColor = true;

            gridPanel.BackColor = Color.FromArgb(215, 207, 253);

            gridPanel.Controls.Add(albumGrid);

            gridPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            gridPanel.Controls.Add(emptyLabel);
            gridPanel.BorderStyle = BorderStyle.FixedSingle;

            gridPanel.Location = new Point(0, 0);
            gridPanel.Name = ResourceStrings.LookupString(22923);
            gridPanel.Padding = new Padding(2);
            gridPanel.Size = new Size(684, 415);
            gridPanel.TabIndex = 0;

            emptyLabel.Anchor = AnchorStyles.None;
            emptyLabel.AutoSize = true;
            emptyLabel.BackColor = Color.Transparent;
            emptyLabel.Font = new Font(ResourceStrings.LookupString(7775), 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            emptyLabel.Name = ResourceStrings.LookupString(22721);
            emptyLabel.Text = ResourceStrings.LookupString(22768);
            emptyLabel.Location = new Point(237, 197);
            emptyLabel.TabIndex = 1;
            emptyLabel.Size = new Size(182, 18);

            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font(ResourceStrings.LookupString(7775), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;

            albumGrid.ColumnHeadersDefaultCellStyle = headerStyle;
            albumGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

            DataGridViewColumn[] columns = new DataGridViewColumn[6];

            columns[0] = contentColumn;
            columns[1] = createdColumn;
            columns[2] = nameColumn;
            columns[3] = expiresColumn;
            columns[4] = extendColumn;
            columns[5] = deleteColumn;

            albumGrid.Columns.AddRange(columns);

            albumGrid.AllowUserToAddRows = false;
            albumGrid.AllowUserToDeleteRows = false;
            albumGrid.AllowUserToOrderColumns = true;
            albumGrid.AllowUserToResizeRows = false;
            albumGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            albumGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;

            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            albumGrid.GridColor = SystemColors.ControlDarkDark;
            
            albumGrid.Location = new Point(6, 6);
            albumGrid.Name = ResourceStrings.LookupString(22547);
            albumGrid.ReadOnly = true;
            albumGrid.RowHeadersWidth = 4;
            albumGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            albumGrid.ScrollBars = ScrollBars.Vertical;
            albumGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            albumGrid.MultiSelect = false;
            albumGrid.ShowCellToolTips = false;
            albumGrid.ShowEditingIcon = false;
            albumGrid.TabIndex = 0;
            albumGrid.Size = new Size(670, 401);
            albumGrid.CellContentClick += new DataGridViewCellEventHandler(albumGrid_CellContentClick);
            albumGrid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(albumGrid_ColumnHeaderMouseClick);

            contentColumn.HeaderText = ResourceStrings.LookupString(22540);
            contentColumn.Name = ResourceStrings.LookupString(22591);
            contentColumn.ReadOnly = true;
            contentColumn.Visible = false;

            createdColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            createdStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            createdColumn.DefaultCellStyle = createdStyle;
            createdColumn.HeaderText = ResourceStrings.LookupString(22562);
            createdColumn.Name = ResourceStrings.LookupString(22623);
            createdColumn.ReadOnly = true;
            createdColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            createdColumn.Width = 105;

            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            nameColumn.HeaderText = ResourceStrings.LookupString(22624);
            nameColumn.Name = ResourceStrings.LookupString(9596);
            nameColumn.ReadOnly = true;
            nameColumn.Resizable = DataGridViewTriState.True;
            nameColumn.SortMode = DataGridViewColumnSortMode.Automatic;

            expiresColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            expiresStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            expiresColumn.DefaultCellStyle = expiresStyle;
            expiresColumn.HeaderText = ResourceStrings.LookupString(22601);

            expiresColumn.Name = ResourceStrings.LookupString(22596);
            expiresColumn.ReadOnly = true;
            expiresColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            expiresColumn.Width = 105;

            extendStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            extendColumn.DefaultCellStyle = extendStyle;
            extendColumn.HeaderText = ResourceStrings.LookupString(22940);
            extendColumn.Name = ResourceStrings.LookupString(9437);
            extendColumn.ReadOnly = true;
            extendColumn.Resizable = DataGridViewTriState.True;

            deleteStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            deleteColumn.DefaultCellStyle = deleteStyle;
            deleteColumn.HeaderText = ResourceStrings.LookupString(22554);
            deleteColumn.Name = ResourceStrings.LookupString(10160);
            deleteColumn.ReadOnly = true;
            deleteColumn.Width = 72;

            AcceptButton = closeButton;
            AutoScaleDimensions = new SizeF(96f, 96f);

            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(684, 462);
            Controls.Add(closeButton);
            Controls.Add(gridPanel);
            Font = new Font(ResourceStrings.LookupString(7775), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            BackColor = Color.LightGray;

            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(568, 195);
            Name = ResourceStrings.LookupString(22646);
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.Manual;

            Text = ResourceStrings.LookupString(22971);

            FormClosing += new FormClosingEventHandler(AlbumForm_FormClosing);
            Load += new EventHandler(AlbumForm_Load);
            gridPanel.ResumeLayout(false);
            gridPanel.PerformLayout();

            ((ISupportInitialize)albumGrid).EndInit();

            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Compares DataGridViewRow objects for DataGridView.Sort. The sort orders are static, so
        /// every instance shares them.
        /// </summary>
        internal class ColumnSorter : System.Collections.IComparer
        {
            /// <summary>
            /// One order per column. The constructor flips it, and ResetSortOrders sets it back.
            /// </summary>
            static SortOrder[] sortOrders;
            int sortColumn;

            /// <summary>
            /// Leaves sortColumn at 0 and flips no order.
            /// </summary>
            internal ColumnSorter()
            {
            }

            /// <summary>
            /// Needs ResetSortOrders to have run, and column must be within the array. For example,
            /// after a reset, a first call on column 0 gives Descending and a second gives
            /// Ascending.
            /// </summary>
            internal ColumnSorter(int column)
            {
                sortColumn = column;

                if (sortOrders[column] == SortOrder.Ascending)
                {
                    sortOrders[column] = SortOrder.Descending;
                }
                else
                {
                    sortOrders[column] = SortOrder.Ascending;
                }
            }

            /// <summary>
            /// Allocates the array only while it is null, so its length is fixed by the first call;
            /// later calls only reset the first count entries.
            /// </summary>
            internal static void ResetSortOrders(int count)
            {
                if (sortOrders == null)
                {
                    sortOrders = new SortOrder[count];
                }

                for (int index = 0; index < count; index++)
                {
                    sortOrders[index] = SortOrder.Ascending;
                }
            }

            /// <summary>
            /// Column 3 (expires) compares as dates, and if either cell fails to parse the rows
            /// count as equal. Columns 4 and 5 always count as equal. Every other column uses
            /// current-culture string order. Descending negates the result, so "a" against "b"
            /// gives -1 ascending and 1 descending.
            /// </summary>
            public int Compare(object x, object y)
            {
                int result = 0;

                switch (sortColumn)
                {
                    case 3:

                        // These starting values are always replaced by TryParse.
                        DateTime first = DateTime.Now;
                        DateTime second = DateTime.Now;

                        if (DateTime.TryParse(GetCellText(x), out first) && DateTime.TryParse(GetCellText(y), out second))
                        {
                            result = DateTime.Compare(first, second);
                        }

                        break;

                    case 4:
                    case 5:

                        result = 0;

                        break;

                    default:

                        result = string.Compare(GetCellText(x), GetCellText(y), StringComparison.CurrentCulture);

                        break;
                }

                if (sortOrders[sortColumn] == SortOrder.Descending)
                {
                    result = -result;
                }

                return result;
            }

            /// <summary>
            /// Reads the cell at sortColumn as a string and removes every occurrence of string 3649
            /// before it is compared.
            /// </summary>
            private string GetCellText(object rowObject)
            {
                DataGridViewRow row = (DataGridViewRow)rowObject;

                return ((string)row.Cells[sortColumn].Value).Replace(ResourceStrings.LookupString(3649), "");
            }
        }
    }
}
