/*
 * Converts axis positions along a chain of steps: data values become logical doubles through a
 * DataDimension, logical doubles become target axis coordinates by linear or logarithmic
 * interpolation over the axis range, and target coordinates become device coordinates by blending
 * a front plane and a back plane by depth. The inverse methods run the same chain backwards, from
 * device to data. The axis range is chosen in priority order: a visible range, then the user
 * MinValue/MaxValue, then computed values, then registered extremes with padding, where a numeric
 * reference value can widen those extremes. Values reach the axis through RegisterValue or
 * CreateXDimensionAndPreprocessDataSource, and either one can create the dimension.
 * SetTargetRanges must run before device or target conversions give useful results.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    class AxisCoordinatesMapping : DependencyObject
    {
        /// <summary>
        /// Turns data values into logical doubles. It stays null until RegisterValue,
        /// CreateDimension, InitializeDimension or CreateXDimensionAndPreprocessDataSource creates
        /// it, and while it is null Data2Logical returns 0 and Logical2Data returns null.
        /// </summary>
        DataDimension       dimension = null;
        /// <summary>
        /// NaN means no cached logical limit. While a limit is NaN, its getter derives it from
        /// ActualMinValue or ActualMaxValue, and any non-NaN value stored by the setter takes
        /// precedence over that.
        /// </summary>
        double              actualLogicalMinValue = double.NaN;
        double              actualLogicalMaxValue = double.NaN;

        /// <summary>
        /// Front plane (depth 0) and back plane (full depth) ends of the axis, all set together by
        /// SetTargetRanges. Logical2Target and Target2Logical use only the front pair, while
        /// Target2Device blends both pairs.
        /// </summary>
        double              minTargetAtDepth0 = 0;
        double              maxTargetAtDepth0 = 0;
        double              minTargetAtFullDepth = 0;
        double              maxTargetAtFullDepth = 0;

        /// <summary>
        /// These hold the raw data objects. The property getters pass them through
        /// CorrectWithReferenceValue, so readers see a range widened to the reference value while
        /// the stored values stay unchanged.
        /// </summary>
        object              registeredGlobalMinValue = null;
        object              registeredGlobalMaxValue = null;
        /// <summary>
        /// Updated only by values registered with visible set to true, and cleared by
        /// InitializeRegisteredValues whatever its argument.
        /// </summary>
        object              registeredVisibleMinValue = null;
        object              registeredVisibleMaxValue = null;

        /// <summary>
        /// Backing field for IsXAxis, whose setter also copies the flag into the current dimension.
        /// </summary>
        bool                isXAxis = false;

        // some inits in new constructor
        public AxisCoordinatesMapping() : base()
        {
            // Property-changed callbacks do not fire for default values, so the internal mirrors
            // are seeded here. The reference value starts as NaN rather than the default 0, which
            // makes ActualReferenceValue use its fallback of 1.0 (logarithmic) or 0.0 until
            // ReferenceValue is set.
            this.AllowFractionalPointRange = false;
            this.InternalReferenceValue = Double.NaN;
            this.InternalUseReferenceValue = this.UseReferenceValue;
            this.InternalLogarithmic = this.Logarithmic;

            InitializeComputedMinMaxValues();
        }

        internal void InitializeComputedMinMaxValues()
        {
            // With both computed values null, ActualGlobalMinValue and ActualGlobalMaxValue fall
            // back to the registered extremes with padding.
            this.ComputedMaxValue = null;
            this.ComputedMinValue = null;
            if (this.dimension != null)
                this.dimension.InitializeComputedMinMaxValues();
        }

        //   Reference value
        public double ReferenceValue
        {
            get { return (double)GetValue(ReferenceValueProperty); }
            set { SetValue(ReferenceValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ReferenceValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ReferenceValueProperty =
            DependencyProperty.Register("ReferenceValue", typeof(double), typeof(AxisCoordinatesMapping), new PropertyMetadata(0.0, new PropertyChangedCallback(OnReferenceValueChanged)));

        /// <summary>
        /// Copies the new value into InternalReferenceValue, which ActualReferenceValue reads.
        /// Setting NaN brings back that property's fallback value.
        /// </summary>
        private static void OnReferenceValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
            acd.InternalReferenceValue = (double)e.NewValue;
        }

        //    Use reference value
        public bool UseReferenceValue
        {
            get { return (bool)GetValue(UseReferenceValueProperty); }
            set { SetValue(UseReferenceValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for UseReferenceValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UseReferenceValueProperty =
            DependencyProperty.Register("UseReferenceValue", typeof(bool), typeof(AxisCoordinatesMapping), new PropertyMetadata(true, new PropertyChangedCallback(OnUseReferenceValueChanged)));

        /// <summary>
        /// The default is true. The mirror feeds CorrectWithReferenceValue and
        /// ActualReferenceValue, while AdjustRangeWithReferenceValue reads the dependency property
        /// itself.
        /// </summary>
        private static void OnUseReferenceValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
            acd.InternalUseReferenceValue = (bool)e.NewValue;
        }

        //    Reversed
        public bool Reversed
        {
            // Logical2Target and Target2Logical read this directly and swap the start and end of
            // the front target range when it is true.
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Reversed.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register("Reversed", typeof(bool), typeof(AxisCoordinatesMapping), new PropertyMetadata(new PropertyChangedCallback(OnReversedChanged)));

        private static void OnReversedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
        }
        //   Logarithmic
        public bool Logarithmic
        {
            get { return (bool)GetValue(LogarithmicProperty); }
            set { SetValue(LogarithmicProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Logarithmic.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LogarithmicProperty =
            DependencyProperty.Register("Logarithmic", typeof(bool), typeof(AxisCoordinatesMapping), new PropertyMetadata(false, new PropertyChangedCallback(OnLogarithmicChanged)));

        /// <summary>
        /// The mirror is read only by the fallback in ActualReferenceValue; Logical2Target and
        /// Target2Logical read Logarithmic directly.
        /// </summary>
        private static void OnLogarithmicChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
            acd.InternalLogarithmic = (bool)e.NewValue;
        }
        //   LogarithmBase
        public int LogarithmBase
        {
            get { return (int)GetValue(LogarithmBaseProperty); }
            set { SetValue(LogarithmBaseProperty, value); }
        }

        // Using a DependencyProperty as the backing store for LogarithmBase.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LogarithmBaseProperty =
            DependencyProperty.Register("LogarithmBase", typeof(int), typeof(AxisCoordinatesMapping), new PropertyMetadata(10, new PropertyChangedCallback(OnLogarithmBaseChanged)));

        private static void OnLogarithmBaseChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
            // The value has already been stored when this runs, so the callback only reports bases
            // of 1 or less through Utils.ExceptionHandler and does not undo them.
            if ((int)e.NewValue <= 1)
                Utils.ExceptionHandler(new Exception("Logartihm base <= 1 is not allowed."));
        }

        //
        //  MinValue
        //
        public object MinValue
        {
            get { return (object)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MinValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(object), typeof(AxisCoordinatesMapping), new PropertyMetadata((object)null, new PropertyChangedCallback(OnMinValueChanged)));

        private static void OnMinValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
            // The shadow lets ActualMinValue read the user limit without a dependency property
            // lookup.
            acd.MinValueShadow = (object)e.NewValue;

            // Pushes the new limit into the cached logical minimum, so conversions follow the
            // change at once.
            acd.UpdateActualLogicalMinValue(e.NewValue);
        }

        //
        //  MaxValue
        //
        public object MaxValue
        {
            get { return (object)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MaxValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(object), typeof(AxisCoordinatesMapping), new PropertyMetadata((object)null, new PropertyChangedCallback(OnMaxValueChanged)));

        private static void OnMaxValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisCoordinatesMapping acd = (AxisCoordinatesMapping)o;
            // Mirrors the MinValue handling for the upper limit.
            acd.MaxValueShadow = (object)e.NewValue;

            acd.UpdateActualLogicalMaxValue(e.NewValue);
        }

        //  Execution only variables
        internal bool InScrolling { get; set; }

        //
        //  ActualMinValue
        //  It gives user how to access effectively actual min value
        //
        public object ActualMinValue
        {
            get
            {
                // Priority order: the visible limit (set through the ActualLogicalMinValue
                // setter), then the user MinValue, then the global value. For example, with
                // MinValue = 5 and no visible limit the result is 5.
                if (this.VisibleMinValue != null)
                    return this.VisibleMinValue;
                if (this.MinValueShadow != null)
                    return this.MinValueShadow;
                return this.ActualGlobalMinValue;
            }
        }

        //
        //  ActualMaxValue
        //  It gives user how to access effectively actual max value
        //
        public object ActualMaxValue
        {
            get
            {
                // Same priority order as ActualMinValue, applied to the upper limit.
                if (this.VisibleMaxValue != null)
                    return this.VisibleMaxValue;
                if (this.MaxValueShadow != null)
                    return this.MaxValueShadow;
                return this.ActualGlobalMaxValue;
            }
        }

        //
        //  ActualGlobalMaxValue
        //  It returns the maximum from registered values ... not minVal, maxVal
        //
        internal object ActualGlobalMaxValue
        {
            get
            {
                // A computed value, such as one set by AdjustRangeWithReferenceValue, takes
                // precedence over the padded registered maximum.
                if (this.ComputedMaxValue != null)
                    return this.ComputedMaxValue;
                return this.ActualRegisteredMaxValue;
            }
        }

        //
        //  ActualGlobalMinValue
        //  It returns the minimum from registered values ... not minVal, maxVal
        //
        internal object ActualGlobalMinValue
        {
            get
            {
                // The computed minimum takes precedence over the padded registered minimum.
                if (this.ComputedMinValue != null)
                    return this.ComputedMinValue;
                return this.ActualRegisteredMinValue;
            }
        }

        // internal properties to store user defined ranges
        internal object MinValueShadow { get; private set; }
        internal object MaxValueShadow { get; private set; }

        // Only visible max value
        internal object VisibleMaxValue { get; set; }
        // Only visible min value
        internal object VisibleMinValue { get; set; }

        //
        //  ActualLogicalMinValue
        //  It just converts the actualMinValue to logical value
        //  Can return only doubles as the logical values ... to get unique representation on ordinal axis
        //
        public double ActualLogicalMinValue
        {
            get
            {
                // The cached logical value wins. Otherwise, with no limit or no dimension the
                // result is 0, and the data limit is converted with Dimension.Logical when
                // AllowFractionalPointRange is true, or with Dimension.LogicalMin when it is
                // false.
                if (!Double.IsNaN(this.actualLogicalMinValue))
                    return this.actualLogicalMinValue;
                if (this.ActualMinValue == null || this.Dimension == null)
                    return 0;

                if (AllowFractionalPointRange)
                    return this.Dimension.Logical(this.ActualMinValue);

                return this.Dimension.LogicalMin(this.ActualMinValue);
            }
            internal set
            {
                // Caches the logical limit and converts it back to data as VisibleMinValue, so
                // ActualMinValue then reports the same limit in data form.
                this.actualLogicalMinValue = value;
                if (this.Dimension != null)
                    this.VisibleMinValue = this.Dimension.Logical2UnderlyingDimension(this.actualLogicalMinValue);
            }
        }

        //
        //  ActualLogicalMaxValue
        //  It just converts the actualMaxValue to logical value
        //  Can return only doubles as the logical values ... to get unique representation on ordinal axis
        //  
        public double ActualLogicalMaxValue
        {
            get
            {
                // Same derivation as the minimum, but using Dimension.LogicalMax when fractional
                // ranges are not allowed.
                if (!Double.IsNaN(this.actualLogicalMaxValue))
                    return this.actualLogicalMaxValue;
                if (this.ActualMaxValue == null || this.Dimension == null)
                    return 0;

                if (AllowFractionalPointRange)
                    return this.Dimension.Logical(this.ActualMaxValue);

                return this.Dimension.LogicalMax(this.ActualMaxValue);

            }
            internal set 
            {
                // Caching and converting back to VisibleMaxValue keeps ActualMaxValue in step with
                // the logical limit.
                this.actualLogicalMaxValue = value;
                if (this.Dimension != null)
                    this.VisibleMaxValue = this.Dimension.Logical2UnderlyingDimension(this.actualLogicalMaxValue);
                
            }
        }

        /// <summary>
        /// Plain copies of dependency properties that can be read without GetValue. The constructor
        /// and the property-changed callbacks keep them in sync.
        /// </summary>
        internal bool InternalUseReferenceValue { get; set; }
        internal double InternalReferenceValue { get; set; }
        internal bool InternalLogarithmic { get; set; }

        internal void InitializeDimension()
        {
            // Drops the dimension and clears all registered extremes. Because the dimension is
            // null by then, InitializeRegisteredValues skips the dimension reset.
            this.dimension = (DataDimension)null;
            this.InitializeRegisteredValues(false);
        }

        internal void InitializeDimension(IList inputData, string xPath)
        {
            // The first item decides the dimension type, so inputData must contain at least one
            // item. The IsXAxis flag is copied afterwards because the setter only reaches a
            // dimension that already exists.
            PropertyBinding path = new PropertyBinding(xPath, inputData[0]);
            object val = path.Value;
            this.dimension = DataDimension.CreateDimension(val, false);
            this.dimension.Initialize(inputData, xPath);
            this.dimension.IsXAxis = this.IsXAxis;
        }

        internal void InitializeRegisteredValues(bool visibleOnly)
        {
            // Passing true keeps the global extremes and clears only the visible pair, along with
            // the dimension's own registration state.
            if (!visibleOnly)
            {
                this.RegisteredGlobalMinValue = null;
                this.RegisteredGlobalMaxValue = null;
            }
            this.RegisteredVisibleMinValue = null;
            this.RegisteredVisibleMaxValue = null;

            if (this.Dimension != null)
                this.Dimension.InitializeValuesRegistration();
        }

        internal object RegisteredGlobalMinValue
        {
            // For example, with a numeric dimension, the reference value in use and ReferenceValue
            // never set (fallback 0.0), a stored minimum of 5.0 reads as 0.0 while a stored
            // maximum of 20.0 stays 20.0.
            get { return CorrectWithReferenceValue(registeredGlobalMinValue, true); }
            private set { registeredGlobalMinValue = value; }
        }

        internal object RegisteredGlobalMaxValue
        {
            get { return CorrectWithReferenceValue(registeredGlobalMaxValue, false); }
            private set { registeredGlobalMaxValue = value; }
        }

        internal object RegisteredVisibleMinValue
        {
            get { return CorrectWithReferenceValue(registeredVisibleMinValue, true); }
            private set { registeredVisibleMinValue = value; }
        }

        internal object RegisteredVisibleMaxValue
        {
            get { return CorrectWithReferenceValue(registeredVisibleMaxValue, false); }
            private set { registeredVisibleMaxValue = value; }
        }

        /// <summary>
        /// Passed on to the dimension's padding adjustment, and 0 unless set.
        /// </summary>
        internal double MaxValuePaddingPercent { get; set; }

        internal double MinValuePaddingPercent { get; set; }

        internal object ActualRegisteredMaxValue { get { return GetRegisteredMinOrMaxWithPaddingSpan(false); } }

        internal object ActualRegisteredMinValue { get { return GetRegisteredMinOrMaxWithPaddingSpan(true); } }

        /// <summary>
        /// Takes the visible pair or the global pair depending on
        /// UseOnlyVisiblePointsToComputeRange. The dimension receives both ends, so padding can
        /// depend on the span; without a dimension the raw end is returned unpadded.
        /// </summary>
        private object GetRegisteredMinOrMaxWithPaddingSpan(bool takeMinimum)
        {
            object 
                min, 
                max;

            if (UseOnlyVisiblePointsToComputeRange)
            {
                max = this.RegisteredVisibleMaxValue;
                min = this.RegisteredVisibleMinValue;
            }
            else
            {
                max = this.RegisteredGlobalMaxValue;
                min = this.RegisteredGlobalMinValue;
            }

            if (Dimension != null)
            {
                if (takeMinimum)
                    return Dimension.AdjustMinimumWithPaddingPercent(min, max, this.MinValuePaddingPercent);
                else
                    return Dimension.AdjustMaximumWithPaddingPercent(min, max, this.MaxValuePaddingPercent);
            }
            else
            {
                if (takeMinimum)
                    return min;
                else
                    return max;
            }
        }

        private object CorrectWithReferenceValue(object val, bool takeMinimum)
        {
            // The correction applies only to a boxed double on a numeric dimension while the
            // internal reference flag is set. Any other value, including null, an int or a
            // non-numeric object, passes through unchanged.
            if (!( this.Dimension is DataDimensionNumeric ) || 
                !this.InternalUseReferenceValue || 
                !( val is double ))
            {
                return val;
            }

            // Pulls the minimum down or pushes the maximum up so the range includes
            // ActualReferenceValue.
            if (takeMinimum)
                return Math.Min(this.ActualReferenceValue, (double)val);
            else
                return Math.Max(this.ActualReferenceValue, (double)val);
        }

        internal void RegisterValue(object val, bool visible) 
        {
            // Null values are ignored. The first non-null value creates the dimension, so its type
            // follows that value.
            if (val == null)
                return;
            if (this.dimension == null)
            {
                this.dimension = DataDimension.CreateDimension(val, false);
                this.dimension.InitializeValuesRegistration();
            }

            this.dimension.RegisterValue(val);

            double 
                logicalInt = this.Data2Logical(val);

            // Extremes are compared by logical value but stored as the original data objects. The
            // null test works through the getter because the correction passes null through
            // unchanged.
            if (RegisteredGlobalMinValue == null)
            {
                RegisteredGlobalMinValue = val;
                RegisteredGlobalMaxValue = val;
            }
            else
            {
                // The comparisons read the reference-corrected getters, while the assignments
                // store the raw value.
                if (Data2Logical(RegisteredGlobalMaxValue) < logicalInt)
                    RegisteredGlobalMaxValue = val;
                if (logicalInt < Data2Logical(RegisteredGlobalMinValue))
                    RegisteredGlobalMinValue = val;
            }

            // Every value widens the global extremes, but only visible values widen the visible
            // pair.
            if (visible)
            {
                if (RegisteredVisibleMinValue == null)
                {
                    RegisteredVisibleMinValue = val;
                    RegisteredVisibleMaxValue = val;
                }
                else
                {
                    if (Data2Logical(RegisteredVisibleMaxValue) < logicalInt)
                        RegisteredVisibleMaxValue = val;
                    if (logicalInt < Data2Logical(RegisteredVisibleMinValue))
                        RegisteredVisibleMinValue = val;
                }
            }
        }

        //
        // This stores values that are computed from the registered values ... according to some policies
        //
        internal object ComputedMinValue { get; set; }
        internal object ComputedMaxValue { get; set; }
        /// <summary>
        /// When true, the logical limits use exact Dimension.Logical positions, and the
        /// UpdateActualLogical methods use unsnapped conversion.
        /// </summary>
        internal bool AllowFractionalPointRange { get; set; }

        internal double ActualReferenceValue
        {
            get
            {
                double refVal;
                // A NaN reference (never set) returns at once with 1.0 for logarithmic axes and
                // 0.0 otherwise, which skips the clamping below.
                if (!Double.IsNaN(this.InternalReferenceValue))
                    refVal = this.InternalReferenceValue;
                else
                    if (this.InternalLogarithmic)
                    return 1.0;
                else
                    return 0.0;

                // The clamp applies only when the reference value is not in use. For example, with
                // a reference of 0 and a range of 5 to 20, the result becomes 5, so range padding
                // does not pull in 0.
                if (this.Dimension is DataDimensionNumeric && !this.InternalUseReferenceValue)
                {
                    //
                    //  | Use ref = 0 | input min a | input max b | ref .... returned
                    //  | true       |  x         | x            | x        ...... x
                    //  | true       |  x         | 0            | 0        ...... 0
                    //  | true       |  0         | 0            | 0        ...... 0
                    //  | true       |  0         | x            | x        ...... x
                    //  | false      |  0         | x            | x        ...... x
                    //  | false      |  0         | 0            | x        ...... 0
                    //  | false      |  x         | 0            | x        ...... 0
                    //  | false      |  x         | x            | x        ...... x
                    //

                    //  this means that the reference value cannot be non zero ... if all numbers are either positive or negative 
                    if (refVal < this.Data2Logical(this.ActualMinValue))
                        refVal = this.Data2Logical(this.ActualMinValue);

                    if (refVal > this.Data2Logical(this.ActualMaxValue))
                        refVal = this.Data2Logical(this.ActualMaxValue);
                }
                return refVal;
            }
        }

        
        //
        //  this returns the device height ... required for transformation onto device coordinates
        //
        internal double DrawingHeight { get; set; }
        
        //  bool     isHorizontal
        internal bool IsHorizontal { get; set; }

        //  bool     isXAxis
        internal bool IsXAxis 
        { 
            get { return this.isXAxis; } 
            set 
            {
                // A dimension created later by RegisterValue or CreateDimension does not get this
                // flag from here.
                this.isXAxis = value;
                if (this.dimension != null)
                    this.dimension.IsXAxis = value;
            }
        }

        //  bool     isYAxis
        internal bool IsYAxis 
        { 
            // Any axis that is not the X axis counts as a Y axis.
            get { return !this.IsXAxis; }
        }

        /// <summary>
        /// Picks the visible or the global registered pair in GetRegisteredMinOrMaxWithPaddingSpan.
        /// </summary>
        internal bool UseOnlyVisiblePointsToComputeRange { get; set; }
        //  Dimensions
        internal DataDimension Dimension 
        { 
            get { return this.dimension; }
        }

        internal object CreateXDimensionAndPreprocessDataSource(Binding xValueBinding, object dataSource, SeriesGroup rootSeries)
        {
            // The source must be enumerable and an X binding must exist; failures are reported
            // through Utils.ExceptionHandler.
            IEnumerable source = dataSource as IEnumerable;

            if (source == null)
                Utils.ExceptionHandler(this, new Exception("Data source is not 'IEnumerable'."));

            if (xValueBinding == null)
                Utils.ExceptionHandler(this, new Exception("Cannot bind to data source because no X value binding was defined."));

            IEnumerator
                enumerator = source.GetEnumerator();

            object
                val = null;

            int 
                empty = 0;

            // Scans for the first item whose bound X value is not null, because that value decides
            // the dimension type, and counts the null items skipped on the way.
            while (enumerator.MoveNext())
            {
                PropertyBinding
                    path;
                path = new PropertyBinding(xValueBinding.Path.Path, enumerator.Current);
                val = path.Value;

                if (val != null)
                    break;

                empty++;
            }
            if (val == null)
            {
                // Skipped null items mean the binding path found no values, while no items at all
                // means the source is empty.
                if (empty > 0)
                    Utils.ExceptionHandler(this, new Exception("Cannot bind to data source because X value binding is wrong."));
                else
                    Utils.ExceptionHandler(this, new Exception("Data source is empty."));
            }
            this.dimension = DataDimension.CreateDimension(val, true);
            // The source is copied into a list so the dimension can be initialised from an IList.
            // This enumerates the source a second time.
            List<object> items = new List<object>();
            foreach (object item in source)
                items.Add(item);
            this.dimension.Initialize(items, xValueBinding.Path.Path);

            // The global extremes come straight from the dimension, without any per-value
            // registration.
            RegisteredGlobalMaxValue = dimension.MaxValue;
            RegisteredGlobalMinValue = dimension.MinValue;

            return dataSource;
        }


        internal void CreateDimension(object val)
        {
            // Does nothing when a dimension already exists, so the first value keeps deciding the
            // type.
            if (this.dimension == null)
                this.dimension = DataDimension.CreateDimension(val, false);
        }

        internal double TargetLength
        {
            get
            {
                // The larger end of the front and back planes is taken as the axis length.
                return Math.Max(this.maxTargetAtDepth0, this.maxTargetAtFullDepth);
            }
        }

        /// <summary>
        /// Full depth distance. Target2Device divides by it, and 0 keeps every point on the front
        /// plane.
        /// </summary>
        internal double Depth { get; set; }

        /// <summary>
        /// Until this is called all four ends are 0, so Logical2Target returns 0 and Target2Logical
        /// returns NaN for any coordinate other than 0.
        /// </summary>
        internal void SetTargetRanges(double minTargetAtDepth0, double maxTargetAtDepth0, double minTargetAtFullDepth, double maxTargetAtFullDepth)
        {
            this.minTargetAtDepth0 = minTargetAtDepth0;
            this.maxTargetAtDepth0 = maxTargetAtDepth0;
            this.minTargetAtFullDepth = minTargetAtFullDepth;
            this.maxTargetAtFullDepth = maxTargetAtFullDepth;
        }

        internal void UpdateActualLogicalMinValue(object dataCoordinate)
        {
            if (this.Dimension == null)
                return;

            // Scrolling uses unsnapped positions the same way fractional ranges do.
            bool continuous = this.AllowFractionalPointRange || this.InScrolling;

            // On a non-continuous dimension the minimum changes only when it lies outside the new
            // value's slot, from width fraction 0 to 1. A minimum already inside that slot is
            // kept.
            if (this.Dimension.IsContinuous ||
                this.ActualLogicalMinValue < this.Data2Logical(dataCoordinate, 0.0) ||
                this.Data2Logical(dataCoordinate, 1.0) < this.ActualLogicalMinValue)
            {
                // A non-continuous result snaps to the start of the slot (fraction 0.0).
                this.ActualLogicalMinValue = continuous ? this.Data2Logical(dataCoordinate) : this.Data2Logical(dataCoordinate, 0.0);
            }
        }

        internal void UpdateActualLogicalMaxValue(object dataCoordinate)
        {
            if (this.Dimension == null)
                return;
            
            bool continuous = this.AllowFractionalPointRange || this.InScrolling;
            
            if (this.Dimension.IsContinuous ||
                this.ActualLogicalMaxValue < this.Data2Logical(dataCoordinate, 0.0) ||
                this.Data2Logical(dataCoordinate, 1.0) < this.ActualLogicalMaxValue)
            {
                // A non-continuous result snaps to the end of the slot (fraction 1.0), so the last
                // item stays fully inside the range.
                this.ActualLogicalMaxValue = continuous ? this.Data2Logical(dataCoordinate) : this.Data2Logical(dataCoordinate, 1.0);
            }
        }

        internal double Data2Logical(object val, double widthFraction)
        {
            // widthFraction chooses a point within the value's slot: 0.0 is the start and 1.0 is
            // the end, as the UpdateActualLogical methods use it. Unlike the single-argument
            // overload, this one requires a dimension.
            return this.Dimension.Logical(val, widthFraction);
        }
        //
        //  Data2Logical() (and the opposite Logical2Data)
        //  transforms the input data coordinates to logical values. This is required so that
        //  we can work with "numbers" either to order them or to make the ordinal scale
        //
        //
        //  Logical2Target()
        //  transforms the logical values to target axis coordinates
        internal double Logical2Target(double logCoord)
        {
            double rangeStart;
            double rangeEnd;
            double targetMax = this.maxTargetAtDepth0;
            double targetMin = this.minTargetAtDepth0;
            if (this.Reversed)
            {
                rangeStart = targetMax;
                rangeEnd = targetMin;
            }
            else
            {
                rangeStart = targetMin;
                rangeEnd = targetMax;
            }
            double logicalMin = this.ActualLogicalMinValue;
            double logicalMax = this.ActualLogicalMaxValue;
            // Computed values take precedence over the cached logical limits in linear mode.
            if (this.ComputedMinValue != null)
                logicalMin = this.Data2Logical(this.ComputedMinValue);
            if (this.ComputedMaxValue != null)
                logicalMax = this.Data2Logical(this.ComputedMaxValue);
            double coord = logCoord;
            // Logarithmic mode uses the numeric data limits rather than the logical or computed
            // ones. For example, with base 10, limits of 1 and 1000 and a coordinate of 10, the
            // logs are 0, 3 and 1, so the point sits one third of the way along.
            if (this.Logarithmic)
            {
                logicalMin = Convert.ToDouble(this.ActualMinValue);
                logicalMax = Convert.ToDouble(this.ActualMaxValue);
                // A non-positive limit or coordinate is reported. If the handler returns, the
                // values are clamped to tiny positive numbers so the logarithms stay finite.
                if (logicalMin <= 0.0 || coord <= 0.0)
                {
                    Utils.ExceptionHandler(this, new Exception("Negative or zero input values aren't allowed on logarithmic y - axis (1)"));
                    logicalMax = Math.Max(logicalMax, 1E-100);
                    logicalMin = Math.Max(logicalMin, logicalMax * 1E-100);
                    coord = Math.Max(logicalMin, Math.Min(logicalMax, coord));
                }
                logicalMin = Math.Log(logicalMin, this.LogarithmBase);
                logicalMax = Math.Log(logicalMax, this.LogarithmBase);
                coord = Math.Log(coord, this.LogarithmBase);
            }
            double result;
            // Linear interpolation. For example, with a target range of 0 to 400, a logical range
            // of 0 to 10 and a coordinate of 2.5, the result is 100, or 300 when Reversed. An
            // empty logical range maps to rangeStart.
            if (logicalMin != logicalMax)
                result = rangeStart + (rangeEnd - rangeStart) * (coord - logicalMin) / (logicalMax - logicalMin);
            else
                result = rangeStart;
            return result;
        }

        //
        //  Target2Device()
        //  transforms the target axis to device + does all the 3D transformations
        internal double Target2Device(double targetCoord, double depth)
        {
            double frontLength = this.maxTargetAtDepth0 - this.minTargetAtDepth0;
            // The fraction along the front plane is applied to both planes, which are then blended
            // by depth. For example, with a front of 0 to 400, a back of 20 to 420, Depth 10,
            // depth 5 and a target of 200, the result is 0.5·220 + 0.5·200 = 210.
            double fraction = frontLength == 0.0 ? 0.0 : (targetCoord - this.minTargetAtDepth0) / frontLength;
            double depthRatio = this.Depth == 0.0 ? 0.0 : depth / this.Depth;
            double position = depthRatio * (fraction * this.maxTargetAtFullDepth + (1.0 - fraction) * this.minTargetAtFullDepth) + (1.0 - depthRatio) * (fraction * this.maxTargetAtDepth0 + (1.0 - fraction) * this.minTargetAtDepth0);
            // Vertical axes are flipped against DrawingHeight because device y grows downwards.
            if (this.IsHorizontal)
                return position;
            else
                return this.DrawingHeight - position;
        }

        internal double Logical2Device(double logCoord)
        {
            // A depth of 0 places the point on the front plane.
            return this.Logical2Device(logCoord, 0.0);
        }

        internal double Logical2Device(double logCoord, double depth)
        {
            return this.Target2Device(this.Logical2Target(logCoord), depth);
        }

        internal double Data2Device(object val)
        {
            return this.Logical2Device(this.Data2Logical(val));
        }

        internal double Data2Device(object val, double widthFraction)
        {
            return this.Logical2Device(this.Data2Logical(val, widthFraction));
        }

        internal double Data2Device(object val, double widthFraction, double depthFraction)
        {
            double logCoord;

            logCoord = this.Data2Logical(val, widthFraction);
            // depthFraction is relative, so 0.5 places the point halfway between the planes.
            return this.Logical2Device(logCoord, depthFraction * this.Depth);
        }

        internal double Data2Target(object val)
        {
            return this.Logical2Target(this.Data2Logical(val));
        }

        internal double Data2Target(object val, double widthFraction)
        {
            return this.Logical2Target(this.Data2Logical(val, widthFraction));
        }

        //  Logical(object dataCoord)
        //  transforms the data coordinate ... number is treated as is, while string 
        //  is transformed to logical value using the Set&Sort
        internal double Data2Logical(object val)
        {
            if (this.Dimension != null)
                return this.Dimension.Logical(val);

            return 0;
        }

        internal double Target2LogicalScale()
        {
            // Returns logical units per target unit. For example, a logical range of 0 to 10 over
            // a target length of 500 gives 0.02.
            double minValue = this.ActualLogicalMinValue;
            double maxValue = this.ActualLogicalMaxValue;
            
            //  check if the range has been updated (if not use target length)
            double targetLength = maxTargetAtDepth0 - minTargetAtDepth0;
            // A front length below 50 falls back to TargetLength, which is the larger maximum end
            // of the two planes rather than a difference, and a result of 0 falls back to 1000.
            if (targetLength < 50) 
            {
                targetLength = this.TargetLength;
            }
            if (targetLength == 0)
                targetLength = 1000;

            double scale = Math.Abs(maxValue - minValue) / targetLength;
            return scale;


        }

        internal double Target2Logical(double targetCoord)
        {
            // Coordinates outside the front range give NaN, which Logical2Data turns into null.
            if (targetCoord < this.minTargetAtDepth0 || targetCoord > this.maxTargetAtDepth0)
                return double.NaN;
            double rangeStart;
            double rangeEnd;
            if (this.Reversed)
            {
                rangeStart = this.maxTargetAtDepth0;
                rangeEnd = this.minTargetAtDepth0;
            }
            else
            {
                rangeStart = this.minTargetAtDepth0;
                rangeEnd = this.maxTargetAtDepth0;
            }
            // This is the inverse of linear Logical2Target and uses only the cached logical
            // limits, without the computed overrides. For example, with a front range of 0 to 400,
            // limits of 0 to 10 and a target of 100, the result is 2.5.
            double logicalMin = this.ActualLogicalMinValue;
            double logicalMax = this.ActualLogicalMaxValue;
            // In logarithmic mode the logical limits are log-transformed, and the interpolated
            // result is raised back with Math.Pow.
            if (this.Logarithmic)
            {
                if (logicalMin <= 0.0)
                    Utils.ExceptionHandler(this, new Exception("Negative or zero input values aren't allowed on logarithmic y - axis"));
                logicalMin = Math.Log(logicalMin, this.LogarithmBase);
                logicalMax = Math.Log(logicalMax, this.LogarithmBase);
            }
            double result;
            if (rangeEnd == rangeStart)
                result = logicalMin;
            else
                result = logicalMin + (targetCoord - rangeStart) * (logicalMax - logicalMin) / (rangeEnd - rangeStart);
            if (this.Logarithmic)
                result = Math.Pow(this.LogarithmBase, result);
            return result;
        }

        internal double Device2Logical(double deviceCoord)
        {
            // Undoes the vertical flip applied by Target2Device, using the front plane only.
            double targetCoord = this.IsHorizontal ? deviceCoord : this.DrawingHeight - deviceCoord;
            return this.Target2Logical(targetCoord);
        }

        internal object Logical2Data(double logicalCoord)
        {
            // NaN (for example, from an out-of-range target) or a missing dimension yields null.
            if (Double.IsNaN(logicalCoord) || this.Dimension == null)
                return null;
            return this.Dimension.Logical2Data(logicalCoord);
        }


        internal object Target2Data(double targetCoord)
        {
            return this.Logical2Data(this.Target2Logical(targetCoord));
        }

        internal object Device2Data(double deviceCoord)
        {
            return this.Logical2Data(this.Device2Logical(deviceCoord));
        }

        internal void AdjustRangeWithReferenceValue()
        {
            // Extends the range through the computed values so that it includes the reference
            // value. For example, with limits of 5 to 20 and a reference of 0, ComputedMinValue
            // becomes the double 0.0, which Logical2Target then converts with Data2Logical.
            if (this.Dimension != null && this.UseReferenceValue)
            {
                double
                    refVal;
                refVal = this.ActualReferenceValue;

                if (this.Dimension.Logical(this.ActualMinValue) > refVal)
                    this.ComputedMinValue = refVal;
                if (this.Dimension.Logical(this.ActualMaxValue) < refVal)
                    this.ComputedMaxValue = refVal;
            }
        }
    }



}
