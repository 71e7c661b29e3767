/*
 * Dialog whose bindings edit a DashboardView; OK closes it with true and Cancel closes it with
 * false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class DashboardEditor : ChildWindow
    {
        private DashboardView m_oView = new DashboardView();

        public DashboardEditor() :
            base()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public DashboardView View
        {
            get { return m_oView; }

            set
            {
                m_oView = value;
                // The new instance becomes the DataContext, so bindings edit it in place; the
                // initial instance is not bound until View is set.
                this.DataContext = m_oView;
            }
        }
    }
}
