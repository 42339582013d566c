/*
 * Shows one album photo as a thumbnail with a row of small rotate-back, rotate, view and remove
 * buttons below it, and turns mouse input on it into selection, viewing, rotation, removal and
 * drag-and-drop moves inside its AlbumView. Initialize links the panel to a PhotoFile and its
 * view, TryLoadImage attaches the working image, and Resize, ArrangePicture and ArrangeButtons lay
 * out the picture and buttons for a given width. On hover the picture captures the mouse and shows
 * the buttons. When capture ends, the position of the cursor decides whether the picture is
 * clicked or a button's handler, kept in its Tag, is invoked. A null Tag drops a button from the
 * row, and the static ViewerShowing flag stops clicks while the modal viewer is open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan
{
    /// <summary>
    ///     An album thumbnail, displaying the image of one photo and buttons for rotating, viewing and removing it.
    /// </summary>
    internal class ThumbnailPanel : UserControl
    {
        private enum DragState
        {
            Idle, Hover, Pressed, Dragging, Dropped
        }

        private static readonly int
            ButtonSize;             // Width and height of the buttons below the image

        private static readonly int
            BorderWidth;            // A small overrun around the thumbnail image, for visual effect
        private static readonly int
            DoubleBorder;           // The overrun on both sides

        private static readonly int
            ButtonRowWidth;         // Width taken by a full row of buttons

        private static readonly int
            NormalWidth;            // Narrower than this, the buttons are squeezed together

        private static readonly int
            MinimumThin;            // A minimum width for the thumbnail. If the parent is thinner, we don't want to disappear

        /// <summary>
        /// Shared by all panels and loaded on the first drag feedback, then reused.
        /// </summary>
        private static Icon DragCursorIcon;     // When dragging a thumbnail to rearrange

        /// <summary>
        /// Static so every panel sees it; OnPictureMouseCaptureChanged ignores capture changes
        /// while the modal viewer holds the mouse.
        /// </summary>
        private static bool ViewerShowing;      // True while the large photo viewer is open

        private AlbumView _view;                // The view holding this thumbnail
        private PhotoFile _photo;               // The bitmap and data in this thumbnail

        /// <summary>
        /// Fixed order, filled in the constructor: rotate-back, rotate, view, remove. Loops over
        /// this array drive visibility, highlighting and hit-testing.
        /// </summary>
        private readonly Button[] _buttons = new Button[4];

        /// <summary>
        /// The button of the latest press, click or double-click on the picture; ClickPicture opens
        /// the viewer when it was the right button.
        /// </summary>
        private MouseButtons LastMouseButton;
        private EventHandler SqueezeButtonsClickEvent; // Handler of the button that is dropped when the thumbnail is narrow

        /// <summary>
        /// Serializes Rotate so two rotations of the same panel cannot interleave.
        /// </summary>
        private Object rotateLock = new Object();

        /// <summary>
        /// Compared with _toolStripBottom: hovering, capture and buttons only take effect while the
        /// picture's lower edge lies lower on screen than the tool strip's.
        /// </summary>
        private int _pictureBottom;             // Screen position of the lower edge of the picture
        private short _toolStripBottom;         // Lower edge of the view's tool strip
        private bool _imageLoaded;
        /// <summary>
        /// Drives the blue hover border in OnPaint and gates click handling in
        /// OnPictureMouseCaptureChanged.
        /// </summary>
        private bool MouseReallyIn;             // Set on entering, cleared on leaving
        /// <summary>
        /// Set by ThumbnailGiveFeedback during a drag and cleared when DoDragDrop returns; it
        /// suppresses the border and the item click.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// True when the panel's top is below the tool strip, and only then is the tooltip shown
        /// with the buttons.
        /// </summary>
        private bool _belowToolStrip;

        private IContainer components = null;
        private PictureBox _picture;
        private Button _rotateButton;
        private Button _rotateBackButton;
        private Button _removeButton;
        private Label _selectionLabel;
        private Button _viewButton;

        /// <summary>
        /// Each button's Tag holds the same handler as its Click event, so the capture-change code
        /// can invoke a button directly. The rotate-back handler is also kept aside so
        /// ArrangeButtons can restore its Tag after narrowing has cleared it.
        /// </summary>
        internal ThumbnailPanel()
        {
            InitializeComponent();

            _buttons[0] = _rotateBackButton;
            SqueezeButtonsClickEvent = new EventHandler(OnRotateBackClick);
            _rotateBackButton.Tag = SqueezeButtonsClickEvent;
            _buttons[1] = _rotateButton;
            _rotateButton.Tag = new EventHandler(OnRotateClick);
            _buttons[2] = _viewButton;
            _viewButton.Tag = new EventHandler(OnViewClick);
            _buttons[3] = _removeButton;
            _removeButton.Tag = new EventHandler(OnRemoveClick);
        }

        /// <summary>
        /// With ButtonSize 16: DoubleBorder 6, ButtonRowWidth 64, NormalWidth 74 and MinimumThin
        /// 56.
        /// </summary>
        static ThumbnailPanel()
        {
            ButtonSize     = 16;
            BorderWidth    = 3;
            DoubleBorder   = BorderWidth * 2;
            ButtonRowWidth = ButtonSize * 4;
            NormalWidth    = ButtonRowWidth + 10;
            MinimumThin    = ButtonSize * 3 + 8;
        }

        /// <summary>
        /// Returns false and changes nothing when the width is not positive or the parent is null.
        /// The photo may be null. Only the size is set here; the image is attached later by
        /// TryLoadImage.
        /// </summary>
        internal bool Initialize(PhotoFile photo, int newWidthP, AlbumView parent)
        {
            var retVal = false;
            if (newWidthP > 0 && parent != null)
            {
                ImageList buttonImages = parent.ThumbnailImageList;
                _photo = photo;                 // Link to data and image
                _view = parent;
                _rotateBackButton.ImageList = buttonImages;
                _rotateButton.ImageList = buttonImages;
                _viewButton.ImageList = buttonImages;
                _removeButton.ImageList = buttonImages;
                Size = CalculateSize(newWidthP);
                Visible = true;
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Acts only once an image was loaded. The picture is cleared before the photo's images are
        /// released, so the PictureBox no longer refers to them. Afterwards _photo is null and
        /// _imageLoaded is false.
        /// </summary>
        internal void Reset()
        {
            if (_imageLoaded)
            {
                _picture.Image = null;
                if (_photo != null)
                {
                    _photo.ReleaseImages(true);
                }

                foreach (var b in _buttons)
                {
                    b.Dispose();
                }

                if (_photo != null)
                {
                    _photo.Dispose();
                    _photo = null;
                }

                _imageLoaded = false;
            }
        }

        /// <summary>
        /// Album and InfoText need a linked photo; _photo is null before Initialize and after
        /// Reset.
        /// </summary>
        internal AlbumItemList Album => _photo.Album;

        /// <summary>
        /// Hides Control.MinimumSize with a static width, 56 pixels, below which CalculateSize
        /// never goes.
        /// </summary>
        internal static new int MinimumSize => MinimumThin;

        internal Control Thumbnail => _picture;

        internal string InfoText => _photo.InfoText;

        internal bool IsDragging
        {
            get { return _dragging; }
            set { _dragging = value; }
        }

        /// <summary>
        /// The getter reports false without a photo. The setter always updates the selection frame
        /// but writes the photo's Selected only when it differs.
        /// </summary>
        internal bool IsSelected
        {
            get
            {
                bool selected = false;
                if (_photo != null)
                {
                    selected = _photo.Selected;
                }

                return selected;
            }
            set
            {
                _selectionLabel.Visible = value;
                if (_photo != null && _photo.Selected != value)
                {
                    _photo.Selected = value;
                }
            }
        }

        internal PhotoFile Item => _photo;

        /// <summary>
        /// In the parent's coordinates, because Location is.
        /// </summary>
        internal Point Center => new Point(Location.X + Width / 2, Location.Y + Height / 2);

        /// <summary>
        /// A square at least MinimumThin wide, plus the button row and a border below it. Width 100
        /// gives 100 x 119; width 40 is raised to 56 and gives 56 x 75.
        /// </summary>
        internal static Size CalculateSize(int newWidthP)
        {
            int side = Math.Max(newWidthP, MinimumThin);
            return new Size(side, side + ButtonSize + BorderWidth);
        }

        /// <summary>
        ///     Display the image at the correct size for this many pixels total width
        /// </summary>
        /// <param name="newWidthP"></param>
        /// <param name="forced">Forces the layout even when the width is unchanged</param>
        internal new void Resize(int newWidthP, bool forced)
        {
            // Layout is suspended so the size, picture and button changes are applied in one pass.
            // Without a loaded image only the size changes and the panel repaints.
            SuspendLayout();
            if (forced || Size.Width != newWidthP)
            {
                Size = CalculateSize(newWidthP);
                if (_imageLoaded)
                {
                    ArrangePicture(newWidthP);
                    ArrangeButtons(newWidthP);
                }
                else
                {
                    Refresh();
                }
            }

            ResumeLayout(true);
        }

        /// <summary>
        /// The picture is cleared before AlbumView.RotateItem and given WorkingImage again
        /// afterwards, and ArrangePicture re-fits it to the photo's AspectRatio. Each rotation
        /// pushes an undo step, then the picture's screen bottom is measured again, because the
        /// layout changed, to decide whether the buttons stay.
        /// </summary>
        internal void Rotate(bool clockwise)
        {
            lock (rotateLock)
            {
                if (_imageLoaded)
                {
                    // Restored in the finally block even when the rotation throws.
                    Cursor oldCursor = Cursor;
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        _picture.Image = null;
                        AlbumView.RotateItem(this, clockwise);
                        ArrangePicture(Width);
                        _picture.Image = _photo.WorkingImage;
                        _picture.Refresh();
                        Program.MainForm.PushUndo(new ToggleUndoStep(this, clockwise));
                        _pictureBottom = PointToScreen(_picture.Location).Y + _picture.Height;
                        if (_pictureBottom > _toolStripBottom)
                        {
                            ArrangeButtons(Width);
                        }
                        else
                        {
                            // The picture now ends at or above the tool strip's edge, so the
                            // buttons and the hover state are dropped.
                            UpdateButtons(false);
                            MouseReallyIn = false;
                            Refresh();
                        }
                    }
                    finally
                    {
                        Cursor = oldCursor;
                    }
                }
            }
        }

        /// <summary>
        /// Buttons with a null Tag are left untouched, so one squeezed out by ArrangeButtons is not
        /// switched on again.
        /// </summary>
        private void SetButtonsVisible(bool visible)
        {
            foreach (var b in _buttons)
            {
                if (b.Tag != null)
                {
                    b.Visible = visible;
                }
            }
        }

        internal void HideButtons()
        {
            SetButtonsVisible(false);
            MouseReallyIn = false;
        }

        /// <summary>
        /// Opens a modal viewer that steps through neighbouring items via
        /// _view.TryGetNeighbourItem. ViewerShowing stays true across ShowDialog so capture changes
        /// meanwhile are not taken as clicks. Focus and mouse release are skipped if this panel was
        /// disposed while the dialog ran.
        /// </summary>
        internal void ShowViewer()
        {
            if (_imageLoaded)
            {
                Image[] images = new Image[3];
                images[0] = Properties.Resources.PreviousPhoto;
                images[1] = Properties.Resources.NextPhoto;
                images[2] = Properties.Resources.Delete;
                var viewer = new PhotoViewerForm<PhotoFile, AlbumView>();
                var handler = new PhotoViewerForm<PhotoFile, AlbumView>.PhotoRequestHandler(_view.TryGetNeighbourItem);
                viewer.Initialize(_view, _photo, handler, Program.Icon, Screen.GetWorkingArea(_view), images, PhotoFile.MaxDimension);
                _view.UpdateToolTip(this, false);
                ViewerShowing = true;
                Cursor = Cursors.WaitCursor;
                Thread.Sleep(10);
                viewer.ShowDialog(Program.MainForm);
                viewer.Dispose();
                Cursor = Cursors.Arrow;
                if (!IsDisposed)
                {
                    _view.Focus();
                    ReleaseMouse();
                }

                ViewerShowing = false;
            }
        }

        /// <summary>
        /// EnterPanel runs first so the screen positions and hover state are current before the
        /// buttons appear.
        /// </summary>
        internal void ShowButtons()
        {
            EnterPanel();
            SetButtonsVisible(true);
            Refresh();
        }

        /// <summary>
        /// Returns true only when the selection frame had to change to match the photo. A photo
        /// must be linked.
        /// </summary>
        internal bool SyncSelection()
        {
            bool changed = _selectionLabel.Visible != _photo.Selected;
            if (changed)
            {
                _selectionLabel.Visible = _photo.Selected;
                Refresh();
            }

            return changed;
        }

        /// <summary>
        /// Returns false until the photo is loaded and has a working image. Resize is forced
        /// because, before loading, it only repainted, so an unchanged width would leave the
        /// picture unarranged.
        /// </summary>
        internal bool TryLoadImage(int newWidthP)
        {
            bool loaded = false;
            if (_photo != null && _photo.Loaded && _photo.WorkingImage != null)
            {
                _picture.Image = _photo.WorkingImage;
                _imageLoaded = true;
                Resize(newWidthP, true);
                _selectionLabel.Visible = _photo.Selected;
                Refresh();
                loaded = true;
            }

            return loaded;
        }

        /// <summary>
        /// Width 100, for example: remove at x 80, rotate-back at 4, rotate at 22 and view at 22 +
        /// (80 - 22) / 2 = 51. At width 60 rotate-back's Tag is cleared, rotate moves to 4, remove
        /// to 40 and view to 22. Below 56 only remove is placed. The top is 4 pixels under the
        /// picture.
        /// </summary>
        private void ArrangeButtons(int newWidthP)
        {
            int left = 4;
            int top = _picture.Location.Y + _picture.Size.Height + 4;
            _removeButton.Location = new Point(newWidthP - ButtonSize - 4, top);
            if (newWidthP >= NormalWidth)
            {
                _rotateBackButton.Tag = SqueezeButtonsClickEvent;
                _rotateBackButton.Location = new Point(left, top);
                _rotateButton.Location = new Point(left + ButtonSize + 2, top);
                int middle = _rotateButton.Location.X + (_removeButton.Location.X - _rotateButton.Location.X) / 2;
                _viewButton.Location = new Point(middle, top);
            }
            else if (newWidthP >= MinimumThin)
            {
                _rotateBackButton.Tag = null;
                _rotateButton.Location = new Point(left, top);
                int middle = _rotateButton.Location.X + (_removeButton.Location.X - _rotateButton.Location.X) / 2;
                _viewButton.Location = new Point(middle, top);
            }
        }

        /// <summary>
        /// Fits the picture inside the square less both borders. A wide picture fills the width and
        /// sits at the bottom; a tall one fills the height and is centred. Example, width 100
        /// (inner 94): ratio 1.5 gives 94 x 62 at (3, 35); ratio 0.75 gives 70 x 94 at (15, 3).
        /// </summary>
        private void ArrangePicture(int newWidthP)
        {
            Point location;
            int imageWidth;
            int imageHeight;
            double aspectRatio = _photo.AspectRatio;
            int inner = newWidthP - DoubleBorder;
            if (aspectRatio >= 1d)
            {
                imageWidth = inner;
                imageHeight = (int)(inner / aspectRatio);
                location = new Point(BorderWidth, BorderWidth + inner - imageHeight);
            }
            else
            {
                imageWidth = (int)(inner * aspectRatio);
                imageHeight = inner;
                location = new Point(BorderWidth + (inner - imageWidth) / 2, BorderWidth);
            }

            Size size = new Size(imageWidth, imageHeight);
            // The selection label is the picture plus a border on each side. The picture is added
            // to Controls first and so lies above the label, leaving a 3-pixel frame.
            _selectionLabel.Size = new Size(size.Width + DoubleBorder, size.Height + DoubleBorder);
            _selectionLabel.Location = new Point(location.X - BorderWidth, location.Y - BorderWidth);
            _picture.Size = size;
            _picture.Location = location;
        }

        /// <summary>
        /// Clears every button's border, then gives the chosen one a 1-pixel border; null only
        /// clears.
        /// </summary>
        internal void HighlightButton(Button button)
        {
            foreach (var b in _buttons)
            {
                b.FlatAppearance.BorderSize = 0;
            }

            if (button != null)
            {
                button.FlatAppearance.BorderSize = 1;
            }
        }

        /// <summary>
        ///     The screen area of the thin bar that shows where a dragged thumbnail will drop, beside this one
        /// </summary>
        internal Rectangle GetDropBounds(DropPosition position, int margin)
        {
            var newLoc = new Point(0, _picture.Location.Y);
            var pt = PointToScreen(newLoc);
            var newSize = new Size(3, _picture.Height);
            int half = margin / 2;

            // Any position other than Before is placed after. With margin 10 the 3-pixel bar
            // starts 4 pixels right of the panel's right edge, or 6 pixels left of its left edge
            // for Before. It is aligned with the picture's top and height.
            if (position != DropPosition.Before)
            {
                pt.X += Width + half - 1;
            }
            else
            {
                pt.X -= half + 1;
            }

            return new Rectangle(pt, newSize);
        }

        /// <summary>
        /// Returning true makes every key, arrows and Tab included, reach this control's key events
        /// instead of being used for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        /// <summary>
        /// Does nothing before an image is loaded. Showing also clears the highlight and shows the
        /// tooltip only when the panel lies below the tool strip.
        /// </summary>
        private void UpdateButtons(bool show)
        {
            if (_imageLoaded)
            {
                bool visible = _imageLoaded ? show : false;
                SetButtonsVisible(visible);
                if (visible)
                {
                    HighlightButton(null);
                    _view.UpdateToolTip(this, visible && _belowToolStrip);
                    return;
                }

                _view.UpdateToolTip(this, false);
            }
        }

        /// <summary>
        /// The point is in picture coordinates. It is outside when it leaves the view's content
        /// bounds or the panel's width, lies above the picture, or falls below the button row. For
        /// a 62-pixel picture, y must be under 62 + 16 + 8 = 86.
        /// </summary>
        private bool IsOutside(Point pictureLocation)
        {
            Rectangle bounds = _view.GetContentBounds();
            Point screen = _picture.PointToScreen(pictureLocation);
            Point inView = _view.PointToClient(screen);
            bool outside = !bounds.Contains(inView);
            if (!outside)
            {
                Point local = PointToClient(screen);
                outside = local.X < 0 || local.X >= Width || pictureLocation.Y < 0
                          || !(pictureLocation.Y < _picture.Height + ButtonSize + 8);
            }

            return outside;
        }

        private void OnPictureMouseEnter(object sender, EventArgs e)
        {
            EnterPanel();
        }

        /// <summary>
        /// Measures both edges again on each entry because the panel may have scrolled. The hover
        /// border only appears when the picture reaches below the tool strip, but captions are
        /// turned off either way.
        /// </summary>
        private void EnterPanel()
        {
            if (_view.ThumbnailsEnabled)
            {
                _pictureBottom = PointToScreen(_picture.Location).Y + _picture.Height;
                _toolStripBottom = _view.ToolStripBottom;
                if (_pictureBottom > _toolStripBottom)
                {
                    _belowToolStrip = PointToScreen(Point.Empty).Y > _toolStripBottom;
                    MouseReallyIn = true;
                    Refresh();
                }

                _view.CaptionsEnabled = false;
            }
        }

        private void OnPanelMouseEnter(object sender, EventArgs e)
        {
            EnterPanel();
        }

        /// <summary>
        /// MouseLeave also fires when the pointer moves onto a child control, so hover ends only if
        /// the cursor has really left the panel's screen rectangle. Captions come back only when
        /// hovering has ended.
        /// </summary>
        private void OnPanelMouseLeave(object sender, EventArgs e)
        {
            if (MouseReallyIn)
            {
                Point cursor = Cursor.Position;
                Rectangle area = RectangleToScreen(ClientRectangle);
                if (!area.Contains(cursor.X, cursor.Y))
                {
                    MouseReallyIn = false;
                    Refresh();
                }
            }

            _view.CaptionsEnabled = !MouseReallyIn && _view.ThumbnailsEnabled;
        }

        /// <summary>
        /// The border is skipped while dragging so the dragged panel isn't outlined.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (MouseReallyIn && !_dragging)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Blue, ButtonBorderStyle.Solid);
            }
        }

        /// <summary>
        /// A left-button move inside the picture selects the item and starts a move drag of its
        /// name. DoDragDrop blocks until the drop ends, so _dragging is cleared afterwards.
        /// </summary>
        private void OnPictureMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && _picture.ClientRectangle.Contains(e.Location))
            {
                string name = _view.GetItemName(Item);
                _view.SelectItem(this);
                DoDragDrop(name, DragDropEffects.Move);
                _dragging = false;
                return;
            }

            ProcessMouseMove(e.Location);
        }

        /// <summary>
        /// Shared by the picture and panel move handlers, both giving picture coordinates. The
        /// first move inside captures the mouse and returns; later moves highlight the button under
        /// the point.
        /// </summary>
        internal void ProcessMouseMove(Point pictureLocation)
        {
            if (_view.ThumbnailsEnabled)
            {
                if (IsOutside(pictureLocation))
                {
                    ReleaseMouse();
                    return;
                }

                if (_pictureBottom > _toolStripBottom)
                {
                    if (!_picture.Capture)
                    {
                        CaptureMouse();
                        return;
                    }

                    HighlightButtonAt(pictureLocation);
                }
            }
        }

        internal void ResetDragState()
        {
            MouseReallyIn = false;
            _picture.Capture = false;
            HighlightButton(null);
            SetButtonsVisible(false);
            Refresh();
        }

        /// <summary>
        /// Converts picture coordinates to panel coordinates, which Button.Bounds uses. If no
        /// active button is hit, the highlight stays as it was.
        /// </summary>
        private void HighlightButtonAt(Point pictureLocation)
        {
            var point = new Point(_picture.Location.X + pictureLocation.X, _picture.Location.Y + pictureLocation.Y);
            foreach (var b in _buttons)
            {
                if (b.Tag != null && b.Bounds.Contains(point))
                {
                    HighlightButton(b);
                    return;
                }
            }
        }

        /// <summary>
        /// With capture on the picture, moves outside it still arrive, so IsOutside can detect the
        /// exit and the buttons below can be hit-tested.
        /// </summary>
        private void CaptureMouse()
        {
            if (_view.ThumbnailsEnabled)
            {
                _picture.Capture = true;
                UpdateButtons(true);
                MouseReallyIn = true;
                Refresh();
            }
        }

        /// <summary>
        /// MouseReallyIn is cleared before capture is released, so the capture-change handler it
        /// triggers does nothing.
        /// </summary>
        private void ReleaseMouse()
        {
            MouseReallyIn = false;
            UpdateButtons(false);
            _picture.Capture = false;
            _view.CaptionsEnabled = true;
            Refresh();
        }

        private void OnPictureMouseDown(object sender, MouseEventArgs e)
        {
            LastMouseButton = e.Button;
        }

        private void OnPictureMouseClick(object sender, MouseEventArgs e)
        {
            LastMouseButton = e.Button;
        }

        private void OnPictureMouseDoubleClick(object sender, MouseEventArgs e)
        {
            LastMouseButton = e.Button;
            ShowViewer();
        }

        /// <summary>
        /// Windows Forms ends capture when the pressed button is released, so this handler serves
        /// as the click. The cursor's place then decides: the picture, an active button's stored
        /// handler, or nothing.
        /// </summary>
        private void OnPictureMouseCaptureChanged(object sender, EventArgs e)
        {
            Point cursor = Cursor.Position;
            if (MouseReallyIn && !ViewerShowing)
            {
                if (_picture.ClientRectangle.Contains(_picture.PointToClient(cursor)))
                {
                    ClickPicture();
                    return;
                }

                foreach (var b in _buttons)
                {
                    if (b.Tag != null && b.ClientRectangle.Contains(b.PointToClient(cursor)))
                    {
                        (b.Tag as EventHandler).Invoke(sender, e);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A right click opens the viewer with captions off, then brings the selection frame in
        /// line with the photo. Any other click hides the buttons and, unless a drag happened, goes
        /// to the view.
        /// </summary>
        private void ClickPicture()
        {
            if (_view != null && _photo != null)
            {
                if (LastMouseButton == MouseButtons.Right)
                {
                    _view.CaptionsEnabled = false;
                    ShowViewer();
                    _view.CaptionsEnabled = true;
                    _selectionLabel.Visible = _photo.Selected;
                    return;
                }

                UpdateButtons(false);
                if (!_dragging)
                {
                    _view.HandleItemClick(this);
                }
            }
        }

        internal delegate void MouseActionDelegate(MouseEventArgs e, ThumbnailPanel panel);

        /// <summary>
        /// BeginInvoke defers routing to the view until the current mouse message has been handled.
        /// </summary>
        private void OnPanelMouseDown(object sender, MouseEventArgs e)
        {
            if (_view.ThumbnailsEnabled)
            {
                var action = new MouseActionDelegate(_view.RouteMouseDown);
                BeginInvoke(action, new object[] { e, this });
            }
        }

        private void OnPanelMouseMove(object sender, MouseEventArgs e)
        {
            // Converts panel coordinates to picture coordinates, as ProcessMouseMove expects.
            ProcessMouseMove(new Point(e.Location.X - _picture.Location.X, e.Location.Y - _picture.Location.Y));
        }

        /// <summary>
        /// Capture is taken again afterwards so hovering continues and the next click is again
        /// caught by the capture-change handler.
        /// </summary>
        private void OnRotateClick(object sender, EventArgs e)
        {
            _view.UpdateToolTip(this, false);
            Rotate(true);
            _picture.Capture = true;
        }

        private void OnRotateBackClick(object sender, EventArgs e)
        {
            _view.UpdateToolTip(this, false);
            Rotate(false);
            _picture.Capture = true;
        }

        /// <summary>
        /// Hover state is dropped before the view removes this panel.
        /// </summary>
        private void OnRemoveClick(object sender, EventArgs e)
        {
            _view.UpdateToolTip(this, false);
            UpdateButtons(false);
            MouseReallyIn = false;
            _view.RemoveItem(this);
            _view.Focus();
        }

        private void OnViewClick(object sender, EventArgs e)
        {
            ShowViewer();
        }

        /// <summary>
        /// Replaces the default drag cursors with the application icon and marks the drag, which
        /// OnPaint and ClickPicture test.
        /// </summary>
        private void ThumbnailGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            if (DragCursorIcon == null)
            {
                DragCursorIcon = Properties.Resources.AppIcon;
            }

            Cursor.Current = new Cursor(DragCursorIcon.Handle);
            _dragging = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer positions and sizes here are replaced by ArrangePicture and ArrangeButtons
        /// once an image loads. The order of Controls.Add sets the stacking, with the picture on
        /// top.
        /// </summary>
        private void InitializeComponent()
        {
            _rotateBackButton = new Button();
            _rotateButton = new Button();
            _picture = new PictureBox();
            _removeButton = new Button();
            _selectionLabel = new Label();
            _viewButton = new Button();
            ((ISupportInitialize)_picture).BeginInit();
            SuspendLayout();
            //
            // _rotateBackButton
            //
            _rotateBackButton.Anchor = AnchorStyles.None;
            _rotateBackButton.BackColor = Color.Transparent;
            _rotateBackButton.FlatAppearance.BorderColor = Color.DimGray;
            _rotateBackButton.FlatAppearance.BorderSize = 0;
            _rotateBackButton.FlatStyle = FlatStyle.Flat;
            _rotateBackButton.ImageIndex = 1;
            _rotateBackButton.Location = new Point(0, 101);
            _rotateBackButton.Margin = new Padding(0);
            _rotateBackButton.Name = ResourceStrings.LookupString(13071);
            _rotateBackButton.Padding = new Padding(0, 0, 2, 2);
            _rotateBackButton.Size = new Size(16, 16);
            _rotateBackButton.TabIndex = 4;
            _rotateBackButton.UseVisualStyleBackColor = false;
            _rotateBackButton.Visible = false;
            _rotateBackButton.Click += new EventHandler(OnRotateBackClick);
            //
            // _rotateButton
            //
            _rotateButton.Anchor = AnchorStyles.None;
            _rotateButton.BackColor = Color.Transparent;
            _rotateButton.FlatAppearance.BorderColor = Color.DimGray;
            _rotateButton.FlatAppearance.BorderSize = 0;
            _rotateButton.FlatStyle = FlatStyle.Flat;
            _rotateButton.ImageIndex = 0;
            _rotateButton.Location = new Point(16, 101);
            _rotateButton.Margin = new Padding(0);
            _rotateButton.Name = ResourceStrings.LookupString(13251);
            _rotateButton.Padding = new Padding(0, 0, 2, 2);
            _rotateButton.Size = new Size(16, 16);
            _rotateButton.TabIndex = 3;
            _rotateButton.UseVisualStyleBackColor = false;
            _rotateButton.Visible = false;
            _rotateButton.Click += new EventHandler(OnRotateClick);
            //
            // _picture
            //
            _picture.Anchor = AnchorStyles.None;
            _picture.Location = new Point(3, 3);
            _picture.Margin = new Padding(0);
            _picture.Name = ResourceStrings.LookupString(13292);
            _picture.Size = new Size(94, 94);
            _picture.SizeMode = PictureBoxSizeMode.StretchImage;
            _picture.TabIndex = 0;
            _picture.TabStop = false;
            _picture.MouseClick += new MouseEventHandler(OnPictureMouseClick);
            _picture.MouseDoubleClick += new MouseEventHandler(OnPictureMouseDoubleClick);
            _picture.MouseCaptureChanged += new EventHandler(OnPictureMouseCaptureChanged);
            _picture.MouseDown += new MouseEventHandler(OnPictureMouseDown);
            _picture.MouseEnter += new EventHandler(OnPictureMouseEnter);
            _picture.MouseMove += new MouseEventHandler(OnPictureMouseMove);
            //
            // _removeButton
            //
            _removeButton.Anchor = AnchorStyles.None;
            _removeButton.BackColor = Color.Transparent;
            _removeButton.FlatAppearance.BorderColor = Color.DimGray;
            _removeButton.FlatAppearance.BorderSize = 0;
            _removeButton.FlatStyle = FlatStyle.Flat;
            _removeButton.ImageIndex = 2;
            _removeButton.Location = new Point(84, 101);
            _removeButton.Margin = new Padding(0);
            _removeButton.Name = ResourceStrings.LookupString(13216);
            _removeButton.Padding = new Padding(0, 0, 2, 2);
            _removeButton.Size = new Size(16, 16);
            _removeButton.TabIndex = 5;
            _removeButton.UseVisualStyleBackColor = false;
            _removeButton.Visible = false;
            _removeButton.Click += new EventHandler(OnRemoveClick);
            //
            // _selectionLabel
            //
            _selectionLabel.Anchor = AnchorStyles.None;
            _selectionLabel.BackColor = Color.MediumBlue;
            _selectionLabel.FlatStyle = FlatStyle.Flat;
            _selectionLabel.ImageKey = ResourceStrings.LookupString(609);
            _selectionLabel.Location = new Point(0, 0);
            _selectionLabel.Margin = new Padding(0);
            _selectionLabel.Name = ResourceStrings.LookupString(13277);
            _selectionLabel.Size = new Size(100, 100);
            _selectionLabel.TabIndex = 6;
            _selectionLabel.Visible = false;
            //
            // _viewButton
            //
            _viewButton.Anchor = AnchorStyles.None;
            _viewButton.BackColor = Color.Transparent;
            _viewButton.FlatAppearance.BorderColor = Color.DimGray;
            _viewButton.FlatAppearance.BorderSize = 0;
            _viewButton.FlatStyle = FlatStyle.Flat;
            _viewButton.ImageIndex = 5;
            _viewButton.Location = new Point(39, 101);
            _viewButton.Margin = new Padding(0);
            _viewButton.Name = ResourceStrings.LookupString(13072);
            _viewButton.Padding = new Padding(0, 0, 2, 2);
            _viewButton.Size = new Size(16, 16);
            _viewButton.TabIndex = 8;
            _viewButton.UseVisualStyleBackColor = false;
            _viewButton.Visible = false;
            _viewButton.Click += new EventHandler(OnViewClick);
            //
            // ThumbnailPanel
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode       = AutoScaleMode.Dpi;
            AutoSizeMode        = AutoSizeMode.GrowAndShrink;
            BackColor           = Color.Transparent;
            Controls.Add(_picture);
            Controls.Add(_selectionLabel);
            Controls.Add(_rotateBackButton);
            Controls.Add(_rotateButton);
            Controls.Add(_viewButton);
            Controls.Add(_removeButton);
            Font = new Font(ResourceStrings.LookupString(7775), 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            Margin = new Padding(0);
            Name = ResourceStrings.LookupString(13298);
            Size = new Size(100, 118);
            GiveFeedback += new GiveFeedbackEventHandler(ThumbnailGiveFeedback);
            MouseDown += new MouseEventHandler(OnPanelMouseDown);
            MouseEnter += new EventHandler(OnPanelMouseEnter);
            MouseLeave += new EventHandler(OnPanelMouseLeave);
            MouseMove += new MouseEventHandler(OnPanelMouseMove);
            ((ISupportInitialize)_picture).EndInit();
            ResumeLayout(false);
        }
    }
}
