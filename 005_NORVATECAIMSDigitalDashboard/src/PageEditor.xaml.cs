using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class PageEditor : ChildWindow
    {
        PageView m_oPageView = new PageView();

        public PageEditor()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The page's background fields that the editor changes; it is also the DataContext, so
        /// the window's bindings follow the view assigned.
        /// </summary>
        public PageView PageView
        {
            get { return m_oPageView; }
            set { m_oPageView = value; DataContext = m_oPageView; }
        }
    }
}
