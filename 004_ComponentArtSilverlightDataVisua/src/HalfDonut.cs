/*
 * Implements a half-donut gauge control whose fill is driven by a Value between Minimum and
 * Maximum, with all settings exposed as dependency properties so styles, templates and bindings
 * can set them. Value, Minimum and Maximum share one change callback, which recomputes Percentage
 * as a fraction of the range. Palette changes go through Palette.UpdateEffectivePalette; a
 * resulting change to EffectivePalette is handed to the ColorStops collection and followed by a
 * layout pass. Theme and ThemeVariant changes rerun Theming.UpdateTheme. On first load the control
 * forces its template and drops an empty ColorStops local value, and most other properties only
 * store values.
 */
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Implements the gauge, theme and palette interfaces. IDisposable is met by an empty Dispose,
    /// so disposing a HalfDonut releases nothing in this class.
    /// </summary>
    public class HalfDonut : Control, IGauge, IControl, IDisposable, IThemable, IPalettizable
    {
        private FrameworkElement percentageLabel;
        private bool templateApplied;
        /// <summary>
        /// Keeps the theme and palette setup in OnApplyTemplate to the first call, so a template
        /// applied again later does not repeat it. Nothing resets this flag once it is set.
        /// </summary>
        private bool onApplyTemplateRunOnce;

        /// <summary>
        /// Subscribes a Loaded handler that removes itself after one run, and gives each instance
        /// its own ColorStops collection as a local value.
        /// </summary>
        public HalfDonut()
        {
            // Makes the framework look up the style keyed by HalfDonut, which supplies the
            // template that OnApplyTemplate later works with.
            this.DefaultStyleKey = typeof(HalfDonut);
            this.Loaded += this_Loaded;
            // This assignment goes through SetValue, so OnColorStopsChanged fires at once and the
            // collection receives whatever EffectivePalette holds during construction. Later
            // palette changes reach it through OnEffectivePaletteChanged. A collection created
            // here is not shared between instances, as a single metadata default object would be.
            this.ColorStops = new ColorStopCollection();
        }

        /// <summary>
        /// The raw reading, stored as given with no clamping to the range. Every change recomputes
        /// Percentage through OnValueChanged.
        /// </summary>
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Defaults to 0. Property-changed callbacks fire only when the stored value actually
        /// differs, so assigning the same number again does not recompute Percentage.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(HalfDonut), new PropertyMetadata((double)0.0, OnValueChanged));

        /// <summary>
        /// The static entry point that PropertyMetadata requires. It is also registered for
        /// MinimumProperty and MaximumProperty, so all three properties reach the same instance
        /// handler. The cast relies on the property being set on a HalfDonut.
        /// </summary>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Ignores both arguments and reads Value, Minimum and Maximum afresh, which is why one
        /// handler can serve three different properties.
        /// </summary>
        private void OnValueChanged(double oldValue, double newValue)
        {
            // Runs after each single property change. Moving the range from 0–100 to 200–300 with
            // Value 250 therefore passes through a half-updated state: setting Minimum 200 first
            // gives (250-200)/(100-200) = -0.5, and then setting Maximum 300 gives 0.5.
            this.UpdatePercentageProperty();
        }

        public bool EnablePopups
        {
            get
            {
                return (bool)GetValue(EnablePopupsProperty);
            }
            set
            {
                SetValue(EnablePopupsProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false. Its instance change handler has an empty body, so toggling this
        /// property does no work in this class. The stored value is there for anything that reads
        /// or binds to it.
        /// </summary>
        public static readonly DependencyProperty EnablePopupsProperty =
            DependencyProperty.Register("EnablePopups", typeof(bool), typeof(HalfDonut), new PropertyMetadata(false, OnEnablePopupsChanged));

        private static void OnEnablePopupsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnablePopupsChanged(bool oldValue, bool newValue)
        {
        }

        public bool EnableAnimation
        {
            get
            {
                return (bool)GetValue(EnableAnimationProperty);
            }
            set
            {
                SetValue(EnableAnimationProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true. As with EnablePopups, the change handler below performs no action
        /// here.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty =
            DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(HalfDonut), new PropertyMetadata(true, OnEnableAnimationChanged));

        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnableAnimationChanged(bool oldValue, bool newValue)
        {
        }

        public Visibility BackgroundVisibility
        {
            get
            {
                return (Visibility)GetValue(BackgroundVisibilityProperty);
            }
            set
            {
                SetValue(BackgroundVisibilityProperty, value);
            }
        }

        /// <summary>
        /// BackgroundVisibility, FrameVisibility and CoverVisibility all default to Visible and
        /// have empty change handlers. They take effect only where something else reads the stored
        /// value.
        /// </summary>
        public static readonly DependencyProperty BackgroundVisibilityProperty =
            DependencyProperty.Register("BackgroundVisibility", typeof(Visibility), typeof(HalfDonut), new PropertyMetadata(Visibility.Visible, OnBackgroundVisibilityChanged));

        private static void OnBackgroundVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnBackgroundVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnBackgroundVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        public Visibility FrameVisibility
        {
            get
            {
                return (Visibility)GetValue(FrameVisibilityProperty);
            }
            set
            {
                SetValue(FrameVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty FrameVisibilityProperty =
            DependencyProperty.Register("FrameVisibility", typeof(Visibility), typeof(HalfDonut), new PropertyMetadata(Visibility.Visible, OnFrameVisibilityChanged));

        private static void OnFrameVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnFrameVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnFrameVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        public Visibility CoverVisibility
        {
            get
            {
                return (Visibility)GetValue(CoverVisibilityProperty);
            }
            set
            {
                SetValue(CoverVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty CoverVisibilityProperty =
            DependencyProperty.Register("CoverVisibility", typeof(Visibility), typeof(HalfDonut), new PropertyMetadata(Visibility.Visible, OnCoverVisibilityChanged));

        private static void OnCoverVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnCoverVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnCoverVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        /// <summary>
        /// A fraction of the range, not a number out of 100: Value 25 with Minimum 0 and Maximum
        /// 100 gives 0.25. Within this class's API only UpdatePercentageProperty writes it, through
        /// the private setter.
        /// </summary>
        public double Percentage
        {
            get
            {
                return (double)GetValue(PercentageProperty);
            }
            private set
            {
                SetValue(PercentageProperty, value);
            }
        }

        /// <summary>
        /// Registered with a callback and no default value in the metadata. Its instance handler is
        /// empty, so a new Percentage is not acted on here.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage", typeof(double), typeof(HalfDonut), new PropertyMetadata(OnPercentageChanged));

        private static void OnPercentageChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnPercentageChanged(double oldValue, double newValue)
        {
        }

        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Shares OnValueChanged with Value, so moving either end of the range recomputes
        /// Percentage. An inverted range still divides: Minimum 100, Maximum 0 and Value 25 give
        /// (25-100)/(0-100) = 0.75.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(HalfDonut), new PropertyMetadata((double)0.0, OnValueChanged));

        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Defaults to 100, which together with Minimum's default of 0 gives a 0–100 range when
        /// nothing is set.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(HalfDonut), new PropertyMetadata((double)100.0, OnValueChanged));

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

        /// <summary>
        /// The metadata has no default value. Once the local value is cleared, the property reads
        /// from a style setter if there is one, and otherwise from that empty default.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty =
            DependencyProperty.Register("ColorStops", typeof(ColorStopCollection), typeof(HalfDonut), new PropertyMetadata(OnColorStopsChanged));

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        /// <summary>
        /// Gives a newly assigned collection the control's current EffectivePalette so it starts in
        /// step with the control. A null collection, such as one left after ClearValue in
        /// this_Loaded, is skipped.
        /// </summary>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            if (newValue != null)
            {
                newValue.Palette = this.EffectivePalette;
            }
        }

        public Visibility ValueLabelVisibility
        {
            get
            {
                return (Visibility)GetValue(ValueLabelVisibilityProperty);
            }
            set
            {
                SetValue(ValueLabelVisibilityProperty, value);
            }
        }

        /// <summary>
        /// The ValueLabel group defaults to Visible, size 11 and the Portable User Interface
        /// family, with no default for style, weight and brush. None of its change handlers do any
        /// work.
        /// </summary>
        public static readonly DependencyProperty ValueLabelVisibilityProperty =
            DependencyProperty.Register("ValueLabelVisibility", typeof(Visibility), typeof(HalfDonut), new PropertyMetadata(Visibility.Visible, OnValueLabelVisibilityChanged));

        private static void OnValueLabelVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueLabelVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnValueLabelVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        public double ValueLabelFontSize
        {
            get
            {
                return (double)GetValue(ValueLabelFontSizeProperty);
            }
            set
            {
                SetValue(ValueLabelFontSizeProperty, value);
            }
        }

        public static readonly DependencyProperty ValueLabelFontSizeProperty =
            DependencyProperty.Register("ValueLabelFontSize", typeof(double), typeof(HalfDonut), new PropertyMetadata((double)11.0, OnValueLabelFontSizeChanged));

        private static void OnValueLabelFontSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueLabelFontSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnValueLabelFontSizeChanged(double oldValue, double newValue)
        {
        }

        public FontFamily ValueLabelFontFamily
        {
            get
            {
                return (FontFamily)GetValue(ValueLabelFontFamilyProperty);
            }
            set
            {
                SetValue(ValueLabelFontFamilyProperty, value);
            }
        }

        /// <summary>
        /// The default FontFamily is created once, when the static field initializes. Every
        /// HalfDonut that keeps the default therefore shares that single instance.
        /// </summary>
        public static readonly DependencyProperty ValueLabelFontFamilyProperty =
            DependencyProperty.Register("ValueLabelFontFamily", typeof(FontFamily), typeof(HalfDonut), new PropertyMetadata(new FontFamily("Portable User Interface"), OnValueLabelFontFamilyChanged));

        private static void OnValueLabelFontFamilyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueLabelFontFamilyChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue);
        }

        private void OnValueLabelFontFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
        }

        public FontStyle ValueLabelFontStyle
        {
            get
            {
                return (FontStyle)GetValue(ValueLabelFontStyleProperty);
            }
            set
            {
                SetValue(ValueLabelFontStyleProperty, value);
            }
        }

        public static readonly DependencyProperty ValueLabelFontStyleProperty =
            DependencyProperty.Register("ValueLabelFontStyle", typeof(FontStyle), typeof(HalfDonut), new PropertyMetadata(OnValueLabelFontStyleChanged));

        private static void OnValueLabelFontStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueLabelFontStyleChanged((FontStyle)e.OldValue, (FontStyle)e.NewValue);
        }

        private void OnValueLabelFontStyleChanged(FontStyle oldValue, FontStyle newValue)
        {
        }

        public FontWeight ValueLabelFontWeight
        {
            get
            {
                return (FontWeight)GetValue(ValueLabelFontWeightProperty);
            }
            set
            {
                SetValue(ValueLabelFontWeightProperty, value);
            }
        }

        public static readonly DependencyProperty ValueLabelFontWeightProperty =
            DependencyProperty.Register("ValueLabelFontWeight", typeof(FontWeight), typeof(HalfDonut), new PropertyMetadata(OnValueLabelFontWeightChanged));

        private static void OnValueLabelFontWeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueLabelFontWeightChanged((FontWeight)e.OldValue, (FontWeight)e.NewValue);
        }

        private void OnValueLabelFontWeightChanged(FontWeight oldValue, FontWeight newValue)
        {
        }

        public Brush ValueLabelFontBrush
        {
            get
            {
                return (Brush)GetValue(ValueLabelFontBrushProperty);
            }
            set
            {
                SetValue(ValueLabelFontBrushProperty, value);
            }
        }

        public static readonly DependencyProperty ValueLabelFontBrushProperty =
            DependencyProperty.Register("ValueLabelFontBrush", typeof(Brush), typeof(HalfDonut), new PropertyMetadata(OnValueLabelFontBrushChanged));

        private static void OnValueLabelFontBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnValueLabelFontBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnValueLabelFontBrushChanged(Brush oldValue, Brush newValue)
        {
        }

        public Visibility PercentageLabelVisibility
        {
            get
            {
                return (Visibility)GetValue(PercentageLabelVisibilityProperty);
            }
            set
            {
                SetValue(PercentageLabelVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the ValueLabel group for the percentage text, with the same defaults and the
        /// same empty change handlers.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelVisibilityProperty =
            DependencyProperty.Register("PercentageLabelVisibility", typeof(Visibility), typeof(HalfDonut), new PropertyMetadata(Visibility.Visible, OnPercentageLabelVisibilityChanged));

        private static void OnPercentageLabelVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageLabelVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnPercentageLabelVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        public double PercentageLabelFontSize
        {
            get
            {
                return (double)GetValue(PercentageLabelFontSizeProperty);
            }
            set
            {
                SetValue(PercentageLabelFontSizeProperty, value);
            }
        }

        public static readonly DependencyProperty PercentageLabelFontSizeProperty =
            DependencyProperty.Register("PercentageLabelFontSize", typeof(double), typeof(HalfDonut), new PropertyMetadata((double)11.0, OnPercentageLabelFontSizeChanged));

        private static void OnPercentageLabelFontSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageLabelFontSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnPercentageLabelFontSizeChanged(double oldValue, double newValue)
        {
        }

        public FontFamily PercentageLabelFontFamily
        {
            get
            {
                return (FontFamily)GetValue(PercentageLabelFontFamilyProperty);
            }
            set
            {
                SetValue(PercentageLabelFontFamilyProperty, value);
            }
        }

        /// <summary>
        /// As with the value label, this default FontFamily is one instance shared by every control
        /// that does not override it.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelFontFamilyProperty =
            DependencyProperty.Register("PercentageLabelFontFamily", typeof(FontFamily), typeof(HalfDonut), new PropertyMetadata(new FontFamily("Portable User Interface"), OnPercentageLabelFontFamilyChanged));

        private static void OnPercentageLabelFontFamilyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageLabelFontFamilyChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue);
        }

        private void OnPercentageLabelFontFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
        }

        public FontStyle PercentageLabelFontStyle
        {
            get
            {
                return (FontStyle)GetValue(PercentageLabelFontStyleProperty);
            }
            set
            {
                SetValue(PercentageLabelFontStyleProperty, value);
            }
        }

        public static readonly DependencyProperty PercentageLabelFontStyleProperty =
            DependencyProperty.Register("PercentageLabelFontStyle", typeof(FontStyle), typeof(HalfDonut), new PropertyMetadata(OnPercentageLabelFontStyleChanged));

        private static void OnPercentageLabelFontStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageLabelFontStyleChanged((FontStyle)e.OldValue, (FontStyle)e.NewValue);
        }

        private void OnPercentageLabelFontStyleChanged(FontStyle oldValue, FontStyle newValue)
        {
        }

        public FontWeight PercentageLabelFontWeight
        {
            get
            {
                return (FontWeight)GetValue(PercentageLabelFontWeightProperty);
            }
            set
            {
                SetValue(PercentageLabelFontWeightProperty, value);
            }
        }

        public static readonly DependencyProperty PercentageLabelFontWeightProperty =
            DependencyProperty.Register("PercentageLabelFontWeight", typeof(FontWeight), typeof(HalfDonut), new PropertyMetadata(OnPercentageLabelFontWeightChanged));

        private static void OnPercentageLabelFontWeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageLabelFontWeightChanged((FontWeight)e.OldValue, (FontWeight)e.NewValue);
        }

        private void OnPercentageLabelFontWeightChanged(FontWeight oldValue, FontWeight newValue)
        {
        }

        public Brush PercentageLabelFontBrush
        {
            get
            {
                return (Brush)GetValue(PercentageLabelFontBrushProperty);
            }
            set
            {
                SetValue(PercentageLabelFontBrushProperty, value);
            }
        }

        public static readonly DependencyProperty PercentageLabelFontBrushProperty =
            DependencyProperty.Register("PercentageLabelFontBrush", typeof(Brush), typeof(HalfDonut), new PropertyMetadata(OnPercentageLabelFontBrushChanged));

        private static void OnPercentageLabelFontBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPercentageLabelFontBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnPercentageLabelFontBrushChanged(Brush oldValue, Brush newValue)
        {
        }

        /// <summary>
        /// Theming.UpdateTheme and Palette.UpdateEffectivePalette run only on the first call, and
        /// before the base template logic. License verification and setting templateApplied happen
        /// on every call.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (!this.onApplyTemplateRunOnce)
            {
                this.onApplyTemplateRunOnce = true;
                Theming.UpdateTheme(this);
                Palette.UpdateEffectivePalette(this);
            }

            base.OnApplyTemplate();
            Licensing.VerifyLicense(this);
            this.templateApplied = true;
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so a control that is unloaded and loaded again does not redo the
            // template and ColorStops steps.
            this.Loaded -= this_Loaded;
            // Forces the template to be applied if it has not been yet, which brings in
            // OnApplyTemplate's one-time theme and palette setup before the ColorStops check
            // below.
            this.ApplyTemplate();
            // An empty collection, whether the constructor's or one assigned empty, has its local
            // value cleared. A local value outranks style setters, so clearing it lets a
            // ColorStops value from a style take effect. If no style supplies one,
            // OnColorStopsChanged receives null.
            if (this.ColorStops != null && this.ColorStops.Count == 0)
            {
                this.ClearValue(ColorStopsProperty);
            }
        }

        private void UpdatePercentageProperty()
        {
            // Equal Minimum and Maximum would divide by zero and give Infinity or NaN, so that
            // case yields 0. Otherwise the result is unclamped: with a range of 0 to 100, Value
            // 150 gives 1.5 and Value -10 gives -0.1.
            this.Percentage = this.Maximum == this.Minimum ? 0 : (this.Value - this.Minimum) / (this.Maximum - this.Minimum);
        }

        /// <summary>
        /// Empty, so nothing is released. The Loaded subscription is removed by this_Loaded itself,
        /// not here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Setting a different theme string reruns Theming.UpdateTheme through OnThemeChanged. The
        /// handler ignores the old and new strings and works from the control as a whole.
        /// </summary>
        public string Theme
        {
            get
            {
                return (string)GetValue(ThemeProperty);
            }
            set
            {
                SetValue(ThemeProperty, value);
            }
        }

        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(string), typeof(HalfDonut), new PropertyMetadata(OnThemeChanged));

        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnThemeChanged((string)e.OldValue, (string)e.NewValue);
        }

        private void OnThemeChanged(string oldValue, string newValue)
        {
            Theming.UpdateTheme(this);
        }

        /// <summary>
        /// Nullable, so it can be left unset. Any change, including to or from null, reruns
        /// Theming.UpdateTheme in the same way Theme does.
        /// </summary>
        public ThemeVariant? ThemeVariant
        {
            get
            {
                return (ThemeVariant?)GetValue(ThemeVariantProperty);
            }
            set
            {
                SetValue(ThemeVariantProperty, value);
            }
        }

        public static readonly DependencyProperty ThemeVariantProperty =
            DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(HalfDonut), new PropertyMetadata(OnThemeVariantChanged));

        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnThemeVariantChanged((ThemeVariant?)e.OldValue, (ThemeVariant?)e.NewValue);
        }

        private void OnThemeVariantChanged(ThemeVariant? oldValue, ThemeVariant? newValue)
        {
            Theming.UpdateTheme(this);
        }

        /// <summary>
        /// The palette actually applied. It is publicly settable, and each change is pushed into
        /// ColorStops and followed by UpdateLayout.
        /// </summary>
        public Palette EffectivePalette
        {
            get
            {
                return (Palette)GetValue(EffectivePaletteProperty);
            }
            set
            {
                SetValue(EffectivePaletteProperty, value);
            }
        }

        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(HalfDonut), new PropertyMetadata(OnEffectivePaletteChanged));

        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            // ColorStops can be null after this_Loaded clears an empty collection and no style
            // supplies one, hence the check.
            if (this.ColorStops != null)
            {
                this.ColorStops.Palette = newValue;
            }

            // UpdateLayout forces a synchronous measure and arrange pass now instead of waiting
            // for the next layout cycle.
            this.UpdateLayout();
        }

        /// <summary>
        /// The palette chosen from outside. It does not feed ColorStops directly: it goes through
        /// Palette.UpdateEffectivePalette, and only a resulting change to EffectivePalette reaches
        /// ColorStops.
        /// </summary>
        public Palette Palette
        {
            get
            {
                return (Palette)GetValue(PaletteProperty);
            }
            set
            {
                SetValue(PaletteProperty, value);
            }
        }

        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(Palette), typeof(HalfDonut), new PropertyMetadata(OnPaletteChanged));

        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (HalfDonut)o;
            control.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        private void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            // Runs on every change of Palette, including before the template is applied.
            // OnApplyTemplate calls the same method once more on its first run.
            Palette.UpdateEffectivePalette(this);
        }
    }
}
