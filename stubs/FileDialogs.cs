// Stand-in for Silverlight's SaveFileDialog and OpenFileDialog. No one is here to pick a file,
// so ShowDialog answers false unless a file was given to the dialog beforehand (FileName); an
// answered dialog opens that file as Silverlight does.
using System.IO;

namespace System.Windows.Controls
{
    public class SaveFileDialog
    {
        public string Filter { get; set; }

        public string DefaultExt { get; set; }

        public string DefaultFileName { get; set; }

        /// <summary>
        /// The path of the file the dialog answers with.
        /// </summary>
        public string FileName { get; set; }

        public string SafeFileName
        {
            get { return Path.GetFileName(FileName); }
        }

        public bool? ShowDialog()
        {
            return !string.IsNullOrEmpty(FileName);
        }

        public Stream OpenFile()
        {
            return File.Create(FileName);
        }
    }

    public class OpenFileDialog
    {
        public string Filter { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>
        /// The path of the file the dialog answers with.
        /// </summary>
        public string FileName { get; set; }

        public FileInfo File
        {
            get { return string.IsNullOrEmpty(FileName) ? null : new FileInfo(FileName); }
        }

        public bool? ShowDialog()
        {
            return !string.IsNullOrEmpty(FileName);
        }
    }
}
