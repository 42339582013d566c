using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PritaVan.Tests
{
    /// <summary>
    /// Selecting, removing and reordering photos in the main window, started with photos made for
    /// the test (JPEG files named *.2374: the photo extension list is the placeholder of id 2374).
    /// </summary>
    public class SelectionTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Starts the program with the photos p1..pN and runs the action on its album view.
        /// </summary>
        private static void Run(int count, Action<MainForm, AlbumView> action)
        {
            using (var folder = new TempFolder())
            {
                string[] paths = TestPhotos.Make(folder.Path, 64, 48, Enumerable.Range(1, count).Select(i => "p" + i).ToArray());
                for (int i = 0; i < count; i++)
                {
                    // An import lays the newest photo first: p1 is made the newest.
                    System.IO.File.SetLastWriteTime(paths[i], DateTime.Now.AddMinutes(-i));
                }
                ProgramRun.Run(paths, form =>
                {
                    var view = (AlbumView)typeof(MainForm).GetField("photoView", Private).GetValue(form);
                    Assert.Equal(count, Tiles(view).Length);
                    action(form, view);
                });
            }
        }

        private static ThumbnailPanel[] Tiles(AlbumView view) => view.ItemsContainer.Controls.OfType<ThumbnailPanel>().ToArray();

        private static string Names(AlbumView view) => string.Join(" ", Tiles(view).Select(t => System.IO.Path.GetFileNameWithoutExtension(t.Item.FilePath)));

        private static string Selected(AlbumView view) => string.Concat(Tiles(view).Select(t => t.IsSelected ? "1" : "0"));

        /// <summary>
        /// Holds Ctrl or Shift as Mono's X11 keyboard state, which Control.ModifierKeys and the
        /// VisualBasic Keyboard the view asks both read.
        /// </summary>
        private static void Hold(Keys modifier, Action action)
        {
            Assembly forms = typeof(Control).Assembly;
            object keyboard = forms.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var state = (byte[])keyboard.GetType().GetField("key_state_table", Private).GetValue(keyboard);
            int key = modifier == Keys.Control ? 0x11 : 0x10;
            state[key] = 0x80;
            try { action(); } finally { state[key] = 0; }
        }

        /// <summary>
        /// A key press as the message loop hands it to the window, then the handler it posts.
        /// </summary>
        private static void Key(MainForm form, Keys key)
        {
            var message = Message.Create(form.Handle, 0x100, (IntPtr)(int)(key & Keys.KeyCode), IntPtr.Zero);
            Action press = () => form.PreProcessMessage(ref message);
            if ((key & Keys.Control) != 0) { Hold(Keys.Control, press); } else { press(); }
            Application.DoEvents();
        }

        /// <summary>
        /// Raises a control's own event (MouseDown, DragOver...), as Windows Forms does for input.
        /// </summary>
        private static void Raise(Control control, string handler, EventArgs e)
        {
            typeof(Control).GetMethod(handler, Private).Invoke(control, new object[] { e });
        }

        private static MouseEventArgs Left(Point p) => new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);

        [Fact]
        public void ClickCtrlShiftSelectAllFrameArrowsAndSpaceSelectPhotos()
        {
            Run(5, (form, view) =>
            {
                ThumbnailPanel[] tiles = Tiles(view);
                // A tile's click reaches the view through HandleItemClick.
                view.HandleItemClick(tiles[1]);
                Assert.Equal("01000", Selected(view));
                Hold(Keys.Control, () => view.HandleItemClick(tiles[3]));
                Assert.Equal("01010", Selected(view));
                Hold(Keys.Control, () => view.HandleItemClick(tiles[1]));
                Assert.Equal("00010", Selected(view));
                Hold(Keys.Shift, () => view.HandleItemClick(tiles[0]));
                Assert.Equal("11110", Selected(view));
                Key(form, Keys.Control | Keys.A);
                Assert.Equal("11111", Selected(view));

                // A frame dragged from the empty area below the tiles, from the middle of the
                // second tile to the middle of the third.
                Panel items = view.ItemsContainer;
                Raise(items.Parent, "OnMouseDown", Left(new Point(tiles[1].Center.X, tiles[1].Bottom + 30)));
                Raise(items, "OnMouseMove", Left(new Point(tiles[2].Center.X, tiles[2].Center.Y)));
                Raise(items, "OnMouseUp", Left(new Point(tiles[2].Center.X, tiles[2].Center.Y)));
                Assert.Equal("01100", Selected(view));
                // With Ctrl held, the same frame adds its tiles to the selection; the release's
                // click comes before its mouse-up, as Windows Forms raises them.
                view.HandleItemClick(tiles[4]);
                Hold(Keys.Control, () =>
                {
                    Raise(items.Parent, "OnMouseDown", Left(new Point(tiles[1].Center.X, tiles[1].Bottom + 30)));
                    Raise(items, "OnMouseMove", Left(new Point(tiles[2].Center.X, tiles[2].Center.Y)));
                    Raise(items, "OnMouseClick", Left(new Point(tiles[2].Center.X, tiles[2].Center.Y)));
                    Raise(items, "OnMouseUp", Left(new Point(tiles[2].Center.X, tiles[2].Center.Y)));
                });
                Assert.Equal("01101", Selected(view));

                view.HandleItemClick(tiles[1]);
                Key(form, Keys.Right);
                Assert.Equal("00100", Selected(view));
                Key(form, Keys.Space);
                Assert.Equal("00010", Selected(view));
                Key(form, Keys.Left);
                Assert.Equal("00100", Selected(view));
            });
        }

        [Fact]
        public void DelTheTileRemoveButtonAndCtrlXWithYesRemovePhotos()
        {
            // DeleteSelected asks its Yes/No question (a modal box) only when every photo is
            // selected, and the tile's button removes without asking. A key gives the focus to the
            // first tile; the keys must still reach the window once it is gone.
            Run(5, (form, view) =>
            {
                view.HandleItemClick(Tiles(view)[0]);
                Hold(Keys.Control, () => view.HandleItemClick(Tiles(view)[2]));
                Key(form, Keys.Delete);
                Assert.Equal("p2 p4 p5", Names(view));
                Assert.True(form.ContainsFocus);

                // The tile's remove button runs the handler it keeps in its Tag; the next tile
                // then shows its buttons.
                Button remove = Tiles(view)[0].Controls.OfType<Button>().Single(b => (b.Tag as EventHandler)?.Method.Name == "OnRemoveClick");
                ((EventHandler)remove.Tag)(remove, EventArgs.Empty);
                Application.DoEvents();
                Assert.Equal("p4 p5", Names(view));
                Assert.Equal(2, view.PhotoCount);
                Assert.True(form.ContainsFocus);

                // The pointer rests on the first tile's picture, which then holds the mouse. The
                // question takes that hold away, and Yes removes every photo.
                Control picture = Tiles(view)[0].Thumbnail;
                Cursor.Position = picture.PointToScreen(new Point(20, 20));
                Raise(picture, "OnMouseEnter", EventArgs.Empty);
                Raise(picture, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 20, 20, 0));
                Assert.True(picture.Capture);
                Key(form, Keys.Control | Keys.A);
                Thread answer = MessageBoxes.Answer(DialogResult.Yes, new List<string>());
                Key(form, Keys.Control | Keys.X);
                answer.Join();
                Assert.Equal("", Names(view));
            });
        }

        [Fact]
        public void DraggingATileShowsTheDropBarAndACancelledDragLeavesItClickable()
        {
            Run(4, (form, view) =>
            {
                ThumbnailPanel[] tiles = Tiles(view);
                Panel items = view.ItemsContainer;

                // A left-button move on the picture starts the drag; Esc, read inside the drag
                // loop, cancels it after the drag has marked the tile (as GiveFeedback does).
                Assembly forms = typeof(Control).Assembly;
                Type message = forms.GetType("System.Windows.Forms.Msg");
                MethodInfo post = forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), message, typeof(IntPtr), typeof(IntPtr) }, null);
                tiles[0].BeginInvoke(new MethodInvoker(() =>
                {
                    tiles[0].IsDragging = true;
                    post.Invoke(null, new object[] { tiles[0].Handle, Enum.ToObject(message, 0x100), (IntPtr)Keys.Escape, IntPtr.Zero });
                }));
                Raise(tiles[0].Thumbnail, "OnMouseMove", Left(new Point(10, 10)));
                Assert.Equal("1000", Selected(view));
                Hold(Keys.Control, () => typeof(ThumbnailPanel).GetMethod("ClickPicture", Private).Invoke(tiles[0], null));
                Assert.Equal("0000", Selected(view));

                // The first tile dragged over the right half of the third one and dropped there. No
                // load gives the photos a picture (hidden id 5983); their copies are made without.
                var data = new DataObject(view.GetItemName(tiles[0].Item));
                Point over = tiles[2].PointToScreen(new Point(tiles[2].Width * 3 / 4, tiles[2].Height / 2));
                var drag = new DragEventArgs(data, 1, over.X, over.Y, DragDropEffects.Move, DragDropEffects.Move);
                Raise(items, "OnDragEnter", drag);
                Raise(items, "OnDragOver", drag);
                Assert.Same(tiles[2], typeof(AlbumView).GetField("HoverItem", Private).GetValue(view));
                var bar = (Rectangle)typeof(AlbumView).GetField("HighlightBounds", Private).GetValue(view);
                Assert.InRange(bar.X, tiles[2].Right, tiles[3].Left);
                Raise(items, "OnDragDrop", drag);
                Application.DoEvents();
                Assert.Equal("p2 p3 p1 p4", Names(view));
            });
        }

        [Fact]
        public void DropGoesBeforeOnTheLeftHalfOfATileAndAfterOnTheRightHalfOrBesideAllTiles()
        {
            Run(3, (form, view) =>
            {
                ThumbnailPanel[] tiles = Tiles(view);
                MethodInfo findAt = typeof(AlbumView).GetMethod("FindControlAt", Private);
                FieldInfo position = typeof(AlbumView).GetField("DropSide", Private);
                Func<Point, string> dropAt = p =>
                {
                    var tile = (ThumbnailPanel)findAt.Invoke(view, new object[] { view.ItemsContainer.PointToScreen(p) });
                    return Array.IndexOf(tiles, tile) + " " + position.GetValue(view);
                };
                Assert.Equal("1 Before", dropAt(new Point(tiles[1].Left + tiles[1].Width / 4, tiles[1].Center.Y)));
                Assert.Equal("1 After", dropAt(new Point(tiles[1].Right - tiles[1].Width / 4, tiles[1].Center.Y)));
                Assert.Equal("2 After", dropAt(new Point(view.ItemsContainer.Width - 5, tiles[2].Center.Y)));

                // The bar is drawn at the tile's left edge for Before and at its right edge for After.
                Rectangle tile = tiles[1].RectangleToScreen(tiles[1].ClientRectangle);
                Assert.True(tiles[1].GetDropBounds(DropPosition.Before, 6).Right <= tile.Left);
                Assert.True(tiles[1].GetDropBounds(DropPosition.After, 6).Left >= tile.Right);
            });
        }
    }
}
