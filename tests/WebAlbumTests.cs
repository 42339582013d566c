using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace PritaVan.Tests
{
    public class WebAlbumTests
    {
        [Fact]
        public void LicenceFactorAndUnlicensedUploadLimits()
        {
            // The text maps "100" to 1 and "1095" to 5, and true doubles each result: 2 and 10.
            Assert.Equal(1, Program.ComputeFactor(false, "100"));
            Assert.Equal(2, Program.ComputeFactor(true, "100"));
            Assert.Equal(5, Program.ComputeFactor(false, "1095"));
            Assert.Equal(10, Program.ComputeFactor(true, "1095"));
            // Tests run unlicensed, so the limits read here are the unlicensed ones.
            Assert.False(Program.IsLicensed);
            Assert.Equal(600, Program.GetPrimaryLimit());
            Assert.Equal(70, Program.GetSecondaryLimit());
        }

        [Fact]
        public void SavedAlbumEntryReadsBack()
        {
            // The caption contains " = ", which must come back unchanged.
            var settings = new AlbumOptions { Caption = "Holiday = sea", Position = 100, Key = "a17", Author = "me" };
            // Success is asserted as an empty string returned.
            Assert.Equal("", CacheStore.SaveEntry(settings));
            var files = System.IO.Directory.GetFiles(AlbumStorage.GetFolderPath(FolderKind.AlbumIndex));
            var entry = new Dictionary<EntryField, string>();
            // The index file is chosen among all files in the folder by the ending of its name.
            Assert.True(CacheStore.TryLoadIndex(Array.Find(files, f => f.EndsWith(AlbumStorage.GetFileName(FileKind.AlbumIndex))), ref entry));
            Assert.Equal("Holiday = sea", entry[EntryField.Name]);
            Assert.Equal("100", entry[EntryField.Count]);
            Assert.Equal("a17", entry[EntryField.Url]);
            Assert.Equal("me", entry[EntryField.Author]);
            // A flag never set reads back as an empty string.
            Assert.Equal("", entry[EntryField.Flag]);
            entry[EntryField.Expires] = "2030-01-02T03:04:05Z";
            Assert.Equal("", CacheStore.SaveIndex(entry));
            var again = new Dictionary<EntryField, string>();
            // Source holds the path the entry was loaded from, so this reloads the same file.
            Assert.True(CacheStore.TryLoadIndex(entry[EntryField.Source], ref again));
            Assert.Equal("2030-01-02T03:04:05Z", again[EntryField.Expires]);
            // The index files are removed so later runs only find their own.
            foreach (string file in files) { System.IO.File.Delete(file); }
        }

        [Fact]
        public void AlbumNameKeepsOnlyAllowedCharacters()
        {
            var album = new AlbumItemList();
            // "/" is dropped, so "Holiday/sea" becomes "Holidaysea".
            album.ConfigureSettings("Holiday/sea", 5);
            Assert.Equal("Holidaysea", album.Settings.Caption);
        }

        [Fact]
        public void AlbumListSortsByDateAndFlipsOrder()
        {
            var grid = new DataGridView();
            for (int i = 0; i < 6; i++) { grid.Columns.Add("c" + i, "c" + i); }
            grid.Rows.Add("b", "", "", "2024-05-01", "", "");
            grid.Rows.Add("a", "", "", "2023-12-24", "", "");
            // Sort orders are static per column. Resetting them makes the first sort on column 3
            // put the later date first and the second sort flip that.
            AlbumForm.ColumnSorter.ResetSortOrders(6);
            var rows = new List<DataGridViewRow> { grid.Rows[0], grid.Rows[1] };
            rows.Sort(new AlbumForm.ColumnSorter(3).Compare);
            Assert.Equal("b", rows[0].Cells[0].Value);
            rows.Sort(new AlbumForm.ColumnSorter(3).Compare);
            Assert.Equal("a", rows[0].Cells[0].Value);
            // Column 0 keeps its own order, so its first sort also starts descending: "b" before
            // "a".
            rows.Sort(new AlbumForm.ColumnSorter(0).Compare);
            Assert.Equal("b", rows[0].Cells[0].Value);
        }

        [Fact]
        public void TrialAlbumExtendsOnlyWithinSixMonthsOfExpiry()
        {
            // The method is private and static, so it is called by reflection. Its second argument
            // is by-ref, and Invoke writes the result back into the array.
            MethodInfo check = typeof(AlbumForm).GetMethod("CheckTrialExpiry", BindingFlags.Static | BindingFlags.NonPublic);
            Func<string, object[]> args = expires => new object[] { new Dictionary<EntryField, string> { { EntryField.Expires, expires } }, false };
            // Two months to expiry is inside the six-month window, eight months is outside it.
            object[] soon = args(DateTime.UtcNow.AddMonths(2).ToString("yyyy-MM-ddTHH:mm:ssZ"));
            object[] late = args(DateTime.UtcNow.AddMonths(8).ToString("yyyy-MM-ddTHH:mm:ssZ"));
            object[] bad = args("never");
            Assert.True((bool)check.Invoke(null, soon));
            Assert.False((bool)check.Invoke(null, late));
            check.Invoke(null, bad);
            // An unparsable expiry sets the by-ref flag.
            Assert.True((bool)bad[1]);
        }

        /// <summary>An ASCII tag as a photo's file gives it; PropertyItem has no public constructor.</summary>
        private static PropertyItem Tag(int id, string text)
        {
            // In EXIF, type 2 is ASCII. The value carries a terminating NUL, and Len counts it.
            var item = (PropertyItem)Activator.CreateInstance(typeof(PropertyItem), true);
            item.Id = id;
            item.Type = 2;
            item.Value = Encoding.ASCII.GetBytes(text + "\0");
            item.Len = item.Value.Length;
            return item;
        }

        [Fact]
        public void UploadedPictureKeepsTheListedTagsAndNamesTheProgramAsSoftware()
        {
            using (var folder = new TempFolder())
            {
                string path = TestPhotos.Make(folder.Path, 64, 48, "p1")[0];
                var photo = new PhotoFile(path, null);
                // The Software tag is expected to hold DataFolder plus a NUL terminator.
                byte[] annotation = Encoding.ASCII.GetBytes(Program.DataFolder + "\0");
                // The tags TryLoad would read from the file (its loader fails on hidden id 5983),
                // then the picture as GetImageStream makes it for a photo within the size limit.
                Func<PropertyItem[], Image> export = items =>
                {
                    // The tags are set straight into the field, bypassing the file loader.
                    typeof(PhotoFile).GetField("_PropertyItems", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(photo, items);
                    using (var original = new Bitmap(path))
                    {
                        Image resized = GalriLix.SharedHelpers.ResizeImage(original, new Size(600, 450));
                        photo.WritePropertyItems(resized);
                        return resized;
                    }
                };
                PropertyItem date = Tag(306, "2020:01:02 03:04:05");
                using (Image image = export(new[] { date, Tag(305, "camera"), Tag(271, "maker") }))
                {
                    // EXIF tag 305 is Software. Its "camera" value is replaced by the program's
                    // text, while 306 (DateTime) is copied as it was.
                    Assert.Equal(annotation, image.GetPropertyItem(305).Value);
                    Assert.Equal(date.Value, image.GetPropertyItem(306).Value);
                    // The caller's tag item keeps its id after the write.
                    Assert.Equal(306, date.Id);
                    Assert.Equal(120d, photo.Resolution);
                    Assert.Equal(PhotoFile.ComputeDataSize(image.PropertyItems), photo.DataSize);
                }
                // Without a Software tag the first tag carries one; without any tag none is written.
                using (Image image = export(new[] { Tag(271, "maker") }))
                {
                    Assert.Equal(annotation, image.GetPropertyItem(305).Value);
                }
                using (Image image = export(new PropertyItem[0]))
                {
                    Assert.Empty(image.PropertyItems);
                }
            }
        }
    }
}
