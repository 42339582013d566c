using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace PritaVan;

internal static class AlbumStorage
{
	private static readonly string rootFolderName;

	private static readonly string subFolderJ;

	private static readonly string cacheFolderName;

	private static readonly string subFolderD;

	private static readonly string subFolderE;

	private static readonly Dictionary<FileKind, string> fileNames;

	private static Dictionary<FolderKind, string> folderPaths;

	private static bool foldersInitialized;

	internal static string DesktopPath
	{
		get
		{
			return SpecialDirectories.Desktop;
		}
	}

	internal static string CreateSessionName()
	{
		string text = AlbumStorage.GetRootDataPath() + AlbumStorage.rootFolderName + AlbumStorage.cacheFolderName;
		if (!global::System.IO.Directory.Exists(text))
		{
			global::System.IO.Directory.CreateDirectory(text);
		}
		// The tick count makes each session name distinct between calls, and the cache folder is
		// created first so the name points into an existing folder.
		return global::System.String.Format(ResourceStrings.LookupString(22966), text, global::System.DateTime.Now.Ticks.ToString(), AlbumStorage.GetFileName(FileKind.d));
	}

	/// <summary>
	/// Each matching file is read and then deleted, so a second call returns only entries written
	/// since. Returns null, not an empty array, when no file matches.
	/// </summary>
	internal static string[] ReadCacheLines()
	{
		global::System.Collections.Specialized.StringCollection stringCollection = new global::System.Collections.Specialized.StringCollection();
		string[] array = global::System.IO.Directory.GetFiles(AlbumStorage.GetFolderPath(FolderKind.Cache), ResourceStrings.LookupString(22946));
		int num = array.GetLength(0);
		string[] array2 = null;
		if (num > 0)
		{
			for (int i = 0; i < num; i++)
			{
				stringCollection.AddRange(global::System.IO.File.ReadAllLines(array[i]));
				global::System.IO.File.Delete(array[i]);
			}
			array2 = new string[stringCollection.Count];
			stringCollection.CopyTo(array2, 0);
		}
		return array2;
	}

	internal static string BuildFilePath(string fileName)
	{
		string text = AlbumStorage.GetFolderPath(FolderKind.i);
		return text + global::System.IO.Path.DirectorySeparatorChar + fileName;
	}

	internal static string GetFileName(FileKind kind)
	{
		return AlbumStorage.fileNames[kind];
	}

	internal static string GetPrefixedFileName(FileKind kind)
	{
		return ResourceStrings.LookupString(9439) + AlbumStorage.fileNames[kind];
	}

	/// <summary>
	/// Folders are resolved and created on first use; an unknown kind yields an empty string rather
	/// than throwing.
	/// </summary>
	internal static string GetFolderPath(FolderKind kind)
	{
		string text = "";
		if (!AlbumStorage.foldersInitialized)
		{
			AlbumStorage.InitializeFolders();
		}
		if (AlbumStorage.folderPaths.ContainsKey(kind))
		{
			text = AlbumStorage.folderPaths[kind];
		}
		return text;
	}

	/// <summary>
	/// Cuts the per-user app data path just before the company name, keeping the shared parent. If
	/// the company name does not occur, IndexOf returns -1 and Substring throws.
	/// </summary>
	internal static string GetRootDataPath()
	{
		string text = global::System.Windows.Forms.Application.LocalUserAppDataPath;
		int num = text.IndexOf(global::System.Windows.Forms.Application.CompanyName, global::System.StringComparison.CurrentCulture);
		return text.Substring(0, num);
	}

	/// <summary>
	/// Paths of four or more characters lose one trailing separator; shorter ones, such as a drive
	/// root, gain one if missing.
	/// </summary>
	internal static string EnsureTrailingSeparator(string path)
	{
		string text = path.Replace(ResourceStrings.LookupString(2507), "");
		bool isShort = path.Length < 4;
		if (!isShort)
		{
			string text2 = text;
			char c = global::System.IO.Path.DirectorySeparatorChar;
			if (text2.EndsWith(c.ToString(), global::System.StringComparison.CurrentCulture))
			{
				text = text.Substring(0, text.Length - 1);
				return text;
			}
		}
		if (isShort)
		{
			string text3 = text;
			char c = global::System.IO.Path.DirectorySeparatorChar;
			if (!text3.EndsWith(c.ToString(), global::System.StringComparison.CurrentCulture))
			{
				string text4 = text;
				char d = global::System.IO.Path.DirectorySeparatorChar;
				text = text4 + d.ToString();
			}
		}
		return text;
	}

	private static void InitializeFolders()
	{
		// Several kinds share the root folder; only the subfolder kinds get their own directory.
		string text = AlbumStorage.GetRootDataPath() + AlbumStorage.rootFolderName;
		// Clearing first keeps the Add calls below from throwing on duplicate keys if this runs
		// again.
		AlbumStorage.folderPaths.Clear();
		AlbumStorage.folderPaths.Add(FolderKind.b, text);
		AlbumStorage.folderPaths.Add(FolderKind.i, text);
		AlbumStorage.folderPaths.Add(FolderKind.f, text);
		AlbumStorage.folderPaths.Add(FolderKind.Import, text + AlbumStorage.subFolderJ);
		AlbumStorage.folderPaths.Add(FolderKind.Cache, text + AlbumStorage.cacheFolderName);
		AlbumStorage.folderPaths.Add(FolderKind.d, text + AlbumStorage.subFolderD);
		AlbumStorage.folderPaths.Add(FolderKind.e, text + AlbumStorage.subFolderE);
		AlbumStorage.folderPaths.Add(FolderKind.g, text);
		Dictionary<FolderKind, string>.ValueCollection.Enumerator enumerator = AlbumStorage.folderPaths.Values.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				string text2 = enumerator.Current;
				// Existing folders are left untouched, so rerunning never recreates or empties
				// them.
				if (!global::System.IO.Directory.Exists(text2) && !global::System.String.IsNullOrEmpty(text2))
				{
					global::System.IO.Directory.CreateDirectory(text2);
				}
			}
		}
		finally
		{
			((global::System.IDisposable)enumerator).Dispose();
		}
		AlbumStorage.foldersInitialized = true;
	}

	static AlbumStorage()
	{
		AlbumStorage.rootFolderName = ResourceStrings.LookupString(22948);
		AlbumStorage.subFolderJ = ResourceStrings.LookupString(23030);
		AlbumStorage.cacheFolderName = ResourceStrings.LookupString(22977);
		AlbumStorage.subFolderD = ResourceStrings.LookupString(22996);
		AlbumStorage.subFolderE = ResourceStrings.LookupString(23033);
		Dictionary<FileKind, string> dictionary = new Dictionary<FileKind, string>();
		dictionary.Add(FileKind.b, ResourceStrings.LookupString(22988));
		dictionary.Add(FileKind.c, ResourceStrings.LookupString(165));
		// Kinds c and d map to the same file name.
		dictionary.Add(FileKind.d, ResourceStrings.LookupString(165));
		AlbumStorage.fileNames = dictionary;
		AlbumStorage.folderPaths = new Dictionary<FolderKind, string>();
	}
}
