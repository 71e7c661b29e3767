using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Globalization;
using System.Windows.Data;


namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Stores the information for the Axis of the chart.
    /// </summary>
    public class Axis : DependencyObject, IAnimationProvider
    {
        #region Properties

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public AxisPosition Position
        {
            get { return (AxisPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private static void OnPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            // Only Top and Bottom count as horizontal; every other position is treated as
            // vertical. AnnotationAreaSize and the mapping's orientation both rest on this flag.
            a.AxisMapping.IsHorizontal = (a.Position == AxisPosition.Bottom || a.Position == AxisPosition.Top);
        }

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(AxisPosition), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnPositionChanged)));

        /// <summary>
        /// Indicates the minimum value on the axis.
        /// </summary>
        public object MinValue
        {
            get { return (object)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        private static void OnMinValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            // The value is forwarded untyped. A string can remain here until UpdateFrom converts
            // it through the axis dimension.
            a.AxisMapping.MinValue = (object)e.NewValue;
            // An axis not yet attached to a chart only updates its mapping. The redraw happens
            // once a chart owns it.
            if (a.Chart != null)
            {
                // Range limits change where series points land, so series and the chart visual are
                // both invalidated.
                a.Chart.InvalidateSeriesAndChartVisual("OnMinValueChanged");
            }
        }
        
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(object), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnMinValueChanged)));

        /// <summary>
        /// Indicates the maximum value on the axis.
        /// </summary>
        public object MaxValue
        {
            get { return (object)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static void OnMaxValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            a.AxisMapping.MaxValue = (object)e.NewValue;
            if (a.Chart != null)
            {
                a.Chart.InvalidateSeriesAndChartVisual("OnMaxValueChanged");
            }
        }
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(object), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnMaxValueChanged)));

        /// <summary>
        /// Gets or sets the reference value.
        /// </summary>
        /// <value>The reference value.</value>
        public double ReferenceValue
        {
            get { return (double)GetValue(ReferenceValueProperty); }
            set { SetValue(ReferenceValueProperty, value); }
        }

        private static void OnReferenceValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            // The reference value invalidates only the chart visual, not the series.
            a.AxisMapping.ReferenceValue = (double)e.NewValue;
            if (a.Chart != null)
            {
                a.Chart.InvalidateChartVisual("OnReferenceValueChanged");
            }
        }
        public static readonly DependencyProperty ReferenceValueProperty =
            DependencyProperty.Register("ReferenceValue", typeof(double), typeof(Axis), new PropertyMetadata(new double(), new PropertyChangedCallback(OnReferenceValueChanged)));

        /// <summary>
        /// Gets or sets a value indicating whether to use reference value.
        /// </summary>
        /// <value>
        /// <c>true</c> if use reference value; otherwise, <c>false</c>.
        /// </value>
        public bool UseReferenceValue
        {
            get { return (bool)GetValue(UseReferenceValueProperty); }
            set { SetValue(UseReferenceValueProperty, value); }
        }

        private static void OnUseReferenceValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            a.AxisMapping.UseReferenceValue = (bool)e.NewValue;
            if (a.Chart != null)
            {
                a.Chart.InvalidateChartVisual("OnUseReferenceValueChanged");
            }
        }
        public static readonly DependencyProperty UseReferenceValueProperty =
            DependencyProperty.Register("UseReferenceValue", typeof(bool), typeof(Axis), new PropertyMetadata(true, new PropertyChangedCallback(OnUseReferenceValueChanged)));

        /// <summary>
        /// Gets or sets a value indicating whether to use logarithmic scale.
        /// </summary>
        /// <value>
        /// <c>true</c> if uses logarithmic scale; otherwise, <c>false</c>.
        /// </value>
        public bool Logarithmic
        {
            get { return (bool)GetValue(LogarithmicProperty); }
            set { SetValue(LogarithmicProperty, value); }
        }

        private static void OnLogarithmicChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            // Neither this change nor LogarithmBase invalidates the chart. The new scale shows on
            // the next redraw triggered elsewhere.
            a.AxisMapping.Logarithmic = (bool)e.NewValue;
        }
        public static readonly DependencyProperty LogarithmicProperty =
            DependencyProperty.Register("Logarithmic", typeof(bool), typeof(Axis), new PropertyMetadata(false, new PropertyChangedCallback(OnLogarithmicChanged)));

        /// <summary>
        /// Gets or sets the base of the logarithm that is used as scale in case the chart is drawn in logarithmic scale.
        /// </summary>
        /// <value>The base.</value>
        public int LogarithmBase
        {
            get { return (int)GetValue(LogarithmBaseProperty); }
            set { SetValue(LogarithmBaseProperty, value); }
        }

        private static void OnLogarithmBaseChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
#pragma warning disable 252,253
            // The warnings disabled here concern possible reference comparison. A base of 1 or
            // less is reported through Utils.ExceptionHandler, and the assignment below runs
            // whether or not the handler returns.
            if ((int)e.NewValue <= 1)
                Utils.ExceptionHandler(new Exception("Logartihm base <= 1 is not allowed."));
#pragma warning restore 252,253
            // This copies the raw value to the mapping. Unlike most other settings, no chart
            // invalidation follows.
            a.AxisMapping.LogarithmBase = (int)e.NewValue;
        }
        public static readonly DependencyProperty LogarithmBaseProperty =
            DependencyProperty.Register("LogarithmBase", typeof(int), typeof(Axis), new PropertyMetadata(10, new PropertyChangedCallback(OnLogarithmBaseChanged)));


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Axis"/> uses only visible points to compute range.
        /// </summary>
        /// <value>
        /// <c>true</c> if uses only visible points to compute range; otherwise, <c>false</c>.
        /// </value>
        public bool UseOnlyVisiblePointsToComputeRange
        {
            get { return (bool)GetValue(UseOnlyVisiblePointsToComputeRangeProperty); }
            set { SetValue(UseOnlyVisiblePointsToComputeRangeProperty, value); }
        }

        private static void OnUseOnlyVisiblePointsToComputeRangeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            a.AxisMapping.UseOnlyVisiblePointsToComputeRange = (bool)e.NewValue;
            if (a.Chart != null)
            {
                a.Chart.InvalidateChartVisual("OnUseOnlyVisiblePointsToComputeRangeChanged");
            }
        }
        public static readonly DependencyProperty UseOnlyVisiblePointsToComputeRangeProperty =
            DependencyProperty.Register("UseOnlyVisiblePointsToComputeRange", typeof(bool), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnUseOnlyVisiblePointsToComputeRangeChanged)));
            
        /// <summary>
        /// Gets or sets a value indicating whether reversed
        /// </summary>
        /// <value>
        /// <c>true</c> if reversed; otherwise, <c>false</c>.
        /// </value>
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        private static void OnReversedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            a.AxisMapping.Reversed = (bool)e.NewValue;
            if (a.Chart != null)
            {
                a.Chart.InvalidateChartVisual("OnReversedChanged");
            }
        }
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register("Reversed", typeof(bool), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnReversedChanged)));

        /// <summary>
        /// Gets or sets the string used to format the annotation for this axis. The string uses normal .NET format strings of the annotation's value type.
        /// </summary>
        public string AnnotationFormattingString 
        {
            get { return (string)GetValue(AnnotationFormattingStringProperty); }
            set { SetValue(AnnotationFormattingStringProperty, value); }
        }

        private static void OnAnnotationFormattingStringChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            if (a.Chart != null)
            {
                a.Chart.InvalidateChartVisual("OnAnnotationFormattingStringChanged");
            }
        }
        public static readonly DependencyProperty AnnotationFormattingStringProperty =
            DependencyProperty.Register("AnnotationFormattingString", typeof(string), typeof(Axis), new PropertyMetadata("", new PropertyChangedCallback(OnAnnotationFormattingStringChanged)));

        /// <summary>
        /// Gets or sets a value converter that is used to convert annotation values.
        /// </summary>
        public IValueConverter AnnotationValueConverter
        {
            get { return (IValueConverter)GetValue(AnnotationValueConverterProperty);  }
            set { SetValue(AnnotationValueConverterProperty, value); }
        }

        private static void OnAnnotationValueConverterChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            if (a.Chart != null)
            {
                a.Chart.InvalidateChartVisual("OnAnnotationValueConverterChanged");
            }
        }
        public static readonly DependencyProperty AnnotationValueConverterProperty =
            DependencyProperty.Register("AnnotationValueConverter", typeof(IValueConverter), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnAnnotationValueConverterChanged)));
        
        /// <summary>
        /// Gets or sets the id of the axis used for references in series.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the maximum value for all zero series.  This is the maximum value of the axis when all other series have their max value equal to 0.  Default to 1.0.
        /// </summary>     
        public double MaxValueForAllZeroSeries
        {
            get { return (double)GetValue(MaxValueForAllZeroSeriesProperty); }
            set { SetValue(MaxValueForAllZeroSeriesProperty, value); }
        }

        private static void OnMaxValueForAllZeroSeriesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            if (a.Chart != null)
            {
                // This setting feeds range computation, so coordinate ranges are invalidated
                // rather than just the visual.
                a.Chart.InvalidateCoordinateRanges("OnMaxValueForAllZeroSeriesChanged()");
            }
        }
        public static readonly DependencyProperty MaxValueForAllZeroSeriesProperty =
            DependencyProperty.Register("MaxValueForAllZeroSeries", typeof(double), typeof(Axis), new PropertyMetadata((double)1.0, new PropertyChangedCallback(OnMaxValueForAllZeroSeriesChanged)));
        
        /// <summary>
        /// Gets or sets the maximum annotation level.
        /// </summary>
        public int MaximumAnnotationLevel
        {
            get { return (int)GetValue(MaximumAnnotationLevelProperty); }
            set { SetValue(MaximumAnnotationLevelProperty, value); }
        }

        private static void OnMaximumAnnotationLevelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // No reaction is wired up; a new level limit takes effect only when annotations are
            // rebuilt.
            Axis a = (Axis)o;
        }
        public static readonly DependencyProperty MaximumAnnotationLevelProperty =
            DependencyProperty.Register("MaximumAnnotationLevel", typeof(int), typeof(Axis), new PropertyMetadata(int.MaxValue, new PropertyChangedCallback(OnMaximumAnnotationLevelChanged)));

        /// <summary>
        /// Gets or sets the <see cref="AxisAnnotation"/>.
        /// </summary>
        /// <value>The annotation.</value>
        public AxisAnnotation Annotation 
        {
            get { return (AxisAnnotation)GetValue(AnnotationProperty); }
            set { SetValue(AnnotationProperty, value); }
        }

        private static void OnAnnotationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Axis a = (Axis)o;
            // The old and new values may both be non-null when the annotation is replaced.
            AxisAnnotation newAA = e.NewValue as AxisAnnotation;
            AxisAnnotation oldAA = e.OldValue as AxisAnnotation;
            // A new annotation is bound back to this axis and attached to its object model under
            // the name "Annotation".
            if (newAA != null)
            {
                newAA.Axis = a;
                a.ObjectModelNode.AddPropertyChild(newAA.ObjectModelNode, "Annotation");
            }
            else
            {
                // The old annotation's node is detached only when the property is cleared to null.
                if (oldAA != null)
                {
                    if(oldAA.ObjectModelNode != null)
                        oldAA.ObjectModelNode.Remove();
                }
            }
        }

        public static readonly DependencyProperty AnnotationProperty =
            DependencyProperty.Register("Annotation", typeof(AxisAnnotation), typeof(Axis), new PropertyMetadata(new PropertyChangedCallback(OnAnnotationChanged)));

        /// <summary>
        /// Gets the actual annotation.
        /// </summary>
        /// <value>The actual annotation.</value>
        public AxisAnnotation ActualAnnotation 
        {
            get
            {
                // An explicitly set Annotation always wins. The private fallback is used only
                // while Annotation is null.
                if (Annotation != null)
                {
                    return Annotation;
                }
                else
                {
                    return actualAnnotation;
                }
            }
            set { actualAnnotation = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [in scrolling].
        /// </summary>
        /// <value><c>true</c> if [in scrolling]; otherwise, <c>false</c>.</value>
        internal bool InScrollingMode
        {
            get { return inScrollingMode; }
            set
            {
                inScrollingMode = value;
                // The mapping is checked for null before the scrolling flag is forwarded to it.
                if (AxisMapping != null)
                {
                    AxisMapping.InScrolling = value;
                }
            }
        }

        #region MaxMin Values

        /// <summary>
        /// Gets or 
        /// sets the computed min value.
        /// </summary>
        internal object ComputedMinValue
        {
            // Computed, actual and limit values all live on AxisMapping. This axis keeps no copy
            // of them.
            get { return AxisMapping.ComputedMinValue; }
            set { AxisMapping.ComputedMinValue = value; }
        }

        /// <summary>
        /// Gets or sets the computed max value.
        /// </summary>
        internal object ComputedMaxValue
        {
            get { return AxisMapping.ComputedMaxValue; }
            set { AxisMapping.ComputedMaxValue = value; }
        }

        /// <summary>
        /// Gets the actual min value.
        /// </summary>
        /// <value>The actual min value.</value>
        public object ActualMinValue
        {
            get { return AxisMapping.ActualMinValue; }
        }

        /// <summary>
        /// Gets the actual max value.
        /// </summary>
        /// <value>The actual max value.</value>
        public object ActualMaxValue
        {
            get { return AxisMapping.ActualMaxValue; }
        }

        #endregion

        internal ResourceDictionary DefaultDataTemplates
        {
            get
            {
                // The template dictionary is loaded from embedded resources on first access and
                // cached per axis instance.
                if (defaultDataTemplates == null)
                {
                    defaultDataTemplates = Utils.LoadFromEmbededResources(GetType(), "Chart.DefaultDataTemplates.xaml") as ResourceDictionary;
                }
                return defaultDataTemplates;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Axis"/> class.
        /// </summary>
        public Axis()
        {
            // The mapping must exist before Initialize and before any property callback, since
            // every callback writes to it.
            AxisMapping = new AxisCoordinatesMapping();
            objectModelNode = new ObjectModelNode(this);
            minValueObjectModelNode = new ObjectModelNode(this);
            maxValueObjectModelNode = new ObjectModelNode(this);
            // The getter also requires a Y axis, so this flag has no effect on X axes.
            IsSecondaryYAxis = true;
            Initialize();
        }

        internal ObjectModelNode ObjectModelNode
        {
            get { return objectModelNode; }
        }

        internal void Initialize()
        {
            // The fallback annotation is discarded here unless its object model is still loading,
            // so a rebuilt axis starts from a fresh default.
            if (ActualAnnotation != null && ActualAnnotation.ObjectModelNode != null && ActualAnnotation.ObjectModelNode.BuildState != BuildState.Loading)
            {
                ActualAnnotation = null;
            }
            EnableAnimation = true;
            ShowNarrowAxisVisual = true;
        }

        #endregion

        #region Methods

        internal Axis PrimaryYAxis { get; set; }

        /// <summary>
        /// Determines the default value of the axis label coordinates.
        /// </summary>
        /// <returns>The default Axis label coordinates.</returns>
        internal Coordinates DefaultAxisLabelCoordinates()
        {
            return AxisMapping.Dimension.GetDefaultAxisLabelCoordinates(this);
        }

        /// <summary>
        /// Gets the default axis annotation.
        /// </summary>
        /// <returns>The default axis annotation.</returns>
        internal AxisAnnotation GetDefaultAxisAnnotation()
        {
            // A radar chart with string categories on X labels every category, because of Step 1,
            // instead of running the measured scheme below.
            if (Chart is RadarChart && AxisMapping.IsXAxis && AxisMapping.Dimension is DataDimensionString)
            {
                StringCoordinates coordinates = new StringCoordinates();
                coordinates.Step = 1;
                AxisAnnotation annotation = new AxisAnnotation(this);
                annotation.LabelCoordinates = coordinates;
                return annotation;
            }
            else
            {
                ChartBase chart = Chart;
                // The stack panel is picked by whether the mapping is the X axis.
                CoordinateAxisStackPanel areaAxisStackPanel = AxisMapping.IsXAxis ? chart.ChartAreasManager.X1AxisStackPanel : chart.ChartAreasManager.Y1AxisStackPanel;
                AxisCoordinates axisCoordinates = new AxisCoordinates { AxisId = Id, InternalySetChart = chart };
                AxisAnnotation axisAnnotation;
                // A logarithmic axis gets a predefined scheme and skips visual measurement.
                if (Logarithmic)
                {
                    axisAnnotation = AxisAnnotationScheme.CreateLogarithmicScheme(this);
                }
                else
                {
                    // The coordinates visual is added to the measuring grid only for the duration
                    // of CreateVisual, then removed so it never stays in the tree.
                    chart.MeasuringGrid.Children.Add(axisCoordinates.Visual);
                    axisCoordinates.CreateVisual(areaAxisStackPanel);
                    chart.MeasuringGrid.Children.Remove(axisCoordinates.Visual);

                    // After CreateVisual, this takes whatever actualAnnotation holds. The field is
                    // then cleared so the next call measures again instead of reusing the result.
                    axisAnnotation = actualAnnotation;
                    actualAnnotation = null;                   
                }
                return axisAnnotation;
            }
        }

        /// <summary>
        /// Gets or sets the ChartBase
        /// </summary>
        internal ChartBase Chart { get; set; }

        /// <summary>
        /// Gets the Chart's palette.
        /// </summary>
        internal ChartPalette Palette
        {
            get
            {
                if (Chart != null)
                {
                    return Chart.ChartPalette;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the axis mapping.
        /// </summary>
        /// <value>The axis mapping.</value>
        internal AxisCoordinatesMapping AxisMapping { get; private set; }

        internal bool ShowNarrowAxisVisual { get; set; }

        bool isSecondaryYAxis;

        

        /// <summary>
        /// Indicates whether the axis is secondary or not.
        /// </summary>
        internal bool IsSecondaryYAxis
        {
            // True only when the flag is set and the mapping is a Y axis.
            get { return isSecondaryYAxis && AxisMapping.IsYAxis; }
            set { isSecondaryYAxis = value; }
        }

        /// <summary>
        /// Gets the actual secondary axis visual width
        /// </summary>
        internal double ActualSecondaryAxisVisualWidth
        {
            // A narrow visual reserves 10 units, and only for a secondary Y axis with
            // ShowNarrowAxisVisual on; otherwise the width is 0.
            get { return (AxisMapping.IsYAxis && IsSecondaryYAxis && ShowNarrowAxisVisual) ? 10 : 0; }
        }

        /// <summary>
        /// Gets the size of the annotation area.
        /// </summary>
        /// <value>The size of the annotation area.</value>
        internal Size AnnotationAreaSize
        {
            get
            {
                if (AxisMapping.IsHorizontal)
                {
                    // The cross-axis extent is a fixed 1000. For example, a horizontal axis of
                    // target length 400 gives Size(400, 1000).
                    return new Size(AxisMapping.TargetLength, 1000);
                }
                else
                {
                    return new Size(1000, AxisMapping.TargetLength); 
                }
            }
        }

        /// <summary>
        /// hightlight a given range.
        /// </summary>
        /// <param name="coordinate0">The coordinate0.</param>
        /// <param name="coordinate1">The coordinate1.</param>
        public void HighlightRange(object coordinate0, object coordinate1)
        {
            // A range given at only one end collapses to a single value. Two nulls are kept as
            // they are.
            if ((coordinate0 == null) && coordinate1 != null)
                coordinate0 = coordinate1;
            else if (coordinate1 == null && coordinate0 != null)
                coordinate1 = coordinate0;

            // object.Equals compares by value for boxed numbers and dates, so repeating the
            // current range raises no event.
            if (object.Equals(HighlightRangeStart, coordinate0) == false || object.Equals(HighlightRangeEnd, coordinate1) == false)//compare objects to avoid multiple charts refreshes
            {
                // Both ends are stored before the event fires, so handlers see the complete new
                // range.
                HighlightRangeStart = coordinate0;
                HighlightRangeEnd = coordinate1;
                if (this.HighlightRangeChanged != null)
                    this.HighlightRangeChanged(this, EventArgs.Empty);
            }
        }

  

        /// <summary>
        /// Occurs when [highlight range changed].
        /// </summary>
        public event EventHandler HighlightRangeChanged;

        ObjectModelNode objectModelNode;
        ObjectModelNode minValueObjectModelNode;
        ObjectModelNode maxValueObjectModelNode;
        ResourceDictionary defaultDataTemplates;
        AxisAnnotation actualAnnotation;
        bool inScrollingMode;
        /// <summary>
        /// Gets or sets the highlight range start.
        /// </summary>
        /// <value>The highlight range start.</value>
        public object HighlightRangeStart { get; private set; }

        /// <summary>
        /// Gets or sets the highlight range end.
        /// </summary>
        /// <value>The highlight range end.</value>
        public object HighlightRangeEnd { get; private set; }

        #region Animator Membership
        /// <summary>
        /// Gets or sets the animator.
        /// </summary>
        /// <value>The animator.</value>
        public Animator Animator
        {
            get;
            set;
        }


        /// <summary>
        /// Enables the animation.
        /// </summary>
        /// <value><c>true</c> if [enable animation]; otherwise, <c>false</c>.</value>
        public bool EnableAnimation
        {
            get;
            set;
        }

        /// <summary>
        /// Animates the specified duration.
        /// </summary>
        /// <param name="duration">The duration.</param>
        public void Animate(TimeSpan duration)
        {
            // When animation is disabled, nothing is asked of any animator.
            if (!EnableAnimation)
            {
                return;
            }
            Animator actualAnimator = ActualAnimator;
            if (actualAnimator != null)
            {
                actualAnimator.Animate(duration);
            }
        }

        /// <summary>
        ///   Gets the animator used by the axis.
        /// </summary>
        /// <value>The actual animator.</value>
        public Animator ActualAnimator
        {
            get
            {                
                // A new EmptyAnimator is returned on every call, and the Animator property is not
                // consulted.
                return new EmptyAnimator();
            }
        }

        Animator DefaultVerticalAnimator()
        {
            return new AxisAnimator()
            {
                Axis = this,
                GridAnimator = new StretchAnimator(),
                StripesAnimator = new FadeInAnimator()
            };
        }
        Animator DefautHorizontalAnimator()
        {
            FadeInAnimator a = new FadeInAnimator();

            return a;
        }
        #endregion

        #region Internal Methods
        internal void UpdateFrom(Axis axis)
        {
            // Merging from null or from itself does nothing.
            if (axis == null || axis == this) return;
            var properties = new[]
                {
                    AnnotationProperty,
                    AnnotationFormattingStringProperty,
                    AnnotationValueConverterProperty,
                    ReversedProperty,
                    ReferenceValueProperty,
                    UseReferenceValueProperty,
                    PositionProperty,
                    LogarithmicProperty,
                    LogarithmBaseProperty,
                    UseOnlyVisiblePointsToComputeRangeProperty
                };

            foreach (var property in properties)
            {
                // Only properties explicitly set on the source are copied, so its defaults never
                // override values already set here.
                if (Utils.IsSet(property, axis))
                    this.SetValue(property, axis.GetValue(property));
            }

            // Only string limits are converted, and only when a dimension is known. Non-string
            // limits on the source are not copied. This runs after the property copy.
            if (axis.MaxValue is string && (AxisMapping != null && AxisMapping.Dimension != null))
                MaxValue = AxisMapping.Dimension.ConvertValue(axis.MaxValue);

            if (axis.MinValue is string && (AxisMapping != null && AxisMapping.Dimension != null))
                MinValue = AxisMapping.Dimension.ConvertValue(axis.MinValue);
        }

        #endregion

        #endregion
    }
    /// <summary>
    /// Represents a collection of axes.
    /// </summary>
    public class AxisCollection : Collection<Axis>
    {        
        /// <summary>
        /// Gets the <typeparamref name="Axis" /> with the specified name.
        /// </summary>
        /// <value><typeparamref name="Axis" /> object.</value>
        public Axis this[string name]
        {
            get
            {
                // The first axis whose Id equals the name is returned, or null if none matches. A
                // null name matches an axis with a null Id.
                for (int i = 0; i < this.Count; ++i)
                {
                    if (name == this[i].Id)
                    {
                        return this[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// For each axis, the first later axis with the same Id is merged into it and removed. i
        /// stays put after a removal, so further duplicates of the same Id are merged on following
        /// passes. With 0 or 1 axes, the loop runs once and changes nothing.
        /// </summary>
        internal void CombineSameNameAxes()
        {
            int i = 0;
            do
            {
                int j = i + 1;
                bool shouldRemove = false;
                while (j < base.Count)
                {
                    // Ids are compared with string equality, so axes without an Id are merged with
                    // each other.
                    if (this[i].Id == this[j].Id)
                    {
                        this[i].UpdateFrom(this[j]);
                        shouldRemove = true;
                        break;
                    }
                    j++;
                }
                // j still points at the matched duplicate here, because the break left it
                // unchanged.
                if (shouldRemove)
                    this.RemoveAt(j);
                else
                    i++;
            } while (i < this.Count - 1);
        }
    }

    /// <summary>
    /// Provides the context used during the Annotation data binding.
    /// </summary>
    public class AxisAnnotationContext
    {              
        /// <summary>
        /// The DateTime kind gets the subclass that exposes date parts for binding. Every other
        /// kind gets the plain context.
        /// </summary>
        internal static AxisAnnotationContext CreateContext(Coordinate annotationValue, object axisCoordinates, IValueConverter valueConverter)
        {
            AxisAnnotationContext context;
            if (annotationValue.Dimension.Kind == DataDimensionKind.DateTime)
            {
                context = new DateTimeAxisAnnotationContext();
            }
            else
            {
                context = new AxisAnnotationContext();
            }


            // Font and formatting are taken only from these two label sources. Any other object
            // leaves the defaults in place, and the formatting string stays null unless
            // SetFormattingString is called.
            if (axisCoordinates is AxisCoordinates)
            {
                SetFontProperties(context, axisCoordinates as AxisCoordinates);
            }
            else if (axisCoordinates is RadarAxisLabels)
            {
                SetFontProperties(context, axisCoordinates as RadarAxisLabels);
            }
            
            context.Annotation = annotationValue;
            // A single coordinate is both the start and end of its span.
            context.StartValue = annotationValue.Value;
            context.EndValue = annotationValue.Value;
            context.valueConverter = valueConverter;
            return context;
        }

        private static void SetFontProperties(AxisAnnotationContext context, AxisCoordinates axisCoordinates)
        {
            context.FontBrush = axisCoordinates.ActualFontBrush;
            context.FontStyle = axisCoordinates.FontStyle;
            context.FontSize = axisCoordinates.FontSize;
            context.FontWeight = axisCoordinates.FontWeight;
            context.FontFamily = axisCoordinates.FontFamily;
            context.formattingString = axisCoordinates.FormattingString;
        }
        /// <summary>
        /// Radar labels supply no formatting string.
        /// </summary>
        private static void SetFontProperties(AxisAnnotationContext context, RadarAxisLabels axisCoordinates)
        {
            context.FontBrush = axisCoordinates.FontBrush;
            context.FontStyle = axisCoordinates.FontStyle;
            context.FontSize = axisCoordinates.FontSize;
            context.FontWeight = axisCoordinates.FontWeight;
            context.FontFamily = axisCoordinates.FontFamily;
        }

       
        public Brush FontBrush
        {
            get;
            set;
        }

        public FontStyle FontStyle
        {
            get;
            set;
        }

        public double FontSize
        {
            get;
            set;
        }

        public FontWeight FontWeight
        { 
            get;
            set;
        }

        public FontFamily FontFamily
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the value of the annotation.
        /// </summary>
        public object Value 
        {
            get { return Annotation.Value; }
        }

        internal object StartValue
        {
            get;
            set;
        }

        internal object EndValue
        {
            get;
            set;
        }

        internal Coordinate Annotation
        {
            get;
            set;
        }

        string formattingString;
        IValueConverter valueConverter;

        /// <summary>
        /// The text of the annotation that is computed based on the coordinate value and the options from the AxisAnnotation.
        /// </summary>
        public string Text
        {
            get
            {
                // A converter takes precedence over the formatting string. It receives that string
                // as its parameter and the current culture, and its result is cast to string.
                if (valueConverter != null)
                {
                    return (string)valueConverter.Convert(Annotation.Value, typeof(string), formattingString, CultureInfo.CurrentCulture);
                }
                else
                {
                    // Without a converter, the coordinate formats itself with the current
                    // formatting string, which may be null.
                    return Annotation.GetText(formattingString);
                }
            }
        }


        /// <summary>
        /// Sets the formatting string used to create the annotation text.
        /// </summary>
        /// <param name="formattingSTring">The formatting STring.</param>
        public void SetFormattingString(string formattingSTring)
        {
            this.formattingString = formattingSTring;            
        }
    }

    class DateTimeAxisAnnotationContext : AxisAnnotationContext
    {
        /// <summary>
        /// The cast throws if Value is not a DateTime. Name properties use the current culture.
        /// Initials take the first character, so Monday gives "M". "yyy" pads to at least three
        /// digits, so year 2024 gives "2024" and year 5 gives "005".
        /// </summary>
        internal DateTime Data { get { return (DateTime)this.Value; } }

        /// <summary>
        /// Gets the day.
        /// </summary>
        public string Day
        { get { return Data.Day.ToString(); } }

        /// <summary>
        /// Gets the name of the day of week.
        /// </summary>
        public string DayOfWeekName
        { get { return Data.ToString("dddd"); } }

        /// <summary>
        /// Gets the name of the day of week short.
        /// </summary>
        public string DayOfWeekNameShort
        { get { return Data.ToString("ddd"); } }

        /// <summary>
        /// Gets the name of the day of week initial.
        /// </summary>
        public string DayOfWeekNameInitial
        { get { return Data.ToString("dddd").Substring(0, 1); } }

        /// <summary>
        /// Gets the month.
        /// </summary>
        public string Month
        { get { return Data.Month.ToString(); } }

        /// <summary>
        /// Gets the name of the month.
        /// </summary>
        public string MonthName
        { get { return Data.ToString("MMMM"); } }

        /// <summary>
        /// Gets the name of the month short.
        /// </summary>
        public string MonthNameShort
        { get { return Data.ToString("MMM"); } }

        /// <summary>
        /// Gets the name of the month initial.
        /// </summary>
        public string MonthNameInitial
        { get { return Data.ToString("MMM").Substring(0, 1); } }

        /// <summary>
        /// Gets the year.
        /// </summary>
        public string Year
        { get { return Data.ToString("yyy"); } }

        /// <summary>
        /// Gets the two-digit year.
        /// </summary>
        public string YearShort
        { get { return Data.ToString("yy"); } }
    }

    /// <summary>
    /// Represents a level in the annotation hierarchy
    /// </summary>
    public class AxisAnnotationLevel : DependencyObject
    {        
        private ObjectModelNode objectModelNode;

        public AxisAnnotationLevel()
        {
            // Each level owns its node; Clone replaces it rather than sharing it.
            this.objectModelNode = new ObjectModelNode(this);
        }
        internal ObjectModelNode ObjectModelNode
        {
            get { return objectModelNode; }
        }

        /// <summary>
        /// Gets or sets the angle annotation in degrees
        /// </summary>
        public double Angle
        {
            get;set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance should be split if there is not enough room.
        /// </summary>
        /// <value><c>true</c> if split; otherwise, <c>false</c>.</value>
        public bool Split
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets the string used to format the annotation for this level. The string uses normal .NET format strings of the annotation's value type.
        /// </summary>
        public string FormattingString
        {
            get;
            set;            
        }

        /// <summary>
        /// Gets or sets a value converter that is used to convert annotation values for this level.
        /// </summary>
        public IValueConverter AnnotationValueConverter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value indicating the property (for the items in the source collection) used to determine if two cells are equal. Cells will only be merged if they happen to be on the same level and they are equal.
        /// </summary>
        public string MergeCellsOnEqualProperty
        {
            get;set;
        }

        internal DataTemplate DataTemplate 
        {
            // This reads the axis's cached defaults and needs AxisAnnotation and its Axis to be
            // set. Assignments are ignored.
            get { return Axis.DefaultDataTemplates["AxisAnnotation"] as DataTemplate; }
            set { }
        }

        internal Axis Axis
        {
            get { return AxisAnnotation.Axis; }
        }

        internal AxisAnnotation AxisAnnotation
        {
            get;
            set;
        }

       
        internal string ActualFormattingString
        {
            get
            {
                // A null level format falls back to the annotation's format. An empty string set
                // here is still used as given.
                if (FormattingString != null)
                {
                    return FormattingString;
                }
                return AxisAnnotation.ActualFormattingString;
            }
        }

        internal IValueConverter ActualAnnotationValueConverter
        {
            get
            {
                // The level converter falls back to the annotation's converter the same way.
                if (AnnotationValueConverter != null)
                {
                    return AnnotationValueConverter;
                }
                return AxisAnnotation.ActualAnnotationValueConverter;
            }
        }

        internal AxisAnnotationLevel Clone()
        {
            AxisAnnotationLevel clone = (Utils.Clone(this) as AxisAnnotationLevel);
            // The copied node would still point at the original, so the clone gets its own node.
            clone.objectModelNode = new ObjectModelNode(clone);
            return clone;
        }
    }
}
