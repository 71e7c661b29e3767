/*
 * A ChildWindow whose code only reports how it was closed. OK sets DialogResult to true and Cancel
 * sets it to false, which closes the window and lets the caller tell the two apart.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// 
    /// </summary>
    public partial class SqlViewer : ChildWindow
    {
        /// <summary>
        /// 
        /// </summary>
        public SqlViewer()
        {
            InitializeComponent();
        }

        #region Events Handlers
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
    }
}
