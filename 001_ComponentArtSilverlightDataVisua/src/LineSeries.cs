/*
 * A series drawn with the Line chart kind. Its YPath dependency property feeds the base series' Y
 * path and refreshes the series whenever it changes. Its default animator is a LineSeriesAnimator
 * bound to this series.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A series of Y values joined by a line.
    /// </summary>
    public class LineSeries : Series, IXYMainChartAreaMember
    {
        #region Constructor

        public LineSeries()
        {
            ChartKind = ChartKind.Line;
        }

        #endregion

        #region YPath

        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(LineSeries), new PropertyMetadata(OnYPathChanged));

        public string YPath
        {
            get { return (string)GetValue(YPathProperty); }
            set { SetValue(YPathProperty, value); }
        }

        private static void OnYPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LineSeries source = (LineSeries)o;
            // The path is copied into YPathInternal before UpdateSeriesAndVisual so that the
            // rebuild sees the new path. The callback runs only when the property's value actually
            // changes.
            source.YPathInternal = source.YPath;
            source.UpdateSeriesAndVisual();
        }

        #endregion

        #region Animator

        public override ComponentArt.Silverlight.DataVisualization.Utils.Animator DefaultAnimator()
        {
            return new LineSeriesAnimator() { Series = this };
        }

        #endregion
    }
}
