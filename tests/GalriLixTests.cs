using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GalriLix;
using Xunit;

namespace PritaVan.Tests
{
    public class SettingsStoreTests
    {
        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            using (var folder = new TempFolder())
            {
                string file = folder.File("settings");
                // SettingsStore is static, so it is reset before each Load; otherwise values from
                // an earlier test would answer the gets.
                Statics.Reset(typeof(SettingsStore));
                var defaults = new Dictionary<SettingKey, string> { { SettingKey.Theme, "1, 2" }, { SettingKey.Password, "0" }, { SettingKey.ShowHidden, "False" } };
                Assert.False(SettingsStore.Load(file, defaults, null));
                SettingsStore.SetPoint(SettingKey.Theme, new Point(30, 40));
                SettingsStore.SetInt(SettingKey.Password, 7);
                SettingsStore.SetBool(SettingKey.ShowHidden, true);
                SettingsStore.Save();

                Statics.Reset(typeof(SettingsStore));
                // Title is not in the saved file, so it takes this default; the saved keys keep
                // their saved values.
                var fresh = new Dictionary<SettingKey, string> { { SettingKey.Theme, "1, 2" }, { SettingKey.Password, "0" }, { SettingKey.ShowHidden, "False" }, { SettingKey.Title, "new" }, { SettingKey.InputFolder, "" } };
                Assert.True(SettingsStore.Load(file, fresh, null));
                Assert.Equal(new Point(30, 40), SettingsStore.GetPoint(SettingKey.Theme));
                Assert.Equal(7, SettingsStore.GetInt(SettingKey.Password));
                Assert.True(SettingsStore.GetBool(SettingKey.ShowHidden));
                Assert.Equal("new", SettingsStore.GetString(SettingKey.Title));

                // The input folder loses doubled separators and gains a trailing one; a share
                // path keeps the pair it starts with.
                string s = Path.DirectorySeparatorChar.ToString();
                SettingsStore.SetString(SettingKey.InputFolder, s + s + "server" + s + s + "photos");
                Assert.Equal(s + s + "server" + s + "photos" + s, SettingsStore.GetString(SettingKey.InputFolder));
            }
        }

        [Fact]
        public void UnreadableFileIsLeftAlone()
        {
            using (var folder = new TempFolder())
            {
                string file = folder.File("settings");
                File.WriteAllText(file, "not a settings file");
                Statics.Reset(typeof(SettingsStore));
                CacheManager.Configure(folder.Path, "log.txt");
                Assert.False(SettingsStore.Load(file, new Dictionary<SettingKey, string> { { SettingKey.Title, "x" } }, null));
                SettingsStore.SetString(SettingKey.Title, "y");
                SettingsStore.Save();
                // After a failed load the store keeps no new value, and Save leaves the unreadable
                // file as it was.
                Assert.Equal("", SettingsStore.GetString(SettingKey.Title));
                Assert.Equal("not a settings file", File.ReadAllText(file));
            }
        }
    }

    public class CacheManagerTests
    {
        /// <summary>
        /// Counts a log's entries by how often the marker "s.3884" occurs; a missing file counts as
        /// none.
        /// </summary>
        private static int Entries(string path) =>
            File.Exists(path) ? File.ReadAllText(path).Split(new[] { "s.3884" }, System.StringSplitOptions.None).Length - 1 : 0;

        [Fact]
        public void EntriesAreWrittenUpToTheConfiguredLevel()
        {
            using (var folder = new TempFolder())
            {
                CacheManager.Configure(folder.Path, "app.log");
                // An empty name gives a level that writes Critical and Warning entries but not
                // Advise ones.
                CacheManager.LevelName = "";
                CacheManager.WriteLogEntry(LogLevel.Critical, "start");
                CacheManager.WriteLogEntry(LogLevel.Warning, "warn");
                CacheManager.WriteLogEntry(LogLevel.Advise, "detail");
                Assert.Equal(2, Entries(CacheManager.CurrentFilePath));

                // The name "Diagnostic" is taken as the Advise level, as the name read back shows.
                CacheManager.LevelName = "Diagnostic";
                CacheManager.WriteLogEntry(LogLevel.Advise, "detail");
                Assert.Equal(3, Entries(CacheManager.CurrentFilePath));
                Assert.Equal("Advise", CacheManager.LevelName);

                CacheManager.Level = LogLevel.None;
                CacheManager.WriteLogEntry(LogLevel.Critical, "off");
                Assert.Equal(3, Entries(CacheManager.CurrentFilePath));
            }
        }

        [Fact]
        public void RotationMovesTheLogToItsBackup()
        {
            using (var folder = new TempFolder())
            {
                CacheManager.Configure(folder.Path, "app.log");
                CacheManager.Level = LogLevel.Normal;
                CacheManager.WriteLogEntry(LogLevel.Error, "one");
                CacheManager.RotateFile();
                Assert.False(File.Exists(CacheManager.CurrentFilePath));
                // The backup is named like the log with "s.4081" before its extension, and holds
                // the one entry written before rotating.
                Assert.Equal(1, Entries(folder.File("app" + "s.4081" + ".log")));
                CacheManager.WriteLogEntry(LogLevel.Error, "two");
                Assert.Equal(1, Entries(CacheManager.CurrentFilePath));

                // A log past the size limit is rotated at the size check that every hundredth
                // entry runs.
                File.WriteAllLines(CacheManager.CurrentFilePath, Enumerable.Repeat(new string('x', 99), 11000));
                // Any hundred consecutive entries include exactly one hundredth, so the check runs
                // once whatever the counter stood at.
                for (int i = 0; i < 100; i++)
                {
                    CacheManager.WriteLogEntry(LogLevel.Error, "more");
                }
                Assert.True(new FileInfo(CacheManager.CurrentFilePath).Length < 100000);
                // The folder goes with this test, so later tests must not write into it.
                CacheManager.Level = LogLevel.None;
            }
        }

        [Fact]
        public void CleaningOldVersionsKeepsOtherProductsOfTheCompany()
        {
            string data = Application.LocalUserAppDataPath;
            string product = data.Substring(0, data.IndexOf(Application.ProductName) + Application.ProductName.Length);
            string other = Path.Combine(Path.GetDirectoryName(product), "other product");
            Directory.CreateDirectory(other);
            CacheManager.CleanOldVersions();
            Assert.False(Directory.Exists(product));
            Assert.True(Directory.Exists(other));
            Directory.Delete(other);
        }
    }

    public class DImageTests
    {
        [Fact]
        public void JpegQualityIsReadFromThePhotoFile()
        {
            using (var folder = new TempFolder())
            using (var bitmap = new Bitmap(64, 48))
            {
                var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 30L);
                bitmap.Save(folder.File("low.2374"), DImage.FindEncoder(ImageFormat.Jpeg), parameters);
                // The quality is estimated from the saved file, not read from the encoder setting,
                // so two either side of 30 is allowed.
                Assert.InRange(DImage.EstimateJpegQuality(folder.File("low.2374")), 28, 32);
            }
        }
    }

    public class FileSorterTests
    {
        [Fact]
        public void DroppedFilesSortNewestFirstWithMissingOnesLast()
        {
            using (var folder = new TempFolder())
            {
                string[] photos = TestPhotos.Make(folder.Path, 8, 8, "old", "mid", "new");
                for (int i = 0; i < 3; i++)
                {
                    File.SetLastWriteTime(photos[i], new System.DateTime(2020, 1, 1).AddDays(i));
                }
                var paths = new StringCollection();
                paths.AddRange(new[] { photos[0], folder.File("gone1.2374"), photos[1], folder.File("gone2.2374"), photos[2] });
                StringCollection sorted = FileSorter.SortFiles(paths, true);
                // Only the first three are checked; the order of the two missing files is left
                // open.
                Assert.Equal(new[] { photos[2], photos[1], photos[0] }, sorted.Cast<string>().Take(3));
            }
        }
    }

    public class ShortcutTests
    {
        /// <summary>
        /// A shell link with a LinkInfo whose local base path is the target.
        /// </summary>
        private static byte[] ShellLink(string target)
        {
            var data = new List<byte>();
            var header = new byte[0x4C];
            header[0] = 0x4C;
            header[0x14] = 0x2;
            data.AddRange(header);
            byte[] path = Encoding.Default.GetBytes(target);
            int infoHeader = 0x1C;
            // The LinkInfo counts its 0x1C-byte head of seven 4-byte values, the path and two zero
            // bytes: a 20-byte path gives 50.
            int size = infoHeader + path.Length + 2;
            // The path starts right after the head, at offset 0x1C, and the last value points one
            // past its terminator, at the second zero byte.
            foreach (int value in new[] { size, infoHeader, 1, 0, infoHeader, 0, infoHeader + path.Length + 1 })
            {
                data.AddRange(System.BitConverter.GetBytes(value));
            }
            data.AddRange(path);
            data.Add(0);
            data.Add(0);
            return data.ToArray();
        }

        [Fact]
        public void ShortcutResolvesToItsTarget()
        {
            using (var folder = new TempFolder())
            {
                string target = folder.File("photo.2374");
                File.WriteAllText(target, "x");
                string link = folder.File("photo.lnk");
                File.WriteAllBytes(link, ShellLink(target));
                Assert.Equal(target, SharedHelpers.ResolveShortcutTarget(link));
            }
        }
    }
}
