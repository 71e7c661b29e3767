/*
 * A gauge indicator control that shows either a coloured sphere or an image, chosen by where Value
 * falls among its colour and image stops. Property-change callbacks for Value, ImageStops,
 * ColorStops and EffectivePalette all lead to Draw, which does nothing until OnApplyTemplate has
 * set templateApplied. Draw sets Foreground from ColorStops, then either shows the template's
 * image container with an image picked from ImageStops or shows the sphere canvas scaled to the
 * control's size. Palette changes go through Palette.UpdateEffectivePalette, and EffectivePalette
 * is pushed into ColorStops. Minimum and Maximum have no callback, so a new range is only used at
 * the next redraw caused by something else.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class Indicator : Control, IControl, IDisposable, IThemable, IPalettizable
    {
        #region Construct

        /// <summary>
        /// Sets the style key to this type so the default template is found by type, and subscribes
        /// a one-time Loaded handler.
        /// </summary>
        public Indicator()
        {
            DefaultStyleKey = typeof(Indicator);

            // This is a hack to fix the continued falure of template column properties to be reset
            // to null after we use LocalValueEnumerator to clear local properties. This falls to after/before template bindings.
            // Without this, the controls would fail after about the 300th invokation.
            Loaded += new RoutedEventHandler(Indicator_Loaded);

            // Each instance gets its own collections as local values; the ColorStops registration
            // has no default value. Setting ColorStops here runs OnColorStopsChanged, but its Draw
            // returns at once because no template has been applied yet.
            ColorStops = new ColorStopCollection();
            ImageStops = new ImageStopCollection();
        }

        #endregion

        #region Loading, Measuring
        /// <summary>
        /// Runs once per instance because it unsubscribes itself first. If ColorStops is still
        /// empty, it drops the local value so a style can supply one. If that leaves null, it puts
        /// back an empty collection, because Draw reads ColorStops.Count without a null check.
        /// </summary>
        private void Indicator_Loaded(object sender, RoutedEventArgs e)
        {
            // This is a hack to fix the continued falure of template column properties to be reset
            // to null after we use LocalValueEnumerator to clear local properties. This falls to after/before template bindings.
            // Without this, the controls would fail after about the 300th invokation.
            Loaded -= Indicator_Loaded;
            if (ColorStops.Count == 0)
            {
                // With no style value, ClearValue makes ColorStops fall back to the registered
                // default, which is null; the next check covers that case.
                ClearValue(ColorStopsProperty);
            }
            if (ColorStops == null)
            {
                SetValue(ColorStopsProperty, new ColorStopCollection());
            }

            // Forces the template to be applied now if it isn't yet; OnApplyTemplate then performs
            // the first real Draw.
            ApplyTemplate();
        }

        /// <summary>
        /// An explicit Width wins; if Width is NaN (unset), the laid-out ActualWidth is used, e.g.
        /// Width NaN and ActualWidth 120 gives 120. Draw uses this value to scale the sphere.
        /// </summary>
        internal double ControlWidth
        {
            get
            {
                if (!Double.IsNaN(Width))
                { return Width; }

                return ActualWidth;
            }
        }

        internal double ControlHeight
        {
            get
            {
                if (!Double.IsNaN(Height))
                { return Height; }

                return ActualHeight;
            }
        }
        #endregion

        #region Properties
        public double Value
        {
            set { SetValue(ValueProperty, value); }
            get { return (double)GetValue(ValueProperty); }
        }
        /// <summary>
        /// No default is given, so Value starts at 0.0; every change triggers a redraw through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Indicator), new PropertyMetadata(OnPropertyChanged));
        
        public double Minimum
        {
            set { SetValue(MinimumProperty, value); }
            get { return (double)GetValue(MinimumProperty); }
        }
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(Indicator), new PropertyMetadata(0.0, null));

        public double Maximum
        {
            set { SetValue(MaximumProperty, value); }
            get { return (double)GetValue(MaximumProperty); }
        }
        /// <summary>
        /// Minimum defaults to 0 and Maximum to 100; Draw uses them only for Relative mapping.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(Indicator), new PropertyMetadata(100.0, null));



        public ColorStopCollection ColorStops
        {
            set { SetValue(ColorStopsProperty, value); }
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
        }
        public static readonly DependencyProperty ColorStopsProperty = DependencyProperty.Register("ColorStops", typeof(ColorStopCollection), typeof(Indicator), new PropertyMetadata(OnColorStopsChanged));
        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)o;
            indicator.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }
        /// <summary>
        /// Only the new collection is touched: it receives the current effective palette before the
        /// redraw, so its colours follow the palette in use.
        /// </summary>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            if (newValue != null)
            {
                newValue.Palette = EffectivePalette;
                // Nothing is drawn for a null collection, such as Indicator_Loaded leaves for a moment.
                Draw();
            }
        }



        public ImageStopCollection ImageStops
        {
            set { SetValue(ImageStopsProperty, value); }
            get { return (ImageStopCollection)GetValue(ImageStopsProperty); }
        }
        /// <summary>
        /// ImageStops shares the generic redraw callback; unlike ColorStops, no palette is assigned
        /// to it.
        /// </summary>
        public static readonly DependencyProperty ImageStopsProperty = DependencyProperty.Register("ImageStops", typeof(ImageStopCollection), typeof(Indicator), new PropertyMetadata(OnPropertyChanged));



        #endregion

        #region Methods
        private FrameworkElement layoutRoot;

        /// <summary>
        /// Gate for Draw: template parts are looked up by name, so nothing may be drawn before the
        /// template exists.
        /// </summary>
        bool templateApplied;
        /// <summary>
        /// Makes the theme and effective-palette setup happen only on the first template
        /// application, not on later re-templating.
        /// </summary>
        bool onApplyTemplateRunOnce = false;

        /// <summary>
        /// Theme and palette are resolved before drawing so the first Draw already sees the
        /// EffectivePalette. templateApplied is set just before Draw, because Draw returns early
        /// while it is false.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (!onApplyTemplateRunOnce)
            {
                onApplyTemplateRunOnce = true;
                Theming.UpdateTheme(this);
                Palette.UpdateEffectivePalette(this);
            }

            base.OnApplyTemplate();
            Licensing.VerifyLicense(this);
            layoutRoot = GetTemplateChild("LayoutRoot") as FrameworkElement;
            templateApplied = true;
            Draw();
        }

        /// <summary>
        /// When both Width and Height are set, exactly that size is requested; if either is NaN,
        /// the whole available size is taken. For example, Width 50 and Height NaN gives
        /// availableSize. Child elements are not measured here.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (!(Double.IsNaN(Width) || Double.IsNaN(Height)))
            {
                return new Size(Width, Height);
            }
            else
            {
                return availableSize;
            }
        }
        /// <summary>
        /// Shared by Value and ImageStops; any change repaints the indicator.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var d2 = d as Indicator;
            if (d2 != null)
            {
                d2.Draw();
            }
        }

        private void Draw()
        {
            if (!templateApplied)
            {
                return;
            }

            // ColorStops must be non-null here; the Loaded handler makes sure of this after
            // clearing the local value.
            if (ColorStops.Count > 0)
            {
                double fillValue = Value;
                if (ColorStops.MappingMode == ColorStopMappingMode.Relative)
                {
                    // Relative mode maps Value into 0..1, e.g. Minimum -50, Maximum 50 and Value 0
                    // gives (0 + 50) / 100 = 0.5. Absolute mode passes Value through unchanged.
                    fillValue = (Value - Minimum) / (Maximum - Minimum);
                }

                // With no colour stops, Foreground keeps whatever brush it already had.
                Foreground = new SolidColorBrush(ColorStops.GetColor(fillValue));
            }

            // The template must supply these three named parts with these types, since they are
            // used without null checks in both branches below.
            var sphereIndicator = GetTemplateChild("SphereIndicator") as Canvas;
            var imageContainer = GetTemplateChild("IndicatorImageContainer") as Grid;
            var imageIndicator = GetTemplateChild("IndicatorImage") as Image;

            if (ImageStops != null && ImageStops.Count > 0)
            {
                double imageValue = Value;
                if (ImageStops.MappingMode == ImageStopMappingMode.Relative)
                {
                    imageValue = (Value - Minimum) / (Maximum - Minimum);
                }

                // ImageSourceConverter turns what GetImageSource returns into an ImageSource; the
                // as-cast gives null if the result is not one.
                var converter = new ImageSourceConverter();
                imageIndicator.Source = converter.ConvertFrom(ImageStops.GetImageSource(imageValue)) as ImageSource;
                // Image mode and sphere mode are exclusive: one container is collapsed while the
                // other is shown.
                sphereIndicator.Visibility = Visibility.Collapsed;
                imageContainer.Visibility = Visibility.Visible;
            }
            else
            {
                imageContainer.Visibility = Visibility.Collapsed;
                sphereIndicator.Visibility = Visibility.Visible;

                // Scales the canvas from its design size to the control size, e.g. a 100x100
                // canvas in a 50x200 control gives ScaleX 0.5 and ScaleY 2.
                var sphereTransform = new ScaleTransform()
                {
                    ScaleX = ControlWidth / sphereIndicator.Width,
                    ScaleY = ControlHeight / sphereIndicator.Height
                };
                sphereIndicator.RenderTransform = sphereTransform;
            }
        }
        #endregion

        #region Disposal
        public void Dispose()
        {
        }
        #endregion

        #region Theme
        public string Theme
        {
            set { SetValue(ThemeProperty, value); }
            get { return (string)GetValue(ThemeProperty); }
        }
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(string), typeof(Indicator), new PropertyMetadata(OnThemeChanged));
        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)o;
            indicator.OnThemeChanged((string)e.OldValue, (string)e.NewValue);
        }
        /// <summary>
        /// Re-applies the theme only; any redraw depends on the properties the theme changes.
        /// </summary>
        private void OnThemeChanged(string oldValue, string newValue)
        {
            Theming.UpdateTheme(this);
        }

        public ComponentArt.Silverlight.DataVisualization.ThemeVariant? ThemeVariant
        {
            set { SetValue(ThemeVariantProperty, value); }
            get { return (ComponentArt.Silverlight.DataVisualization.ThemeVariant?)GetValue(ThemeVariantProperty); }
        }
        public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register("ThemeVariant", typeof(ComponentArt.Silverlight.DataVisualization.ThemeVariant?), typeof(Indicator), new PropertyMetadata(OnThemeVariantChanged));
        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)o;
            indicator.OnThemeVariantChanged((ComponentArt.Silverlight.DataVisualization.ThemeVariant?)e.OldValue, (ComponentArt.Silverlight.DataVisualization.ThemeVariant?)e.NewValue);
        }
        private void OnThemeVariantChanged(ComponentArt.Silverlight.DataVisualization.ThemeVariant? oldValue, ComponentArt.Silverlight.DataVisualization.ThemeVariant? newValue)
        {
            Theming.UpdateTheme(this);
        }
        #endregion

        #region Palette
        /// <summary>
        /// The palette actually in use, as computed from Palette and theme; it is separate from the
        /// user-set Palette property.
        /// </summary>
        public ComponentArt.Silverlight.DataVisualization.Palette EffectivePalette
        {
            set { SetValue(EffectivePaletteProperty, value); }
            get { return (ComponentArt.Silverlight.DataVisualization.Palette)GetValue(EffectivePaletteProperty); }
        }
        public static readonly DependencyProperty EffectivePaletteProperty = DependencyProperty.Register("EffectivePalette", typeof(ComponentArt.Silverlight.DataVisualization.Palette), typeof(Indicator), new PropertyMetadata(OnEffectivePaletteChanged));
        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)o;
            indicator.OnEffectivePaletteChanged((ComponentArt.Silverlight.DataVisualization.Palette)e.OldValue, (ComponentArt.Silverlight.DataVisualization.Palette)e.NewValue);
        }
        /// <summary>
        /// The new palette is pushed into the current colour stops before redrawing, so the sphere
        /// colour reflects it at once.
        /// </summary>
        private void OnEffectivePaletteChanged(ComponentArt.Silverlight.DataVisualization.Palette oldValue, ComponentArt.Silverlight.DataVisualization.Palette newValue)
        {
            if (ColorStops != null)
            {
                ColorStops.Palette = newValue;
            }

            Draw();
        }


        public ComponentArt.Silverlight.DataVisualization.Palette Palette
        {
            set { SetValue(PaletteProperty, value); }
            get { return (ComponentArt.Silverlight.DataVisualization.Palette)GetValue(PaletteProperty); }
        }
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(ComponentArt.Silverlight.DataVisualization.Palette), typeof(Indicator), new PropertyMetadata(OnPaletteChanged));
        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (Indicator)o;
            indicator.OnPaletteChanged((ComponentArt.Silverlight.DataVisualization.Palette)e.OldValue, (ComponentArt.Silverlight.DataVisualization.Palette)e.NewValue);
        }
        /// <summary>
        /// Hands the control to Palette.UpdateEffectivePalette; any new EffectivePalette value it
        /// sets then reaches OnEffectivePaletteChanged and redraws.
        /// </summary>
        private void OnPaletteChanged(ComponentArt.Silverlight.DataVisualization.Palette oldValue, ComponentArt.Silverlight.DataVisualization.Palette newValue)
        {
            Palette.UpdateEffectivePalette(this);
        }
        #endregion
    }
}
