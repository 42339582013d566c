using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace PritaVan
{
    internal partial class AlbumView : UserControl, GalriLix.IAlbumView
    {
        #region Scan

        /// <summary>
        /// Loads the album saved in settings into the list passed in and returns true only when at
        /// least one photo was added. Each call replaces ClipboardItems with that list.
        /// </summary>
        internal bool TryLoad(ref List<PhotoFile> a)
        {
            string ld = null;

            // The whole load runs under SyncRoot, so a second load cannot interleave with this
            // one.
            lock (this.SyncRoot)
            {
                ld = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.Title);
                this.ColumnCount2 = 0;
                this.overlayPanel.Visible = false;

                if (!string.IsNullOrEmpty(ld) && this.RootNode != null)
                {
                    this.ClipboardItems = a;
                    this.ParseDocument(ld);
                }
                return (this.ColumnCount2 > 0);
            }
        }

        private void ParseDocument(string a)
        {
            XmlDocument ld = new XmlDocument();
            // No resolver is set, so external entities and DTDs named in the saved text are not
            // fetched.
            ld.XmlResolver = null;
            try
            {
                this.ComputeZoom();
                ld.LoadXml(a);
                // The page node is read from the second top-level child, so the saved text needs a
                // leading node, such as an XML declaration, before the root element.
                if (ld.ChildNodes.Count > 1)
                {
                    if (ld.ChildNodes[1].Name == ResourceStrings.LookupString(14599) &&
                        ld.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        if (ld.ChildNodes[1].ChildNodes[0].Name == ResourceStrings.LookupString(14652))
                        {
                            XmlNode lf = ld.ChildNodes[1].ChildNodes[0];
                            if (!this.TryAddPage(lf))
                            {
                                throw new FormatException(ResourceStrings.LookupString(14647));
                            }
                        }
                    }
                }
            }
            catch (Exception lf)
            {
                this.ColumnCount2 = 0;
                GalriLix.CacheManager.LogException(ResourceStrings.LookupString(14713), lf);
            }
            finally
            {
                ReportStatus();
            }
        }

        private bool TryAddPage(XmlNode a)
        {
            bool lf = false;
            if (a != null)
            {
                XmlAttribute lg = (XmlAttribute)a.Attributes.GetNamedItem(ResourceStrings.LookupString(14690));
                if (lg != null)
                {
                    if (!string.IsNullOrEmpty(lg.Value))
                    {
                        int lh;
                        // A count attribute that is present but not numeric is read as zero, which
                        // takes the inline path and does not show the progress dialog.
                        if (!int.TryParse(lg.Value, out lh))
                        {
                            lh = 0;
                        }
                        this.AddPageAsync(a, lh);
                        lf = true;
                    }
                }
            }
            return (lf);
        }

        private static void ReportStatus()
        {
            if (!string.IsNullOrEmpty(GalriLix.ProgressDialog.StatusText2))
            {
                GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, ResourceStrings.LookupString(15006) + GalriLix.ProgressDialog.StatusText2);
            }
        }

        private void AddPageAsync(XmlNode a, int lf)
        {
            IAsyncResult lg = null;
            bool lh = true;

            while (lh)
            {
                // Missing files are counted on every pass, so the choice between the background
                // read and the inline read is recomputed each time the loop runs.
                this.IsClosingPopup = (lf > ColumnCount);
                // Both counters and the list of photos found are cleared on each pass, so a retry
                // counts found and missing files afresh and does not add to the previous attempt.
                this.ColumnCount2 = 0;
                this.PendingLoads = 0;
                this.ClipboardItems.Clear();

                if (this.IsClosingPopup)
                {
                    AlbumNodeHandler lk = new AlbumNodeHandler(this.OnPageAdded);
                    this.ShowResultDialog(lf, ResourceStrings.LookupString(14998), ResourceStrings.LookupString(14985), System.Drawing.Color.Green);
                    // ReadPageInfo runs on a pool thread through the delegate while ShowDialog
                    // blocks the UI thread; EndInvoke comes after the dialog closes and rethrows
                    // any exception from the background read.
                    lg = lk.BeginInvoke(a, null, null);
                    progressDialog.ShowDialog(this.Owner);
                    lk.EndInvoke(lg);
                }
                else
                {
                    this.ReadPageInfo(a);
                }

                // Exits when every listed file was found. Otherwise the user can fix the paths and
                // Retry, which reads the whole page again from the start with the counters reset
                // above.
                if (this.PendingLoads <= 0)
                {
                    break;
                }
                DialogResult lj;
                string lm = string.Format(ResourceStrings.LookupString(14982), new object[] { lf, this.PendingLoads }) + ResourceStrings.LookupString(14857);
                lj = GalriLix.Dialogs.ShowQuestion(this, lm, ResourceStrings.LookupString(15242), MessageBoxButtons.RetryCancel);
                if (lj == DialogResult.Cancel)
                {
                    lh = false;
                }
            }
        }

        private void OnPageAdded(XmlNode a)
        {
            this.ReadPageInfo(a);
            // Clears the flag after the read so the preview is refreshed once per background pass.
            if (this.IsClosingPopup)
            {
                IsClosingPopup = false;
                this.ShowPreview(true);
            }
        }

        private bool ReadPageInfo(XmlNode a)
        {
            string ln = default;
            string lm = default;
            string ll = default;
            if (a != null)
            {
                XmlNodeList lo = a.SelectNodes(ResourceStrings.LookupString(15281));
                if (lo != null)
                {
                    if (lo.Count > 0)
                    {
                        if (lo[0] != null)
                        {
                            XPathNavigator lp = lo[0].CreateNavigator();
                            ln = GalriLix.SharedHelpers.SelectNodeXml(lp, ResourceStrings.LookupString(15265));
                            lm = GalriLix.SharedHelpers.SelectNodeXml(lp, ResourceStrings.LookupString(15275));
                            ll = GalriLix.SharedHelpers.SelectNodeXml(lp, ResourceStrings.LookupString(5976));
                            if (!string.IsNullOrEmpty(ln))
                            {
                                this.CreateAlbum();
                                this.CurrentViewState.Settings.Caption = ln;
                                this.CurrentViewState.Settings.Subtitle = lm;
                                this.CurrentViewState.Settings.Key = ll;
                                this.ReadItems(lo[0]);
                            }
                        }
                    }
                }
            }
            // Returns true when some photo was found, including photos added by an earlier call.
            return (this.ColumnCount2 > 0);
        }

        private bool ReadItems(XmlNode a)
        {
            bool lm = false;
            if (a != null)
            {
                if (CurrentViewState != null)
                {
                    XmlNodeList ln = a.SelectNodes(ResourceStrings.LookupString(15323));
                    if (ln != null)
                    {
                        lm = this.AddItems(ln);
                    }
                }
            }
            return (lm);
        }

        private bool AddItems(XmlNodeList a)
        {
            bool ln = true; int lo = 0; PhotoFile lp = default;
            // Index of the last node, so the final item always forces a commit even when the count
            // is not a multiple of the column count.
            int ll = (a.Count - 1);

            while (lo < a.Count)
            {
                lp = this.CreateItem(a[lo], this.CurrentViewState);
                if (lp != null)
                {
                    ClipboardItems.Add(lp);
                    this.CurrentViewState.AddPending(lp);
                    this.ColumnCount2++;
                    AccumulatedOffset++;
                }
                // In background mode a failed preview refresh stops the loop. The final commit is
                // still forced so the photos already added are not lost.
                if (this.IsClosingPopup && !this.ShowPreview(false))
                {
                    this.UpdateProgress(true);
                    ln = false;
                    break;
                }
                this.Owner.UpdatePhotoCount();
                this.UpdateProgress(lo == ll);
                lo++;
            }
            this.RefreshView();
            return (ln);
        }

        private PhotoFile CreateItem(XmlNode a, AlbumItemList lo)
        {
            string lm = null;
            XmlNode ll = default;
            PhotoFile lp = null;

            if (a != null)
            {
                XPathNavigator lq = a.CreateNavigator();
                // The path is the folder value, a separator, then the file-name value. An empty
                // folder gives a path rooted at the separator.
                lm = GalriLix.SharedHelpers.SelectNodeXml(lq, ResourceStrings.LookupString(15309)) +
                        Path.DirectorySeparatorChar +
                        GalriLix.SharedHelpers.SelectNodeXml(lq, ResourceStrings.LookupString(15355));
                ll = a.SelectSingleNode(ResourceStrings.LookupString(15316));
                // A missing file is only logged and counted here. The retry prompt in AddPageAsync
                // reports the count.
                if (!System.IO.File.Exists(lm))
                {
                    string ln = string.Format(ResourceStrings.LookupString(15345), lm);
                    GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, ln);
                    this.PendingLoads++;
                    return (lp);
                }
                lp = new PhotoFile(lm, lo);
                lp.TryLoad();
                if (ll != null)
                {
                    short lr = 0;
                    // A rotation value that is not a valid short is ignored, and the photo keeps
                    // the rotation from its own TryLoad.
                    if (short.TryParse(ll.InnerXml, out lr))
                    {
                        lp.RotationAngle = lr;
                    }
                }
            }
            return (lp);
        }

        // Commits the images found to the list and refreshes the grid
        private bool UpdateProgress(bool a)
        {
            bool lr = true;
            // Commits once per full row, for example after photos 4, 8 and 12 with four columns,
            // and on the final item. A zero column count makes this throw.
            if ((ColumnCount2 % PritaVan.GridLayout.Columns == 0) || a)
            {
                lr = this.CurrentViewState.CommitPending();
                if (!lr)
                {
                    Owner.ShowLimitMessage();
                }
                AccumulatedOffset = this.CurrentViewState.Count;
                if (ColumnCount2 <= this.CurrentPage && PritaVan.GridLayout.Columns > 0)
                {
                    // Runs RefreshView on the UI thread. The short sleep gives the grid time to
                    // paint while the first page fills.
                    Invoke(new MethodInvoker(this.Owner.RefreshView));
                    Thread.Sleep(100);
                }
            }
            return (lr);
        }
        #endregion Scan

        #region Report User Properties

        internal bool ShowAndLoad()
        {
            bool lo = false;
            try
            {
                IsInitialized = false;
                IsSortedAscending = false;
                if (TreeRoot != null)
                {
                    AlbumSettingsForm lp = new AlbumSettingsForm(Owner);
                    if (lp.ShowDialog(this) == DialogResult.OK)
                    {
                        // These settings are applied before the reset and the load checks, so they
                        // hold even when no upload starts.
                        this.CurrentViewState.ConfigureSettings(lp.EnteredText, lp.SelectedTagValue);
                        IsBusy = true;
                        GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Format(ResourceStrings.LookupString(15133), lp.EnteredText));
                        if (lp.HasChanges)
                        {
                            this.CurrentViewState.ResetItems();
                        }
                        // Falls back to RunUploadWorker only when the load was not started.
                        if (!this.TryBeginLoad())
                        {
                            lo = this.RunUploadWorker();
                        }
                    }
                }
            }
            finally
            {
                // The flags are reset only when the worker reported success. On an exception or a
                // false result they stay as they were.
                if (lo)
                {
                    IsBusy = false;
                    IsInitialized = false;
                    IsSortedAscending = false;
                }
            }
            return (lo);
        }

        private bool TryBeginLoad()
        {
            // Starts false, so the method returns true only when the inner block runs.
            IsBusy = false;
            if (this.CurrentViewState.IsIdle)
            {
                // Double-checked: IsIdle is checked again under the lock, so only one caller
                // starts the upload.
                lock (this.syncLock)
                {
                    if (this.CurrentViewState.IsIdle)
                    {
                        Thread.Sleep(10);
                        PritaVan.UploadWorkerPool.StopUploads(UploadSession.Shutdown, false);
                        this.CurrentViewState.RefreshItems();
                        this.ShowResultDialog(this.CurrentViewState.Count, ResourceStrings.LookupString(15162), ResourceStrings.LookupString(15165), System.Drawing.Color.Blue);
                        progressDialog.AddProgress(this.CurrentViewState.ErrorCount);
                        Thread.Sleep(100);
                        this.IsInitialized = true;
                        IsBusy = true;
                        PritaVan.UploadWorkerPool.WaitUntilIdle(7);
                        // BeginInvoke posts TryStartUpload to run later on the UI thread, after
                        // this handler and the lock have returned.
                        this.BeginInvoke(new MethodInvoker(this.TryStartUpload));
                    }
                }
            }
            return (IsBusy);
        }

        /// <summary>
        /// The dialog opens only when the view is idle, loading was started, the control is busy
        /// and the dialog still exists. A cancel there is stored in IsSortedAscending.
        /// </summary>
        private void ShowProgress()
        {
            if (this.CurrentViewState.IsIdle &&
                this.IsInitialized &&
                this.IsBusy &&
                progressDialog != null &&
                !this.progressDialog.IsDisposed)
            {
                this.progressDialog.ShowDialog(this);
                this.IsSortedAscending = this.progressDialog.IsCancelled;
            }
        }
        #endregion Report User Properties
    }
}
