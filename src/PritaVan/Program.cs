/*
 * Runs a single-instance WinForms photo album program: the first process loads settings, logging,
 * registration and any pending update, then runs MainForm, while a later process only hands its
 * arguments to the first one and exits. The hand-over works through a named mutex and a file in
 * the cache folder. SendToRunningInstance writes that file, and StartWatcher, OnWatcherCreated,
 * ReadPendingArguments and QueuePaths read it back and open the queued paths on the UI thread.
 * Trial, license and page state sit in static fields mirrored into SettingsStore or AppRegistry by
 * property setters. A thread-pool timer and a BackgroundWorker start only after startup has
 * finished, and StopWorker halts both.
 */
namespace PritaVan
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Holds static state shared across the program. registryVersion goes to
    /// AppRegistry.Initialize, and defaultSettings and the empty fixedSettings go to
    /// SettingsStore.Load. mutexName and appName come from the same lookup, so the mutex and the
    /// application share one name. logFileName is appName followed by the log file name from
    /// AlbumStorage. productVersion is empty when the assembly has no informational version.
    /// pendingPaths is guarded by pendingLock. refreshTimer is built with only a callback, so it
    /// does not fire until Change gives it a due time. album is the same object handed to
    /// AppRegistry.Initialize.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Registration data version.
        /// </summary>
        private static readonly int registryVersion = 5;

        /// <summary>
        /// Default settings.
        /// </summary>
        private static readonly Dictionary<GalriLix.SettingKey, string> defaultSettings = new Dictionary<GalriLix.SettingKey, string>
        {
            { GalriLix.SettingKey.Theme, ResourceStrings.LookupString(18234) },
            { GalriLix.SettingKey.Language, ResourceStrings.LookupString(18230) },
            { GalriLix.SettingKey.InputFolder, ResourceStrings.LookupString(17669) },
            { GalriLix.SettingKey.ShowHidden, ResourceStrings.LookupString(18334) },
            { GalriLix.SettingKey.Columns, ResourceStrings.LookupString(18222) },
            { GalriLix.SettingKey.Rows, ResourceStrings.LookupString(18270) },
            { GalriLix.SettingKey.Width, ResourceStrings.LookupString(18234) },
            { GalriLix.SettingKey.Height, ResourceStrings.LookupString(18263) },
            { GalriLix.SettingKey.OutputFolder, ResourceStrings.LookupString(18324) },
            { GalriLix.SettingKey.Title, "" },
            { GalriLix.SettingKey.AutoStart, ResourceStrings.LookupString(18316) },
            { GalriLix.SettingKey.Quality, ResourceStrings.LookupString(18065) },
            { GalriLix.SettingKey.MaxItems, ResourceStrings.LookupString(18062) },
            { GalriLix.SettingKey.FontSize, ResourceStrings.LookupString(18069) },
            { GalriLix.SettingKey.Username, ResourceStrings.LookupString(18334) },
            { GalriLix.SettingKey.Password, ResourceStrings.LookupString(18320) },
            { GalriLix.SettingKey.WindowPosition, "" },
            { GalriLix.SettingKey.WindowSize, "" },
            { GalriLix.SettingKey.LastOpened, "" },
            { GalriLix.SettingKey.RecentFiles, "" },
            { GalriLix.SettingKey.Enabled, "" }
        };

        /// <summary>
        /// Additional settings passed to the settings store.
        /// </summary>
        private static readonly Dictionary<GalriLix.SettingKey, string> fixedSettings = new Dictionary<GalriLix.SettingKey, string>();

        /// <summary>
        /// Program icon.
        /// </summary>
        private static readonly System.Drawing.Icon appIcon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);

        /// <summary>
        /// Custom theme color.
        /// </summary>
        private static readonly System.Drawing.Color tintColor = System.Drawing.Color.FromArgb(215, 207, 253);

        /// <summary>
        /// Mutex name.
        /// </summary>
        private static readonly string mutexName = ResourceStrings.LookupString(20704);

        /// <summary>
        /// Data folder name.
        /// </summary>
        private static readonly string dataFolder = ResourceStrings.LookupString(24465);

        /// <summary>
        /// Application version string.
        /// </summary>
        private static readonly string productVersion = AssemblyVersionText;

        /// <summary>
        /// Argument sent to the running instance when no files are given.
        /// </summary>
        private static readonly string activateArgument = ResourceStrings.LookupString(18209);

        /// <summary>
        /// Application name.
        /// </summary>
        private static readonly string appName = ResourceStrings.LookupString(20704);

        /// <summary>
        /// Log file name.
        /// </summary>
        private static readonly string logFileName = appName + AlbumStorage.GetFileName(FileKind.Log);

        /// <summary>
        /// Settings file name.
        /// </summary>
        private static readonly string settingsFileName = ResourceStrings.LookupString(18378);

        /// <summary>
        /// Template file name.
        /// </summary>
        private static readonly string templateFileName = ResourceStrings.LookupString(18305);

        /// <summary>
        /// Startup file name.
        /// </summary>
        private static readonly string startupFileName = ResourceStrings.LookupString(18346);

        /// <summary>
        /// Downloaded album thumbnail file name.
        /// </summary>
        private static readonly string thumbnailFileName = ResourceStrings.LookupString(18392);

        /// <summary>
        /// Registration prompt text.
        /// </summary>
        private static readonly string registrationPrompt = ResourceStrings.LookupString(18061);

        /// <summary>
        /// Startup log message format.
        /// </summary>
        private static readonly string startupLogFormat = ResourceStrings.LookupString(18097);

        /// <summary>
        /// Shutdown log message.
        /// </summary>
        private static readonly string shutdownLogMessage = ResourceStrings.LookupString(18135);

        /// <summary>
        /// About page link.
        /// </summary>
        private static readonly string aboutUrl = ResourceStrings.LookupString(3685);

        /// <summary>
        /// Help page link.
        /// </summary>
        private static readonly string helpUrl = ResourceStrings.LookupString(17976);

        /// <summary>
        /// Photo service identifier.
        /// </summary>
        private static readonly string serviceId = ResourceStrings.LookupString(18009);

        /// <summary>
        /// Photo service key.
        /// </summary>
        private static readonly string serviceKey = ResourceStrings.LookupString(18430);

        /// <summary>
        /// Update path below the service address.
        /// </summary>
        private static readonly string updatePath = ResourceStrings.LookupString(18404);

        /// <summary>
        /// Most photos an album or an import takes.
        /// </summary>
        private static readonly int maxPhotoCount = 50;

        /// <summary>
        /// Item limit.
        /// </summary>
        private static readonly int limitCount = 100;

        /// <summary>
        /// Trial days.
        /// </summary>
        private static readonly int trialDays = 1095;

        /// <summary>
        /// Primary limit.
        /// </summary>
        private static readonly int primaryLimit = 600;

        /// <summary>
        /// Idle timeout in seconds, also the licensed primary limit.
        /// </summary>
        private static readonly int idleTimeoutSeconds = 1800;

        /// <summary>
        /// Secondary limit.
        /// </summary>
        private static readonly int secondaryLimit = 70;

        /// <summary>
        /// Licensed secondary limit.
        /// </summary>
        private static readonly int licensedSecondaryLimit = 65;

        /// <summary>
        /// Retry limit.
        /// </summary>
        private static readonly int retryLimit = 50;

        /// <summary>
        /// 1s.
        /// </summary>
        private static readonly int timerPeriod = 1 * 1000;

        /// <summary>
        /// Main form.
        /// </summary>
        private static MainForm mainForm;

        /// <summary>
        /// File watcher.
        /// </summary>
        private static FileSystemWatcher watcher;

        /// <summary>
        /// Mutex.
        /// </summary>
        private static Mutex mutex;

        /// <summary>
        /// Queue of arguments to process.
        /// </summary>
        private static List<string> pendingPaths = new List<string> { };

        /// <summary>
        /// Web album client.
        /// </summary>
        private static WebAlbumClient catalog = new WebAlbumClient();

        /// <summary>
        /// New release updater background worker.
        /// </summary>
        private static System.ComponentModel.BackgroundWorker updateWorker;

        /// <summary>
        /// Periodic refresh timer.
        /// </summary>
        private static System.Threading.Timer refreshTimer = new System.Threading.Timer(new TimerCallback(OnTimerTick));

        /// <summary>
        /// Object for synchronization.
        /// </summary>
        private static object pendingLock = new object();

        /// <summary>
        /// Template text.
        /// </summary>
        private static string templateText;

        /// <summary>
        /// Page index.
        /// </summary>
        private static int pageIndex;

        /// <summary>
        /// Days used.
        /// </summary>
        private static int daysUsed;

        /// <summary>
        /// Page offset.
        /// </summary>
        private static int pageOffset;

        /// <summary>
        /// Is licensed.
        /// </summary>
        private static bool isLicensed;

        /// <summary>
        /// Remember login.
        /// </summary>
        private static bool rememberLogin;

        /// <summary>
        /// Current album.
        /// </summary>
        private static GalriLix.AlbumItem album = new GalriLix.AlbumItem();

        /// <summary>
        /// Handler for startup warnings.
        /// </summary>
        /// <param name="warning">Warning.</param>
        /// <returns>Is open main form after this.</returns>
        internal delegate bool WarningHandler(string warning);

        /// <summary>
        /// Application main entrance.
        /// </summary>
        /// <param name="args">File paths</param>
        [STAThread]
        private static void Main(string[] args)
        {
            // The timer already exists from type initialization; setting it to infinite keeps it
            // idle until the form is about to run.
            refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
            bool createdNew; /* one instance */
            string logLevelName;
            // Asks for initial ownership, but the thread gets it only when createdNew is true. A
            // second process that finds the mutex already there gets no ownership and takes the
            // hand-over branch.
            Mutex instanceMutex = mutex = new Mutex(true, mutexName, out createdNew);
            try
            {
                if (createdNew)
                {
                    // Both the formatting culture and the UI culture come from the same looked-up
                    // name, so number and resource lookups on this thread use one culture.
                    Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(ResourceStrings.LookupString(2533));
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(ResourceStrings.LookupString(2533));
                    try
                    {
                        try
                        {
                            logLevelName = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.OutputFolder);
                            // Gives up the ownership taken at creation. Without this, the
                            // one-second WaitOne in a second instance's SendToRunningInstance
                            // would always time out, and so would this instance's own
                            // ReadPendingArguments.
                            mutex.ReleaseMutex();
                            // Loads the settings file from the settings folder. defaultSettings
                            // supplies values for any key the file lacks, so the reads below
                            // always have a value to work with.
                            GalriLix.SettingsStore.Load(AlbumStorage.GetFolderPath(FolderKind.Settings) + settingsFileName, defaultSettings, fixedSettings);
                            logLevelName = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.OutputFolder);
                            // Logging needs the settings loaded first, because its level name is
                            // read from the string stored under the OutputFolder key just above.
                            GalriLix.CacheManager.Configure(AlbumStorage.GetFolderPath(FolderKind.g), logFileName);
                            GalriLix.CacheManager.LevelName = logLevelName;
                            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Critical, string.Format(startupLogFormat, Application.ProductVersion, Environment.OSVersion.VersionString));
                            // Runs after the startup entry has been written, so the first line of
                            // a new session ends up in whichever file the archive step leaves
                            // active.
                            GalriLix.CacheManager.ArchiveIfOversized();
                            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Format(ResourceStrings.LookupString(17199), GalriLix.PhotoService.PlatformBits));
                            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, ResourceStrings.LookupString(17226) + GalriLix.CacheManager.LevelName);
                            // CheckInstallation throws when a required file is missing; the catch
                            // below then logs the error and the form is never created.
                            CheckInstallation();
                            // The stored window point is fixed up before MainForm is constructed,
                            // so the form reads a usable position.
                            CenterMainWindow();
                            LoadTemplate();
                            LoadRegistration();
                            // ProcessPendingUpdate returns false only after it has launched an
                            // installer; in that case the program skips the UI and goes straight
                            // to the shutdown steps. It builds its update address from
                            // PhotoService.BaseUri, so it must run after LoadRegistration has
                            // configured the service.
                            if (ProcessPendingUpdate())
                            {
                                System.Windows.Forms.Application.EnableVisualStyles();
                                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                                // First tick two seconds from now, then one every timerPeriod
                                // (1000 ms).
                                refreshTimer.Change(2000, timerPeriod);
                                mainForm = new MainForm(args);
                                // Blocks until MainForm closes; everything after this runs during
                                // shutdown.
                                System.Windows.Forms.Application.Run(mainForm);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // The message carries both the exception text and its stack trace, so
                            // the log shows where startup or the form failed.
                            string message = string.Format(ResourceStrings.LookupString(17272), ex.Message, ex.StackTrace);
                            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Error, message);
                            // Uploads are stopped only on the failure path. A normal close leaves
                            // upload shutdown to code outside this class.
                            UploadWorkerPool.StopUploads(UploadSession.Shutdown, true);
                        }
                    }
                    finally
                    {
                        // Runs on every exit of the first instance, whether it ends normally, by
                        // exception, or after an installer launch.
                        GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Critical, shutdownLogMessage);
                        // Once the level is None, nothing more reaches the log from this point on.
                        GalriLix.CacheManager.Level = GalriLix.LogLevel.None;
                        // Persists every in-memory setting, including any values set without an
                        // explicit Save during the session.
                        GalriLix.SettingsStore.Save();
                    }
                }
                else
                {
                    // Second instance: this process never creates a form. It only forwards its
                    // arguments and exits.
                    SendToRunningInstance(args);
                }
            }
            finally
            {
                // Disposes the mutex handle in both branches. The named mutex itself lasts only
                // while some process still holds a handle to it.
                if (instanceMutex != null)
                {
                    instanceMutex.Dispose();
                }
            }
        }

        /// <summary>
        /// Pass file open arguments to the running instance.
        /// </summary>
        /// <param name="args">File paths</param>
        private static void SendToRunningInstance(string[] args)
        {
            // Sends nothing when the mutex is null or cannot be taken within one second; the
            // arguments are then dropped without any error.
            string sessionFile = default; /* IPC tmp file */
            bool holdsMutex = false;
            try
            {
                if (mutex != null)
                {
                    if (mutex.WaitOne(1000, false))
                    {
                        holdsMutex = true;
                        sessionFile = AlbumStorage.CreateSessionName();
                        if (!string.IsNullOrEmpty(sessionFile))
                        {
                            // With no arguments, the single line activateArgument is written
                            // instead. ReadPendingArguments recognises that line and brings the
                            // window to the front rather than opening paths.
                            File.WriteAllLines(sessionFile, args.GetLength(0) > 0 ? args : new string[] { activateArgument });
                        }

                        // Released as soon as the file is written, so the running instance's
                        // ReadPendingArguments can take the mutex and read it.
                        mutex.ReleaseMutex();
                        holdsMutex = false;
                    }
                }
            }
            finally
            {
                // Reached with holdsMutex still true only when creating or writing the session
                // file threw after the wait succeeded.
                if (holdsMutex)
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Gets main form.
        /// </summary>
        internal static MainForm MainForm
        {
            get
            {
                return mainForm;
            }
        }

        /// <summary>
        /// Gets web album client.
        /// </summary>
        internal static WebAlbumClient Catalog
        {
            get
            {
                return catalog;
            }
        }

        /// <summary>
        /// Gets program icon.
        /// </summary>
        internal static System.Drawing.Icon Icon
        {
            get
            {
                return appIcon;
            }
        }

        /// <summary>
        /// Gets custom theme color.
        /// </summary>
        internal static System.Drawing.Color Tint
        {
            get
            {
                return tintColor;
            }
        }

        /// <summary>
        /// Gets help page link.
        /// </summary>
        internal static string HelpUrl
        {
            get
            {
                return helpUrl;
            }
        }

        /// <summary>
        /// Gets about page link.
        /// </summary>
        internal static string AboutUrl
        {
            get
            {
                return aboutUrl;
            }
        }

        /// <summary>
        /// Gets template text.
        /// </summary>
        internal static string TemplateText
        {
            get
            {
                return templateText;
            }
        }

        /// <summary>
        /// Gets startup file path.
        /// </summary>
        internal static string StartupFilePath
        {
            // Resolves to a file beside the executable, not in a settings or data folder.
            get
            {
                return System.IO.Path.Combine(Application.StartupPath, startupFileName);
            }
        }

        /// <summary>
        /// Gets data folder name.
        /// </summary>
        internal static string DataFolder
        {
            get
            {
                return dataFolder;
            }
        }

        /// <summary>
        /// Gets app version.
        /// </summary>
        internal static string ProductVersion
        {
            get
            {
                return productVersion;
            }
        }

        /// <summary>
        /// Gets idle timeout in seconds.
        /// </summary>
        internal static int IdleTimeoutSeconds
        {
            get
            {
                return idleTimeoutSeconds;
            }
        }

        /// <summary>
        /// Gets / sets page index.
        /// </summary>
        internal static int PageIndex
        {
            get
            {
                return pageIndex;
            }

            // Writes AppRegistry before the field, so if the write throws, the field keeps its old
            // value.
            set
            {
                GalriLix.AppRegistry.WriteInt(GalriLix.SettingKey.PageIndex, value);
                pageIndex = value;
            }
        }

        /// <summary>
        /// Gets is a page set.
        /// </summary>
        internal static bool HasPage
        {
            // A negative page index means no page is set, and PageOffset then falls back to its
            // stored offset.
            get
            {
                return pageIndex >= 0;
            }
        }

        /// <summary>
        /// Gets the most photos an album or an import takes.
        /// </summary>
        internal static int MaxPhotoCount
        {
            get
            {
                return maxPhotoCount;
            }
        }

        /// <summary>
        /// Gets retry limit.
        /// </summary>
        internal static int RetryLimit
        {
            get
            {
                return retryLimit;
            }
        }

        /// <summary>
        /// Gets / sets page offset.
        /// </summary>
        internal static int PageOffset
        {
            // When a page is set, the offset is derived from it at ten per page: pageIndex 3 gives
            // 30. With pageIndex -1, the value last given to the setter is returned.
            get
            {
                return HasPage ? pageIndex * 10 : pageOffset;
            }

            // Only changes the stored offset; while HasPage is true, the getter keeps returning
            // pageIndex * 10.
            set
            {
                GalriLix.AppRegistry.WriteInt(GalriLix.SettingKey.PageOffset, value);
                pageOffset = value;
            }
        }

        /// <summary>
        /// Gets is over limit.
        /// </summary>
        internal static bool IsOverLimit
        {
            // Compares daysUsed with limitCount (100). SetDaysUsed(true) stores trialDays (1095),
            // which makes this true; SetDaysUsed(false) stores exactly 100, which leaves it false.
            get
            {
                return daysUsed > limitCount;
            }
        }

        /// <summary>
        /// Gets limit count.
        /// </summary>
        internal static int LimitCount
        {
            get
            {
                return limitCount;
            }
        }

        /// <summary>
        /// Gets trial days total.
        /// </summary>
        internal static int TrialDays
        {
            get
            {
                return trialDays;
            }
        }

        /// <summary>
        /// Gets / sets days used.
        /// </summary>
        internal static int DaysUsed
        {
            get
            {
                return daysUsed;
            }

            // Mirrors the value into the int stored under the Password key and saves only when it
            // differs, so repeated identical sets cause no file writes.
            set
            {
                daysUsed = value;
                if (GalriLix.SettingsStore.GetInt(GalriLix.SettingKey.Password) != daysUsed)
                {
                    GalriLix.SettingsStore.SetInt(GalriLix.SettingKey.Password, daysUsed);
                    GalriLix.SettingsStore.Save();
                }
            }
        }

        /// <summary>
        /// Gets trial status string.
        /// </summary>
        internal static string TrialStatusText
        {
            // Treats the trial as expired exactly when daysUsed equals trialDays, matching what
            // SetDaysUsed(true) stores.
            get
            {
                return FormatTrialLeft(daysUsed == trialDays);
            }
        }

        /// <summary>
        /// Gets / sets is licensed.
        /// </summary>
        internal static bool IsLicensed
        {
            get
            {
                return isLicensed;
            }

            // Mirrors the flag into the bool stored under the Username key and saves only on
            // change, the same pattern as DaysUsed.
            set
            {
                isLicensed = value;
                if (GalriLix.SettingsStore.GetBool(GalriLix.SettingKey.Username) != isLicensed)
                {
                    GalriLix.SettingsStore.SetBool(GalriLix.SettingKey.Username, isLicensed);
                    GalriLix.SettingsStore.Save();
                }
            }
        }

        /// <summary>
        /// Gets / sets remember login.
        /// </summary>
        internal static bool RememberLogin
        {
            get
            {
                return rememberLogin;
            }

            // Stored under the FontSize key and saved only when it changes.
            set
            {
                rememberLogin = value;
                if (rememberLogin != GalriLix.SettingsStore.GetBool(GalriLix.SettingKey.FontSize))
                {
                    GalriLix.SettingsStore.SetBool(GalriLix.SettingKey.FontSize, rememberLogin);
                    GalriLix.SettingsStore.Save();
                }
            }
        }

        /// <summary>
        /// Gets days used string.
        /// </summary>
        internal static string DaysUsedText
        {
            // ComputeFactor compares this text with trialDays.ToString(), so the text form must
            // match the plain ToString of the int.
            get
            {
                return daysUsed.ToString();
            }
        }

        /// <summary>
        /// Gets does album exist.
        /// </summary>
        internal static bool HasTitle
        {
            get
            {
                return !string.IsNullOrEmpty(Title);
            }
        }

        /// <summary>
        /// Gets album path.
        /// </summary>
        internal static string Title
        {
            // Reads album.Path, which LoadAlbum fills from the WindowSize key and ApplyAlbumInfo
            // sets to the downloaded title.
            get
            {
                return album.Path;
            }
        }

        /// <summary>
        /// Gets album thumbnail.
        /// </summary>
        internal static System.Drawing.Image Thumbnail
        {
            get
            {
                return album.Thumbnail;
            }
        }

        /// <summary>
        /// Gets album description.
        /// </summary>
        internal static string Description
        {
            get
            {
                return album.Description;
            }
        }

        /// <summary>
        /// Gets group token.
        /// </summary>
        internal static string GroupToken
        {
            // The token comes from album.Caption, loaded from the Enabled key.
            // ClearDownloadedAlbum leaves that key alone, so the token survives a clear.
            get
            {
                return album.Caption;
            }
        }

        /// <summary>
        /// Ask for a group token when none is set.
        /// </summary>
        internal static void PromptGroupToken()
        {
            DialogResult result = default;
            // Does nothing when a token is already set.
            if (string.IsNullOrEmpty(album.Caption))
            {
                bool prompting = true;
                // Shows a fresh dialog on each pass. An empty token keeps the loop going, so only
                // Cancel or a non-empty token ends it.
                while (prompting == true)
                {
                    DGroupTokenDlg dialog = new DGroupTokenDlg();
                    result = dialog.ShowDialog(mainForm);
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        prompting = false;
                    }
                    else
                    {
                        Cursor cursor = mainForm.Cursor;
                        try
                        {
                            // The token is stored in album.Caption before downloading, because
                            // DownloadAlbum reads it back through GroupToken.
                            string token = dialog.GroupToken;
                            if (!string.IsNullOrEmpty(token))
                            {
                                album.Caption = token;
                                DownloadAlbum();
                                // The loop ends once a token is entered, whether or not
                                // DownloadAlbum succeeded.
                                prompting = false;
                            }
                        }
                        finally
                        {
                            mainForm.Cursor = cursor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Download album.
        /// </summary>
        /// <returns>Download successful</returns>
        internal static bool DownloadAlbum()
        {
            Dictionary<GalriLix.ResultField, string> albumInfo = new Dictionary<GalriLix.ResultField, string>();
            bool loaded = false;
            // The client fills albumInfo through the ref parameter. On failure, the log records
            // the token that was tried and the client's LastError.
            if (!catalog.LoadAlbumInfo(GalriLix.AppRegistry.AccessToken, GroupToken, ref albumInfo))
            {
                GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, string.Format(ResourceStrings.LookupString(17255), GroupToken, catalog.LastError));
            }
            else
            {
                // A successful call can still return incomplete data; ApplyAlbumInfo returns false
                // when any of the four required fields is missing.
                loaded = ApplyAlbumInfo(albumInfo);
                if (!loaded)
                {
                    GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, ResourceStrings.LookupString(17626));
                }
            }

            return loaded;
        }

        /// <summary>
        /// Store downloaded album details and its thumbnail.
        /// </summary>
        /// <param name="info">Downloaded album details.</param>
        /// <returns>Is processed correctly.</returns>
        private static bool ApplyAlbumInfo(Dictionary<GalriLix.ResultField, string> info)
        {
            System.Net.WebClient client = default;
            string thumbnailPath = default;
            bool applied = false;
            // All four fields must be present; otherwise nothing is cleared, downloaded or saved,
            // and the method returns false.
            if (info.ContainsKey(GalriLix.ResultField.Token) && info.ContainsKey(GalriLix.ResultField.Title) && info.ContainsKey(GalriLix.ResultField.Description) && info.ContainsKey(GalriLix.ResultField.Thumbnail))
            {
                Cursor cursor = mainForm.Cursor;
                try
                {
                    try
                    {
                        string address = info[GalriLix.ResultField.Thumbnail];
                        client = new System.Net.WebClient();
                        thumbnailPath = AlbumStorage.BuildFilePath(thumbnailFileName);
                        // The wait cursor stays until the finally restores the cursor saved before
                        // the try, even when the download throws.
                        mainForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                        // Deletes the previous thumbnail and clears its keys first, so a failed
                        // download cannot leave the old thumbnail paired with new album text.
                        ClearDownloadedAlbum();
                        // Key mapping used by LoadAlbum: Enabled holds the token, WindowSize the
                        // title, and LastOpened the description.
                        GalriLix.SettingsStore.SetString(GalriLix.SettingKey.Enabled, info[GalriLix.ResultField.Token]);
                        GalriLix.SettingsStore.SetString(GalriLix.SettingKey.WindowSize, info[GalriLix.ResultField.Title]);
                        GalriLix.SettingsStore.SetString(GalriLix.SettingKey.LastOpened, info[GalriLix.ResultField.Description]);
                        // If this throws, the three values just set stay in the in-memory store
                        // while the thumbnail path stays cleared; the Save during shutdown in Main
                        // would later write them out.
                        client.DownloadFile(address, thumbnailPath);
                        // The thumbnail path is recorded only after the file has been downloaded,
                        // so LoadAlbum never finds a path without its file from this step.
                        GalriLix.SettingsStore.SetString(GalriLix.SettingKey.RecentFiles, thumbnailPath);
                        GalriLix.SettingsStore.Save();
                        // Reloads album from the store so Title, Description, GroupToken and
                        // Thumbnail reflect the new data before the panel is refreshed.
                        LoadAlbum();
                        mainForm.UpdateInfoPanel();
                        applied = true;
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure in the download or save steps is logged and swallowed; the
                        // caller learns of it only through the false result.
                        GalriLix.CacheManager.LogException(ResourceStrings.LookupString(17609), ex);
                    }
                }
                finally
                {
                    mainForm.Cursor = cursor;
                }
            }

            return applied;
        }

        /// <summary>
        /// Trial time left string.
        /// </summary>
        /// <param name="expired">trial expired</param>
        /// <returns>time string</returns>
        internal static string FormatTrialLeft(bool expired)
        {
            int days = default;
            string text = "";
            // Not expired: the count shown is limitCount, so the text starts with 100 followed by
            // a looked-up suffix.
            if (!expired)
            {
                days = limitCount;
                text = days.ToString() + ResourceStrings.LookupString(17437);
            }
            else
            {
                // Expired: trialDays is shown in whole years, 1095 / 365 = 3, followed by a
                // different suffix.
                int years = trialDays / 365;
                text = years.ToString() + ResourceStrings.LookupString(17431);
            }

            return text;
        }

        /// <summary>
        /// Set days used to the trial days or the limit.
        /// </summary>
        /// <param name="expired">trial expired</param>
        internal static void SetDaysUsed(bool expired)
        {
            // These two values are the only ones this method stores, and TrialStatusText and
            // ComputeFactor test for the trialDays one.
            if (expired)
            {
                DaysUsed = trialDays;
            }
            else
            {
                DaysUsed = limitCount;
            }
        }

        /// <summary>
        /// Current license level.
        /// </summary>
        /// <returns>License level</returns>
        internal static int GetLicenseLevel()
        {
            // Passes the days as text; ComputeFactor compares strings, not numbers.
            return ComputeFactor(IsLicensed, DaysUsedText);
        }

        /// <summary>
        /// License level factor.
        /// </summary>
        /// <param name="licensed">Is licensed.</param>
        /// <param name="days">Days used.</param>
        /// <returns>License level</returns>
        internal static int ComputeFactor(bool licensed, string days)
        {
            // Licensing doubles the base and an exhausted trial multiplies it by five, so the four
            // cases give 1, 2, 5 and 10. For example, licensed with DaysUsedText "1095" gives 2 *
            // 5 = 10.
            int factor = 1;
            if (licensed)
            {
                factor = 2;
            }

            if (days == trialDays.ToString())
            {
                factor *= 5;
            }

            return factor;
        }

        /// <summary>
        /// Process program warning messages.
        /// </summary>
        /// <param name="warning">Warning.</param>
        /// <returns>Is open main form after this.</returns>
        internal static bool TryShowMessage(string warning)
        {
            bool openForm = false;
            if (mainForm.InvokeRequired)
            {
                // Called off the UI thread, this re-enters the method on the form's thread. The
                // Invoke result is not read, so on this path the method returns false whatever the
                // UI-thread call returned.
                mainForm.Invoke(new WarningHandler(TryShowMessage), new object[] { warning });
            }
            else
            {
                // Runs on the UI thread; its result becomes the return value.
                openForm = mainForm.SendErrorReport(warning);
            }

            return openForm;
        }

        /// <summary>
        /// Show a text window centred on a form.
        /// </summary>
        /// <param name="owner">parent form</param>
        /// <param name="text">caption and body, pipe delimited</param>
        internal static void ShowDialogAt(System.Windows.Forms.Form owner, string text)
        {
            GalriLix.PreviewForm preview = default;
            System.Drawing.Size ownerSize = default;
            string caption = default;
            string body = default;
            System.Drawing.Point ownerLocation = owner.Location;
            ownerSize = owner.Size;
            caption = "";
            body = "";
            // Splits the text at the pipe into caption and body; both start empty, so a missing
            // part stays empty.
            PhotoImporter.SplitPipeDelimited(text, ref caption, ref body);
            preview = new GalriLix.PreviewForm(dataFolder, appIcon, caption, body, TemplateText);
            // Centres by offsetting the owner's corner by half the size difference. An owner at
            // (100,50) sized 800x600 with a 400x300 preview places it at (300,200).
            preview.Location = new System.Drawing.Point(ownerLocation.X + (ownerSize.Width - preview.Size.Width) / 2, ownerLocation.Y + (ownerSize.Height - preview.Size.Height) / 2);
            preview.Show();
        }

        /// <summary>
        /// Get primary limit.
        /// </summary>
        /// <returns>Primary limit</returns>
        internal static int GetPrimaryLimit()
        {
            // Licensed: 1800 instead of 600, the same value IdleTimeoutSeconds exposes. The
            // property and the field read the same flag.
            int limit = primaryLimit;
            if (IsLicensed)
            {
                limit = idleTimeoutSeconds;
            }

            return limit;
        }

        /// <summary>
        /// Get secondary limit.
        /// </summary>
        /// <returns>Secondary limit</returns>
        internal static int GetSecondaryLimit()
        {
            // Licensed: 65 instead of 70, so the licensed value here is the smaller one.
            int limit = secondaryLimit;
            if (isLicensed)
            {
                limit = licensedSecondaryLimit;
            }

            return limit;
        }

        /// <summary>
        /// Install a downloaded update if there is one.
        /// </summary>
        /// <returns>Is open main form after this</returns>
        private static bool ProcessPendingUpdate()
        {
            bool openForm = default;
            // The WindowPosition key holds the path of an update file downloaded in an earlier
            // session; empty means none is waiting.
            string updateFile = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.WindowPosition);
            openForm = true;
            // Configured before either branch, because both cleaning and installing go through
            // UpdateManager.
            GalriLix.UpdateManager.Configure(appName, new Uri(GalriLix.PhotoService.BaseUri + updatePath), AssemblyVersionText, AlbumStorage.GetFolderPath(FolderKind.g));
            if (string.IsNullOrEmpty(updateFile))
            {
                GalriLix.UpdateManager.CleanupOldFiles();
            }
            else
            {
                // An update that fails the check, is declined, or does not launch leaves openForm
                // true, so the program starts normally.
                if (GalriLix.UpdateManager.CheckDownloadedFile(updateFile))
                {
                    GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Format(ResourceStrings.LookupString(17422), updateFile));
                    if (GalriLix.UpdateManager.PromptUserToInstall(dataFolder, null))
                    {
                        if (GalriLix.UpdateManager.LaunchInstaller(updateFile))
                        {
                            // False tells Main to skip the UI and shut down, leaving the installer
                            // running.
                            openForm = false;
                            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Advise, string.Format(ResourceStrings.LookupString(17447), updateFile));
                        }
                    }
                }

                // Cleared and saved in every case where a path was set, so the same update is not
                // offered again at the next start.
                GalriLix.SettingsStore.SetString(GalriLix.SettingKey.WindowPosition, "");
                GalriLix.SettingsStore.Save();
            }

            // The release check starts only when the form will run; after an installer launch
            // there is nothing left to check for.
            if (openForm)
            {
                updateWorker = new System.ComponentModel.BackgroundWorker();
                updateWorker.WorkerSupportsCancellation = true;
                updateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(OnUpdateWorkerDoWork);
                updateWorker.RunWorkerAsync();
            }

            return openForm;
        }

        /// <summary>
        /// Stop the timer and the update check.
        /// </summary>
        internal static void StopWorker()
        {
            // Due time infinite stops further ticks; a callback already running still finishes.
            refreshTimer.Change(Timeout.Infinite, 0);
            if (updateWorker != null)
            {
                if (updateWorker.IsBusy)
                {
                    // CancelAsync only sets CancellationPending, which OnUpdateWorkerDoWork checks
                    // at the top of each loop. A CheckForUpdate already in progress runs on until
                    // it returns.
                    updateWorker.CancelAsync();
                    updateWorker = null;
                }
            }
        }

        /// <summary>
        /// Wait for the main form and the service, then check for a new release.
        /// </summary>
        /// <param name="sender">Sender background worker.</param>
        /// <param name="e">Do work params</param>
        private static void OnUpdateWorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            // Keeps looping until cancelled. Each pass does nothing until the form exists and
            // reports SkipSave.
            while (worker.CancellationPending == false)
            {
                if (mainForm != null && mainForm.SkipSave)
                {
                    // Once authenticated, the check runs once and the worker ends by returning.
                    if (GalriLix.PhotoService.Authenticated)
                    {
                        CheckForUpdate();
                        return;
                    }

                    // Waits half a second between authentication attempts so a failing service is
                    // not retried in a tight loop.
                    System.Threading.Thread.Sleep(500);
                    GalriLix.PhotoService.Authenticate();
                }
            }
        }

        /// <summary>
        /// Check for new program release.
        /// </summary>
        private static void CheckForUpdate()
        {
            bool lockTaken = false;
            object lockObject = default;
            try
            {
                // Holds PhotoService.RequestLock for the whole download and wait, so it cannot
                // interleave with other code that locks the same object.
                Monitor.Enter(lockObject = GalriLix.PhotoService.RequestLock, ref lockTaken);
                if (GalriLix.UpdateManager.StartDownload())
                {
                    // Logs a timeout but does not cancel; the download is left to UpdateManager.
                    if (!GalriLix.UpdateManager.WaitForDownload(10000))
                    {
                        GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Normal, ResourceStrings.LookupString(17518));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Load service and registration state.
        /// </summary>
        private static void LoadRegistration()
        {
            string startupFolder = AlbumStorage.GetFolderPath(FolderKind.f);
            // The service and the web album client are set up before AppRegistry, and the page
            // reads below go through AppRegistry.
            GalriLix.PhotoService.Configure(helpUrl, serviceId, serviceKey);
            WebAlbumClient.Initialize(helpUrl);
            // Hands AppRegistry the shared album object along with the icon, startup folder,
            // version and prompt.
            GalriLix.AppRegistry.Initialize(appIcon, startupFolder, registryVersion, DataFolder, registrationPrompt, album);
            // Assigns the field directly so nothing is written back; the PageIndex setter would
            // call WriteInt.
            pageIndex = GalriLix.AppRegistry.ReadInt(GalriLix.SettingKey.PageIndex);
            // Unlike the line above, this goes through the setter, so the value read is written
            // back to AppRegistry at once.
            PageOffset = GalriLix.AppRegistry.ReadInt(GalriLix.SettingKey.PageOffset);
            // With no page set on a verified registration the log shows the offset; every other
            // case logs the page index.
            if (pageIndex < 0 && GalriLix.AppRegistry.IsVerified)
            {
                GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Concat(ResourceStrings.LookupString(17802), PageOffset));
            }
            else
            {
                GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Format(ResourceStrings.LookupString(17843), pageIndex));
            }

            // Loads the three mirrored values straight into the fields, bypassing the setters so
            // startup triggers no Save.
            daysUsed = GalriLix.SettingsStore.GetInt(GalriLix.SettingKey.Password);
            isLicensed = GalriLix.SettingsStore.GetBool(GalriLix.SettingKey.Username);
            rememberLogin = GalriLix.SettingsStore.GetBool(GalriLix.SettingKey.FontSize);
            LoadAlbum();
        }

        /// <summary>
        /// Remove the downloaded album and its thumbnail.
        /// </summary>
        private static void ClearDownloadedAlbum()
        {
            // The thumbnail file is deleted only if its recorded path is non-empty and the file
            // still exists.
            string thumbnailPath = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.RecentFiles);
            if (!string.IsNullOrEmpty(thumbnailPath))
            {
                if (File.Exists(thumbnailPath))
                {
                    File.Delete(thumbnailPath);
                }
            }

            // Clears title, description and thumbnail path but keeps the token under Enabled.
            // These changes are not saved here; callers such as ApplyAlbumInfo save later.
            GalriLix.SettingsStore.SetString(GalriLix.SettingKey.WindowSize, "");
            GalriLix.SettingsStore.SetString(GalriLix.SettingKey.LastOpened, "");
            GalriLix.SettingsStore.SetString(GalriLix.SettingKey.RecentFiles, "");
            // Reloads so album matches the cleared store: Path and Description become empty and
            // Thumbnail is reset.
            LoadAlbum();
        }

        /// <summary>
        /// Load album from settings.
        /// </summary>
        private static void LoadAlbum()
        {
            // Resets first so a missing thumbnail file does not leave the previous image behind.
            album.Reset();
            album.Path = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.WindowSize);
            album.Description = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.LastOpened);
            album.Caption = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.Enabled);
            // The thumbnail is loaded only when a title is stored and the thumbnail file exists.
            if (!string.IsNullOrEmpty(album.Path))
            {
                string thumbnailPath = GalriLix.SettingsStore.GetString(GalriLix.SettingKey.RecentFiles);
                if (File.Exists(thumbnailPath))
                {
                    // The image is copied into a new Bitmap and the loaded Image disposed, because
                    // Image.FromFile keeps the file locked until disposal. This lets
                    // ClearDownloadedAlbum delete it later.
                    System.Drawing.Image image = System.Drawing.Image.FromFile(thumbnailPath);
                    album.Thumbnail = new System.Drawing.Bitmap(image);
                    image.Dispose();
                }
            }
        }

        /// <summary>
        /// Load template text.
        /// </summary>
        private static void LoadTemplate()
        {
            try
            {
                // The template lives beside the executable.
                templateText = File.ReadAllText(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + templateFileName);
            }
            catch (Exception ex)
            {
                GalriLix.CacheManager.LogException(ResourceStrings.LookupString(17879), ex);
                // Any read failure is logged and a built-in text is used, so TemplateText is never
                // left null once this has run.
                templateText = ResourceStrings.LookupString(17897);
            }
        }

        /// <summary>
        /// Check installation and default folders.
        /// </summary>
        private static void CheckInstallation()
        {
            string missing = ""; /* missing paths */
            GalriLix.CacheManager.CleanOldVersions();
            // The input folder is replaced only while it still equals its default value from
            // defaultSettings; a folder the user chose is kept.
            if (GalriLix.SettingsStore.GetString(GalriLix.SettingKey.InputFolder) == ResourceStrings.LookupString(17669))
            {
                GalriLix.SettingsStore.SetString(GalriLix.SettingKey.InputFolder, AlbumStorage.DesktopPath);
                GalriLix.SettingsStore.Save();
            }

            // Checks for a companion file named by appending a looked-up suffix to the executable
            // path.
            if (!File.Exists(Application.ExecutablePath + ResourceStrings.LookupString(17724)))
            {
                missing = missing + ResourceStrings.LookupString(17716) + Application.ExecutablePath + ResourceStrings.LookupString(17787);
            }

            if (!string.IsNullOrEmpty(missing))
            {
                // Missing paths are collected into one message and thrown together. Main catches
                // the exception, so the form is not shown.
                throw new System.ArgumentException(ResourceStrings.LookupString(17776) + missing);
            }
        }

        /// <summary>
        /// Center main form when no position is stored.
        /// </summary>
        private static void CenterMainWindow()
        {
            Rectangle workingArea = default;
            int left = default;
            int top = default;
            // The stored window position lives under the Theme key and its size under the Language
            // key.
            Point location = GalriLix.SettingsStore.GetPoint(GalriLix.SettingKey.Theme);
            // Positions with X at or below -32000, or exactly -1234, are replaced by a centred
            // one; any other stored point is kept.
            if (location.X <= -32000 || location.X == -1234)
            {
                Size size = GalriLix.SettingsStore.GetSize(GalriLix.SettingKey.Language);
                workingArea = SystemInformation.WorkingArea;
                // Centres using the working area's width and height. An area 1920 wide and a form
                // 800 wide gives left = 960 - 400 = 560; the same is done for top.
                left = workingArea.Width / 2 - size.Width / 2;
                top = workingArea.Height / 2 - size.Height / 2;
                GalriLix.SettingsStore.SetPoint(GalriLix.SettingKey.Theme, new Point(left, top));
                GalriLix.SettingsStore.Save();
            }
        }

        /// <summary>
        /// Refresh the paste state periodically.
        /// </summary>
        /// <param name="state">Unused.</param>
        private static void OnTimerTick(object state)
        {
            // Runs on a thread-pool thread every second once Main has started the timer, and does
            // nothing until the form exists.
            if (mainForm != null)
            {
                if (mainForm.IsLocked)
                {
                    if (mainForm.Visible)
                    {
                        if (mainForm.WindowState != FormWindowState.Minimized)
                        {
                            // BeginInvoke queues the update on the UI thread without waiting, so a
                            // busy form never blocks the timer thread.
                            mainForm.BeginInvoke(new MethodInvoker(mainForm.UpdatePasteState));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Watch for incoming arguments from other instances.
        /// </summary>
        internal static void StartWatcher()
        {
            // Watches the cache folder only for files matching the hand-over name pattern from
            // AlbumStorage.
            watcher = new System.IO.FileSystemWatcher(AlbumStorage.GetFolderPath(FolderKind.Cache), AlbumStorage.GetPrefixedFileName(FileKind.HandOver));
            watcher.Created += new FileSystemEventHandler(OnWatcherCreated);
            // Events are raised on a background thread, which is why OnWatcherCreated marshals to
            // the form with Invoke.
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Process incoming arguments.
        /// </summary>
        /// <param name="sender">File watcher.</param>
        /// <param name="e">event data</param>
        private static void OnWatcherCreated(object sender, FileSystemEventArgs e)
        {
            // Hand-over files are ignored while SkipSave is false.
            if (mainForm.SkipSave)
            {
                if (e.ChangeType == System.IO.WatcherChangeTypes.Created)
                {
                    // Returns true only when paths were queued; an activation request or an
                    // unusable first path queues nothing.
                    if (ReadPendingArguments())
                    {
                        // The paths are taken and cleared under pendingLock, so paths that another
                        // hand-over queues meanwhile are neither lost nor opened twice.
                        string[] paths;
                        lock (pendingLock)
                        {
                            paths = pendingPaths.ToArray();
                            pendingPaths.Clear();
                        }
                        // Runs OpenPaths on the UI thread and waits for it to finish before the
                        // watcher thread returns.
                        mainForm.Invoke(new MainForm.PhotoFilesHandler(mainForm.OpenPaths), new object[] { paths });
                    }
                }
            }
        }

        /// <summary>
        /// Read the arguments passed by another instance.
        /// </summary>
        /// <returns>Are paths queued</returns>
        private static bool ReadPendingArguments()
        {
            string[] lines = null; /* local IPC event file */
            bool holdsMutex = false;
            bool queued = false;
            try
            {
                if (mutex != null)
                {
                    // Waits at most one second. If the sender still holds the mutex, this event is
                    // skipped and its file is not read.
                    if (mutex.WaitOne(1000, false))
                    {
                        holdsMutex = true;
                        // Reading under the mutex keeps it from overlapping a sender writing the
                        // file in SendToRunningInstance.
                        lines = AlbumStorage.ReadCacheLines();
                        if (lines != null)
                        {
                            if (lines.GetLength(0) > 0)
                            {
                                // Only the first line is tested. An activation file raises the
                                // window and queues nothing, so the method returns false.
                                if (lines[0] == activateArgument)
                                {
                                    mainForm.BringWindowToFront();
                                }
                                else
                                {
                                    // Calls QueuePaths while the mutex is still held; QueuePaths
                                    // takes pendingLock inside that.
                                    queued = QueuePaths(lines);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the mutex on every path once it was taken, including when reading the
                // lines throws.
                if (holdsMutex)
                {
                    mutex.ReleaseMutex();
                }
            }

            return queued;
        }

        /// <summary>
        /// Queue the passed paths if they point to something usable.
        /// </summary>
        /// <param name="paths">passed arguments</param>
        /// <returns>Are paths queued.</returns>
        private static bool QueuePaths(string[] paths)
        {
            string target = default;
            bool queued = default;
            object lockObject = default;
            bool lockTaken = false;
            bool result;
            try
            {
                // Takes the same lock that OnWatcherCreated uses to copy and clear pendingPaths.
                Monitor.Enter(lockObject = pendingLock, ref lockTaken);
                // paths[0] is safe here because ReadPendingArguments only calls this with at least
                // one line.
                target = AlbumStorage.EnsureTrailingSeparator(paths[0]);
                queued = false;
                // When the first entry contains a looked-up marker and a second entry exists, the
                // second entry becomes the path to test.
                if (target.Contains(ResourceStrings.LookupString(17762)) && paths.GetLength(0) > 1)
                {
                    target = AlbumStorage.EnsureTrailingSeparator(paths[1]);
                }

                // Queues when the tested path exists as a folder or a file, or contains a second
                // looked-up marker.
                if (Directory.Exists(target) || File.Exists(target) || target.Contains(ResourceStrings.LookupString(18075)))
                {
                    // The whole array is queued, including any first entry that was skipped over.
                    pendingPaths.AddRange(paths);
                    queued = true;
                }

                result = queued;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the informational version string.
        /// </summary>
        private static string AssemblyVersionText
        {
            get
            {
                object[] attributes = default;
                System.Reflection.AssemblyInformationalVersionAttribute attribute = default;
                string version = "";
                // Reads the informational version attribute of the executing assembly, without
                // inherited attributes.
                attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                // Returns an empty string when the attribute is absent or its value is empty.
                if (attributes.Length > 0)
                {
                    attribute = (AssemblyInformationalVersionAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(attribute.InformationalVersion))
                    {
                        version = attribute.InformationalVersion;
                    }
                }

                return version;
            }
        }
    }
}
