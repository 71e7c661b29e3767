using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Defines how a <see cref="ScaledGauge"/>'s pointers will be displayed across a range of values, 
    /// and acts as the primary panel that renders its child ranges.
    /// </summary>
    public abstract class Scale : Control
    {
        /// <summary>
        /// Set only once a Size change has fired; until then the Size getter defers to
        /// ScaleLayout.Size, so a layout supplies the size unless the scale sets one itself.
        /// </summary>
        private bool centerPointPropertySet;
        private bool sizePropertySet;

        /// <summary>
        /// The live collections. Ranges and Pointers always return these, and they are replaced
        /// when the default set is discarded.
        /// </summary>
        private RangeCollection ranges;
        /// <summary>
        /// The first ranges collection, created in the constructor. The handler compares against it
        /// to tell whether an add came from that collection or from its replacement.
        /// </summary>
        private RangeCollection ranges0;
        /// <summary>
        /// The default range from CreateDefaultRange. It is left out when the first collection's
        /// items are copied into a fresh one.
        /// </summary>
        private Range range0;

        private PointerCollection pointers;
        /// <summary>
        /// The first pointers collection, kept so Pointers_CollectionChanged can still recognise
        /// adds raised by it after Pointers has been replaced.
        /// </summary>
        private PointerCollection pointers0;
        /// <summary>
        /// The default pointer, skipped when items are copied into the replacement collection.
        /// </summary>
        private Pointer pointer0;

        private GaugeContext gaugeContext;
        private Canvas pointerCanvas;
        private Canvas layoutRoot;

        /// <summary>
        /// Draw does nothing until this is true, because layoutRoot and pointerCanvas are only
        /// resolved in OnApplyTemplate.
        /// </summary>
        private bool templateApplied;
        /// <summary>
        /// True while the collection still holds only the constructor's default. The first add to a
        /// parentless scale clears it and drops the default.
        /// </summary>
        private bool hasDefaultRange;
        private bool hasDefaultPointer;

        /// <summary>
        /// Gets the size of the scale, after taking into account any logic for calculating the size when it's not specified (or set to zero).
        /// </summary>
        protected double calculatedSize;

        /// <summary>
        /// Gets the center point of the scale, after taking into account any logic for calculating the center point when it's not specified.
        /// </summary>
        protected Point calculatedCenterPoint;

        /// <summary>
        /// When implemented in a derived class, creates the default range(s).
        /// </summary>
        protected abstract void CreateDefaultRange();

        /// <summary>
        /// When implemented in a derived class, creates the default pointer(s).
        /// </summary>
        protected abstract void CreateDefaultPointer();

        /// <summary>
        /// When implemented in a derived class, calculates the scale's local geometry.
        /// </summary>
        protected abstract void CalculateLocalGeometry();

        /// <summary>
        /// Initializes a new instance of the <see cref="Scale"/> class.
        /// </summary>
        public Scale()
        {
            // Pointers are created before ranges. Each collection is captured as pointers0/ranges0
            // before its default is added, so the later swap can identify the original collection
            // and its default item.
            CreatePointersCollection();
            this.pointers0 = this.Pointers;
            // A virtual call from the constructor: the derived override runs before the derived
            // constructor body. The add it makes fires CollectionChanged while hasDefaultPointer
            // is still false, so the default is not treated as a user item.
            this.CreateDefaultPointer();

            if (this.Pointers.Count > 0)
            {
                this.pointer0 = this.Pointers[0];
            }

            // Set only after the default is added. From here on, the next add means the caller is
            // supplying their own pointers.
            this.hasDefaultPointer = true;

            CreateRangesCollection();
            this.ranges0 = this.Ranges;
            this.CreateDefaultRange();

            if (this.Ranges.Count > 0)
            {
                this.range0 = this.Ranges[0];
            }

            this.hasDefaultRange = true;
        }

        /// <summary>
        /// Identifies the ScaleLayout dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleLayoutProperty =
                DependencyProperty.Register("ScaleLayout", typeof(ScaleLayout), typeof(Scale), new PropertyMetadata(OnScaleLayoutChanged));

        /// <summary>
        /// Gets or sets the <see cref="ScaleLayout"/>.
        /// </summary>
        /// <value>The layout of the scale.</value>
        public ScaleLayout ScaleLayout
        {
            get
            {
                return (ScaleLayout)GetValue(ScaleLayoutProperty);
            }

            set
            {
                this.SetValue(Scale.ScaleLayoutProperty, value);
            }
        }

        /// <summary>
        /// ScaleLayoutProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its ScaleLayout.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnScaleLayoutChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnScaleLayoutChanged((ScaleLayout)e.OldValue, (ScaleLayout)e.NewValue);
        }

        /// <summary>
        /// Called when the ScaleLayout property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnScaleLayoutChanged(ScaleLayout oldValue, ScaleLayout newValue)
        {
            this.Draw();
        }

        /// <summary>
        /// Identifies the MinimumProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
                DependencyProperty.Register("Minimum", typeof(double), typeof(Scale), new PropertyMetadata(0.0, OnMinimumChanged));

        /// <summary>
        /// Gets or sets the minimum displayable value.
        /// </summary>
        /// <value>The locally defined minimum value.</value>
        /// <remarks>A value of 0 is used for the default.</remarks>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }

            set
            {
                this.SetValue(Scale.MinimumProperty, value);
            }
        }

        /// <summary>
        /// MinimumProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its Minimum.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Called when the Minimum property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnMinimumChanged(double oldValue, double newValue)
        {
            this.Draw();
        }

        /// <summary>
        /// Identifies the MaximumProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
                DependencyProperty.Register("Maximum", typeof(double), typeof(Scale), new PropertyMetadata(100.0, OnMaximumChanged));

        /// <summary>
        /// Gets or sets the maximum displayable value.
        /// </summary>
        /// <value>The locally defined maximum value.</value>
        /// <remarks>A value of 100 is used for the default.</remarks>
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }

            set
            {
                this.SetValue(Scale.MaximumProperty, value);
            }
        }

        /// <summary>
        /// MaximumProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its Maximum.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Called when the Maximum property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnMaximumChanged(double oldValue, double newValue)
        {
            this.Draw();
        }

        /// <summary>
        /// Identifies the SizeProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
                DependencyProperty.Register("Size", typeof(double), typeof(Scale), new PropertyMetadata(OnSizeChanged));

        /// <summary>
        /// Gets or sets the size of the scale.
        /// </summary>
        /// <value>The size of the scale.</value>
        public double Size
        {
            get
            {
                // Until Size is explicitly set, the layout's Size wins. This holds even if the
                // layout's value is zero.
                if (this.sizePropertySet == false && this.ScaleLayout != null)
                {
                    return this.ScaleLayout.Size;
                }

                return (double)GetValue(SizeProperty);
            }

            set
            {
                this.SetValue(Scale.SizeProperty, value);
            }
        }

        /// <summary>
        /// SizeProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its Size.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Called when the Size property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnSizeChanged(double oldValue, double newValue)
        {
            // Any change, including one caused by a binding, permanently switches the getter to
            // this property's own value.
            this.sizePropertySet = true;
            this.Draw();
        }

        /// <summary>
        /// Identifies the CenterPointProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty =
                DependencyProperty.Register("CenterPoint", typeof(Point), typeof(Scale), new PropertyMetadata(OnCenterPointChanged));

        /// <summary>
        /// Gets or sets the center point.
        /// </summary>
        /// <value>The scale's center point.</value>
        public Point CenterPoint
        {
            get
            {
                if (this.centerPointPropertySet == false && this.ScaleLayout != null)
                {
                    return this.ScaleLayout.CenterPoint;
                }

                return (Point)GetValue(CenterPointProperty);
            }

            set
            {
                this.SetValue(Scale.CenterPointProperty, value);
            }
        }

        /// <summary>
        /// CenterPointProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its CenterPoint.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnCenterPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnCenterPointChanged((Point)e.OldValue, (Point)e.NewValue);
        }

        /// <summary>
        /// Called when the CenterPoint property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnCenterPointChanged(Point oldValue, Point newValue)
        {
            // From here on, the CenterPoint getter ignores ScaleLayout.CenterPoint.
            this.centerPointPropertySet = true;
            this.Draw();
        }

        #region IsLogarithmic
        /// <summary>
        /// Identifies the IsLogarithmic dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLogarithmicProperty =
        DependencyProperty.Register("IsLogarithmic", typeof(bool), typeof(Scale), new PropertyMetadata(false, OnIsLogarithmicChanged));

        /// <summary>
        /// Gets or sets a value indicating whether a custom logarithmic scale is used.
        /// </summary>
        public bool IsLogarithmic
        {
            get
            {
                return (bool)GetValue(IsLogarithmicProperty);
            }

            set
            {
                this.SetValue(Scale.IsLogarithmicProperty, value);
            }
        }

        /// <summary>
        /// IsLogarithmicProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its IsLogarithmic.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnIsLogarithmicChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnIsLogarithmicChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when the IsLogarithmic property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnIsLogarithmicChanged(bool oldValue, bool newValue)
        {
            this.Draw();
        }
        #endregion IsLogarithmic

        #region LogBase
        /// <summary>
        /// Identifies the LogBase dependency property.
        /// </summary>
        public static readonly DependencyProperty LogBaseProperty =
        DependencyProperty.Register("LogBase", typeof(double), typeof(Scale), new PropertyMetadata(10.0, OnLogBaseChanged));

        /// <summary>
        /// Gets or sets the base of the logaritmic scale.
        /// </summary>
        public double LogBase
        {
            get
            {
                return (double)GetValue(LogBaseProperty);
            }

            set
            {
                this.SetValue(Scale.LogBaseProperty, value);
            }
        }

        /// <summary>
        /// LogBaseProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its LogBase.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnLogBaseChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnLogBaseChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Called when the LogBase property changes.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnLogBaseChanged(double oldValue, double newValue)
        {
            this.Draw();
        }
        #endregion LogBase

        /// <summary>
        /// Identifies the ReverseDirection dependency property.
        /// </summary>
        public static readonly DependencyProperty ReverseDirectionProperty = DependencyProperty.Register(
            "ReverseDirection", typeof(bool), typeof(Scale), new PropertyMetadata(OnReverseDirectionChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the direction in which the scale progresses should be reversed.
        /// </summary>
        /// <value><c>true</c> if the direction in which the scale progresses should be reversed; otherwise, <c>false</c>.</value>
        public bool ReverseDirection
        {
            get
            {
                return (bool)GetValue(ReverseDirectionProperty);
            }

            set
            {
                this.SetValue(Scale.ReverseDirectionProperty, value);
            }
        }

        /// <summary>
        /// ReverseDirectionProperty property changed handler.
        /// </summary>
        /// <param name="o">Scale that changed its ReverseDirection.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void OnReverseDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Scale scale = (Scale)o;
            scale.OnReverseDirectionChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when ReverseDirection property changed.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private void OnReverseDirectionChanged(bool oldValue, bool newValue)
        {
            this.Draw();
        }

        /// <summary>
        /// Gets the scale root.
        /// </summary>
        /// <value>The layout root.</value>
        protected Canvas LayoutRoot
        {
            get
            {
                return this.layoutRoot;
            }
        }

        /// <summary>
        /// Gets the context for this instance.
        /// </summary>
        public ScaleContext Context
        {
            get
            {
                // A new ScaleContext is built on every read. Ranges and pointers each get their
                // own instance, not a shared one.
                return new ScaleContext(this);
            }
        }

        /// <summary>
        /// Gauge instance that initialized this instance.
        /// </summary>
        internal GaugeContext GaugeContext
        {
            get
            {
                return this.gaugeContext;
            }

            set
            {
                this.gaugeContext = value;
            }
        }

        /// <summary>
        /// Gets the ranges collection. Used to build the gauge in XAML.
        /// </summary>
        /// <value>The ranges collection.</value>
        public RangeCollection Ranges
        {
            get { return this.ranges; }
        }

        /// <summary>
        /// Gets the pointers collection. Used to build the gauge in XAML.
        /// </summary>
        /// <value>The pointers collection.</value>
        public PointerCollection Pointers
        {
            get { return this.pointers; }
        }

        /// <summary>
        /// Gets or sets the main range. This range is used as the default color source.
        /// </summary>
        /// <value>The main range.</value>
        public Range MainRange
        {
            get
            {
                if (this.Ranges.Count != 0)
                {
                    return this.Ranges[0];
                }

                return null;
            }

            set
            {
                // Throws if Ranges is empty, whereas the getter returns null in that case.
                this.Ranges[0] = value;
            }
        }

        /// <summary>
        /// Gets or sets the main pointer.
        /// </summary>
        /// <value>The main pointer.</value>
        public Pointer MainPointer
        {
            get
            {
                if (this.Pointers.Count != 0)
                {
                    return this.Pointers[0];
                }

                return null;
            }

            set
            {
                // Throws if Pointers is empty, whereas the getter returns null.
                this.Pointers[0] = value;
            }
        }

        /// <summary>
        /// Gets the edge radius of the scale square after the appropriate size is calculated.
        /// </summary>
        /// <value>The edge radius.</value>
        internal double CalculatedSize
        {
            get
            {
                return this.calculatedSize;
            }
        }

        protected internal Point CalculatedCenterPoint
        {
            get
            {
                return this.calculatedCenterPoint;
            }
        }

        /// <summary>
        /// Creates the PointersCollection and binds its event.
        /// </summary>
        private void CreatePointersCollection()
        {
            this.pointers = new PointerCollection();
            this.pointers.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Pointers_CollectionChanged);
        }

        /// <summary>
        /// Creates the RangesCollection and binds its event.
        /// </summary>
        private void CreateRangesCollection()
        {
            this.ranges = new RangeCollection();
            this.ranges.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Ranges_CollectionChanged);
        }

        /// <summary>
        /// Calculates the relative position of the value based on the constraining parameters.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The ratio that represents the position of the value within the scale.</returns>
        protected double CalculateValueRatio(double value)
        {
            // Returns 0 at Minimum and 1 at Maximum. Values outside the range give ratios below 0
            // or above 1, since nothing here clamps them. For example, with Minimum 0, Maximum 100
            // and value 25, the ratio is 0.25.
            double ratio = 0.0;

            if (this.IsLogarithmic)
            {
                // On the log path, Minimum, Maximum and value are floored at 1, so the log is
                // never taken of zero or a negative number. With base 10, Minimum 1 and Maximum
                // 1000, the value 10 gives (1 - 0) / (3 - 0) ≈ 0.333.
                double nonZero = 1.0;
                double logZero = Math.Log(Math.Max(nonZero, this.Minimum), this.LogBase);
                ratio = (Math.Log(Math.Max(nonZero, value), this.LogBase) - logZero) / (Math.Log(Math.Max(nonZero, this.Maximum), this.LogBase) - logZero);
            }
            else
            {
                // If Maximum equals Minimum, the division is by zero, giving Infinity or NaN
                // rather than an exception.
                ratio = (value - this.Minimum) / (this.Maximum - this.Minimum);
            }

            return ratio;
        }

        /// <summary>
        /// Setups the layout root and binds event listeners to the ranges and pointers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template child is fetched before the GaugeContext check, so LayoutRoot exists
            // even when the method exits early.
            this.layoutRoot = (Canvas)GetTemplateChild("LayoutRoot");

            if (GaugeContext == null)
            {
                return;
            }

            // Pointers are drawn on the owning ScaledGauge's canvas, not inside this scale's
            // template. Without a gauge context or canvas, nothing is attached and templateApplied
            // stays false.
            this.pointerCanvas = (GaugeContext.Gauge as ScaledGauge).PointerCanvas;

            if (this.pointerCanvas == null)
            {
                return;
            }

            foreach (Pointer pointer in this.Pointers)
            {
                // Guards against adding a pointer twice when the template is applied more than
                // once.
                if (this.pointerCanvas.Children.Contains(pointer) == false)
                {
                    this.CreateDefaultBindings(pointer);
                    pointer.ScaleContext = Context;
                    this.pointerCanvas.Children.Add(pointer);
                }
            }

            foreach (Range range in this.Ranges)
            {
                range.ScaleContext = Context;

                // A range can be in only one visual tree, so it is detached from any previous
                // parent before being re-added to the new LayoutRoot.
                Visual.DetachFromVisualTree(range);

                this.LayoutRoot.Children.Add(range);
            }

            // Set last, so a Draw raised by the adds above still returns early.
            this.templateApplied = true;
        }

        /// <summary>
        /// Create a default Value binding.
        /// </summary>
        /// <param name="pointer">The pointer that needs to be bound.</param>
        private void CreateDefaultBindings(Pointer pointer)
        {
            // A Value set locally or bound by the user is kept. Otherwise the pointer follows the
            // gauge's Value one way.
            if (pointer.IsPropertySetOrHasBinding(Pointer.ValueProperty) == false)
            {
                Binding binding = new Binding("Value");
                binding.Source = this.GaugeContext.Gauge;
                binding.Mode = BindingMode.OneWay;
                pointer.SetBinding(Pointer.ValueProperty, binding);
            }
        }

        /// <summary>
        /// Internal method that draws the scale's components.
        /// </summary>
        internal virtual void Draw()
        {
            if (!this.templateApplied || this.GaugeContext == null)
            {
                return;
            }

            // The order matters: geometry sets calculatedSize and calculatedCenterPoint, which the
            // range and pointer Draw calls that follow depend on.
            this.CalculateLocalGeometry();

            this.UpdateScaleLayout();

            this.UpdateRanges();

            this.UpdatePointers();
        }

        /// <summary>
        /// Updates the pointers.
        /// </summary>
        private void UpdatePointers()
        {
            foreach (Pointer p in this.Pointers)
            {
                p.Draw();
            }
        }

        /// <summary>
        /// Updates the ranges.
        /// </summary>
        private void UpdateRanges()
        {
            foreach (Range r in this.Ranges)
            {
                r.Draw();
            }
        }

        /// <summary>
        /// Updates the layout root.
        /// </summary>
        private void UpdateScaleLayout()
        {
            if (this.Context != null && this.Context.Gauge != null)
            {
                Gauge gauge = this.Context.Gauge;

                this.layoutRoot.Height = gauge.ActualHeight;
                this.layoutRoot.Width = gauge.ActualWidth;

                this.pointerCanvas.Height = gauge.ActualHeight;
                // The width is also set from ActualHeight, so the pointer canvas is square.
                this.pointerCanvas.Width = gauge.ActualHeight;
            }
        }

        /// <summary>
        /// CollectionChanged event handler for the Ranges CollectionChanged event.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Event data</param>
        private void Ranges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Range range in e.OldItems)
                {
                    range.ScaleContext = null;

                    if (this.layoutRoot != null)
                    {
                        this.layoutRoot.Children.Remove(range);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (Range range in e.NewItems)
                {
                    // This is the first add while the default range exists, or an add that still
                    // arrives from the original collection after it was replaced. The default is
                    // dropped only while the scale has no visual parent, for example while XAML is
                    // being parsed.
                    if (this.hasDefaultRange || (this.ranges0 != this.Ranges && sender == this.ranges0))
                    {
                        if (VisualTreeHelper.GetParent(this) == null)
                        {
                            this.hasDefaultRange = false;

                            // A fresh collection, so Ranges now differs from ranges0. It is filled
                            // with everything in ranges0 except the default range, and that
                            // includes the item that triggered this call.
                            this.CreateRangesCollection();
                            for (int i = 0; i < this.ranges0.Count; ++i)
                            {
                                if (this.ranges0[i] != this.range0)
                                {
                                    this.Ranges.Add(this.ranges0[i]);
                                }
                            }

                            // Each item copied above already went through this handler for the new
                            // collection, so it is not attached again here.
                            continue;
                        }
                    }

                    range.ScaleContext = Context;

                    if (this.layoutRoot != null)
                    {
                        this.layoutRoot.Children.Add(range);
                    }
                }
            }
        }

        /// <summary>
        /// CollectionChanged event handler for the Pointers CollectionChanged event.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Event data</param>
        private void Pointers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Pointer pointer in e.OldItems)
                {
                    pointer.ScaleContext = null;
                    if (this.pointerCanvas != null)
                    {
                        this.pointerCanvas.Children.Remove(pointer);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (Pointer pointer in e.NewItems)
                {
                    // Same rule as for ranges: the first user pointer added before the scale has a
                    // parent replaces the collection, dropping the default pointer and keeping the
                    // rest.
                    if (this.hasDefaultPointer || (this.pointers0 != this.Pointers && sender == this.pointers0))
                    {
                        if (VisualTreeHelper.GetParent(this) == null)
                        {
                            this.hasDefaultPointer = false;

                            this.CreatePointersCollection();
                            for (int i = 0; i < this.pointers0.Count; ++i)
                            {
                                if (this.pointers0[i] != this.pointer0)
                                {
                                    this.Pointers.Add(this.pointers0[i]);
                                }
                            }

                            // The pointer was already attached when it was added to the new
                            // collection.
                            continue;
                        }
                    }

                    pointer.ScaleContext = Context;
                    if (this.pointerCanvas != null)
                    {
                        this.pointerCanvas.Children.Add(pointer);
                    }
                }
            }
        }
    }
}
