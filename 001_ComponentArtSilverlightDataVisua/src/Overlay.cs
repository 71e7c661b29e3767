using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A layer drawn over a data point's shape, such as the chart's glare.
    /// </summary>
    public class Overlay
    {
        #region Constructor

        public Overlay(Brush fill)
        {
            Fill = fill;
        }

        #endregion

        #region Properties

        public Brush Fill { get; private set; }

        #endregion

        #region Visual

        /// <summary>
        /// The overlay over the given area of the device.
        /// </summary>
        internal FrameworkElement CreateVisual(Geometry area)
        {
            return new Path() { Data = area, Fill = Fill, IsHitTestVisible = false };
        }

        #endregion
    }
}
