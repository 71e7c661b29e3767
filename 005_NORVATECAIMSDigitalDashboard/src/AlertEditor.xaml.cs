/*
 * Dialog for editing an AlertView that is bound to the window through DataContext. OK closes it
 * with DialogResult true and Cancel with false. Ticking the email option moves focus into the
 * address box when that box is enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Charting;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class AlertEditor : System.Windows.Controls.ChildWindow
    {
        /// <summary>
        /// A default AlertView exists from construction, but it becomes the DataContext only once
        /// the View setter runs.
        /// </summary>
        AlertView m_oView = new AlertView();

        public AlertEditor()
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

        private void OnClickIsAlertFlash(object sender, RoutedEventArgs e)
        {
        }

        private void OnClickIsAlertEmail(object sender, RoutedEventArgs e)
        {
            if (EmailAddress.IsEnabled)
            {
                // Selecting the whole text first lets typing replace an existing address outright.
                EmailAddress.SelectAll();
                EmailAddress.Focus();
            }
        }

        public AlertView View
        {
            get { return m_oView; }
            // Assigning View rebinds every binding in the dialog to the new object.
            set { m_oView = value; DataContext = m_oView; }
        }
    }
}
