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

        private static readonly Dictionary<int, uint[]> QuantizationTables;

        private static readonly string ImageExtensions;

        private static IWshRuntimeLibrary.WshShell Shell;

        private static readonly CultureInfo FormatCulture;

        private static readonly string IndentText;

        private static readonly int IndentWidth;

        private static object SyncRoot;

        internal static CultureInfo Culture
        {
            get
            {
                return FormatCulture;
            }
        }

        internal static void SetLeft(Control a, int b)
        {
            a.Location = new Point(b, a.Location.Y);
        }

        internal static void CenterHorizontally(int a, Control b)
        {
            int num = (a - b.Width) / 2;
            SharedHelpers.SetLeft(b, num);
        }

        internal static void LogElapsed(DateTime num, string a, int b)
        {
            // The tick difference uses local DateTime.Now, so "num" should also be a local time.
            TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - num.Ticks);
            string str = string.Concat(a, SharedHelpers.FormatElapsed(timeSpan, b));
            CacheManager.WriteLogEntry(LogLevel.Default, str);
        }

        private static string FormatElapsed(TimeSpan a, int b)
        {
            string str1 = "";
            string str2 = "";
            double totalSeconds = a.TotalSeconds;
            if (b > 0)
            {
                // "b" is a count of items, and the per-item time is the total divided by it. A
                // count of zero or less skips the division and uses the plain total format.
                double totalSeconds1 = totalSeconds / (double)b;
                str1 = totalSeconds1.ToString("F2");
                if (totalSeconds < 60)
                {
                    str2 = string.Format("({0}s, {1}s/song)", totalSeconds.ToString("F2"), str1);
                }
                else
                {
                    // The total is split into whole minutes and leftover seconds. For 135 s,
                    // minutes = 2.25 and the fraction is 0.25, giving 2 minutes and 15.00 seconds.
                    double minutes = totalSeconds / 60.0;
                    double num = minutes - Math.Truncate(minutes);
                    str2 = string.Format(ResourceStrings.LookupString(6103), (minutes - num).ToString(ResourceStrings.LookupString(5914)), (60.0 * num).ToString("F2"), str1);
                }
            }
            else
            {
                str2 = string.Format(ResourceStrings.LookupString(6016), totalSeconds);
            }
            return str2;
        }

        /// <summary>
        /// If "b" is given, the search for "c" under album attributes runs only when some attribute
        /// has the value "b". If "b" is empty, "c" is looked up among all attributes. Any parse or
        /// lookup failure is logged and PreviewForm.DefaultContent is returned, as it is when
        /// nothing matches.
        /// </summary>
        internal static string ExtractXmlValue(string a, string b, string c)
        {
            string emptyString = PreviewForm.DefaultContent;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(a);
                XmlNode node = null;
                if (!string.IsNullOrEmpty(b))
                {
                    node = SharedHelpers.GetNamedNode("//attribute", xmlDocument, b);
                    if (node != null)
                    {
                        node = SharedHelpers.GetNamedNode("//album/attribute", xmlDocument, c);
                    }
                }
                else
                {
                    node = SharedHelpers.GetNamedNode("//attribute", xmlDocument, c);
                }
                if (node != null)
                {
                    emptyString = node.InnerXml;
                }
            }
            catch (Exception exception)
            {
                CacheManager.LogException(string.Concat("Error reading attribute value for \"", c, "\" from this XML: "), exception);
                emptyString = PreviewForm.DefaultContent;
            }
            return emptyString;
        }

        /// <summary>
        /// This returns the first node selected by XPath "a" whose "value" attribute equals "c"
        /// exactly (ordinal, case-sensitive), or null if none matches.
        /// </summary>
        private static XmlNode GetNamedNode(string a, XmlDocument b, string c)
        {
            XmlNodeList xmlNodeLists = b.DocumentElement.SelectNodes(a);
            XmlNode xmlNodes = null;
            IEnumerator enumerator = xmlNodeLists.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)enumerator.Current;
                    // Every selected node is expected to carry a "value" attribute.
                    XmlAttribute namedItem = (XmlAttribute)current.Attributes.GetNamedItem("value");
                    if (namedItem.Value != c)
                    {
                        continue;
                    }
                    xmlNodes = current;
                    break;
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return xmlNodes;
        }

        internal static double AspectRatio(Image image)
        {
            // The height is clamped to at least 1 so an image reporting zero height cannot cause a
            // division by zero.
            return (double)image.Width / (double)Math.Max(1, image.Height);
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
                size = new Size(longSide, (int)((double)longSide / ratio));
            }
            else
            {
                size = new Size((int)((double)longSide * ratio), longSide);
            }
            // Truncation of extreme ratios can produce 0. Both sides are clamped to 1 so the
            // Bitmap constructor never gets a zero dimension.
            size.Width = Math.Max(size.Width, 1);
            size.Height = Math.Max(size.Height, 1);
            return size;
        }

        /// <summary>
        /// Loads are serialized on SyncRoot, so only one thread at a time goes through this method.
        /// The result is null when the file does not exist or when either load path throws. Callers
        /// must be ready for a null return.
        /// </summary>
        internal static Image LoadImage(string path)
        {
            Image image;
            IntPtr handle = IntPtr.Zero;
            Bitmap bitmap = null;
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

        internal static Image ResizeImage(Image source, Size target)
        {
            Graphics graphic = null;
            Image image = null;
            if (source != null)
            {
                Size size = source.Size;
                // Only the longest side is compared. An image whose longest side already fits
                // within the target's longest side is cloned rather than scaled, so the result is
                // never enlarged. A clone is returned even here, so the caller gets an image
                // separate from the source.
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
                            // The whole source is stretched into the target rectangle. The target
                            // size should already keep the aspect ratio, as ScaleSize produces.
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
                            ((IDisposable)graphic).Dispose();
                        }
                    }
                }
            }
            return image;
        }

        internal static bool IsImageFile(string path)
        {
            return SharedHelpers.IsImageExtension(Path.GetExtension(path));
        }

        internal static bool IsImageExtension(string extension)
        {
            bool isImage = false;
            if (!string.IsNullOrEmpty(extension))
            {
                // The check is a substring search in one extension list, on the lowercased
                // extension including its dot.
                isImage = SharedHelpers.ImageExtensions.Contains(extension.ToLower(CultureInfo.CurrentCulture));
            }
            return isImage;
        }

        internal static bool IsImageFileValid(string path)
        {
            string message;
            bool isValid = false;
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
        /// Directories are searched recursively through their entries, and shortcuts are resolved
        /// before checking. The method stops at the first image found. Null or empty input returns
        /// false.
        /// </summary>
        internal static bool ContainsImageFiles(string[] paths)
        {
            bool found = false;
            if (paths != null)
            {
                string[] strArrays = paths;
                for (int num = 0; num < strArrays.Length; num++)
                {
                    string path = SharedHelpers.ResolveShortcutPath(strArrays[num]);
                    if (SharedHelpers.IsDirectory(path))
                    {
                        string[] fileSystemEntries = Directory.GetFileSystemEntries(path);
                        // The flag is overwritten on each entry, but the loop breaks as soon as it
                        // is true, so a later non-image cannot clear an earlier hit.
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

        internal static void OpenUri(Control a, Uri b, bool c)
        {
            Uri absoluteUri;
            if (c)
            {
                // The relative part is joined to the endpoint by plain string concatenation, so
                // any separator must already be in one of the two parts.
                absoluteUri = new Uri(string.Concat(PhotoService.EndpointUri.ToString(), b.ToString()), UriKind.Absolute);
            }
            else
            {
                absoluteUri = b;
            }
            SharedHelpers.OpenInBrowser(a, absoluteUri);
        }

        internal static void OpenInBrowser(Control a, Uri b)
        {
            // The URI is passed as the file to start, so the shell opens it with its default
            // handler. A failure is logged and shown to the user instead of being thrown.
            using (Process process = new Process())
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(b.ToString(), "");
                process.StartInfo = processStartInfo;
                try
                {
                    process.Start();
                }
                catch (Exception exception)
                {
                    string str = string.Format("Cannot open uri {0} : with error {1}", b.ToString(), exception.Message);
                    CacheManager.WriteLogEntry(LogLevel.Error, str);
                    Dialogs.ShowError(a, str);
                }
            }
        }

        /// <summary>
        /// Shortcuts are replaced by their existing targets. Duplicates, compared as exact strings,
        /// are kept only once. Shortcuts whose targets are missing are dropped and logged.
        /// </summary>
        internal static StringCollection ResolveUniquePaths(StringCollection a)
        {
            StringCollection strs = new StringCollection();
            string str;
            StringEnumerator stringEnumerator = a.GetEnumerator();
            try
            {
                while (stringEnumerator.MoveNext())
                {
                    str = stringEnumerator.Current;
                    if (SharedHelpers.IsShortcutFile(str))
                    {
                        SharedHelpers.AddResolvedPath(strs, str);
                    }
                    else if (!strs.Contains(str))
                    {
                        strs.Add(str);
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
            return strs;
        }

        private static void AddResolvedPath(StringCollection a, string b)
        {
            // A duplicate target is logged against the shortcut path. A missing target is logged
            // against the target path.
            string targetFile = SharedHelpers.ResolveShortcutPath(b);
            if (File.Exists(targetFile) || Directory.Exists(targetFile))
            {
                if (!a.Contains(targetFile))
                {
                    a.Add(targetFile);
                }
                else
                {
                    SharedHelpers.LogFileNotice(b, ResourceStrings.LookupString(2133));
                }
            }
            else
            {
                SharedHelpers.LogFileNotice(targetFile, "");
            }
        }

        internal static void LogFileNotice(string a, string b)
        {
            string text = b;
            if (!File.Exists(a))
            {
                text += ResourceStrings.LookupString(2168);
            }
            // A message is written only if the caller gave text or the file is missing.
            if (!string.IsNullOrEmpty(text))
            {
                CacheManager.WriteLogEntry(LogLevel.Debug, string.Format(ResourceStrings.LookupString(2441), a, text));
            }
        }

        internal static bool IsDirectory(string a)
        {
            bool flag = false;
            if (!string.IsNullOrEmpty(a))
            {
                FileInfo fileInfo = new FileInfo(SharedHelpers.ResolveShortcutPath(a));
                // FileInfo.Attributes reports -1 for a path that does not exist. The non-negative
                // check makes missing paths count as not a directory.
                flag = fileInfo.Attributes >= 0 && (fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
            }
            return flag;
        }

        internal static bool IsShortcutFile(string a)
        {
            bool flag = false;
            if (!string.IsNullOrEmpty(a))
            {
                // A shortcut must exist on disk and have the shortcut extension. The extension is
                // compared case-insensitively.
                flag = File.Exists(a) && string.Compare(Path.GetExtension(a), ResourceStrings.LookupString(2481), true, CultureInfo.CurrentCulture) == 0;
            }
            return flag;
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
        /// Unlike ResolveUniquePaths, this keeps order, duplicates and missing targets, with one
        /// output entry per input.
        /// </summary>
        internal static StringCollection ResolveAllShortcuts(StringCollection a)
        {
            StringCollection strs = new StringCollection();
            string str;
            StringEnumerator stringEnumerator = a.GetEnumerator();
            try
            {
                while (stringEnumerator.MoveNext())
                {
                    str = stringEnumerator.Current;
                    strs.Add(SharedHelpers.ResolveShortcutPath(str));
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
            return strs;
        }

        /// <summary>
        /// A target that is itself a shortcut is followed again, so chains resolve to their final
        /// target. A shortcut whose chain leads back to itself would never end.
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

        internal static void AppendIndented(string a, int b, StringBuilder c)
        {
            c.Append(SharedHelpers.GetIndent(b));
            c.Append(a);
            c.Append(ResourceStrings.LookupString(2474));
        }

        internal static string GetIndent(int a)
        {
            // This returns IndentWidth characters per level. A level asking for more characters
            // than IndentText holds throws ArgumentOutOfRangeException.
            return SharedHelpers.IndentText.Substring(0, a * SharedHelpers.IndentWidth);
        }

        internal static string EncodeSpecialChars(string argString)
        {
            return argString.Replace(ResourceStrings.LookupString(2472), ResourceStrings.LookupString(2478)).Replace(ResourceStrings.LookupString(2464), ResourceStrings.LookupString(2470)).Replace(ResourceStrings.LookupString(2523), ResourceStrings.LookupString(2521)).Replace(ResourceStrings.LookupString(2514), ResourceStrings.LookupString(2512)).Replace(ResourceStrings.LookupString(2507), ResourceStrings.LookupString(2505));
        }

        private static string DecodeSpecialChars(string argString)
        {
            // The replacements run in the same pair order as EncodeSpecialChars, with each pair
            // reversed, so the two calls undo each other for the pairs listed.
            return argString.Replace(ResourceStrings.LookupString(2478), ResourceStrings.LookupString(2472)).Replace(ResourceStrings.LookupString(2470), ResourceStrings.LookupString(2464)).Replace(ResourceStrings.LookupString(2521), ResourceStrings.LookupString(2523)).Replace(ResourceStrings.LookupString(2512), ResourceStrings.LookupString(2514)).Replace(ResourceStrings.LookupString(2505), ResourceStrings.LookupString(2507));
        }

        /// <summary>
        /// An empty string is returned for a null navigator, an empty selector or no match. A
        /// matched node's inner XML is decoded before it is returned.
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
                        innerXml = SharedHelpers.DecodeSpecialChars(xPathNavigator.InnerXml);
                    }
                }
            }
            return innerXml;
        }

        static SharedHelpers()
        {
            uint[] luminance = new uint[] { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
            uint[] chrominance = new uint[] { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
            uint[] zigzag = new uint[] { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
            SharedHelpers.LuminanceTable = luminance;
            SharedHelpers.ChrominanceTable = chrominance;
            SharedHelpers.ZigzagOrder = zigzag;
            // Key 0 maps to the first table, and keys 1 to 3 share the second table's array
            // instance.
            Dictionary<int, uint[]> tables = new Dictionary<int, uint[]>();
            tables.Add(0, SharedHelpers.LuminanceTable);
            tables.Add(1, SharedHelpers.ChrominanceTable);
            tables.Add(2, SharedHelpers.ChrominanceTable);
            tables.Add(3, SharedHelpers.ChrominanceTable);
            SharedHelpers.QuantizationTables = tables;
            SharedHelpers.ImageExtensions = ResourceStrings.LookupString(2374);
            // The shell object is created once from a CLSID held in resources and shared by all
            // shortcut resolution.
            SharedHelpers.Shell = new IWshRuntimeLibrary.WshShell();
            SharedHelpers.FormatCulture = new CultureInfo(ResourceStrings.LookupString(2533), true);
            SharedHelpers.IndentText = ResourceStrings.LookupString(2335);
            SharedHelpers.IndentWidth = 2;
            // SyncRoot is assigned last. LoadImage locks on it, so it must be set before any load.
            SharedHelpers.SyncRoot = new object();
        }
    }
}
