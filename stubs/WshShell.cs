// Stand-in for the Windows Script Host shell object (IWshRuntimeLibrary), which is COM and cannot
// be created under Mono. It only resolves shortcuts: CreateShortcut reads a .lnk file and its
// TargetPath is the link's local base path (with its common path suffix) from the file's LinkInfo.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    internal interface IWshShortcut
    {
        string TargetPath { get; }
    }

    internal class WshShell
    {
        public object CreateShortcut(string path)
        {
            return new WshShortcut(File.ReadAllBytes(path));
        }

        private sealed class WshShortcut : IWshShortcut
        {
            private const int HeaderSize = 0x4C;
            private const int HasLinkTargetIdList = 0x1;
            private const int HasLinkInfo = 0x2;
            private const int VolumeIdAndLocalBasePath = 0x1;

            internal WshShortcut(byte[] data)
            {
                int flags = System.BitConverter.ToInt32(data, 0x14);
                int offset = HeaderSize;
                if ((flags & HasLinkTargetIdList) != 0)
                {
                    offset += 2 + System.BitConverter.ToUInt16(data, offset);
                }
                TargetPath = "";
                if ((flags & HasLinkInfo) != 0 && (System.BitConverter.ToInt32(data, offset + 8) & VolumeIdAndLocalBasePath) != 0)
                {
                    TargetPath = ReadString(data, offset + System.BitConverter.ToInt32(data, offset + 16))
                        + ReadString(data, offset + System.BitConverter.ToInt32(data, offset + 24));
                }
            }

            public string TargetPath { get; }

            private static string ReadString(byte[] data, int start)
            {
                int end = System.Array.IndexOf(data, (byte)0, start);
                return Encoding.Default.GetString(data, start, end - start);
            }
        }
    }
}
