/*
 * Writes timestamped, level-filtered entries to a text log, rotates the file once it grows too
 * large, and can export the log with its entries in newest-first order and open it. Configure must
 * run before any file work, because CurrentFilePath and the backup and export names are built from
 * the folder and file it stores. WriteLogEntry appends a line under syncRoot and, once writeCount
 * reaches checkInterval, calls ArchiveIfOversized, which calls RotateFile. OpenLogFile builds the
 * export through WriteReversedCopy and CopyEntry and opens the raw log if that fails. All state is
 * static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Threading;
using System.Xml.Serialization;
using System.Xml.XPath;

using GalriLix;
using Microsoft.VisualBasic;

namespace GalriLix
{
	internal static class CacheManager
	{
		/// <summary>
		/// Size in bytes above which ArchiveIfOversized rotates the log.
		/// </summary>
		static int maxFileSize = 1000000;// 1Meg
		static int checkInterval = 100;// Items written to log before checking the file size

		/// <summary>
		/// Maps each level to its display name; GetLevelName reads it by key and ParseLevel
		/// searches it by value.
		/// </summary>
		static Dictionary<LogLevel, string> levelNames;

		static string timeFormat;
		static string exportExtension;
		static string entryPrefix;
		static object syncRoot = new object();

		static string folder;
		static string fileName;
		static string backupFileName;
		static string exportFileName;
		/// <summary>
		/// WriteLogEntry writes an entry only when this value compares at or above the entry's
		/// level, so the enum's numeric order decides what gets logged.
		/// </summary>
		static LogLevel currentLevel = LogLevel.None;
		static int writeCount;

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each level may appear only once here.
		/// </summary>
		static CacheManager()
		{
			entryPrefix = "-------";
			Dictionary<LogLevel, string> names = new Dictionary<LogLevel, string>();
			names.Add(LogLevel.Unknown, "Unknown");
			names.Add(LogLevel.Normal, "Normal");
			names.Add(LogLevel.None, ResourceStrings.LookupString(222));
			names.Add(LogLevel.Critical, "Critical");
			names.Add(LogLevel.Warning, "Warning");
			names.Add(LogLevel.Information, ResourceStrings.LookupString(247));
			names.Add(LogLevel.Advise, "Advise");
			names.Add(LogLevel.Error, "ERROR");
			levelNames = names;

			currentLevel = LogLevel.None;
			exportExtension = ".csv";
			timeFormat = "yyyyMMdd-HH:mm:ss";
			checkInterval = 100;
		}
		static internal void Configure(string folderPath, string file)
		{
			string extension = Path.GetExtension(file);
			fileName = file;
			// string.Replace changes every occurrence, so the extension text is swapped wherever
			// it appears in the name, not only at the end; with "app.log" and no resource match,
			// the export name is "app.csv".
			exportFileName = fileName.Replace(ResourceStrings.LookupString(4036), ResourceStrings.LookupString(4089)).Replace(extension, exportExtension);
			// Inserts a resource suffix in front of the extension, so the backup keeps the log's
			// extension.
			backupFileName = fileName.Replace(extension, ResourceStrings.LookupString(4081) + extension);
			folder = folderPath;
		}
		static internal LogLevel Level
		{
			set { currentLevel = value; }
		}
		static internal string LevelName
		{
			get
			{
				string name = levelNames[currentLevel];
				// The display name is returned with '*', '!' and ':' turned into spaces.
				return name.Replace('*', ' ').Replace('!', ' ').Replace(':', ' ');
			}
			set
			{
				// Null or empty resets the level to Normal; only a non-empty name reaches
				// ParseLevel, which reads name[0].
				if (string.IsNullOrEmpty(value))
				{ currentLevel = LogLevel.Normal; }
				else
				{ ParseLevel(value); }
			}
		}

		static private void ParseLevel(string name)
		{
			// A name starting with 'D' selects Advise, "Critical" leaves the current level
			// unchanged, and any other name defaults to Normal unless it exactly equals a display
			// name in levelNames.
			if(name[0]=='D')
			{currentLevel = LogLevel.Advise;}
			else if(name!="Critical")
			{
				currentLevel = LogLevel.Normal;
				foreach(KeyValuePair<LogLevel,string> kvp in levelNames)
				{
					if(kvp.Value==name)
					{
						currentLevel = kvp.Key;
						break;
					}
				}
			}
		}
		static internal void ArchiveIfOversized()
		{
			FileInfo info = null;
			bool lockTaken = false;
			try
			{
				// lockTaken is set only if the lock is acquired, so the finally block releases
				// only a lock this call holds.
				Monitor.Enter(syncRoot, ref lockTaken);
				info = new FileInfo(CurrentFilePath);
				if ((info != null) && info.Exists && (info.Length > maxFileSize))
					RotateFile();
			}
			finally
			{
				if (lockTaken) { Monitor.Exit(syncRoot); }
			}
		}

		/// <summary>
		/// Takes no lock of its own; ArchiveIfOversized calls it while holding syncRoot. The log is
		/// deleted after the backup is made, so the next append starts a new file.
		/// </summary>
		static internal void RotateFile()
		{
			string[] kept = null;

			int lineCount = 0, firstLine = 0, keptCount = 0;
			FileInfo info = new FileInfo(CurrentFilePath);
			string backupPath = Path.Combine(folder, backupFileName);
			// File.Copy fails when the target exists, so any old backup is removed first.
			if (File.Exists(backupPath)) { File.Delete(backupPath); }
			if (info.Length < 1000000)
			{
				File.Copy(CurrentFilePath, backupPath);
			}
			else
			{
				string[] lines = File.ReadAllLines(CurrentFilePath);
				lineCount = lines.GetLength(0);
				// Keeps roughly the newest million bytes, assuming lines of even length. For
				// example, 20000 lines in 2,000,000 bytes gives 20000 * 1e6 / 2e6 = 10000 kept
				// lines, so firstLine is 10000 and all 10000 lines from there are kept.
				firstLine = lineCount - (int)(lineCount * 1e+06 / info.Length);
				keptCount = lineCount - firstLine;
				kept = new string[keptCount];
				Array.Copy(lines, firstLine, kept, 0, keptCount);
				File.WriteAllLines(backupPath, kept);
			}
			File.Delete(CurrentFilePath);
		}
		/// <summary>
		/// WriteLogEntry is called while syncRoot is held; Monitor is reentrant on the same thread,
		/// so that call enters the lock again instead of blocking.
		/// </summary>
		static internal void OpenLogFile(Control owner)
		{
			string error = "";
			string path;
			bool lockTaken = false;

			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				try
				{
					path = Path.Combine(folder, exportFileName);
					// If the reversed export cannot be written, the raw log is opened instead.
					if ((!(WriteReversedCopy(owner, path))))
					{path = Path.Combine(folder, fileName);}
					Process.Start(path);
				}
				catch (Exception ex)
				{
					error = "Log file " + ex.Message;
				}

				if (!string.IsNullOrEmpty(error))
				{
					WriteLogEntry(LogLevel.Error, error);
					Dialogs.ShowPrompt(owner, error, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			finally
			{
				if (lockTaken) { Monitor.Exit(syncRoot); }
			}
		}

		static internal void WriteLogEntry(LogLevel level, string message)
		{
			string time = default(string), levelName = default(string), text = default(string), line = default(string);
			bool lockTaken = false;

			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				DateTime now = DateTime.Now;
				if (currentLevel >= level)
				{
					time = now.ToString(timeFormat);
					levelName = GetLevelName(level);
					text = TrimTrailingSeparator(message);
					line = string.Format(ResourceStrings.LookupString(3884), entryPrefix, time, levelName, text);
					// ASCII encoding turns any character outside ASCII into '?'.
					File.AppendAllText(CurrentFilePath, line, Encoding.ASCII);
					writeCount++;
				}
			}
			finally
			{
				if (lockTaken) { Monitor.Exit(syncRoot); }
			}

			// Checked after the lock is released; ArchiveIfOversized takes syncRoot itself.
			if (writeCount >= checkInterval)
			{
				ArchiveIfOversized();
				writeCount = 0;
			}
		}

		static internal string GetLevelName(LogLevel level)
		{
			// "~" is returned for a level that has no entry in levelNames.
			string name = "~";
			if (levelNames.ContainsKey(level))
			{
				name = levelNames[level];
			}
			return name;
		}
		static internal void LogException(string context, Exception ex)
		{
			StringBuilder text = new StringBuilder(string.Format("[{0}:{1}:{2}] - ", context, ex.Message, ex.Source));
			// Each inner exception's type name and message are appended, outermost first.
			while (ex.InnerException != null)
			{
				ex = ex.InnerException;
				text.Append(ex.GetType().Name);
				text.Append(ResourceStrings.LookupString(3959));
				text.Append(": " + ex.Message);
			}
			WriteLogEntry(LogLevel.Error, text.ToString());
		}

		static internal string CurrentFilePath
		{
			get { return Path.Combine(folder, fileName); }
		}

		static internal string TrimTrailingSeparator(string text)
		{
			string result = text;
			// Only one trailing CRLF is removed, so "a\r\n\r\n" becomes "a\r\n".
			if (text.EndsWith("\r\n", StringComparison.CurrentCulture))
			{
				result = text.Substring(0, text.Length - 2);
			}
			return result;
		}

		static private bool WriteReversedCopy(Control owner, string target)
		{
			string[] lines = null;
			string[] reversed = null;
			string line = null;
			int position = default(int);
			bool written = false;

			try
			{
				StringCollection entry = new StringCollection();
				lines = System.IO.File.ReadAllLines(CurrentFilePath, Encoding.UTF8);
				int count = lines.GetLength(0);
				reversed = new string[count];
				position = 0;

				while (position < count)
				{
					// position counts from the end of the file, so reversed is filled with the
					// newest lines first.
					line = lines[count - position - 1];
					CopyEntry(entry, lines, count, reversed, ref line, ref position);
					position++;
				}
				File.WriteAllLines(target, reversed, Encoding.UTF8);
				written = File.Exists(target);
			}
			catch (Exception ex)
			{
				written = false;
				Dialogs.ShowError(owner, "Process log " + ex.Message);
			}

			return written;
		}

		/// <summary>
		/// Collects a multi-line entry from its last line upward to its header and writes it back
		/// in its original order. For lines [H1, c1, c2] at position 0, entry becomes [c2, c1, H1],
		/// position moves to 2, and reversed becomes [H1, c1, c2].
		/// </summary>
		private static void CopyEntry(StringCollection entry, string[] lines, int count, string[] reversed, ref string line, ref int position)
		{
			if (IsEntryStart(line))
			{
				reversed[position] = line;
				return;
			}
			entry.Clear();
			entry.Add(line);
			// Stops at the top of the file, so continuation lines that have no header above them
			// are still kept.
			while (count - position - entry.Count - 1 >= 0)
			{
				line = lines[count - position - entry.Count - 1];
				entry.Add(line);
				if (IsEntryStart(line)) { break; }
			}
			position = position + (entry.Count - 1);
			for (int m = entry.Count - 1; m >= 0; m--)
			{
				int n = position - m;
				if (n < count)
				{
					reversed[n] = entry[m];
				}
			}
		}
		/// <summary>
		/// Only lines that begin with entryPrefix count as entry headers; every other line
		/// continues the entry above it.
		/// </summary>
		static bool IsEntryStart(string line)
		{
			return (!string.IsNullOrEmpty(line))
				 && (line.Length > 4)
						&& line.StartsWith(entryPrefix,StringComparison.CurrentCulture);
		}
		static internal void CleanOldVersions()
		{
			int productStart = default(int), productEnd = default(int);
			string productFolder = default(string), parentFolder = default(string);
		//Note that if CurrentCulture is used in comparisions, the values become culture dependent
			string dataPath = Application.LocalUserAppDataPath;
			// productFolder runs up to and including the first occurrence of the product name, and
			// parentFolder is the part before it, ending in a separator. For
			// ".../Vendor/Product/1.0", these are ".../Vendor/Product" and ".../Vendor/".
			productStart = dataPath.IndexOf(Application.ProductName, StringComparison.CurrentCulture);
			productEnd = productStart + Application.ProductName.Length;
			parentFolder = dataPath.Substring(0, productStart);
			productFolder = dataPath.Substring(0, productEnd);

			if (Directory.Exists(productFolder))
			{
				try
				{
					// The product folder is deleted recursively, then its parent only when that is
					// left empty, so other products' folders stay. Any error from either delete is
					// ignored.
					Directory.Delete(productFolder,true);
					Directory.Delete(parentFolder);
				}
				catch
				{}
			}
		}

	}// End CacheManager
}
