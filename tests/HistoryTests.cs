using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GalriLix;
using Xunit;

namespace PritaVan.Tests
{
    /// <summary>
    /// Rotating, undo and redo, and the album saved on closing, through the main window. Photos
    /// are real JPEG files named *.2374 (the placeholder extension list, id 2374).
    /// </summary>
    public class HistoryTests
    {
        private static StringCollection MakePhotos(TempFolder folder, params string[] names)
        {
            var paths = new StringCollection();
            paths.AddRange(TestPhotos.Make(folder.Path, 640, 480, names));
            return paths;
        }

        /// <summary>
        /// GetField gives null for a wrong or renamed field, and the test then fails with a
        /// NullReferenceException.
        /// </summary>
        private static T Private<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>A key through the form's own key handling; its handlers are posted, so they are run.</summary>
        private static void Press(MainForm form, Keys keys)
        {
            // ProcessCmdKey takes the message by reference, so the arguments go through an object
            // array.
            object[] args = { new Message(), keys };
            typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            Application.DoEvents();
        }

        /// <summary>
        /// The image loader fails on hidden id 5983, so no tile gets its thumbnail and its buttons
        /// never show. The test gives the photo the thumbnail TryLoad would build from the file.
        /// </summary>
        private static ThumbnailPanel TileWithThumbnail(AlbumView view, int index)
        {
            var tile = (ThumbnailPanel)view.ItemsContainer.Controls[index];
            using (var picture = new Bitmap(tile.Item.FilePath))
            {
                tile.Item.WorkingImage = SharedHelpers.ResizeImage(picture, SharedHelpers.ScaleSize(PhotoFile.PreviewSizeLimit, SharedHelpers.AspectRatio(picture)));
            }
            Assert.True(tile.TryLoadImage(view.ThumbnailWidth));
            return tile;
        }

        private static void Click(ThumbnailPanel tile, string button)
        {
            // PerformClick does nothing on a button that cannot be selected, so the hidden buttons
            // are shown first.
            tile.ShowButtons();
            Private<Button>(tile, button).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void TileButtonsRotateAPhotoBothWays()
        {
            using (var folder = new TempFolder())
            {
                ProgramRun.Run(new string[0], form =>
                {
                    Assert.True(form.ImportPaths(MakePhotos(folder, "p1")));
                    ThumbnailPanel tile = TileWithThumbnail(form.PhotoView, 0);
                    PhotoFile photo = tile.Item;
                    Size size = photo.WorkingImage.Size;
                    // A quarter turn swaps width and height, so a wide thumbnail becomes a tall
                    // one.
                    var turned = new Size(size.Height, size.Width);

                    Click(tile, "_rotateButton");
                    Assert.Equal(90, photo.RotationAngle);
                    Assert.Equal(turned, photo.WorkingImage.Size);
                    // A rotated photo is marked to be sent again.
                    Assert.Equal(ItemState.Idle, photo.State);

                    Click(tile, "_rotateBackButton");
                    Assert.Equal(0, photo.RotationAngle);
                    Assert.Equal(size, photo.WorkingImage.Size);
                    // A second turn back from 0 wraps to 270, not -90.
                    Click(tile, "_rotateBackButton");
                    Assert.Equal(270, photo.RotationAngle);
                    Assert.Equal(turned, photo.WorkingImage.Size);
                    Assert.True(form.HasUndo);
                });
            }
        }

        [Fact]
        public void KeysAndToolStripButtonsUndoAndRedoEachKindOfStep()
        {
            using (var folder = new TempFolder())
            {
                ProgramRun.Run(new string[0], form =>
                {
                    AlbumView view = form.PhotoView;
                    var undoButton = Private<ToolStripButton>(view, "UndoButton");
                    var redoButton = Private<ToolStripButton>(view, "RedoButton");
                    form.ImportPaths(MakePhotos(folder, "p1", "p2"));
                    // Two imports make two Add steps, so one undo takes away only p3.
                    form.ImportPaths(MakePhotos(folder, "p3"));

                    // Add
                    Press(form, Keys.Control | Keys.Z);
                    Assert.Equal(2, view.PhotoCount);
                    Assert.Equal(2, view.ItemsContainer.Controls.Count);
                    Press(form, Keys.Control | Keys.Y);
                    Assert.Equal(3, view.PhotoCount);
                    Assert.Equal(3, view.ItemsContainer.Controls.Count);

                    // Select (all, Ctrl+A), by the tool strip buttons
                    Press(form, Keys.Control | Keys.A);
                    Assert.Equal(3, view.SelectedCount);
                    // Undoing the select-all goes back to no selection, the state before Ctrl+A.
                    undoButton.PerformClick();
                    Assert.Equal(0, view.SelectedCount);
                    redoButton.PerformClick();
                    Assert.Equal(3, view.SelectedCount);

                    // Rotate
                    ThumbnailPanel tile = TileWithThumbnail(view, 0);
                    Click(tile, "_rotateButton");
                    Press(form, Keys.Control | Keys.Z);
                    Assert.Equal(0, tile.Item.RotationAngle);
                    Press(form, Keys.Control | Keys.Y);
                    Assert.Equal(90, tile.Item.RotationAngle);

                    // Size: a click on the slider's track, then undo, a second click, undo
                    var slider = Private<SelectionHost>(view, "SizeSliderHost").Slider;
                    MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                    int start = view.ThumbnailWidth;
                    // A left click at x 100 on the track widens the thumbnails, and each tile
                    // follows.
                    mouseDown.Invoke(slider, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 5, 0) });
                    int wider = view.ThumbnailWidth;
                    Assert.True(wider > start);
                    Assert.Equal(wider, tile.Width);
                    Press(form, Keys.Control | Keys.Z);
                    Assert.Equal(start, tile.Width);
                    Press(form, Keys.Control | Keys.Y);
                    Assert.Equal(wider, tile.Width);
                    // Undo before the second click, so it starts from the start width; its undo
                    // must come back to that, not to the first click's width.
                    Press(form, Keys.Control | Keys.Z);
                    mouseDown.Invoke(slider, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 120, 5, 0) });
                    Press(form, Keys.Control | Keys.Z);
                    Assert.Equal(start, tile.Width);

                    // Remove, by the tile's remove button
                    PhotoFile removed = tile.Item;
                    Click(tile, "_removeButton");
                    Assert.Equal(2, view.PhotoCount);
                    Press(form, Keys.Control | Keys.Z);
                    Assert.Equal(3, view.PhotoCount);
                    // Undo puts the photo back in the album and its tile back in the container.
                    Assert.Contains(removed, view.Album.Items);
                    Assert.Equal(3, view.ItemsContainer.Controls.Count);
                    Press(form, Keys.Control | Keys.Y);
                    Assert.Equal(2, view.PhotoCount);
                    // Redoing the removal was the last step, so nothing is left to redo.
                    Assert.False(form.HasRedo);
                });
            }
        }

        [Fact]
        public void AlbumSavedOnClosingIsOfferedAtTheNextStart()
        {
            using (var folder = new TempFolder())
            {
                // Closing the window stores the album's text under the Title setting.
                ProgramRun.Run(new string[0], form => form.ImportPaths(MakePhotos(folder, "p1", "p2")));
                Statics.Reset(typeof(SettingsStore));
                // A fresh load with no defaults shows only what was written to the file.
                SettingsStore.Load(ProgramRun.SettingsPath, new Dictionary<SettingKey, string>(), null);
                string saved = SettingsStore.GetString(SettingKey.Title);
                Assert.Contains("Folder structure for Web Exhibition : 2", saved);
                Assert.Contains("<div id=\"d2\">", saved);

                // The saved text is neither XML nor complete under the placeholders (ids 22113 and
                // 2335), so restoring stops in AlbumView.TryLoad; the offer itself is made.
                var captions = new List<string>();
                Thread answer = MessageBoxes.Answer(DialogResult.Yes, captions);
                // Had the offer not been answered, the window would still be starting up here.
                ProgramRun.Run(new string[0], form => Assert.False(form.IsBusy), nextStart: true);
                answer.Join();
                // Exactly one box was shown: the offer to restore.
                Assert.Equal(new[] { ResourceStrings.LookupString(23217) }, captions);
            }
        }

        [Fact]
        public void RetryAfterAMissingPhotoOfTheSavedAlbumTakesEachPhotoOnce()
        {
            using (var folder = new TempFolder())
            {
                TestPhotos.Make(folder.Path, 64, 48, "p1");
                // The saved album's element names are the placeholders of their hidden ids.
                Func<int, string> n = ResourceStrings.LookupString;
                Func<string, string> photo = name => $"<{n(15323)}><{n(15309)}>{folder.Path}</{n(15309)}><{n(15355)}>{name}.2374</{n(15355)}></{n(15323)}>";
                // An album of p1 and p2 in the temp folder; p2 is not on disk yet, so loading asks
                // about it.
                string saved = $"<?xml version=\"1.0\"?><{n(14599)}><{n(14652)} {n(14690)}=\"2\"><{n(15281)}><{n(15265)}>a</{n(15265)}>{photo("p1")}{photo("p2")}</{n(15281)}></{n(14652)}></{n(14599)}>";
                ProgramRun.Run(new string[0], form =>
                {
                    SettingsStore.SetString(SettingKey.Title, saved);
                    // The missing photo is put in place before Retry is chosen.
                    var answer = new Thread(() =>
                    {
                        Form box = null;
                        // Checks every 20 ms for the first visible form other than the main
                        // window, taken to be the box about p2.
                        while (box == null) { Thread.Sleep(20); box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainForm) && f.Visible); }
                        TestPhotos.Make(folder.Path, 64, 48, "p2");
                        // The box belongs to the UI thread, so it is answered through Invoke;
                        // setting DialogResult closes a modal form.
                        box.Invoke(new MethodInvoker(() => box.DialogResult = DialogResult.Retry));
                    });
                    answer.Start();
                    var list = new List<PhotoFile>();
                    Assert.True(form.PhotoView.TryLoad(ref list));
                    answer.Join();
                    // Retry must not add p1 a second time: two photos, not three.
                    Assert.Equal(2, list.Count);
                    Assert.Equal(2, form.PhotoView.PhotoCount);
                });
            }
        }

        private static PhotoFile In(ItemState state)
        {
            var photo = new PhotoFile("x.2374", null);
            // Sending is reachable only from Queued, so the photo passes through Queued first.
            if (state == ItemState.Sending) { photo.State = ItemState.Queued; }
            photo.State = state;
            // Fails here if the table refuses the move into the wanted state.
            Assert.Equal(state, photo.State);
            return photo;
        }

        [Fact]
        public void PhotoStateMovesOnlyAsItsTableAllows()
        {
            Assert.False(In(ItemState.New).CanTransition(ItemState.Sending));
            Assert.False(In(ItemState.Sending).CanTransition(ItemState.Completed));
            Assert.False(In(ItemState.Pending).CanTransition(ItemState.Queued));
            // Every state but Idle itself may go to Idle, as a rotation asks (AlbumView.RotateItem).
            foreach (ItemState state in Enum.GetValues(typeof(ItemState)))
            {
                Assert.Equal(state != ItemState.Idle, In(state).CanTransition(ItemState.Idle));
            }
            // A refused move leaves the state; ClearPendingState and ResetState bypass the table.
            PhotoFile photo = In(ItemState.Completed);
            photo.State = ItemState.Queued;
            Assert.Equal(ItemState.Completed, photo.State);
            photo.ClearPendingState();
            Assert.Equal(ItemState.Completed, photo.State);
            photo.ResetState();
            Assert.Equal(ItemState.Idle, photo.State);
            photo = In(ItemState.Pending);
            photo.ClearPendingState();
            Assert.Equal(ItemState.Idle, photo.State);
        }

        private sealed class Step : UndoStep
        {
            private readonly List<string> log;
            private readonly string name;
            private readonly bool reversible;
            internal Step(List<string> log, string name, bool reversible = false) { this.log = log; this.name = name; this.reversible = reversible; }
            internal override bool HasItems => true;
            internal override bool IsReversible => reversible;
            /// <summary>
            /// Each undo pushes a step, so the test can show that pushes during a replay are
            /// dropped.
            /// </summary>
            internal override void Undo() { log.Add("-" + name); Program.MainForm.PushUndo(new Step(log, "again")); }
            internal override void Redo() { log.Add("+" + name); }
        }

        [Fact]
        public void HistoryGroupsStampedStepsAndIgnoresStepsPushedWhileReplaying()
        {
            using (var folder = new TempFolder())
            {
                ProgramRun.Run(new string[0], form =>
                {
                    // One photo stays in the album, so no step leaves it empty.
                    form.ImportPaths(MakePhotos(folder, "p1"));
                    form.ClearHistory();
                    form.ResetStamp();
                    var log = new List<string>();
                    form.PushUndo(new Step(log, "a", reversible: true));
                    // b and c share the next stamp, so one undo takes both, newest first.
                    form.NextStamp();
                    form.PushUndo(new Step(log, "b"));
                    form.PushUndo(new Step(log, "c"));
                    form.ResetStamp();
                    form.PushUndo(new MoveUndoStep(form.PhotoView, 100, 100));

                    // The first undo takes the b-c group, made of steps that are not reversible,
                    // and gives false; the reversible a gives true.
                    Assert.False(form.UndoStep());
                    Assert.Equal(new[] { "-c", "-b" }, log);
                    Assert.True(form.UndoStep());
                    Assert.Equal(new[] { "-c", "-b", "-a" }, log);
                    // The "again" steps pushed by each Undo were not recorded, or an undo would
                    // remain.
                    Assert.False(form.HasUndo);
                    Assert.True(form.RedoStep());
                    Assert.Equal("+a", log.Last());
                    Assert.True(form.HasRedo);
                    // A new step drops the redo history.
                    form.PushUndo(new Step(log, "d"));
                    Assert.False(form.HasRedo);
                    Assert.False(form.RedoStep());
                });
            }
        }

        [Fact]
        public void UndoThatEmptiesTheAlbumAsksFirst()
        {
            using (var folder = new TempFolder())
            {
                ProgramRun.Run(new string[0], form =>
                {
                    AlbumView view = form.PhotoView;
                    form.ImportPaths(MakePhotos(folder, "p1"));
                    // Return gives the one selected tile the focus (FocusActiveView), and the undo
                    // takes that tile away; the keys must still reach the window. The tile is
                    // selected as a drag's start does it, with no undo step of its own.
                    view.SelectItem((ThumbnailPanel)view.ItemsContainer.Controls[0]);
                    Press(form, Keys.Return);
                    var captions = new List<string>();

                    // "No" puts the step back.
                    Thread answer = MessageBoxes.Answer(DialogResult.No, captions);
                    Press(form, Keys.Control | Keys.Z);
                    answer.Join();
                    Assert.Equal(1, view.PhotoCount);
                    Assert.True(form.HasUndo);
                    Assert.False(form.HasRedo);

                    // "Yes" empties the album and forgets the history.
                    answer = MessageBoxes.Answer(DialogResult.Yes, captions);
                    Press(form, Keys.Control | Keys.Z);
                    answer.Join();
                    Assert.Equal(0, view.PhotoCount);
                    // The focus is still within the window after its tile is gone, so later keys
                    // reach it.
                    Assert.True(form.ContainsFocus);
                    Assert.False(form.HasUndo || form.HasRedo);
                    // Each undo asked once, so two boxes in all.
                    Assert.Equal(2, captions.Count);
                });
            }
        }
    }
}
