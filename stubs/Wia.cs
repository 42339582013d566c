// Stand-in for WIA (Windows Image Acquisition), the COM camera interface, which does not exist
// under Mono. It offers one camera whose pictures are the files of the folder named by the
// environment variable PRITAVAN_CAMERA; with it unset there is no camera. Selecting items takes
// them all, and a transfer copies the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace WIA
{
    internal enum WiaDeviceType
    {
        CameraDeviceType = 2
    }

    internal enum WiaImageIntent
    {
        ColorIntent = 1
    }

    internal enum WiaImageBias
    {
        MaximizeQuality = 131072
    }

    [Flags]
    internal enum WiaItemFlag
    {
        ImageItemFlag = 1,
        FileItemFlag = 2,
        FolderItemFlag = 4
    }

    internal class Property
    {
        internal Property(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    /// <summary>
    /// A plain list, indexed from 0 and with no lookup by name, unlike WIA's Properties, which
    /// counts from 1 and can also be indexed by a property's name.
    /// </summary>
    internal class Properties : List<Property>
    {
    }

    /// <summary>
    /// A 1-based list, as WIA's collections are.
    /// </summary>
    internal class Items : IEnumerable
    {
        private readonly List<Item> list = new List<Item>();

        internal Items(IEnumerable<Item> items)
        {
            list.AddRange(items);
        }

        public int Count => list.Count;

        public Item this[int index] => list[index - 1];

        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    internal class ImageFile
    {
        private readonly string source;

        internal ImageFile(string source)
        {
            this.source = source;
        }

        public void SaveFile(string path)
        {
            File.Copy(source, path);
        }
    }

    internal class Item
    {
        private readonly string path;

        internal Item(string path)
        {
            this.path = path;
            Properties = new Properties
            {
                new Property(ResourceStrings.LookupString(5273), Path.GetFileNameWithoutExtension(path)),
                new Property(ResourceStrings.LookupString(5271), Path.GetExtension(path).TrimStart('.')),
                new Property(ResourceStrings.LookupString(4947), (int)(WiaItemFlag.FileItemFlag | WiaItemFlag.ImageItemFlag))
            };
            Items = new Items(new Item[0]);
        }

        public Items Items { get; }

        public Properties Properties { get; }

        /// <summary>
        /// formatId is ignored and the file comes as it is; WIA's Transfer delivers the image in
        /// the named format.
        /// </summary>
        public object Transfer(string formatId)
        {
            return new ImageFile(path);
        }
    }

    internal class Device
    {
        internal Device(string folder)
        {
            Properties = new Properties { new Property("Device Type", "Still Image Camera") };
            List<Item> items = new List<Item>();
            foreach (string file in Directory.GetFiles(folder))
            {
                items.Add(new Item(file));
            }
            Items = new Items(items);
        }

        public Properties Properties { get; }

        public Items Items { get; }
    }

    internal class DeviceInfo
    {
        private readonly string folder;

        internal DeviceInfo(string folder)
        {
            this.folder = folder;
            Properties = new Properties { new Property(ResourceStrings.LookupString(4912), folder) };
        }

        public WiaDeviceType Type => WiaDeviceType.CameraDeviceType;

        public Properties Properties { get; }

        public Device Connect()
        {
            return new Device(folder);
        }
    }

    internal class DeviceManager
    {
        public List<DeviceInfo> DeviceInfos
        {
            get
            {
                List<DeviceInfo> infos = new List<DeviceInfo>();
                if (CommonDialog.CameraFolder != null)
                {
                    infos.Add(new DeviceInfo(CommonDialog.CameraFolder));
                }
                return infos;
            }
        }
    }

    internal interface ICommonDialog
    {
        Items ShowSelectItems(Device device, WiaImageIntent intent, WiaImageBias bias, bool singleSelect, bool useCommonUI, bool cancelError);
    }

    internal class CommonDialog : ICommonDialog
    {
        internal static string CameraFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PRITAVAN_CAMERA");
                return string.IsNullOrEmpty(folder) ? null : folder;
            }
        }

        public Device ShowSelectDevice(WiaDeviceType type, bool alwaysSelectDevice, bool cancelError)
        {
            if (CameraFolder == null)
            {
                throw new InvalidOperationException("No camera is connected.");
            }
            return new Device(CameraFolder);
        }

        /// <summary>
        /// Takes every item of the device.
        /// </summary>
        public Items ShowSelectItems(Device device, WiaImageIntent intent, WiaImageBias bias, bool singleSelect, bool useCommonUI, bool cancelError)
        {
            return device.Items;
        }
    }
}
