using System;
using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization;
using ComponentArt.Silverlight.DataVisualization.Gauges;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// A Thermometer control.
    /// </summary>
    public class Thermometer : Control, IGauge, IControl, IDisposable, IThemable, IPalettizable
    {
        /// <summary>
        /// Guards the one-time theme and palette setup in OnApplyTemplate, so re-applying the
        /// template (Loaded also calls ApplyTemplate) does not re-run it.
        /// </summary>
        private bool onApplyTemplateRunOnce;

        /// <summary>
        /// Instantiates a new Thermometer.
        /// </summary>
        public Thermometer()
        {
            // Points the control at its default style, which must supply the
            // "ThermometerLinearGauge" and the three "Thermometer...Pointer" parts looked up by
            // name below.
            this.DefaultStyleKey = typeof(Thermometer);

            // Loaded forces ApplyTemplate, so the template parts exist and are sized even if
            // nothing else has applied the template yet.
            this.Loaded += new RoutedEventHandler(Thermometer_Loaded);
            // Resizing only takes effect after the template has been applied; the handler checks
            // _templateApplied before touching template parts.
            this.SizeChanged += new SizeChangedEventHandler(Thermometer_SizeChanged);

            // Each instance gets its own collection, so ColorStops is never null after
            // construction. The assignment also runs OnColorStopsChanged; at that point
            // EffectivePalette is unset and templateGauge is null, so no pointer receives it yet.
            this.ColorStops = new ColorStopCollection();
        }

        #region Properties

        #region Modified since Beta2

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Thermometer), new System.Windows.PropertyMetadata((double)0, OnValueChanged));

        /// <summary>
        /// Gets or sets the current value of the Thermometer. When a Thermometer is created in code,
        /// its value is set to 0.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Relays the dependency property change to the instance handler. Silverlight raises it
        /// only when the new value differs from the old one.
        /// </summary>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Does nothing here. The value reaches the bar only through the template, and a change to
        /// Minimum, Maximum or Value is never validated or clamped by this class.
        /// </summary>
        private void OnValueChanged(double oldValue, double newValue)
        {
        }

        #endregion Public Modified since Beta2

        #region EnablePopups

        /// <summary>
        /// Identifies the EnablePopups dependency property.
        /// </summary>
        public static readonly DependencyProperty EnablePopupsProperty =
            DependencyProperty.Register("EnablePopups", typeof(bool), typeof(Thermometer), new System.Windows.PropertyMetadata((bool)false, OnEnablePopupsChanged));

        /// <summary>
        /// Gets or sets whether the control will show popup annotations for its pointers.
        /// </summary>
        public bool EnablePopups
        {
            get { return (bool)GetValue(EnablePopupsProperty); }
            set { SetValue(EnablePopupsProperty, value); }
        }

        private static void OnEnablePopupsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnablePopupsChanged(bool oldValue, bool newValue)
        {
        }

        #endregion EnablePopups

        #region EnableAnimation

        /// <summary>
        /// Identifies the EnableAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty =
            DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(Thermometer), new System.Windows.PropertyMetadata((bool)true, OnEnableAnimationChanged));

        /// <summary>
        /// Gets or sets whether the control will animate its pointers.
        /// </summary>
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnableAnimationChanged(bool oldValue, bool newValue)
        {
        }

        #endregion EnableAnimation

        #region BackgroundVisibility

        /// <summary>
        /// Identifies the BackgroundVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundVisibilityProperty =
            DependencyProperty.Register("BackgroundVisibility", typeof(Visibility), typeof(Thermometer), new System.Windows.PropertyMetadata(Visibility.Visible, OnBackgroundVisibilityChanged));

        /// <summary>
        /// Gets or sets the Visibility of the control's background element, used as the "backplane" of the control.
        /// </summary>
        public Visibility BackgroundVisibility
        {
            get { return (Visibility)GetValue(BackgroundVisibilityProperty); }
            set { SetValue(BackgroundVisibilityProperty, value); }
        }

        private static void OnBackgroundVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnBackgroundVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnBackgroundVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        #endregion BackgroundVisibility

        #region FrameVisibility

        /// <summary>
        /// Identifies the FrameVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty FrameVisibilityProperty =
            DependencyProperty.Register("FrameVisibility", typeof(Visibility), typeof(Thermometer), new System.Windows.PropertyMetadata(Visibility.Visible, OnFrameVisibilityChanged));

        /// <summary>
        /// Gets or sets the Visibility of the control's frame element, used to frame the inside of the Thermometer.
        /// </summary>
        public Visibility FrameVisibility
        {
            get { return (Visibility)GetValue(FrameVisibilityProperty); }
            set { SetValue(FrameVisibilityProperty, value); }
        }

        private static void OnFrameVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnFrameVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnFrameVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        #endregion FrameVisibility

        #region CoverVisibility

        /// <summary>
        /// Identifies the CoverVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty CoverVisibilityProperty =
            DependencyProperty.Register("CoverVisibility", typeof(Visibility), typeof(Thermometer), new System.Windows.PropertyMetadata(Visibility.Visible, OnCoverVisibilityChanged));

        /// <summary>
        /// Gets or sets the Visibility of the control's cover element, used to cover the Thermometer.
        /// </summary>
        public Visibility CoverVisibility
        {
            get { return (Visibility)GetValue(CoverVisibilityProperty); }
            set { SetValue(CoverVisibilityProperty, value); }
        }

        private static void OnCoverVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnCoverVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnCoverVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        #endregion CoverVisibility

        #region Minimum

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(Thermometer), new System.Windows.PropertyMetadata((double)0.0, OnMinimumChanged));

        /// <summary>
        /// Gets or sets the minimum value of the Thermometer.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Does nothing here. Nothing in this class checks that Minimum stays below Maximum.
        /// </summary>
        private void OnMinimumChanged(double oldValue, double newValue)
        {
        }

        #endregion Minimum

        #region Maximum

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(Thermometer), new System.Windows.PropertyMetadata((double)100.0, OnMaximumChanged));

        /// <summary>
        /// Gets or sets the maximum value of the Thermometer.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Does nothing here. With the defaults, the range runs from 0 to 100.
        /// </summary>
        private void OnMaximumChanged(double oldValue, double newValue)
        {
        }

        #endregion Maximum

        #region ColorStops

        /// <summary>
        /// Identifies the ColorStops dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty =
            DependencyProperty.Register("ColorStops", typeof(ColorStopCollection), typeof(Thermometer), new System.Windows.PropertyMetadata(OnColorStopsChanged));

        /// <summary>
        /// Gets or sets the ColorStops used by the control's ColorPointer element.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get
            {
                return (ColorStopCollection)GetValue(ColorStopsProperty);
            }
            set { SetValue(ColorStopsProperty, value); }
        }

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        /// <summary>
        /// A new collection takes the current effective palette before it is handed to the
        /// pointers, so stop colours that come from the palette resolve right away. A null
        /// collection is still passed on and clears ColorStops on every pointer.
        /// </summary>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            if (newValue != null)
                newValue.Palette = this.EffectivePalette;
            SetPointerColorStops(newValue);
        }
        #endregion ColorStops

        #endregion Properties

        #region ControlWidth

        /// <summary>
        /// Gets the ControlWidth used to denote the width of the control (whether it was set or was actual).
        /// </summary>
        private double ControlWidth
        {
            get
            {
                // Width is NaN when it is not set explicitly (Auto). In that case ActualWidth is
                // used, which is 0 before the first layout pass.
                return (!double.IsNaN(this.Width)) ? this.Width : this.ActualWidth;
            }
        }

        #endregion ControlWidth

        #region ControlHeight

        /// <summary>
        /// Gets the ControlHeight used to denote the height of the control (whether it was set or was actual).
        /// </summary>
        private double ControlHeight
        {
            get
            {
                // Same rule as ControlWidth: an explicit Height wins, otherwise ActualHeight is
                // used.
                return (!double.IsNaN(this.Height)) ? this.Height : this.ActualHeight;
            }
        }

        #endregion ControlHeight

        #region Event Handlers

        private bool _templateApplied = false;
        private LinearGauge templateGauge;
        /// <summary>
        /// Is called when the user (or code) calls ApplyTemplate().
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The theme and palette are resolved once, before base.OnApplyTemplate, so the
            // template parts are built against the resolved theme. Later changes go through the
            // Theme, ThemeVariant and Palette change handlers instead.
            if (!this.onApplyTemplateRunOnce)
            {
                this.onApplyTemplateRunOnce = true;
                Theming.UpdateTheme(this);
                Palette.UpdateEffectivePalette(this);
            }
            base.OnApplyTemplate();
            
            // Runs on every template application, not only the first.
            Licensing.VerifyLicense(this);

            // Stays null if the template has no LinearGauge with this name; every later use checks
            // for null first.
            this.templateGauge = this.GetTemplateChild("ThermometerLinearGauge") as LinearGauge;

            // ColorStops may have been set before the template existed, when templateGauge was
            // still null, so they are pushed to the pointers now. An empty collection is skipped,
            // which leaves the template's own pointer ColorStops in place.
            if (this.ColorStops != null && this.ColorStops.Count > 0)
                this.SetPointerColorStops(this.ColorStops);

            // Sizes the bar pointers right away, because SizeChanged is ignored until
            // _templateApplied is set on the next line.
            this.ResizeControlInternals();
            this._templateApplied = true;
        }

        /// <summary>
        /// Every pointer on the main scale gets the same collection instance, so a later edit to it
        /// is seen by all of them. If the template is missing, nothing happens.
        /// </summary>
        private void SetPointerColorStops(ColorStopCollection colorStops)
        {
            if (this.templateGauge != null)
            {
                foreach (Pointer p in this.templateGauge.MainScale.Pointers)
                {
                    p.ColorStops = colorStops;
                }
            }
        }

        /// <summary>
        /// Called when the Thermometer is Loaded.
        /// </summary>
        private void Thermometer_Loaded(object sender, RoutedEventArgs e)
        {
            this.ApplyTemplate();
        }

        /// <summary>
        /// Called when the Thermometer is resized.
        /// </summary>
        private void Thermometer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Before the template is applied, GetTemplateChild would find nothing, so the resize
            // is skipped.
            if (this._templateApplied)
                this.ResizeControlInternals();
        }

        /// <summary>
        /// Performs changes on the internals to represent new sizing.
        /// </summary>
        private void ResizeControlInternals()
        {
            //Force the ColorPointer to grow/shrink (arbitrarily, by half the size of the Thermometer) to make the bulb round.
            if (this.ControlWidth > 0 && this.ControlHeight > 0)
            {
                // Each missing part is skipped on its own, so a template may leave out any of the
                // three pointers.
                LinearBarPointer colorPointer = this.GetTemplateChild("ThermometerColorPointer") as LinearBarPointer;
                LinearBarPointer shadePointer = this.GetTemplateChild("ThermometerShadePointer") as LinearBarPointer;
                LinearBarPointer highlightPointer = this.GetTemplateChild("ThermometerHighlightPointer") as LinearBarPointer;

                // The pointer size is half the control width. Example: width 40 gives a colour bar
                // of 16 and shade and highlight bars of 18. The colour bar is 2 narrower than the
                // other two, so it sits inside them. Height only has to be positive; it does not
                // affect the size.
                if (colorPointer != null) { colorPointer.Size = (this.ControlWidth / 2.0) - 4; }
                if (shadePointer != null) { shadePointer.Size = (this.ControlWidth / 2.0) - 2; }
                if (highlightPointer != null) { highlightPointer.Size = (this.ControlWidth / 2.0) - 2; }
            }
        }

        #endregion Event Handlers

        #region IDisposable Members

        /// <summary>
        /// Release references to objects that are no longer in use.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion IDisposable Members

        #region Palette and Theme Support

        #region EffectivePalette

        /// <summary>
        /// Identifies the EffectivePalette dependency property.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(Thermometer), new System.Windows.PropertyMetadata(OnEffectivePaletteChanged));

        /// <summary>
        /// Gets or sets the value of the effective Palette.
        /// </summary>
        public Palette EffectivePalette
        {
            get { return (Palette)GetValue(EffectivePaletteProperty); }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }
        // Internal "on changed" behavior.
        private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            if (this.ColorStops != null)
                this.ColorStops.Palette = newValue;
            this.UpdateLayout();
        }
        #endregion EffectivePalette

        #region Palette

        /// <summary>
        /// Identifies the Palette dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(Palette), typeof(Thermometer), new System.Windows.PropertyMetadata(OnPaletteChanged));

        /// <summary>
        /// Gets or sets the Palette for the control.
        /// </summary>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }
        // Internal "on changed" behavior.
        private void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            Palette.UpdateEffectivePalette(this);
        }
        #endregion Palette

        #region Theme

        /// <summary>
        /// Identifies the Theme dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(string), typeof(Thermometer), new System.Windows.PropertyMetadata(OnThemeChanged));

        /// <summary>
        /// Gets or sets the Theme (using the ApplyTheme method) for the object.
        /// </summary>
        public string Theme
        {
            get { return (string)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnThemeChanged((string)e.OldValue, (string)e.NewValue);
        }
        // Internal "on changed" behavior.
        private void OnThemeChanged(string oldValue, string newValue)
        {
            Theming.UpdateTheme(this);
        }
        #endregion Theme

        #region ThemeVariant

        /// <summary>
        /// Identifies the ThemeVariant dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeVariantProperty =
            DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(Thermometer), new System.Windows.PropertyMetadata(OnThemeVariantChanged));

        /// <summary>
        /// Gets or sets the ThemeVariant for the control.
        /// </summary>
        public ThemeVariant? ThemeVariant
        {
            get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
            set { SetValue(ThemeVariantProperty, value); }
        }

        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Thermometer t = (Thermometer)o;
            t.OnThemeVariantChanged((ThemeVariant?)e.OldValue, (ThemeVariant?)e.NewValue);
        }
        // Internal "on changed" behavior.
        private void OnThemeVariantChanged(ThemeVariant? oldValue, ThemeVariant? newValue)
        {
            Theming.UpdateTheme(this);
        }
        #endregion ThemeVariant

        #endregion Palette and Theme Support
    }
}
