using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GalriLix
{
    internal static class AppRegistry
    {
        private static readonly string keyPathName = ResourceStrings.LookupString(1367);
        private static readonly string verifiedValueName = ResourceStrings.LookupString(1724);
        private static readonly string initialVerifiedValue = ResourceStrings.LookupString(1739);
        private static readonly string counterValueName = ResourceStrings.LookupString(1701);
        private static readonly string userNameValueName = ResourceStrings.LookupString(1716);
        private static readonly string accessTokenValueName = ResourceStrings.LookupString(1664);
        private static readonly string extraCounterValueName = ResourceStrings.LookupString(1757);
        private static readonly Dictionary<SettingKey, RegistryEntry> entries;
        private static Icon appIcon;
        private static AlbumItem dialogItem;
        private static string productId;
        private static string subKeyPath;
        private static string submitCaption;
        private static string productKeyName;

        static AppRegistry()
        {
            Dictionary<SettingKey, RegistryEntry> map = new Dictionary<SettingKey, RegistryEntry>();
            map.Add(SettingKey.PageOffset, new RegistryEntry(extraCounterValueName, ResourceStrings.LookupString(1749), 3));
            map.Add(SettingKey.PageIndex, new RegistryEntry(counterValueName, ResourceStrings.LookupString(4957), 1));
            entries = map;
        }

        internal static void Initialize(Icon icon, string product, int initialCount, string keyName, string caption, AlbumItem item)
        {
            appIcon = icon;
            productKeyName = keyName;
            productId = product;
            dialogItem = item;
            submitCaption = caption;
            subKeyPath = ResourceStrings.LookupString(971) + productKeyName;
            bool isNew = false;
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                isNew = key == null;
                if (!isNew)
                {
                    string[] names = key.GetValueNames();
                    isNew = true;
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (names[i] == counterValueName)
                        {
                            isNew = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { CacheManager.LogException(ResourceStrings.LookupString(1018), ex); }
            if (isNew)
            {
                WriteValue(verifiedValueName, initialVerifiedValue, ResourceStrings.LookupString(799));
                WriteInt(SettingKey.PageIndex, initialCount);
                WriteInt(SettingKey.PageOffset, 0);
            }
        }

        internal static string UserName
        {
            get { return ReadValue(userNameValueName, ResourceStrings.LookupString(777)); }
            set { WriteValue(userNameValueName, value, ResourceStrings.LookupString(816)); }
        }

        internal static string AccessToken
        {
            get { return ReadValue(accessTokenValueName, ResourceStrings.LookupString(858)); }
            set { WriteValue(accessTokenValueName, value, ResourceStrings.LookupString(858)); }
        }

        internal static string KeyPath
        {
            get { return keyPathName; }
        }

        internal static bool IsVerified
        {
            get
            {
                string stored = ReadValue(verifiedValueName, ResourceStrings.LookupString(840));
                bool verified = !string.IsNullOrEmpty(stored);
                if (verified)
                {
                    string expected = Activation(productId);
                    verified = stored == expected;
                }
                return verified;
            }
        }

        internal static string StatusText
        {
            get
            {
                if (!IsVerified) { return ResourceStrings.LookupString(836); }
                return ResourceStrings.LookupString(893);
            }
        }

        internal static int ReadInt(SettingKey key)
        {
            int result = 0;
            if (entries.ContainsKey(key))
            {
                RegistryEntry entry = entries[key];
                result = DecodeValue(entry.ValueName, entry.Length, entry.SubKeyName);
            }
            return result;
        }

        internal static void WriteInt(SettingKey key, int value)
        {
            if (entries.ContainsKey(key))
            {
                RegistryEntry entry = entries[key];
                EncodeValue(entry.ValueName, entry.Length, entry.SubKeyName, value);
            }
        }

        private static int DecodeValue(string valueName, int length, string label)
        {
            string stored = ReadValue(valueName, ResourceStrings.LookupString(885) + label);
            int result = 0;
            if (!string.IsNullOrEmpty(stored))
            {
                int offset = stored[0] - 48;
                if (offset == 0) { offset = 10; }
                if (stored.Length > offset + length)
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < length; i++) { builder.Append((char)(stored[offset + i] - i)); }
                    if (builder.ToString() == ResourceStrings.LookupString(6271))
                    {
                        result = -1;
                        return result;
                    }
                    if (!int.TryParse(builder.ToString(), out result)) { result = 0; }
                }
            }
            return result;
        }

        private static void EncodeValue(string valueName, int length, string label, int value)
        {
            DateTime now = DateTime.Now;
            int millisecond = now.Millisecond;
            string millisecondText = millisecond.ToString(ResourceStrings.LookupString(870));
            int second = now.Second;
            string secondText = second.ToString(ResourceStrings.LookupString(6315));
            long ticks = now.Ticks;
            string padding = millisecondText + secondText + ticks.ToString();
            string digits = value.ToString(ResourceStrings.LookupString(1178) + length.ToString());
            int offset = padding[0] - 48;
            if (offset == 0) { offset = 10; }
            if (padding.Length > offset + length)
            {
                int parsed;
                if (int.TryParse(digits, out parsed) && parsed >= -1)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append(padding.Substring(0, offset));
                    for (int i = 0; i < length; i++) { builder.Append((char)(digits[i] + i)); }
                    builder.Append(padding.Substring(offset));
                    WriteValue(valueName, builder.ToString(), ResourceStrings.LookupString(885) + label);
                }
            }
        }

        internal static bool PromptConfiguration(Control owner, Dictionary<FormField, string> fields)
        {
            SubmitDialog dialog = new SubmitDialog(fields, appIcon, submitCaption);
            DialogResult result = dialog.ShowDialog(owner);
            bool proceed = false;
            if (result == DialogResult.Ignore) { proceed = true; }
            else if (result == DialogResult.OK) { proceed = true; }
            if (proceed) { proceed = RequestActivationCode(owner); }
            return proceed;
        }

        private static bool RequestActivationCode(Control owner)
        {
            bool ok = PhotoService.DetectWmiFlag();
            if (!ok)
            {
                Dialogs.ShowError(owner, ResourceStrings.LookupString(1176), ResourceStrings.LookupString(1244));
            }
            else
            {
                TextEntryDialog dialog = new TextEntryDialog(appIcon, dialogItem);
                string code = "";
                ok = UpdateFromFolder();
                if (!ok)
                {
                    Dialogs.ShowError(owner, ResourceStrings.LookupString(1223), ResourceStrings.LookupString(1056));
                }
                else
                {
                    Cursor cursor = owner.Cursor;
                    try
                    {
                        if (dialog.ShowDialog(owner) == DialogResult.OK)
                        {
                            code = dialog.EnteredText;
                            Register(code);
                        }
                        else { CacheManager.WriteLogEntry(LogLevel.Information, ResourceStrings.LookupString(1116)); }
                        owner.Cursor = Cursors.WaitCursor;
                    }
                    catch (Exception ex) { CacheManager.LogException(ResourceStrings.LookupString(1148), ex); }
                    finally { owner.Cursor = cursor; }
                }
            }
            return ok;
        }

        internal static bool Register(string code)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            bool registered = false;
            fields.Add(ResourceStrings.LookupString(7567), AccessToken);
            fields.Add(ResourceStrings.LookupString(1413), code);
            if (PhotoService.UploadPhoto(fields) == ResultStatus.Success)
            {
                CacheManager.WriteLogEntry(LogLevel.Information, ResourceStrings.LookupString(1439) + code);
                registered = true;
            }
            else if (!string.IsNullOrEmpty(PhotoService.LastError))
            {
                CacheManager.WriteLogEntry(LogLevel.Warning, ResourceStrings.LookupString(1471) + PhotoService.LastError);
            }
            return registered;
        }

        internal static bool IsLuhnValid(string code)
        {
            bool valid = false;
            if (!string.IsNullOrEmpty(code))
            {
                int[] doubled = new int[] { 0, 1, 2, 3, 4, -4, -3, -2, -1, 0 };
                char[] digits = code.ToCharArray();
                int sum = 0;
                for (int i = digits.Length - 1; i > -1; i--)
                {
                    int digit = digits[i] - 48;
                    sum += digit;
                    if ((i - digits.Length) % 2 == 0) { sum += doubled[digit]; }
                }
                valid = sum % 10 == 0;
            }
            return valid;
        }

        internal static bool IsShortCode(string code)
        {
            int length = code.Length;
            return length == 3 || length == 4;
        }

        internal static bool UpdateFromFolder()
        {
            if (IsVerified)
            {
                CacheManager.WriteLogEntry(LogLevel.Information, ResourceStrings.LookupString(1480));
            }
            else
            {
                string hash = Activation(productId);
                WriteValue(verifiedValueName, hash, ResourceStrings.LookupString(799));
                WriteInt(SettingKey.PageIndex, 0);
            }
            return IsVerified;
        }

        internal static void BuildKeyNames(string prefix, ref string[] names)
        {
            DateTime now = DateTime.Now;
            char[] yearLetters = new char[3];
            char[] monthLetters = new char[3];
            int year = (now.Year - 2000) % 20;
            bool sameYear = true;
            if (year <= 0) { year = 20; }
            yearLetters[0] = (char)(96 + year);
            monthLetters[0] = (char)(96 + now.Month);
            monthLetters[1] = DecrementLetter(monthLetters[0], ref sameYear);
            yearLetters[1] = UnrotateLetter(yearLetters[0], sameYear);
            monthLetters[2] = DecrementLetter(monthLetters[1], ref sameYear);
            yearLetters[2] = UnrotateLetter(yearLetters[1], sameYear);
            for (int i = 0; i < 3; i++)
            {
                StringBuilder builder = new StringBuilder(prefix);
                builder.Append(yearLetters[i]);
                builder.Append(monthLetters[i]);
                names[i] = builder.ToString();
            }
        }

        private static char DecrementLetter(char letter, ref bool sameYear)
        {
            char result;
            if (letter == 'a')
            {
                result = 'l';
                sameYear = false;
                return result;
            }
            result = (char)(letter - 1);
            sameYear = true;
            return result;
        }

        internal static char UnrotateLetter(char letter, bool sameYear)
        {
            char result = letter;
            if (!sameYear) { result = (char)(letter - 1); }
            return result;
        }

        private static void WriteValue(string name, string value, string label)
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key != null)
                {
                    key.SetValue(name, value);
                    key.Flush();
                }
            }
            catch (Exception ex) { CacheManager.LogException(ResourceStrings.LookupString(1300) + label, ex); }
        }

        private static string ReadValue(string name, string label)
        {
            string value = "";
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(subKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key != null) { value = (string)key.GetValue(name, ""); }
            }
            catch (Exception ex) { CacheManager.LogException(ResourceStrings.LookupString(1339) + label, ex); }
            return value;
        }

        internal static string Activation(string text)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(text));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++) { builder.Append(hash[i].ToString(ResourceStrings.LookupString(3811))); }
            return builder.ToString();
        }

        internal static bool HasAccessToken()
        {
            if (string.IsNullOrEmpty(AccessToken))
            {
                if (PhotoService.EnsureAuthenticated(true))
                {
                    AccessToken = PhotoService.RequestStatus();
                    if (!string.IsNullOrEmpty(PhotoService.LastError))
                    {
                        CacheManager.WriteLogEntry(LogLevel.Error, ResourceStrings.LookupString(1325) + PhotoService.LastError);
                    }
                }
            }
            return !string.IsNullOrEmpty(AccessToken);
        }

        private struct RegistryEntry
        {
            internal string ValueName;
            internal string SubKeyName;
            internal int Length;

            internal RegistryEntry(string valueName, string subKeyName, int length)
            {
                ValueName = valueName;
                SubKeyName = subKeyName;
                Length = length;
            }
        }
    }
}
