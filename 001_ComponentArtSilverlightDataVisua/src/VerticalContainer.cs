using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Shows its child turned a quarter round, reading upwards or downwards.
    /// </summary>
    internal class VerticalContainer : ContentControl
    {
        #region Properties

        public bool Upwards { get; set; }

        public FrameworkElement Child
        {
            get { return Content as FrameworkElement; }
            set
            {
                Content = value;
                LayoutTransform = new RotateTransform(Upwards ? -90 : 90);
            }
        }

        #endregion
    }
}
