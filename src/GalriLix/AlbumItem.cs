using System.Drawing;
using System.IO;

namespace GalriLix
{
    ///<summary>Data-transfer object describing an album item.</summary>
    internal class AlbumItem
    {
        #region Data Members -----------------------------------------------------------------------

        /// <summary>
        /// Unset fields start null; after Reset the strings are empty rather than null.
        /// </summary>
        private string _Path;
        private string _Caption;
        private string _Description;
        private Image _Thumbnail;

        #endregion

        #region Constructors -----------------------------------------------------------------------

        ///<summary>Initializes a new instance of the <see cref="AlbumItem"/> class.</summary>
        internal AlbumItem()
        {
        }

        #endregion

        #region Internal Fields --------------------------------------------------------------------

        ///<summary>Whether the item has a file path.</summary>
        internal bool HasPath => !string.IsNullOrEmpty(_Path);

        ///<summary>Gets or sets the file path.</summary>
        internal string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        ///<summary>Gets or sets the caption.</summary>
        internal string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        ///<summary>Gets or sets the description.</summary>
        internal string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        ///<summary>Gets or sets the image.</summary>
        internal Image Thumbnail
        {
            get { return _Thumbnail; }
            set { _Thumbnail = value; }
        }

        #endregion

        #region Internal Methods -------------------------------------------------------------------

        ///<summary>Clears all values of the item.</summary>
        internal void Reset()
        {
            // The image is only dropped, not disposed; whoever created it keeps that
            // responsibility.
            _Thumbnail = null;
            _Path = string.Empty;
            _Caption = string.Empty;
            _Description = string.Empty;
        }

        #endregion
    }
}
