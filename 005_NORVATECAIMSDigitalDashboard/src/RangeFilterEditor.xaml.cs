/*
 * Edits the start and end of a range filter in a dialog bound to a TableColumnFilterView. Setting
 * View also makes it the DataContext. Cancel clears both bounds on that view before the dialog
 * closes, while OK keeps whatever was entered.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class RangeFilterEditor : ChildWindow
    {
        TableColumnFilterView m_oView = new TableColumnFilterView();

        public RangeFilterEditor()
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
            m_oView.StartFilter = string.Empty;
            m_oView.EndFilter = string.Empty;
        }

        public TableColumnFilterView View
        {
            get
            {
                return m_oView;
            }
            set
            {
                m_oView = value;
                this.DataContext = m_oView;
            }
        }
    }
}
