/*
 * Child dialog that edits a ChartView through data binding: assigning ChartView makes it the
 * window's DataContext, and OK or Cancel sets DialogResult to true or false, which closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ComponentArt.Silverlight.DataVisualization.Charting;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class SqlEditor : ChildWindow
    {
        public SqlEditor()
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

        #region Public Properties

        /// <summary>
        /// This default instance is not bound; DataContext is only set once the ChartView setter
        /// runs.
        /// </summary>
        private ChartView m_oChartView = new ChartView();
        public ChartView ChartView
        {
            get { return m_oChartView; }
            set 
            { 
                m_oChartView = value;
                this.DataContext = m_oChartView;
            }
        }

        #endregion
    }
}
