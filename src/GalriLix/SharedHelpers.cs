/*
 * Static helpers for a Windows Forms client: placing controls, timing log lines, reading attribute
 * values out of XML, loading and shrinking images, resolving shortcut files, and indenting or
 * escaping text. Images flow from CreateThumbnail through LoadImage, then AspectRatio and
 * ScaleSize to size the result, then ResizeImage. Every shortcut-aware method goes through
 * IsShortcutFile and ResolveShortcutTarget, which share one shell object. The static constructor
 * builds all shared state before first use: the tables, the extension list, the format culture,
 * the indent text and the lock. Messages and failures are written through CacheManager rather than
 * thrown, except where noted below.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace GalriLix
{
    internal static class SharedHelpers
    {
        internal const int StartOfFrameBaseline = 192;
        internal const int StartOfFrameExtended = 193;
        internal const int JpegReserved = 200;
        internal const int DefineHuffmanTable = 196;
        internal const int RestartMarkerZero = 208;
        internal const int RestartMarkerOne = 209;
        internal const int StartOfImage = 216;
        internal const int EndOfImage = 217;
        internal const int StartOfScan = 218;
        internal const int DefineRestartInterval = 221;
        internal const int AppMarkerZero = 224;
        internal const int AppMarkerOne = 225;
        internal const int AppMarkerTwo = 226;
        internal const int AppMarkerTwelve = 236;
        internal const int AppMarkerThirteen = 237;
        internal const int DefineQuantizationTable = 219;
        internal const int MaxTableLength = 305;

        private static readonly uint[] LuminanceTable;

        private static readonly uint[] ChrominanceTable;

        private static readonly uint[] ZigzagOrder;

        /// <summary>
        /// Filled in the static constructor. Key 0 maps to LuminanceTable, and keys 1, 2 and 3 all
        /// share the same ChrominanceTable array.
        /// </summary>
        private static readonly Dictionary<int, uint[]> QuantizationTables;

        private static readonly string ImageExtensions;

        /// <summary>
        /// A single COM shell object, created once in the static constructor. ResolveShortcutTarget
        /// reads every shortcut through it.
        /// </summary>
        private static IWshRuntimeLibrary.WshShell Shell;

        private static readonly CultureInfo FormatCulture;

        private static readonly string IndentText;

        private static readonly int IndentWidth;

        /// <summary>
        /// The lock taken by LoadImage, so that only one image load runs at a time across all
        /// threads.
        /// </summary>
        private static object SyncRoot;

        /// <summary>
        /// Passed as the culture to the reflection call in LoadImage.
        /// </summary>
        internal static CultureInfo Culture
        {
            get
            {
                return FormatCulture;
            }
        }

        /// <summary>
        /// Only the X coordinate changes; the control's current Y is kept.
        /// </summary>
        internal static void SetLeft(Control control, int left)
        {
            control.Location = new Point(left, control.Location.Y);
        }

        /// <summary>
        /// Integer division rounds the offset down. With width 300 and a 101-pixel control, left is
        /// 99. A control wider than "width" gets a negative left.
        /// </summary>
        internal static void CenterHorizontally(int width, Control control)
        {
            int left = (width - control.Width) / 2;
            SharedHelpers.SetLeft(control, left);
        }

        internal static void LogElapsed(DateTime start, string prefix, int count)
        {
            // The tick difference uses local DateTime.Now, so "start" should also be a local time.
            TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - start.Ticks);
            string message = string.Concat(prefix, SharedHelpers.FormatElapsed(timeSpan, count));
            CacheManager.WriteLogEntry(LogLevel.Default, message);
        }

        /// <summary>
        /// Both "F2" calls format with the current culture, not FormatCulture.
        /// </summary>
        private static string FormatElapsed(TimeSpan elapsed, int count)
        {
            string perItem = "";
            string text = "";
            double totalSeconds = elapsed.TotalSeconds;
            if (count > 0)
            {
                // "count" is a count of items, and the per-item time is the total divided by it. A
                // count of zero or less skips the division and uses the plain total format.
                double secondsPerItem = totalSeconds / count;
                perItem = secondsPerItem.ToString("F2");
                // Example for the short case: 45 s over 3 items gives "(45.00s, 15.00s/song)".
                if (totalSeconds < 60)
                {
                    text = string.Format("({0}s, {1}s/song)", totalSeconds.ToString("F2"), perItem);
                }
                else
                {
                    // Splits the total into whole minutes and leftover seconds. For 150 s, minutes
                    // is 2.5 and fraction is 0.5. That gives whole minutes 2 and seconds 30.00,
                    // with a per-item value of 15.00 when count is 10.
                    double minutes = totalSeconds / 60.0;
                    double fraction = minutes - Math.Truncate(minutes);
                    text = string.Format(ResourceStrings.LookupString(6103), (minutes - fraction).ToString(ResourceStrings.LookupString(5914)), (60.0 * fraction).ToString("F2"), perItem);
                }
            }
            else
            {
                text = string.Format(ResourceStrings.LookupString(6016), totalSeconds);
            }
            return text;
        }

        /// <summary>
        /// If "key" is given, the search for "name" under album attributes runs only when some
        /// attribute has the value "key". If "key" is empty, "name" is looked up among all
        /// attributes. Any parse or lookup failure is logged and PreviewForm.DefaultContent is
        /// returned, as it is when nothing matches.
        /// </summary>
        internal static string ExtractXmlValue(string xml, string key, string name)
        {
            string content = PreviewForm.DefaultContent;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);
                XmlNode node = null;
                // The "key" test looks at attributes anywhere in the document. The "name" lookup
                // that follows is limited to attribute elements that are direct children of album
                // elements.
                if (!string.IsNullOrEmpty(key))
                {
                    node = SharedHelpers.GetNamedNode("//attribute", xmlDocument, key);
                    if (node != null)
                    {
                        node = SharedHelpers.GetNamedNode("//album/attribute", xmlDocument, name);
                    }
                }
                else
                {
                    node = SharedHelpers.GetNamedNode("//attribute", xmlDocument, name);
                }
                if (node != null)
                {
                    // InnerXml is returned as markup and is not passed through DecodeSpecialChars,
                    // unlike SelectNodeXml.
                    content = node.InnerXml;
                }
            }
            catch (Exception exception)
            {
                CacheManager.LogException(string.Concat("Error reading attribute value for \"", name, "\" from this XML: "), exception);
                content = PreviewForm.DefaultContent;
            }
            return content;
        }

        /// <summary>
        /// This returns the first node selected by XPath "xpath" whose "value" attribute equals "name"
        /// exactly (ordinal, case-sensitive), or null if none matches.
        /// </summary>
        private static XmlNode GetNamedNode(string xpath, XmlDocument document, string name)
        {
            // Although the query runs from the document element, the leading "//" makes it search
            // the whole document.
            XmlNodeList nodes = document.DocumentElement.SelectNodes(xpath);
            XmlNode found = null;
            IEnumerator enumerator = nodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)enumerator.Current;
                    XmlAttribute valueAttribute = (XmlAttribute)current.Attributes.GetNamedItem("value");
                    // Comparison uses the string != operator, so case and every character must
                    // match.
                    if (valueAttribute.Value != name)
                    {
                        continue;
                    }
                    found = current;
                    break;
                }
            }
            finally
            {
                // Disposes the enumerator if it supports disposal, the same cleanup a foreach loop
                // performs.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return found;
        }

        internal static double AspectRatio(Image image)
        {
            // Math.Max keeps a zero-height image from dividing by zero. A 400x0 image yields 400.
            return (double)image.Width / Math.Max(1, image.Height);
        }

        /// <summary>
        /// The longer side becomes "longSide" and the shorter side follows "ratio" (width over
        /// height). With longSide = 200 and ratio = 1.5 the result is 200x133. With ratio = 0.5 it
        /// is 100x200. A ratio of exactly 1 takes the second branch and gives a square.
        /// </summary>
        internal static Size ScaleSize(int longSide, double ratio)
        {
            Size size;
            if (ratio > 1)
            {
                size = new Size(longSide, (int)(longSide / ratio));
            }
            else
            {
                size = new Size((int)(longSide * ratio), longSide);
            }
            // Very extreme ratios truncate one side to 0, so both sides are clamped to at least 1.
            // With longSide 200 and ratio 500, the height 0 becomes 1.
            size.Width = Math.Max(size.Width, 1);
            size.Height = Math.Max(size.Height, 1);
            return size;
        }

        /// <summary>
        /// Returns null if the file does not exist or if either load path throws; the caller must
        /// check for null. The caller owns and disposes any bitmap returned.
        /// </summary>
        internal static Image LoadImage(string path)
        {
            Image image;
            IntPtr handle = IntPtr.Zero;
            Bitmap bitmap = null;
            // File.Exists is checked inside the lock, so the existence test and the load happen as
            // one step relative to other LoadImage calls.
            lock (SharedHelpers.SyncRoot)
            {
                if (File.Exists(path))
                {
                    try
                    {
                        // A zero status from the native GDI+ load means the returned handle is
                        // valid. That handle is then wrapped as a Bitmap through a non-public
                        // static member found by reflection. Any other status is logged and the
                        // load is retried with Image.FromFile.
                        if (DImage.GdiPlusNative.GdipLoadImageFromFile(path, out handle) == 0)
                        {
                            object[] args = new object[] { handle };
                            // Exceptions from the reflection call land in the catch below, leaving
                            // bitmap null.
                            bitmap = (Bitmap)typeof(Bitmap).InvokeMember(ResourceStrings.LookupString(5983), BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static, null, null, args, SharedHelpers.Culture);
                        }
                        else
                        {
                            CacheManager.WriteLogEntry(LogLevel.Error, string.Format(ResourceStrings.LookupString(5963), path));
                            bitmap = (Bitmap)Image.FromFile(path);
                        }
                    }
                    catch (Exception exception)
                    {
                        CacheManager.LogException(string.Format(ResourceStrings.LookupString(2192), path), exception);
                    }
                }
                image = bitmap;
            }
            return image;
        }

        internal static Image CreateThumbnail(string path, int maxSize)
        {
            Image thumbnail = null;
            // Example: a 400x300 image with maxSize 100 has ratio 1.333 and becomes a 100x75
            // thumbnail.
            Image image = SharedHelpers.LoadImage(path);
            if (image != null)
            {
                // The thumbnail box is square with side "maxSize", and the longer side of the image is
                // fitted to it.
                Size size = SharedHelpers.ScaleSize(maxSize, SharedHelpers.AspectRatio(image));
                thumbnail = SharedHelpers.ResizeImage(image, size);
                // ResizeImage hands back a new image, so the full-size one is released here.
                image.Dispose();
            }
            else
            {
                CacheManager.WriteLogEntry(LogLevel.Debug, string.Format("Image.Load() failure:Load(..) return null {0}", path));
            }
            return thumbnail;
        }

        /// <summary>
        /// Returns a new image the caller must dispose, or null when "source" is null or drawing
        /// fails. The source stays owned by the caller.
        /// </summary>
        internal static Image ResizeImage(Image source, Size target)
        {
            Graphics graphic = null;
            Image image = null;
            if (source != null)
            {
                Size size = source.Size;
                // Images whose longer side already fits within the target's longer side are
                // cloned, not enlarged. An 80x60 source with a 100x75 target comes back as an
                // 80x60 copy.
                if (Math.Max(size.Width, source.Size.Height) <= Math.Max(target.Width, target.Height))
                {
                    image = (Image)source.Clone();
                }
                else
                {
                    // The new bitmap is handed to the caller on success. If DrawImage throws,
                    // image stays null and this bitmap is disposed.
                    Bitmap bitmap = new Bitmap(target.Width, target.Height);
                    Rectangle rectangle = new Rectangle(0, 0, target.Width, target.Height);
                    graphic = Graphics.FromImage(bitmap);
                    try
                    {
                        try
                        {
                            // The whole source is stretched into the target rectangle. The aspect
                            // ratio is kept only if "target" came from ScaleSize.
                            graphic.DrawImage(source, rectangle, 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
                            image = bitmap;
                        }
                        catch (Exception exception)
                        {
                            CacheManager.LogException("Image resize failure", exception);
                            bitmap.Dispose();
                        }
                    }
                    finally
                    {
                        if (graphic != null)
                        {
                            graphic.Dispose();
                        }
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Decides by the extension alone; the file is neither opened nor required to exist.
        /// </summary>
        internal static bool IsImageFile(string path)
        {
            return SharedHelpers.IsImageExtension(Path.GetExtension(path));
        }

        internal static bool IsImageExtension(string extension)
        {
            bool isImage = false;
            if (!string.IsNullOrEmpty(extension))
            {
                // This is a substring search within the single ImageExtensions string, run after
                // lowercasing the extension.
                isImage = SharedHelpers.ImageExtensions.Contains(extension.ToLower(CultureInfo.CurrentCulture));
            }
            return isImage;
        }

        internal static bool IsImageFileValid(string path)
        {
            string message;
            bool isValid = false;
            // A missing file is logged as an error. An existing file with a non-image extension
            // returns false without logging.
            if (!File.Exists(path))
            {
                message = string.Format(ResourceStrings.LookupString(2286), path, ResourceStrings.LookupString(2073));
                CacheManager.WriteLogEntry(LogLevel.Error, message);
            }
            else if (SharedHelpers.IsImageFile(path))
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Each path is resolved through shortcuts first, and directories are searched recursively.
        /// The scan stops at the first image found. Null or empty input gives false.
        /// </summary>
        internal static bool ContainsImageFiles(string[] paths)
        {
            bool found = false;
            if (paths != null)
            {
                for (int i = 0; i < paths.Length; i++)
                {
                    string path = SharedHelpers.ResolveShortcutPath(paths[i]);
                    // Entries read from a directory are resolved again on the recursive call, so
                    // shortcuts inside folders are followed too.
                    if (SharedHelpers.IsDirectory(path))
                    {
                        string[] fileSystemEntries = Directory.GetFileSystemEntries(path);
                        found = SharedHelpers.ContainsImageFiles(fileSystemEntries);
                    }
                    else
                    {
                        found = SharedHelpers.IsImageFile(path);
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }
            return found;
        }

        internal static void OpenUri(Control owner, Uri uri, bool relative)
        {
            Uri absoluteUri;
            if (relative)
            {
                // The two strings are joined with no separator added, so the slash must already be
                // on the endpoint or on the relative part.
                absoluteUri = new Uri(string.Concat(PhotoService.EndpointUri.ToString(), uri.ToString()), UriKind.Absolute);
            }
            else
            {
                absoluteUri = uri;
            }
            SharedHelpers.OpenInBrowser(owner, absoluteUri);
        }

        internal static void OpenInBrowser(Control owner, Uri uri)
        {
            using (Process process = new Process())
            {
                // The URI string is started as the process file name, so the system's handler for
                // that scheme opens it. A failure is logged and also shown to the user through an
                // error dialog owned by "owner".
                ProcessStartInfo processStartInfo = new ProcessStartInfo(uri.ToString(), "");
                process.StartInfo = processStartInfo;
                try
                {
                    process.Start();
                }
                catch (Exception exception)
                {
                    string message = string.Format("Cannot open uri {0} : with error {1}", uri.ToString(), exception.Message);
                    CacheManager.WriteLogEntry(LogLevel.Error, message);
                    Dialogs.ShowError(owner, message);
                }
            }
        }

        /// <summary>
        /// Order is kept, and only the first occurrence of a path is added. Shortcuts are replaced
        /// by their targets, and targets that no longer exist are dropped. Comparison is by exact
        /// string, so paths that differ only in case are both kept.
        /// </summary>
        internal static StringCollection ResolveUniquePaths(StringCollection paths)
        {
            StringCollection unique = new StringCollection();
            string path;
            StringEnumerator stringEnumerator = paths.GetEnumerator();
            try
            {
                while (stringEnumerator.MoveNext())
                {
                    path = stringEnumerator.Current;
                    // Shortcuts need AddResolvedPath so that missing targets and duplicate targets
                    // are logged; plain duplicates are skipped without a log.
                    if (SharedHelpers.IsShortcutFile(path))
                    {
                        SharedHelpers.AddResolvedPath(unique, path);
                    }
                    else if (!unique.Contains(path))
                    {
                        unique.Add(path);
                    }
                }
            }
            finally
            {
                IDisposable disposable = stringEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return unique;
        }

        /// <summary>
        /// Adds the fully resolved target only when it exists as a file or directory. Otherwise the
        /// path is left out and a notice is logged.
        /// </summary>
        private static void AddResolvedPath(StringCollection paths, string shortcut)
        {
            string targetFile = SharedHelpers.ResolveShortcutPath(shortcut);
            if (File.Exists(targetFile) || Directory.Exists(targetFile))
            {
                if (!paths.Contains(targetFile))
                {
                    paths.Add(targetFile);
                }
                else
                {
                    // The notice names the shortcut, which exists as a file, so LogFileNotice logs
                    // only this text.
                    SharedHelpers.LogFileNotice(shortcut, ResourceStrings.LookupString(2133));
                }
            }
            else
            {
                // Neither a file nor a directory exists at the target, so LogFileNotice appends
                // its missing-file text and the entry is always logged.
                SharedHelpers.LogFileNotice(targetFile, "");
            }
        }

        /// <summary>
        /// Writes a debug entry when "notice" is non-empty or when "path" is not an existing file.
        /// A directory path counts as not existing here.
        /// </summary>
        internal static void LogFileNotice(string path, string notice)
        {
            string text = notice;
            if (!File.Exists(path))
            {
                text += ResourceStrings.LookupString(2168);
            }
            if (!string.IsNullOrEmpty(text))
            {
                CacheManager.WriteLogEntry(LogLevel.Debug, string.Format(ResourceStrings.LookupString(2441), path, text));
            }
        }

        internal static bool IsDirectory(string path)
        {
            bool isDirectory = false;
            if (!string.IsNullOrEmpty(path))
            {
                FileInfo fileInfo = new FileInfo(SharedHelpers.ResolveShortcutPath(path));
                // A negative value converted to FileAttributes has the Directory bit set (-1 has
                // every bit set). The >= 0 test keeps such a value from reporting a directory.
                isDirectory = fileInfo.Attributes >= 0 && (fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
            }
            return isDirectory;
        }

        internal static bool IsShortcutFile(string path)
        {
            bool isShortcut = false;
            if (!string.IsNullOrEmpty(path))
            {
                // True only for an existing file whose extension matches the resource string,
                // compared ignoring case.
                isShortcut = File.Exists(path) && string.Compare(Path.GetExtension(path), ResourceStrings.LookupString(2481), true, CultureInfo.CurrentCulture) == 0;
            }
            return isShortcut;
        }

        internal static string ResolveShortcutPath(string argPath)
        {
            if (SharedHelpers.IsShortcutFile(argPath))
            {
                return SharedHelpers.ResolveShortcutTarget(argPath);
            }
            else
            {
                return argPath;
            }
        }

        /// <summary>
        /// Returns exactly one entry per input, in the same order, keeping duplicates and
        /// non-existent targets. ResolveUniquePaths is the filtering version.
        /// </summary>
        internal static StringCollection ResolveAllShortcuts(StringCollection paths)
        {
            StringCollection resolved = new StringCollection();
            string path;
            StringEnumerator stringEnumerator = paths.GetEnumerator();
            try
            {
                while (stringEnumerator.MoveNext())
                {
                    path = stringEnumerator.Current;
                    resolved.Add(SharedHelpers.ResolveShortcutPath(path));
                }
            }
            finally
            {
                IDisposable disposable = stringEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return resolved;
        }

        /// <summary>
        /// Expects "argPath" to be a shortcut file. Chains are followed until the target is no
        /// longer a shortcut file, so the final target is returned.
        /// </summary>
        internal static string ResolveShortcutTarget(string argPath)
        {
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)SharedHelpers.Shell.CreateShortcut(argPath);
            string targetPath = shortcut.TargetPath;
            while (SharedHelpers.IsShortcutFile(targetPath))
            {
                targetPath = SharedHelpers.ResolveShortcutTarget(targetPath);
            }
            return targetPath;
        }

        /// <summary>
        /// Writes the indent, then the line, then the resource line terminator, in that order.
        /// </summary>
        internal static void AppendIndented(string line, int level, StringBuilder builder)
        {
            builder.Append(SharedHelpers.GetIndent(level));
            builder.Append(line);
            builder.Append(ResourceStrings.LookupString(2474));
        }

        internal static string GetIndent(int level)
        {
            // Takes level * IndentWidth characters of IndentText. For example, level 3 gives the
            // first 6 characters. A negative level, or one whose width runs past IndentText, makes
            // Substring throw.
            return SharedHelpers.IndentText.Substring(0, level * SharedHelpers.IndentWidth);
        }

        /// <summary>
        /// Five replacements run in a fixed sequence. DecodeSpecialChars swaps the same five pairs
        /// back in the same sequence.
        /// </summary>
        internal static string EncodeSpecialChars(string argString)
        {
            return argString.Replace(ResourceStrings.LookupString(2472), ResourceStrings.LookupString(2478)).Replace(ResourceStrings.LookupString(2464), ResourceStrings.LookupString(2470)).Replace(ResourceStrings.LookupString(2523), ResourceStrings.LookupString(2521)).Replace(ResourceStrings.LookupString(2514), ResourceStrings.LookupString(2512)).Replace(ResourceStrings.LookupString(2507), ResourceStrings.LookupString(2505));
        }

        private static string DecodeSpecialChars(string argString)
        {
            return argString.Replace(ResourceStrings.LookupString(2478), ResourceStrings.LookupString(2472)).Replace(ResourceStrings.LookupString(2470), ResourceStrings.LookupString(2464)).Replace(ResourceStrings.LookupString(2521), ResourceStrings.LookupString(2523)).Replace(ResourceStrings.LookupString(2512), ResourceStrings.LookupString(2514)).Replace(ResourceStrings.LookupString(2505), ResourceStrings.LookupString(2507));
        }

        /// <summary>
        /// Returns an empty string when "nav" is null, when "selector" is empty, or when nothing
        /// matches. Only the first matching node is read.
        /// </summary>
        internal static string SelectNodeXml(XPathNavigator nav, string selector)
        {
            string innerXml = "";
            if (nav != null)
            {
                if (!string.IsNullOrEmpty(selector))
                {
                    XPathNavigator xPathNavigator = nav.SelectSingleNode(selector);
                    if (xPathNavigator != null)
                    {
                        // Undoes EncodeSpecialChars on the selected node's inner XML before
                        // returning it.
                        innerXml = SharedHelpers.DecodeSpecialChars(xPathNavigator.InnerXml);
                    }
                }
            }
            return innerXml;
        }

        /// <summary>
        /// Runs once before the first member access. If any lookup or the shell creation throws,
        /// the type fails to initialize and every later use of the class throws too.
        /// </summary>
        static SharedHelpers()
        {
            uint[] luminance = new uint[] { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
            uint[] chrominance = new uint[] { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
            uint[] zigzag = new uint[] { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
            SharedHelpers.LuminanceTable = luminance;
            SharedHelpers.ChrominanceTable = chrominance;
            SharedHelpers.ZigzagOrder = zigzag;
            Dictionary<int, uint[]> tables = new Dictionary<int, uint[]>();
            tables.Add(0, SharedHelpers.LuminanceTable);
            tables.Add(1, SharedHelpers.ChrominanceTable);
            tables.Add(2, SharedHelpers.ChrominanceTable);
            tables.Add(3, SharedHelpers.ChrominanceTable);
            SharedHelpers.QuantizationTables = tables;
            SharedHelpers.ImageExtensions = ResourceStrings.LookupString(2374);
            SharedHelpers.Shell = new IWshRuntimeLibrary.WshShell();
            // The true argument lets the user's own regional overrides apply to this culture.
            SharedHelpers.FormatCulture = new CultureInfo(ResourceStrings.LookupString(2533), true);
            SharedHelpers.IndentText = ResourceStrings.LookupString(2335);
            // GetIndent multiplies the level by this width, so each level adds two characters of
            // IndentText.
            SharedHelpers.IndentWidth = 2;
            SharedHelpers.SyncRoot = new object();
        }
    }
}
