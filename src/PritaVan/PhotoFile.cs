/*
 * Represents one photo in an album: it loads the image from disk, keeps a rotated preview and some
 * metadata, and then frees the full-size image so that only the small copy stays in memory.
 * TryLoad drives loading: LoadExifData reads the metadata, builds the preview and reapplies the
 * stored rotation, and LoadFileInfo then reads the file size and builds the dimension text from
 * the size that LoadExifData recorded. Rotation works by the difference between the current and
 * the target angle, and each quarter turn also flips the stored aspect ratio. A lock-guarded state
 * field changes only along a fixed transition table. WritePropertyItems copies a chosen subset of
 * the stored metadata onto another image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace PritaVan
{
    internal sealed class PhotoFile : IDisposable, GalriLix.IImage
    {
        private static readonly int PreviewMaxSize;
        private static readonly int SoftwareTagId;
        private static readonly int MaxDimensionValue;
        private static readonly int[] CopiedTagIds;
        /// <summary>
        /// Maps each current state to the states it may move to; a state with no key permits no
        /// transition at all.
        /// </summary>
        private static readonly Dictionary<ItemState, ItemState[]> StateTransitions;
        /// <summary>
        /// ASCII bytes of Program.DataFolder plus one trailing zero byte, which is the
        /// null-terminated form that EXIF type 2 (ASCII) values use.
        /// </summary>
        private static readonly byte[] SoftwareTagValue;

        private AlbumItemList album;
        private Image _Image;
        private Image _Thumbnail;
        private Size _ImageSize, _PreviewSize;
        /// <summary>
        /// Metadata read from the full image when it loads; WritePropertyItems later reads from it
        /// and also changes its first entry.
        /// </summary>
        private PropertyItem[] _PropertyItems;
        private ItemState _State;
        private string _Title;
        private double _Scale;
        /// <summary>
        /// Size of the file on disk in millions of bytes, as set by LoadFileInfo or FileSizeMb.
        /// </summary>
        private double originalFileSize;
        /// <summary>
        /// Rough metadata size from ComputeDataSize, not the size of the file.
        /// </summary>
        private double _DataSize;
        private double _ImageSizeRatio;
        /// <summary>
        /// Rotation of the preview in degrees; the rotate helpers keep it at 0, 90, 180 or 270.
        /// </summary>
        private short _Orientation;
        private int _Position;
        /// <summary>
        /// infoLoaded marks a full TryLoad pass and is cleared again when the preview is released,
        /// while fileInfoLoaded marks only the one-time file read.
        /// </summary>
        private bool fileInfoLoaded;
        private bool _Selected;
        private bool infoLoaded;

        /// <summary>
        /// Guards only the State property; ResetState and ClearPendingState write _State without
        /// taking it.
        /// </summary>
        private object lockObject = new object();
        private string _Comment = "";
        private string _Caption = "";
        private string path = "";
        private string _Name = "";
        private string _SizeText = "";
        private double _Resolution = 120d;
        private int _JpegQuality = 100;

        static PhotoFile()
        {
            PreviewMaxSize = 235;
            SoftwareTagId = 305;
            MaxDimensionValue = 2048;
            CopiedTagIds = new int[] { 306, 33432, 36867, 36868 };

            Dictionary<ItemState, ItemState[]> transitions = new Dictionary<ItemState, ItemState[]>();
            transitions.Add(ItemState.Queued, new ItemState[] { ItemState.Sending, ItemState.Idle, ItemState.Pending, ItemState.Completed });
            transitions.Add(ItemState.Sending, new ItemState[] { ItemState.Idle, ItemState.Pending });
            transitions.Add(ItemState.Idle, new ItemState[] { ItemState.Queued, ItemState.Pending, ItemState.Completed });
            transitions.Add(ItemState.Completed, new ItemState[] { ItemState.Idle });
            transitions.Add(ItemState.Pending, new ItemState[] { ItemState.Idle, ItemState.Completed });
            transitions.Add(ItemState.New, new ItemState[] { ItemState.Queued, ItemState.Idle, ItemState.Pending, ItemState.Completed });
            StateTransitions = transitions;

            SoftwareTagValue = null;

            byte[] encoded = Encoding.ASCII.GetBytes(Program.DataFolder);

            if (encoded != null)
            {
                // The array is one byte longer than the text, and that last byte stays zero
                // because new arrays start zeroed.
                SoftwareTagValue = new byte[encoded.GetLength(0) + 1];

                encoded.CopyTo(SoftwareTagValue, 0);
            }
        }


        /// <summary>
        /// Stores only the path and the album; nothing is read from disk until TryLoad or
        /// EnsureImageLoaded is called.
        /// </summary>
        internal PhotoFile(string filePath, AlbumItemList album)
        {
            this.album = album;
            path = filePath;
            _Name = System.IO.Path.GetFileNameWithoutExtension(path);
        }


        /// <summary>
        /// Builds a new instance for the same path and copies each value onto it. Reading
        /// OriginalImage goes through EnsureImageLoaded and can load the full image from disk, and
        /// the image setters store clones, so the copy owns its own bitmaps. _PropertyItems is
        /// shared by reference, not cloned. State is assigned through its setter, so the value is
        /// checked against the transition table starting from the new object's initial state, and a
        /// refused value is only logged.
        /// </summary>
        internal PhotoFile Copy()
        {
            PhotoFile copy = new PhotoFile(path, album);
            {
                copy.AspectRatio = AspectRatio;
                copy.SizeText = SizeText;
                copy.Position = Position;
                copy.FileName = FileName;
                copy.Loaded = Loaded;
                copy.Selected = Selected;
                copy.DataSize = DataSize;
                copy.JpegQuality = JpegQuality;
                copy.OriginalImage = OriginalImage;
                copy.OriginalSize = OriginalSize;
                copy._PreviewSize = _PreviewSize;
                copy.WorkingImage = WorkingImage;
                copy.Resolution = Resolution;
                copy._PropertyItems = _PropertyItems;
                copy.fileInfoLoaded = fileInfoLoaded;
                copy._Orientation = RotationAngle;
                copy.Title = Title;
                copy.State = State;
                copy.Comment = Comment;
                copy.FileSizeMb = FileSizeMb;
                copy.Scale = Scale;
            }
            return copy;
        }



        #region Dispose
        /// <summary>
        /// Disposes both bitmaps and sets them to null, but leaves the loaded flags and the other
        /// fields as they are.
        /// </summary>
        public void Dispose()
        {
            if (_Thumbnail != null)
            {
                _Thumbnail.Dispose();
                _Thumbnail = null;
            }
            if (_Image != null)
            {
                _Image.Dispose();
                _Image = null;
            }
            GC.SuppressFinalize(this);
        }
        #endregion Dispose

        /// <summary>
        /// Returns true right away once a load has finished. Otherwise it loads only when _Image is
        /// null; if a full image is already present, nothing is read and the current flag is
        /// returned. Any exception is logged with the path and turns into a false result instead of
        /// being thrown.
        /// </summary>
        internal bool TryLoad()
        {
            if (infoLoaded)
            {
                return true;
            }
            try
            {
                _ImageSizeRatio = 1d;
                if (_Image == null)
                {
                    _Image = GalriLix.SharedHelpers.LoadImage(path);
                    // The current orientation is passed in, so a reload turns the new preview back
                    // to the angle the user had set.
                    LoadExifData(_Orientation);
                    // Must run after LoadExifData, since the size text it builds uses the
                    // _ImageSize set there.
                    LoadFileInfo();
                    infoLoaded = true;
                }
            }
            catch (Exception ex)
            {
                GalriLix.CacheManager.LogException(ResourceStrings.LookupString(20509) + path, ex);
            }
            return infoLoaded;
        }

        /// <summary>
        /// Reads the metadata, the estimated JPEG quality and the pixel size from the full image.
        /// After that it builds the preview, rotates it and disposes the full image. A zero or
        /// negative width or height stops it before any preview is made, so the aspect ratio stays
        /// at the 1 that TryLoad set.
        /// </summary>
        private void LoadExifData(int orientation)
        {
            if (_Image == null)
            {
                return;
            }
            _PropertyItems = _Image.PropertyItems;
            _DataSize = ComputeDataSize(_PropertyItems);
            _JpegQuality = GalriLix.DImage.EstimateJpegQuality(path);
            _ImageSize = _Image.Size;

            if (_ImageSize.Width <= 0)
            {
                return;
            }
            if (_ImageSize.Height <= 0)
            {
                return;
            }

            _ImageSizeRatio = GalriLix.SharedHelpers.AspectRatio(_Image);
            // The preview fits PreviewMaxSize (235) at the image's aspect ratio.
            Size previewSize = GalriLix.SharedHelpers.ScaleSize(PreviewMaxSize, _ImageSizeRatio);
            _Thumbnail = GalriLix.SharedHelpers.ResizeImage(_Image, previewSize);

            // The resize helper can hand back the same instance; a clone keeps the preview alive
            // when ReleaseImages disposes _Image below.
            if (_Thumbnail == _Image)
            {
                _Thumbnail = (Image)_Image.Clone();
            }

            if (_Thumbnail != null)
            {
                // Resetting to 0 first makes Orientate rotate the fresh, unrotated preview by the
                // full requested angle.
                _Orientation = 0;
                Orientate(orientation);
                // false keeps the preview and frees only the full-size bitmap.
                ReleaseImages(false);
            }
        }


        #region property

        internal bool Loaded
        {
            get { return infoLoaded; }
            set { infoLoaded = value; }
        }

        internal bool Selected
        {
            get { return _Selected; }
            set { _Selected = value; }
        }

        internal double Resolution
        {
            get { return _Resolution; }
            set { _Resolution = value; }
        }

        internal double DataSize
        {
            get { return _DataSize; }
            set { _DataSize = value; }
        }

        internal int JpegQuality
        {
            get { return _JpegQuality; }
            set { _JpegQuality = value; }
        }

        internal static int MaxDimension
        {
            get { return MaxDimensionValue; }
        }

        internal int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        /// <summary>
        /// Setting a new angle while a preview exists rotates it through Orientate. _Orientation is
        /// then set to the given value in every case, even when Orientate applied no turn, for
        /// example for an angle that is not a multiple of 90.
        /// </summary>
        public short RotationAngle
        {
            get
            {
                return this._Orientation;
            }
            set
            {
                if (_Thumbnail != null && this._Orientation != value)
                {
                    Orientate(value);
                }
                this._Orientation = value;
            }
        }

        internal double AspectRatio
        {
            get { return _ImageSizeRatio; }
            set { _ImageSizeRatio = value; }
        }

        internal AlbumItemList Album
        {
            get { return album; }
        }

        internal Size OriginalSize
        {
            get { return _ImageSize; }
            set { _ImageSize = value; }
        }

        internal Size ThumbnailSize
        {
            get { return _PreviewSize; }
            set { _PreviewSize = value; }
        }

        internal double Scale
        {
            get { return _Scale; }
            set { _Scale = value; }
        }

        internal string FileName
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        internal string DirectoryPath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(path);
            }
        }

        internal string FileNameWithExtension
        {
            get
            {
                return System.IO.Path.GetFileName(path);
            }
        }

        public string FilePath
        {
            get
            {
                return this.path;
            }
        }

        internal string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }

        internal string Caption
        {
            get
            {
                return this._Caption;
            }
            set
            {
                this._Caption = value;
            }
        }

        internal string Comment
        {
            get
            {
                return this._Comment;
            }
            set
            {
                this._Comment = value;
            }
        }

        internal ItemState State
        {
            get
            {
                lock (lockObject)
                {
                    return this._State;
                }
            }
            // A value equal to the current state is ignored quietly. Any other value is applied
            // only if CanTransition allows it; otherwise a warning with the old state, the new
            // state and the name is logged, and the state stays as it was.
            set
            {
                lock (lockObject)
                {
                    if (value != this._State)
                    {
                        bool allowed = this.CanTransition(value);
                        if (allowed)
                        {
                            this._State = value;
                        }
                        else
                        {
                            GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, string.Format(ResourceStrings.LookupString(20529), this._State, value, this._Name));
                        }
                    }
                }
            }
        }

        internal string SizeText
        {
            get { return _SizeText; }
            set { _SizeText = value; }
        }

        internal double FileSizeMb
        {
            get { return originalFileSize; }
            set { originalFileSize = value; }
        }

        /// <summary>
        /// Converts at 1e6 bytes per unit: 2.5 gives 2,500,000. The result is cast to int.
        /// </summary>
        internal int FileSizeBytes
        {
            get { return (int)(originalFileSize * 1e+06); }
        }

        internal static int PreviewSizeLimit
        {
            get { return PreviewMaxSize; }
        }

        internal Image WorkingImage
        {
            get
            {
                return _Thumbnail;
            }
            // Stores a clone, so the caller keeps ownership of the passed image. A null value
            // is stored as null.
            set
            {
                _Thumbnail = (Image)value?.Clone();
            }
        }

        /// <summary>
        /// Reading it can load the full image from disk, which LoadExifData had freed.
        /// </summary>
        public Image OriginalImage
        {
            get
            {
                EnsureImageLoaded();
                return _Image;
            }
            // Stores a clone, so the caller keeps ownership of the passed image. A null value
            // is stored as null.
            set
            {
                _Image = (Image)value?.Clone();
            }
        }

        internal string InfoText
        {
            get
            {
                return string.Format(ResourceStrings.LookupString(20599), _Name, _SizeText, originalFileSize);
            }
        }

        #endregion property


        /// <summary>
        /// Looks up the allowed targets for the current state. For example, from Completed only
        /// Idle is accepted, and from Sending only Idle or Pending. It reads _State without taking
        /// the lock; the State setter calls it while holding the lock.
        /// </summary>
        internal bool CanTransition(ItemState value)
        {
            bool allowed = false;

            if (StateTransitions.ContainsKey(this._State))
            {
                ItemState[] targets = StateTransitions[_State];
                foreach (ItemState next in targets)
                {
                    if (value == next)
                    {
                        allowed = true;
                        break;
                    }
                }
            }
            return allowed;
        }


        /// <summary>
        /// Fills _Image directly when the file exists, which skips metadata, preview and flags;
        /// otherwise it falls back to the full TryLoad path.
        /// </summary>
        internal void EnsureImageLoaded()
        {
            if (_Image == null)
            {
                if (File.Exists(path))
                {
                    _Image = GalriLix.SharedHelpers.LoadImage(path);
                    return;
                }
                TryLoad();
            }
        }

        /// <summary>
        /// Forces Idle without the lock or the transition table, so it works even from states, such
        /// as Sending, whose table entry does not include Idle.
        /// </summary>
        internal void ResetState()
        {
            _State = ItemState.Idle;
        }

        /// <summary>
        /// Only Pending is moved to Idle; every other state is left as it is.
        /// </summary>
        internal void ClearPendingState()
        {
            if (_State == ItemState.Pending)
            {
                _State = ItemState.Idle;
            }
        }

        /// <summary>
        /// With true, the preview is disposed as well and infoLoaded is cleared, so the next
        /// TryLoad rebuilds everything. With false, only the full-size image is freed.
        /// </summary>
        public void ReleaseImages(bool clearThumbnail)
        {
            if (clearThumbnail)
            {
                if (_Thumbnail != null)
                {
                    _Thumbnail.Dispose();
                    _Thumbnail = null;
                    infoLoaded = false;
                }
            }
            if (_Image != null)
            {
                bool disposed = false;
                _Image.Dispose();
                // Loops until reading Height on the disposed image throws, and only then drops the
                // reference.
                while (!disposed)
                {
                    try
                    {
                        int height = _Image.Height;
                    }
                    catch
                    {
                        disposed = true;
                    }
                }
                _Image = null;
            }
        }

        /// <summary>
        /// Runs at most once per instance, because it returns early once fileInfoLoaded is set. A
        /// missing file or a read failure is logged and shown to the user in a message box, and the
        /// flag stays false so a later call tries again. For example, 3,400,000 bytes are stored as
        /// 3.4.
        /// </summary>
        private void LoadFileInfo()
        {
            if (!fileInfoLoaded)
            {
                string message;
                if (!File.Exists(path))
                {
                    message = string.Format(ResourceStrings.LookupString(20881), path);
                    GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Warning, message);
                    GalriLix.Dialogs.ShowMessage(Program.MainForm, message, ResourceStrings.LookupString(20934));
                    return;
                }
                try
                {
                    FileInfo info = new FileInfo(path);
                    originalFileSize = info.Length / 1e+06;
                    _SizeText = _ImageSize.Width.ToString() + ResourceStrings.LookupString(20969) + _ImageSize.Height.ToString();
                    fileInfoLoaded = true;
                }
                catch (Exception ex)
                {
                    message = string.Format(ResourceStrings.LookupString(20973), path);
                    GalriLix.CacheManager.LogException(message, ex);
                    message = ResourceStrings.LookupString(20743) + message;
                    GalriLix.Dialogs.ShowMessage(Program.MainForm, message, ResourceStrings.LookupString(20934));
                }
            }
        }


        #region Helper

        /// <summary>
        /// Adds each item's Len plus 10 bytes of overhead. For lengths 20, 4 and 100 the result is
        /// 124 + 30 = 154. An empty array gives 0, and a null array throws when the loop starts.
        /// </summary>
        internal static double ComputeDataSize(PropertyItem[] propertyItems)
        {
            int size = 0;
            int overhead = 10;
            foreach (PropertyItem item in propertyItems)
            {
                size += item.Len + overhead;
            }
            return ((double)size);
        }

        /// <summary>
        /// Adds 90 and wraps at 360: 270 becomes 0. The view parameter is not read.
        /// </summary>
        internal void RotateClockwise(AlbumView view)
        {
            int value = this._Orientation + 90;
            for (; value >= 360; value -= 360)
            {
            }
            Orientate(value);
        }

        /// <summary>
        /// Subtracts 90 and wraps below 0: 0 becomes 270.
        /// </summary>
        internal void RotateCounterClockwise(AlbumView view)
        {
            int value = _Orientation - 90;
            for (; value < 0; value += 360)
            {
            }
            Orientate(value);
        }

        /// <summary>
        /// Needs a non-null preview whenever the angle changes, because it rotates _Thumbnail in
        /// place.
        /// </summary>
        private void Orientate(int value)
        {
            // The rotation applied is the difference from the current angle: going from 270 to 0
            // gives -270, which GetRotateFlipType turns into a 90 degree turn.
            int difference = value - _Orientation;
            if (0 != difference)
            {
                RotateFlipType rotateFlip = GetRotateFlipType(difference);
                if (RotateFlipType.RotateNoneFlipNone != rotateFlip)
                {
                    _Thumbnail.RotateFlip(rotateFlip);
                    GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Debug, string.Format(ResourceStrings.LookupString(20798), FileName, difference));
                    _Orientation = (short)value;
                }
            }
        }


        /// <summary>
        /// Negative values are brought into range by adding 360; values of 360 or more are not
        /// reduced and give no rotation. Besides returning the type, a 90 or 270 turn inverts the
        /// stored aspect ratio, so a ratio of 1.5 becomes about 0.667.
        /// </summary>
        private RotateFlipType GetRotateFlipType(int value)
        {
            RotateFlipType rotateFlip = RotateFlipType.RotateNoneFlipNone;
            for (; value < 0; )
            {
                value += 360;
            }
            if (value == 90)
            {
                rotateFlip = RotateFlipType.Rotate90FlipNone;
                InvertAspectRatio();
            }
            else if (value == 180)
            {
                rotateFlip = RotateFlipType.Rotate180FlipNone;
            }
            if (270 == value)
            {
                rotateFlip = RotateFlipType.Rotate270FlipNone;
                InvertAspectRatio();
            }
            return rotateFlip;
        }


        /// <summary>
        /// The aspect ratio is inverted for 90 and 270 even when image is null, because
        /// GetRotateFlipType runs before the null check.
        /// </summary>
        internal void RotateImage(ref Image image, int rotateDegree)
        {
            RotateFlipType type = this.GetRotateFlipType(rotateDegree);
            if (null != image)
            {
                if (RotateFlipType.RotateNoneFlipNone != type)
                {
                    image.RotateFlip(type);
                }
            }
        }

        internal void ToggleSelected()
        {
            _Selected = !_Selected;
        }


        /// <summary>
        /// Copies metadata from _PropertyItems, which must already be loaded, onto the target image
        /// through SetExifProperty. It then recomputes _DataSize from the target's own items.
        /// </summary>
        internal void WritePropertyItems(Image image)
        {
            if (image.PropertyItems != null)
            {
                bool softwareSet = false;
                foreach (PropertyItem item in _PropertyItems)
                {
                    softwareSet |= SetExifProperty(image, item);
                }
                // softwareSet is true when any item was the Software tag. Otherwise the first source
                // item is reused as a carrier for a new Software tag, if the photo has metadata at all.
                if (!softwareSet && _PropertyItems.Length > 0)
                {
                    // This item is changed in place, so the stored _PropertyItems array also ends
                    // up with a Software tag in its first slot.
                    PropertyItem selectedProperty = _PropertyItems[0];
                    selectedProperty.Id = SoftwareTagId;
                    selectedProperty.Type = 2;
                    selectedProperty.Len = SoftwareTagValue.GetLength(0);
                    selectedProperty.Value = SoftwareTagValue;
                    image.SetPropertyItem(selectedProperty);
                }
                _DataSize = ComputeDataSize(image.PropertyItems);
            }
        }


        /// <summary>
        /// Writes the Software tag with its value replaced by SoftwareTagValue, writes the tags
        /// listed in CopiedTagIds without change, and skips all other tags. Only the Software tag
        /// makes it return true.
        /// </summary>
        private static bool SetExifProperty(Image image, PropertyItem property)
        {
            bool isSoftware = false;
            bool write = false;

            if (property.Id == SoftwareTagId)
            {
                property.Value = SoftwareTagValue;
                property.Len = SoftwareTagValue.GetLength(0);
                write = true;
                isSoftware = true;
            }
            else
            {
                foreach (int id in CopiedTagIds)
                {
                    if (property.Id == id)
                    {
                        write = true;
                        break;
                    }
                }
            }

            if (write)
            {
                image.SetPropertyItem(property);
            }

            return isSoftware;
        }

        /// <summary>
        /// Turns width over height into height over width: 0.75 becomes about 1.333. A ratio of 0
        /// gives infinity.
        /// </summary>
        internal void InvertAspectRatio()
        {
            _ImageSizeRatio = (1.0d / _ImageSizeRatio);
        }

        #endregion
    }
}
