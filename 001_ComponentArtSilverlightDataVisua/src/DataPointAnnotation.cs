using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A label placed on each data point of a series: its template, shown with the point's
    /// context, at the given fractions of the point's width (RelativeX) and height (RelativeY).
    /// </summary>
    public class DataPointAnnotation : DependencyObject
    {
        #region Constructor

        public DataPointAnnotation()
        {
            RelativeX = 0.5;
            RelativeY = 1;
        }

        #endregion

        #region Properties

        public DataTemplate Template { get; set; }

        public double RelativeX { get; set; }

        public double RelativeY { get; set; }

        #endregion
    }
}
