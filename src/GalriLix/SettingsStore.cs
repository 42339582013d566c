/*
 * Keeps application settings in memory as a dictionary keyed by SettingKey, and saves them to a
 * file as a BinaryFormatter-serialized Dictionary<string, string> keyed by names looked up from
 * resource strings. Load must run first: it records the file path, then either seeds the store
 * from the caller's defaults and writes them out, or reads the file, converts known names to keys
 * and merges in the defaults. A shared flag set by Load gates every setter, GetString (and so each
 * typed getter) and Save. Before a successful Load, reads therefore yield empty or zero values and
 * writes are dropped. The typed getters and setters convert points, sizes, booleans and integers
 * to and from the stored strings, and only keys already present can be set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing;


namespace GalriLix
{
    //-------------------------------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------------------------
    //-----------------------------------------------------------------------------     SettingsStore
    internal static class SettingsStore
    {
        // constants
        static readonly Dictionary<string, SettingKey> kvpConv;
        /// <summary>
        /// Separates the new value from the old value in a replacement entry passed to
        /// ApplyDefaults.
        /// </summary>
        static readonly string kstrDelimiter;

        // config
        static Dictionary<SettingKey, string> dictIni;

        // api
        static string strIniFile;


        /// <summary>
        /// Set by Load once the store holds usable data; while it is false, reads return empty
        /// values, and setters and Save do nothing.
        /// </summary>
        static bool bGoodReadFile;
        

        //------------------------------------------------------------------------------------
        #region ----------------- Boot  -------------
        // Constructor
        static SettingsStore()
        {
            // Maps each name stored in the file to its key; Load uses it forwards and GetKeyName
            // searches it backwards for Save. The names come from resource lookups, and a repeated
            // name would make this initializer throw when the class is first used.
            kvpConv = new Dictionary<string, SettingKey>()
            {
                { ResourceStrings.LookupString(1602), SettingKey.Title },
                { ResourceStrings.LookupString(1661), SettingKey.Author },
                { ResourceStrings.LookupString(14493), SettingKey.OutputFolder },
                { ResourceStrings.LookupString(14477), SettingKey.InputFolder },
                { ResourceStrings.LookupString(2032), SettingKey.Theme },
                { ResourceStrings.LookupString(2020), SettingKey.Language },
                { ResourceStrings.LookupString(1956), SettingKey.Width },
                { ResourceStrings.LookupString(1996), SettingKey.Height },
                { ResourceStrings.LookupString(1580), SettingKey.Columns },
                { ResourceStrings.LookupString(1619), SettingKey.Rows },
                { ResourceStrings.LookupString(1812), SettingKey.ShowHidden },
                { ResourceStrings.LookupString(1799), SettingKey.AutoStart },
                { ResourceStrings.LookupString(1933), SettingKey.Quality },
                { ResourceStrings.LookupString(1969), SettingKey.MaxItems },
                { ResourceStrings.LookupString(1870), SettingKey.FontName },
                { ResourceStrings.LookupString(1913), SettingKey.FontSize },
                { ResourceStrings.LookupString(1898), SettingKey.Username },
                { ResourceStrings.LookupString(1894), SettingKey.Password },
                { ResourceStrings.LookupString(1637), SettingKey.WindowPosition },
                { ResourceStrings.LookupString(1943), SettingKey.WindowSize },
                { ResourceStrings.LookupString(1835), SettingKey.LastOpened },
                { ResourceStrings.LookupString(1825), SettingKey.RecentFiles },
                { ResourceStrings.LookupString(1646), SettingKey.Enabled }
           };
            kstrDelimiter = "[]";
            dictIni = new Dictionary<SettingKey, string>();
            // Stays null until Load sets it; Save cannot reach it before then because the read
            // flag is still false.
            strIniFile = null;
        }

        //-----------------------------------------------------------------
        // reads the settings file, or creates it from the defaults when it is missing or empty
        internal static bool Load(string strFile, Dictionary<SettingKey, string> dictGood, Dictionary<SettingKey, string> dictBad)
        {
            FileInfo fileInfo = new FileInfo(strFile);
            // Recorded before either branch so that every Save, including the one just below,
            // writes back to this same path.
            strIniFile = strFile;
            bool bGood = false;

            // A zero-length file is treated like a missing one and is overwritten with the
            // defaults.
            if (!fileInfo.Exists || fileInfo.Length <= 0)
            {
                // The store takes the caller's dictionary instance itself, so later setters change
                // that same instance.
                dictIni = dictGood;
                bGoodReadFile = true;
                // Save runs only after the flag is set, because it writes nothing while the flag
                // is false. This path leaves bGood false, so Load returns true only after an
                // existing file was read.
                Save();
            }
            else
            {
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder checks every type named in the stream before it is created, so a
                    // file holding anything other than string-based generic collections throws
                    // here and lands in the catch.
                    formatter.Binder = new SettingsBinder();
                    Dictionary<string, string> dictFile;
                    using (Stream stream = File.OpenRead(strFile))
                    {
                        dictFile = (Dictionary<string, string>)formatter.Deserialize(stream);
                    }
                    // Names with no entry in kvpConv are dropped, so they disappear from the file
                    // at the next Save.
                    foreach (KeyValuePair<string, string> item in dictFile)
                    {
                        if (kvpConv.ContainsKey(item.Key))
                        {
                            dictIni.Add(kvpConv[item.Key], item.Value);
                        }
                    }

                    // Defaults are merged after the file's values, so stored values win and only
                    // missing keys take a default.
                    ApplyDefaults(dictGood, dictBad);
                    bGoodReadFile = true;
                    bGood = true;
                }
                catch (Exception ex)
                {
                    // The flag is not set on this path, so unless an earlier Load set it, the
                    // store stays inert and Load returns false.
                    CacheManager.LogException(ResourceStrings.LookupString(1768) + strFile, ex);
                }
            }

            return bGood;
        }


        // add missing defaults; dictBad holds "new" + delimiter + "old" to replace an old default still in use
        static void ApplyDefaults(Dictionary<SettingKey, string> dictGood, Dictionary<SettingKey, string> dictBad)
        {
            // dictBad may be null, in which case only missing keys are filled.
            bool bHaveBad = dictBad != null;

            foreach (SettingKey item in dictGood.Keys)
            {
                if (!dictIni.ContainsKey(item))
                {
                    dictIni.Add(item, dictGood[item]);
                }
                else if (bHaveBad && dictBad.ContainsKey(item) && dictBad[item].Contains(kstrDelimiter))
                {
                    // Worked case: an entry "B[]A" splits into "B" and "A", so a stored "A"
                    // becomes "B" while any other stored value is left alone.
                    string[] parts = dictBad[item].Split(new string[] { kstrDelimiter }, StringSplitOptions.None);
                    // An entry with more than one delimiter splits into three or more parts and is
                    // ignored.
                    if (parts.GetLength(0) != 2)
                    {
                        continue;
                    }
                    if (dictIni[item] == parts[1])
                    {
                        dictIni[item] = parts[0];
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a name-keyed dictionary from the store and overwrites the file; it returns
        /// false without touching the disk until Load has set the flag.
        /// </summary>
        internal static bool Save()
        {
            bool bResult = false;

            if (bGoodReadFile)
            {
                Dictionary<string, string> dictFile = new Dictionary<string, string>();
                // FileMode.Create truncates an existing file, so the previous contents are gone
                // before serialization starts.
                Stream stream = new FileStream(strIniFile, FileMode.Create, FileAccess.Write, FileShare.None);
                BinaryFormatter formatter = new BinaryFormatter();
                foreach (KeyValuePair<SettingKey, string> item in dictIni)
                {
                    string strName = GetKeyName(item.Key);
                    // Keys without a name in kvpConv all get the same fallback name from
                    // GetKeyName; the first one reached keeps that name and the rest are skipped.
                    if (!dictFile.ContainsKey(strName))
                    {
                        dictFile.Add(strName, item.Value);
                    }
                }
                // Writing uses no binder; the type check applies only when reading.
                formatter.Serialize(stream, dictFile);
                stream.Close();
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Reverse lookup by a linear scan over kvpConv; a key with no entry gets a fallback name
        /// from the resource strings.
        /// </summary>
        internal static string GetKeyName(SettingKey eItem)
        {
            string strName = ResourceStrings.LookupString(1586);

            foreach (KeyValuePair<string, SettingKey> item in kvpConv)
            {
                if (item.Value != eItem)
                {
                    continue;
                }
                strName = item.Key;
                break;
            }
            return strName;
        }

        // only lets the settings dictionary through when reading the file
        sealed class SettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType with false returns null instead of throwing when the type cannot be
                // found, and IsAllowed rejects null, so unknown types also end in the exception.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (!IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in settings file: " + typeName);
                }
                return type;
            }

            static bool IsAllowed(Type type)
            {
                if (type == null)
                {
                    return false;
                }
                // Arrays are judged by their element type, recursively, so nested arrays of
                // allowed types pass.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type == typeof(string))
                {
                    return true;
                }
                // Apart from string, only types from the core library's System.Collections.Generic
                // namespace can pass.
                if (type.Assembly != typeof(string).Assembly || type.Namespace != "System.Collections.Generic")
                {
                    return false;
                }
                // Each generic argument must be exactly string; a non-generic type in that
                // namespace has no arguments and so passes.
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (argument != typeof(string))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        //------------------------------------------------------------------------------------
        #endregion -------------------------- Boot ------------------------


        //------------------------------------------------------------------------------------
        #region ----------------- Read/Write Setting Values  -------------

        internal static string GetString(SettingKey eItem)
        {
            // Returns "" when the store is not loaded, the key is absent, or its value is null or
            // empty, so callers never receive null.
            string strResult = "";

            if (bGoodReadFile)
            {
                if (dictIni.ContainsKey(eItem))
                {
                    if (!string.IsNullOrEmpty(dictIni[eItem]))
                    {
                        strResult = dictIni[eItem];
                    }
                }
            }
            return strResult;
        }

        // folders are stored with a single trailing separator
        internal static void SetString(SettingKey eItem, string sValue)
        {
            if (bGoodReadFile)
            {
                // Keys not already in the store are ignored; only Load and ApplyDefaults add keys.
                if (dictIni.ContainsKey(eItem))
                {
                    // Null or empty input is stored as an empty string rather than null.
                    string uVal = "";
                    if (!string.IsNullOrEmpty(sValue))
                    {
                        // Only InputFolder is normalised. Doubled separators after the first
                        // character collapse in one pass, so a share path keeps its leading pair,
                        // then a trailing separator is added: "C:\a\\b" becomes "C:\a\b\". Because
                        // Replace runs once, three separators in a row become two.
                        if (eItem == SettingKey.InputFolder)
                        {
                            char cSeparator = Path.DirectorySeparatorChar;
                            string sSeparator = cSeparator.ToString();
                            sValue = sValue.Substring(0, 1) + sValue.Substring(1).Replace(sSeparator + sSeparator, sSeparator);
                            if (!sValue.EndsWith(sSeparator, StringComparison.CurrentCulture))
                            {
                                sValue += sSeparator;
                            }
                        }
                        uVal = sValue;
                    }
                    dictIni[eItem] = uVal;
                }
            }
        }

        internal static Point GetPoint(SettingKey eItem)
        {

            string valueString = GetString(eItem);
            Point pt = new Point();
            if (!string.IsNullOrEmpty(valueString))
            {
                // SetPoint writes "x, y". Splitting "10, 20" gives "10" and " 20", and
                // int.TryParse accepts the leading space, which yields Point(10, 20).
                string[] valueList = valueString.Split(',');
                // Any value without exactly one comma yields (0, 0).
                if (valueList.GetLength(0) != 2)
                {
                    return pt;
                }
                int x;
                int y;
                // Each coordinate falls back to 0 on its own, so "a, 5" gives (0, 5).
                if (!int.TryParse(valueList[0], out x))
                {
                    x = 0;
                }
                if (!int.TryParse(valueList[1], out y))
                {
                    y = 0;
                }
                pt = new Point(x, y);
            }

            return pt;

        }

        internal static void SetPoint(SettingKey eItem, Point pt)
        {
            if (bGoodReadFile)
            {
                if (dictIni.ContainsKey(eItem))
                {
                    // The comma-separated layout is what GetPoint splits apart.
                    string uVal = string.Format("{0}, {1}", pt.X, pt.Y);
                    dictIni[eItem] = uVal;
                }
            }
        }

        internal static Size GetSize(SettingKey eItem)
        {

            string valueString = GetString(eItem);
            Size sz = new Size();
            if (!string.IsNullOrEmpty(valueString))
            {
                // Uses the same "width, height" layout as points: "800, 600" gives Size(800, 600),
                // and a value with no comma gives an empty Size.
                string[] valueList = valueString.Split(',');
                if (valueList.GetLength(0) != 2)
                {
                    return sz;
                }
                int width;
                int height;
                if (!int.TryParse(valueList[0], out width))
                {
                    width = 0;
                }
                if (!int.TryParse(valueList[1], out height))
                {
                    height = 0;
                }
                sz = new Size(width, height);
            }

            return sz;

        }

        internal static void SetSize(SettingKey eItem, Size sz)
        {
            if (bGoodReadFile)
            {
                if (dictIni.ContainsKey(eItem))
                {
                    // Written in the layout that GetSize reads back.
                    string uVal = string.Format("{0}, {1}", sz.Width, sz.Height);
                    dictIni[eItem] = uVal;
                }
            }
        }

        internal static bool GetBool(SettingKey eItem)
        {
            string strData = GetString(eItem);
            bool bResult = false;

            if (!string.IsNullOrEmpty(strData))
            {
                // bool.TryParse ignores case, so "True" and "true" both read as true; any other
                // text reads as false.
                if (!bool.TryParse(strData, out bResult))
                {
                    bResult = false;
                }
            }
            return bResult;
        }

        internal static void SetBool(SettingKey eItem, bool bValue)
        {
            if (bGoodReadFile)
            {
                if (dictIni.ContainsKey(eItem))
                {
                    // bool.ToString writes "True" or "False", which GetBool parses back.
                    dictIni[eItem] = bValue.ToString();
                }
            }
        }

        internal static int GetInt(SettingKey eItem)
        {
            string strData = GetString(eItem);
            int iResult = 0;

            if (!string.IsNullOrEmpty(strData))
            {
                // Non-numeric or out-of-range text reads as 0, the same as a missing value.
                if (!int.TryParse(strData, out iResult))
                {
                    iResult = 0;
                }
            }
            return iResult;
        }

        internal static void SetInt(SettingKey eItem, int iValue)
        {
            if (bGoodReadFile)
            {
                if (dictIni.ContainsKey(eItem))
                {
                    // Stored as the integer's text for GetInt to parse back.
                    dictIni[eItem] = iValue.ToString();
                }
            }
        }

    }
}
#endregion
