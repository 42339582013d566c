/*
 * Resolves and creates the per-user data folders under the local application data root, and reads
 * and clears the cache files kept there. Folder paths are built lazily on the first GetFolderPath
 * call and stored in folderPaths, and foldersInitialized gates that work. File names come from
 * resource strings loaded once in the static constructor. CreateSessionName builds a unique cache
 * file name that ReadCacheLines later gathers, deleting each file as it reads it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace PritaVan;

internal static class AlbumStorage
{
	private static readonly string rootFolderName;

	private static readonly string importFolderName;

	private static readonly string cacheFolderName;

	private static readonly string subFolderD;

	private static readonly string albumIndexFolderName;

	private static readonly Dictionary<FileKind, string> fileNames;

	/// <summary>
	/// Empty until InitializeFolders fills it; read only through GetFolderPath.
	/// </summary>
	private static Dictionary<FolderKind, string> folderPaths;

	private static bool foldersInitialized;

	internal static string DesktopPath
	{
		get
		{
			return SpecialDirectories.Desktop;
		}
	}

	/// <summary>
	/// Builds the cache folder path itself instead of going through GetFolderPath, so it creates
	/// that folder without triggering InitializeFolders.
	/// </summary>
	internal static string CreateSessionName()
	{
		string cacheFolder = AlbumStorage.GetRootDataPath() + AlbumStorage.rootFolderName + AlbumStorage.cacheFolderName;
		if (!global::System.IO.Directory.Exists(cacheFolder))
		{
			global::System.IO.Directory.CreateDirectory(cacheFolder);
		}
		// The current tick count makes each name distinct unless two calls land on the same tick.
		return global::System.String.Format(ResourceStrings.LookupString(22966), cacheFolder, global::System.DateTime.Now.Ticks.ToString(), AlbumStorage.GetFileName(FileKind.HandOver));
	}

	/// <summary>
	/// Returns null, not an empty array, when no cache file matches the pattern.
	/// </summary>
	internal static string[] ReadCacheLines()
	{
		global::System.Collections.Specialized.StringCollection stringCollection = new global::System.Collections.Specialized.StringCollection();
		string[] files = global::System.IO.Directory.GetFiles(AlbumStorage.GetFolderPath(FolderKind.Cache), ResourceStrings.LookupString(22946));
		int fileCount = files.GetLength(0);
		string[] lines = null;
		if (fileCount > 0)
		{
			// Each file is deleted right after it is read, so a later call only sees files created
			// since, and lines keep the order GetFiles returns.
			for (int i = 0; i < fileCount; i++)
			{
				stringCollection.AddRange(global::System.IO.File.ReadAllLines(files[i]));
				global::System.IO.File.Delete(files[i]);
			}
			lines = new string[stringCollection.Count];
			stringCollection.CopyTo(lines, 0);
		}
		return lines;
	}

	internal static string BuildFilePath(string fileName)
	{
		return AlbumStorage.GetFolderPath(FolderKind.Download) + global::System.IO.Path.DirectorySeparatorChar + fileName;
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
	/// Any kind not added by InitializeFolders yields an empty string rather than throwing.
	/// </summary>
	internal static string GetFolderPath(FolderKind kind)
	{
		string path = "";
		if (!AlbumStorage.foldersInitialized)
		{
			AlbumStorage.InitializeFolders();
		}
		if (AlbumStorage.folderPaths.ContainsKey(kind))
		{
			path = AlbumStorage.folderPaths[kind];
		}
		return path;
	}

	/// <summary>
	/// Cuts the path at the first occurrence of CompanyName and keeps the prefix, so this relies on
	/// that name appearing in LocalUserAppDataPath; otherwise IndexOf gives -1 and Substring
	/// throws.
	/// </summary>
	internal static string GetRootDataPath()
	{
		string appDataPath = global::System.Windows.Forms.Application.LocalUserAppDataPath;
		int companyIndex = appDataPath.IndexOf(global::System.Windows.Forms.Application.CompanyName, global::System.StringComparison.CurrentCulture);
		return appDataPath.Substring(0, companyIndex);
	}

	/// <summary>
	/// The length test uses the original path, not the result after removal. Paths of four or more
	/// characters lose one trailing separator, e.g. "C:\Data\" becomes "C:\Data". Shorter ones gain
	/// one, e.g. "C:" becomes "C:\".
	/// </summary>
	internal static string EnsureTrailingSeparator(string path)
	{
		string result = path.Replace(ResourceStrings.LookupString(2507), "");
		bool isShort = path.Length < 4;
		if (!isShort)
		{
			if (result.EndsWith(global::System.IO.Path.DirectorySeparatorChar.ToString(), global::System.StringComparison.CurrentCulture))
			{
				result = result.Substring(0, result.Length - 1);
				return result;
			}
		}
		if (isShort)
		{
			if (!result.EndsWith(global::System.IO.Path.DirectorySeparatorChar.ToString(), global::System.StringComparison.CurrentCulture))
			{
				result = result + global::System.IO.Path.DirectorySeparatorChar.ToString();
			}
		}
		return result;
	}

	private static void InitializeFolders()
	{
		string root = AlbumStorage.GetRootDataPath() + AlbumStorage.rootFolderName;
		// Clearing first lets a retry after a failed run re-add every key without a duplicate-key
		// exception.
		AlbumStorage.folderPaths.Clear();
		AlbumStorage.folderPaths.Add(FolderKind.Settings, root);
		AlbumStorage.folderPaths.Add(FolderKind.Download, root);
		AlbumStorage.folderPaths.Add(FolderKind.f, root);
		AlbumStorage.folderPaths.Add(FolderKind.Import, root + AlbumStorage.importFolderName);
		AlbumStorage.folderPaths.Add(FolderKind.Cache, root + AlbumStorage.cacheFolderName);
		AlbumStorage.folderPaths.Add(FolderKind.d, root + AlbumStorage.subFolderD);
		AlbumStorage.folderPaths.Add(FolderKind.AlbumIndex, root + AlbumStorage.albumIndexFolderName);
		AlbumStorage.folderPaths.Add(FolderKind.g, root);
		Dictionary<FolderKind, string>.ValueCollection.Enumerator enumerator = AlbumStorage.folderPaths.Values.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				string folder = enumerator.Current;
				// Kinds that share the root reach this check more than once, but the folder is
				// only created when it is missing.
				if (!global::System.IO.Directory.Exists(folder) && !global::System.String.IsNullOrEmpty(folder))
				{
					global::System.IO.Directory.CreateDirectory(folder);
				}
			}
		}
		finally
		{
			((global::System.IDisposable)enumerator).Dispose();
		}
		// Set only after every folder exists, so an exception above leaves it false and the next
		// GetFolderPath call tries again.
		AlbumStorage.foldersInitialized = true;
	}

	static AlbumStorage()
	{
		AlbumStorage.rootFolderName = ResourceStrings.LookupString(22948);
		AlbumStorage.importFolderName = ResourceStrings.LookupString(23030);
		AlbumStorage.cacheFolderName = ResourceStrings.LookupString(22977);
		AlbumStorage.subFolderD = ResourceStrings.LookupString(22996);
		AlbumStorage.albumIndexFolderName = ResourceStrings.LookupString(23033);
		Dictionary<FileKind, string> names = new Dictionary<FileKind, string>();
		names.Add(FileKind.Log, ResourceStrings.LookupString(22988));
		names.Add(FileKind.AlbumIndex, ResourceStrings.LookupString(165));
		// AlbumIndex and HandOver map to the same file name.
		names.Add(FileKind.HandOver, ResourceStrings.LookupString(165));
		AlbumStorage.fileNames = names;
		AlbumStorage.folderPaths = new Dictionary<FolderKind, string>();
	}
}
