using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Specialized;
using WIA;

namespace GalriLix
{
	internal static class ScanService
	{
		// Items picked by the user in the WIA selection dialog
		private static WIA.Items dmWIAItems;
		// Maximum number of images transferred in one run
		private static int acquireMaximum;
		// Format the selected images are transferred in
		private static readonly string transferFormatId = ResourceStrings.LookupString(5380);

		private delegate string[] TransferDelegate(string tempDirectory, ProgressDialog progressDlg);

		// Brings up a WIA dialog to select images from a camera device
		internal static	WIA.Device ConnectAndSelectItems(
									Form mainForm,
									string acqXferDir,
									string wiaDeviceID,
									int acquireMax,
									ref StringCollection acquiredFilePaths,
									WIA.CommonDialog dmWIACommon,
									WIA.DeviceInfo deviceInfo)
		{
			// Stays null unless the device is a camera with the requested ID; a connected device
			// is returned even if nothing was selected.
			WIA.Device dmWIAdevice = null;
			// Get camera info
			if (deviceInfo.Type == WIA.WiaDeviceType.CameraDeviceType)
			{
				if (GetPropertyValue(deviceInfo.Properties, ResourceStrings.LookupString(4912)) == wiaDeviceID)
				{
					// Connect to device
					dmWIAdevice = deviceInfo.Connect();
					if (dmWIAdevice != null)
					{
						// Items are selected and transferred only when this device property starts
						// with the given text.
						if (GetPropertyValue(dmWIAdevice.Properties, ResourceStrings.LookupString(4897)).StartsWith
							(ResourceStrings.LookupString(4957), StringComparison.CurrentCulture))
						{
							dmWIAItems = dmWIACommon.ShowSelectItems
								(dmWIAdevice, WiaImageIntent.ColorIntent,
								 WiaImageBias.MaximizeQuality, false, true, false);
							// Nothing is transferred when the selection dialog returns no items.
							if (dmWIAItems != null)
							{
								TransferItemsWithProgress(mainForm, acqXferDir, dmWIAItems,
											  ref acquiredFilePaths, acquireMax);
							}
						}
					}
				}
			}
			return dmWIAdevice;
		}

		// Gets the name of the first item below the device's first folder item
		internal static bool TryGetItemName(WIA.Device dmWIAdevice, out string itemName)
		{
			WIA.Item wiaItem = null;
			string wiaItemFlags = null;
			int wiaItemFlagValue = 0;
			itemName = "";
			// Device with items
			if (dmWIAdevice.Items.Count > 0)
			{
				// Item collections are 1-based, so index 1 is the first item.
				wiaItem = dmWIAdevice.Items[1];
				// The flags are read from the item's properties, as IsImageItem reads them.
				wiaItemFlags = GetPropertyValue(wiaItem.Properties, ResourceStrings.LookupString(4947));
				if (int.TryParse(wiaItemFlags, out wiaItemFlagValue) &&
					(wiaItemFlagValue & (int)WiaItemFlag.FolderItemFlag) ==
					(int)WiaItemFlag.FolderItemFlag &&
					wiaItem.Items.Count > 0)
				{
					itemName = GetPropertyValue
						(wiaItem.Items[1].Properties, ResourceStrings.LookupString(4942));
				}
			}
			// True only when a non-empty name was found.
			return !string.IsNullOrEmpty(itemName);
		}

		// Gets WIA item properties
		internal static string GetPropertyValue(WIA.Properties itemProperties, string propName)
		{
			// Returns an empty string when no property has the requested name.
			var retVal = "";
			foreach (WIA.Property prop in itemProperties)
			{
				if (prop.Name == propName)
				{
					object propValue = prop.Value;
					// The property value is turned into text by invoking a method on it by name
					// through reflection.
					retVal = (string)propValue.GetType().InvokeMember(ResourceStrings.LookupString(5306),
						BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
						null, propValue, null);
					break;
				}
			}
			return retVal;
		}

		// Reports a scan exception, either by asking the user or by logging it quietly
		internal static bool HandleScanError(
							Form owner, bool deviceConnected, Exception ex)
		{
			var cancelSearch = false;
			// Errors whose message contains this text are ignored and never cancel the search.
			if (!ex.Message.Contains(ResourceStrings.LookupString(5299)))
			{
				if (!deviceConnected)
				{
					var promptText = ResourceStrings.LookupString(5294);
					if (Dialogs.ShowPrompt(owner, promptText, ResourceStrings.LookupString(5122),
							  MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
					{
						// Returns true only when the user confirms the prompt; the connected-device
						// path always returns false.
						cancelSearch = true;
					}
				}
				else
				{
					var logText = ResourceStrings.LookupString(5362);
					CacheManager.LogException(logText, ex);
					Dialogs.ShowMessage(owner, ResourceStrings.LookupString(5171),
								  ResourceStrings.LookupString(5242));
				}
			}
			return cancelSearch;
		}

		internal static bool AskYesNo(Control caller)
		{
			DialogResult promptResult = Dialogs.ShowQuestion(caller,
				ResourceStrings.LookupString(5528), ResourceStrings.LookupString(5544),
				MessageBoxButtons.YesNo);
			return promptResult == DialogResult.Yes;
		}

		// Transfers the selected images to the temp directory while a progress
		// dialog is shown, then collects the paths of the files that were saved
		internal static void TransferItemsWithProgress(Form mainForm,
			string tempDirectory, WIA.Items selectedItems,
			ref StringCollection filePathsSaved, int acquisitionMax)
		{
			TransferDelegate transferImages = new TransferDelegate(TransferItems);
			ProgressDialog dmWIAProgressDlg = new ProgressDialog(mainForm);
			// The progress bar range is capped by the transfer limit, e.g. 10 selected with a
			// maximum of 3 gives 3.
			int itemCount = Math.Min(acquisitionMax, selectedItems.Count);
			// TransferItems reads these statics instead of parameters, so they must be set before
			// BeginInvoke.
			dmWIAItems = selectedItems;
			acquireMaximum = acquisitionMax;
			dmWIAProgressDlg.UpdateDisplay(itemCount, ResourceStrings.LookupString(5598),
				ResourceStrings.LookupString(5583), Color.Blue);
			// The handle is made before the worker starts, so its closing call is queued for the
			// dialog even when it ends before ShowDialog runs.
			IntPtr dialogHandle = dmWIAProgressDlg.Handle;
			IAsyncResult asyncResult = transferImages.BeginInvoke(tempDirectory,
															  dmWIAProgressDlg, null, null);
			// ShowDialog blocks here while TransferItems runs on a pool thread, and EndInvoke then
			// collects its result or rethrows its exception.
			dmWIAProgressDlg.ShowDialog(mainForm);
			string[] tempDriveFiles = transferImages.EndInvoke(asyncResult);
			dmWIAProgressDlg.Dispose();
			filePathsSaved.Clear();
			// Entries are null for skipped items and only files that exist on disk are returned;
			// File.Exists is false for null.
			for (int fileIndex = 0; fileIndex < tempDriveFiles.Length; fileIndex++)
			{
				string savedFilePath = tempDriveFiles[fileIndex];
				if (File.Exists(savedFilePath))
				{
					filePathsSaved.Add(savedFilePath);
				}
			}
		}

		// Saves each selected image item into the temp directory, runs on a worker thread
		private static string[] TransferItems(string tempDirectory, ProgressDialog dmWIAProgressDlg)
		{
			string itemName = null;
			string itemExtension = null;
			string savedFilePath = null;
			int acquisitionCount = 0;
			// WIA collections are 1-based, so the array is sized Count + 1 and index 0 is never
			// filled; slots for skipped or failed items stay null.
			int itemLimit = dmWIAItems.Count + 1;
			string[] savedFilePaths = new string[itemLimit];
			try
			{
				for (int acquisitionIndex = 1; acquisitionIndex < itemLimit; acquisitionIndex++)
				{
					WIA.Item selectedItem = dmWIAItems[acquisitionIndex];
					try
					{
						if (IsImageItem(selectedItem))
						{
							WIA.ImageFile transferImage =
								(WIA.ImageFile)selectedItem.Transfer(transferFormatId);
							itemName = GetPropertyValue(selectedItem.Properties,
								ResourceStrings.LookupString(5273));
							itemExtension = GetPropertyValue(selectedItem.Properties,
								ResourceStrings.LookupString(5271));
							savedFilePath = BuildUniqueFilePath(tempDirectory, itemName, itemExtension);
							savedFilePaths[acquisitionIndex] = savedFilePath;
							transferImage.SaveFile(savedFilePath);
							acquisitionCount++;
							CacheManager.WriteLogEntry(LogLevel.Info,
								string.Format(ResourceStrings.LookupString(5568),
									itemName + ResourceStrings.LookupString(6265) + itemExtension));
						}
						// The loop stops when the user cancels the progress dialog or once
						// acquireMaximum images have been saved; non-image items do not count
						// toward the limit.
						if (!dmWIAProgressDlg.ProcessUpdates() || acquisitionCount >= acquireMaximum)
						{
							break;
						}
					}
					catch (Exception ex)
					{
						CacheManager.WriteLogEntry(LogLevel.Diagnostic,
							ResourceStrings.LookupString(5613) + ex.Message);
					}
				}
			}
			finally
			{
				// The dialog is closed from the worker through Invoke because it belongs to the UI
				// thread; the close runs once ShowDialog in the caller has shown it, and ends it.
				if (dmWIAProgressDlg.IsHandleCreated)
				{
					dmWIAProgressDlg.Invoke(new MethodInvoker(dmWIAProgressDlg.ForceClose));
				}
			}
			return savedFilePaths;
		}

		// Determines whether an item is flagged both as a file and as an image
		public static bool IsImageItem(WIA.Item item)
		{
			var itemFlags = GetPropertyValue(item.Properties, ResourceStrings.LookupString(4947));
			int itemFlagsValue;
			// Items whose flags cannot be parsed as an integer are not treated as images.
			var isCandidate = int.TryParse(itemFlags, out itemFlagsValue);
			return isCandidate &&
				(itemFlagsValue & (int)WiaItemFlag.FileItemFlag) == (int)WiaItemFlag.FileItemFlag &&
				(itemFlagsValue & (int)WiaItemFlag.ImageItemFlag) == (int)WiaItemFlag.ImageItemFlag;
		}

		// Builds a file path in the directory that does not exist yet
		public static string BuildUniqueFilePath
			(string itemDirectory, string itemName, string itemExtension)
		{
			string extension = itemExtension;
			string baseName = itemName;
			int itemNumber = 1;
			// The separator is prefixed when missing, so both forms of extension give the same
			// path.
			if (!itemExtension.StartsWith(ResourceStrings.LookupString(6265), StringComparison.CurrentCulture))
			{
				extension = ResourceStrings.LookupString(6265) + itemExtension;
			}
			string itemPath = Path.Combine(itemDirectory, itemName) + extension;
			// Tries numbered names from 1 upward until one is free; another writer could still
			// take the name before the file is saved.
			while (File.Exists(itemPath))
			{
				itemPath = string.Format(ResourceStrings.LookupString(5386),
					itemDirectory, baseName, itemNumber, extension);
				itemNumber++;
			}
			return itemPath;
		}

		// Removes all files from temp directory
		internal static void ClearDirectoryFiles(string directory)
		{
			string filePath = "";
			string[] filePaths = Directory.GetFiles(directory);
			for (int fileIndex = 0;
				fileIndex < filePaths.Length; fileIndex++)
			{
				filePath = filePaths[fileIndex];
				if (File.Exists(filePath))
				{
					try
					{
						// A file that cannot be deleted is left in place and the rest are still
						// removed.
						File.Delete(filePath);
					}
					catch { }
				}
			}
		}
	}
}
