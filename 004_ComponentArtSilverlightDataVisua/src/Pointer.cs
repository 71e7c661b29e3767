using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization;
using ComponentArt.Silverlight.DataVisualization.Common;

/*
 * The relationship between actual and rendered value for a pointer is presented as follows. 
 * The actual value pertains to the value the pointer has animated to from its Value property.
 * 
 * The rendered value is limited to the minimum / maximum values of the scale:
 * 
 *  Rendered value = Math.Bound(ActualValue, Scale.Minimum, Scale.Maximum)
 *  
 * Finally, for relative color applications, the rendered value is mapped from (minimum, maximum) to (0, 1):
 * 
 *  Color position = (Rendered value - Minimum) / (Maximum - Minimum);
 */

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Base for gauge pointers. Value is the target the caller sets, ActualValue follows it
    /// (animated or at once), and BoundedValue is what gets drawn and colored.
    /// </summary>
    public abstract class Pointer : Control, IPalettizable
    {
        #region Fields

        private ScaleContext scaleContext;
        private bool templateApplied;
        /// <summary>
        /// Guards the one-time effective palette lookup, since the template can be applied more
        /// than once.
        /// </summary>
        private bool onApplyTemplateRunOnce = false;

        // State variables
        private bool showingPopup;

        #endregion Fields

        #region (Public) Constructors

        /// <summary>
        /// Each pointer gets its own ColorStopCollection here rather than through property
        /// metadata, because a reference-type default in metadata would be one instance shared by
        /// every pointer.
        /// </summary>
        public Pointer()
        {
            this.SetValue(ColorStopsProperty, new ColorStopCollection());
            this.animator = new DoubleAnimator();
            // Duration in milliseconds of each Value animation; it is cast to int when the
            // animation starts.
            this.animator.DesiredDurationMs = 500;
            Loaded += new RoutedEventHandler(Pointer_Loaded);
            MouseEnter += new MouseEventHandler(Pointer_MouseEnter);
            MouseLeave += new MouseEventHandler(Pointer_MouseLeave);

        }

        void Pointer_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the pointer is re-added to the tree; unsubscribing makes
            // this setup run only the first time.
            this.Loaded -= Pointer_Loaded;

            // An empty collection is cleared back to the registered default, which is null, and
            // the null check below then sets a fresh empty collection.
            if (this.ColorStops.Count == 0)
                this.ClearValue(ColorStopsProperty);
            if (this.ColorStops == null)
            this.SetValue(ColorStopsProperty, new ColorStopCollection());   


            // Apply the template to materialize the template parts
            this.ApplyTemplate();
        }

        #endregion (Public) Constructors


        #region (Public) Properties

        /// <summary>
        /// With no scale context there is no gauge to hold a popup, so popups are off. Both the
        /// pointer and its gauge must allow them.
        /// </summary>
        private bool PopupsEnabled
        {
            get
            {
                return EnablePopups && (scaleContext != null && scaleContext.Gauge.EnablePopups);
            }
        }

        /// <summary>
        /// Unlike popups, a pointer with no scale context still animates when its own flag allows
        /// it.
        /// </summary>
        private bool AnimationEnabled
        {
            get
            {
                return EnableAnimation && (scaleContext == null || scaleContext.Gauge.EnableAnimation);
            }
        }

        #endregion (Public) Properties

        #region Animatable Dependency Properties


        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register(
            "ColorStops",
            typeof(ColorStopCollection),
            typeof(Pointer),
            new PropertyMetadata(OnColorStopsChanged));

        /// <summary>
        /// Gets or sets the collection of ColorStop objects that describe the color of the pointer.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        /// <summary>
        /// ColorStopsProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its ColorStops.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        /// <summary>
        /// ColorStopsProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            // A new collection takes the current effective palette, so its stops without an
            // explicit Color get palette colors.
            if (newValue != null)
            {
                newValue.Palette = EffectivePalette;
            }
            Draw();
        }

        /// <summary>
        /// Identifies the EnablePopups dependency property.
        /// </summary>
        public static readonly DependencyProperty EnablePopupsProperty = DependencyProperty.Register(
            "EnablePopups",
            typeof(bool),
            typeof(Pointer),
            new PropertyMetadata(true, OnEnablePopupsChanged));

        /// <summary>
        /// Shows popups for this pointer if true.
        /// </summary>
        public bool EnablePopups
        {
            get { return (bool)GetValue(EnablePopupsProperty); }
            set { SetValue(EnablePopupsProperty, value); }
        }

        /// <summary>
        /// EnablePopupsProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its EnablePopups.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnEnablePopupsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// EnablePopupsProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnEnablePopupsChanged(bool oldValue, bool newValue)
        {
        }









        /// <summary>
        /// Identifies the PopupIndexTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupIndexTemplateProperty = DependencyProperty.Register("PopupIndexTemplate", typeof(DataTemplate), typeof(Pointer), new PropertyMetadata(OnPopupIndexTemplateChanged));

        /// <summary>
        /// Gets or sets the DataTemplate used to display the index of a pointer popup.
        /// </summary>
        public DataTemplate PopupIndexTemplate
        {
            get { return (DataTemplate)GetValue(PopupIndexTemplateProperty); }
            set { SetValue(PopupIndexTemplateProperty, value); }
        }

        /// <summary>
        /// PopupIndexTemplateProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its PopupIndexTemplate.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnPopupIndexTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnPopupIndexTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        /// <summary>
        /// PopupIndexTemplateProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnPopupIndexTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }

        /// <summary>
        /// Identifies the PopupValueTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupValueTemplateProperty = DependencyProperty.Register("PopupValueTemplate", typeof(DataTemplate), typeof(Pointer), new PropertyMetadata(OnPopupValueTemplateChanged));

        /// <summary>
        /// Gets or sets the DataTemplate used to display the value of a pointer popup.
        /// </summary>
        public DataTemplate PopupValueTemplate
        {
            get { return (DataTemplate)GetValue(PopupValueTemplateProperty); }
            set { SetValue(PopupValueTemplateProperty, value); }
        }

        /// <summary>
        /// PopupValueTemplateProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its PopupValueTemplate.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnPopupValueTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnPopupValueTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        /// <summary>
        /// PopupValueTemplateProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnPopupValueTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }

        /// <summary>
        /// Identifies the EnableAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register(
            "EnableAnimation",
            typeof(bool),
            typeof(Pointer),
            new PropertyMetadata(true, OnEnableAnimationChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the pointer animates during render.
        /// </summary>
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        /// <summary>
        /// EnableAnimationProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its EnableAnimation.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// EnableAnimationProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnEnableAnimationChanged(bool oldValue, bool newValue)
        {
        }

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(Pointer),
            new PropertyMetadata(OnValueChanged));

        /// <summary>
        /// Gets or sets the value that represents the raw pointer value.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// ValueProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its Value.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }
        private PropertyAnimator animator;

        /// <summary>
        /// ValueProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnValueChanged(double oldValue, double newValue)
        {
            // The target is not clamped. ActualValue may end outside the scale, and BoundedValue
            // clamps it only when drawing.
            double toValue = newValue;
            double? fromValue = null;
            // Once the template is applied, scaleContext is dereferenced without a null check, so
            // it must be assigned before then.
            if (templateApplied)
            {
                Scale S = this.scaleContext.Scale;
                // An off-scale old value starts the animation at the nearest scale edge, so the
                // visible sweep starts from where the pointer was drawn. Example: on a 0..100
                // scale, going from 150 to 40 animates from 100. An in-range old value leaves
                // fromValue null.
                if (oldValue < S.Minimum)
                    fromValue = S.Minimum;
                else if (oldValue > S.Maximum)
                    fromValue = S.Maximum;
            }

            // Before the template is applied there is nothing to show, so the value is set at
            // once.
            if(AnimationEnabled && templateApplied)
            {
                animator.From = fromValue;
                animator.To = toValue;
                animator.TargetObject = this;
                animator.TargetProperty = "ActualValue";
                Animator.Animate(animator, new TimeSpan(0, 0, 0, 0, (int)animator.DesiredDurationMs));
                animator.To = null;
            }
            else
            {
                // Setting ActualValue directly raises OnActualValueChanged, which redraws.
                ActualValue = toValue;
            }
        }

        /// <summary>
        /// Identifies the ActualValue dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualValueProperty = DependencyProperty.Register(
            "ActualValue",
            typeof(double),
            typeof(Pointer),
            new PropertyMetadata(OnActualValueChanged));

        /// <summary>
        /// Gets the value of the pointer when calculated for rendering.
        /// </summary>
        public double ActualValue
        {
            get { return (double)GetValue(ActualValueProperty); }
            internal set { SetValue(ActualValueProperty, value); }
        }

        /// <summary>
        /// ActualValueProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its ActualValue.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnActualValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnActualValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// ActualValueProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnActualValueChanged(double oldValue, double newValue)
        {
            Draw();
        }

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(double),
            typeof(Pointer),
            new PropertyMetadata(1.0, OnSizeChanged));

        /// <summary>
        /// Gets or sets the "height" of the pointer.
        /// </summary>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// SizeProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its Size.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// SizeProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnSizeChanged(double oldValue, double newValue)
        {
            Draw();
        }

        #endregion Animatable Dependency Properties


        #region Pointer Value Calculations

        /// <summary>
        /// ActualValue clamped to the scale's range. Example: on a 0..100 scale, -5 gives 0 and 130
        /// gives 100. Before the template is applied it is returned unclamped.
        /// </summary>
        protected double BoundedValue
        {
            get
            {
                double value = ActualValue;
                if (templateApplied)
                {
                    Scale S = scaleContext.Scale;
                    if (value < S.Minimum)
                        value = S.Minimum;
                    else if (value > S.Maximum)
                        value = S.Maximum;
                }
                return value;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Called when an internal process or application calls the ApplyTemplate() method.
        /// Signals end of template-loading process.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The effective palette is resolved on the first template application only. Later
            // palette changes go through OnPaletteChanged.
            if (!onApplyTemplateRunOnce)
            {
                onApplyTemplateRunOnce = true;
                Palette.UpdateEffectivePalette(this);
            }

            base.OnApplyTemplate();
            // Set after base.OnApplyTemplate, so Draw calls made during the base call still return
            // early.
            templateApplied = true;
        }

        /// <summary>
        /// A new PointerContext is built on each access. It resolves the scale and gauge from the
        /// pointer's current ScaleContext when read.
        /// </summary>
        public PointerContext Context
        {
            get
            {
                return new PointerContext(this);
            }
        }

        internal ScaleContext ScaleContext
        {
            get
            {
                return this.scaleContext;
            }
            set
            {
                this.scaleContext = value;
            }
        }

        /// <summary>
        /// Without a scale context the range falls back to 0..100.
        /// </summary>
        internal double Minimum
        {
            get
            {
                if (ScaleContext != null)
                    return ScaleContext.Scale.Minimum;
                return 0.0;
            }
        }

        internal double Maximum
        {
            get
            {
                if (ScaleContext != null)
                    return ScaleContext.Scale.Maximum;
                return 100.0;
            }
        }

        /// <summary>
        /// Mouse events that arrive before the template is applied are ignored, both for the popup
        /// and for the gauge notification.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (!templateApplied)
                return;

            if (PopupsEnabled)
                ShowPopup(e.GetPosition(this));

            (scaleContext.Gauge as ScaledGauge).OnPointerEnter(this);
        }

        /// <summary>
        /// The popup follows the mouse only while ShowPopup has succeeded and HidePopup has not run
        /// since.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!templateApplied)
                return;

            base.OnMouseMove(e);
            MovePopup(e.GetPosition(this));
        }

        private void MovePopup(Point point)
        {
            if (!showingPopup || scaleContext == null)
                return;
            DashboardPopup popup = scaleContext.Gauge.Popup;
            if (popup != null)
                popup.Show(this, point);
        }

        private void ShowPopup(Point point)
        {
            if (scaleContext == null)
                return;
            DashboardPopup popup = scaleContext.Gauge.Popup;
            if (popup == null)
                return;
            // The templates and the context are assigned before Show, so the popup renders this
            // pointer's data and not that of the last pointer that used the shared gauge popup.
            popup.IndexTemplate = PopupIndexTemplate;
            popup.ValueTemplate = PopupValueTemplate;
            popup.Value = this.Context;
            popup.Show(this, point);
            // Set only after a popup was actually shown, so MovePopup does nothing when the gauge
            // has no popup.
            showingPopup = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (!templateApplied)
                return;

            base.OnMouseLeave(e);
            HidePopup();

            (this.ScaleContext.Gauge as ScaledGauge).OnPointerLeave(this);
        }

        private void HidePopup()
        {
            // Cleared first, so later mouse moves stop moving the popup even when there is no
            // scale context to hide it through.
            showingPopup = false;
            if (scaleContext == null)
                return;
            DashboardPopup popup = scaleContext.Gauge.Popup;
            if (popup != null)
                popup.Hide();
        }

        /// <summary>
        /// Handlers subscribed in the constructor. sender is this pointer, as the subscription is
        /// on the pointer's own events.
        /// </summary>
        protected void Pointer_MouseEnter(object sender, EventArgs e)
        {
            if (!templateApplied)
                return;

            (this.ScaleContext.Gauge as ScaledGauge).OnPointerEnter(sender as Pointer);
        }

        protected void Pointer_MouseLeave(object sender, EventArgs e)
        {
            if (!templateApplied)
                return;

            (this.ScaleContext.Gauge as ScaledGauge).OnPointerLeave(sender as Pointer);
        }
        #endregion


        #region Internal Methods

        /// <summary>
        /// Sets Foreground from the color stops at the bounded value. It does nothing before the
        /// template is applied or while there are no stops.
        /// </summary>
        internal virtual void Draw()
        {
            ColorStopCollection colorStops = ColorStops;
            if (!templateApplied || colorStops == null || colorStops.Count == 0)
                return;

            //  adjust the mapped color factor if relative is selected
            Scale scale = this.ScaleContext.Scale;
            double boundedValue = BoundedValue;
            // Relative mode maps the bounded value into 0..1. Example: on a 20..220 scale, 70
            // gives (70 - 20) / 200 = 0.25. Linear mode compares the bounded value itself with the
            // stop offsets, in scale units.
            if (colorStops.MappingMode == ColorStopMappingMode.Relative)
                boundedValue = (BoundedValue - scale.Minimum) / (scale.Maximum - scale.Minimum);
            // A new brush is assigned on each draw, which happens on every animation step of
            // ActualValue.
            this.Foreground = new SolidColorBrush(colorStops.GetColor(boundedValue));
        }

        #endregion Internal Methods


        #region IPalettizable Members

        /// <summary>
        /// Identifies the EffectivePalette dependency property.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty = DependencyProperty.Register(
            "EffectivePalette",
            typeof(Palette),
            typeof(Pointer),
            new PropertyMetadata(OnEffectivePaletteChanged));

        /// <summary>
        /// Gets the object that provides the colors for the pointer.
        /// </summary>
        public Palette EffectivePalette
        {
            get { return (Palette)GetValue(EffectivePaletteProperty); }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        /// <summary>
        /// EffectivePaletteProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its EffectivePalette.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// EffectivePaletteProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            // Stops without an explicit Color take their colors from this palette, which also
            // invalidates the collection's color cache.
            if (ColorStops != null)
            {
                ColorStops.Palette = newValue;
            }
            Draw();
        }

        /// <summary>
        /// Identifies the Palette dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(
            "Palette",
            typeof(Palette),
            typeof(Pointer),
            new PropertyMetadata(OnPaletteChanged));

        /// <summary>
        /// Gets or sets the object that provides the colors for the pointer.
        /// </summary>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        /// <summary>
        /// PaletteProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its Palette.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Pointer source = (Pointer)o;
            source.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// PaletteProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            // Recomputes the effective palette. When EffectivePalette changes as a result, its
            // handler passes the palette to the color stops and redraws.
            Palette.UpdateEffectivePalette(this);
        }

        #endregion IPalettizable Members
    }
}
