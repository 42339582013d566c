using System;
using System.IO;
using System.Windows.Forms;

namespace PritaVan
{
   /// <summary>
   /// holds the photo files of one album, the files waiting to be added to it,
   /// and the album options used when the album is uploaded.
   /// </summary>
   internal class AlbumItemList
   {
      #region fields

      /// <summary>
      /// caption given to a newly attached album
      /// </summary>
      private static readonly string defaultCaption;

      /// <summary>
      /// characters allowed in album names besides letters and digits
      /// </summary>
      private static readonly string allowedChars;
      private static object syncRoot;
      private AlbumOptions settings = new AlbumOptions();

      /// <summary>
      /// photo files of the album
      /// </summary>
      private System.Collections.Generic.List<PhotoFile> items = new System.Collections.Generic.List<PhotoFile>();

      /// <summary>
      /// photo files waiting to be added
      /// </summary>
      private System.Collections.Generic.List<PhotoFile> pendingItems = new System.Collections.Generic.List<PhotoFile>();
      private AlbumView view;

      /// <summary>
      /// tree node that represents this album
      /// </summary>
      private TreeNode node;
      private int insertIndex;
      private bool hasChanges;
      #endregion

      #region constructor

      /// <summary>
      /// sets up the shared strings and the lock object
      /// </summary>
      static AlbumItemList()
      {
         defaultCaption = ResourceStrings.LookupString(12871);
         allowedChars = ResourceStrings.LookupString(12924);
         // One lock object is shared by every album, so a lock held in one album blocks all the
         // others.
         syncRoot = new object();
      }

      /// <summary>
      /// default constructor
      /// </summary>
      internal AlbumItemList()
      {
      }
      #endregion

      #region methods

      /// <summary>
      /// Clears the photo files off this album
      /// </summary>
      internal void ClearItems()
      {
         bool lockTaken = false;
         object temp = null;
         try
         {
            // Using Enter with lockTaken means Exit only runs if the lock was actually taken.
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);


            if (items.Count > 0) { items.Clear(); }

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// attaches us to the view and its tree root
      /// </summary>
      /// <param name="owner">the owning view</param>
      internal void Attach(AlbumView owner)
      {
         // A null owner leaves the album unattached, so view stays null and InsertItems would fail
         // on it.
         if (owner != null)
         {
            settings.Subtitle = defaultCaption;
            settings.Caption = defaultCaption;

            view = owner;
            node = owner.TreeRoot;

            node.Text = defaultCaption;
            node.Tag = this;

            Node = node;
         }
      }


      /// <summary>
      /// Readonly access to the photo files
      /// </summary>
      internal System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile> Items
      {
         get
         {
            // The wrapper is a live view of the list, so later changes show through it, and
            // reading it does not take the lock.
            return new System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile>(items);
         }

      }  

      /// <summary>
      /// Readonly access to the album options
      /// </summary>
      internal AlbumOptions Settings
      {
         get
         {
            return settings;
         }
      }


      /// <summary>
      /// gets if the last renumbering was told of changed files
      /// </summary>
      internal bool HasChanges
      {
         get
         {
            return hasChanges;
         }
      }


      /// <summary>
      /// the tree node that represents this album
      /// </summary>
      internal TreeNode Node
      {
         get
         {
            return node;
         }
         set
         {
            node = value;
         }
      }

      /// <summary>
      /// gets if there are any photo files
      /// </summary>
      internal bool HasItems
      {
         get
         {
            bool hasItems;

            bool lockTaken = false;
            object temp = null;
            try
            {
               System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

               hasItems = items.Count > 0;

            }
            finally
            {
               if (lockTaken) { System.Threading.Monitor.Exit(temp); }

            }

            return hasItems;
         }
      }


      /// <summary>
      /// and how many of them there are
      /// </summary>
      internal int Count
      {
         get
         {
            int count;

            bool lockTaken = false;
            object temp = null;
            try
            {
               System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

               count = items.Count;

            }
            finally
            {
               if (lockTaken) { System.Threading.Monitor.Exit(temp); }

            }

            return count;

         }
      }


      /// <summary>
      /// gets if no photo file is still pending or changed
      /// </summary>
      internal bool IsIdle
      {
         get
         {
            bool idle;

            bool lockTaken = false;
            object temp = null;
            try
            {
               System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

               // HasPendingItems takes no lock itself, so it is called only with syncRoot held.
               idle = !HasPendingItems();

            }
            finally
            {
               if (lockTaken) { System.Threading.Monitor.Exit(temp); }

            }

            return idle;
         }
      }


      /// <summary>
      /// checks the state of the photo files
      /// </summary>
      /// <returns>true if any photo file is pending or changed</returns>
      private bool HasPendingItems()
      {
         ItemState current = default(ItemState);
         bool pending = false;

         foreach (PhotoFile item in items)
         {
            current = item.State;

            // exit as soon as one is found
            if (current == ItemState.Pending || current == ItemState.Idle)
            {
               pending = true;
               break;
            }
         }

         return pending;
      }


      /// <summary>
      /// gets how many photo files are in the uploaded state
      /// </summary>
      internal int UploadedCount
      {
         get
         {
            int count;

            bool lockTaken = false;
            object temp = null;
            try
            {
               System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

               count = 0;
               foreach (PhotoFile item in items)
               {
                  // This counts files in the Uploaded state.
                  if (item.State == ItemState.Completed)
                  {
                     count++;
                  }
               }

            }
            finally
            {
               if (lockTaken) { System.Threading.Monitor.Exit(temp); }

            }

            return count;
         }
      }


      /// <summary>
      /// sets the index where pending files are inserted
      /// </summary>
      internal int InsertAt
      {
         set
         {
            insertIndex = value;
         }
      }



      /// <summary>
      /// photo file indexer
      /// </summary>
      /// <param name="index">what we reference</param>
      /// <returns>file at this index, or null if out of range</returns>
      internal PhotoFile this[int index]
      {
         get
         {
            PhotoFile result;
            bool lockTaken = false;
            object temp = null;
            try
            {
               System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

               result = null;
               // Any index outside 0 to Count-1 gives null instead of throwing.
               if (index < items.Count)
               {
                  if (index >= 0)
                  {
                     result = items[index];
                  }
               }

            }
            finally
            {
               if (lockTaken) { System.Threading.Monitor.Exit(temp); }

            }
            return result;

         }
      }


      /// <summary>
      /// gets how many photo files are selected
      /// </summary>
      internal int SelectedCount
      {
         get
         {
            int result;

            bool lockTaken = false;
            object temp = null;
            try
            {
               System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

               result = 0;
               foreach (PhotoFile item in items)
               {
                  // The double negation counts files whose Selected is true.
                  if (!(!item.Selected))
                  {
                     result++;
                  }
               }

            }
            finally
            {
               if (lockTaken) { System.Threading.Monitor.Exit(temp); }

            }

            return result;
         }
      }


      /// <summary>
      /// fills the album options
      /// </summary>
      /// <param name="name">the album caption</param>
      /// <param name="rating">the album rating</param>
      internal void ConfigureSettings(string name, int rating)
      {
         // The caption keeps only the characters IsAllowedChar allows.
         name = CacheStore.SanitizeName(name);

         settings.Caption = name;
         settings.Rating = rating;
         settings.Position = Program.DaysUsed;
         settings.IsPrivate = Program.IsLicensed;
         settings.IsLocked = Program.RememberLogin;
         settings.Notes = string.Empty;
         settings.Author = string.Empty;
         settings.Category = GalriLix.AppRegistry.AccessToken;
      }

      /// <summary>
      /// checks a character of an album name
      /// </summary>
      /// <param name="character">the char to test</param>
      /// <returns>true for an allowed character</returns>
      internal static bool IsAllowedChar(char character)
      {
         // Letters and digits are always allowed; any other character must appear in the
         // allowedChars string.
         return Char.IsLetterOrDigit(character) || allowedChars.IndexOf(character) >= 0;
      }


      /// <summary>
      /// clears the pending files
      /// </summary>
      internal void ClearPending()
      {
         bool lockTaken = false;
         object temp = null;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);



            pendingItems.Clear();

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// sets the selected state of all photo files
      /// </summary>
      /// <param name="selected">the new selected state</param>
      /// <returns>the files whose state changed</returns>
      internal System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile> SelectItems(bool selected)
      {
         bool lockTaken = false;
         object temp = null;

         System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile> result;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            System.Collections.Generic.List<PhotoFile> changedItems = new System.Collections.Generic.List<PhotoFile>();


            foreach (PhotoFile item in items)
            {
               // Only files whose state actually changes are returned, so callers can redraw just
               // those.
               if (item.Selected != selected)
               {
                  item.Selected = selected;
                  changedItems.Add(item);
               }
            }

            result = new System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile>(changedItems);

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }

         return result;
      }


      /// <summary>
      /// adds a single file to the pending files
      /// </summary>
      internal void AddPending(PhotoFile file)
      {
         bool lockTaken = false;
         object temp = null;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);



            if (file != null)
            {
               if (pendingItems != null)
               {
                  pendingItems.Add(file);
               }
            }

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// inserts the pending files at the insert index, dropping those over the limit
      /// </summary>
      /// <returns>false if pending files had to be dropped</returns>
      internal bool CommitPending()
      {
         bool lockTaken = false;
         object temp = null;

         bool result;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            int start = 0;
            int length = 0;
            int total;
            bool trimmed = false;

            // total after adding the pending files
            total = items.Count + pendingItems.Count;

            if (pendingItems.Count > 0)
            {
               // drop the pending files over the limit
               if (total > Program.MaxPhotoCount)
               {
                  length = total - Program.MaxPhotoCount;
                  start = pendingItems.Count - length;
                  pendingItems.RemoveRange(start, length);
                  trimmed = true;
               }

               // insert pending items at the insert index
               items.InsertRange(insertIndex, pendingItems);

               // move the insert index up by the number of items added
               insertIndex += pendingItems.Count;

               // This runs after the insert, so positions match the new order; the count is taken
               // after the trim.
               RenumberItems(pendingItems.Count);

               // Clearing happens after the files are copied into items, so the same PhotoFile
               // objects are now in the album.
               pendingItems.Clear();
            }


            result = !trimmed;
         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }

         return result;
      }

      /// <summary>
      /// joins the positions of the selected files and of the given file
      /// </summary>
      /// <param name="file">the file whose position is always included</param>
      /// <returns>the joined positions</returns>
      internal string JoinPositions(PhotoFile file)
      {
         bool lockTaken = false;
         object temp = null;

         System.Text.StringBuilder sb;
         int index;
         bool included;
         int position;
         string result;

         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            included = false;

            sb = new System.Text.StringBuilder();

            // Matching is done by Position, so the given file is found among the selected ones
            // only if positions are current.
            position = file.Position;

            index = 0;
            while (index < items.Count)
            {
               // only selected files
               if (items[index].Selected)
               {
                  int itemPosition = items[index].Position;
                  if (itemPosition == position)
                  {
                     // the given file is already selected
                     included = true;
                  }

                  // needs separator
                  if (sb.Length > 0)
                  {
                     sb.Append(ResourceStrings.LookupString(3649));
                  }

                  sb.Append(itemPosition.ToString());
               }
               index++;
            }

            // add the given file
            if (!(included))
            {
               if (sb.Length > 0)
               {
                  sb.Append(ResourceStrings.LookupString(3649));
               }
               sb.Append(position.ToString());
            }


            result = sb.ToString();
         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }

         return result;
      }

      /// <summary>
      /// renumbers the photo files by their index
      /// </summary>
      /// <param name="changedCount">the number of files changed</param>
      internal void RenumberItems(int changedCount)
      {
         bool lockTaken = false;
         object temp = null;

         int index = default(int);

         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);


            index = 0;
            while (index < items.Count)
            {
               // Position always equals the list index after this, which the upload relies on when
               // it fills photoIds by position.
               items[index].Position = index;
               index++;
            }

            // HasChanges only shows whether the last caller passed a non-zero count; it is not set
            // from the positions themselves.
            hasChanges = changedCount != 0;

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// merges files into this album at their own positions
      /// </summary>
      /// <param name="files">the files to add</param>
      internal void InsertItems(PhotoFile[] files)
      {
         int newCount = 0;
         int newIndex = 0;
         int mergedIndex = 0;
         int existingIndex = 0;
         int position = 0;
         PhotoFile item = default(PhotoFile);

         bool lockTaken = false;
         object temp = null;

         int itemCount;
         PhotoFile[] merged;
         PhotoFile[] existing;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            if (files != null)
            {
               // always get length of what we have
               itemCount = items.Count;
               newCount = files.GetLength(0);

               // The merged array holds both lists, and each new file is placed at its own
               // Position. Example: existing A,B,C and a new file at position 1 give A,new,B,C.
               merged = new PhotoFile[itemCount + newCount];
               existing = new PhotoFile[itemCount];
               existingIndex = 0;
               mergedIndex = 0;
               item = null;

               items.CopyTo(existing, 0);
               items.Clear();

               newIndex = 0;
               while (newIndex < newCount)
               {
                  item = files[newIndex];
                  // Each new file is loaded before it is placed; a failed load does not stop the
                  // merge.
                  item.TryLoad();
                  position = item.Position;

                  // copy in existing items up to the new item's position
                  for (; mergedIndex < position && existingIndex < itemCount; mergedIndex++, existingIndex++)
                  {
                     merged[mergedIndex] = existing[existingIndex];
                  }

                  // copy in new item
                  merged[mergedIndex] = item;
                  mergedIndex++;
                  newIndex++;
               }

               // copy in the remaining existing items
               for (; existingIndex < itemCount; existingIndex++)
               {
                  merged[mergedIndex] = existing[existingIndex];
                  mergedIndex++;
               }

               items.AddRange(merged);

               // The argument counts every file in the album, not just the new ones, so HasChanges
               // is set whenever the album is not empty.
               RenumberItems(merged.GetLength(0));
               view.UpdateToolbarState();

               // item is the last file of files, so the view is pointed at the file merged last. An
               // empty array leaves item null here.
               view.SelectedPanel = view.FindItem(item);
            }
         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }


      /// <summary>
      /// makes a photo file for a path
      /// </summary>
      /// <param name="path">the file path</param>
      /// <returns>the new file, or null if already loaded, missing or not loadable</returns>
      internal PhotoFile LoadItem(string path)
      {

         System.IO.FileInfo fileInfo = default(System.IO.FileInfo);
         bool loaded = false;

         PhotoFile result = null;
         // A path already in the album gives null without touching the disk or logging.
         if (!ContainsPath(path))
         {
            fileInfo = new System.IO.FileInfo(path);

            if (fileInfo.Exists)
            {

               // make a new file item
               result = new PhotoFile(path, this);
               // A file that exists but cannot be loaded gives null, and no log entry is written
               // for it.
               if (result != null)
               {
                  loaded = result.TryLoad();

                  // drop it if it could not be loaded
                  if (!loaded)
                  {
                     result = null;
                  }
               }
            }
            else // file not found
            {
               GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, ResourceStrings.LookupString(12582) + path);
            }

         }

         return result;

      }

      /// <summary>
      /// checks if a path is already loaded
      /// </summary>
      internal bool ContainsPath(string path)
      {
         bool lockTaken = false;
         object temp = null;

         bool found;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);
            found = false;

            foreach (PhotoFile item in items)
            {

               if ((item.FilePath == path))
               {
                  found = true;
                  break;
               }
            }
         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }

         return found;
      }

      /// <summary>
      /// puts files back at their positions, up to the limit
      /// </summary>
      /// <param name="files">the files to put back</param>
      internal void ReorderItems(PhotoFile[] files)
      {
         int itemsRestored;
         PhotoFile item;

         bool lockTaken = false;
         object temp = null;

         int index;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            itemsRestored = 0;
            index = 0;

            while (index < files.Length)
            {
               item = files[index];

               // stop at the limit
               if (items.Count >= Program.MaxPhotoCount)
               {
                  break;
               }

               item.Selected = false;

               // A position past the end appends; otherwise the file goes in at its old index,
               // pushing later files back by one.
               if (item.Position >= items.Count)
               {
                  items.Add(item);
               }
               else
               {
                  items.Insert(item.Position, item);
               }

               itemsRestored++;
               index++;
            }

            RenumberItems(itemsRestored);

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// removes files from this album
      /// </summary>
      /// <param name="files">the files to remove</param>
      internal void RemoveItems(PhotoFile[] files)
      {
         PhotoFile item;

         bool lockTaken = false;
         object temp = null;

         int index;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            index = 0;

            while (index < files.Length)
            {
               item = files[index];

               // remove item only if loaded
               if (items.Contains(item))
               {
                  items.Remove(item);
               }
               index++;
            }

            // The count passed is the length of files, even when none of them were found, so
            // HasChanges is set whenever files is not empty.
            RenumberItems(files.GetLength(0));


         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// takes the selected files out of this album
      /// </summary>
      /// <returns>the files taken out</returns>
      internal PhotoFile[] TakeSelected()
      {
         System.Collections.Generic.List<PhotoFile> result;

         int found;
         // counter
         int position;
         PhotoFile item;

         bool lockTaken = false;
         object temp = null;

         PhotoFile[] taken;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);
            result = new System.Collections.Generic.List<PhotoFile>();

            found = 0;

            position = 0;

            while (position < items.Count)
            {
               item = items[position];

               if (item.Selected)
               {
                  result.Add(item);
                  found++;
               }

               position++;
            }

            // Files are removed only after the scan, since removing them while indexing through
            // items would skip the file that moves up into the freed slot.
            foreach (PhotoFile file in result)
            {
               items.Remove(file);
            }

            RenumberItems(result.Count);
            taken = result.ToArray();

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }

         return taken;
      }


      /// <summary>
      /// resets the state of all photo files
      /// </summary>
      internal void ResetItems()
      {
         bool lockTaken = false;
         object temp = null;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            foreach (PhotoFile item in items)
            {
               item.ResetState();
            }

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }

      /// <summary>
      /// gets the files that are pending or changed
      /// </summary>
      /// <returns>the pending or changed files</returns>
      internal System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile> GetReadyItems()
      {
         System.Collections.Generic.List<PhotoFile> readyItems;
         bool lockTaken = false;
         object temp = null;

         System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile> result;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            readyItems = new System.Collections.Generic.List<PhotoFile>();


            foreach (PhotoFile item in items)
            {
               ItemState state = item.State;
               if (state == ItemState.Pending || state == ItemState.Idle)
               {
                  readyItems.Add(item);
               }
            }

            result = new System.Collections.ObjectModel.ReadOnlyCollection<PhotoFile>(readyItems);

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }

         return result;
      }

      /// <summary>
      /// clears the pending state of all photo files
      /// </summary>
      internal void RefreshItems()
      {
         bool lockTaken = false;
         object temp = null;
         try
         {
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            foreach (PhotoFile item in items)
            {
               item.ClearPendingState();
            }

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }
      }


      /// <summary>
      /// background worker that uploads the album
      /// </summary>
      /// <param name="sender">the worker</param>
      /// <param name="e">holds the progress dialog as argument and result</param>
      internal void ProcessInBackground(object sender, System.ComponentModel.DoWorkEventArgs e)
      {
         int itemsToDo = 0;
         string[] photoIds;
         int position = 0;
         ProgressDialog dialog;
         bool uploaded;

         bool lockTaken = false;
         object temp = null;
         try
         {
            // The lock is held for the whole upload, including both waits, so every other locked
            // member of any album blocks until this returns, since syncRoot is static and shared
            // by all instances.
            System.Threading.Monitor.Enter(temp = syncRoot, ref lockTaken);

            dialog = e.Argument as ProgressDialog;

            // initial state
            uploaded = false;

            try
            {
               itemsToDo = items.Count;
               photoIds = new string[itemsToDo];
               position = 0;

               // give the dialog time to show
               WaitForDialog(dialog);

               if (WaitForItems())
               {
                  foreach (PhotoFile item in items)
                  {
                     position = item.Position;

                     // A negative position is skipped rather than used as an index; its slot in
                     // photoIds stays null.
                     if (position < 0)
                     {
                        continue;
                     }

                     // Positions at or past the item count taken at the start are skipped, so they
                     // never index past the end of photoIds.
                     if (position >= itemsToDo)
                     {
                        continue;
                     }

                     photoIds[position] = item.Title;
                  }

                  // Upload runs only when WaitForItems reports every file ready; otherwise
                  // uploaded stays false and the dialog is told not to keep running.
                  uploaded = Upload(dialog, photoIds);
               }

            }
            catch (Exception exception)
            {
               // Any failure pauses the dialog and puts the album caption and the error message
               // into its caption, which is also logged.
               dialog.IsPaused = true;
               dialog.Caption = string.Format(ResourceStrings.LookupString(12620), settings.Caption, exception.Message);
               GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Error, dialog.Caption);
            }

            dialog.KeepRunning = uploaded;

            e.Result = dialog;

            // close the dialog unless cancelled
            if (!dialog.IsCancelRequested)
            {
               dialog.BeginInvoke(new System.Windows.Forms.MethodInvoker(dialog.Close));
            }

         }
         finally
         {
            if (lockTaken) { System.Threading.Monitor.Exit(temp); }

         }


      }


      /// <summary>
      /// waits until every photo file is uploaded and has a title, or the time runs out
      /// </summary>
      /// <returns>true if all photo files are ready</returns>
      private bool WaitForItems()
      {
         int remaining;
         int interval;
         int readyCount;
         bool allReady;

         allReady = false;

         // start with timeout
         remaining = 10000;
         interval = 500;

         while (!allReady)
         {

            readyCount = 0;

            foreach (PhotoFile item in items)
            {
               // A file counts as ready only when it is in the Uploaded state and already has a
               // non-empty title.
               if ((item.State == ItemState.Completed))
               {
                  if (!(string.IsNullOrEmpty(item.Title)))
                  {
                     readyCount++;
                  }
               }
            }


            // With no files, readyCount and items.Count are both 0, so the wait ends at once and
            // reports ready.
            allReady = readyCount == items.Count;

            if (!(allReady))
            {
               System.Threading.Thread.Sleep(interval);
               remaining = remaining - interval;
            }

            // The budget only goes below zero after the sleep that takes it from 0 to -500, so one
            // more check runs at zero before the loop stops.
            if (remaining < 0)
            {

               break;
            }
         }

         return allReady;
      }

      /// <summary>
      /// uploads the album and logs the outcome
      /// </summary>
      /// <param name="dialog">the progress dialog</param>
      /// <param name="photoIds">the ids the uploaded photos were given</param>
      /// <returns>true if the upload succeeded</returns>
      private bool Upload(ProgressDialog dialog, string[] photoIds)
      {
         bool uploaded = false;

         // An empty id array skips the upload, and the dialog is paused with a message instead.
         if (!(photoIds.GetLength(0) == 0))
         {
            // Without an access token nothing is uploaded and the dialog is not paused; the method
            // just returns false.
            if (GalriLix.AppRegistry.HasAccessToken())
            {
               // Settings are passed by ref, so the upload can fill in fields that are logged and
               // saved below.
               if (Program.Catalog.CreateAlbum(GalriLix.AppRegistry.AccessToken, photoIds, ref settings))
               {
                  GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Debug, string.Format(ResourceStrings.LookupString(13018), settings.Caption, settings.VisibilityLabel, settings.LockSymbol, settings.Position, settings.Author));
                  GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Info, string.Format(ResourceStrings.LookupString(12837), settings.Caption, settings.Notes));

                  CacheStore.SaveEntry(settings);

                  uploaded = true;
               }
               else
               {
                  dialog.IsPaused = true;
                  dialog.Caption = string.Format(ResourceStrings.LookupString(12815), settings.Caption, Program.Catalog.LastError);

                  GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Error, dialog.Caption);

                  // The logged caption includes the album name, but the dialog ends up showing
                  // only the bare error text.
                  dialog.Caption = Program.Catalog.LastError;
               }
            }

         }
         else
         {
            dialog.IsPaused = true;
            dialog.Caption = ResourceStrings.LookupString(12931);
         }

         return uploaded;
      }

      /// <summary>
      /// waits a short while for the progress dialog to be shown
      /// </summary>
      /// <param name="dialog">the progress dialog</param>
      private static void WaitForDialog(ProgressDialog dialog)
      {
         // With 500 ms and 100 ms steps the dialog gets about six checks before the wait gives up
         // and the upload goes on anyway.
         int remaining = 500;
         int interval = 100;

         while ((dialog.HasShown == false))
         {

            System.Threading.Thread.Sleep(interval);

            // check for time out
            remaining = remaining - interval;
            if (remaining < 0)
            {
               break;
            }
         }



      }
      #endregion
   }
}
