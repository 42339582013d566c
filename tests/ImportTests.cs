using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GalriLix;
using Xunit;

namespace PritaVan.Tests
{
    /// <summary>
    /// Adding photos to the main window and the thumbnail grid they land in. Photos are real JPEG
    /// files named *.2374, the extension the placeholder of the hidden extension list (id 2374)
    /// accepts; their images cannot be loaded under the placeholders (id 5983), so tiles are blank.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// A renamed or missing field makes GetField return null and this throw, so such a change
        /// fails here.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Names are the prefix plus an index: prefix "p" with count 3 gives "p0", "p1" and "p2".
        /// </summary>
        private static string[] Photos(string folder, string prefix, int count) =>
            TestPhotos.Make(folder, 64, 48, Enumerable.Range(0, count).Select(i => prefix + i).ToArray());

        /// <summary>
        /// Answers the modal boxes and dialogs that open while the window works: message boxes are
        /// closed and their texts kept; a dialog is answered by the given action once it shows.
        /// </summary>
        internal static Timer Answer(List<string> messages, Func<bool> dialog = null)
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing inside the message loop
            // of a modal box or dialog; each tick polls again.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Boxes are recognised only by their type name. ToArray copies the list first
                // because Close changes OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToArray())
                {
                    // Both caption and body are kept, so a test can match text from either.
                    messages.Add(box.Text + " " + Private(box, box.GetType(), "msgbox_text"));
                    box.Close();
                }
                // The dialog action returns false until its controls are ready. Once it returns
                // true it is dropped, so a dialog is answered only once.
                if (dialog != null && dialog())
                {
                    dialog = null;
                }
            };
            timer.Start();
            // The caller owns the timer; disposing it, as the using blocks do, ends the polling.
            return timer;
        }

        private static object Private(object owner, Type type, string name) =>
            type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        [Fact]
        public void PhotosArriveFromTheCommandLineDialogsClipboardAndDrops()
        {
            using (var dir = new TempFolder())
            {
                string[] photos = Photos(dir.Path, "p", 6);
                File.Copy(photos[0], dir.File("refused.jpg"));
                ProgramRun.Run(new[] { photos[0], photos[1] }, form =>
                {
                    AlbumView view = form.PhotoView;
                    Assert.Equal(2, view.PhotoCount);
                    var messages = new List<string>();

                    // Ctrl+O: the open-files dialog, answered with two names in the last folder used.
                    SettingsStore.SetString(SettingKey.InputFolder, dir.Path);
                    var open = Field<OpenFileDialog>(form, "openFileDialog");
                    using (Answer(messages, () =>
                    {
                        var name = (ComboBox)Private(open, typeof(FileDialog), "fileNameComboBox");
                        // The name box exists before the dialog is shown; returning false leaves
                        // the answer to a later tick.
                        if (!name.Visible) return false;
                        // Two quoted names in one entry select both files from the folder the
                        // setting above points to.
                        name.Text = "\"p2.2374\" \"p3.2374\"";
                        ((Button)Private(open, typeof(FileDialog), "openSaveButton")).PerformClick();
                        return true;
                    }))
                    {
                        form.OpenPhotoFiles();
                    }
                    // Two photos came from the command line and two from the dialog.
                    Assert.Equal(4, view.PhotoCount);

                    // The folder browser (Mono's picks folders under the desktop), one photo inside.
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "pv-" + Guid.NewGuid().ToString("N"));
                    Photos(folder, "d", 1);
                    var browse = Field<FolderBrowserDialog>(form, "folderBrowserDialog");
                    using (Answer(messages, () =>
                    {
                        var tree = (Control)Private(browse, typeof(FolderBrowserDialog), "folderBrowserTreeView");
                        if (!tree.Visible) return false;
                        tree.GetType().GetProperty("SelectedPath").SetValue(tree, folder);
                        ((Button)Private(browse, typeof(FolderBrowserDialog), "okButton")).PerformClick();
                        return true;
                    }))
                    {
                        form.BrowseFolder();
                    }
                    // The folder is deleted before the assert so it is gone from the desktop even
                    // when the count is wrong.
                    Directory.Delete(folder, true);
                    Assert.Equal(5, view.PhotoCount);

                    // Ctrl+V: the clipboard's file-drop list.
                    Clipboard.SetFileDropList(new StringCollection { photos[4] });
                    form.PasteFiles();
                    Assert.Equal(6, view.PhotoCount);

                    // Files dropped on the view; the .jpg is not a photo under the placeholder list.
                    var drop = new DataObject(DataFormats.FileDrop, new[] { photos[5], dir.File("refused.jpg") });
                    // OnDragDrop is protected. Invoking it by reflection runs the view's drop
                    // handling without a real drag.
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(view.ThumbnailHost, new object[] { new DragEventArgs(drop, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy) });
                    // Only photos[5] is added. refused.jpg is skipped without a message, since
                    // messages is still empty below.
                    Assert.Equal(7, view.PhotoCount);
                    // The grid holds exactly one tile control per photo.
                    Assert.Equal(7, view.ItemsContainer.Controls.Count);
                    Assert.Empty(messages);
                });
            }
        }

        [Fact]
        public void GridShowsATilePerPhotoResizesWithTheSliderAndScrolls()
        {
            using (var dir = new TempFolder())
            {
                string[] photos = Photos(dir.Path, "g", 30);
                ProgramRun.Run(new string[0], form =>
                {
                    AlbumView view = form.PhotoView;
                    var ok = Field<Button>(form, "okButton");
                    // OK stays disabled while the view is empty.
                    Assert.False(ok.Enabled);
                    var paths = new StringCollection();
                    paths.AddRange(photos);
                    var messages = new List<string>();
                    using (Answer(messages))
                    {
                        // Any box the import opens is closed and recorded; the list must stay
                        // empty.
                        Assert.True(form.ImportPaths(paths));
                    }
                    Panel grid = view.ItemsContainer;
                    Assert.Equal(30, form.ViewPhotoCount);
                    Assert.Equal(30, grid.Controls.Count);
                    Assert.True(ok.Enabled);

                    // The size slider on the view's tool strip: a press far right widens every tile.
                    int width = view.ThumbnailWidth;
                    SliderControl slider = Field<SelectionHost>(view, "SizeSliderHost").Slider;
                    // The press is 10 pixels in from the slider's right end.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(slider, new object[] { new MouseEventArgs(MouseButtons.Left, 1, slider.Width - 10, 5, 0) });
                    Assert.True(view.ThumbnailWidth > width);
                    Assert.All(grid.Controls.Cast<Control>(), tile => Assert.Equal(view.ThumbnailWidth, tile.Width));
                    // A size change made with the slider can be undone.
                    Assert.True(form.HasUndo);

                    // The grid is now taller than the view: the scroll bar shows and the wheel moves it.
                    var bar = Field<ChannelScrollBar>(view, "scrollBar");
                    Assert.True(bar.Visible);
                    Assert.True(grid.Height > view.ThumbnailHost.Height);
                    typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, -2 * SystemInformation.MouseWheelScrollDelta) });
                    Assert.True(bar.Value > 0);
                    // The grid panel moves up by the scroll value, so its Top is the value
                    // negated.
                    Assert.Equal(-bar.Value, grid.Top);
                    Assert.Empty(messages);
                });
            }
        }

        [Fact]
        public void ImportStopsAtTheFiftyPhotoLimitWithAMessage()
        {
            using (var dir = new TempFolder())
            {
                // The photos go in a subfolder, so importing that one path brings five more than
                // the limit.
                Photos(dir.File("many"), "m", Program.MaxPhotoCount + 5);
                string[] more = Photos(dir.Path, "x", 1);
                ProgramRun.Run(new string[0], form =>
                {
                    var messages = new List<string>();
                    using (Answer(messages))
                    {
                        Assert.True(form.ImportPaths(new StringCollection { dir.File("many") }));
                        Assert.Equal(Program.MaxPhotoCount, form.ViewPhotoCount);
                        // Exactly one message reports the overflow, and it names the limit.
                        Assert.Single(messages);
                        Assert.Contains(Program.MaxPhotoCount.ToString(), messages[0]);

                        // A full view refuses any further photo, with a warning.
                        form.ReceiveArguments(more);
                        Assert.Equal(Program.MaxPhotoCount, form.ViewPhotoCount);
                        // The refused extra photo adds a second message.
                        Assert.Equal(2, messages.Count);
                    }
                    Assert.True(Field<Button>(form, "okButton").Enabled);
                });
            }
        }

        [Fact]
        public void GridHeightIsWholeRowsOfCellsUnderACap()
        {
            // 7 photos in 3 columns of 100 x 50 take 3 rows: half the padding above, 150 below.
            Assert.Equal(4 + 150, GridLayout.ComputeGridHeight(7, new Size(100, 50), 350, 8));
            // Columns holds what the last ComputeGridHeight call laid out, so it is read right
            // after each call.
            Assert.Equal(3, GridLayout.Columns);
            // Narrower than one cell still lays one column; no photos take only the padding.
            Assert.Equal(4 + 2 * 50, GridLayout.ComputeGridHeight(2, new Size(100, 50), 60, 8));
            Assert.Equal(1, GridLayout.Columns);
            Assert.Equal(4, GridLayout.ComputeGridHeight(0, new Size(100, 50), 350, 8));
            // Uncapped, 5000 photos in 3 columns would be 1667 rows × 50 + 4 = 83354. The cap
            // keeps it at 32000.
            Assert.Equal(32000, GridLayout.ComputeGridHeight(5000, new Size(100, 50), 350, 8));
        }

        [Fact]
        public void UploadFormFieldsAreNamedByTheServiceAndRebuiltPerPhoto()
        {
            // The photo list is empty. 600 and 70 are the values the unlicensed limits return.
            var worker = new UploadWorker(1, new ReadOnlyCollection<PhotoFile>(new PhotoFile[0]), 600, 70);
            var fields = Field<Dictionary<string, string>>(worker, "formFields");
            worker.BuildFormFields(new Dictionary<UploadPhotoArgument, string>
            {
                { UploadPhotoArgument.Filename, "p1" }, { UploadPhotoArgument.SizeBytes, "2048" },
                { UploadPhotoArgument.HeightPixels, "48" }, { UploadPhotoArgument.WidthPixels, "64" },
                { UploadPhotoArgument.Token, "t" },
            });
            // Values follow the enum's order, not the order given: Filename was given first but
            // comes last.
            Assert.Equal(new[] { "t", "64", "48", "2048", "p1" }, fields.Values);
            Assert.Equal(Enum.GetValues(typeof(UploadPhotoArgument)).Cast<UploadPhotoArgument>().Select(a => PhotoService.UploadFields[a]), fields.Keys);
            // Each call rebuilds the fields, so only the one argument given now remains.
            worker.BuildFormFields(new Dictionary<UploadPhotoArgument, string> { { UploadPhotoArgument.Filename, "p2" } });
            Assert.Equal(new Dictionary<string, string> { { PhotoService.UploadFields[UploadPhotoArgument.Filename], "p2" } }, fields);
        }
    }
}
