/*
 * Uploads a fixed list of photos one after another on a BackgroundWorker thread and reports
 * progress through one shared DUploadState object. The constructor copies the photo list and arms
 * the worker only when an access token exists and the list is non-empty. OnDoWork, the DoWork
 * handler, then calls UploadAll, which walks the photos in order and passes each one to
 * UploadPhoto. UploadPhoto gets a resized, rotated JPEG stream from GetImageStream and hands it to
 * SendPhoto, which builds the form fields through BuildFormFields and posts them with
 * WebAlbumClient. The first failed photo stops the run, and setting CancelRequested from outside
 * stops it between steps.
 */
using GalriLix;

using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace PritaVan
{
    /// <summary>
    /// Uploader for photos
    /// </summary>
    internal sealed class UploadWorker : IDisposable
    {
        #region Properties

        #region boolean properties

        /// <summary>
        /// True only when the constructor found an access token and at least one photo; OnDoWork
        /// does nothing otherwise.
        /// </summary>
        internal bool Active
        {
            get
            {
                return active;
            }
        }

        /// <summary>
        /// Write-only switch that UploadAll reads before each photo, before sending and after each
        /// result; setting it true ends the loop at the next check and leaves later photos
        /// untouched.
        /// </summary>
        internal bool CancelRequested
        {
            set
            {
                cancelRequested = value;
            }
        }

        #endregion

        /// <summary>
        /// Set when UploadAll begins, not at construction, so it holds the default DateTime until
        /// the worker runs.
        /// </summary>
        internal DateTime StartTime
        {
            get
            {
                return startTime;
            }
        }

        /// <summary>
        /// The same object is passed to every ReportProgress call and returned as the DoWork
        /// result, so handlers see its fields change as the run goes on.
        /// </summary>
        internal DUploadState UploadState
        {
            get
            {
                return state;
            }
        }

        #region String Properties

        /// <summary>
        /// Stays empty unless OnDoWork catches an exception, when it gets a looked-up prefix
        /// followed by the failure message.
        /// </summary>
        internal string StatusMessage
        {
            get
            {
                return statusMessage;
            }
        }

        #endregion

        #endregion

        #region Members

        #region ReadOnly Members

        /// <summary>
        /// Private copy of the constructor's collection, so later changes to that collection don't
        /// alter the upload list; the PhotoFile objects themselves are shared, and their State,
        /// Title and Comment are written during the run.
        /// </summary>
        private PhotoFile[] photos;
        private WebAlbumClient client = new WebAlbumClient();

        private DUploadState state = new DUploadState();

        /// <summary>
        /// Assigned only inside UploadAll from the DoWork sender, so the catch block in OnDoWork
        /// and the cancellation checks depend on UploadAll having started.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// Reused for every photo: BuildFormFields clears and refills it right before each upload.
        /// </summary>
        private Dictionary<string, string> formFields =
            new Dictionary<string, string>();

        private DateTime startTime;

        #endregion

        private int quality;
        private string statusMessage = "";
        private int maxSize;

        private bool cancelRequested;
        private bool active;

        #endregion

        #region Constructor

        internal UploadWorker(int id, ReadOnlyCollection<PhotoFile> items,
            int maxSize, int quality)
        {
            // The worker id is kept in state.WorkerId, and UploadAll reads it back from there to
            // put it in the log messages.
            state.WorkerId = id;
            photos = new PhotoFile[items.Count];
            items.CopyTo(photos, 0);
            this.maxSize = maxSize;
            this.quality = quality;
            // Both conditions must hold for active to be set; otherwise the worker stays inactive
            // and OnDoWork returns at once.
            if (AppRegistry.HasAccessToken() && items.Count > 0)
            {
                WebAlbumClient.Initialize(Program.HelpUrl);
                active = true;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose this
        /// </summary>
        public void Dispose()
        {
            // The progress counters are reset on every call, while the photo array is released
            // only if it held any photos.
            state.DoneCount = state.TotalCount = 0;
            if (photos.GetLength(0) > 0)
            {
                photos = null;
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region Internal Methods

        #region Worker Thread

        #region Upload process

        /// <summary>
        /// does works in a background thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void OnDoWork(object sender, DoWorkEventArgs e)
        {
            if (active)
            {
                state.Session = UploadSession.Started;

                // When DetectWmiFlag reports false, nothing is uploaded and the session is marked
                // NotConnected and logged.
                if (PhotoService.DetectWmiFlag())
                    try
                    {
                        UploadAll(sender);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from UploadAll lands here: the session becomes Failed, the
                        // error is logged, the worker is asked to cancel, one last progress report
                        // carries the failed state, and cancelRequested is set.
                        string message = string.Format(ResourceStrings.LookupString(21477),
                            state.Item.FileName, state.WorkerId);
                        state.Session = UploadSession.Failed;
                        statusMessage = ResourceStrings.LookupString(21299) + message;
                        CacheManager.LogException(message, ex);
                        worker.CancelAsync();
                        worker.ReportProgress(0, state);
                        System.Threading.Thread.Sleep(10);
                        cancelRequested = true;
                    }
                else
                {
                    state.Session = UploadSession.NotConnected;
                    CacheManager.WriteLogEntry(GalriLix.LogLevel.Error,
                        ResourceStrings.LookupString(21294));
                }
                // Result is set for every active run, failures included, so the completion handler
                // receives the final state; for an inactive worker it is left unset.
                e.Result = state;
            }
        }

        /// <summary>
        /// Uploads the given pictures to the working album.
        /// </summary>
        /// <param name="sender">
        /// Is always BackgroundWorker
        /// </param>
        private void UploadAll(object sender)
        {
            string message = "";
            int id = state.WorkerId;
            // index starts at the count already done and then follows DoneCount, giving the item's
            // number for the log message.
            int index = state.DoneCount;
            string fileName = "";

            startTime = DateTime.Now;
            worker = sender as BackgroundWorker;
            state.Session = UploadSession.Started;
            worker.ReportProgress(0, state);
            System.Threading.Thread.Sleep(100);
            PhotoFile[] list = photos;

            for (int position = 0; position < list.Length; position++)
            {
                PhotoFile photo = list[position];
                if (cancelRequested)
                    return;

                // Completed photos are skipped without touching DoneCount, so a rerun over the
                // same list resumes; for example, states Completed, Pending, Pending with
                // DoneCount 0 upload the second and third as numbers 1 and 2.
                if (photo.State != ItemState.Completed)
                {
                    // DoneCount counts attempts, not successes: it rises before the upload and is
                    // not lowered when the upload fails.
                    state.DoneCount += 1;

                    fileName = photo.FileName;
                    index = state.DoneCount; /*update progress*/
                    // Queued marks the photo as in flight; the success branch below completes it
                    // only if it is still Queued afterwards.
                    photo.State = ItemState.Queued;
                    state.Item = photo;
                    state.Session = UploadSession.Uploading;
                    worker.ReportProgress(0, state);
                    // Title and Comment are cleared so that values from an earlier attempt don't
                    // survive; UploadPhoto or the failure paths fill them again.
                    photo.Title = "";
                    photo.Comment = "";
                    if (cancelRequested)
                        return;

                    if (UploadPhoto(photo))
                    {
                        if (photo.State == ItemState.Queued)
                        {
                            photo.State = ItemState.Completed;
                            photo.Comment = "";
                            state.Session = UploadSession.ItemUploaded;
                            // Here the progress argument is the running DoneCount, not a
                            // percentage, while the other reports pass 0.
                            worker.ReportProgress(state.DoneCount, state);
                            message = string.Format(ResourceStrings.LookupString(21371), id, index, fileName,
                                photo.Caption, photo.Title,
                                photo.Scale.ToString(ResourceStrings.LookupString(9204)));
                            CacheManager.WriteLogEntry(GalriLix.LogLevel.Info, message);
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                    else
                    {
                        // A false result also comes when no stream could be built, such as with a
                        // pending cancellation; in every case the whole run stops after the first
                        // failed photo.
                        CacheManager.WriteLogEntry(GalriLix.LogLevel.Error,
                            string.Format(ResourceStrings.LookupString(21690), photo.FileName, photo.Comment));
                        worker.ReportProgress(0, state);
                        worker.CancelAsync();
                        System.Threading.Thread.Sleep(10);
                        cancelRequested = true;
                    }
                    if (cancelRequested)
                        return;
                }
            }
        }

        /// <summary>
        /// Returns true if uploaded successfully.
        /// </summary>
        /// <param name="photo"></param>
        /// <returns></returns>
        private bool UploadPhoto(PhotoFile photo)
        {
            string shortError; DateTime started;
            // A null stream means the image couldn't be prepared, and the method then returns
            // false without sending.
            Stream stream = GetImageStream(photo);

            bool uploaded = false;
            if (stream != null)
            {
                string response = "";
                shortError = "";
                started = DateTime.Now;
                uploaded = SendPhoto(stream, photo, ref response, ref shortError);
                // The stream is closed whatever SendPhoto returned.
                stream.Close();
                if (uploaded)
                {
                    // Caption gets the elapsed send time in seconds; for example, a send lasting
                    // 2,500 ms gives TotalSeconds 2.5, formatted with the looked-up format string.
                    photo.Caption = string.Format(ResourceStrings.LookupString(21720),
                        new TimeSpan(DateTime.Now.Ticks -
                        started.Ticks).TotalSeconds.ToString(ResourceStrings.LookupString(6096)));
                    // Title holds the response text from the upload, which UploadAll later writes
                    // into the log.
                    photo.Title = response;
                }
                else
                {
                    // Going back to Pending lets a later run pick the photo up again, since only
                    // Completed photos are skipped.
                    photo.State = ItemState.Pending;
                    photo.Comment = shortError;
                }
            }
            return uploaded;
        }

        /// <summary>
        /// Returns true if successfully uploaded, false on error.
        /// </summary>
        /// <param name="stream">
        /// The stream to read data from.
        /// </param>
        /// <param name="photo">
        /// Photo object to send.
        /// </param>
        /// <param name="response">
        /// Response of the upload
        /// </param>
        /// <param name="error">
        /// Short error message
        /// </param>
        private bool SendPhoto(Stream stream,
            PhotoFile photo, ref string response, ref string error)
        {
            bool sent = false;
            // A pending cancellation or an earlier Cancelled session sends nothing and returns
            // false.
            if (worker.CancellationPending)
                state.Session = UploadSession.Cancelled;
            else if (state.Session != UploadSession.Cancelled)
            {
                error = "";

                // Without an access token nothing is sent and error stays empty, so the caller
                // logs a failure with no reason.
                if (AppRegistry.HasAccessToken())
                {
                    string token = AppRegistry.AccessToken;
                    Dictionary<UploadPhotoArgument, string> arguments =
                        new Dictionary<UploadPhotoArgument, string>();

                    // Scale is the JPEG size in kilobytes; for example, 204800 bytes gives 200.0.
                    photo.Scale = stream.Length / 1024d;
                    arguments.Add(UploadPhotoArgument.Token, token);
                    // GetImageStream set ThumbnailSize to the resized image's size, so these are
                    // the pixel dimensions of the JPEG being sent.
                    arguments.Add(UploadPhotoArgument.WidthPixels, photo.ThumbnailSize.Width.ToString());
                    arguments.Add(UploadPhotoArgument.HeightPixels, photo.ThumbnailSize.Height.ToString());
                    arguments.Add(UploadPhotoArgument.SizeBytes, stream.Length.ToString());
                    arguments.Add(UploadPhotoArgument.Filename, photo.FileName);
                    BuildFormFields(arguments);
                    response = client.UploadFile(stream, photo, formFields);

                    // Success is judged only by client.HasError, not by the response text.
                    if (client.HasError)
                    {
                        state.Session = UploadSession.Failed;
                        error = ResourceStrings.LookupString(21719) + client.LastError;
                    }
                    else
                        sent = true;
                }
            }
            return sent;
        }

        #region Make Post Header

        /// <summary>
        /// Copies only the arguments that have both a value in the given dictionary and a field
        /// name in PhotoService.UploadFields, in the enum's declaration order. If two arguments
        /// mapped to the same field name, Dictionary.Add would throw ArgumentException.
        /// </summary>
        internal void BuildFormFields(Dictionary<UploadPhotoArgument, string> arguments)
        {
            formFields.Clear();
            foreach (UploadPhotoArgument argument in
                Enum.GetValues(typeof(UploadPhotoArgument)))
                if (PhotoService.UploadFields.ContainsKey(argument))
                    if (arguments.ContainsKey(argument))
                    {
                        string name = PhotoService.UploadFields[argument];
                        string value = arguments[argument];
                        formFields.Add(name, value);
                    }
        }

        #endregion

        #region Obtain Image stream

        /// <summary>
        /// Try to create an image stream that satisfies the
        /// required size constraint.
        /// </summary>
        /// <param name="photo">Photo we are trying to read data from.</param>
        private Stream GetImageStream(PhotoFile photo)
        {
            Stream stream = null;
            Image original = photo.OriginalImage;

            if (photo != null)
            {
                // The target size comes from the configured maximum and the original's aspect
                // ratio, computed by ScaleSize.
                double ratio = SharedHelpers.AspectRatio(original);
                Size size = SharedHelpers.ScaleSize(maxSize, ratio);

                // With cancellation pending or no original image, null is returned without marking
                // the photo failed.
                if (!worker.CancellationPending && original != null)
                {
                    try
                    {
                        Image resized = SharedHelpers.ResizeImage(original, size);//re-size image
                        // RotateImage takes the image by ref, so resized may be replaced by the
                        // rotated image before its size is recorded.
                        photo.RotateImage(ref resized, photo.RotationAngle);
                        photo.ThumbnailSize = resized.Size;

                        if (resized != null)
                        {
                            string error = "";
                            photo.WritePropertyItems(resized);
                            stream = DImage.ToJpegStream(resized, quality, ref error);
                            // The resized and source images are released right after encoding so
                            // that memory is freed before the next photo is loaded.
                            resized.Dispose();
                            photo.ReleaseImages(false);

                            // A non-empty error from the encoder discards the stream and marks the
                            // photo Pending with the reason.
                            if (string.IsNullOrEmpty(error) == false)
                            {
                                stream = null;
                                MarkFailed(photo, error);
                            }
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        // Out-of-memory and argument errors while resizing, rotating or encoding
                        // both end with the same looked-up message and a null stream.
                        stream = null;
                        MarkFailed(photo, ResourceStrings.LookupString(21711));
                    }
                    catch (ArgumentException)
                    {
                        stream = null;
                        MarkFailed(photo, ResourceStrings.LookupString(21711));
                    }
                }
            }

            return stream;
        }

        /// <summary>
        /// Puts the photo back to Pending, stores a formatted reason with the file name as its
        /// Comment, and logs it; UploadAll logs that Comment again when UploadPhoto returns false.
        /// </summary>
        private static void MarkFailed(PhotoFile photo, string reason)
        {
            photo.State = ItemState.Pending;
            photo.Comment = string.Format(ResourceStrings.LookupString(21746),
                reason, photo.FileName);
            CacheManager.WriteLogEntry(GalriLix.LogLevel.Error, photo.Comment);
        }

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
