/*
 * A ChildWindow for editing one ChartView. The ChartView setter hands the caller's instance to the
 * window as its DataContext, so the window's bindings work on that object itself rather than on a
 * copy. OnLoaded clears DialogResult. OK or Cancel then sets it to true or false, and the caller
 * reads it after the window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NORVATEC.AIMS.DigitalDashboard;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// 
    /// </summary>
    public partial class SqlEditorGauge : ChildWindow
    {
        /// <summary>
        /// 
        /// </summary>
        private ChartView m_oChartView = new ChartView();

        /// <summary>
        /// 
        /// </summary>
        public SqlEditorGauge()
        {
            InitializeComponent();
        }

        #region Event Handlers
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Clears any earlier result, so DialogResult reads null until a button is pressed.
            this.DialogResult = null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        public ChartView ChartView
        {
            get
            {
                return m_oChartView;
            }

            set
            {
                // Bindings have no ChartView until this setter runs, because the field's default
                // instance is never made the DataContext.
                m_oChartView = value;

                // Bind the view to the editor.
                this.DataContext = m_oChartView;
            }
        }
    }
}
