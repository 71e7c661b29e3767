/*
 * Serves as the base for gauges that carry a collection of scales. It owns that collection, places
 * each scale on its own canvas, binds each scale's Minimum and Maximum to the gauge's own values,
 * and redraws every scale after drawing itself. The constructor asks the subclass for a default
 * scale, and the first scale added from markup before the gauge is in a tree replaces that default
 * by rebuilding the collection. OnApplyTemplate builds layered canvases for strips, tick marks,
 * annotations, content and pointers, puts the scale canvas beneath the rest, and only then enables
 * drawing. The palette is passed on to ColorStops whenever either one changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    [ContentProperty("Scales")]
    public abstract class ScaledGauge : Gauge
    {        
        /// <summary>
        /// Layer canvases are created on the first template application and reused afterwards; the
        /// order in which OnApplyTemplate adds them decides which one draws over which.
        /// </summary>
        protected Canvas canvasStrips;
        protected Canvas canvasTickMarks;
        protected Canvas canvasAnnotations;
        
        protected Canvas canvasPointers;
        protected Canvas canvasScales;

        /// <summary>
        /// The live collection returned by Scales; it is replaced with a new instance when markup
        /// supplies its first scale.
        /// </summary>
        protected ScaleCollection scales;
        /// <summary>
        /// The collection first made by the constructor. Adds that still arrive here after scales
        /// has been replaced are recognised by the sender check in scales_CollectionChanged.
        /// </summary>
        protected ScaleCollection scales0;
        /// <summary>
        /// The default scale, which is left out whenever the collection is rebuilt.
        /// </summary>
        Scale scale0;
        bool templateApplied;
        /// <summary>
        /// True from the end of the constructor until a markup scale replaces the default. It is
        /// still false while the default itself is added, so that add takes the normal path.
        /// </summary>
        bool hasDefaultScale;

        protected abstract void CreateDefaultScale();

        #region Constructor
        public ScaledGauge()
        {
            CreateScalesCollection();
            scales0 = scales;
            // Runs while hasDefaultScale is false, so the default scale goes through the normal
            // add path: it gets the gauge context, but with no template yet it gets no canvas and
            // no bindings.
            CreateDefaultScale();
            if (scales.Count > 0)
                scale0 = scales[0];

            hasDefaultScale = true;

            // Assigning ColorStops runs OnColorStopsChanged, which gives the collection the
            // current palette; its Draw call does nothing before the template is applied.
            ColorStops = new ColorStopCollection();
        }
        #endregion Constructor

        #region Events

        public event EventHandler<PointerEventArgs> PointerEnter;

        /// <summary>
        /// Creates the argument object only when there are handlers; with none, the call does
        /// nothing.
        /// </summary>
        internal void OnPointerEnter(Pointer pointer)
        {
            if (PointerEnter != null)
            {
                EventArgs e = new PointerEventArgs(pointer);
                PointerEnter(this, (PointerEventArgs)e);
            }
        }

        public event EventHandler<PointerEventArgs> PointerLeave;

        internal void OnPointerLeave(Pointer pointer)
        {
            if (PointerLeave != null)
            {
                EventArgs e = new PointerEventArgs(pointer);
                PointerLeave(this, (PointerEventArgs)e);
            }
        }
        #endregion Events

        #region Properties
        #region Minimum

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum", typeof(double), typeof(ScaledGauge), new PropertyMetadata
            (0.0, OnMinimumChanged));

        static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScaledGauge source = (ScaledGauge)o;
            source.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Hook for subclasses; scales get the value through the bindings made in
        /// CreateDefaultBindings.
        /// </summary>
        protected virtual void OnMinimumChanged(double oldValue, double newValue)
        {
        }
        #endregion

        #region Maximum 
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set
            {                
                SetValue(MaximumProperty, value);
            }
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(ScaledGauge), new PropertyMetadata
            (100.0, OnMaximumChanged));

        static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScaledGauge source = (ScaledGauge)o;
            source.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnMaximumChanged(double oldValue, double newValue)
        {
            
        }        
        #endregion

        #region ColorStops

        public ColorStopCollection ColorStops
        {
            get
            {
                return (ColorStopCollection)GetValue(ColorStopsProperty);
            }
            set
            {
                SetValue(ColorStopsProperty, value);
            }
        }

        public static readonly DependencyProperty ColorStopsProperty =
            DependencyProperty.Register(
                "ColorStops", typeof(ColorStopCollection), typeof(ScaledGauge), new PropertyMetadata
                (OnColorStopsChanged));

        static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScaledGauge source = (ScaledGauge)o;
            source.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);            
        }

        /// <summary>
        /// Gives a newly assigned collection the current effective palette before redrawing;
        /// assigning null only redraws.
        /// </summary>
        void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            if (newValue != null)
                newValue.Palette = this.EffectivePalette;
            Draw();
        }
        #endregion
        #region ScaleLayout

        public ScaleLayout ScaleLayout
        {
            get { return (ScaleLayout)GetValue(ScaleLayoutProperty); }
            set { SetValue(ScaleLayoutProperty, value); }
        }

        public static readonly DependencyProperty ScaleLayoutProperty =
            DependencyProperty.Register(
                "ScaleLayout", typeof(ScaleLayout), typeof(ScaledGauge), new PropertyMetadata(OnScaleLayoutChanged));

        static void OnScaleLayoutChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScaledGauge source = (ScaledGauge)o;
            source.OnScaleLayoutChanged((ScaleLayout)e.OldValue, (ScaleLayout)e.NewValue);
        }

        /// <summary>
        /// Hook for subclasses; LinearGauge uses it to pass the new layout to the scales that
        /// follow the gauge.
        /// </summary>
        protected virtual void OnScaleLayoutChanged(ScaleLayout oldValue, ScaleLayout newValue)
        {
        }
        #endregion
        #region Scales
        /// <summary>
        /// Has no setter: markup adds items to the returned collection, and the instance returned
        /// changes when the default scale is replaced.
        /// </summary>
        public ScaleCollection Scales
        {
            get
            {
                return scales;
            }
        }
        #endregion
        #region Canvases
        internal Canvas PointerCanvas
        {
            get
            {
                return canvasPointers;
            }
        }

        internal Canvas StripCanvas
        {
            get
            {
                return canvasStrips;
            }
        }

        internal Canvas TickMarkCanvas
        {
            get
            {
                return canvasTickMarks;
            }
        }

        internal Canvas AnnotationCanvas
        {
            get
            {
                return canvasAnnotations;
            }
        }
        #endregion

        #region Main Scale
        /// <summary>
        /// The first scale is the main one; after the default has been replaced, it is the first
        /// markup scale.
        /// </summary>
        public Scale MainScale
        {
            get
            {
                if (Scales.Count == 0)
                    return null;
                else
                    return Scales[0];
            }
            set
            {
                Scales[0] = value;
            }
        }
        #endregion

        #region Main Pointer
        /// <summary>
        /// Both accessors delegate to the main scale; with no scales, the getter returns null and
        /// the setter does nothing.
        /// </summary>
        public Pointer MainPointer
        {
            get
            {
                if (MainScale != null)
                    return MainScale.MainPointer;
                else
                    return null;
            }
            set
            {
                if (MainScale != null)
                    MainScale.MainPointer = value;
            }
        }
        #endregion

        #region Main Range

        /// <summary>
        /// Delegates to the main scale in the same way as MainPointer.
        /// </summary>
        public Range MainRange
        {
            get
            {
                if (MainScale != null)
                    return MainScale.MainRange;
                else
                    return null;
            }
            set
            {
                if (MainScale != null)
                    MainScale.MainRange = value;
            }
        }
        #endregion
        #endregion Properties

        #region Methods
        #region Collections

        /// <summary>
        /// Each new collection gets this gauge's change handler, so items added to any collection
        /// the gauge creates are set up by it.
        /// </summary>
        void CreateScalesCollection()
        {
            scales = new ScaleCollection();
            scales.CollectionChanged += new NotifyCollectionChangedEventHandler(scales_CollectionChanged);
        }
        #endregion Collections

        #region Binding

        /// <summary>
        /// Adds one-way bindings from the gauge's Minimum and Maximum only where the scale has
        /// neither a local value nor a binding of its own; e.g. a scale with Maximum set to 50
        /// keeps 50 but still follows the gauge's Minimum.
        /// </summary>
        void CreateDefaultBindings(Scale scale)
        {
            if (!scale.IsPropertySetOrHasBinding(Scale.MinimumProperty))
            {
                var minBind = new Binding("Minimum");
                minBind.Source = this;
                minBind.Mode = BindingMode.OneWay;
                scale.SetBinding(Scale.MinimumProperty, minBind);
            }
            if (!scale.IsPropertySetOrHasBinding(Scale.MaximumProperty))
            {
                var maxBind = new Binding("Maximum");
                maxBind.Source = this;
                maxBind.Mode = BindingMode.OneWay;
                scale.SetBinding(Scale.MaximumProperty, maxBind);
            }
        }
        #endregion        

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Strip Scale
            if (canvasStrips == null)
                canvasStrips = new Canvas();
            // A Silverlight element can have only one parent, and these canvases are kept across
            // template applications, so each one is passed to DetachFromVisualTree before it is
            // added to the current canvasElements.
            Visual.DetachFromVisualTree(canvasStrips);
            if (canvasElements != null && canvasStrips != null)
                canvasElements.Children.Add(canvasStrips);

            // Tick Marks Scale
            if (canvasTickMarks == null)
                canvasTickMarks = new Canvas();
            Visual.DetachFromVisualTree(canvasTickMarks);
            if (canvasElements != null && canvasTickMarks != null)
                canvasElements.Children.Add(canvasTickMarks);

            // Annotation Scale
            if (canvasAnnotations == null)
                canvasAnnotations = new Canvas();
            Visual.DetachFromVisualTree(canvasAnnotations);
            if (canvasElements != null && canvasAnnotations != null)
                canvasElements.Children.Add(canvasAnnotations);

            // move Content from border to elements
            if (canvasRoot != null && canvasInnerContent != null)
                canvasRoot.Children.Remove(canvasInnerContent);
            // The template's inner content moves from canvasRoot into canvasElements, after the
            // annotations and before the pointers, so pointers draw above it.
            if (canvasElements != null && canvasInnerContent != null)
                canvasElements.Children.Add(canvasInnerContent);

            //pointers
            if (canvasPointers == null)
                canvasPointers = new Canvas();
            Visual.DetachFromVisualTree(canvasPointers);
            if (canvasElements != null && canvasPointers != null)
                canvasElements.Children.Add(canvasPointers);            
            
            // scale
            if (canvasScales == null)
                canvasScales = new Canvas();
            Visual.DetachFromVisualTree(canvasScales);
            if (canvasRoot != null && canvasScales != null)
            {
                // Inserted at index 0 so the scales sit beneath every other child of canvasRoot.
                canvasRoot.Children.Insert(0,canvasScales);
            }
            
            foreach (Scale scale in this.Scales)
            {
                // Skips scales that are already children, e.g. ones scales_CollectionChanged added
                // after the canvas existed.
                if (!canvasScales.Children.Contains(scale))
                {
                    scale.GaugeContext = this.Context;
                    canvasScales.Children.Add(scale);
                }
            }            

            // Bindings are made here because the change handler binds only after the template is
            // applied, so scales added earlier are bound now.
            foreach (Scale scale in this.Scales)
            {
                CreateDefaultBindings(scale);
            }

            // Set last so Draw stays a no-op until every canvas and scale is in place.
            templateApplied = true;
        }

        protected override void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            base.OnEffectivePaletteChanged(oldValue, newValue);

            // The new palette reaches the color stops before the redraw, so the redraw uses it.
            if (this.ColorStops != null)
                ColorStops.Palette = newValue;
            
            Draw();
        }

        /// <summary>
        /// Draws the gauge.
        /// </summary>
        protected override void Draw()
        {           
            if (!templateApplied)
                return;

            base.Draw();
            // Scales draw after the gauge itself, in collection order.
            foreach (Scale scale in Scales)
            {
                scale.Draw();
            }
        }

        /// <summary>
        /// Removed scales leave the scale canvas and lose the gauge context. Each added scale takes
        /// the gauge's ScaleLayout and then either triggers the default-scale replacement, or is
        /// put on the scale canvas, given the context and, once the template exists, bound to
        /// Minimum and Maximum.
        /// </summary>
        void scales_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Scale item in e.OldItems)
                {
                    if (canvasScales != null)
                        canvasScales.Children.Remove(item);
                    item.GaugeContext = null;
                }
            }

            if (e.NewItems != null)
            {
                foreach (Scale item in e.NewItems)
                {
                    // Assigned for every added scale, overwriting any layout the scale came with.
                    item.ScaleLayout = this.ScaleLayout;
                    // The first scale added while XAML is read (the gauge has no visual parent
                    // or is not yet initialized) replaces the default scale: a new collection is
                    // made and every old item except scale0 is copied into it. Adds after that go
                    // to the new collection and take the normal path.
                    if (hasDefaultScale || (scales0 != scales && sender == scales0))
                    {
                        // Once the gauge has a parent and is initialized, added scales are kept
                        // alongside the default one instead of replacing it.
                        if (VisualTreeHelper.GetParent(this) == null || !IsInitialized)
                        {
                            hasDefaultScale = false;
                            CreateScalesCollection();
                            // Adding to the new collection raises this handler again for each
                            // copied scale, and there it takes the normal path, since the new
                            // collection is neither scales0 nor flagged as holding the default.
                            for (int j = 0; j < scales0.Count; j++)
                            {
                                if (scales0[j] != scale0)
                                    scales.Add(scales0[j]);
                            }
                            // Skipping the rest avoids handling the item twice, since the copy
                            // above already did so. E.g. default D plus markup scale A gives a new
                            // collection [A]; a later markup add of B to the first collection [D,
                            // A, B] then builds a fresh [A, B].
                            continue;
                        }
                    }
                    
                    if (canvasScales != null)
                        canvasScales.Children.Add(item);
                    item.GaugeContext = this.Context;                                                
                    // Before the template exists, bindings are left to OnApplyTemplate.
                    if (templateApplied)
                        CreateDefaultBindings(item);
                }
            }
        }
        #endregion Methods
    }
}
