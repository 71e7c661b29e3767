using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The base of marker and bubble series: bubbles are sized so that the largest Z value
    /// takes MaximumBubbleSize.
    /// </summary>
    public class MarkerSeriesBase : Series
    {
        #region Constructor

        public MarkerSeriesBase()
        {
            ChartKind = ChartKind.Marker;
        }

        #endregion

        #region MaximumBubbleSize

        public static readonly DependencyProperty MaximumBubbleSizeProperty =
            DependencyProperty.Register("MaximumBubbleSize", typeof(double), typeof(MarkerSeriesBase), new PropertyMetadata(40.0, OnMaximumBubbleSizeChanged));

        public double MaximumBubbleSize
        {
            get { return (double)GetValue(MaximumBubbleSizeProperty); }
            set { SetValue(MaximumBubbleSizeProperty, value); }
        }

        /// <summary>
        /// The factor that takes the largest Z value to MaximumBubbleSize: its square when the
        /// size follows the area.
        /// </summary>
        internal double ActualBubbleSizingFactor
        {
            get
            {
                double maxZ = 0;
                foreach (DataPoint dataPoint in DataPoints)
                    maxZ = Math.Max(maxZ, Math.Abs(dataPoint.Z));
                if (maxZ == 0)
                    return 1.0;
                double factor = MaximumBubbleSize / maxZ;
                MarkerSeries markerSeries = this as MarkerSeries;
                return (markerSeries != null && markerSeries.ScalingType == ScalingType.ScaleByArea) ? factor * factor : factor;
            }
        }

        private static void OnMaximumBubbleSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((MarkerSeriesBase)o).UpdateSeriesAndVisual();
        }

        #endregion
    }
}
