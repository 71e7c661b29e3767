using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A series of pie or donut slices, one for each Y value, drawn as its pie chart's ChartKind
    /// says.
    /// </summary>
    public class PieSeries : Series
    {
        #region YPath

        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(PieSeries), new PropertyMetadata(OnYPathChanged));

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

        #endregion
    }
}
