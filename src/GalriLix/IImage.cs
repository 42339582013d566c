using System.Drawing;

namespace GalriLix
{
    /// <summary>
    /// A photo as PhotoViewerForm shows it.
    /// </summary>
    internal interface IImage
    {
        string FilePath { get; }

        short RotationAngle { get; }

        Image OriginalImage { get; set; }

        void ReleaseImages(bool clearThumbnail);
    }

    /// <summary>
    /// The view that PhotoViewerForm removes photos from.
    /// </summary>
    internal interface IAlbumView
    {
        int PhotoCount { get; }

        void RemoveByPath(string path);
    }
}
