using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PritaVan.Tests
{
    public static class TestPhotos
    {
        /// <summary>
        /// Real JPEG photos named name + ".2374" in the folder: the placeholder of the hidden
        /// extension list (id 2374) takes that extension, and a ".jpg" would be refused.
        /// </summary>
        public static string[] Make(string folder, int width, int height, params string[] names)
        {
            Directory.CreateDirectory(folder);
            string[] paths = Array.ConvertAll(names, name => System.IO.Path.Combine(folder, name + ".2374"));
            using (var bitmap = new Bitmap(width, height))
            {
                foreach (string path in paths)
                {
                    bitmap.Save(path, ImageFormat.Jpeg);
                }
            }
            return paths;
        }
    }

    public static class MessageBoxes
    {
        /// <summary>Answers the next message box with the given button, from another thread.</summary>
        public static Thread Answer(DialogResult result, List<string> captions)
        {
            var thread = new Thread(() =>
            {
                DateTime end = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < end)
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainForm) && f.Visible);
                    if (box != null)
                    {
                        box.Invoke(new MethodInvoker(() => { captions.Add(box.Text); box.DialogResult = result; }));
                        return;
                    }
                    Thread.Sleep(20);
                }
            });
            thread.Start();
            return thread;
        }
    }

    public static class Statics
    {
        /// <summary>
        /// Runs a static class's initializer again and clears its other static fields, as a new
        /// start of the program would find them.
        /// </summary>
        public static void Reset(Type type)
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            {
                if (!field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            type.TypeInitializer.Invoke(null, null);
        }
    }

    /// <summary>
    /// A folder of the test's own, deleted afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
