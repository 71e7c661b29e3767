/*
 * Adds the Y and Z paths and the bubble scaling choice to the marker and bubble behaviour of
 * MarkerSeriesBase. The change callbacks of YPath and ZPath copy the new path into the base
 * class's internal field and then rebuild the series and its visual. ScalingType defaults to
 * ScaleByArea and only triggers the rebuild, because the base reads it when it sizes bubbles. The
 * default animator is a MarkerSeriesAnimator bound to this series.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A series of markers at the Y values, or of bubbles sized by the Z values.
    /// </summary>
    public class MarkerSeries : MarkerSeriesBase, IXYMainChartAreaMember
    {
        #region YPath

        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(MarkerSeries), new PropertyMetadata(OnYPathChanged));

        public string YPath
        {
            get { return (string)GetValue(YPathProperty); }
            set { SetValue(YPathProperty, value); }
        }

        private static void OnYPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerSeries source = (MarkerSeries)o;
            source.YPathInternal = source.YPath;
            source.UpdateSeriesAndVisual();
        }

        #endregion

        #region ZPath

        public static readonly DependencyProperty ZPathProperty =
            DependencyProperty.Register("ZPath", typeof(string), typeof(MarkerSeries), new PropertyMetadata(OnZPathChanged));

        /// <summary>
        /// Gets or sets the path of the values that size the bubbles.
        /// </summary>
        public string ZPath
        {
            get { return (string)GetValue(ZPathProperty); }
            set { SetValue(ZPathProperty, value); }
        }

        private static void OnZPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerSeries source = (MarkerSeries)o;
            // The Z path must be stored before the rebuild so that the bubbles are sized from the
            // new values.
            source.ZPathInternal = source.ZPath;
            source.UpdateSeriesAndVisual();
        }

        #endregion

        #region ScalingType

        /// <summary>
        /// With ScaleByArea the base squares its sizing factor. For example, with MaximumBubbleSize
        /// 40 and a largest absolute Z of 20, the factor is 4 instead of 2.
        /// </summary>
        public static readonly DependencyProperty ScalingTypeProperty =
            DependencyProperty.Register("ScalingType", typeof(ScalingType), typeof(MarkerSeries), new PropertyMetadata(ScalingType.ScaleByArea, OnScalingTypeChanged));

        public ScalingType ScalingType
        {
            get { return (ScalingType)GetValue(ScalingTypeProperty); }
            set { SetValue(ScalingTypeProperty, value); }
        }

        private static void OnScalingTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((MarkerSeries)o).UpdateSeriesAndVisual();
        }

        #endregion

        #region Animator

        public override ComponentArt.Silverlight.DataVisualization.Utils.Animator DefaultAnimator()
        {
            return new MarkerSeriesAnimator() { Series = this };
        }

        #endregion
    }
}
