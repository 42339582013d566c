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
        
        private static WebClient webClient;

        
        private static AsyncCompletedEventHandler versionHandler;

        
        private static Uri versionUri;

        
        private static string versionFile;

        
        private static string updateFile;

        
        private static string folder;

        
        private static string baseName;

        
        private static string currentVersion;

        
        private static string newVersion;

        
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
        internal static bool WaitBeforeRetry(int waittime)
        {
            int num = 100;
            bool flag = false;
            while (busy)
            {
                Thread.Sleep(num);
                waittime -= num;
                if (waittime < 0)
                {
                    flag = true;
                    break;
                }
            }

            return !flag;
        }

        
        internal static bool StartDownload()
        {
            bool result = false;
            if (configured)
            {
                if (webClient == null)
                {
                    webClient = new WebClient();
                }

                versionHandler = new AsyncCompletedEventHandler(OnVersionInfoDownloaded);
                webClient.DownloadFileCompleted += versionHandler;
                if (File.Exists(versionFile))
                {
                    File.Delete(versionFile);
                }

                busy = true;
                webClient.DownloadFileAsync(versionUri, versionFile);
                result = true;
            }

            return result;
        }

        
        private static void OnVersionInfoDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            string tempStr = null;
            bool tempBool = false;
            if (File.Exists(versionFile))
            {
                string tempStr2 = File.ReadAllText(versionFile);
                if (!string.IsNullOrEmpty(tempStr2) && PhotoService.HasSuccessStatus(tempStr2))
                {
                    newVersion = PhotoService.ExtractTagContent(tempStr2, ResourceStrings.LookupString(6191));
                    if (IsNewerVersion(newVersion))
                    {
                        tempStr = PhotoService.ExtractTagContent(tempStr2, ResourceStrings.LookupString(6235));
                        tempBool = true;
                        DownloadUpdate(tempStr);
                    }
                }

                File.Delete(versionFile);
            }

            if (!tempBool)
            {
                busy = false;
            }
        }

        
        internal static void CleanupOldFiles()
        {
            foreach (string text2 in Directory.GetFiles(folder, ResourceStrings.LookupString(6230), SearchOption.TopDirectoryOnly))
            {
                File.Delete(text2);
            }
        }

        /// <summary>
        /// Compares the given version with the current one, part by part, and returns true when it is higher.
        /// </summary>
        /// <param name="codestr"></param>
        /// <returns></returns>
        internal static bool IsNewerVersion(string codestr)
        {
            bool result = false;
            
            if (!string.IsNullOrEmpty(codestr))
            {
                string[] array = new string[4];
                array[0] = ResourceStrings.LookupString(6216);
                array[1] = ResourceStrings.LookupString(6216);
                array[2] = ResourceStrings.LookupString(6216);
                array[3] = ResourceStrings.LookupString(6216);
                string[] array3 = currentVersion.Split(new char[]
				{
					'.'
				});
                string[] array2 = codestr.Split(new char[]
				{
					'.'
				});
                int num = Math.Min(array2.GetLength(0), 4);
                for (int i = 0; i < num; i++)
                {
                    array[i] = array2[i];
                }

                num = Math.Min(array3.GetLength(0), 4);
                for (int j = 0; j < num; j++)
                {
                    int newPart;
                    int currentPart;
                    if (int.TryParse(array[j], out newPart) && int.TryParse(array3[j], out currentPart))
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
                if (File.Exists(updateFile))
                {
                    OnUpdateDownloaded(null, null);
                    busy = false;
                }
                else
                {
                    CacheManager.WriteLogEntry(LogLevel.Info, string.Format(ResourceStrings.LookupString(6269), newVersion, updateFile));
                    webClient.DownloadFileCompleted -= versionHandler;
                    webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnUpdateDownloaded);
                    webClient.DownloadFileAsync(new Uri(url, UriKind.RelativeOrAbsolute), updateFile, url);
                }
            }
            catch (Exception ex)
            {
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
            string text = null;

            busy = false;
            string text2;
            if (e != null)
            {
                if (e.Error != null)
                {
                    text2 = e.UserState as string;
                    text = string.Format(ResourceStrings.LookupString(6622), text2);
                    CacheManager.LogException(text, e.Error);
                    return;
                }
            }

            if (File.Exists(updateFile))
            {
                FileInfo fileInfo = new FileInfo(updateFile);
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
            bool flag = false;
            string text = ResourceStrings.LookupString(6524);
            string text2 = null;
            if (Environment.OSVersion.Version.Major != 6)
            {
                text = "";
            }

            text2 = string.Format(ResourceStrings.LookupString(6807), version, text);
            if (Dialogs.ShowMessage(owner, text2, ResourceStrings.LookupString(6867) + version, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                flag = true;
            }
            else if (File.Exists(updateFile))
            {
                File.Delete(updateFile);
                CacheManager.WriteLogEntry(LogLevel.Info, ResourceStrings.LookupString(6859));
            }

            return flag;
        }

        
        internal static bool LaunchInstaller(string version)
        {
            string text = "";
            bool flag = false;
            if (CheckDownloadedFile(version))
            {
                updateFile = string.Format(ResourceStrings.LookupString(6222), folder, baseName, version.Replace(ResourceStrings.LookupString(6265), ResourceStrings.LookupString(6271)));
                try
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = updateFile;
                        process.StartInfo.Arguments = ResourceStrings.LookupString(6899);
                        flag = process.Start();
                    }
                }
                catch (Exception ex)
                {
                    text = ResourceStrings.LookupString(6881) + ex.Message;
                }
            }
            else
            {
                text = ResourceStrings.LookupString(6712);
                File.Delete(updateFile);
            }

            if (!string.IsNullOrEmpty(text))
            {
                CacheManager.WriteLogEntry(LogLevel.Warning, string.Format(ResourceStrings.LookupString(6735), text, updateFile));
            }

            return flag;
        }
    }
}
