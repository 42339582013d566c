/*
 * Imports dropped files and folders into the current album, either inline or on a worker thread
 * behind a modal progress dialog, and then reports the outcome. TryLoadItems takes the drop under
 * SyncRoot. HandleDrop resolves shortcuts and chooses between expanding folders and using a plain
 * file list, and ImportPaths runs ProcessPaths, where AddPathsToTree and TryAddItem load each
 * image. AddedCount, ValidImageCount, AccumulatedOffset and IsLimitReached are written during the
 * import and read afterwards by ReportCompletion and UpdateStatus to choose refreshes and notices.
 * Each added item goes into the caller's list, the album's pending set and selectedItems, which
 * then becomes one undo step.
 */
using GalriLix;

using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;

using PritaVan.Properties;

namespace PritaVan
{
    internal partial class AlbumView : UserControl, IAlbumView
    {
        #region discovery

        /// <summary>
        /// Resets both counters before the drop. AddedCount ends up counting the added items plus
        /// dropped paths already in the view, and ValidImageCount counts the new valid image files.
        /// The method returns true only when AddedCount is above zero.
        /// </summary>
        internal bool TryLoadItems(StringCollection paths,ref List<PhotoFile> items)
        {
            lock(SyncRoot)
            {
                this.AddedCount=0;
                this.ValidImageCount=0;

                this.IsLimitReached=false;

                try
                {
                    this.overlayPanel.Visible=false;
                    this.ComputePageCapacity();
                    // TryAddItem appends each added photo to this list, so the caller's list
                    // collects the new items.
                    this.LoadedItems=items;

                    // A drop that HandleDrop rejects zeroes AddedCount, so the call reports
                    // failure even if counting had begun.
                    if(this.HandleDrop(paths))
                        this.ItemsPerRow=0;
                    else
                        this.AddedCount=0;
                }
                catch(Exception ex)
                {
                    // An exception from the worker thread also lands here, because EndInvoke in
                    // ImportPaths rethrows it. Zeroing AddedCount makes the call return false and
                    // skips ReportCompletion.
                    this.AddedCount=0;
                    CacheManager.LogException(ResourceStrings.LookupString(14411),ex);
                    this.CloseProgressDialog();
                }
                finally
                {
                    if(this.AddedCount>0)
                        this.ReportCompletion();
                }

                // UpdateStatus runs after both success and failure, so the view is refreshed and
                // any limit or skipped-file notice still appears when nothing was added.
                this.UpdateStatus();
                return(this.AddedCount>0);
            }
        }

        internal void StartUploads(List<PhotoFile> items)
        {
            // An empty list starts no uploads; otherwise the list is passed as a read-only
            // collection together with the two limits from Program.
            if(items.Count>0)
                UploadWorkerPool.StartUploads(new System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile>
                    (items),Program.GetPrimaryLimit(),Program.GetSecondaryLimit());
        }

        private void UpdateStatus()
        {
            // When the view holds photos, the owner focuses its photos and the view is redrawn; an
            // empty view gets the full refresh instead.
            if(PhotoCount!=0)
            {
                Owner.SetFocusPhotos(true);
                this.RefreshView();
            }
            else
            {
                this.RefreshAll2();
            }

            // IsLimitReached is set when a drop went past Program.MaxPhotoCount and was cut short.
            // The notice is skipped when there was no progress dialog or the user cancelled it.
            if(this.IsLimitReached)
            {
                if(progressDialog!=null&&!progressDialog.IsCancelled)
                {
                    // Returning here means a drop that hit the limit never also shows the
                    // skipped-file warning below.
                    PhotoImporter.ShowImportMessage(Owner,ResourceStrings.LookupString(14458));
                    return;
                }
            }

            // ValidImageCount includes images that TryAddItem refused or LoadItem returned null
            // for. With 3 new valid images of which 2 were added, 3 > 2 and the warning shows.
            // Duplicates raise only AddedCount, so they can offset skipped images in this
            // comparison.
            if(this.ValidImageCount>this.AddedCount)
            {
                if(progressDialog!=null&&!progressDialog.IsCancelled)
                {
                    Dialogs.ShowWarning(Owner,ResourceStrings.LookupString(14461),ResourceStrings.LookupString(14733));
                    return;
                }
            }
        }

        private void ReportCompletion()
        {
            // StatusText is static on ProgressDialog. When it is non-empty, it is logged as a
            // warning and the views are redrawn, with a 150 ms pause before this control repaints.
            if(!string.IsNullOrEmpty(GalriLix.ProgressDialog.StatusText))
            {
                CacheManager.WriteLogEntry(LogLevel.Warning,ResourceStrings.LookupString(14772)+GalriLix.ProgressDialog.StatusText);
                if(this.AddedCount>0)
                {
                    this.Owner.RefreshView();
                    Thread.Sleep(150);
                    this.Refresh();
                }
                return;
            }

            // Otherwise the dialog is closed only when fewer items were added than valid images
            // were found.
            if(this.AddedCount<this.ValidImageCount)
                this.CloseProgressDialog();
        }

        internal ThumbnailPanel SelectedPanel
        {
            get
            {
                return(this.SelectedItem);
            }
            set
            {
                this.SelectedItem=value;
            }
        }

        private void ComputePageCapacity()
        {
            // Whole cells only. For example, an 800 wide panel with 100 + 60 per cell gives 5
            // columns, a 500 high panel with 100 + 25 per cell gives 4 rows, so PageCapacity is 20.
            GridLayout.Columns=thumbnailHost.Width/(thumbnailSize.Width+CellMargin.Width);
            // Integer division drops partial cells, so a host smaller than one cell in either
            // direction gives a PageCapacity of 0.
            this.PageCapacity=GridLayout.Columns*(thumbnailHost.Height/(thumbnailSize.Height+CellMargin.Height));
        }

        private void UpdateSelectAllButton()
        {
            // An empty view counts as fully selected, since 0 equals 0. Each tooltip Replace only
            // changes the text when the looked-up substring is already in it.
            if(this.SelectedCount==this.PhotoCount)
            {
                this.SelectAllButton.Text=DefaultCaption;
                this.SelectAllButton.Image=Resources.SelectNone;
                this.SelectAllButton.ToolTipText=
                    this.SelectAllButton.ToolTipText.Replace
                        (ResourceStrings.LookupString(14766),ResourceStrings.LookupString(14753));
                return;
            }

            this.SelectAllButton.Text=DefaultButtonText;
            this.SelectAllButton.Image=Resources.SelectAll;
            this.SelectAllButton.ToolTipText=SelectAllButton.ToolTipText.Replace(ResourceStrings.LookupString(14753),ResourceStrings.LookupString(14766));
        }

        internal bool HandleDrop(StringCollection paths)
        {
            var undoStep=default(UndoStep);
            bool result=false;
            // A null or empty collection, or an empty first path, returns false without touching
            // the view.
            if(paths!=null&&paths.Count>0)
            {
                if(!string.IsNullOrEmpty(paths[0]))
                {
                    var cursor=this.Cursor;
                    var resolved=SharedHelpers.ResolveAllShortcuts(paths);

                    // Folder expansion is used only when every resolved path is a directory. A
                    // mixed drop of files and folders takes the file-list branch with its paths
                    // unchanged.
                    int directoryCount=CountDirectories(resolved);

                    try
                    {
                        this.Capture=true;
                        this.Cursor=Cursors.WaitCursor;
                        // selectedItems is cleared first so that the undo step holds only this
                        // drop's additions, which TryAddItem adds to it.
                        this.selectedItems.Clear();

                        result=this.AddDroppedPaths(resolved,directoryCount==resolved.Count);

                        if(this.selectedItems.Count>0)
                        {
                            undoStep=new ItemsUndoStep(this.selectedItems.ToArray(),
                                this,DUndoType.Add);
                            this.Owner.PushUndo(undoStep);
                        }
                    }
                    finally
                    {
                        // Restores the cursor and releases mouse capture even when the import
                        // throws.
                        this.Cursor=cursor;
                        this.Capture=false;
                    }
                }
            }

            return result;
        }

        private static int CountDirectories(StringCollection paths)
        {
            int count=0;
            foreach(string path in paths)
                if(Directory.Exists(SharedHelpers.ResolveShortcutPath(path)))
                    count++;
            return count;
        }

        private bool AddDroppedPaths(StringCollection paths,bool allDirectories)
        {
            if(this.PhotoCount>=Program.MaxPhotoCount)
            {
                // A full view shows the limit in a warning and returns false, which makes
                // TryLoadItems report failure.
                Dialogs.ShowWarning(this,string.Format(ResourceStrings.LookupString(14814),Program.MaxPhotoCount),ResourceStrings.LookupString(14825));
                return false;
            }

            if(allDirectories)
            {
                var files=new StringCollection();
                foreach(string path in paths)
                {
                    PhotoImporter.CollectFolderFiles(SharedHelpers.ResolveShortcutPath(path),files);
                    // Files from all folders accumulate in one collection, and the check runs only
                    // after a whole folder is collected. With a limit of 1000 and folders of 600
                    // and 700 files, the loop stops after the second folder with 1300 files and
                    // IsLimitReached set.
                    if(files.Count<Program.MaxPhotoCount)
                        continue;
                    this.IsLimitReached=true;
                    break;
                }

                // Folders that yield no files import nothing, yet the method still returns true.
                if(files.Count>0)
                    this.ImportPaths(FileSorter.SortFiles(files,true),RootNode);
            }
            else if(paths.Count>0)
            {
                paths=this.LimitPaths(paths);
                this.ImportPaths(FileSorter.SortFiles(paths,true),RootNode);
            }

            return true;
        }

        private StringCollection LimitPaths(StringCollection paths)
        {
            // Keeps the first Program.MaxPhotoCount paths in drop order, before sorting. A drop of
            // exactly the limit also sets IsLimitReached.
            if(paths.Count>=Program.MaxPhotoCount)
            {
                var limited=new StringCollection();
                int index=0;

                // Copies indices 0 through limit minus 1; for example, with a limit of 500 and 700
                // paths, paths 0 to 499 are kept.
                while(index<Program.MaxPhotoCount)
                {
                    limited.Add(paths[index]);
                    index++;
                }

                this.IsLimitReached=true;
                return limited;
            }
            return paths;
        }

        private void ImportPaths(StringCollection paths,TreeNode node)
        {
            // Null arguments are ignored. A missing CurrentAlbum throws instead, and TryLoadItems
            // catches and logs it.
            if(paths==null||node==null)
                return;

            if(this.CurrentAlbum==null)
                throw new ArgumentException
                    (ResourceStrings.LookupString(14610)+node.Text);

            this.CurrentAlbum.InsertAt=0;

            // Batches larger than InlineLoadLimit run on a worker thread with a modal progress
            // dialog. Smaller batches run inline.
            this.IsBackgroundLoad=paths.Count>InlineLoadLimit;

            if(this.IsBackgroundLoad)
            {
                var handler=new ImportHandler(this.ProcessPaths);
                this.CreateProgressDialog(paths.Count,ResourceStrings.LookupString(14820),ResourceStrings.LookupString(14616),Color.Green);
                // ProcessPaths runs on a thread pool thread while ShowDialog blocks this thread
                // until the dialog closes. EndInvoke then waits for the worker and rethrows any
                // exception it raised.
                IAsyncResult result=handler.BeginInvoke(paths,null,null);
                this.progressDialog.ShowDialog(this.Owner);
                Thread.Sleep(GalriLix.ProgressDialog.NormalPollInterval);
                handler.EndInvoke(result);
                return;
            }

            this.ProcessPaths(paths);
        }

        internal void ProcessPaths(StringCollection paths)
        {
            if(paths!=null&&this.CurrentAlbum!=null)
            {
                this.AddPathsToTree(paths);

                // When CommitPending fails, the owner shows its limit message. AccumulatedOffset
                // is then resynced to the album count, which the next limit check in TryAddItem
                // starts from.
                if(!this.CurrentAlbum.CommitPending())
                    this.Owner.ShowLimitMessage();

                this.AccumulatedOffset=this.CurrentAlbum.Count;
            }
        }

        private void AddPathsToTree(StringCollection paths)
        {
            // Duplicates within the drop are removed first. ValidImageCount is reset here so it
            // reflects only this batch, while AddedCount keeps counting from where TryLoadItems
            // set it.
            StringCollection unique=SharedHelpers.ResolveUniquePaths(paths);
            int count=unique.Count;
            int last=count-1;

            this.CurrentAlbum.ClearPending();
            this.ValidImageCount=0;

            for(int i=0;i<count;i++)
            {
                string path=unique[i];
                if(this.CurrentAlbum.ContainsPath(path))
                {
                    // A path already in the view still counts toward AddedCount, so dropping
                    // only duplicates still reports success.
                    this.AddedCount++;
                }
                else if(!string.IsNullOrEmpty(path)&&SharedHelpers.IsImageFileValid(path))
                {
                    this.ValidImageCount++;

                    var item=this.CurrentAlbum.LoadItem(path);
                    // i == last tells CommitPendingItems that this is the final path. A null item
                    // is skipped and the loop goes on, but a refused item ends the loop.
                    if(item!=null&&!this.TryAddItem(i==last,item))
                        break;
                }
            }

            this.PollProgressDialog(true);
        }

        private bool TryAddItem(bool isLast,PhotoFile item)
        {
            // In a background load, a false poll of the progress dialog stops the import before
            // this item is added.
            if(this.IsBackgroundLoad&&!this.PollProgressDialog(false))
                return false;

            // AccumulatedOffset is the album count at the last ProcessPaths plus the items added
            // since. For example, at 998 with a limit of 1000, two more items are added and the
            // third is refused.
            if(!this.CommitPendingItems(isLast)||this.AccumulatedOffset>=Program.MaxPhotoCount)
                return false;

            this.AddedCount++;
            this.AccumulatedOffset++;
            this.LoadedItems.Add(item);
            this.CurrentAlbum.AddPending(item);
            this.selectedItems.Add(item);
            // The owner's photo count is updated after every single item, not once per batch.
            this.Owner.UpdatePhotoCount();

            return true;
        }

        private void CreateProgressDialog(int count,string caption,string text,Color color)
        {
            // A previous dialog is disposed before the new one replaces it.
            if(this.progressDialog!=null)
                if(!this.progressDialog.IsDisposed)
                    this.progressDialog.Dispose();
            this.progressDialog=new GalriLix.ProgressDialog(this.Owner);

            // Only Green and Blue reach UpdateDisplay; any other color leaves the new dialog
            // without its count, caption or text.
            if(color==Color.Green)
                this.progressDialog.UpdateDisplay(count,caption,text,Color.Green);
            else if(color==Color.Blue)
                this.progressDialog.UpdateDisplay(count,caption,text,Color.Blue);
        }

        #endregion discovery
    }
}
