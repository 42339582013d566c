using GalriLix;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;

namespace PritaVan
{
    internal class MainForm : Form
    {
        private static readonly Color buttonBorderColor;
        private static readonly string contactText;
        private static readonly string appTitle;
        private static readonly int memoryPerItem;
        private AlbumView photoView;
        private FormWindowState lastWindowState;
        private FormWindowState restoreWindowState;
        private string[] arguments;
        private string savedMenuText;
        private int currentStamp;
        private int photoCount;
        private bool isUndoing;
        private bool isRedoing;
        private bool ignoreResize;
        private bool isLoading;
        private bool isDialogOpen;
        private bool menuJustClosed;
        private bool formLoaded;
        private bool skipSave;
        private bool isLocked;
        private IContainer components;
        private OpenFileDialog openFileDialog;
        private Panel viewPanel;
        private ToolStripMenuItem aboutMenuItem;
        private ToolStripSeparator helpSeparator;
        private FolderBrowserDialog folderBrowserDialog;
        internal ToolTip toolTip;
        private Button menuButton;
        private ContextMenuStrip contextMenu;
        private Label photoCountLabel;
        private Label photoCountCaptionLabel;
        private Button okButton;
        private Panel bottomPanel;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripSeparator settingsSeparator;
        private Panel pagePanel;
        private Label pageCaptionLabel;
        private Label pageCountLabel;
        private Panel countPanel;
        private Button pageBuyButton;
        private LinkLabel albumLink;
        private ToolStripMenuItem settingsMenuItem;
        private Panel offsetPanel;
        private Button offsetBuyButton;
        private Label offsetCaptionLabel;
        private Label offsetLabel;
        private Button groupButton;
        private Dictionary<Keys, MethodInvoker> viewKeyHandlers = new Dictionary<Keys, MethodInvoker>();
        private Dictionary<Keys, MethodInvoker> globalKeyHandlers = new Dictionary<Keys, MethodInvoker>();
        private Stack<UndoStep> undoStack = new Stack<UndoStep>();
        private Stack<UndoStep> redoStack = new Stack<UndoStep>();
        private double rate = 10.0;
        private int stampCounter = 1;
        private bool firstMenuShow = true;

        internal MainForm(string[] args)
        {
            this.InitializeComponent();
            base.Icon = Program.Icon;
            this.arguments = args;
            this.groupButton.FlatAppearance.BorderColor = MainForm.buttonBorderColor;
            base.Text = MainForm.appTitle;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.photoView = new AlbumView(this);
            this.photoView.Dock = DockStyle.Fill;
            this.viewPanel.Controls.Add(this.photoView);
            this.pagePanel.Location = new Point(this.offsetPanel.Location.X, this.offsetPanel.Location.Y);
            if (Program.Thumbnail != null)
            {
                this.ApplyGroupButtonImage();
            }
            else
            {
                this.groupButton.Visible = false;
                // With no thumbnail, the count panel moves right so that its right edge lines up
                // with where the hidden button's right edge was.
                this.countPanel.Location = new Point(this.groupButton.Location.X - (this.countPanel.Width - this.groupButton.Width), this.countPanel.Location.Y);
            }
            this.RegisterShortcuts();
            this.viewPanel.PerformLayout();
            base.PerformLayout();
            this.UpdateInfoPanel();
            base.Refresh();
            this.formLoaded = true;
        }

        private bool ApplyGroupButtonImage()
        {
            this.groupButton.BackgroundImage = Program.Thumbnail;
            if (Program.Thumbnail != null)
            {
                // Any thumbnail that is not 64 pixels wide is zoomed to fit. The 64-pixel width
                // keeps the designer's Stretch layout.
                if (Program.Thumbnail.Size.Width != 64)
                {
                    this.groupButton.BackgroundImageLayout = ImageLayout.Zoom;
                }
            }
            return Program.Thumbnail != null;
        }

        internal void UpdateInfoPanel()
        {
            bool hasThumbnail = this.ApplyGroupButtonImage();
            this.groupButton.Visible = hasThumbnail;
            if (hasThumbnail)
            {
                // The count panel sits 8 pixels left of the visible group button.
                this.countPanel.Location = new Point(this.groupButton.Location.X - this.countPanel.Width - 8, this.countPanel.Location.Y);
                base.Update();
            }
        }

        internal string SavedMenuText
        {
            get
            {
                return this.savedMenuText;
            }
        }

        internal static string AppTitle
        {
            get
            {
                return MainForm.appTitle;
            }
        }

        internal AlbumItemList CurrentPhotoView
        {
            get
            {
                return this.photoView.Album;
            }
        }

        internal bool IsLoaded
        {
            get
            {
                return this.formLoaded;
            }
        }

        internal bool SkipSave
        {
            get
            {
                return this.skipSave;
            }
            set
            {
                this.skipSave = value;
            }
        }

        internal bool IgnoreResize
        {
            get
            {
                return this.ignoreResize;
            }
            set
            {
                this.ignoreResize = value;
            }
        }

        internal bool HasUndo
        {
            get
            {
                return this.undoStack.Count > 0;
            }
        }

        internal bool HasRedo
        {
            get
            {
                return this.redoStack.Count > 0;
            }
        }

        internal bool IsBusy
        {
            get
            {
                return !this.formLoaded || this.isLoading || this.isUndoing || this.isRedoing || this.isDialogOpen;
            }
        }

        internal bool IsLocked
        {
            get
            {
                return this.isLocked;
            }
            set
            {
                this.isLocked = value;
            }
        }

        internal int ViewPhotoCount
        {
            get
            {
                int result = 0;
                if (this.photoView != null)
                {
                    result = this.photoView.PhotoCount;
                }
                return result;
            }
        }

        internal AlbumView PhotoView
        {
            get
            {
                return this.photoView;
            }
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            try
            {
                this.ApplyViewState(false);
                base.Update();
                // The bool setting decides whether the maximized bounds are restored or the normal
                // location and size are. ignoreResize suppresses the resize handler during these
                // changes.
                bool maximized = SettingsStore.GetBool(SettingKey.ShowHidden);
                if (maximized)
                {
                    this.ignoreResize = true;
                    this.Bounds = new Rectangle(SettingsStore.GetPoint(SettingKey.Columns), SettingsStore.GetSize(SettingKey.Rows));
                    base.WindowState = FormWindowState.Maximized;
                    this.ignoreResize = false;
                    this.lastWindowState = FormWindowState.Maximized;
                }
                else
                {
                    this.ignoreResize = true;
                    base.Location = SettingsStore.GetPoint(SettingKey.Theme);
                    base.Size = SettingsStore.GetSize(SettingKey.Language);
                    this.ignoreResize = false;
                    this.lastWindowState = FormWindowState.Normal;
                }
                this.savedMenuText = this.settingsMenuItem.Text;
                this.ProcessStartup();
                this.SetCounterVisible(false);
                this.skipSave = true;
            }
            catch (Exception ex)
            {
                this.skipSave = true;
                CacheManager.LogException(ResourceStrings.LookupString(23016), ex);
            }
            finally
            {
                // Runs whether startup succeeded or failed. TopMost is cleared here because the
                // designer turns it on.
                Program.StartWatcher();
                this.TopMost = false;
            }
        }

        internal void SetCounterVisible(bool showPrompt)
        {
            bool hasPage = Program.HasPage;
            this.pagePanel.Visible = hasPage;
            bool flag = hasPage;
            if (flag)
            {
                int pageIndex = Program.PageIndex;
                this.pageCountLabel.Text = pageIndex.ToString();
                // The prompt appears only when asked for and the page count is 0 or below.
                bool flag2 = showPrompt && pageIndex <= 0;
                if (flag2)
                {
                    this.SendErrorReport(ResourceStrings.LookupString(22799));
                }
                this.offsetPanel.Visible = false;
            }
            else
            {
                this.UpdateStatus();
            }
        }

        private bool ProcessStartup()
        {
            bool argumentsProcessed = false;
            Keyboard keyboard = new Keyboard();
            string title = SettingsStore.GetString(SettingKey.Title);
            bool restoreSession = !string.IsNullOrEmpty(title);
            this.isLoading = true;
            if (this.arguments.GetLength(0) > 0)
            {
                restoreSession = false;
                this.ProcessArguments();
                argumentsProcessed = true;
            }
            else
            {
                // The saved session is offered only when there are no startup arguments and
                // neither Shift nor Ctrl is held. Holding either key skips the question.
                if (restoreSession && !keyboard.ShiftKeyDown && !keyboard.CtrlKeyDown)
                {
                    string text = ResourceStrings.LookupString(22859);
                    this.RestoreWindowState();
                    restoreSession = (DialogResult.Yes == Dialogs.ShowQuestion(this, text, ResourceStrings.LookupString(23217), MessageBoxButtons.YesNo));
                }
            }
            if (restoreSession)
            {
                // Loading is deferred until after Shown returns. isLoading stays true until
                // LoadPhotos clears it.
                base.BeginInvoke(new MethodInvoker(this.LoadPhotos));
                return true;
            }
            this.isLoading = false;
            this.UpdateOkButton();
            this.UpdateStatus();
            this.isLocked = true;
            return argumentsProcessed;
        }

        internal void RestoreWindowState()
        {
            this.skipSave = true;
            // Blocks the UI thread for 100 ms before the window state is applied.
            Thread.Sleep(100);
            bool maximized = SettingsStore.GetBool(SettingKey.ShowHidden);
            if (maximized)
            {
                base.WindowState = FormWindowState.Maximized;
            }
            else
            {
                base.WindowState = FormWindowState.Normal;
            }
        }

        internal void UpdatePasteState()
        {
            this.photoView.SetPasteEnabled(Clipboard.ContainsFileDropList());
        }

        internal void OpenPaths(string[] paths)
        {
            this.arguments = paths;
            this.ProcessArguments();
        }

        private bool ProcessArguments()
        {
            bool switchHandled = false;
            bool imported = false;
            // More than one argument is required before the first one can act as a folder or
            // device switch. A single argument is always imported as a path.
            bool mayHaveSwitch = this.arguments.GetLength(0) > 1;
            if (this.HasArguments())
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(ResourceStrings.LookupString(23258));
                foreach (string argument in this.arguments)
                {
                    stringBuilder.AppendLine(ResourceStrings.LookupString(23235) + argument);
                }
                CacheManager.WriteLogEntry(LogLevel.Info, stringBuilder.ToString());
                this.BringWindowToFront();
                if (mayHaveSwitch)
                {
                    if (this.arguments[0].Contains(ResourceStrings.LookupString(23233)))
                    {
                        imported = this.ProcessFolderArgument();
                        switchHandled = true;
                    }
                    if (!switchHandled)
                    {
                        if (this.arguments[0].IndexOf(ResourceStrings.LookupString(23295), StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            imported = this.ProcessDeviceArgument();
                            switchHandled = true;
                            if (!imported)
                            {
                                string message = ResourceStrings.LookupString(23275);
                                CacheManager.WriteLogEntry(LogLevel.Warning, message);
                                Dialogs.ShowError(this, message, ResourceStrings.LookupString(23157));
                            }
                        }
                    }
                }
                if (!switchHandled)
                {
                    imported = this.ImportArgumentPaths();
                }
                this.arguments = null;
            }
            return imported;
        }

        private bool HasArguments()
        {
            return this.arguments != null && this.arguments.GetLength(0) > 0;
        }

        private bool ProcessDeviceArgument()
        {
            bool imported = false;
            string deviceId = "";
            // The device id runs from the first '{' in the first argument. If no brace is found,
            // it is taken from the second argument when more than two arguments are given.
            int index = this.arguments[0].IndexOf('{');
            int argumentIndex = -1;
            if (index > 0)
            {
                deviceId = this.arguments[0].Substring(index);
                argumentIndex = 1;
            }
            else
            {
                if (this.arguments.GetLength(0) > 2 && this.arguments[1].StartsWith(ResourceStrings.LookupString(23443), StringComparison.CurrentCulture))
                {
                    deviceId = this.arguments[1];
                    argumentIndex = 2;
                }
            }
            if (argumentIndex >= 0)
            {
                imported = this.ImportFromDevice(index, deviceId, argumentIndex);
            }
            return imported;
        }

        private bool ImportFromDevice(int start, string deviceId, int argumentIndex)
        {
            // Uses the same index to cut the target argument, kept within it: with no brace
            // (start -1) the target is taken whole, and a shorter target leaves it empty.
            string target = this.arguments[argumentIndex];
            target = target.Substring(Math.Min(Math.Max(start, 0), target.Length));
            bool imported = false;
            if (!string.IsNullOrEmpty(deviceId) && !string.IsNullOrEmpty(target))
            {
                StringCollection paths = PhotoImporter.PickCameraFilesById(this, deviceId);
                if (paths != null)
                {
                    if (paths.Count > 0)
                    {
                        CacheManager.WriteLogEntry(LogLevel.Info, ResourceStrings.LookupString(23441) + target);
                        imported = this.ImportPaths(paths);
                    }
                }
            }
            return imported;
        }

        private bool ProcessFolderArgument()
        {
            bool imported = false;
            string path = AlbumStorage.EnsureTrailingSeparator(this.arguments[1]);
            StringCollection paths = new StringCollection();
            CacheManager.WriteLogEntry(LogLevel.Info, ResourceStrings.LookupString(23516) + path);
            this.ApplyViewState(this.photoView.HasSelection);
            if (Directory.Exists(path))
            {
                try
                {
                    this.isDialogOpen = true;
                    paths.Add(path);
                    imported = this.ImportPaths(paths);
                }
                finally
                {
                    this.photoView.ScrollToTop();
                    this.isDialogOpen = false;
                }
            }
            return imported;
        }

        private bool ImportArgumentPaths()
        {
            string path = AlbumStorage.EnsureTrailingSeparator(this.arguments[0]);
            bool imported = false;
            if (!Directory.Exists(path) && !File.Exists(path))
            {
                Dialogs.ShowError(this, ResourceStrings.LookupString(23535), ResourceStrings.LookupString(23304));
            }
            else
            {
                StringCollection paths = new StringCollection();
                paths.AddRange(this.arguments);
                imported = this.ImportPaths(paths);
            }
            return imported;
        }

        private void LoadPhotos()
        {
            int count = 0;
            try
            {
                try
                {
                    TimeSpan elapsed = default(TimeSpan);
                    List<PhotoFile> photos = new List<PhotoFile>();
                    DateTime start = DateTime.Now;
                    if (this.photoView.TryLoad(ref photos))
                    {
                        count = photos.Count;
                    }
                    this.isLoading = false;
                    this.UpdateOkButton();
                    DateTime end = DateTime.Now;
                    elapsed = new TimeSpan(end.Ticks - start.Ticks);
                    // The per-item time divides by count, so a count of 0 gives infinity or NaN in
                    // the log line rather than an exception.
                    CacheManager.WriteLogEntry(LogLevel.Verbose, string.Format(ResourceStrings.LookupString(23346), count, elapsed.TotalSeconds.ToString(ResourceStrings.LookupString(6096)), (elapsed.TotalSeconds / count).ToString(ResourceStrings.LookupString(6096))));
                    if (count > 0)
                    {
                        this.photoView.StartUploads(photos);
                    }
                    else
                    {
                        this.photoView.RefreshAll2();
                    }
                }
                catch (Exception ex)
                {
                    string text = string.Format(ResourceStrings.LookupString(23410), count);
                    CacheManager.LogException(text, ex);
                }
            }
            finally
            {
                this.isLocked = true;
            }
        }

        internal bool ImportPaths(StringCollection paths)
        {
            List<PhotoFile> photos = null;
            DateTime start = DateTime.Now;
            // Memory reservation in megabytes, one megabyte more than the estimate. With
            // memoryPerItem of 1024 bytes, 3,000 paths give 1 + 3,072,000 / 1,000,000 = 4 MB, and
            // 500 paths give 1 + 512,000 / 1,000,000 = 1 MB. The multiplication runs in int before
            // the division.
            int megabytes = 1 + paths.Count * MainForm.memoryPerItem / 1000000;
            int count = 0;
            // isLocked stays false for the whole import and is set back to true only after the
            // finally block. If something other than Exception escapes, the form is left unlocked.
            this.isLocked = false;
            try
            {
                try
                {
                    // MemoryFailPoint throws InsufficientMemoryException when the reservation
                    // cannot be made. That is caught below and logged with the path count and the
                    // megabytes asked for, so nothing is loaded in that case. The reservation is
                    // released once the result list is created.
                    MemoryFailPoint memoryFailPoint = new MemoryFailPoint(megabytes);
                    photos = new List<PhotoFile>();
                    memoryFailPoint.Dispose();
                    this.isLoading = true;
                    if (this.photoView.TryLoadItems(paths, ref photos))
                    {
                        count = photos.Count;
                    }
                    if (count > 0)
                    {
                        SharedHelpers.LogElapsed(start, string.Format(ResourceStrings.LookupString(23700), count), count);
                        this.photoView.StartUploads(photos);
                    }
                }
                catch (InsufficientMemoryException ex)
                {
                    CacheManager.LogException(string.Format(ResourceStrings.LookupString(23737), paths.Count, megabytes), ex);
                }
                catch (Exception ex)
                {
                    CacheManager.LogException(ResourceStrings.LookupString(23798), ex);
                }
            }
            finally
            {
                this.isLoading = false;
                this.UpdateOkButton();
            }
            this.isLocked = true;
            // Returns true only when at least one item was loaded and handed to the view.
            return count > 0;
        }

        internal void RefreshView()
        {
            bool nothingLoaded = !this.isLoading && this.photoView.Album == null;
            if (!nothingLoaded)
            {
                this.SetFocusPhotos(true);
                this.photoView.RefreshView();
            }
        }

        private void RegisterShortcuts()
        {
            // Dictionary.Add throws on a duplicate key, so every key combination may appear only
            // once in each table.
            this.viewKeyHandlers.Add(Keys.A | Keys.Control, new MethodInvoker(this.photoView.SelectAll));
            this.viewKeyHandlers.Add(Keys.Left, new MethodInvoker(this.ShowPrevious));
            this.viewKeyHandlers.Add(Keys.Right, new MethodInvoker(this.ShowNext));
            this.viewKeyHandlers.Add(Keys.Left | Keys.Control, new MethodInvoker(this.ShowPrevious));
            this.viewKeyHandlers.Add(Keys.Space, new MethodInvoker(this.ShowNext));
            this.viewKeyHandlers.Add(Keys.Y | Keys.Control, new MethodInvoker(this.photoView.TryRedo));
            this.viewKeyHandlers.Add(Keys.Z | Keys.Control, new MethodInvoker(this.photoView.TryUndo));
            this.viewKeyHandlers.Add(Keys.X | Keys.Control, new MethodInvoker(this.DeleteSelected));
            this.viewKeyHandlers.Add(Keys.V | Keys.Control, new MethodInvoker(this.PasteFiles));
            this.viewKeyHandlers.Add(Keys.Right | Keys.Control, new MethodInvoker(this.ShowNext));
            this.viewKeyHandlers.Add(Keys.Back, new MethodInvoker(this.ShowPrevious));
            this.viewKeyHandlers.Add(Keys.Delete, new MethodInvoker(this.DeleteSelected));
            this.viewKeyHandlers.Add(Keys.O | Keys.Control, new MethodInvoker(this.OpenPhotoFiles));
            this.globalKeyHandlers.Add(Keys.F1, new MethodInvoker(this.ShowHelp));
            this.globalKeyHandlers.Add(Keys.H | Keys.Control, new MethodInvoker(this.ShowHelp));
            this.globalKeyHandlers.Add(Keys.Q | Keys.Control, new MethodInvoker(this.Close));
            this.globalKeyHandlers.Add(Keys.L | Keys.Control, new MethodInvoker(this.ShowLogWindow));
            this.globalKeyHandlers.Add(Keys.OemQuestion | Keys.Control, new MethodInvoker(this.ShowHelp));
        }

        /// <summary>
        /// Shortcuts are queued with BeginInvoke, so the handler runs after key processing has
        /// finished. The view handlers win over the global ones for the same key only while the
        /// view is visible. Focus is moved back to the view after every key while it is visible,
        /// even when the key was not handled here.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = false;
            if (this.photoView.Visible && this.viewKeyHandlers.ContainsKey(keyData))
            {
                base.BeginInvoke(this.viewKeyHandlers[keyData]);
                handled = true;
            }
            else
            {
                if (this.globalKeyHandlers.ContainsKey(keyData))
                {
                    base.BeginInvoke(this.globalKeyHandlers[keyData]);
                    handled = true;
                }
                else
                {
                    // Return is captured only while the view is visible. Otherwise it reaches the
                    // form's AcceptButton, the OK button.
                    if (this.photoView.Visible && keyData == Keys.Return)
                    {
                        base.BeginInvoke(new MethodInvoker(this.photoView.FocusActiveView));
                        handled = true;
                    }
                    else
                    {
                        handled = base.ProcessCmdKey(ref msg, keyData);
                    }
                }
            }
            if (this.photoView.Visible)
            {
                this.photoView.Focus();
            }
            return handled;
        }

        /// <summary>
        /// After a camera import was given up: the window takes input again and shows the photos
        /// it still holds.
        /// </summary>
        internal void RecoverFromScanError()
        {
            this.isDialogOpen = false;
            this.UpdateStatus();
            this.Activate();
        }

        internal void ShowLogWindow()
        {
            CacheManager.OpenLogFile(this);
        }

        internal void PasteFiles()
        {
            if (Clipboard.ContainsFileDropList())
            {
                this.ImportPaths(Clipboard.GetFileDropList());
            }
        }

        internal static void OpenServiceSite()
        {
            SharedHelpers.OpenUri(Program.MainForm, PhotoService.BaseUri, false);
        }

        internal void ReceiveArguments(string[] paths)
        {
            StringCollection pathCollection = new StringCollection();
            this.Activate();
            pathCollection.AddRange(paths);
            this.ImportPaths(pathCollection);
        }

        /// <summary>
        /// Each stack is cleared in a finally block, so the history is emptied even if disposing
        /// items throws. Items are disposed only for ItemsUndoStep entries.
        /// </summary>
        internal void ClearHistory()
        {
            try
            {
                IEnumerator<UndoStep> undoEnumerator = this.undoStack.GetEnumerator();
                while (undoEnumerator.MoveNext())
                {
                    ItemsUndoStep itemsUndoStep = undoEnumerator.Current as ItemsUndoStep;
                    if (itemsUndoStep != null)
                    {
                        itemsUndoStep.DisposeItems();
                    }
                }
            }
            finally
            {
                this.undoStack.Clear();
            }
            try
            {
                IEnumerator<UndoStep> redoEnumerator = this.redoStack.GetEnumerator();
                while (redoEnumerator.MoveNext())
                {
                    ItemsUndoStep itemsUndoStep = redoEnumerator.Current as ItemsUndoStep;
                    if (itemsUndoStep != null)
                    {
                        itemsUndoStep.DisposeItems();
                    }
                }
            }
            finally
            {
                this.redoStack.Clear();
            }
            this.photoView.UpdateButtons();
        }

        internal int NextStamp()
        {
            // Pre-increments a counter that starts at 1, so the first stamp handed out is 2 and a
            // stamp is never 0. A Position of 0 therefore means "not grouped".
            this.currentStamp = ++this.stampCounter;
            return this.currentStamp;
        }

        internal void ResetStamp()
        {
            this.currentStamp = 0;
        }

        internal void PushUndo(UndoStep step)
        {
            // Steps pushed during an undo or redo are ignored. Without this guard, replaying a
            // step would record it again and clear the redo stack halfway through the replay.
            if (step.HasItems && !this.isUndoing && !this.isRedoing)
            {
                step.Position = this.currentStamp;
                this.undoStack.Push(step);
                // Any new action makes the redo history invalid, so that stack is emptied.
                this.redoStack.Clear();
                this.photoView.UpdateButtons();
            }
        }

        internal void DropLastStep()
        {
            if (this.undoStack.Count > 0 && !this.isUndoing && !this.isRedoing)
            {
                // Drops the newest step without calling its Undo. Its effect stays in place, and
                // only the history entry is discarded.
                this.undoStack.Pop();
                this.redoStack.Clear();
                this.photoView.UpdateButtons();
            }
        }

        internal bool UndoStep()
        {
            bool result = false;
            if (this.undoStack.Count > 0)
            {
                this.isUndoing = true;
                UndoStep step;
                do
                {
                    step = this.undoStack.Pop();
                    step.Undo();
                    this.redoStack.Push(step);
                }
                while (this.undoStack.Count > 0 && step.Position > 0 && step.Position == this.undoStack.Peek().Position);
                // Runs while isUndoing is still true. If ConfirmEmptyAlbum is declined, it calls
                // RedoStep, and the flag tells it which direction to reverse.
                this.ConfirmEmptyAlbum();
                this.isUndoing = false;
                this.photoView.UpdateButtons();
                this.photoView.Focus();
                result = step.IsReversible;
            }
            return result;
        }

        internal bool RedoStep()
        {
            bool result = false;
            if (this.redoStack.Count > 0)
            {
                this.isRedoing = true;
                UndoStep step;
                do
                {
                    step = this.redoStack.Pop();
                    step.Redo();
                    this.undoStack.Push(step);
                }
                while (this.redoStack.Count > 0 && step.Position > 0 && step.Position == this.redoStack.Peek().Position);
                this.ConfirmEmptyAlbum();
                this.isRedoing = false;
                this.photoView.UpdateButtons();
                result = step.IsReversible;
            }
            return result;
        }

        internal void UpdatePhotoCount()
        {
            if (base.InvokeRequired)
            {
                // Re-enters itself on the UI thread when called from another thread.
                base.Invoke(new MethodInvoker(this.UpdatePhotoCount));
            }
            else
            {
                this.photoCount = this.photoView.CurrentOffset;
                this.photoCountLabel.Text = this.photoCount.ToString(ResourceStrings.LookupString(23580));
            }
        }

        internal void UpdateStatus()
        {
            // If PageOffset is positive, the offset panel is hidden. Otherwise it shows when
            // PageIndex is 0 or less. The page panel is shown only when the offset panel is hidden
            // and PageIndex is positive.
            int pageOffset = Program.PageOffset;
            this.photoCount = this.photoView.CurrentOffset;
            this.photoCountLabel.Text = this.photoCount.ToString(ResourceStrings.LookupString(23580));
            this.UpdateOkButton();
            bool flag = pageOffset > 0;
            if (flag)
            {
                this.offsetPanel.Visible = false;
            }
            else
            {
                this.offsetPanel.Visible = (Program.PageIndex <= 0);
                this.offsetLabel.Text = pageOffset.ToString();
            }
            this.pagePanel.Visible = (!this.offsetPanel.Visible && Program.PageIndex > 0);
        }

        /// <summary>
        /// The limit is 0 with no selection, 1 when unlicensed, and 2 when licensed, times 5 when
        /// over the limit. The comparison is strict: a count of 1 fits only when the limit is 2 or
        /// more.
        /// </summary>
        internal bool IsWithinLimit(int count)
        {
            int num = 0;
            bool hasSelection = this.photoView.HasSelection;
            if (hasSelection)
            {
                num = 1;
                bool flag = Program.IsLicensed;
                if (flag)
                {
                    num = 2;
                }
                bool flag2 = Program.IsOverLimit;
                if (flag2)
                {
                    num *= 5;
                }
            }
            return count < num;
        }

        /// <summary>
        /// Marshals to the UI thread. When the view has no selection left, it asks whether to
        /// continue. A "no" reverses the step that was just made, and a "yes" resets the layout and
        /// clears all history.
        /// </summary>
        internal void ConfirmEmptyAlbum()
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(this.ConfirmEmptyAlbum));
            }
            else
            {
                if (!this.photoView.HasSelection)
                {
                    this.photoView.Refresh();
                    if (!ScanService.AskYesNo(this))
                    {
                        // Reverses in the opposite direction. The nested call sees isUndoing or
                        // isRedoing still set and does not push new undo entries.
                        if (this.isUndoing)
                        {
                            this.RedoStep();
                        }
                        else
                        {
                            if (this.isRedoing)
                            {
                                this.UndoStep();
                            }
                        }
                    }
                    else
                    {
                        this.RunWithWaitCursor();
                    }
                }
            }
        }

        internal void RunWithWaitCursor()
        {
            Cursor previousCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.photoView.ResetLayout();
                this.ClearHistory();
                this.SetFocusPhotos(false);
            }
            finally
            {
                Cursor.Current = previousCursor;
            }
        }

        internal void DeleteSelected()
        {
            // Asks for confirmation only when the two item counts are equal. Declining cancels the
            // delete, and in every other case the delete goes ahead without asking.
            this.photoView.ResetDragStates();
            bool cancelled = this.photoView.SelectedCount == this.photoView.PhotoCount && !ScanService.AskYesNo(this);
            if (!cancelled)
            {
                this.RemovePhotos(this.photoView.ExtractSelectedItems(), false);
                this.photoView.RefreshView();
                this.photoView.Focus();
            }
        }

        internal void RemovePhotos(PhotoFile[] photos, bool confirm)
        {
            // The undo step is built before the items are removed from the offset count. If
            // confirmation is declined, the same step is undone right away, with navigation turned
            // off during the restore.
            ItemsUndoStep itemsUndoStep = new ItemsUndoStep(photos, this.photoView, DUndoType.Remove);
            int count = photos.GetLength(0);
            GC.Collect();
            this.PushUndo(itemsUndoStep);
            // Lowers the view offset by the number of removed photos. For example, removing 3
            // photos gives AddOffset(-3).
            this.photoView.AddOffset(-count);
            if (!this.photoView.HasSelection)
            {
                this.photoView.Refresh();
                if (confirm && !ScanService.AskYesNo(this))
                {
                    this.photoView.NavigationEnabled = false;
                    itemsUndoStep.Undo();
                    this.photoView.NavigationEnabled = true;
                    this.SetFocusPhotos(true);
                    return;
                }
                this.RunWithWaitCursor();
            }
        }

        internal void ApplyViewState(bool focus)
        {
            this.SetFocusPhotos(focus);
            this.isLocked = true;
            this.photoView.ThumbnailsEnabled = true;
        }

        internal void SetFocusPhotos(bool focus)
        {
            this.photoView.SetEmptyStateHidden(focus);
            if (focus)
            {
                this.photoView.Focus();
            }
        }

        internal void ShowStatusSafely()
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(this.ShowStatusSafely));
            }
        }

        internal void UpdateOkButton()
        {
            // OK is enabled only when the count is between 1 and Program.MaxPhotoCount, inclusive,
            // and no load is running.
            bool enabled = this.photoCount > 0 && this.photoCount <= Program.MaxPhotoCount && !this.isLoading;
            this.okButton.Enabled = enabled;
        }

        internal void ShowLimitMessage()
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(this.ShowLimitMessage));
            }
            else
            {
                string text = string.Format(ResourceStrings.LookupString(23571), Program.MaxPhotoCount);
                Dialogs.ShowWarning(this, text, ResourceStrings.LookupString(23613));
            }
        }

        private void SaveTitle()
        {
            string nodeText = "";
            CacheManager.WriteLogEntry(LogLevel.Info, string.Format(ResourceStrings.LookupString(23588), this.photoView.PhotoCount));
            if (PhotoImporter.TryBuildNodeText(this.photoView.TreeRoot, this.photoView.PhotoCount, ResourceStrings.LookupString(23665), ref nodeText))
            {
                SettingsStore.SetString(SettingKey.Title, nodeText);
                SettingsStore.Save();
            }
        }

        private void ShowNext()
        {
            this.photoView.MoveSelection(true);
        }

        private void ShowPrevious()
        {
            this.photoView.MoveSelection(false);
        }

        internal void OpenPhotoFiles()
        {
            this.isDialogOpen = true;
            this.openFileDialog.FileName = "";
            this.openFileDialog.InitialDirectory = SettingsStore.GetString(SettingKey.InputFolder);
            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (this.openFileDialog.FileNames.GetLength(0) > 0)
                {
                    StringCollection paths = new StringCollection();
                    SettingsStore.SetString(SettingKey.InputFolder, Path.GetDirectoryName(this.openFileDialog.FileNames[0]));
                    SettingsStore.Save();
                    paths.AddRange(this.openFileDialog.FileNames);
                    this.ImportPaths(paths);
                    this.photoView.ScrollToTop();
                }
            }
            this.isDialogOpen = false;
        }

        internal void BrowseFolder()
        {
            this.isDialogOpen = true;
            this.folderBrowserDialog.SelectedPath = SettingsStore.GetString(SettingKey.InputFolder);
            if (this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                StringCollection paths = new StringCollection();
                SettingsStore.SetString(SettingKey.InputFolder, this.folderBrowserDialog.SelectedPath);
                SettingsStore.Save();
                paths.Add(this.folderBrowserDialog.SelectedPath);
                this.ImportPaths(paths);
                this.photoView.ScrollToTop();
            }
            this.isDialogOpen = false;
        }

        private void ResetViewControls()
        {
            if (this.photoView != null)
            {
                this.photoView.HideTileButtons();
            }
        }

        private void ShowAndLoadView()
        {
            bool flag = this.photoView.ShowSettingsAndUpload();
            if (flag)
            {
                this.UpdateMemoryLimit();
            }
        }

        internal void UpdateMemoryLimit()
        {
            // The new offset is the current offset minus the license level, clamped at 0. For
            // example, 3 - 5 gives 0, not -2.
            int num = Program.PageOffset - Program.GetLicenseLevel();
            this.photoView.RefreshAll2();
            this.ClearHistory();
            Program.PageOffset = Math.Max(num, 0);
            this.UpdateStatus();
            this.UpdatePhotoCount();
        }

        /// <summary>
        /// Does nothing once verified. A positive PageIndex drops by one, and 0 stays 0. A negative
        /// PageIndex is left unchanged and is not displayed.
        /// </summary>
        internal void ReduceCount()
        {
            bool flag = !AppRegistry.IsVerified;
            if (flag)
            {
                int num = Program.PageIndex;
                bool flag2 = num > 0;
                if (flag2)
                {
                    num--;
                }
                bool flag3 = num >= 0;
                if (flag3)
                {
                    Program.PageIndex = num;
                    CacheManager.WriteLogEntry(LogLevel.Info, ResourceStrings.LookupString(23656) + num.ToString());
                    this.pageCountLabel.Text = num.ToString();
                }
            }
        }

        internal void ShowMessageOnUi(string text, string caption)
        {
            if (base.InvokeRequired)
            {
                // BeginInvoke does not wait, so a caller on another thread returns before the
                // message is shown.
                MainForm.MessageHandler method = new MainForm.MessageHandler(this.ShowMessageOnUi);
                object[] args = new object[]
                {
                    text,
                    caption
                };
                base.BeginInvoke(method, args);
            }
            else
            {
                Dialogs.ShowInfo(this, text, caption);
            }
        }

        private void ShowHelp()
        {
            Program.ShowDialogAt(this, ResourceStrings.LookupString(23952));
        }

        /// <summary>
        /// Uploads are stopped before the window state is saved. A minimized window is restored
        /// first, so that the location and size written are the normal ones rather than the
        /// minimized ones.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.StopWorker();
            this.photoView.ClearControls();
            if (UploadWorkerPool.ActiveCount > 0)
            {
                UploadWorkerPool.StopUploads(UploadSession.Shutdown, true);
            }
            if (base.WindowState == FormWindowState.Minimized)
            {
                base.WindowState = FormWindowState.Normal;
                this.lastWindowState = FormWindowState.Normal;
            }
            this.Activate();
            if (this.photoView.HasSelection)
            {
                this.SaveBeforeClose();
            }
            else
            {
                // With no selection, the saved title is cleared, so the next start offers no
                // session to restore.
                SettingsStore.SetString(SettingKey.Title, "");
            }
            SettingsStore.SetBool(SettingKey.ShowHidden, base.WindowState == FormWindowState.Maximized);
            SettingsStore.SetPoint(SettingKey.Theme, base.Location);
            SettingsStore.SetSize(SettingKey.Language, base.Size);
        }

        private void SaveBeforeClose()
        {
            this.SaveTitle();
        }

        internal void BringWindowToFront()
        {
            this.TopMost = true;
            this.BringToFront();
            base.Show();
            if (base.WindowState == FormWindowState.Minimized)
            {
                base.WindowState = this.restoreWindowState;
            }
            base.Show();
            this.Activate();
            base.Refresh();
            // TopMost is set so the window comes to the front, then cleared later by a queued
            // call. That call sleeps one second on the UI thread first.
            base.BeginInvoke(new MethodInvoker(this.ResetTopMost));
        }

        internal void ResetTopMost()
        {
            Thread.Sleep(1000);
            this.TopMost = false;
        }

        internal bool SendErrorReport(string message)
        {
            bool flag = false;
            this.UpdateRate();
            Program.PromptGroupToken();
            bool flag2 = this.CheckAuthenticated(ResourceStrings.LookupString(23951), false);
            if (flag2)
            {
                Dictionary<FormField, string> dictionary = new Dictionary<FormField, string>();
                string rateText = this.rate.ToString(ResourceStrings.LookupString(23996));
                int num = (int)this.rate;
                string text;
                // A rate within 0.01 above a whole number is shown as an integer. For example,
                // 10.004 shows as 10, while 10.5 uses the decimal format. The comparison relies on
                // the int cast truncating toward zero.
                if (this.rate - num < 0.01)
                {
                    text = string.Format(ResourceStrings.LookupString(23995), num);
                }
                else
                {
                    text = string.Format(ResourceStrings.LookupString(23987), this.rate);
                }
                if (string.IsNullOrEmpty(message))
                {
                    message = ResourceStrings.LookupString(23979);
                }
                dictionary[FormField.Title] = ResourceStrings.LookupString(24057);
                dictionary[FormField.Price] = text + ResourceStrings.LookupString(24061);
                dictionary[FormField.Message] = message;
                dictionary[FormField.Rate] = rateText;
                dictionary[FormField.Contact] = MainForm.contactText;
                dictionary[FormField.Version] = Application.ProductVersion;
                dictionary[FormField.Status] = AppRegistry.StatusText;
                dictionary[FormField.GroupToken] = Program.GroupToken;
                flag = AppRegistry.PromptConfiguration(this, dictionary);
                // When the prompt succeeds, PageIndex is set to -1 and PageOffset is raised by
                // RetryLimit. The next menu click then primes the menu again because firstMenuShow
                // is reset.
                if (flag)
                {
                    this.firstMenuShow = true;
                    Program.DownloadAlbum();
                    Program.PageIndex = -1;
                    Program.PageOffset += Program.RetryLimit;
                    CacheManager.WriteLogEntry(LogLevel.Verbose, ResourceStrings.LookupString(24047) + Program.PageOffset.ToString());
                    this.SetCounterVisible(false);
                }
            }
            return flag;
        }

        private void UpdateRate()
        {
            Cursor cursor = this.Cursor;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The rate is kept from the previous call, or is the initial 10.0, when the reply
                // is empty or does not parse.
                string text = Program.Catalog.GetRate(AppRegistry.AccessToken, AppRegistry.StatusText);
                if (!string.IsNullOrEmpty(text))
                {
                    double value;
                    if (double.TryParse(text, out value))
                    {
                        this.rate = value;
                    }
                }
            }
            finally
            {
                this.Cursor = cursor;
            }
        }

        private bool CheckAuthenticated(string action, bool connect)
        {
            bool authenticated = false;
            // Only when connect is true does this try to sign in, with a wait cursor. Otherwise it
            // just reads the current state. Either failure shows the same notice.
            if (connect)
            {
                Cursor cursor = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                authenticated = PhotoService.EnsureAuthenticated(connect);
                this.Cursor = cursor;
            }
            else
            {
                authenticated = PhotoService.Authenticated;
            }
            if (!authenticated)
            {
                string text = string.Format(ResourceStrings.LookupString(23868), action);
                Dialogs.ShowInfo(this, text, ResourceStrings.LookupString(23906));
            }
            return authenticated;
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            this.ResetViewControls();
            if (this.formLoaded)
            {
                // ignoreResize filters out the window moves made by the code itself and user
                // drag-resizes. Only changes of window state trigger the work below. The state
                // held before minimizing is kept so it can be restored later.
                if (!this.ignoreResize && this.lastWindowState != base.WindowState)
                {
                    if (this.IsLayoutChange())
                    {
                        base.BeginInvoke(new MethodInvoker(this.photoView.RefreshLayout));
                    }
                    if (base.WindowState == FormWindowState.Minimized)
                    {
                        this.restoreWindowState = this.lastWindowState;
                    }
                    this.lastWindowState = base.WindowState;
                    this.ignoreResize = false;
                }
            }
        }

        /// <summary>
        /// A layout refresh is needed between Normal and Maximized, and whenever the window leaves
        /// the Minimized state.
        /// </summary>
        private bool IsLayoutChange()
        {
            bool result = false;
            if (this.lastWindowState == FormWindowState.Normal)
            {
                result = (base.WindowState == FormWindowState.Maximized);
            }
            else if (this.lastWindowState == FormWindowState.Maximized)
            {
                result = (base.WindowState == FormWindowState.Normal);
            }
            else if (this.lastWindowState == FormWindowState.Minimized)
            {
                result = true;
            }
            return result;
        }

        private void MainForm_ResizeBegin(object sender, EventArgs e)
        {
            if (base.WindowState == FormWindowState.Normal)
            {
                this.ignoreResize = true;
            }
        }

        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
            if (this.ignoreResize)
            {
                this.ignoreResize = false;
            }
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (this.formLoaded)
            {
                this.photoView.SetRefreshEnabled(!this.isDialogOpen);
                this.photoView.ThumbnailsEnabled = true;
            }
        }

        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            this.photoView.ThumbnailsEnabled = false;
        }

        private void menuButton_Click(object sender, EventArgs e)
        {
            Point buttonLocation = this.bottomPanel.PointToScreen(this.menuButton.Location);
            if (this.firstMenuShow)
            {
                // On the first show, the menu is shown off-screen and hidden again. This lets its
                // Size.Height be measured, which the positioning below needs to place the menu
                // above the button.
                this.contextMenu.Show(-9999, -9999);
                this.contextMenu.Hide();
                this.firstMenuShow = false;
                this.menuJustClosed = false;
            }
            // If the menu was closed by clicking the button itself while hovering (border size 1),
            // that same click must not reopen it. The flag is consumed here.
            if (!this.menuJustClosed)
            {
                this.contextMenu.Show(new Point(buttonLocation.X + 3, buttonLocation.Y - 4 - this.contextMenu.Size.Height));
                return;
            }
            this.menuJustClosed = false;
        }

        private void menuButton_MouseEnter(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.FlatAppearance.BorderSize = 1;
            button.Cursor = Cursors.Hand;
        }

        private void menuButton_MouseLeave(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.FlatAppearance.BorderSize = 0;
            button.Cursor = Cursors.Arrow;
        }

        private void groupButton_MouseEnter(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.FlatAppearance.BorderColor = Color.Black;
            button.Cursor = Cursors.Hand;
        }

        private void groupButton_MouseLeave(object sender, EventArgs e)
        {
            Button button = sender as Button;
            button.FlatAppearance.BorderColor = MainForm.buttonBorderColor;
            button.Cursor = Cursors.Arrow;
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            bool hasPage = Program.HasPage;
            this.settingsMenuItem.Visible = !hasPage;
            this.settingsSeparator.Visible = !hasPage;
            if (!hasPage)
            {
                this.settingsMenuItem.Text = string.Format(this.savedMenuText, Program.PageOffset);
            }
        }

        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            string caption;
            string userName = "";
            this.contextMenu.AutoClose = true;
            if (AppRegistry.IsVerified)
            {
                caption = ResourceStrings.LookupString(24200);
                userName = AppRegistry.UserName;
            }
            else
            {
                caption = ResourceStrings.LookupString(24205);
            }
            AboutDialog aboutDialog = new AboutDialog(caption, userName, Program.DataFolder, Program.ProductVersion);
            aboutDialog.ShowDialog(this);
        }

        private void helpMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

        private void contextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // The border is 1 only while the mouse is over the menu button, so this records
            // whether the close came from clicking the button.
            this.menuJustClosed = (this.menuButton.FlatAppearance.BorderSize == 1);
        }

        private void albumLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AlbumForm albumForm = new AlbumForm();
            albumForm.ShowDialog();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (this.CheckAuthenticated(ResourceStrings.LookupString(24199), true))
            {
                base.BeginInvoke(new MethodInvoker(this.ShowAndLoadView));
            }
        }

        private void buyButton_Click(object sender, EventArgs e)
        {
            string text = ResourceStrings.LookupString(13879);
            string title = "";
            if (Program.HasTitle)
            {
                text = text.Replace(ResourceStrings.LookupString(13899), "");
                title = ResourceStrings.LookupString(13900) + Program.Title;
            }
            text = string.Format(text, title);
            this.SendErrorReport(text);
        }

        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            PhotoImporter.ShowSettingsDialog(this);
        }

        private void groupButton_Click(object sender, EventArgs e)
        {
            DGroupDataDlg dialog = new DGroupDataDlg();
            dialog.ShowDialog(this.groupButton);
            dialog.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.openFileDialog = new OpenFileDialog();
            this.toolTip = new ToolTip(this.components);
            this.okButton = new Button();
            this.helpSeparator = new ToolStripSeparator();
            this.aboutMenuItem = new ToolStripMenuItem();
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.contextMenu = new ContextMenuStrip(this.components);
            this.helpMenuItem = new ToolStripMenuItem();
            this.settingsMenuItem = new ToolStripMenuItem();
            this.settingsSeparator = new ToolStripSeparator();
            this.viewPanel = new Panel();
            this.menuButton = new Button();
            this.photoCountLabel = new Label();
            this.photoCountCaptionLabel = new Label();
            this.bottomPanel = new Panel();
            this.groupButton = new Button();
            this.countPanel = new Panel();
            this.albumLink = new LinkLabel();
            this.offsetPanel = new Panel();
            this.offsetBuyButton = new Button();
            this.offsetCaptionLabel = new Label();
            this.offsetLabel = new Label();
            this.pagePanel = new Panel();
            this.pageBuyButton = new Button();
            this.pageCaptionLabel = new Label();
            this.pageCountLabel = new Label();
            this.contextMenu.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.countPanel.SuspendLayout();
            this.offsetPanel.SuspendLayout();
            this.pagePanel.SuspendLayout();
            base.SuspendLayout();
            this.openFileDialog.AddExtension = false;
            this.openFileDialog.DereferenceLinks = false;
            this.openFileDialog.Filter = ResourceStrings.LookupString(24449);
            this.openFileDialog.Multiselect = true;
            this.openFileDialog.SupportMultiDottedExtensions = true;
            this.openFileDialog.Title = ResourceStrings.LookupString(24098);
            this.toolTip.AutomaticDelay = 10;
            this.toolTip.AutoPopDelay = 2000;
            this.toolTip.InitialDelay = 10;
            this.toolTip.ReshowDelay = 2;
            this.toolTip.ShowAlways = true;
            this.okButton.Anchor = AnchorStyles.Bottom;
            this.okButton.BackColor = SystemColors.Control;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Font = new Font(ResourceStrings.LookupString(7775), 11f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.okButton.ForeColor = SystemColors.ControlText;
            this.okButton.Location = new Point(441, 9);
            this.okButton.Name = ResourceStrings.LookupString(24574);
            this.okButton.Size = new Size(104, 58);
            this.okButton.TabIndex = 45;
            this.okButton.Text = ResourceStrings.LookupString(24556);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.helpSeparator.Name = ResourceStrings.LookupString(15840);
            this.helpSeparator.Size = new Size(268, 6);
            this.aboutMenuItem.Name = ResourceStrings.LookupString(24350);
            this.aboutMenuItem.Size = new Size(271, 22);
            this.aboutMenuItem.Text = ResourceStrings.LookupString(24422);
            this.aboutMenuItem.Click += new EventHandler(this.aboutMenuItem_Click);
            this.folderBrowserDialog.Description = ResourceStrings.LookupString(20620);
            this.folderBrowserDialog.ShowNewFolderButton = false;
            this.contextMenu.Items.AddRange(new ToolStripItem[]
            {
                this.helpMenuItem,
                this.helpSeparator,
                this.settingsMenuItem,
                this.settingsSeparator,
                this.aboutMenuItem
            });
            this.contextMenu.Name = ResourceStrings.LookupString(20646);
            this.contextMenu.ShowCheckMargin = true;
            this.contextMenu.ShowImageMargin = false;
            this.contextMenu.Size = new Size(272, 82);
            this.contextMenu.Closing += new ToolStripDropDownClosingEventHandler(this.contextMenu_Closing);
            this.contextMenu.Opening += new CancelEventHandler(this.contextMenu_Opening);
            this.helpMenuItem.Name = ResourceStrings.LookupString(24234);
            this.helpMenuItem.ShowShortcutKeys = false;
            this.helpMenuItem.Size = new Size(271, 22);
            this.helpMenuItem.Text = ResourceStrings.LookupString(24281);
            this.helpMenuItem.Click += new EventHandler(this.helpMenuItem_Click);
            this.settingsMenuItem.Name = ResourceStrings.LookupString(24264);
            this.settingsMenuItem.Size = new Size(271, 22);
            this.settingsMenuItem.Text = ResourceStrings.LookupString(24305);
            this.settingsMenuItem.Click += new EventHandler(this.settingsMenuItem_Click);
            this.settingsSeparator.Name = ResourceStrings.LookupString(24072);
            this.settingsSeparator.Size = new Size(268, 6);
            this.viewPanel.BackColor = SystemColors.Control;
            this.viewPanel.Dock = DockStyle.Fill;
            this.viewPanel.Location = new Point(0, 0);
            this.viewPanel.Name = ResourceStrings.LookupString(24525);
            this.viewPanel.Size = new Size(984, 588);
            this.viewPanel.TabIndex = 40;
            this.menuButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.menuButton.BackgroundImage = PritaVan.Properties.Resources.Logo;
            this.menuButton.BackgroundImageLayout = ImageLayout.Center;
            this.menuButton.FlatAppearance.BorderColor = SystemColors.ActiveBorder;
            this.menuButton.FlatAppearance.BorderSize = 0;
            this.menuButton.FlatAppearance.MouseDownBackColor = SystemColors.Control;
            this.menuButton.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            this.menuButton.FlatStyle = FlatStyle.Flat;
            this.menuButton.Font = new Font(ResourceStrings.LookupString(7775), 22f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.menuButton.Location = new Point(15, 15);
            this.menuButton.Margin = new Padding(0);
            this.menuButton.Name = ResourceStrings.LookupString(24186);
            this.menuButton.Size = new Size(68, 46);
            this.menuButton.TabIndex = 42;
            this.menuButton.TextAlign = ContentAlignment.TopCenter;
            this.menuButton.UseVisualStyleBackColor = false;
            this.menuButton.Click += new EventHandler(this.menuButton_Click);
            this.menuButton.MouseEnter += new EventHandler(this.menuButton_MouseEnter);
            this.menuButton.MouseLeave += new EventHandler(this.menuButton_MouseLeave);
            this.photoCountLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.photoCountLabel.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.photoCountLabel.Location = new Point(83, 16);
            this.photoCountLabel.Margin = new Padding(0);
            this.photoCountLabel.Name = ResourceStrings.LookupString(20685);
            this.photoCountLabel.Size = new Size(26, 17);
            this.photoCountLabel.TabIndex = 43;
            this.photoCountLabel.Text = ResourceStrings.LookupString(6216);
            this.photoCountLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.photoCountCaptionLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.photoCountCaptionLabel.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.photoCountCaptionLabel.Location = new Point(2, 13);
            this.photoCountCaptionLabel.Margin = new Padding(0);
            this.photoCountCaptionLabel.Name = ResourceStrings.LookupString(5471);
            this.photoCountCaptionLabel.Size = new Size(84, 22);
            this.photoCountCaptionLabel.TabIndex = 44;
            this.photoCountCaptionLabel.Text = ResourceStrings.LookupString(24153);
            this.photoCountCaptionLabel.TextAlign = ContentAlignment.MiddleRight;
            this.bottomPanel.BackColor = SystemColors.Control;
            this.bottomPanel.Controls.Add(this.groupButton);
            this.bottomPanel.Controls.Add(this.countPanel);
            this.bottomPanel.Controls.Add(this.menuButton);
            this.bottomPanel.Controls.Add(this.okButton);
            this.bottomPanel.Controls.Add(this.offsetPanel);
            this.bottomPanel.Controls.Add(this.pagePanel);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Font = new Font(ResourceStrings.LookupString(7775), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bottomPanel.Location = new Point(0, 588);
            this.bottomPanel.Name = ResourceStrings.LookupString(24118);
            this.bottomPanel.Padding = new Padding(1, 0, 11, 0);
            this.bottomPanel.Size = new Size(984, 76);
            this.bottomPanel.TabIndex = 14;
            this.groupButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.groupButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.groupButton.FlatAppearance.BorderColor = Color.DimGray;
            this.groupButton.FlatAppearance.BorderSize = 2;
            this.groupButton.FlatAppearance.MouseDownBackColor = SystemColors.Control;
            this.groupButton.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            this.groupButton.FlatStyle = FlatStyle.Flat;
            this.groupButton.Font = new Font(ResourceStrings.LookupString(7775), 22f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.groupButton.Location = new Point(912, 5);
            this.groupButton.Margin = new Padding(0);
            this.groupButton.Name = ResourceStrings.LookupString(5025);
            this.groupButton.Size = new Size(68, 68);
            this.groupButton.TabIndex = 53;
            this.groupButton.TextAlign = ContentAlignment.TopCenter;
            this.groupButton.UseVisualStyleBackColor = false;
            this.groupButton.Click += new EventHandler(this.groupButton_Click);
            this.groupButton.MouseEnter += new EventHandler(this.groupButton_MouseEnter);
            this.groupButton.MouseLeave += new EventHandler(this.groupButton_MouseLeave);
            this.countPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.countPanel.Controls.Add(this.photoCountCaptionLabel);
            this.countPanel.Controls.Add(this.photoCountLabel);
            this.countPanel.Controls.Add(this.albumLink);
            this.countPanel.Location = new Point(795, 2);
            this.countPanel.Name = ResourceStrings.LookupString(24352);
            this.countPanel.Size = new Size(113, 72);
            this.countPanel.TabIndex = 47;
            this.albumLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.albumLink.AutoSize = true;
            this.albumLink.Location = new Point(18, 40);
            this.albumLink.Name = ResourceStrings.LookupString(24177);
            this.albumLink.Size = new Size(76, 14);
            this.albumLink.TabIndex = 49;
            this.albumLink.TabStop = true;
            this.albumLink.Text = ResourceStrings.LookupString(22971);
            this.albumLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.albumLink_LinkClicked);
            this.offsetPanel.Controls.Add(this.offsetBuyButton);
            this.offsetPanel.Controls.Add(this.offsetCaptionLabel);
            this.offsetPanel.Controls.Add(this.offsetLabel);
            this.offsetPanel.Location = new Point(113, 6);
            this.offsetPanel.Name = ResourceStrings.LookupString(24164);
            this.offsetPanel.Size = new Size(142, 64);
            this.offsetPanel.TabIndex = 50;
            this.offsetPanel.Visible = false;
            this.offsetBuyButton.Anchor = AnchorStyles.None;
            this.offsetBuyButton.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.offsetBuyButton.ForeColor = Color.DarkGreen;
            this.offsetBuyButton.Location = new Point(27, 30);
            this.offsetBuyButton.Name = ResourceStrings.LookupString(20703);
            this.offsetBuyButton.Size = new Size(88, 25);
            this.offsetBuyButton.TabIndex = 48;
            this.offsetBuyButton.Text = ResourceStrings.LookupString(20695);
            this.offsetBuyButton.UseVisualStyleBackColor = true;
            this.offsetBuyButton.Click += new EventHandler(this.buyButton_Click);
            this.offsetCaptionLabel.Anchor = AnchorStyles.None;
            this.offsetCaptionLabel.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.offsetCaptionLabel.Location = new Point(3, 7);
            this.offsetCaptionLabel.Margin = new Padding(0);
            this.offsetCaptionLabel.Name = ResourceStrings.LookupString(13853);
            this.offsetCaptionLabel.Size = new Size(114, 20);
            this.offsetCaptionLabel.TabIndex = 47;
            this.offsetCaptionLabel.Text = ResourceStrings.LookupString(20733);
            this.offsetCaptionLabel.TextAlign = ContentAlignment.MiddleRight;
            this.offsetLabel.Anchor = AnchorStyles.None;
            this.offsetLabel.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.offsetLabel.Location = new Point(115, 9);
            this.offsetLabel.Margin = new Padding(0);
            this.offsetLabel.Name = ResourceStrings.LookupString(24400);
            this.offsetLabel.Size = new Size(25, 15);
            this.offsetLabel.TabIndex = 46;
            this.offsetLabel.Text = ResourceStrings.LookupString(6216);
            this.offsetLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.pagePanel.Controls.Add(this.pageBuyButton);
            this.pagePanel.Controls.Add(this.pageCaptionLabel);
            this.pagePanel.Controls.Add(this.pageCountLabel);
            this.pagePanel.Location = new Point(272, 6);
            this.pagePanel.Name = ResourceStrings.LookupString(24397);
            this.pagePanel.Size = new Size(142, 64);
            this.pagePanel.TabIndex = 48;
            this.pagePanel.Visible = false;
            this.pageBuyButton.Anchor = AnchorStyles.Right;
            this.pageBuyButton.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.pageBuyButton.ForeColor = Color.DarkGreen;
            this.pageBuyButton.Location = new Point(21, 27);
            this.pageBuyButton.Name = ResourceStrings.LookupString(24382);
            this.pageBuyButton.Size = new Size(88, 29);
            this.pageBuyButton.TabIndex = 45;
            this.pageBuyButton.Text = ResourceStrings.LookupString(24363);
            this.pageBuyButton.UseVisualStyleBackColor = true;
            this.pageBuyButton.Click += new EventHandler(this.buyButton_Click);
            this.pageCaptionLabel.Anchor = AnchorStyles.Right;
            this.pageCaptionLabel.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.pageCaptionLabel.Location = new Point(2, 6);
            this.pageCaptionLabel.Margin = new Padding(0);
            this.pageCaptionLabel.Name = ResourceStrings.LookupString(10697);
            this.pageCaptionLabel.Size = new Size(118, 20);
            this.pageCaptionLabel.TabIndex = 44;
            this.pageCaptionLabel.Text = ResourceStrings.LookupString(24328);
            this.pageCaptionLabel.TextAlign = ContentAlignment.MiddleRight;
            this.pageCountLabel.Anchor = AnchorStyles.Right;
            this.pageCountLabel.Font = new Font(ResourceStrings.LookupString(7775), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.pageCountLabel.Location = new Point(117, 8);
            this.pageCountLabel.Margin = new Padding(0);
            this.pageCountLabel.Name = ResourceStrings.LookupString(24138);
            this.pageCountLabel.Size = new Size(24, 15);
            this.pageCountLabel.TabIndex = 43;
            this.pageCountLabel.Text = ResourceStrings.LookupString(6216);
            this.pageCountLabel.TextAlign = ContentAlignment.MiddleLeft;
            base.AcceptButton = this.okButton;
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.AutoValidate = AutoValidate.Disable;
            this.BackColor = SystemColors.Control;
            base.ClientSize = new Size(984, 664);
            base.Controls.Add(this.viewPanel);
            base.Controls.Add(this.bottomPanel);
            this.Font = new Font(ResourceStrings.LookupString(7775), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.HelpButton = true;
            base.Icon = (System.Drawing.Icon)resources.GetObject(ResourceStrings.LookupString(24445));
            base.KeyPreview = true;
            base.Margin = new Padding(2);
            this.MinimumSize = new Size(640, 180);
            base.Name = ResourceStrings.LookupString(24424);
            base.SizeGripStyle = SizeGripStyle.Show;
            base.StartPosition = FormStartPosition.Manual;
            this.Text = ResourceStrings.LookupString(24465);
            base.TopMost = true;
            base.Activated += new EventHandler(this.MainForm_Activated);
            base.Deactivate += new EventHandler(this.MainForm_Deactivate);
            base.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            base.Load += new EventHandler(this.MainForm_Load);
            base.Shown += new EventHandler(this.MainForm_Shown);
            base.ResizeBegin += new EventHandler(this.MainForm_ResizeBegin);
            base.ResizeEnd += new EventHandler(this.MainForm_ResizeEnd);
            base.Resize += new EventHandler(this.MainForm_Resize);
            this.contextMenu.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.countPanel.ResumeLayout(false);
            this.countPanel.PerformLayout();
            this.offsetPanel.ResumeLayout(false);
            this.pagePanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        static MainForm()
        {
            MainForm.buttonBorderColor = Program.Tint;
            MainForm.contactText = ResourceStrings.LookupString(20704);
            MainForm.appTitle = ResourceStrings.LookupString(24465);
            MainForm.memoryPerItem = 1024;
        }

        internal delegate void PhotoFilesHandler(string[] photoFiles);

        internal delegate void PhotoCollectionHandler(StringCollection photoFiles);

        internal delegate void MessageHandler(string text, string caption);
    }
}
