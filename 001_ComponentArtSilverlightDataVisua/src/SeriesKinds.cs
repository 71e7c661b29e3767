using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A series of pie or donut slices, one for each Y value.
    /// </summary>
    public class PieSeries : Series
    {
        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(PieSeries), new PropertyMetadata(OnYPathChanged));

        public PieSeries()
        {
            ChartKind = ChartKind.Pie;
        }

        public string YPath
        {
            get { return (string)GetValue(YPathProperty); }
            set { SetValue(YPathProperty, value); }
        }

        private static void OnYPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PieSeries source = (PieSeries)o;
            source.YPathInternal = source.YPath;
            source.UpdateSeriesAndVisual();
        }
    }

    /// <summary>
    /// A series of Y values joined by a line.
    /// </summary>
    public class LineSeries : Series
    {
        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(LineSeries), new PropertyMetadata(OnYPathChanged));

        public LineSeries()
        {
            ChartKind = ChartKind.Line;
        }

        public string YPath
        {
            get { return (string)GetValue(YPathProperty); }
            set { SetValue(YPathProperty, value); }
        }

        private static void OnYPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LineSeries source = (LineSeries)o;
            source.YPathInternal = source.YPath;
            source.UpdateSeriesAndVisual();
        }
    }

    /// <summary>
    /// The base of marker and bubble series: bubbles are sized so that the largest Z value
    /// takes MaximumBubbleSize.
    /// </summary>
    public class MarkerSeriesBase : Series
    {
        public static readonly DependencyProperty MaximumBubbleSizeProperty =
            DependencyProperty.Register("MaximumBubbleSize", typeof(double), typeof(MarkerSeriesBase), new PropertyMetadata(40.0, OnMaximumBubbleSizeChanged));

        public MarkerSeriesBase()
        {
            ChartKind = ChartKind.Marker;
        }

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
    }

    /// <summary>
    /// A series of markers at the Y values, or of bubbles sized by the Z values.
    /// </summary>
    public class MarkerSeries : MarkerSeriesBase
    {
        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(MarkerSeries), new PropertyMetadata(OnYPathChanged));

        public static readonly DependencyProperty ZPathProperty =
            DependencyProperty.Register("ZPath", typeof(string), typeof(MarkerSeries), new PropertyMetadata(OnZPathChanged));

        public static readonly DependencyProperty ScalingTypeProperty =
            DependencyProperty.Register("ScalingType", typeof(ScalingType), typeof(MarkerSeries), new PropertyMetadata(ScalingType.ScaleByArea, OnScalingTypeChanged));

        public string YPath
        {
            get { return (string)GetValue(YPathProperty); }
            set { SetValue(YPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the path of the values that size the bubbles.
        /// </summary>
        public string ZPath
        {
            get { return (string)GetValue(ZPathProperty); }
            set { SetValue(ZPathProperty, value); }
        }

        public ScalingType ScalingType
        {
            get { return (ScalingType)GetValue(ScalingTypeProperty); }
            set { SetValue(ScalingTypeProperty, value); }
        }

        private static void OnYPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerSeries source = (MarkerSeries)o;
            source.YPathInternal = source.YPath;
            source.UpdateSeriesAndVisual();
        }

        private static void OnZPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerSeries source = (MarkerSeries)o;
            source.ZPathInternal = source.ZPath;
            source.UpdateSeriesAndVisual();
        }

        private static void OnScalingTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((MarkerSeries)o).UpdateSeriesAndVisual();
        }
    }

    /// <summary>
    /// A series of open, high, low and close values, drawn as candlesticks or as open-high-low-
    /// close bars.
    /// </summary>
    public class StockExchangeSeries : Series
    {
        public static readonly DependencyProperty OpenPathProperty =
            DependencyProperty.Register("OpenPath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public static readonly DependencyProperty HighPathProperty =
            DependencyProperty.Register("HighPath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public static readonly DependencyProperty LowPathProperty =
            DependencyProperty.Register("LowPath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public static readonly DependencyProperty ClosePathProperty =
            DependencyProperty.Register("ClosePath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public StockExchangeSeries()
        {
            ChartKind = ChartKind.Candlestick;
        }

        public string OpenPath
        {
            get { return (string)GetValue(OpenPathProperty); }
            set { SetValue(OpenPathProperty, value); }
        }

        public string HighPath
        {
            get { return (string)GetValue(HighPathProperty); }
            set { SetValue(HighPathProperty, value); }
        }

        public string LowPath
        {
            get { return (string)GetValue(LowPathProperty); }
            set { SetValue(LowPathProperty, value); }
        }

        public string ClosePath
        {
            get { return (string)GetValue(ClosePathProperty); }
            set { SetValue(ClosePathProperty, value); }
        }

        private static void OnPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            StockExchangeSeries source = (StockExchangeSeries)o;
            source.OpenPathInternal = source.OpenPath;
            source.HighPathInternal = source.HighPath;
            source.LowPathInternal = source.LowPath;
            source.ClosePathInternal = source.ClosePath;
            source.UpdateSeriesAndVisual();
        }
    }
}
