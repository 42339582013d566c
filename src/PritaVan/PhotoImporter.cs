/*
 * Gathers photo file paths for import, either by walking folders on disk or by picking from a
 * camera through WIA, and turns an album tree into an HTML folder listing. Folder walking recurses
 * through CollectFolderFiles, AddEntry and AddFile, sharing one visited set and one
 * StringCollection capped at Program.MaxPhotoCount. Camera picking sets a wait cursor and mouse
 * capture, and restores both in a finally block even when the transfer fails. The HTML path goes
 * from TryBuildNodeText through AppendNode and AppendFolder, which recurse over TreeNode children,
 * to AppendImages for each folder's photos.
 */
namespace PritaVan;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WIA;

internal static class PhotoImporter
{
	private static IWshRuntimeLibrary.WshShell? Shell = new IWshRuntimeLibrary.WshShell();

	internal static DateTime ParseDate(string? text)
	{
		// Any text that does not parse, null included since TryParse returns false for it, yields
		// DateTime.MinValue, so callers can test for that value.
		var result = DateTime.MinValue;

		try
		{
			if (!DateTime.TryParse(text, out result))
			{
				result = DateTime.MinValue;
			}
		}
		catch (Exception ex)
		{
			GalriLix.CacheManager.LogException(@"Error converting string to DateTime: " + text, ex);
		}

		return result;
	}

	/// <summary>
	/// Counts image files under each folder and its subfolders, and returns 0 whenever the worker
	/// is cancelled part way through.
	/// </summary>
	internal static int CountMatchingFiles(BackgroundWorker worker, StringCollection folders)
	{
		int count = 0;

		foreach (String folder in folders)
		{
			if (worker.CancellationPending)
			{
				count = 0;
				break;
			}

			var files = Directory.GetFiles(folder, ResourceStrings.LookupString(21965), SearchOption.AllDirectories);

			for (var index = 0; index < files.Length; index++)
			{
				// The break leaves only the inner loop, but cancellation stays pending, so the
				// outer check also stops with count 0.
				if (worker.CancellationPending)
				{
					// Cancelled.
					count = 0;
					break;
				}

				if (GalriLix.SharedHelpers.IsImageFile(files[index]))
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// If first &gt;= second, the range becomes value..second, otherwise first..value. For example,
	/// value 5, first 3 and second 8 gives 3..5 and returns false. With first -1 and second 8, the
	/// range is 5..8 and the method returns true. With first -1 and second 0, start and end are
	/// left unchanged and the method returns false.
	/// </summary>
	internal static bool ClampRange(int value, ref int start, ref int end, int first, int second)
	{
		var adjusted = false;

		if (first >= 0)
		{
			if (second >= 0)
			{
				if (first - value >= second - value)
				{
					start = value;
					end = second;
				}
				else
				{
					start = first;
					end = value;
				}
			}
			else
			{
				start = first;
				end = value;
				adjusted = true;
			}
		}
		else if (second > 0)
		{
			start = value;
			end = second;
			adjusted = true;
		}

		return adjusted;
	}

	/// <summary>
	/// Adds image paths from folder and every subfolder to files, following shortcuts. A null or
	/// empty folder adds nothing.
	/// </summary>
	internal static void CollectFolderFiles(String? folder, StringCollection files, HashSet<string>? visited = null)
	{
		if (!string.IsNullOrEmpty(folder))
		{
			var path = AlbumStorage.EnsureTrailingSeparator(folder);
			path = GalriLix.SharedHelpers.ResolveShortcutPath(path);
			// Each folder is listed once per scan, so a shortcut to a folder above it does not
			// send the scan round without end.
			visited ??= new HashSet<string>();

			// The visited key is the path after the trailing separator is added and the shortcut
			// is resolved, so two routes to one folder count as one.
			if (Directory.Exists(path) && visited.Add(path))
			{
				try
				{
					var entries = Directory.GetFileSystemEntries(path + Path.DirectorySeparatorChar);

					for (var index = 0; index < entries.Length; index++)
					{
						// A false result means the cap was reached, which stops this folder's
						// listing. A parent folder's loop keeps going, but each further file it
						// hits returns false again and stops that loop too.
						if (!AddEntry(GalriLix.SharedHelpers.ResolveShortcutPath(entries[index]), ref files, visited))
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					var message = string.Format(@"Error getting the contents of the directory ""{0}""", path);
					GalriLix.CacheManager.LogException(message, ex);
				}
			}
		}
	}

	private static bool AddEntry(String? path, ref StringCollection files, HashSet<string> visited)
	{
		var result = true;

		// A path that counts as a directory but fails Directory.Exists is logged and skipped, and
		// the scan continues because result stays true.
		if (GalriLix.SharedHelpers.IsDirectory(path))
		{
			if (Directory.Exists(path))
			{
				CollectFolderFiles(path, files, visited);
			}
			else
			{
				GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, @"File """ + path + @""" disregarded as it is located on a network");
			}
		}
		else
		{
			result = AddFile(path, files);
		}

		return result;
	}

	/// <summary>
	/// Returns false only when the collection already holds Program.MaxPhotoCount entries, which
	/// stops the caller's scan of the current folder. Invalid images and duplicates return true so
	/// the scan goes on.
	/// </summary>
	private static bool AddFile(String? path, StringCollection files)
	{
		var skip = !GalriLix.SharedHelpers.IsImageFileValid(path);
		var result = true;

		if (!skip)
		{
			// A path that is already present, for example reached again through a shortcut or
			// link, is logged and then skipped.
			if (files.Contains(path))
			{
				skip = true;
				GalriLix.SharedHelpers.LogFileNotice(path, "Handling shortcut/symbolic link");
			}
		}

		if (!skip)
		{
			if (!files.Contains(path))
			{
				if (files.Count < Program.MaxPhotoCount)
				{
					files.Add(path);
				}
				else
				{
					result = false;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// For "a|b|c", first becomes "a", second becomes "b" and the rest is dropped. For "abc", only
	/// second is set and first keeps its old value.
	/// </summary>
	internal static void SplitPipeDelimited(String? text, ref String? first, ref String? second)
	{
		var parts = text.Split('|');
		var count = parts.GetLength(0);

		if (count > 1)
		{
			first = parts[0];
			second = parts[1];
		}
		else
		{
			if (count > 0)
			{
				second = parts[0];
			}
		}
	}

	internal static void ShowSettingsDialog(IWin32Window owner)
	{
		// When Program.HasPage is set, the dialog opens on Program.PageIndex, otherwise on
		// Program.PageOffset.
		var page = Program.HasPage ? Program.PageIndex : Program.PageOffset;
		TextViewerForm form = new(page);
		form.ShowDialog(owner);
	}

	/// <summary>
	/// Runs the selection for every WIA device known to the device manager, and files gathers the
	/// results across all of them. Whatever was collected before an error is still returned.
	/// </summary>
	internal static StringCollection PickCameraFilesById(Form form, String? deviceId)
	{
		var cursor = form.Cursor;
		StringCollection files = new();
		Device? device = null;

		try
		{
			WIA.CommonDialog dialog = new WIA.CommonDialog();
			var manager = new DeviceManager();
			var deviceInfos = manager.DeviceInfos;

			form.Capture = true;
			form.Cursor = Cursors.WaitCursor;

			// The import folder is emptied once, before any device transfers into it.
			GalriLix.ScanService.ClearDirectoryFiles(AlbumStorage.GetFolderPath(FolderKind.Import));

			foreach (DeviceInfo deviceInfo in deviceInfos)
			{
				device = GalriLix.ScanService.ConnectAndSelectItems(form, AlbumStorage.GetFolderPath(FolderKind.Import), deviceId, Program.MaxPhotoCount, ref files, dialog, deviceInfo);
			}
		}
		catch (Exception ex)
		{
			// device != null tells the error handler whether a device was already connected. When
			// the handler returns true, the main form recovers from the scan error.
			if (GalriLix.ScanService.HandleScanError(form, device != null, ex))
			{
				Program.MainForm.RecoverFromScanError();
			}
		}
		finally
		{
			form.Cursor = cursor;
			form.Capture = false;
		}

		return files;
	}

	internal static StringCollection PickCameraFiles(Form form)
	{
		var cursor = form.Cursor;
		StringCollection files = new();
		Device? device = null;

		try
		{
			WIA.CommonDialog dialog = new WIA.CommonDialog();
			// Lets the user choose a camera. A null device means nothing was chosen, so an empty
			// collection is returned.
			device = dialog.ShowSelectDevice(WiaDeviceType.CameraDeviceType, true, true);

			if (device != null)
			{
				// A missing property reads as an empty string, so a device without it is not
				// imported.
				if (GetPropertyText(device.Properties, "Device Type").StartsWith("Still Image", StringComparison.CurrentCulture))
				{
					ImportFromDevice(form, ref files, device, dialog);
				}
			}
		}
		catch (Exception ex)
		{
			if (GalriLix.ScanService.HandleScanError(form, device != null, ex))
				Program.MainForm.RecoverFromScanError();
		}
		finally
		{
			form.Cursor = cursor;
			form.Capture = false;
		}

		return files;
	}

	internal static void ShowImportMessage(Form form, String? source)
	{
		var text = string.Format(@"Maximum files have been reached. You can import a maximum of {0} files at a time.", Program.MaxPhotoCount);
		GalriLix.Dialogs.ShowWarning(form, text, string.Format(@"The {0} configured maximum number of images to import in one go has been reached. You can change this value in the 'Implementation' tab of Preferences.", source));
	}

	private static void ImportFromDevice(Form form, ref StringCollection files, Device device, WIA.CommonDialog dialog)
	{
		form.Cursor = Cursors.WaitCursor;
		form.Capture = true;

		LogDeviceProperties(device.Properties, ResourceStrings.LookupString(22109));
		GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Information, string.Format(ResourceStrings.LookupString(22240), GetPropertyText(device.Properties, ResourceStrings.LookupString(22063)), GetPropertyText(device.Properties, ResourceStrings.LookupString(22104))));

		String? folder;

		// When the device's item name is an existing folder, the folder is scanned directly and
		// the WIA item dialog and transfer are skipped.
		if (GalriLix.ScanService.TryGetItemName(device, out folder))
		{
			if (Directory.Exists(folder))
			{
				CollectFolderFiles(folder, files);
				return;
			}
		}

		var items = dialog.ShowSelectItems(device, WiaImageIntent.ColorIntent, WiaImageBias.MaximizeQuality, false, true, false);
		// The transfer is capped at Program.MaxPhotoCount, the same limit CollectFolderFiles uses.
		GalriLix.ScanService.TransferItemsWithProgress(form, AlbumStorage.GetFolderPath(FolderKind.Import), items, ref files, Program.MaxPhotoCount);
	}

	/// <summary>
	/// Writes the title and two property values, each prefixed with spaces, as a single Debug log
	/// entry.
	/// </summary>
	private static void LogDeviceProperties(WIA.Properties properties, String? title)
	{
		var builder = new StringBuilder("  " + title);
		String? name;
		name = ResourceStrings.LookupString(5273);
		builder.Append(string.Format("        {0}: {1}", name, GetPropertyText(properties, name)));
		name = ResourceStrings.LookupString(5271);
		builder.Append(string.Format("        {0}: {1}", name, GetPropertyText(properties, name)));
		GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Debug, builder.ToString());
	}

	/// <summary>
	/// Returns the first property whose name matches exactly, converted to text by invoking a
	/// method by name on its value through reflection. Returns "" when no property matches.
	/// </summary>
	private static string GetPropertyText(WIA.Properties properties, string name)
	{
		string text = @"";

		foreach (WIA.Property property in properties)
		{
			if (property.Name == name)
			{
				object value = property.Value;
				text = (string)value.GetType().InvokeMember(ResourceStrings.LookupString(5306), BindingFlags.InvokeMethod, null, value, null);
				break;
			}
		}

		return text;
	}

	/// <summary>
	/// html is set only when node is non-null, total is positive and footer is non-empty. Otherwise
	/// html is left unchanged and the method returns true. A false result means the root node's Tag
	/// is not an AlbumItemList.
	/// </summary>
	internal static bool TryBuildNodeText(TreeNode? node, int total, string? footer, ref string? html)
	{
		var result = true;

		if (node != null && total > 0)
		{
			if (!string.IsNullOrEmpty(footer))
			{
				var builder = new StringBuilder();
				var level = 1;
				builder.Append(ResourceStrings.LookupString(22113));
				builder.Append(string.Format("    <p><a class=\"top\" href=\"#top\">{0}</a></p>", footer));
				builder.Append(string.Format("    <h1>Folder structure for Web Exhibition : {0}</h1>", total));
				result = AppendNode(node, level, ref builder);
				builder.Append(ResourceStrings.LookupString(22462));
				builder.Append(ResourceStrings.LookupString(22088));
				html = builder.ToString();
			}
		}

		return result;
	}

	/// <summary>
	/// Only nodes whose Tag is an AlbumItemList are rendered. Any other node is logged as an error
	/// and adds nothing.
	/// </summary>
	private static bool AppendNode(TreeNode node, int level, ref StringBuilder builder)
	{
		bool result;

		if (node.Tag is AlbumItemList list)
		{
			result = AppendFolder(list, level, ref builder);
		}
		else
		{
			GalriLix.CacheManager.WriteLogEntry(GalriLix.LogLevel.Error, @"Treeview folder contents incorrect");
			result = false;
		}

		return result;
	}

	/// <summary>
	/// level is passed by value, so each increment only indents this call's output. Called with
	/// level 1, the outer div sits at 1, the captions at 2, the child box and children at 3, and
	/// the closing div at 1.
	/// </summary>
	private static bool AppendFolder(AlbumItemList list, int level, ref StringBuilder builder)
	{
		var result = true;

		try
		{
			// The id is built from the folder's item count.
			GalriLix.SharedHelpers.AppendIndented(string.Format("<div id=\"d{0}\">", list.Count), level, builder);

			level++;

			GalriLix.SharedHelpers.AppendIndented(@"<div class=""score"">" + GalriLix.SharedHelpers.EncodeSpecialChars(list.Settings.Caption) + @"</div>", level, builder);
			GalriLix.SharedHelpers.AppendIndented(@"<div class=""folder"">" + GalriLix.SharedHelpers.EncodeSpecialChars(list.Settings.Subtitle) + @"</div>", level, builder);
			GalriLix.SharedHelpers.AppendIndented(@"<div class=""date"">Dated : " + GalriLix.SharedHelpers.EncodeSpecialChars(list.Settings.Key) + @"</div>", level, builder);

			if (list.HasItems)
			{
				result = AppendImages(list, level, ref builder);
			}

			if (list.Node.Nodes.Count > 0)
			{
				level++;

				GalriLix.SharedHelpers.AppendIndented(@"<div id=""itembox"">", level, builder);

				foreach (TreeNode child in list.Node.Nodes)
				{
					// A child's false result is not used here. Only AppendImages sets this
					// folder's result.
					AppendNode(child, level, ref builder);
				}

				GalriLix.SharedHelpers.AppendIndented(@"</div>", level, builder);

				level--;
			}

			level--;
			GalriLix.SharedHelpers.AppendIndented(@"</div>", level, builder);
		}
		catch (Exception ex)
		{
			GalriLix.CacheManager.LogException("Error producing folder details", ex);
		}

		return result;
	}

	/// <summary>
	/// Writes one nested block per photo, holding its name, directory, size in bytes and rotation
	/// angle. Returns true, since result is never changed.
	/// </summary>
	private static bool AppendImages(AlbumItemList list, int level, ref StringBuilder builder)
	{
		var result = true;

		GalriLix.SharedHelpers.AppendIndented(ResourceStrings.LookupString(18586), level, builder);
		level++;

		for (var index = 0; index < list.Count; index++)
		{
			var photo = list[index];

			GalriLix.SharedHelpers.AppendIndented(@"<div class=""image"">", level, builder);
			level++;

			GalriLix.SharedHelpers.AppendIndented(@"<div class=""previouspossible"">" + GalriLix.SharedHelpers.EncodeSpecialChars(photo.FileNameWithExtension) + @"</div>", level, builder);
			GalriLix.SharedHelpers.AppendIndented(@"<div class=""nextpossible"">" + GalriLix.SharedHelpers.EncodeSpecialChars(photo.DirectoryPath) + @"</div>", level, builder);
			GalriLix.SharedHelpers.AppendIndented(@"<div class=""root"">" + photo.FileSizeBytes.ToString() + @"</div>", level, builder);
			GalriLix.SharedHelpers.AppendIndented(ResourceStrings.LookupString(18562) + photo.RotationAngle.ToString() + ResourceStrings.LookupString(18617), level, builder);
			level--;

			GalriLix.SharedHelpers.AppendIndented(@"</div>", level, builder);
		}

		level--;
		GalriLix.SharedHelpers.AppendIndented(ResourceStrings.LookupString(18664), level, builder);

		return result;
	}
}
