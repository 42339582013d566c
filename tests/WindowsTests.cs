using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GalriLix;
using Xunit;

namespace PritaVan.Tests
{
    /// <summary>
    /// The help, settings, about and log windows, camera import and the hand-over of files from
    /// a second start.
    /// </summary>
    public class WindowsTests
    {
        /// <summary>
        /// Click calls a private handler with the owner as sender and empty args, so it only fits
        /// (object, EventArgs) handlers.
        /// </summary>
        private static void Click(object owner, string handler) =>
            owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner, EventArgs.Empty });

        /// <summary>
        /// The forms that open while the action runs, each closed once seen.
        /// </summary>
        private static List<Form> Opened(Action action)
        {
            var seen = new List<Form>();
            // Forms already open before the action are excluded, so only new ones count.
            var before = Application.OpenForms.Cast<Form>().ToList();
            // The timer ticks inside modal loops, so closing each new form lets a ShowDialog
            // inside the action return.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).Except(seen).ToArray())
                {
                    seen.Add(form);
                    form.Close();
                }
            };
            timer.Start();
            action();
            // Afterwards, messages are pumped for up to 20 × 50 ms, about one second, so modeless
            // windows can show. The wait ends early once one has been seen.
            for (int i = 0; i < 20 && seen.Count == 0; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            timer.Stop();
            return seen;
        }

        [Fact]
        public void MenuWindowsOpenFromTheMainWindow()
        {
            ProgramRun.Run(new string[0], form =>
            {
                // Single fails unless exactly one window opened.
                AboutDialog about = (AboutDialog)Opened(() => Click(form, "aboutMenuItem_Click")).Single();
                Assert.Equal(ResourceStrings.LookupString(13464) + Program.DataFolder, about.Text);
                Form settings = Opened(() => Click(form, "settingsMenuItem_Click")).Single();
                Assert.IsType<TextViewerForm>(settings);
                Assert.Contains(" " + Program.PageOffset + ".", string.Join("|", settings.Controls.Cast<Control>().Select(c => c.Text)));
            });
        }

        [Fact]
        public void LogOpensAsANewestFirstCopy()
        {
            using (var folder = new TempFolder())
            {
                // The log is moved to the temp folder; its copy is written beside it as app.csv.
                CacheManager.Configure(folder.Path, "app.log");
                // Entries start with "-------". A continuation line stays with its entry when the
                // order flips, so "  two, more" still follows "------- two".
                File.WriteAllLines(CacheManager.CurrentFilePath, new[] { "------- one", "------- two", "  two, more", "------- three" });
                Timer answer = ImportTests.Answer(new List<string>());
                CacheManager.OpenLogFile(null);
                answer.Stop();
                Assert.Equal(new[] { "------- three", "------- two", "  two, more", "------- one" }, File.ReadAllLines(folder.File("app.csv")));
            }
        }

        [Fact]
        public void WithoutACameraTheProgramSaysSoAndStaysUsable()
        {
            Environment.SetEnvironmentVariable("PRITAVAN_CAMERA", null);
            ProgramRun.Run(new string[0], form =>
            {
                var messages = new List<string>();
                Timer answer = ImportTests.Answer(messages);
                Assert.Empty(PhotoImporter.PickCameraFiles(form));
                // A device named by the switch argument, with and without a brace in it.
                form.OpenPaths(new[] { ResourceStrings.LookupString(23295), ResourceStrings.LookupString(23443) + "{1}", "e" });
                form.OpenPaths(new[] { ResourceStrings.LookupString(23295) + "{1}", "e" });
                answer.Stop();
                Assert.Contains(ResourceStrings.LookupString(5294), messages[0]);
                Assert.Equal(2, messages.Count(m => m.Contains(ResourceStrings.LookupString(23275))));
                // The window stays enabled after these failures.
                Assert.True(form.Enabled);
            });
        }

        [Fact]
        public void CameraTransferOfNoPicturesEndsItsProgressDialog()
        {
            using (var folder = new TempFolder())
            using (var owner = new Form())
            {
                var rescued = new List<Form>();
                // After 5 s, any progress dialog still open is force-closed, so a hang ends in
                // failed asserts instead of blocking. An empty rescued list means the dialog
                // closed itself.
                var rescue = new Timer { Interval = 5000 };
                rescue.Tick += (s, e) =>
                {
                    foreach (GalriLix.ProgressDialog dialog in Application.OpenForms.OfType<GalriLix.ProgressDialog>().ToArray())
                    {
                        rescued.Add(dialog);
                        dialog.ForceClose();
                    }
                };
                rescue.Start();
                var files = new System.Collections.Specialized.StringCollection();
                ScanService.TransferItemsWithProgress(owner, folder.Path, new WIA.Items(new WIA.Item[0]), ref files, 10);
                rescue.Stop();
                Assert.Empty(files);
                Assert.Empty(rescued);
            }
        }

        [Fact]
        public void CameraFilesKeepTheirNameWithOrWithoutTheSeparator()
        {
            using (var folder = new TempFolder())
            {
                string separator = ResourceStrings.LookupString(6265);
                string path = ScanService.BuildUniqueFilePath(folder.Path, "IMG_1", "2374");
                Assert.Equal(Path.Combine(folder.Path, "IMG_1") + separator + "2374", path);
                // Passing the extension with the separator already on it gives the same path.
                Assert.Equal(path, ScanService.BuildUniqueFilePath(folder.Path, "IMG_1", separator + "2374"));
            }
        }

        [Fact]
        public void HandedOverFilesAreReadOnceAndQueuedWhenTheyExist()
        {
            using (var folder = new TempFolder())
            {
                string handOver = Path.Combine(AlbumStorage.GetFolderPath(FolderKind.Cache), ResourceStrings.LookupString(22946));
                File.WriteAllLines(handOver, new[] { folder.Path, "/no/such/photo.2374" });
                string[] lines = AlbumStorage.ReadCacheLines();
                Assert.Equal(new[] { folder.Path, "/no/such/photo.2374" }, lines);
                // Reading removes the hand-over file, so the same lines are not read twice.
                Assert.False(File.Exists(handOver));
                MethodInfo queue = typeof(Program).GetMethod("QueuePaths", BindingFlags.Static | BindingFlags.NonPublic);
                var pending = (List<string>)typeof(Program).GetField("pendingPaths", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                // pendingPaths is static and shared across tests, so it is cleared before and
                // after use.
                pending.Clear();
                // A list in which no path exists is not queued.
                Assert.False((bool)queue.Invoke(null, new object[] { new[] { "/no/such/photo.2374" } }));
                // With one existing path in the list, the whole list is queued, the missing path
                // too.
                Assert.True((bool)queue.Invoke(null, new object[] { lines }));
                Assert.Equal(lines, pending);
                pending.Clear();
            }
        }

        [Fact]
        public void PathsHandedOverWhileEarlierOnesAreOpenedStayQueued()
        {
            using (var folder = new TempFolder())
            {
                string[] photos = TestPhotos.Make(folder.Path, 64, 48, "a", "b");
                ProgramRun.Run(new string[0], form =>
                {
                    string handOver = Path.Combine(AlbumStorage.GetFolderPath(FolderKind.Cache), ResourceStrings.LookupString(22946));
                    var pending = (List<string>)typeof(Program).GetField("pendingPaths", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                    MethodInfo created = typeof(Program).GetMethod("OnWatcherCreated", BindingFlags.Static | BindingFlags.NonPublic);
                    MethodInfo queue = typeof(Program).GetMethod("QueuePaths", BindingFlags.Static | BindingFlags.NonPublic);
                    pending.Clear();
                    File.WriteAllLines(handOver, new[] { photos[0] });
                    // The first hand-over's event waits for this window to open its photo; a
                    // second one queues its photo meanwhile.
                    var first = new System.Threading.Thread(() => created.Invoke(null, new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Created, Path.GetDirectoryName(handOver), Path.GetFileName(handOver)) }));
                    first.Start();
                    // Wait until the handler has taken the file and is blocked, so the second
                    // queue call lands during that wait.
                    while (File.Exists(handOver) || (first.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0) { System.Threading.Thread.Sleep(20); }
                    Assert.True((bool)queue.Invoke(null, new object[] { new[] { photos[1] } }));
                    // Messages are pumped instead of calling Join, since the handler waits on work
                    // this window does on this thread.
                    while (first.IsAlive) { Application.DoEvents(); }
                    Assert.Equal(1, form.ViewPhotoCount);
                    // The second photo stays queued and is not opened.
                    Assert.Equal(new[] { photos[1] }, pending);
                    pending.Clear();
                });
            }
        }
    }
}
