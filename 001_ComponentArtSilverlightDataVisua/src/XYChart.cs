using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A chart on X and Y axes: bar, line, area, marker, bubble and financial series, with the
    /// coordinate lines, stripes and constant lines of its main area.
    /// </summary>
    [ContentProperty("XYChartMainArea")]
    public class XYChart : ChartBase
    {
        #region Dependency properties

        public static readonly DependencyProperty XRangeStartProperty =
            DependencyProperty.Register("XRangeStart", typeof(object), typeof(XYChart), new PropertyMetadata(OnXRangeStartChanged));

        public static readonly DependencyProperty XRangeEndProperty =
            DependencyProperty.Register("XRangeEnd", typeof(object), typeof(XYChart), new PropertyMetadata(OnXRangeEndChanged));

        public static readonly DependencyProperty RenderSeriesInSpecifiedOrderProperty =
            DependencyProperty.Register("RenderSeriesInSpecifiedOrder", typeof(bool), typeof(XYChart), new PropertyMetadata(false, OnLookChanged));

        public static readonly DependencyProperty UseDifferentBarColorsProperty =
            DependencyProperty.Register("UseDifferentBarColors", typeof(bool), typeof(XYChart), new PropertyMetadata(false, OnLookChanged));

        #endregion

        #region Constructor

        public XYChart()
        {
            this.XYChartMainArea = new XYMainChartAreaMemberCollection(this);
        }

        #endregion

        #region ChartKind

        /// <summary>
        /// Gets or sets how the chart's series draw their points, where a series leaves its own
        /// kind to the chart.
        /// </summary>
        public new XYChartKind ChartKind
        {
            get { return xyChartKind; }
            set
            {
                xyChartKind = value;
                this.RootSeries.SetChartKind(value);
                InvalidateChartVisual("ChartKind changed");
            }
        }

        private XYChartKind xyChartKind = XYChartKind.Auto;

        #endregion

        #region Main area and axes

        /// <summary>
        /// Gets the members of the main area: series, coordinate lines, stripes and constant
        /// lines.
        /// </summary>
        public XYMainChartAreaMemberCollection XYChartMainArea { get; private set; }

        /// <summary>
        /// Gets the chart's axes, by Id.
        /// </summary>
        public AxisCollection Axes
        {
            get { return this.ChartAreasManager.AllAxes; }
        }

        /// <summary>
        /// Gets or sets the direction of the chart's bars: Horizontal swaps the axes, so that the
        /// X axis runs up the left side and the Y axis along the bottom.
        /// </summary>
        public Orientation Orientation
        {
            get { return this.ChartAreasManager.IsHorizontal ? Orientation.Horizontal : Orientation.Vertical; }
            set
            {
                if (this.Orientation == value)
                    return;
                this.ChartAreasManager.IsHorizontal = value == Orientation.Horizontal;
                InvalidateChartVisual("Orientation changed");
            }
        }

        /// <summary>
        /// Gets the members drawn beside the X axis, such as its coordinates.
        /// </summary>
        public AxisChartAreaMembers XAxisArea
        {
            get { return this.ChartAreasManager.X1AxisAreaMembers; }
        }

        /// <summary>
        /// Gets the members drawn beside the Y axis.
        /// </summary>
        public AxisChartAreaMembers YAxisArea
        {
            get { return this.ChartAreasManager.Y1AxisAreaMembers; }
        }

        /// <summary>
        /// Gets the members drawn beside the secondary Y axis.
        /// </summary>
        public AxisChartAreaMembers Y2AxisArea
        {
            get { return this.ChartAreasManager.Y2AxisAreaMembers; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the first X value shown; null shows from the data's first.
        /// </summary>
        public object XRangeStart
        {
            get { return GetValue(XRangeStartProperty); }
            set { SetValue(XRangeStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the last X value shown; null shows up to the data's last.
        /// </summary>
        public object XRangeEnd
        {
            get { return GetValue(XRangeEndProperty); }
            set { SetValue(XRangeEndProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether series are drawn in the order they are declared rather than areas
        /// first, then bars, then the rest.
        /// </summary>
        public bool RenderSeriesInSpecifiedOrder
        {
            get { return (bool)GetValue(RenderSeriesInSpecifiedOrderProperty); }
            set { SetValue(RenderSeriesInSpecifiedOrderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether each bar of a single series takes its own palette color.
        /// </summary>
        public bool UseDifferentBarColors
        {
            get { return (bool)GetValue(UseDifferentBarColorsProperty); }
            set { SetValue(UseDifferentBarColorsProperty, value); }
        }

        #endregion

        #region X range

        /// <summary>
        /// The X range set on the chart, converted to the X axis' values; null where unset.
        /// </summary>
        internal object XRangeStartShadow { get; private set; }

        internal object XRangeEndShadow { get; private set; }

        /// <summary>
        /// Gets the first X value shown.
        /// </summary>
        public object ActualXRangeStart
        {
            get { return XRangeStartShadow ?? (XAxis.AxisMapping == null ? null : XAxis.AxisMapping.ActualMinValue); }
        }

        /// <summary>
        /// Gets the last X value shown.
        /// </summary>
        public object ActualXRangeEnd
        {
            get { return XRangeEndShadow ?? (XAxis.AxisMapping == null ? null : XAxis.AxisMapping.ActualMaxValue); }
        }

        /// <summary>
        /// Carries the X range set on the chart into the X axis and its scroll bars.
        /// </summary>
        internal void UpdateActualLogicalXRange()
        {
            this.ChartAreasManager.XRangeStart = XRangeStartShadow;
            this.ChartAreasManager.XRangeEnd = XRangeEndShadow;
        }

        #endregion

        #region Private methods

        private static void OnXRangeStartChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            XYChart chart = (XYChart)o;
            chart.XRangeStartShadow = chart.ConvertToXValue(e.NewValue);
            chart.InvalidateCoordinateRanges("XRangeStart changed");
        }

        private static void OnXRangeEndChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            XYChart chart = (XYChart)o;
            chart.XRangeEndShadow = chart.ConvertToXValue(e.NewValue);
            chart.InvalidateCoordinateRanges("XRangeEnd changed");
        }

        private static void OnLookChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((XYChart)o).InvalidateChartVisual(e.Property.Name + " changed");
        }

        private object ConvertToXValue(object value)
        {
            if (value == null || XAxis == null || XAxis.AxisMapping == null || XAxis.AxisMapping.Dimension == null)
                return value;
            return XAxis.AxisMapping.Dimension.ConvertValue(value);
        }

        #endregion
    }
}
