/*
 * Holds a series of open, high, low and close values, drawn as candlesticks unless ChartKind is
 * set to something else. Each of the four path properties names the source of one of the values. A
 * change to any of them copies all four into the base series' internal paths and then calls
 * UpdateSeriesAndVisual, so the series is rebuilt from a matching set. DefaultAnimator pairs the
 * series with an OHLCSeriesAnimator.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A series of open, high, low and close values, drawn as candlesticks or as open-high-low-
    /// close bars.
    /// </summary>
    public class StockExchangeSeries : Series, IXYMainChartAreaMember
    {
        #region Constructor

        /// <summary>
        /// Candlestick is only the starting kind; ChartKind can be set to another kind afterwards.
        /// </summary>
        public StockExchangeSeries()
        {
            ChartKind = ChartKind.Candlestick;
        }

        #endregion

        #region Paths

        /// <summary>
        /// All four path properties share OnPathChanged as their change callback and have no
        /// default value, so each starts as null.
        /// </summary>
        public static readonly DependencyProperty OpenPathProperty =
            DependencyProperty.Register("OpenPath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public static readonly DependencyProperty HighPathProperty =
            DependencyProperty.Register("HighPath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public static readonly DependencyProperty LowPathProperty =
            DependencyProperty.Register("LowPath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

        public static readonly DependencyProperty ClosePathProperty =
            DependencyProperty.Register("ClosePath", typeof(string), typeof(StockExchangeSeries), new PropertyMetadata(OnPathChanged));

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
            // All four are copied, not just the one that changed, so the internal paths match the
            // public ones before the update runs.
            source.OpenPathInternal = source.OpenPath;
            source.HighPathInternal = source.HighPath;
            source.LowPathInternal = source.LowPath;
            source.ClosePathInternal = source.ClosePath;
            source.UpdateSeriesAndVisual();
        }

        #endregion

        #region Animator

        /// <summary>
        /// Each call builds a new animator bound to this series.
        /// </summary>
        public override ComponentArt.Silverlight.DataVisualization.Utils.Animator DefaultAnimator()
        {
            return new OHLCSeriesAnimator() { Series = this };
        }

        #endregion
    }
}
