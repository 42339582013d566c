/*
 * Checks a server for a newer version of the program, downloads the matching installer into a
 * local folder and later starts it. Configure must run first, since StartDownload does nothing
 * until it has. StartDownload fetches a version reply to a file, and OnVersionInfoDownloaded
 * parses it and, when the version is higher, hands the installer address to DownloadUpdate, whose
 * completion handler checks the file's size. The static busy flag spans this whole chain, so
 * WaitForDownload can poll it. The shared updateFile path is rebuilt by DownloadUpdate,
 * CheckDownloadedFile and LaunchInstaller and is read by PromptUserToInstall.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Net.Security;


/// <summary>
/// Checks the server for a newer program version, downloads its installer and starts it.
/// </summary>



namespace GalriLix
{
    internal static class UpdateManager
    {
        
        /// <summary>
        /// One client serves both the version download and the installer download, so the
        /// completion handler is swapped between them instead of a second client being made.
        /// </summary>
        private static WebClient webClient;

        
        /// <summary>
        /// Kept so DownloadUpdate can detach the version handler before attaching the installer
        /// handler on the same client.
        /// </summary>
        private static AsyncCompletedEventHandler versionHandler;

        
        private static Uri versionUri;

        
        private static string versionFile;

        
        /// <summary>
        /// Installer path, last set by whichever of DownloadUpdate, CheckDownloadedFile or
        /// LaunchInstaller ran most recently; PromptUserToInstall deletes whatever it points to.
        /// </summary>
        private static string updateFile;

        
        private static string folder;

        
        private static string baseName;

        
        private static string currentVersion;

        
        private static string newVersion;

        
        /// <summary>
        /// True from the start of the version download until the installer step finishes, fails or
        /// is skipped.
        /// </summary>
        private static bool busy;

        
        private static bool configured;

        /// <summary>
        /// Setup to download version information from the server.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="webURL"></param>
        /// <param name="version"></param>
        /// <param name="dir"></param>
        internal static void Configure(string name, Uri webURL, string version, string dir)
        {
            // The version file path is built by plain concatenation, so dir must already end with
            // a path separator.
            baseName = name + ResourceStrings.LookupString(6203);
            versionUri = webURL;
            currentVersion = version;
            folder = dir;
            versionFile = folder + baseName + ResourceStrings.LookupString(6195);
            configured = true;
        }

        /// <summary>
        /// Waits at most the given time for a running download to finish.
        /// </summary>
        /// <returns></returns>
        internal static bool WaitForDownload(int waittime)
        {
            // Polls busy every 100 ms. With waittime 250 and busy never clearing, the budget goes
            // 150, 50, -50 and the method returns false after about 300 ms. If busy is already
            // false, it returns true at once.
            int interval = 100;
            bool timedOut = false;
            while (busy)
            {
                Thread.Sleep(interval);
                waittime -= interval;
                if (waittime < 0)
                {
                    timedOut = true;
                    break;
                }
            }

            return !timedOut;
        }

        
        internal static bool StartDownload()
        {
            bool result = false;
            if (configured)
            {
                // The client is created once and reused on later calls.
                if (webClient == null)
                {
                    webClient = new WebClient();
                }

                versionHandler = new AsyncCompletedEventHandler(OnVersionInfoDownloaded);
                webClient.DownloadFileCompleted += versionHandler;
                // Any old reply is removed first, so a file that exists in the completion handler
                // comes from this download.
                if (File.Exists(versionFile))
                {
                    File.Delete(versionFile);
                }

                // Set before the async call so a waiter cannot see false between the start and the
                // completion.
                busy = true;
                webClient.DownloadFileAsync(versionUri, versionFile);
                result = true;
            }

            return result;
        }

        
        private static void OnVersionInfoDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            string installerUrl = null;
            bool downloading = false;
            // The reply is read from the file rather than from e, so a failed download that left
            // no file simply ends the chain.
            if (File.Exists(versionFile))
            {
                string reply = File.ReadAllText(versionFile);
                if (!string.IsNullOrEmpty(reply) && PhotoService.HasSuccessStatus(reply))
                {
                    newVersion = PhotoService.ExtractTagContent(reply, ResourceStrings.LookupString(6191));
                    // Compares against currentVersion from Configure. The installer address is
                    // read only when the offered version is higher.
                    if (IsNewerVersion(newVersion))
                    {
                        installerUrl = PhotoService.ExtractTagContent(reply, ResourceStrings.LookupString(6235));
                        downloading = true;
                        DownloadUpdate(installerUrl);
                    }
                }

                File.Delete(versionFile);
            }

            // When an installer download was started, busy stays true and the installer step
            // clears it.
            if (!downloading)
            {
                busy = false;
            }
        }

        
        internal static void CleanupOldFiles()
        {
            // Deletes every top-level file in the folder that matches the configured search
            // pattern; subfolders are not searched.
            foreach (string file in Directory.GetFiles(folder, ResourceStrings.LookupString(6230), SearchOption.TopDirectoryOnly))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Compares the given version with the current one, part by part, and returns true when it is higher.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        internal static bool IsNewerVersion(string version)
        {
            bool result = false;
            
            if (!string.IsNullOrEmpty(version))
            {
                // The offered version is padded to four parts with a default string, so a short
                // version such as "1.3" can still be indexed at every position the current version
                // has.
                string[] newParts = new string[4];
                newParts[0] = ResourceStrings.LookupString(6216);
                newParts[1] = ResourceStrings.LookupString(6216);
                newParts[2] = ResourceStrings.LookupString(6216);
                newParts[3] = ResourceStrings.LookupString(6216);
                string[] currentParts = currentVersion.Split(new char[]
				{
					'.'
				});
                string[] parts = version.Split(new char[]
				{
					'.'
				});
                int count = Math.Min(parts.GetLength(0), 4);
                for (int i = 0; i < count; i++)
                {
                    newParts[i] = parts[i];
                }

                count = Math.Min(currentParts.GetLength(0), 4);
                for (int j = 0; j < count; j++)
                {
                    int newPart;
                    int currentPart;
                    if (int.TryParse(newParts[j], out newPart) && int.TryParse(currentParts[j], out currentPart))
                    {
                        if (newPart > currentPart)
                        {
                            result = true;
                            break;
                        }

                        if (newPart < currentPart)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        
        internal static void DownloadUpdate(string url)
        {
            try
            {
                updateFile = string.Format(ResourceStrings.LookupString(6222), folder, baseName, newVersion.Replace(ResourceStrings.LookupString(6265), ResourceStrings.LookupString(6271)));
                // An installer already on disk is validated by calling the completion handler
                // directly, with null arguments, instead of downloading it again.
                if (File.Exists(updateFile))
                {
                    OnUpdateDownloaded(null, null);
                    busy = false;
                }
                else
                {
                    CacheManager.WriteLogEntry(LogLevel.Info, string.Format(ResourceStrings.LookupString(6269), newVersion, updateFile));
                    // The handlers are swapped so the installer's completion reaches
                    // OnUpdateDownloaded and not the version parser.
                    webClient.DownloadFileCompleted -= versionHandler;
                    webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnUpdateDownloaded);
                    // The url is passed as the user state so the error branch of
                    // OnUpdateDownloaded can name it in the log.
                    webClient.DownloadFileAsync(new Uri(url, UriKind.RelativeOrAbsolute), updateFile, url);
                }
            }
            catch (Exception ex)
            {
                // A partly written installer is removed, and busy is cleared so WaitForDownload
                // does not run until its time limit.
                if (File.Exists(updateFile))
                {
                    File.Delete(updateFile);
                }

                CacheManager.LogException(ResourceStrings.LookupString(6541) + baseName, ex);
                busy = false;
            }
        }

        
        private static void OnUpdateDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            string message = null;

            // Cleared first so waiters are released on every path, including the error return.
            busy = false;
            string url;
            // e is null when DownloadUpdate calls this directly for an existing file, so the error
            // check is skipped in that case.
            if (e != null)
            {
                if (e.Error != null)
                {
                    url = e.UserState as string;
                    message = string.Format(ResourceStrings.LookupString(6622), url);
                    CacheManager.LogException(message, e.Error);
                    return;
                }
            }

            if (File.Exists(updateFile))
            {
                FileInfo fileInfo = new FileInfo(updateFile);
                // A file of 500000 bytes or less is not treated as an installer and is deleted. A
                // larger file is accepted, and newVersion is saved in the settings under the
                // WindowPosition key.
                if (fileInfo.Length > 500000L)
                {
                    CacheManager.WriteLogEntry(LogLevel.Info, ResourceStrings.LookupString(6637) + updateFile);
                    SettingsStore.SetString(SettingKey.WindowPosition, newVersion);
                    SettingsStore.Save();
                }
                else
                {
                    CacheManager.WriteLogEntry(LogLevel.Warning, string.Format(ResourceStrings.LookupString(6409), updateFile));
                    File.Delete(updateFile);
                }
            }
        }

        
        internal static bool CheckDownloadedFile(string version)
        {
            bool result = false;
            // Sets updateFile as a side effect. An empty version returns false without logging and
            // leaves updateFile unchanged.
            if (!string.IsNullOrEmpty(version))
            {
                updateFile = string.Format(ResourceStrings.LookupString(6222), folder, baseName, version.Replace(ResourceStrings.LookupString(6265), ResourceStrings.LookupString(6271)));
                FileInfo fileInfo = new FileInfo(updateFile);
                if (fileInfo.Exists && fileInfo.Length > 500000L)
                {
                    result = true;
                }
                else
                {
                    CacheManager.WriteLogEntry(LogLevel.Error, string.Format(ResourceStrings.LookupString(6492), updateFile));
                }
            }

            return result;
        }

        
        internal static bool PromptUserToInstall(string version, Control owner)
        {
            bool install = false;
            string detail = ResourceStrings.LookupString(6524);
            string message = null;
            // The extra detail text is shown only when the OS major version is 6.
            if (Environment.OSVersion.Version.Major != 6)
            {
                detail = "";
            }

            message = string.Format(ResourceStrings.LookupString(6807), version, detail);
            if (Dialogs.ShowMessage(owner, message, ResourceStrings.LookupString(6867) + version, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                install = true;
            }
            else if (File.Exists(updateFile))
            {
                File.Delete(updateFile);
                CacheManager.WriteLogEntry(LogLevel.Info, ResourceStrings.LookupString(6859));
            }

            return install;
        }

        
        internal static bool LaunchInstaller(string version)
        {
            string error = "";
            bool started = false;
            if (CheckDownloadedFile(version))
            {
                // CheckDownloadedFile has already set updateFile to this same path from the same
                // version.
                updateFile = string.Format(ResourceStrings.LookupString(6222), folder, baseName, version.Replace(ResourceStrings.LookupString(6265), ResourceStrings.LookupString(6271)));
                try
                {
                    // Disposing the Process object releases only its handle; the started installer
                    // keeps running.
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = updateFile;
                        process.StartInfo.Arguments = ResourceStrings.LookupString(6899);
                        started = process.Start();
                    }
                }
                catch (Exception ex)
                {
                    error = ResourceStrings.LookupString(6881) + ex.Message;
                }
            }
            else
            {
                error = ResourceStrings.LookupString(6712);
                // A missing or undersized installer is deleted, so the next check downloads it
                // afresh.
                File.Delete(updateFile);
            }

            if (!string.IsNullOrEmpty(error))
            {
                CacheManager.WriteLogEntry(LogLevel.Warning, string.Format(ResourceStrings.LookupString(6735), error, updateFile));
            }

            return started;
        }
    }
}
