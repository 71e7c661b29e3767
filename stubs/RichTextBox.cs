// Stand-in for the members of Silverlight's RichTextBox that WPF keeps on its document.
using System.Windows.Controls;
using System.Windows.Documents;

public static class SilverlightRichTextBox
{
    extension(RichTextBox box)
    {
        public BlockCollection Blocks
        {
            get { return box.Document.Blocks; }
        }

        public TextPointer ContentStart
        {
            get { return box.Document.ContentStart; }
        }
    }
}
