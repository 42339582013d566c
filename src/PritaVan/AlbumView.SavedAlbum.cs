/*
 * Restores a saved photo album from an XML string held in settings and runs the upload flow for
 * the current album. TryLoad hands the caller's list to ParseDocument, which finds the page node
 * and passes it through TryAddPage to AddPageAsync; large pages are read on a pool thread while a
 * modal progress dialog blocks the UI thread, small ones are read inline. ReadPageInfo and
 * AddItems then build PhotoFile items, committing them to CurrentAlbum in grid-row batches and
 * refreshing the view. AddedCount, MissingCount, LoadedItems and IsBackgroundLoad are shared state
 * that each pass resets and that later steps read.
 */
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
        /// least one photo was added. Each call replaces LoadedItems with that list.
        /// </summary>
        internal bool TryLoad(ref List<PhotoFile> items)
        {
            string albumXml = null;

            // The whole load runs under SyncRoot, so a second TryLoad waits until the first has
            // finished filling the list.
            lock (this.SyncRoot)
            {
                albumXml = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.Title);
                this.AddedCount = 0;
                this.overlayPanel.Visible = false;

                // With an empty setting or no RootNode, LoadedItems is left as it was and the
                // method returns false.
                if (!string.IsNullOrEmpty(albumXml) && this.RootNode != null)
                {
                    this.LoadedItems = items;
                    this.ParseDocument(albumXml);
                }
                return (this.AddedCount > 0);
            }
        }

        private void ParseDocument(string xml)
        {
            XmlDocument document = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities that the
            // stored XML might reference.
            document.XmlResolver = null;
            try
            {
                // PageCapacity is computed before parsing, because CommitPendingItems reads it to
                // decide how many refreshes to run.
                this.ComputePageCapacity();
                document.LoadXml(xml);
                // The root element is expected as the second top-level node, so a document with
                // nothing before its root element is skipped without error.
                if (document.ChildNodes.Count > 1)
                {
                    if (document.ChildNodes[1].Name == ResourceStrings.LookupString(14599) &&
                        document.ChildNodes[1].ChildNodes.Count > 0)
                    {
                        if (document.ChildNodes[1].ChildNodes[0].Name == ResourceStrings.LookupString(14652))
                        {
                            XmlNode pageNode = document.ChildNodes[1].ChildNodes[0];
                            if (!this.TryAddPage(pageNode))
                            {
                                // A page node with no usable count attribute lands in the catch
                                // block, which resets AddedCount and logs the exception.
                                throw new FormatException(ResourceStrings.LookupString(14647));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.AddedCount = 0;
                GalriLix.CacheManager.LogException(ResourceStrings.LookupString(14713), ex);
            }
            finally
            {
                // Runs on both success and failure, so any progress status text is logged either
                // way.
                ReportStatus();
            }
        }

        private bool TryAddPage(XmlNode pageNode)
        {
            bool added = false;
            if (pageNode != null)
            {
                XmlAttribute countAttribute = (XmlAttribute)pageNode.Attributes.GetNamedItem(ResourceStrings.LookupString(14690));
                if (countAttribute != null)
                {
                    if (!string.IsNullOrEmpty(countAttribute.Value))
                    {
                        int count;
                        // A non-numeric count becomes 0, and the page is still loaded.
                        if (!int.TryParse(countAttribute.Value, out count))
                        {
                            count = 0;
                        }
                        this.AddPageAsync(pageNode, count);
                        added = true;
                    }
                }
            }
            return (added);
        }

        private static void ReportStatus()
        {
            if (!string.IsNullOrEmpty(GalriLix.ProgressDialog.StatusText))
            {
                GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, ResourceStrings.LookupString(15006) + GalriLix.ProgressDialog.StatusText);
            }
        }

        private void AddPageAsync(XmlNode pageNode, int fileCount)
        {
            IAsyncResult asyncResult = null;
            bool retry = true;

            while (retry)
            {
                // Recomputed on each pass because OnPageAdded clears the flag after a background
                // read.
                this.IsBackgroundLoad = (fileCount > InlineLoadLimit);
                // Both counters and the list of photos found are cleared on each pass, so a retry
                // counts found and missing files afresh and does not add to the previous attempt.
                this.AddedCount = 0;
                this.MissingCount = 0;
                // LoadedItems is the list that TryLoad received, so clearing it here also empties
                // the caller's list.
                this.LoadedItems.Clear();

                if (this.IsBackgroundLoad)
                {
                    AlbumNodeHandler handler = new AlbumNodeHandler(this.OnPageAdded);
                    this.CreateProgressDialog(fileCount, ResourceStrings.LookupString(14998), ResourceStrings.LookupString(14985), System.Drawing.Color.Green);
                    // BeginInvoke runs OnPageAdded on a pool thread while ShowDialog blocks this
                    // thread modally. EndInvoke then waits for the worker and rethrows any
                    // exception it raised.
                    asyncResult = handler.BeginInvoke(pageNode, null, null);
                    progressDialog.ShowDialog(this.Owner);
                    handler.EndInvoke(asyncResult);
                }
                else
                {
                    this.ReadPageInfo(pageNode);
                }

                if (this.MissingCount <= 0)
                {
                    break;
                }
                DialogResult answer;
                // The message combines the expected count with the missing count, for example 120
                // files with 3 missing. Retry repeats the whole pass and Cancel keeps what was
                // found.
                string message = string.Format(ResourceStrings.LookupString(14982), new object[] { fileCount, this.MissingCount }) + ResourceStrings.LookupString(14857);
                answer = GalriLix.Dialogs.ShowQuestion(this, message, ResourceStrings.LookupString(15242), MessageBoxButtons.RetryCancel);
                if (answer == DialogResult.Cancel)
                {
                    retry = false;
                }
            }
        }

        private void OnPageAdded(XmlNode pageNode)
        {
            this.ReadPageInfo(pageNode);
            // Clears the flag after the read so PollProgressDialog closes the dialog once per
            // background pass.
            if (this.IsBackgroundLoad)
            {
                IsBackgroundLoad = false;
                this.PollProgressDialog(true);
            }
        }

        private bool ReadPageInfo(XmlNode pageNode)
        {
            string caption = default;
            string subtitle = default;
            string key = default;
            if (pageNode != null)
            {
                // Only the first matching album node is read, and any further matches are ignored.
                XmlNodeList albumNodes = pageNode.SelectNodes(ResourceStrings.LookupString(15281));
                if (albumNodes != null)
                {
                    if (albumNodes.Count > 0)
                    {
                        if (albumNodes[0] != null)
                        {
                            XPathNavigator navigator = albumNodes[0].CreateNavigator();
                            caption = GalriLix.SharedHelpers.SelectNodeXml(navigator, ResourceStrings.LookupString(15265));
                            subtitle = GalriLix.SharedHelpers.SelectNodeXml(navigator, ResourceStrings.LookupString(15275));
                            key = GalriLix.SharedHelpers.SelectNodeXml(navigator, ResourceStrings.LookupString(5976));
                            // Without a caption no album is created and no items are read, so the
                            // method returns false unless AddedCount was already above zero.
                            if (!string.IsNullOrEmpty(caption))
                            {
                                this.CreateAlbum();
                                this.CurrentAlbum.Settings.Caption = caption;
                                this.CurrentAlbum.Settings.Subtitle = subtitle;
                                this.CurrentAlbum.Settings.Key = key;
                                this.ReadItems(albumNodes[0]);
                            }
                        }
                    }
                }
            }
            return (this.AddedCount > 0);
        }

        private bool ReadItems(XmlNode albumNode)
        {
            bool result = false;
            if (albumNode != null)
            {
                if (CurrentAlbum != null)
                {
                    XmlNodeList itemNodes = albumNode.SelectNodes(ResourceStrings.LookupString(15323));
                    if (itemNodes != null)
                    {
                        result = this.AddItems(itemNodes);
                    }
                }
            }
            return (result);
        }

        private bool AddItems(XmlNodeList itemNodes)
        {
            bool completed = true; int index = 0; PhotoFile item = default;
            // With no item nodes the loop is skipped, the view is still refreshed and the method
            // returns true.
            int lastIndex = (itemNodes.Count - 1);

            while (index < itemNodes.Count)
            {
                item = this.CreateItem(itemNodes[index], this.CurrentAlbum);
                if (item != null)
                {
                    LoadedItems.Add(item);
                    this.CurrentAlbum.AddPending(item);
                    this.AddedCount++;
                    // Counts additions since the last commit, and CommitPendingItems resets it to
                    // the album count.
                    AccumulatedOffset++;
                }
                // In background mode a failed PollProgressDialog call stops the loop. The final
                // commit is still forced so the photos already added are not lost.
                if (this.IsBackgroundLoad && !this.PollProgressDialog(false))
                {
                    this.CommitPendingItems(true);
                    completed = false;
                    break;
                }
                this.Owner.UpdatePhotoCount();
                // Commits at row boundaries and on the last node. For example, with 4 columns and
                // 10 files found, commits happen at 4, 8 and 10 added.
                this.CommitPendingItems(index == lastIndex);
                index++;
            }
            this.RefreshView();
            return (completed);
        }

        private PhotoFile CreateItem(XmlNode itemNode, AlbumItemList album)
        {
            string path = null;
            XmlNode rotationNode = default;
            PhotoFile item = null;

            if (itemNode != null)
            {
                XPathNavigator navigator = itemNode.CreateNavigator();
                // The full path is the folder value joined to the file name with the platform
                // separator.
                path = GalriLix.SharedHelpers.SelectNodeXml(navigator, ResourceStrings.LookupString(15309)) +
                        Path.DirectorySeparatorChar +
                        GalriLix.SharedHelpers.SelectNodeXml(navigator, ResourceStrings.LookupString(15355));
                rotationNode = itemNode.SelectSingleNode(ResourceStrings.LookupString(15316));
                // A missing file is logged and counted but yields null, so AddItems skips it and
                // AddPageAsync can offer a retry.
                if (!System.IO.File.Exists(path))
                {
                    string message = string.Format(ResourceStrings.LookupString(15345), path);
                    GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, message);
                    this.MissingCount++;
                    return (item);
                }
                item = new PhotoFile(path, album);
                item.TryLoad();
                if (rotationNode != null)
                {
                    short rotation = 0;
                    // A rotation value that is not a valid short leaves the item's angle
                    // unchanged.
                    if (short.TryParse(rotationNode.InnerXml, out rotation))
                    {
                        item.RotationAngle = rotation;
                    }
                }
            }
            return (item);
        }

        // Commits the images found to the list and refreshes the grid
        private bool CommitPendingItems(bool isLast)
        {
            bool committed = true;
            // A missing file leaves AddedCount the same, so if AddedCount is already a multiple of
            // Columns the next node commits again, including at 0 before any file was found.
            if ((AddedCount % PritaVan.GridLayout.Columns == 0) || isLast)
            {
                committed = this.CurrentAlbum.CommitPending();
                if (!committed)
                {
                    Owner.ShowLimitMessage();
                }
                AccumulatedOffset = this.CurrentAlbum.Count;
                // The grid is redrawn only while the page is still filling. With PageCapacity 20
                // and 5 columns, redraws happen at 5, 10, 15 and 20, and later commits skip the
                // redraw.
                if (AddedCount <= this.PageCapacity && PritaVan.GridLayout.Columns > 0)
                {
                    // Invoke runs RefreshView on the UI thread and blocks this thread until it
                    // finishes, which matters when the loop runs on the background worker. The
                    // sleep then gives the grid time between batches.
                    Invoke(new MethodInvoker(this.Owner.RefreshView));
                    Thread.Sleep(100);
                }
            }
            return (committed);
        }
        #endregion Scan

        #region Report User Properties

        internal bool ShowSettingsAndUpload()
        {
            bool result = false;
            try
            {
                // Flags are cleared at the start so that ShowUploadDialog ignores anything left
                // over from an earlier run.
                IsInitialized = false;
                IsUploadCancelled = false;
                if (TreeRoot != null)
                {
                    AlbumSettingsForm settingsForm = new AlbumSettingsForm(Owner);
                    if (settingsForm.ShowDialog(this) == DialogResult.OK)
                    {
                        this.CurrentAlbum.ConfigureSettings(settingsForm.EnteredText, settingsForm.Rating);
                        IsBusy = true;
                        GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Format(ResourceStrings.LookupString(15133), settingsForm.EnteredText));
                        if (settingsForm.HasChanges)
                        {
                            // Changed settings reset the album's items before the upload starts.
                            this.CurrentAlbum.ResetItems();
                        }
                        // A true result means the upload was queued on the UI thread, and result
                        // then stays false. A false result, meaning the album was not idle, runs
                        // the worker directly instead.
                        if (!this.TryBeginUpload())
                        {
                            result = this.RunUploadWorker();
                        }
                    }
                }
            }
            finally
            {
                // The flags are reset only after a successful worker run. Otherwise IsBusy and
                // IsInitialized keep their values for ShowUploadDialog to check, and exceptions
                // still propagate after this block.
                if (result)
                {
                    IsBusy = false;
                    IsInitialized = false;
                    IsUploadCancelled = false;
                }
            }
            return (result);
        }

        private bool TryBeginUpload()
        {
            // IsBusy is cleared first so that the method returns false when the album is not idle.
            IsBusy = false;
            if (this.CurrentAlbum.IsIdle)
            {
                lock (this.syncLock)
                {
                    // The idle check is repeated under the lock, so only one caller that passed
                    // the first check sets up the dialog.
                    if (this.CurrentAlbum.IsIdle)
                    {
                        Thread.Sleep(10);
                        PritaVan.UploadWorkerPool.StopUploads(UploadSession.Shutdown, false);
                        this.CurrentAlbum.RefreshItems();
                        this.CreateProgressDialog(this.CurrentAlbum.Count, ResourceStrings.LookupString(15162), ResourceStrings.LookupString(15165), System.Drawing.Color.Blue);
                        // The dialog starts at the number already uploaded. For example, 20 of 50
                        // items done starts the bar at 20 of 50.
                        progressDialog.AddProgress(this.CurrentAlbum.UploadedCount);
                        Thread.Sleep(100);
                        this.IsInitialized = true;
                        IsBusy = true;
                        PritaVan.UploadWorkerPool.WaitUntilIdle(7);
                        // BeginInvoke queues TryStartUpload on the UI thread, so it runs only
                        // after this call chain returns to the message loop.
                        this.BeginInvoke(new MethodInvoker(this.TryStartUpload));
                    }
                }
            }
            return (IsBusy);
        }

        /// <summary>
        /// The dialog opens only when the view is idle, loading was started, the control is busy
        /// and the dialog still exists. A cancel there is stored in IsUploadCancelled.
        /// </summary>
        private void ShowUploadDialog()
        {
            if (this.CurrentAlbum.IsIdle &&
                this.IsInitialized &&
                this.IsBusy &&
                progressDialog != null &&
                !this.progressDialog.IsDisposed)
            {
                this.progressDialog.ShowDialog(this);
                // IsCancelled is read after the modal dialog closes, so it reflects the user's
                // final choice.
                this.IsUploadCancelled = this.progressDialog.IsCancelled;
            }
        }
        #endregion Report User Properties
    }
}
