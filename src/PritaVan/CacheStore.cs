using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GalriLix;

namespace PritaVan
{
    /// <summary>
    /// Index files of published albums: one file per album in the FolderKind.AlbumIndex folder, one
    /// "Field=value" line per EntryField. AlbumForm lists and reads them.
    /// </summary>
    internal static class CacheStore
    {
        // Stored dates: UTC, sortable, read back by PhotoImporter.ParseDate.
        private const string StoredDateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'";

        private static readonly Encoding fileEncoding = new UTF8Encoding(false);

        /// <summary>
        /// The format AlbumForm shows dates in (a DateTime format string, not a file extension).
        /// </summary>
        internal static string Extension
        {
            get
            {
                return "d";
            }
        }

        /// <summary>
        /// Reads one index file into entry. False when the file cannot be read.
        /// </summary>
        internal static bool TryLoadIndex(string path, ref Dictionary<EntryField, string> entry)
        {
            string[] lines;

            try
            {
                lines = File.ReadAllLines(path, fileEncoding);
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            if (entry == null)
            {
                entry = new Dictionary<EntryField, string>();
            }

            // AlbumForm reads these without ContainsKey. Content, Created2, Name and Expires are
            // left out when missing, so AlbumForm can drop a broken file.
            entry[EntryField.IsValid] = "";
            entry[EntryField.Flag] = "";
            entry[EntryField.Count] = "";
            entry[EntryField.Url] = "";
            entry[EntryField.Location] = "";

            foreach (string line in lines)
            {
                // Values may hold '=', so only the first one splits.
                int split = line.IndexOf('=');

                if (split <= 0)
                {
                    continue;
                }

                EntryField field;
                string name = line.Substring(0, split);

                if (Enum.TryParse(name, false, out field) && Enum.IsDefined(typeof(EntryField), name))
                {
                    entry[field] = line.Substring(split + 1);
                }
            }

            // Source is always the file itself, whatever the file says.
            entry[EntryField.Source] = path;

            return true;
        }

        /// <summary>
        /// Full path of the index file of the album at location; "" when location is empty.
        /// </summary>
        internal static string FindCacheFile(string location)
        {
            if (string.IsNullOrEmpty(location))
            {
                return "";
            }

            return Path.Combine(AlbumStorage.GetFolderPath(FolderKind.AlbumIndex), EncodeName(location) + AlbumStorage.GetFileName(FileKind.AlbumIndex));
        }

        /// <summary>
        /// Rewrites the entry's index file. Returns "" on success, otherwise the error text.
        /// </summary>
        internal static string SaveIndex(Dictionary<EntryField, string> entry)
        {
            string path;

            if (entry.ContainsKey(EntryField.Source))
            {
                path = entry[EntryField.Source];
            }
            else if (entry.ContainsKey(EntryField.Location))
            {
                path = FindCacheFile(entry[EntryField.Location]);
            }
            else
            {
                path = "";
            }

            return WriteIndex(path, entry);
        }

        /// <summary>
        /// Writes the index file of a newly published album. Returns "" on success, otherwise the
        /// error text.
        /// </summary>
        internal static string SaveEntry(AlbumOptions settings)
        {
            Dictionary<EntryField, string> entry = new Dictionary<EntryField, string>();

            DateTime created = settings.CreatedDate;
            DateTime createdUtc = created.ToUniversalTime();

            // The upload gives the link without a scheme in Notes (AboutForm shows it).
            string link = settings.Notes ?? "";
            string location = GetLocation(link);

            // "" is "not set": AlbumForm hides entries whose IsValid is 9456.
            entry[EntryField.IsValid] = "";
            entry[EntryField.Flag] = settings.IsPrivate ? ResourceStrings.LookupString(9456) : "";
            entry[EntryField.Count] = settings.Position.ToString();
            entry[EntryField.Content] = createdUtc.ToString(StoredDateFormat, CultureInfo.InvariantCulture);
            entry[EntryField.Created2] = created.ToString(Extension);
            entry[EntryField.Name] = settings.Caption;

            // The service's expiry is not known here; the album is taken to live Position days.
            // An extension later stores the date the service returns.
            entry[EntryField.Expires] = createdUtc.AddDays(settings.Position).ToString(StoredDateFormat, CultureInfo.InvariantCulture);

            entry[EntryField.Url] = settings.Key;
            entry[EntryField.Author] = settings.Author ?? "";
            entry[EntryField.Location] = location;

            string path;

            if (string.IsNullOrEmpty(location))
            {
                // No location to name the file by: the time makes the name unique.
                path = Path.Combine(AlbumStorage.GetFolderPath(FolderKind.AlbumIndex), DateTime.Now.Ticks.ToString() + AlbumStorage.GetFileName(FileKind.AlbumIndex));
            }
            else
            {
                path = FindCacheFile(location);
            }

            return WriteIndex(path, entry);
        }

        /// <summary>
        /// The name with the characters AlbumItemList does not allow removed.
        /// </summary>
        internal static string SanitizeName(string name)
        {
            if (name == null)
            {
                return "";
            }

            StringBuilder result = new StringBuilder(name.Length);

            foreach (char c in name)
            {
                if (AlbumItemList.IsAllowedChar(c))
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        private static string WriteIndex(string path, Dictionary<EntryField, string> entry)
        {
            List<string> lines = new List<string>();

            foreach (EntryField field in Enum.GetValues(typeof(EntryField)))
            {
                // Source is the file's own path and is set on reading.
                if (field == EntryField.Source || !entry.ContainsKey(field))
                {
                    continue;
                }

                // One line per field, so line breaks inside a value become spaces.
                string value = (entry[field] ?? "").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');

                lines.Add(field.ToString() + "=" + value);
            }

            try
            {
                File.WriteAllLines(path, lines.ToArray(), fileEncoding);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                CacheManager.LogException(path, ex);

                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// The part of the link after the album site's address (11515), which AlbumForm puts back
        /// in front; "" when the link is not under that address.
        /// </summary>
        private static string GetLocation(string link)
        {
            Uri site;
            Uri album;

            if (string.IsNullOrEmpty(link) || !Uri.TryCreate(ResourceStrings.LookupString(11515), UriKind.Absolute, out site))
            {
                return "";
            }

            if (!Uri.TryCreate(site.Scheme + Uri.SchemeDelimiter + link, UriKind.Absolute, out album) || !album.AbsoluteUri.StartsWith(site.AbsoluteUri, StringComparison.Ordinal))
            {
                return "";
            }

            return album.AbsoluteUri.Substring(site.AbsoluteUri.Length);
        }

        /// <summary>
        /// A file name part unique per location: letters and digits stay, every other character
        /// becomes '_' and its four hex digits.
        /// </summary>
        private static string EncodeName(string location)
        {
            StringBuilder result = new StringBuilder();

            foreach (char c in location)
            {
                if (c < 128 && char.IsLetterOrDigit(c))
                {
                    result.Append(c);
                }
                else
                {
                    result.Append('_');
                    result.Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                }
            }

            return result.ToString();
        }
    }
}
