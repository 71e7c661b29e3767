/*
 * Lets the user choose the visible part of a chart axis with a resizable scrollbar, and keeps that
 * choice in step with data-valued range properties. ResizableScrollbarWrapper owns the scrollbar
 * control, which works in a 0..1 value space, and turns its thumb position and viewport size into
 * a relative range. ChartContextWrapper maps that range onto the axis mapping's logical
 * coordinates, writes the axis's actual logical min and max, and asks the chart to recompute.
 * Changes to RangeMinValue, RangeMaxValue, Minimum or Maximum travel the other way, and two flags
 * stop each direction from echoing into the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public class AxisScrollBar : AxisChartAreaMember
    {
        /// <summary>
        /// Thickness of the scrollbar control, 16 by default; the change handler passes each new
        /// value to the wrapper, which sets it on the control.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(
                "Height",
                typeof(double),
                typeof(AxisScrollBar),
                new PropertyMetadata(16.0, OnHeightChanged));

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        static void OnHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
            axisScrollBar.scrollWrapper.Height = (double)e.NewValue;
        }

        /// <summary>
        /// Same as Height, 16 by default and forwarded to the control's Width.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(
                "Width",
                typeof(double),
                typeof(AxisScrollBar),
                new PropertyMetadata(16.0, OnWidthChanged));

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        static void OnWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
            axisScrollBar.scrollWrapper.Width = (double)e.NewValue;
        }

        /// <summary>
        /// Data value at which the visible range starts. The handler hands it to
        /// ChartContextWrapper, whose setter ignores a value equal to the current one and otherwise
        /// recomputes the logical range and moves the scrollbar thumb.
        /// </summary>
        public static readonly DependencyProperty RangeMinValueProperty =
            DependencyProperty.Register(
                "RangeMinValue",
                typeof(object),
                typeof(AxisScrollBar),
                new PropertyMetadata(OnRangeMinValueChanged));

        public object RangeMinValue
        {
            get { return GetValue(RangeMinValueProperty); }
            set { SetValue(RangeMinValueProperty, value); }
        }

        static void OnRangeMinValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
            axisScrollBar.chartWrapper.ScrollRangeMin = e.NewValue;
        }

        /// <summary>
        /// Data value at which the visible range ends; handled the same way as RangeMinValue.
        /// </summary>
        public static readonly DependencyProperty RangeMaxValueProperty =
            DependencyProperty.Register(
                "RangeMaxValue",
                typeof(object),
                typeof(AxisScrollBar),
                new PropertyMetadata(OnRangeMaxValueChanged));

        public object RangeMaxValue
        {
            get { return GetValue(RangeMaxValueProperty); }
            set { SetValue(RangeMaxValueProperty, value); }
        }

        static void OnRangeMaxValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
            axisScrollBar.chartWrapper.ScrollRangeMax = e.NewValue;
        }

        /// <summary>
        /// Data value for the low end of the whole scrollable extent. Null, the default, makes
        /// UpdateScrollMinMax fall back to the axis mapping's ActualGlobalMinValue.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(object),
                typeof(AxisScrollBar),
                new PropertyMetadata(null, OnMinimumChanged));

        public object Minimum
        {
            get { return GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
            // The ScrollMin setter recomputes the scrollbar position with no equality check; the
            // minimum viewport size is then derived again from the axis's current logical span.
            axisScrollBar.chartWrapper.ScrollMin = e.NewValue;
            axisScrollBar.AdjustMinimumViewportSize();
        }

        /// <summary>
        /// Data value for the high end of the scrollable extent; null falls back to the mapping's
        /// ActualGlobalMaxValue.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(object),
                typeof(AxisScrollBar),
                new PropertyMetadata(null, OnMaximumChanged));

        public object Maximum
        {
            get { return GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
            axisScrollBar.chartWrapper.ScrollMax = e.NewValue;
            axisScrollBar.AdjustMinimumViewportSize();
        }
        /// <summary>
        /// Smallest visible span as a data-space size. When set, ActualMinLogicalViewportSize
        /// converts it with the dimension's LogicalSpan; when null, a default based on X data
        /// spacing is used.
        /// </summary>
        public static readonly DependencyProperty MinimumViewportSizeProperty =
        DependencyProperty.Register(
                "MinimumViewportSize",
                typeof(object),
                typeof(AxisScrollBar),
                new PropertyMetadata(OnMinimumViewportSizeChanged));
        public object MinimumViewportSize
        {
            get
            {
                return GetValue(MinimumViewportSizeProperty);
            }
            set
            {
                SetValue(MinimumViewportSizeProperty, value);
            }
        }

        static void OnMinimumViewportSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisScrollBar axisScrollBar = (AxisScrollBar)o;
        }

        /// <summary>
        /// Chart-side half of the bar: holds the data-valued extent and visible range, their
        /// logical equivalents on the axis mapping, and converts between those and relative 0..1
        /// positions. Initialize must find the axis, an XYChart and its mapping before the
        /// conversions can work.
        /// </summary>
        private class ChartContextWrapper
        {
            public ChartContextWrapper(AxisScrollBar axisScrollBar)
            {
                this.axisScrollBar = axisScrollBar;
            }

            /// <summary>
            /// Recomputes the logical extent and visible range, then pushes them to the scrollbar
            /// through AxisScrollBar.UpdateLogicalCoordinates. Any exception is caught and dropped,
            /// so a failure does not leave the property setters that call this method.
            /// </summary>
            void UpdateAxisScrollBar()
            {
                try
                {
                    UpdateScrollMinMax();
                    // A stored logical range end is kept while it still lies inside the logical
                    // slot of its data value, so a position reached by dragging survives a
                    // recompute. Only once it leaves that slot is it reset, to the slot's low end
                    // (0.0) for the start or its high end (1.0) for the end.
                    if (!LogicalValueInLogicalRange(logicalScrollRangeMin, scrollRangeMin))
                    {
                        logicalScrollRangeMin = axisMapping.Data2Logical(scrollRangeMin, 0.0);
                    }
                    if (!LogicalValueInLogicalRange(logicalScrollRangeMax, scrollRangeMax))
                    {
                        logicalScrollRangeMax = axisMapping.Data2Logical(scrollRangeMax, 1.0);
                    }

                    axisScrollBar.UpdateLogicalCoordinates(this.logicalScrollMin,
                                                           this.logicalScrollMax,
                                                           this.logicalScrollRangeMin,
                                                           this.logicalScrollRangeMax);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Fills the extent and range from explicit values or the axis mapping. Null values
            /// fall back in order: ScrollMin to ActualGlobalMinValue; the range start to the
            /// mapping's MinValue, then to the resolved minimum; the maximum side likewise. Range
            /// values once filled stay in their fields until a setter or HandleRelativeRange
            /// replaces them.
            /// </summary>
            void UpdateScrollMinMax()
            {
                if (axisMapping == null)
                {
                    return;
                }
                this.minimum = ScrollMin;
                if (minimum == null)
                {
                    minimum = axisMapping.ActualGlobalMinValue;
                }

                // The low end (0.0) of the minimum's logical slot and, below, the high end (1.0)
                // of the maximum's, so the extent covers both end values entirely.
                this.logicalScrollMin = axisMapping.Data2Logical(minimum, 0.0);

                this.maximum = ScrollMax;
                if (maximum == null)
                {
                    maximum = axisMapping.ActualGlobalMaxValue;
                }
                this.logicalScrollMax = axisMapping.Data2Logical(maximum, 1.0);

                if (scrollRangeMin == null)
                {
                    scrollRangeMin = axisMapping.MinValue;
                }
                if (scrollRangeMin == null)
                {
                    scrollRangeMin = minimum;
                }
                if (scrollRangeMax == null)
                {
                    scrollRangeMax = axisMapping.MaxValue;
                }
                if (scrollRangeMax == null)
                {
                    scrollRangeMax = maximum;
                }
            }

            /// <summary>
            /// True when logical lies between the low and high ends of value's logical slot, both
            /// ends inclusive.
            /// </summary>
            bool LogicalValueInLogicalRange(double logical, object value)
            {
                return (axisMapping.Data2Logical(value, 0.0) <= logical && logical <= axisMapping.Data2Logical(value, 1.0));
            }

            public object ScrollMin
            {
                get { return this.scrollMin; }
                // Setting either extent bound always triggers a full recompute.
                set { this.scrollMin = value; UpdateAxisScrollBar(); }
            }

            public object ScrollMax
            {
                get { return this.scrollMax; }
                set { this.scrollMax = value; UpdateAxisScrollBar(); }
            }

            public object ScrollRangeMin
            {
                get { return this.scrollRangeMin; }
                set
                {
                    // A recompute happens only on a real change: two doubles are compared
                    // numerically, anything else, including null, through Object.Equals, so
                    // sending the current value again does nothing.
                    bool isChanged = true;
                    if (value is double && this.scrollRangeMin is double)
                    {
                        isChanged = !((double)value == (double)this.scrollRangeMin);
                    }
                    else
                    {
                        isChanged = !Object.Equals(this.scrollRangeMin, value);
                    }
                    if (isChanged)
                    {
                        this.scrollRangeMin = value; UpdateAxisScrollBar();
                    }
                }
            }

            public object ScrollRangeMax
            {
                get { return this.scrollRangeMax; }
                set
                {
                    bool isChanged = true;
                    if (value is double && this.scrollRangeMax is double)
                    {
                        isChanged = !((double)value == (double)this.scrollRangeMax);
                    }
                    else
                    {
                        isChanged = !Object.Equals(this.scrollRangeMax, value);
                    }

                    if (isChanged)
                    {
                        this.scrollRangeMax = value; UpdateAxisScrollBar();
                    }
                }
            }
            /// <summary>
            /// Reads the axis and chart from the owning AxisScrollBar; with no axis, or a chart
            /// that is not an XYChart, it returns with axisMapping still null. Otherwise it puts
            /// the axis into scrolling mode and runs the first recompute.
            /// </summary>
            public void Initialize()
            {
                this.axis = axisScrollBar.Axis;
                this.xyChart = axisScrollBar.Chart as XYChart;
                if (axis == null || xyChart == null)
                {
                    return;
                }
                this.axisMapping = axis.AxisMapping;
                axis.InScrollingMode = true;
                UpdateAxisScrollBar();
            }
            /// <summary>
            /// Applies a relative range from the scrollbar, where 0 is logicalScrollMin and 1 is
            /// logicalScrollMax. It returns early when the extent is empty or reversed, or when
            /// both ends differ from the current relative position by less than eps, which absorbs
            /// rounding from the round trip through the scrollbar.
            /// </summary>
            public void HandleRelativeRange(double relativeRangeMin, double relativeRangeMax)
            {
                if (logicalScrollMin >= logicalScrollMax)
                {
                    return;
                }
                if (xyChart != null)
                {
                    xyChart.Trace("ChartContextWrapper.HandleRelativeRange(" +
                        Math.Round(relativeRangeMin, 4) + "," +
                        Math.Round(relativeRangeMax, 4) + ")");
                }
                // Current relative position: an extent of 0..10 with range 2..5 gives 0.2 and 0.5.
                double currentRelativeMin = (this.logicalScrollRangeMin - logicalScrollMin) / (logicalScrollMax - logicalScrollMin);
                double currentRelativeMax = (this.logicalScrollRangeMax - logicalScrollMin) / (logicalScrollMax - logicalScrollMin);
                if (Math.Abs(relativeRangeMin - currentRelativeMin) < eps && Math.Abs(relativeRangeMax - currentRelativeMax) < eps)
                {
                    return;
                }
                this.UpdateScrollMinMax();
                // Linear interpolation back into logical space: with extent 0..10, relative 0.3
                // and 0.6 give 3 and 6.
                this.logicalScrollRangeMin = relativeRangeMin * this.logicalScrollMax + (1.0 - relativeRangeMin) * this.logicalScrollMin;
                this.logicalScrollRangeMax = relativeRangeMax * this.logicalScrollMax + (1.0 - relativeRangeMax) * this.logicalScrollMin;

                if (xyChart != null)
                {
                    xyChart.Trace("ChartContextWrapper: ActualLogicalMinMaxValues [" + axisMapping.ActualLogicalMinValue + " -- " +
                        axisMapping.ActualLogicalMaxValue + "] -- > [" + this.logicalScrollRangeMin + " -- " +
                        this.logicalScrollRangeMax + "]");
                }
                // Writing these logical values on the mapping is what changes the visible part of
                // the axis; the chart picks them up when InvalidateCoordinateRanges runs below.
                axisMapping.ActualLogicalMaxValue = this.logicalScrollRangeMax;
                axisMapping.ActualLogicalMinValue = this.logicalScrollRangeMin;

                // The data-valued range start is replaced only when the new logical start has left
                // the slot of the old value, converting back with Logical2Data. The field is
                // written directly, so the setter's recompute does not run. For the axis whose Id
                // is "XAxis" the chart's XRangeStart is updated too.
                if (this.logicalScrollRangeMin < this.axisMapping.Data2Logical(this.ScrollRangeMin, 0.0) ||
                    this.logicalScrollRangeMin > this.axisMapping.Data2Logical(this.ScrollRangeMin, 1.0))
                {
                    this.scrollRangeMin = axisMapping.Dimension.Logical2Data(this.logicalScrollRangeMin);

                    if (axis.Id == "XAxis")
                    {
                        xyChart.XRangeStart = ScrollRangeMin;
                    }
                }

                // Same rule for the range end and the chart's XRangeEnd.
                if (this.logicalScrollRangeMax < this.axisMapping.Data2Logical(this.ScrollRangeMax, 0.0) ||
                    this.logicalScrollRangeMax > this.axisMapping.Data2Logical(this.ScrollRangeMax, 1.0))
                {
                    this.scrollRangeMax = axisMapping.Dimension.Logical2Data(this.logicalScrollRangeMax);
                    if (axis.Id == "XAxis")
                    {
                        xyChart.XRangeEnd = ScrollRangeMax;
                    }
                }

                xyChart.InvalidateCoordinateRanges(
                    "Scroll values changed " + axis.Id + " Logical Range = " + Math.Round(this.logicalScrollRangeMin, 2) +
                    " - " + Math.Round(this.logicalScrollRangeMax, 2));
            }
            private AxisScrollBar axisScrollBar;
            private XYChart xyChart;

            private Axis axis;
            private AxisCoordinatesMapping axisMapping;

            private object minimum;
            private object maximum;

            /// <summary>
            /// Logical extent and visible range; the range values may sit anywhere inside their
            /// data values' slots and are reset by UpdateAxisScrollBar only when they leave them.
            /// </summary>
            private double logicalScrollMin;
            private double logicalScrollRangeMin;
            private double logicalScrollRangeMax;
            private double logicalScrollMax;

            private object scrollMin;
            private object scrollMax;

            private object scrollRangeMin;
            private object scrollRangeMax;

            /// <summary>
            /// Tolerance on relative positions, where the whole extent is 1.0.
            /// </summary>
            private double eps = 1.0E-3;
        }

        /// <summary>
        /// Owns the scrollbar control, whose value space the constructor sets to 0..1. Value and
        /// ViewportSize are cached in fields, and control events that differ from the cache by at
        /// most EPS of Maximum are ignored.
        /// </summary>
        private class ResizableScrollbarWrapper
        {
            public ResizableScrollbarWrapper(AxisScrollBar axisScrollBar)
            {
                this.axisScrollBar = axisScrollBar;
                scrollBar = new ComponentArt.Silverlight.DataVisualization.Common.ResizableScrollBar();
                scrollBar.SmallChangeVisibility = Visibility.Visible;
                scrollBar.SmallChangeVisibility = Visibility.Collapsed;
                Height = axisScrollBar.Height;
                Width = axisScrollBar.Width;
                scrollBar.Minimum = 0.0;
                scrollBar.Maximum = 1.0;
                // Initial thumb: starting at 0 with a tenth of the extent visible.
                scrollBar.ViewportSize = 0.1;
                scrollBar.Value = 0.0;
                scrollBar.IsEnabled = true;
                scrollBar.ViewportSizeChanged += new RoutedPropertyChangedEventHandler<double>(scrollBar_ViewportSizeChanged);
                scrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(scrollBar_ValueChanged);
                scrollBar.MouseEnter += new System.Windows.Input.MouseEventHandler(scrollBar_MouseEnter);
                scrollBar.SizeChanged += new SizeChangedEventHandler(scrollBar_SizeChanged);
            }

            public FrameworkElement Visual { get { return scrollBar; } }

            public double Height
            {
                get { return height; }
                set
                {
                    height = value;
                    scrollBar.Height = value;
                }
            }

            public double Width
            {
                get { return width; }
                set
                {
                    width = value;
                    scrollBar.Width = value;
                }
            }

            /// <summary>
            /// Entering the scrollbar hides the chart's popups at once.
            /// </summary>
            void scrollBar_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (axisScrollBar.Axis != null && axisScrollBar.Axis.Chart != null)
                {
                    axisScrollBar.Axis.Chart.HideAllPopupsNow();
                }
            }

            /// <summary>
            /// For a bar that is not vertical, a laid-out width that differs from the owner's Width
            /// is set back to that Width. The write is queued on the dispatcher, so it runs after
            /// the current SizeChanged handling rather than inside it.
            /// </summary>
            void scrollBar_SizeChanged(object sender, SizeChangedEventArgs e)
            {
                if (this.scrollBar.Orientation != System.Windows.Controls.Orientation.Vertical)
                {
                    if (e.NewSize.Width != this.axisScrollBar.Width)
                    {
                        axisScrollBar.Dispatcher.BeginInvoke(delegate()
                        {
                            this.scrollBar.Width = this.axisScrollBar.Width;
                        });
                    }
                }
            }
            void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                // A change of at most EPS of Maximum, such as 0.5 to 0.5004, is ignored. This also
                // ignores the events raised when HandleRelativeScrollbarRange sets Value, because
                // it updates the cached value first.
                if (Math.Abs((this.value - e.NewValue) / scrollBar.Maximum) > EPS)
                {
                    Trace("Scrollbar value changed: " + this.value.ToString("0.0000") + " --> " + e.NewValue.ToString("0.0000"));

                    this.value = e.NewValue;
                    ComputeResizableScrollbarRangeAndNotifyAxisScrollBar();
                }
                else
                {
                    Trace("Scrollbar value changed: " + this.value.ToString("0.0000") + " --> " + e.NewValue.ToString("0.0000") + " IGNORED");
                }
            }

            void scrollBar_ViewportSizeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                // A viewport smaller than the minimum from SetMinimumRelativeViewportSize is
                // raised to that minimum before the comparison and use.
                double correctedViewportSizeValue = Math.Max(this.minimumViewportSize, e.NewValue);
                if (Math.Abs((this.viewportSize - correctedViewportSizeValue) / scrollBar.Maximum) > EPS)
                {
                    Trace("Scrollbar viewport changed: " + this.viewportSize.ToString("0.0000") + " --> " + e.NewValue.ToString("0.0000") +
                        " Corrected to " + correctedViewportSizeValue.ToString("0.0000"));

                    this.viewportSize = correctedViewportSizeValue;
                    ComputeResizableScrollbarRangeAndNotifyAxisScrollBar();
                }
                else
                {
                    Trace("Scrollbar viewport changed: " + this.viewportSize.ToString("0.0000") + " --> " + e.NewValue.ToString("0.0000") +
                        " IGNORED");
                }
            }

            /// <summary>
            /// Turns Value and the cached viewport size into a relative range and sends it to the
            /// owner. ratio = (Value - Minimum) / interval, and the window is placed so that the
            /// same share of it lies before Value. On 0..1 with viewport 0.2, Value 0.5 gives
            /// 0.4..0.6 and Value 1 gives 0.8..1.0. An empty or reversed interval sends the full
            /// range 0..1.
            /// </summary>
            void ComputeResizableScrollbarRangeAndNotifyAxisScrollBar()
            {
                double scrollValueInterval = scrollBar.Maximum - scrollBar.Minimum;
                if (scrollValueInterval <= 0.0)
                {
                    this.rangeMin = scrollBar.Minimum;
                    this.rangeMax = scrollBar.Maximum;
                    axisScrollBar.HandleResizableScrollbarViewport(0.0, 1.0);
                    return;
                }
                double ratio = (scrollBar.Value - scrollBar.Minimum) / scrollValueInterval;
                this.rangeMin = scrollBar.Value - ratio * viewportSize;
                this.rangeMax = this.rangeMin + viewportSize;
                double relativeRangeMin = (this.rangeMin - scrollBar.Minimum) / scrollValueInterval;
                double relativeRangeMax = (this.rangeMax - scrollBar.Minimum) / scrollValueInterval;
                // A horizontal bar mirrors the range, so 0.8..1.0 becomes 0..0.2;
                // HandleRelativeScrollbarRange mirrors it the same way in the other direction.
                if (this.scrollBar.Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    double aux = relativeRangeMin;
                    relativeRangeMin = 1.0 - relativeRangeMax;
                    relativeRangeMax = 1.0 - aux;
                }
                Trace("Scrollbar relative viewport: " + relativeRangeMin.ToString("0.000") + " -- " + relativeRangeMax.ToString("0.000"));

                axisScrollBar.HandleResizableScrollbarViewport(relativeRangeMin, relativeRangeMax);
            }

            void Trace(string msg)
            {
                if (axisScrollBar.Chart != null)
                {
                    axisScrollBar.Chart.Trace(msg);
                }
            }
            /// <summary>
            /// Stores orientation and length and applies them; the owner calls it on create, build
            /// and update passes with the axis mapping's TargetLength.
            /// </summary>
            public void Initialize(Orientation orientation, double length)
            {
                Orientation = orientation;
                this.length = length;
                AdjustSizeToOrientation();
            }

            /// <summary>
            /// Does nothing unless length is positive; in that case the control's orientation stays
            /// as it was even if the Orientation property has changed. The length goes to Width for
            /// a vertical bar and to Height for a horizontal one, and the other dimension keeps its
            /// value.
            /// </summary>
            private void AdjustSizeToOrientation()
            {
                if (length > 0.0)
                {
                    if (Orientation == Orientation.Vertical)
                    {
                        scrollBar.Orientation = Orientation.Vertical;
                        scrollBar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        Width = length;
                    }
                    else
                    {
                        scrollBar.Orientation = Orientation.Horizontal;
                        scrollBar.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        scrollBar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        Height = length;
                    }
                }
            }

            /// <summary>
            /// Inverse of ComputeResizableScrollbarRangeAndNotifyAxisScrollBar. On 0..1, range
            /// 0.4..0.6 gives viewport 0.2, slack h = 0.8, ratio 0.4 / 0.8 = 0.5, so Value 0.5. A
            /// range as wide as the extent or wider (h &lt;= 0) fills the bar with Value at
            /// Minimum. The control is written only when Value or viewport moves by more than EPS
            /// of the interval.
            /// </summary>
            internal void HandleRelativeScrollbarRange(double relativeRangeMin, double relativeRangeMax)
            {
                if (this.scrollBar.Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    double aux = 1.0 - relativeRangeMax;
                    double aux2 = 1.0 - relativeRangeMin;
                    relativeRangeMin = aux;
                    relativeRangeMax = aux2;
                }
                double scrollValueInterval = scrollBar.Maximum - scrollBar.Minimum;
                if (scrollValueInterval > 0.0)
                {
                    double newValue, newViewportSize;
                    double newRangeMin = relativeRangeMin * scrollValueInterval + scrollBar.Minimum;
                    double newRangeMax = relativeRangeMax * scrollValueInterval + scrollBar.Minimum;
                    newViewportSize = (newRangeMax - newRangeMin);
                    double h = (scrollBar.Maximum - scrollBar.Minimum) - newViewportSize;
                    if (h <= 0.0)
                    {
                        newViewportSize = (scrollBar.Maximum - scrollBar.Minimum);
                        newValue = scrollBar.Minimum;
                    }
                    else
                    {
                        double ratio = ((newRangeMin - scrollBar.Minimum) / h);
                        newValue = ratio * scrollBar.Maximum + (1.0 - ratio) * scrollBar.Minimum;
                    }
                    if (Math.Abs(newValue - value) / scrollValueInterval > EPS || Math.Abs(newViewportSize - viewportSize) / scrollValueInterval > EPS)
                    {
                        value = newValue;
                        viewportSize = newViewportSize;
                        rangeMin = newRangeMin;
                        rangeMax = newRangeMax;
                        scrollBar.Value = value;
                        scrollBar.ViewportSize = viewportSize;
                    }
                }
            }

            public Orientation Orientation
            {
                get { return orientation; }
                set
                {
                    orientation = value;
                    AdjustSizeToOrientation();
                }
            }

            /// <summary>
            /// Converts a fraction of the axis span into the scrollbar's value space; on 0..1 a
            /// fraction of 0.2 gives 0.2. scrollBar_ViewportSizeChanged enforces it.
            /// </summary>
            public void SetMinimumRelativeViewportSize(double minimumRelativeViewportSize)
            {
                this.minimumViewportSize = (scrollBar.Maximum - scrollBar.Minimum) * minimumRelativeViewportSize;
            }


            void ApplyAxisScrollBarWidth()
            {
                scrollBar.Width = this.axisScrollBar.Width;
            }
            private AxisScrollBar axisScrollBar;
            private ComponentArt.Silverlight.DataVisualization.Common.ResizableScrollBar scrollBar;
            private double width, height;
            private double length;

            // scrollBar info
            private double value;
            private double viewportSize;
            private double rangeMin, rangeMax;

            private double minimumViewportSize;
            const double EPS = 0.001;
            public Orientation orientation;
        }



        #region Interal logic
        private CoordinateAxisStackPanel coordinateAxisStack;
        private bool isHorizontal;
        private bool initialized;
        private double minimumLogicalViewportSize;
        private ResizableScrollbarWrapper scrollWrapper;
        private ChartContextWrapper chartWrapper;
        /// <summary>
        /// Loop guards: while the chart side moves the scrollbar, the scrollbar's events are not
        /// sent back to the chart, and while the scrollbar updates the chart, the chart side cannot
        /// move the scrollbar.
        /// </summary>
        private bool toNotifyChartOnChanges = true;
        private bool toNotifyScrollbarOnChanges = true;

        /// <summary>
        /// Both wrappers exist from construction on, and the dependency property handlers use them
        /// without null checks.
        /// </summary>
        public AxisScrollBar()
            : base()
        {
            this.scrollWrapper = new ResizableScrollbarWrapper(this);
            this.chartWrapper = new ChartContextWrapper(this);
        }

        /// <summary>
        /// Expects the axis stack panel as context. The computed axis bounds, when present, become
        /// the scroll extent first. Without a CoordinateAxisStackPanel the visual is emptied and
        /// nothing else happens. Otherwise the bar is initialized and its control becomes the only
        /// child of Visual, added only if it is not already there.
        /// </summary>
        public override void CreateVisual(object context)
        {
            coordinateAxisStack = context as CoordinateAxisStackPanel;
            if (AxisMapping.ComputedMaxValue != null)
            {
                chartWrapper.ScrollMax = AxisMapping.ComputedMaxValue;
            }
            if (AxisMapping.ComputedMinValue != null)
            {
                chartWrapper.ScrollMin = AxisMapping.ComputedMinValue;
            }
            AdjustMinimumViewportSize();

            if (coordinateAxisStack == null)
            {
                Visual.Children.Clear();
                return;
            }
            Initialize();
            if (!Visual.Children.Contains(scrollWrapper.Visual))
            {
                Visual.Children.Clear();
                Visual.Children.Add(scrollWrapper.Visual);
            }
        }

        internal override void UpdateVisual()
        {
            // Reapplies orientation and axis length so that a changed TargetLength reaches the
            // control, then refreshes the minimum viewport.
            scrollWrapper.Initialize(this.IsHorizontal ? Orientation.Vertical : Orientation.Horizontal, AxisMapping.TargetLength);
            AdjustMinimumViewportSize();
        }

        /// <summary>
        /// Chart-to-scrollbar direction: converts the logical range to relative positions within
        /// the extent, so extent 0..10 with range 2..5 gives 0.2..0.5. It is skipped while the
        /// chart is being updated from the scrollbar, and chart notification is off during the call
        /// so the control's resulting events go no further.
        /// </summary>
        internal void UpdateLogicalCoordinates(double logicalScrollMin, double logicalScrollMax, double logicalScrollRangeMin, double logicalScrollRangeMax)
        {
            if (this.toNotifyScrollbarOnChanges)
            {
                toNotifyChartOnChanges = false;
                double scrollBarLength = logicalScrollMax - logicalScrollMin;
                scrollWrapper.HandleRelativeScrollbarRange((logicalScrollRangeMin - logicalScrollMin) / scrollBarLength,
                                                           (logicalScrollRangeMax - logicalScrollMin) / scrollBarLength);
                toNotifyChartOnChanges = true;
            }
        }

        /// <summary>
        /// Same orientation and length refresh as UpdateVisual, then sizes Visual to match the
        /// control.
        /// </summary>
        internal override void BuildVisual()
        {
            scrollWrapper.Initialize(this.IsHorizontal ? Orientation.Vertical : Orientation.Horizontal, AxisMapping.TargetLength);

            if (Visual != null)
            {
                Visual.Width = scrollWrapper.Width;
                Visual.Height = scrollWrapper.Height;
            }
        }

        /// <summary>
        /// A horizontal axis stack gets a vertical scrollbar and a vertical stack a horizontal one;
        /// setting this updates the wrapper's orientation at once.
        /// </summary>
        private bool IsHorizontal
        {
            get
            {
                return isHorizontal;
            }
            set
            {
                isHorizontal = value;
                scrollWrapper.Orientation = isHorizontal ? Orientation.Vertical : Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Orientation and size are refreshed on every call, but the chart side is initialized only
        /// on the first, guarded by initialized.
        /// </summary>
        void Initialize()
        {
            IsHorizontal = coordinateAxisStack.Orientation == Orientation.Horizontal;
            scrollWrapper.Initialize(this.IsHorizontal ? Orientation.Vertical : Orientation.Horizontal, AxisMapping.TargetLength);
            if (Visual != null)
            {
                Visual.Width = scrollWrapper.Width;
                Visual.Height = scrollWrapper.Height;
            }
            if (!initialized)
            {
                chartWrapper.Initialize();
                initialized = true;
            }
        }

        /// <summary>
        /// Minimum visible span in logical units: the explicit MinimumViewportSize converted by the
        /// dimension, otherwise 0 for a Y axis, otherwise five times the smallest logical distance
        /// between X values of the chart's root series.
        /// </summary>
        private double ActualMinLogicalViewportSize
        {
            get
            {
                if (this.MinimumViewportSize != null)
                {
                    return (this.AxisMapping.Dimension.LogicalSpan(this.MinimumViewportSize));
                }
                else
                {
                    if (AxisMapping.IsYAxis)
                    {
                        return 0.0;
                    }
                    return SeriesBase.MinimumLogicalDataDistanceX(this.Chart.RootSeries) * 5.0;
                }
            }
        }

        /// <summary>
        /// Expresses the minimum span as a fraction of the axis's current logical length and hands
        /// it to the scrollbar, so a minimum of 2 on a span of 10 gives 0.2. If either number is
        /// not positive, the scrollbar keeps its previous minimum.
        /// </summary>
        void AdjustMinimumViewportSize()
        {
            this.minimumLogicalViewportSize = ActualMinLogicalViewportSize;
            double minLogicalValue = this.AxisMapping.ActualLogicalMinValue;
            double maxLogicalValue = this.AxisMapping.ActualLogicalMaxValue;
            double actualLogicalLength = maxLogicalValue - minLogicalValue;
            if (minimumLogicalViewportSize > 0 && actualLogicalLength > 0)
            {
                scrollWrapper.SetMinimumRelativeViewportSize(this.minimumLogicalViewportSize / actualLogicalLength);
            }
        }

        /// <summary>
        /// Scrollbar-to-chart direction, skipped while the chart side is moving the scrollbar.
        /// Scrollbar notification is off during the call, so UpdateLogicalCoordinates does nothing
        /// while the chart applies the range.
        /// </summary>
        void HandleResizableScrollbarViewport(double relativeRangeStart, double relativeRangeEnd)
        {
            if (toNotifyChartOnChanges)
            {
                toNotifyScrollbarOnChanges = false;
                chartWrapper.HandleRelativeRange(relativeRangeStart, relativeRangeEnd);
                toNotifyScrollbarOnChanges = true;
            }
        }

        /// <summary>
        /// Trace helpers add a fixed suffix to each message before passing it to the chart, and do
        /// nothing without a chart.
        /// </summary>
        void Trace(string message)
        {
            if (Chart != null)
            {
                Chart.Trace(message + "@@S@@");
            }
        }

        void TraceEnter(string message)
        {
            if (Chart != null)
            {
                Chart.TraceEnter(message + "@@S@@");
            }
        }

        void TraceExit(string message)
        {
            if (Chart != null)
            {
                Chart.TraceExit(message + "@@S@@");
            }
        }


        #endregion
    }
}
