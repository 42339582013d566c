// Stand-in for System.Runtime.MemoryFailPoint, whose constructor Mono does not implement (it
// throws NotImplementedException). It stands in the PritaVan namespace, so MainForm's import
// finds it first. It checks the megabytes asked for against the memory that /proc/meminfo gives
// as available, and throws InsufficientMemoryException when they do not fit.
using System;
using System.IO;

namespace PritaVan
{
    internal sealed class MemoryFailPoint : IDisposable
    {
        internal MemoryFailPoint(int sizeInMegabytes)
        {
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "MemAvailable:" && sizeInMegabytes * 1024L > long.Parse(parts[1]))
                {
                    throw new InsufficientMemoryException();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
