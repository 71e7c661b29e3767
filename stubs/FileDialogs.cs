// Stand-in for Silverlight's SaveFileDialog and OpenFileDialog: each hands on to Microsoft.Win32's
// dialog of the same name, DefaultFileName being the name it proposes, and answers what the user
// picked; an answered dialog opens the picked file as Silverlight does.
using System.IO;

namespace System.Windows.Controls
{
    public class SaveFileDialog
    {
        private readonly Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

        public string Filter
        {
            get { return dialog.Filter; }
            set { dialog.Filter = value; }
        }

        public string DefaultExt
        {
            get { return dialog.DefaultExt; }
            set { dialog.DefaultExt = value; }
        }

        public string DefaultFileName { get; set; }

        public bool? ShowDialog()
        {
            dialog.FileName = DefaultFileName;
            return dialog.ShowDialog();
        }

        public Stream OpenFile()
        {
            return dialog.OpenFile();
        }
    }

    public class OpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

        public string Filter
        {
            get { return dialog.Filter; }
            set { dialog.Filter = value; }
        }

        public bool Multiselect
        {
            get { return dialog.Multiselect; }
            set { dialog.Multiselect = value; }
        }

        public FileInfo File
        {
            get { return string.IsNullOrEmpty(dialog.FileName) ? null : new FileInfo(dialog.FileName); }
        }

        public bool? ShowDialog()
        {
            return dialog.ShowDialog();
        }
    }
}
