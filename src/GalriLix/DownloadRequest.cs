using System;

namespace GalriLix
{
    /// <summary>
    /// One signed request to the web service: the remote method's name, a caption for error
    /// text, the endpoint, the timeout and, once sent, the raw reply.
    /// </summary>
    internal class DownloadRequest
    {
        internal DownloadRequest(string name, string caption, Uri source)
            : this(name, caption, source, 100000)
        {
        }

        internal DownloadRequest(string name, string caption, Uri source, int timeout)
        {
            Name = name;
            Caption = caption;
            Source = source;
            Timeout = timeout;
        }

        internal string Name { get; }

        internal string Caption { get; }

        internal Uri Source { get; }

        internal int Timeout { get; }

        /// <summary>
        /// The raw reply; null until a reply was read.
        /// </summary>
        internal string Reply { get; set; }

        /// <summary>
        /// The key of the value that gets PhotoService's replacements in the URL.
        /// </summary>
        internal string ReplacementKey { get; set; }
    }
}
