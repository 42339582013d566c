using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GalriLix;
using Xunit;

namespace PritaVan.Tests
{
    /// <summary>
    /// Runs the program's own Main on a UI thread of its own, as a start does.
    /// </summary>
    internal static class ProgramRun
    {
        internal static string SettingsPath =>
            AlbumStorage.GetFolderPath(FolderKind.Settings) + ResourceStrings.LookupString(18378);

        /// <summary>
        /// Deletes the settings file, as a first start finds none. The program's default settings
        /// are laid afresh too: with no file, SettingsStore keeps and changes the defaults themselves.
        /// </summary>
        internal static void FirstStart()
        {
            File.Delete(SettingsPath);
            Statics.Reset(typeof(SettingsStore));
            Statics.Reset(typeof(Program));
        }

        /// <summary>
        /// Starts Main with the arguments, runs the action on the UI thread once the main window
        /// is shown, then closes it and waits for Main to end. A next start keeps the settings
        /// file the last run saved on closing.
        /// </summary>
        internal static void Run(string[] args, Action<MainForm> action, bool nextStart = false)
        {
            if (nextStart) { Statics.Reset(typeof(SettingsStore)); } else { FirstStart(); }
            Exception failure = null;
            Thread thread = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            DateTime end = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < end && (Program.MainForm == null || !Program.MainForm.IsHandleCreated || !Program.MainForm.Visible))
            {
                Thread.Sleep(100);
            }
            MainForm form = Program.MainForm;
            Assert.NotNull(form);
            Thread.Sleep(500);
            form.Invoke(new MethodInvoker(() =>
            {
                try { action(form); } catch (Exception ex) { failure = ex; }
                form.Close();
            }));
            Assert.True(thread.Join(30000));
            if (failure != null) { throw new Exception("in the main window", failure); }
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void ProgramStartsToItsMainWindowAndSavesOnClose()
        {
            string log = Path.Combine(AlbumStorage.GetFolderPath(FolderKind.g), ResourceStrings.LookupString(20704) + AlbumStorage.GetFileName(FileKind.Log));
            File.Delete(log);
            AlbumView view = null;
            ProgramRun.Run(new string[0], form =>
            {
                view = (AlbumView)typeof(MainForm).GetField("photoView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Assert.True(view.Visible);
                // The main window's default size, which App.config gives (id 18230).
                Assert.Equal(new Size(800, 600), form.Size);
                form.Location = new Point(120, 80);
            });
            Assert.NotNull(view);
            // At least the start-up and the shutdown entry.
            Assert.True(File.ReadAllText(log).Split(new[] { "s.3884" }, StringSplitOptions.None).Length > 2);
            Statics.Reset(typeof(SettingsStore));
            SettingsStore.Load(ProgramRun.SettingsPath, new Dictionary<SettingKey, string>(), null);
            Assert.Equal(new Point(120, 80), SettingsStore.GetPoint(SettingKey.Theme));
        }

        [Fact]
        public void ScrollBarClampsItsValueAndMovesTheView()
        {
            var bar = new ChannelScrollBar { Maximum = 500, ViewportSize = 100 };
            var seen = new List<int>();
            bar.Scroll += (s, e) => seen.Add(e.NewValue);
            bar.Value = 450;
            bar.Value = -20;
            bar.Value = 150;
            Assert.Equal(new[] { 400, 0, 150 }, seen);
            bar.Reset();
            Assert.Equal(0, bar.Value);
            Assert.Equal(0, bar.Maximum);
        }
    }
}
