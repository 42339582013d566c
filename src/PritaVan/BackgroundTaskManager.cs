using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace PritaVan
{
    internal static class UploadWorkerPool
    {
        // key: worker, value: worker info
        private static Dictionary<BackgroundWorker, UploadWorker> workers = new Dictionary<BackgroundWorker, UploadWorker>();
        private static object syncRoot = new object();
        private static ProgressChangedEventHandler progressHandler;
        private static RunWorkerCompletedEventHandler completedHandler;
        private static int lastWorkerId;
        private static bool acceptingWork;

        internal static void SetCallbacks(ProgressChangedEventHandler progress, RunWorkerCompletedEventHandler completed)
        {
            progressHandler = progress;
            completedHandler = completed;
            // Must be called before StartUploads. Until then acceptingWork is false and no batch
            // is started.
            acceptingWork = true;
        }

        /// <summary>
        /// Number of workers pending
        /// </summary>
        internal static int ActiveCount
        {
            get
            {
                // The count is read under the same lock that guards every add and remove.
                lock (syncRoot)
                    return workers.Count;
            }
        }

        /// <summary>
        /// Start a worker for the given files
        /// </summary>
        /// <param name="files"></param>
        /// <param name="maxSize"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        internal static int StartUploads(ReadOnlyCollection<PhotoFile> files, int maxSize, int quality)
        {
            int workerId = 0;
            BackgroundWorker worker = new BackgroundWorker();
            UploadWorker job;

            // Ids start at 1, so positive return values never collide with the -1 and -2 status
            // codes.
            workerId = ++lastWorkerId;
            job = new UploadWorker(workerId, files, maxSize, quality);

            // create a new worker for each file that has to be uploaded - developed performance issues when
            // loop through each file and send it in the same thread - I did not investigate deeper
            if (acceptingWork && job.Active)
            {
                worker.WorkerReportsProgress = true;
                worker.DoWork += new DoWorkEventHandler(job.OnDoWork);
                worker.ProgressChanged += progressHandler;
                worker.RunWorkerCompleted += completedHandler;
                worker.WorkerSupportsCancellation = true;

                // add the worker, started by job, to the list of active threads
                lock (syncRoot)
                    workers.Add(worker, job);

                // start the worker
                worker.RunWorkerAsync();

                GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Info, String.Format(ResourceStrings.LookupString(21557), files.Count, maxSize, workerId));
                // If the worker is not busy right after RunWorkerAsync, it has already finished or
                // never ran. That is reported as -2, distinct from -1 for "not started".
                if (worker.IsBusy == false)
                    workerId = -2;
                return workerId;
            }

            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Error, ResourceStrings.LookupString(21629) + files.Count.ToString() + ResourceStrings.LookupString(21917));
            // -1 means no worker was created for this batch.
            workerId = -1;

            return workerId;
        }

        /// <summary>
        /// Cancel all workers, used for system shutdown
        /// </summary>
        /// <param name="session"></param>
        /// <param name="showCancel"></param>
        internal static void StopUploads(UploadSession session, bool showCancel)
        {
            try
            {
                BackgroundWorker[] keys = null;
                lock (syncRoot)
                {
                    // grab the current list of workers
                    keys = new BackgroundWorker[workers.Count];
                    // Iterate over a copy of the keys so the loop never walks the live dictionary
                    // while it changes.
                    workers.Keys.CopyTo(keys, 0);

                    // With showCancel true, StartUploads refuses new batches until SetCallbacks is
                    // called again.
                    acceptingWork = !showCancel;

                    // workers can terminate themselves while we loop through them
                    foreach (BackgroundWorker worker in keys)
                    {
                        // CancelWorker reads the dictionary without taking the lock itself, so it
                        // must only be called while syncRoot is held, as it is here.
                        CancelWorker(session, worker);
                    }
                    // listing completed - clear the dictionary
                    workers.Clear();
                }
            }
            catch (Exception e)
            {
                GalriLix.CacheManager.LogException(ResourceStrings.LookupString(21898), e);
            }
        }

        /// <summary>
        /// Cancel the indicated worker
        /// </summary>
        /// <param name="session"></param>
        /// <param name="worker"></param>
        static void CancelWorker(UploadSession session, BackgroundWorker worker)
        {
            if (worker != null)
            {
                // if worker is running
                if (worker.IsBusy == true)
                {
                    UploadWorker job = null;

                    // Only running workers are flagged. Cancellation goes through the job's
                    // CancelRequested flag rather than the worker's CancelAsync, so the job must
                    // check that flag itself.
                    if (workers.TryGetValue(worker, out job) && (job != null))
                    {
                        job.CancelRequested = true;
                        job.UploadState.Session = session;
                    }
                }
            }
        }

        /// <summary>
        /// Sleep up to the indicated number of seconds, or until all workers are finished
        /// </summary>
        /// <param name="sleepTime"></param>
        internal static void WaitUntilIdle(int sleepTime)
        {
            int interval = 100; // wakeup every xx milliseconds;
            // Number of 100 ms wakeups, e.g. sleepTime 5 gives 5 * 1000 / 100 = 50 passes, about 5
            // seconds. A sleepTime of zero or less returns immediately.
            int passes = sleepTime * 1000 / interval;
            while (passes > 0)
            {
                // give up CPU if it is not time to do work
                Thread.Sleep(interval);
                passes--;
                lock (syncRoot)
                    if (workers.Count == 0)  // are there any active workers
                        passes = -1;        // all workers finished their jobs - don't hang around
            }
        }

        /// <summary>
        /// Remove the worker from the list of work
        /// </summary>
        /// <param name="worker"></param>
        internal static void RemoveWorker(BackgroundWorker worker)
        {
            lock (syncRoot)
                if (workers.ContainsKey(worker))
                    if (worker.IsBusy == false)
                        workers.Remove(worker);
        }
    }

    /// <summary>
    /// Used to track and communicate with the BackgroundWorker
    /// </summary>
    public class DUploadState
    {
        UploadSession session;
        PhotoFile item;
        int totalCount;
        int doneCount;
        int workerId;

        internal DUploadState() { }

        internal UploadSession Session
        {
            get { return session; }
            set { session = value; }
        }

        internal PhotoFile Item
        {
            get { return item; }
            set { item = value; }
        }

        internal int WorkerId
        {
            get { return workerId; }
            set { workerId = value; }
        }
        internal int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                totalCount = value;
            }
        }
        internal int DoneCount
        {
            get { return doneCount; }
            set { doneCount = value; }
        }

        #region Object

        public static bool operator ==(DUploadState left, DUploadState right)
        {
            // This also returns true when both sides are null.
            if (object.ReferenceEquals(left, right))
                return true;

            // if either side is null
            if ((object)left == null || (object)right == null)
                return false;

            // Two states are equal when their items share a file name. Item must be set on both,
            // or this throws.
            return (left.item.FileName == right.item.FileName);
        }

        public static bool operator !=(DUploadState left, DUploadState right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
                return false;

            if (object.ReferenceEquals(this, obj))
                return true;

            // If parameter cannot be cast to DUploadState return false.
            DUploadState other = obj as DUploadState;
            if (other == null)
                return false;

            // Return true if the fields match:
            return (item.FileName == other.item.FileName);
        }

        public override int GetHashCode()
        {
            // The hash uses the same file name as Equals, so equal states hash alike. Item must be
            // set before the state is hashed or used as a key.
            return item.FileName.GetHashCode();
        }

        #endregion
    }
}
