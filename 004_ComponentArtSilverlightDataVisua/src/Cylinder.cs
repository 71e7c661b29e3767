using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// A full-featured cylinder-style gauge.
    /// </summary>
    public class Cylinder : Control, IGauge, IControl, IDisposable, IThemable, IPalettizable
    {
        // member variables for caching template parts
        private LinearGauge templateGauge;
        private Canvas templateCanvas;

        /// <summary>
        /// False until OnApplyTemplate has cached the parts and performed the first resize.
        /// </summary>
        private bool _templateApplied = false;

        #region Constructor / Cleanup
        /// <summary>
        /// Instantiate a Cylinder.
        /// </summary>
        public Cylinder()
        {
            this.DefaultStyleKey = typeof(Cylinder);

            this.Loaded += new RoutedEventHandler(Cylinder_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(Cylinder_SizeChanged);

            // Each control gets its own collection here rather than a default in the metadata,
            // which would be a single instance shared by every Cylinder. Because the template is
            // not applied yet, the change callback only sets the palette.
            this.ColorStops = new ColorStopCollection();
        }
        #endregion

        /// <summary>
        /// The current value shown by the cylinder.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: double</para>
        /// <para><b>Default Value</b>: 0</para>
        /// </remarks>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Backing property for the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
            typeof(double),
            typeof(Cylinder),
            new PropertyMetadata(((double)(0)), OnValueChanged));

        /// <summary>
        /// Handles the change of the Value property.
        /// </summary>
        /// <param name="o">The changing dependency object</param>
        /// <param name="e">Event arguments</param>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            // Minimum and Maximum register this same callback, so changing either bound recomputes
            // Percentage just as a Value change does.
            cylinder.UpdatePercentageProperty();
        }

        /// <summary>
        /// Enables displaying tooltips.
        /// </summary>
        /// <remarks>
        /// If EnableAnimation for the gauge is enabled, the tooltip is displayed with an animation.
        /// There are, however, some specific browsers with quirks that can cause 
        /// poor user experience such as extended Silverlight crashes:
        /// * Opera: The popup is animated to a position relative to the document instead of the browser window.
        /// For this reason, popup tooltips must not be used with animation on Opera in the current version.
        /// You can determine if the gauge is on Opera by attaching and handling the "PluginLoaded" 
        /// event for the RadialGauge object, inspecting the MainDocument.DocumentUri or 
        /// SilverlightHost.Settings.WindowlessParameters parameter.
        /// </remarks>
        /// <seealso cref="EnableAnimation"/>
        public bool EnablePopups
        {
            get { return (bool)GetValue(EnablePopupsProperty); }
            set { SetValue(EnablePopupsProperty, value); }
        }

        /// <summary>
        /// EnablePopups identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty EnablePopupsProperty =
            DependencyProperty.Register("EnablePopups",
            typeof(bool),
            typeof(Cylinder),
            new PropertyMetadata(((bool)(false)), OnEnablePopupsChanged));

        private static void OnEnablePopupsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnablePopupsChanged(bool oldValue, bool newValue)
        { }

        /// <summary>
        /// Specifies whether or not to animate the changes in the value and parts of the gauge.
        /// </summary>
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        /// <summary>
        /// EnableAnimation identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty =
            DependencyProperty.Register("EnableAnimation",
            typeof(bool),
            typeof(Cylinder),
            new PropertyMetadata(((bool)(true)), OnEnableAnimationChanged));

        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnableAnimationChanged(bool oldValue, bool newValue)
        { }

        #region Visibility Properties
        /// <summary>
        /// Whether or not to display the background.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Visibility</para>
        /// <para><b>Default Value</b>: Visible</para>
        /// </remarks>
        /// <seealso cref="FrameVisibility"/>
        /// <seealso cref="CoverVisibility"/>
        public Visibility BackgroundVisibility
        {
            get { return (Visibility)GetValue(BackgroundVisibilityProperty); }
            set { SetValue(BackgroundVisibilityProperty, value); }
        }

        /// <summary>
        /// BackgroundVisibility identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundVisibilityProperty =
            DependencyProperty.Register("BackgroundVisibility",
            typeof(Visibility),
            typeof(Cylinder),
            new PropertyMetadata(((Visibility)(Visibility.Visible)),
            OnBackgroundVisibilityChanged));

        private static void OnBackgroundVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnBackgroundVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnBackgroundVisibilityChanged(Visibility oldValue, Visibility newValue)
        { }

        /// <summary>
        /// Whether or not to display the frame.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Visibility</para>
        /// <para><b>Default Value</b>: Visible</para>
        /// </remarks>
        /// <seealso cref="BackgroundVisibility"/>
        /// <seealso cref="CoverVisibility"/>
        public Visibility FrameVisibility
        {
            get { return (Visibility)GetValue(FrameVisibilityProperty); }
            set { SetValue(FrameVisibilityProperty, value); }
        }

        /// <summary>
        /// FrameVisibility identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty FrameVisibilityProperty =
            DependencyProperty.Register("FrameVisibility",
            typeof(Visibility),
            typeof(Cylinder),
            new PropertyMetadata(((Visibility)(Visibility.Visible)),
            OnFrameVisibilityChanged));

        private static void OnFrameVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnFrameVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnFrameVisibilityChanged(Visibility oldValue, Visibility newValue)
        { }

        /// <summary>
        /// Whether or not to display the cover.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Visibility</para>
        /// <para><b>Default Value</b>: Visible</para>
        /// </remarks>
        /// <seealso cref="BackgroundVisibility"/>
        /// <seealso cref="FrameVisibility"/>
        public Visibility CoverVisibility
        {
            get { return (Visibility)GetValue(CoverVisibilityProperty); }
            set { SetValue(CoverVisibilityProperty, value); }
        }

        /// <summary>
        /// CoverVisibility identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty CoverVisibilityProperty =
            DependencyProperty.Register("CoverVisibility",
            typeof(Visibility),
            typeof(Cylinder),
            new PropertyMetadata(((Visibility)(Visibility.Visible)),
            OnCoverVisibilityChanged));

        private static void OnCoverVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnCoverVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnCoverVisibilityChanged(Visibility oldValue, Visibility newValue)
        { }
        #endregion

        /// <summary>
        /// The percentage that the current value is from Minimum to Maximum (Read Only)
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: double</para>
        /// </remarks>
        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            // The setter is private. Percentage is written only by UpdatePercentageProperty.
            private set { SetValue(PercentageProperty, value); }
        }

        /// <summary>
        /// Percentage identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage",
            typeof(double),
            typeof(Cylinder),
            new PropertyMetadata(((double)(0)),
            OnPercentageChanged));

        private static void OnPercentageChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnPercentageChanged(double oldValue, double newValue)
        { }

        /// <summary>
        /// The minimum value of the range in which the current value resides.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: double</para>
        /// <para><b>Default Value</b>: 0</para>
        /// </remarks>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        /// <summary>
        /// Backing property for the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
            typeof(double),
            typeof(Cylinder),
            new PropertyMetadata(((double)(0)), OnValueChanged));

        /// <summary>
        /// The maximum value of the range in which the current value resides.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: double</para>
        /// <para><b>Default Value</b>: 100</para>
        /// </remarks>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        /// <summary>
        /// Backing property for the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum",
            typeof(double),
            typeof(Cylinder),
            new PropertyMetadata(((double)(100)), OnValueChanged));

        #region ColorStops
        /// <summary>
        /// Gets or sets the color stops for the gauge.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: ColorStopCollection</para>
        /// </remarks>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        /// <summary>
        /// ColorStops identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty =
            DependencyProperty.Register("ColorStops",
            typeof(ColorStopCollection),
            typeof(Cylinder),
            new PropertyMetadata(OnColorStopsChanged));

        /// <summary>
        /// Called when the ColorStops property has been changed.
        /// </summary>
        /// <param name="o">The DependencyObject whose ColorStops property has been changed.</param>
        /// <param name="e">An object that contains the event data.</param>
        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        /// <summary>
        /// Applies the palette and sets the color property on the primitives, as needed.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The current value.</param>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            // A null collection is not given a palette, but it is still passed on, so the pointers
            // are set to null stops.
            if (newValue != null)
            {
                // The stops are bound to the current effective palette so they resolve their
                // colours from it.
                newValue.Palette = this.EffectivePalette;
            }

            SetPointerColorStops(newValue);
        }
        #endregion

        #region Label
        /// <summary>
        /// Whether or not to display the value label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Visibility</para>
        /// <para><b>Default Value</b>: Visible</para>
        /// </remarks>
        /// <seealso cref="PercentageLabelVisibility"/>
        public Visibility ValueLabelVisibility
        {
            get { return (Visibility)GetValue(ValueLabelVisibilityProperty); }
            set { SetValue(ValueLabelVisibilityProperty, value); }
        }

        /// <summary>
        /// ValueLabelVisibility identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelVisibilityProperty =
            DependencyProperty.Register("ValueLabelVisibility",
            typeof(Visibility),
            typeof(Cylinder),
            new PropertyMetadata(((Visibility)(Visibility.Visible)),
            OnValueLabelVisibilityChanged));

        private static void OnValueLabelVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnValueLabelVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnValueLabelVisibilityChanged(Visibility oldValue, Visibility newValue)
        { }

        /// <summary>
        /// Font size for the value label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: double</para>
        /// <para><b>Default Value</b>: 11</para>
        /// </remarks>
        public double ValueLabelFontSize
        {
            get { return (double)GetValue(ValueLabelFontSizeProperty); }
            set { SetValue(ValueLabelFontSizeProperty, value); }
        }

        /// <summary>
        /// ValueLabelFontSize identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelFontSizeProperty =
            DependencyProperty.Register("ValueLabelFontSize",
            typeof(double),
            typeof(Cylinder),
            new PropertyMetadata(((double)(11)), OnValueLabelFontSizeChanged));

        private static void OnValueLabelFontSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnValueLabelFontSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnValueLabelFontSizeChanged(double oldValue, double newValue)
        { }

        /// <summary>
        /// Font family for the value label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: FontFamily</para>
        /// <para><b>Default Value</b>: Portable User Interface</para>
        /// </remarks>
        public FontFamily ValueLabelFontFamily
        {
            get { return (FontFamily)GetValue(ValueLabelFontFamilyProperty); }
            set { SetValue(ValueLabelFontFamilyProperty, value); }
        }

        /// <summary>
        /// ValueLabelFontFamily identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelFontFamilyProperty =
            DependencyProperty.Register("ValueLabelFontFamily",
            typeof(FontFamily),
            typeof(Cylinder),
            new PropertyMetadata(((FontFamily)(new FontFamily("Portable User Interface"))),
            OnValueLabelFontFamilyChanged));

        private static void OnValueLabelFontFamilyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnValueLabelFontFamilyChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue);
        }

        private void OnValueLabelFontFamilyChanged(FontFamily oldValue, FontFamily newValue)
        { }

        /// <summary>
        /// Font style for the value label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: FontStyle</para>
        /// </remarks>
        public FontStyle ValueLabelFontStyle
        {
            get { return (FontStyle)GetValue(ValueLabelFontStyleProperty); }
            set { SetValue(ValueLabelFontStyleProperty, value); }
        }

        /// <summary>
        /// ValueLabelFontStyle identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelFontStyleProperty =
            DependencyProperty.Register("ValueLabelFontStyle",
            typeof(FontStyle),
            typeof(Cylinder),
            new PropertyMetadata(((FontStyle)(new FontStyle())),
            OnValueLabelFontStyleChanged));

        private static void OnValueLabelFontStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnValueLabelFontStyleChanged((FontStyle)e.OldValue, (FontStyle)e.NewValue);
        }

        private void OnValueLabelFontStyleChanged(FontStyle oldValue, FontStyle newValue)
        { }

        /// <summary>
        /// Font weight for the value label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: FontWeight</para>
        /// </remarks>
        public FontWeight ValueLabelFontWeight
        {
            get { return (FontWeight)GetValue(ValueLabelFontWeightProperty); }
            set { SetValue(ValueLabelFontWeightProperty, value); }
        }

        /// <summary>
        /// ValueLabelFontWeight identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelFontWeightProperty =
            DependencyProperty.Register("ValueLabelFontWeight",
            typeof(FontWeight),
            typeof(Cylinder),
            new PropertyMetadata(((FontWeight)(new FontWeight())),
            OnValueLabelFontWeightChanged));

        private static void OnValueLabelFontWeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnValueLabelFontWeightChanged((FontWeight)e.OldValue, (FontWeight)e.NewValue);
        }

        private void OnValueLabelFontWeightChanged(FontWeight oldValue, FontWeight newValue)
        { }

        /// <summary>
        /// Font brush for the value label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Brush</para>
        /// </remarks>
        public Brush ValueLabelFontBrush
        {
            get { return (Brush)GetValue(ValueLabelFontBrushProperty); }
            set { SetValue(ValueLabelFontBrushProperty, value); }
        }

        /// <summary>
        /// ValueLabelFontBrush identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueLabelFontBrushProperty =
            DependencyProperty.Register("ValueLabelFontBrush",
            typeof(Brush),
            typeof(Cylinder),
            new PropertyMetadata(((Brush)(null)),
            OnValueLabelFontBrushChanged));

        private static void OnValueLabelFontBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnValueLabelFontBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnValueLabelFontBrushChanged(Brush oldValue, Brush newValue)
        { }
        #endregion

        #region Percentage Label
        /// <summary>
        /// Whether or not to display the percentage label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Visibility</para>
        /// <para><b>Default Value</b>: Visible</para>
        /// </remarks>
        /// <seealso cref="ValueLabelVisibility"/>
        public Visibility PercentageLabelVisibility
        {
            get { return (Visibility)GetValue(PercentageLabelVisibilityProperty); }
            set { SetValue(PercentageLabelVisibilityProperty, value); }
        }

        /// <summary>
        /// PercentageLabelVisibility identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelVisibilityProperty =
            DependencyProperty.Register("PercentageLabelVisibility",
            typeof(Visibility),
            typeof(Cylinder),
            new PropertyMetadata(((Visibility)(Visibility.Visible)),
            OnPercentageLabelVisibilityChanged));

        private static void OnPercentageLabelVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageLabelVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnPercentageLabelVisibilityChanged(Visibility oldValue, Visibility newValue)
        { }

        /// <summary>
        /// Font size for the percentage label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: double</para>
        /// <para><b>Default Value</b>: 11</para>
        /// </remarks>
        public double PercentageLabelFontSize
        {
            get { return (double)GetValue(PercentageLabelFontSizeProperty); }
            set { SetValue(PercentageLabelFontSizeProperty, value); }
        }

        /// <summary>
        /// PercentageLabelFontSize identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelFontSizeProperty =
            DependencyProperty.Register("PercentageLabelFontSize",
            typeof(double),
            typeof(Cylinder),
            new PropertyMetadata(((double)(11)), OnPercentageLabelFontSizeChanged));

        private static void OnPercentageLabelFontSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageLabelFontSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnPercentageLabelFontSizeChanged(double oldValue, double newValue)
        { }

        /// <summary>
        /// Font family for the percentage label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: FontFamily</para>
        /// <para><b>Default Value</b>: Portable User Interface</para>
        /// </remarks>
        public FontFamily PercentageLabelFontFamily
        {
            get { return (FontFamily)GetValue(PercentageLabelFontFamilyProperty); }
            set { SetValue(PercentageLabelFontFamilyProperty, value); }
        }

        /// <summary>
        /// PercentageLabelFontFamily identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelFontFamilyProperty =
            DependencyProperty.Register("PercentageLabelFontFamily",
            typeof(FontFamily),
            typeof(Cylinder),
            new PropertyMetadata(((FontFamily)(new FontFamily("Portable User Interface"))),
            OnPercentageLabelFontFamilyChanged));

        private static void OnPercentageLabelFontFamilyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageLabelFontFamilyChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue);
        }

        private void OnPercentageLabelFontFamilyChanged(FontFamily oldValue, FontFamily newValue)
        { }

        /// <summary>
        /// Font style for the percentage label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: FontStyle</para>
        /// </remarks>
        public FontStyle PercentageLabelFontStyle
        {
            get { return (FontStyle)GetValue(PercentageLabelFontStyleProperty); }
            set { SetValue(PercentageLabelFontStyleProperty, value); }
        }

        /// <summary>
        /// PercentageLabelFontStyle identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelFontStyleProperty =
            DependencyProperty.Register("PercentageLabelFontStyle",
            typeof(FontStyle),
            typeof(Cylinder),
            new PropertyMetadata(((FontStyle)(new FontStyle())),
            OnPercentageLabelFontStyleChanged));

        private static void OnPercentageLabelFontStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageLabelFontStyleChanged((FontStyle)e.OldValue, (FontStyle)e.NewValue);
        }

        private void OnPercentageLabelFontStyleChanged(FontStyle oldValue, FontStyle newValue)
        { }

        /// <summary>
        /// Font weight for the percentage label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: FontWeight</para>
        /// </remarks>
        public FontWeight PercentageLabelFontWeight
        {
            get { return (FontWeight)GetValue(PercentageLabelFontWeightProperty); }
            set { SetValue(PercentageLabelFontWeightProperty, value); }
        }

        /// <summary>
        /// PercentageLabelFontWeight identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelFontWeightProperty =
            DependencyProperty.Register("PercentageLabelFontWeight",
            typeof(FontWeight),
            typeof(Cylinder),
            new PropertyMetadata(((FontWeight)(new FontWeight())),
            OnPercentageLabelFontWeightChanged));

        private static void OnPercentageLabelFontWeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageLabelFontWeightChanged((FontWeight)e.OldValue, (FontWeight)e.NewValue);
        }

        private void OnPercentageLabelFontWeightChanged(FontWeight oldValue, FontWeight newValue)
        { }

        /// <summary>
        /// Font brush for the percentage label.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Brush</para>
        /// </remarks>
        public Brush PercentageLabelFontBrush
        {
            get { return (Brush)GetValue(PercentageLabelFontBrushProperty); }
            set { SetValue(PercentageLabelFontBrushProperty, value); }
        }

        /// <summary>
        /// PercentageLabelFontBrush identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PercentageLabelFontBrushProperty =
            DependencyProperty.Register("PercentageLabelFontBrush",
            typeof(Brush),
            typeof(Cylinder),
            new PropertyMetadata(((Brush)(null)),
            OnPercentageLabelFontBrushChanged));

        private static void OnPercentageLabelFontBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPercentageLabelFontBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnPercentageLabelFontBrushChanged(Brush oldValue, Brush newValue)
        { }
        #endregion

        #region Overrides
        /// <summary>
        /// Guards the one-time theme and palette setup in OnApplyTemplate.
        /// </summary>
        private bool onApplyTemplateRunOnce = false;

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Theme and palette are set up only on the first template application. A re-templated
            // control keeps the theme and palette it already has.
            if (!onApplyTemplateRunOnce)
            {
                onApplyTemplateRunOnce = true;

                // Apply the theme the first time the template is applied.
                Theming.UpdateTheme(this);

                // Ensure that Palette and EffectivePalette are set
                Palette.UpdateEffectivePalette(this);
            }

            base.OnApplyTemplate();

            Licensing.VerifyLicense(this);

            templateCanvas = this.GetTemplateChild("CylinderCanvas") as Canvas;
            if (templateCanvas != null)
                templateCanvas.SizeChanged += templateCanvas_SizeChanged;

            templateGauge = this.GetTemplateChild("CylinderGauge") as LinearGauge;

            // Hack for view vs overlay popups
            this.Dispatcher.BeginInvoke(() =>
            {
                if (templateGauge.Popup != null)
                {
                    var popup = templateGauge.Popup;
                    Visual.DetachFromVisualTree(popup);
                    (this.GetTemplateChild("LayoutRoot") as Grid).Children.Add(popup);
                }
            });

            // Color stops assigned before the template existed could not reach the pointers,
            // because SetPointerColorStops does nothing while templateGauge is null. They are
            // pushed here instead.
            if (this.ColorStops != null && this.ColorStops.Count > 0)
            {
                SetPointerColorStops(this.ColorStops);
            }

            // Sizes the gauge once immediately, because no SizeChanged may follow if the size is
            // already final.
            ResizeControlInternals();
            // Set last, so the SizeChanged handlers resize only once both template parts have been
            // looked up.
            _templateApplied = true;
        }
        #endregion

        #region Internal Methods and Utilities
        /// <summary>
        /// Handles Control.OnLoaded event.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void Cylinder_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces the template to be applied when the control loads, so the parts and the
            // sizing are ready before first display.
            base.ApplyTemplate();
        }

        /// <summary>
        /// Handle SizeChanged event.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param> 
        private void Cylinder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes that arrive before the template is applied are ignored, since the parts
            // are not yet cached. OnApplyTemplate performs the first resize itself.
            if (_templateApplied)
                ResizeControlInternals();
        }

        private void templateCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas can change size independently of the control, for example through the
            // template's layout, so it triggers a refit as well.
            if (_templateApplied)
                ResizeControlInternals();
        }

        /// <summary>
        /// Updates the value of the Percentage property.
        /// </summary>
        private void UpdatePercentageProperty()
        {
            // Percentage is a fraction of the range, not 0 to 100. For example, with Minimum 0,
            // Maximum 200 and Value 50 it is (50 - 0) / (200 - 0) = 0.25. Equal bounds give 0
            // instead of dividing by zero. A Value outside the range is not clamped, so it gives a
            // result below 0 or above 1.
            this.Percentage = (Maximum == Minimum) ? 0 : (this.Value - Minimum) / (Maximum - Minimum);
        }

        private void SetPointerColorStops(ColorStopCollection colorStops)
        {
            // Does nothing until the template is applied. OnApplyTemplate calls this method again
            // with the current stops.
            if (templateGauge != null)
            {
                foreach (var item in templateGauge.MainScale.Pointers)
                {
                    // Only the two pointers with these names receive the stops. All other pointers
                    // on the main scale keep their own settings.
                    switch(item.Name)
                    {
                        case "CylinderBarPointer":
                        case "CylinderMarkerPointer":
                            // The same collection instance is shared by the control and both
                            // pointers, so later edits to it are seen by all of them.
                            item.ColorStops = colorStops;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Scales the gauge uniformly to fit the canvas part and centres it along the axis that has
        /// space left over. The gauge's own Width and Height serve as its design size.
        /// </summary>
        private void ResizeControlInternals()
        {
            // The aspect ratio below needs an explicit gauge Width and Height. With Auto size
            // (NaN) the current transform and margin are left as they are.
            if (double.IsNaN(templateGauge.Height) || double.IsNaN(templateGauge.Width))
                return;

            // Falls back to the control itself when the template has no canvas part.
            FrameworkElement template = templateCanvas ?? (FrameworkElement)this;

            var scale = new ScaleTransform();
            var margin = new Thickness();

            var gaugeAspectRatio = templateGauge.Width / templateGauge.Height;
            var containerAspectRatio = template.ActualWidth / template.ActualHeight;

            // If the container is relatively wider than the gauge, height limits the scale. For
            // example, a 100x300 gauge (ratio 0.33) in a 400x300 container (ratio 1.33) gets scale
            // 1 and a left margin of (400 - 100) / 2 = 150.
            if (gaugeAspectRatio < containerAspectRatio)
            {
                scale.ScaleY = template.ActualHeight / templateGauge.Height;
                // ScaleX equals ScaleY so the cylinder keeps its proportions instead of
                // stretching.
                scale.ScaleX = scale.ScaleY;

                margin.Left = (template.ActualWidth - templateGauge.Width*scale.ScaleX)/2;
            }
            else
            {
                // Otherwise width limits the scale. For example, a 100x300 gauge in a 50x300
                // container gets scale 0.5 and a top margin of (300 - 150) / 2 = 75.
                scale.ScaleX = template.ActualWidth / templateGauge.Width;
                scale.ScaleY = scale.ScaleX;

                margin.Top = (template.ActualHeight - templateGauge.Height * scale.ScaleY)/2;
            }

            // A new transform and margin replace the previous ones on every call, so repeated
            // resizes do not accumulate.
            templateGauge.RenderTransform = scale;
            templateGauge.Margin = margin;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion

        #region IThemable Members

        /// <summary>
        /// Gets or sets the Theme.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: string</para>
        /// </remarks>
        public string Theme
        {
            get { return (string)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        /// <summary>
        /// Theme identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme",
            typeof(string),
            typeof(Cylinder),
            new PropertyMetadata(OnThemeChanged)); 

        /// <summary>
        /// Called when the Theme property has been changed.
        /// </summary>
        /// <param name="o">The DependencyObject whose Theme property has been changed.</param>
        /// <param name="e">An object that contains the event data.</param>
        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnThemeChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Loads the new theme.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The current value.</param>
        private void OnThemeChanged(string oldValue, string newValue)
        {
            // The theme is reapplied on every change, including a change back to null.
            Theming.UpdateTheme(this);
        }

        /// <summary>
        /// Gets or sets the ThemeVariant.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: ThemeVariant?</para>
        /// </remarks>
        public ThemeVariant? ThemeVariant
        {
            get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
            set { SetValue(ThemeVariantProperty, value); }
        }

        /// <summary>
        /// ThemeVariant identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeVariantProperty =
            DependencyProperty.Register("ThemeVariant",
            typeof(ThemeVariant?),
            typeof(Cylinder),
            new PropertyMetadata(OnThemeVariantChanged)); 

        /// <summary>
        /// Called when the ThemeVariant property has been changed.
        /// </summary>
        /// <param name="o">The DependencyObject whose ThemeVariant property has been changed.</param>
        /// <param name="e">An object that contains the event data.</param>
        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnThemeVariantChanged((ThemeVariant?)e.OldValue, (ThemeVariant?)e.NewValue);
        }

        /// <summary>
        /// Loads the new theme.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The current value.</param>
        private void OnThemeVariantChanged(ThemeVariant? oldValue, ThemeVariant? newValue)
        {
            // The variant changes the theme's look, so the whole theme is reapplied.
            Theming.UpdateTheme(this);
        }

        #endregion

        #region IPalettizable Members

        /// <summary>
        /// Gets or sets the effective palette, which will exactly match Palette if specified, or be a new instance of the 
        /// the default palette (GenericLight or GenericDark) depending on the selected theme, if Palette is not specified.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Palette</para>
        /// </remarks>
        public Palette EffectivePalette
        {
            get { return (Palette)GetValue(EffectivePaletteProperty); }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        /// <summary>
        /// EffectivePalette identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register("EffectivePalette",
            typeof(Palette),
            typeof(Cylinder),
            new PropertyMetadata(OnEffectivePaletteChanged));

        /// <summary>
        /// Called when the EffectivePalette property has been changed.
        /// </summary>
        /// <param name="o">The DependencyObject whose EffectivePalette property has been changed.</param>
        /// <param name="e">An object that contains the event data.</param>
        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Applies the new palette.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The current value.</param>
        private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            // Keeps the ColorStops palette in step with the effective palette, which
            // OnColorStopsChanged set when the collection was assigned.
            if (this.ColorStops != null)
                this.ColorStops.Palette = (Palette)newValue;
            // Forces a layout pass so the palette change is drawn immediately.
            this.UpdateLayout();
        }

        /// <summary>
        /// Gets or sets the palette.
        /// </summary>
        /// <remarks>
        /// <para><b>Property Type</b>: Palette</para>
        /// </remarks>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        /// <summary>
        /// Palette identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette",
            typeof(Palette),
            typeof(Cylinder),
            new PropertyMetadata(OnPaletteChanged));

        /// <summary>
        /// Called when the Palette property has been changed.
        /// </summary>
        /// <param name="o">The DependencyObject whose Palette property has been changed.</param>
        /// <param name="e">An object that contains the event data.</param>
        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Cylinder cylinder = (Cylinder)o;
            cylinder.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Applies the new palette.
        /// </summary>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The current value.</param>
        private void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            // EffectivePalette is derived from Palette and the theme. Setting Palette recomputes
            // it, which in turn triggers OnEffectivePaletteChanged.
            Palette.UpdateEffectivePalette(this);
        }
        #endregion
    }
}
