using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
  /// <summary>
  /// A control that simplifies the display of a single element, comprised of three 
  /// values on a horizontal or vertical linear axis: the minimum or maximum bounds of 
  /// the positive or negative ranges, a simple indicator bar to represent the primary 
  /// value, and a second, contrasting marker to compare the primary value to a target value.
  /// </summary>
  public class BulletGraph : System.Windows.Controls.Control, IGauge, IControl, IDisposable, IThemable, IPalettizable, IBulletGraphRenderer
  {
    #region Fields

    /// <summary>
    /// Cached from InnerGauge on each template application. It stays null until the template is
    /// applied, or if the template has no "BulletLinearGauge" part, so callers must check it before
    /// use.
    /// </summary>
    private LinearGauge templateGauge;
    /// <summary>
    /// Set at the end of OnApplyTemplate, even when no gauge part was found. Until then, size
    /// changes do not touch template parts, because those parts do not exist yet.
    /// </summary>
    private bool _templateApplied;
    /// <summary>
    /// Makes theme and palette resolution in OnApplyTemplate happen only on the first template
    /// application. Later theme or palette changes arrive through OnThemeChanged,
    /// OnThemeVariantChanged and OnPaletteChanged instead.
    /// </summary>
    private bool onApplyTemplateRunOnce;

    #region AutoSizeComponent
    /// <summary>
    /// Defaults to true. This is a plain field, not a dependency property, so changing it causes no
    /// resize by itself. The new setting only takes effect on the next size change or template
    /// application.
    /// </summary>
    private bool autoSizeComponents = true;
    #endregion

    #endregion

    #region Constructors

    public BulletGraph()
    {
      // Makes the control pick up the default style keyed by the BulletGraph type. That template
      // must supply the named parts that are looked up below. ColorStops gets a fresh collection
      // per instance in this constructor. A collection given as a metadata default would be one
      // object shared by every BulletGraph.
      this.DefaultStyleKey = typeof(BulletGraph);

      // Add event handlers to transition from themed styling to internal, programmatic element sizing:

      this.Loaded += new System.Windows.RoutedEventHandler(BulletGraph_Loaded);
      // Resizing on SizeChanged keeps the inner part sizes proportional to the control. The
      // handler does nothing until the template has been applied.
      this.SizeChanged += new System.Windows.SizeChangedEventHandler(BulletGraph_SizeChanged);

      // create default color stop data

      this.ColorStops = new ColorStopCollection();
    }

    #endregion

    #region IControl Dependency Properties

    #region Value

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the Value property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register("Value", typeof(double), typeof(BulletGraph), new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(OnValueChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the Value dependency property
    /// Gets / sets the value data the current bullet graph displays.  Includes callbacks when
    /// the value is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public double Value
    {
      // The value is stored as given. Nothing in this class clamps it to the Minimum..Maximum
      // range.
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// Static method to determine when Value changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new value</param>
    /// <param name="e">data containing both new and old value</param>
    private static void OnValueChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      // This cast holds because the callback is registered only for BulletGraph. The same pattern
      // is repeated in every static change callback below.
      BulletGraph current = (BulletGraph)o;
      current.OnValueChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Instance method to set Value Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">double containing old value for bullet graph</param>
    /// <param name="newValue">double to contain new value for bullet graph</param>
    private void OnValueChanged(double oldValue, double newValue)
    {
    }
    #endregion

    #region EnablePopups

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the EnablePopups property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty EnablePopupsProperty = System.Windows.DependencyProperty.Register("EnablePopups", typeof(bool), typeof(BulletGraph), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnEnablePopupsChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the EnablePopups dependency property
    /// Gets / sets the EnablePopups data the current bullet graph displays.  Includes callbacks when
    /// the EnablePopups is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public bool EnablePopups
    {
      get { return (bool)GetValue(EnablePopupsProperty); }
      set { SetValue(EnablePopupsProperty, value); }
    }

    /// <summary>
    /// Static method to determine when EnablePopups changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new EnablePopups</param>
    /// <param name="e">data containing both new and old EnablePopups</param>
    private static void OnEnablePopupsChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// Instance method to set EnablePopups Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Bool containing old EnablePopups for bullet graph</param>
    /// <param name="newValue">Bool to contain new value for bullet graph</param>
    private void OnEnablePopupsChanged(bool oldValue, bool newValue)
    {
    }
    #endregion

    #region EnableAnimation

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the EnableAnimation property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty EnableAnimationProperty = System.Windows.DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(BulletGraph), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnEnableAnimationChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the EnableAnimation dependency property
    /// Gets / sets the EnableAnimation data the current bullet graph displays.  
    /// Includes callbacks when EnableAnimation is changed and to animate pointers and 
    /// range transitions.
    /// </summary>
    public bool EnableAnimation
    {
      get { return (bool)GetValue(EnableAnimationProperty); }
      set { SetValue(EnableAnimationProperty, value); }
    }

    /// <summary>
    /// Static method to determine when EnableAnimation changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new EnableAnimation</param>
    /// <param name="e">data containing both new and old EnableAnimation</param>
    private static void OnEnableAnimationChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// Instance method to set EnableAnimation Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Bool containing old EnableAnimation for bullet graph</param>
    /// <param name="newValue">Bool to contain new value for bullet graph</param>
    private void OnEnableAnimationChanged(bool oldValue, bool newValue)
    {
    }
    #endregion

    #region BackgroundVisibility

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the BackgroundVisibility property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty BackgroundVisibilityProperty = System.Windows.DependencyProperty.Register("BackgroundVisibility", typeof(Visibility), typeof(BulletGraph), new System.Windows.PropertyMetadata(Visibility.Visible, new System.Windows.PropertyChangedCallback(OnBackgroundVisibilityChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the BackgroundVisibility dependency property
    /// Gets / sets the BackgroundVisibility data the current bullet graph displays.  Includes callbacks when
    /// the BackgroundVisibility is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Visibility BackgroundVisibility
    {
      get { return (System.Windows.Visibility)GetValue(BackgroundVisibilityProperty); }
      set { SetValue(BackgroundVisibilityProperty, value); }
    }

    /// <summary>
    /// Static method to determine when BackgroundVisibility changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new BackgroundVisibility</param>
    /// <param name="e">data containing both new and old BackgroundVisibility</param>
    private static void OnBackgroundVisibilityChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnBackgroundVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
    }

    /// <summary>
    /// Instance method to set BackgroundVisibility Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Visibility containing old BackgroundVisibility for bullet graph</param>
    /// <param name="newValue">Visibility to contain new value for bullet graph</param>
    private void OnBackgroundVisibilityChanged(System.Windows.Visibility oldValue, System.Windows.Visibility newValue)
    {
    }

    #endregion

    #region FrameVisibility

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the FrameVisibility property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty FrameVisibilityProperty = System.Windows.DependencyProperty.Register("FrameVisibility", typeof(Visibility), typeof(BulletGraph), new System.Windows.PropertyMetadata(Visibility.Visible, new System.Windows.PropertyChangedCallback(OnFrameVisibilityChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the FrameVisibility dependency property
    /// Gets / sets the FrameVisibility data the current bullet graph displays.  Includes callbacks when
    /// the FrameVisibility is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Visibility FrameVisibility
    {
      get { return (System.Windows.Visibility)GetValue(FrameVisibilityProperty); }
      set { SetValue(FrameVisibilityProperty, value); }
    }

    /// <summary>
    /// Static method to determine when FrameVisibility changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new FrameVisibility</param>
    /// <param name="e">data containing both new and old FrameVisibility</param>
    private static void OnFrameVisibilityChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnFrameVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
    }

    /// <summary>
    /// Instance method to set FrameVisibility Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Visibility containing old FrameVisibility for bullet graph</param>
    /// <param name="newValue">Visibility to contain new value for bullet graph</param>
    private void OnFrameVisibilityChanged(System.Windows.Visibility oldValue, System.Windows.Visibility newValue)
    {
    }

    #endregion

    #region CoverVisibility

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the CoverVisibility property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty CoverVisibilityProperty = System.Windows.DependencyProperty.Register("CoverVisibility", typeof(Visibility), typeof(BulletGraph), new System.Windows.PropertyMetadata(Visibility.Visible, new System.Windows.PropertyChangedCallback(OnCoverVisibilityChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the CoverVisibility dependency property
    /// Gets / sets the CoverVisibility data the current bullet graph displays.  Includes callbacks when
    /// the CoverVisibility is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Visibility CoverVisibility
    {
      get { return (System.Windows.Visibility)GetValue(CoverVisibilityProperty); }
      set { SetValue(CoverVisibilityProperty, value); }
    }

    /// <summary>
    /// Static method to determine when CoverVisibility changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new CoverVisibility</param>
    /// <param name="e">data containing both new and old CoverVisibility</param>
    private static void OnCoverVisibilityChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnCoverVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
    }

    /// <summary>
    /// Instance method to set CoverVisibility Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Visibility containing old CoverVisibility for bullet graph</param>
    /// <param name="newValue">Visibility to contain new value for bullet graph</param>
    private void OnCoverVisibilityChanged(System.Windows.Visibility oldValue, System.Windows.Visibility newValue)
    {
    }

    #endregion

    #region TargetValue

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the TargetValue property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty TargetValueProperty = System.Windows.DependencyProperty.Register("TargetValue", typeof(double), typeof(BulletGraph), new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(OnTargetValueChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the TargetValue dependency property
    /// Gets / sets the TargetValue data the current bullet graph displays.  Includes callbacks when
    /// the TargetValue is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public double TargetValue
    {
      get { return (double)GetValue(TargetValueProperty); }
      set { SetValue(TargetValueProperty, value); }
    }

    /// <summary>
    /// Static method to determine when TargetValue changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new TargetValue</param>
    /// <param name="e">data containing both new and old TargetValue</param>
    private static void OnTargetValueChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnTargetValueChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Instance method to set TargetValue Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Double containing old TargetValue for bullet graph</param>
    /// <param name="newValue">Double to contain new value for bullet graph</param>
    private void OnTargetValueChanged(double oldValue, double newValue)
    {
    }
    #endregion

    #region ColorStops

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the ColorStops property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ColorStopsProperty = System.Windows.DependencyProperty.Register("ColorStops", typeof(ColorStopCollection), typeof(BulletGraph), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnColorStopsChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the ColorStops dependency property
    /// Gets / sets the ColorStops data the current BulletGraph displays.  Includes callbacks when
    /// the ColorStops is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public ColorStopCollection ColorStops
    {
      get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
      set { SetValue(ColorStopsProperty, value); }
    }

    /// <summary>
    /// Static method to determine when ColorStops changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new ColorStops</param>
    /// <param name="e">data containing both new and old ColorStops</param>
    private static void OnColorStopsChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnColorStopsChanged((ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
    }

    /// <summary>
    /// Instance method to set ColorStops Changed event on the BulletGraph
    /// </summary>
    /// <param name="oldValue">ColorStopCollection containing old ColorStops for BulletGraph</param>
    /// <param name="newValue">ColorStopCollection to contain new value for BulletGraph</param>
    private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
    {
      // The palette is attached before the collection is handed to the gauge, so its colours
      // resolve against the current palette. During construction EffectivePalette has no value
      // yet. It is filled in later by OnApplyTemplate and then pushed here again through
      // OnEffectivePaletteChanged.
      if (newValue != null)
        newValue.Palette = this.EffectivePalette;

      // Before the template is applied there is no gauge. OnApplyTemplate then passes ColorStops
      // to the gauge itself, so a collection set early is not lost.
      if (templateGauge != null)
        templateGauge.ColorStops = newValue;

      // Forces a synchronous layout pass so the new colour stops show without waiting for the next
      // layout cycle.
      UpdateLayout();
    }
    #endregion

    #region Minimum

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the Minimum property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty MinimumProperty = System.Windows.DependencyProperty.Register("Minimum", typeof(double), typeof(BulletGraph), new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(OnMinimumChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the Minimum dependency property
    /// Gets / sets the Minimum data the current bullet graph displays.  Includes callbacks when
    /// the Minimum is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public double Minimum
    {
      // Defaults to 0, which gives a default scale of 0..100 together with Maximum.
      get { return (double)GetValue(MinimumProperty); }
      set { SetValue(MinimumProperty, value); }
    }

    /// <summary>
    /// Static method to determine when Minimum changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new Minimum</param>
    /// <param name="e">data containing both new and old Minimum</param>
    private static void OnMinimumChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Instance method to set Minimum Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Double containing old Minimum for bullet graph</param>
    /// <param name="newValue">Double to contain new value for bullet graph</param>
    private void OnMinimumChanged(double oldValue, double newValue)
    {
    }
    #endregion

    #region Maximum

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the Maximum property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty MaximumProperty = System.Windows.DependencyProperty.Register("Maximum", typeof(double), typeof(BulletGraph), new System.Windows.PropertyMetadata(100.0, new System.Windows.PropertyChangedCallback(OnMaximumChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the Maximum dependency property
    /// Gets / sets the Maximum data the current bullet graph displays.  Includes callbacks when
    /// the Maximum is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public double Maximum
    {
      // Defaults to 100. Nothing here enforces Maximum greater than Minimum.
      get { return (double)GetValue(MaximumProperty); }
      set { SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// Static method to determine when Maximum changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new Maximum</param>
    /// <param name="e">data containing both new and old Maximum</param>
    private static void OnMaximumChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Instance method to set Maximum Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Double containing old Maximum for bullet graph</param>
    /// <param name="newValue">Double to contain new value for bullet graph</param>
    private void OnMaximumChanged(double oldValue, double newValue)
    {
    }
    #endregion

    #region AutoSizeComponents
    /// <summary>
    /// A plain CLR property, so it cannot be bound, styled or animated. See the field for when a
    /// change takes effect.
    /// </summary>
    public bool AutoSizeComponents
    {
      get { return autoSizeComponents; }
      set { autoSizeComponents = value; }
    }
    #endregion
    #endregion

    #region BulletGraph Dependency Properties

    #region ValueBrush

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the ValueBrush property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ValueBrushProperty = System.Windows.DependencyProperty.Register("ValueBrush", typeof(System.Windows.Media.Brush), typeof(BulletGraph), new System.Windows.PropertyMetadata(new SolidColorBrush(Color.FromArgb(220, 0, 0, 0)), new System.Windows.PropertyChangedCallback(OnValueBrushChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the ValueBrush dependency property
    /// Gets / sets the ValueBrush data the current BulletGraph displays.  Includes callbacks when
    /// the ValueBrush is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Media.Brush ValueBrush
    {
      // The default brush in the metadata is a single instance. Every BulletGraph that does not
      // set its own ValueBrush shares it.
      get { return (System.Windows.Media.Brush)GetValue(ValueBrushProperty); }
      set { SetValue(ValueBrushProperty, value); }
    }

    /// <summary>
    /// Static method to determine when ValueBrush changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new ValueBrush</param>
    /// <param name="e">data containing both new and old ValueBrush</param>
    private static void OnValueBrushChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
 
    }

    #endregion

    #region TargetBrush

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the TargetBrush property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty TargetBrushProperty = System.Windows.DependencyProperty.Register("TargetBrush", typeof(System.Windows.Media.Brush), typeof(BulletGraph), new System.Windows.PropertyMetadata(new SolidColorBrush(Colors.Black), new System.Windows.PropertyChangedCallback(OnTargetBrushChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the TargetBrush dependency property
    /// Gets / sets the TargetBrush data the current BulletGraph displays.  Includes callbacks when
    /// the TargetBrush is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Media.Brush TargetBrush
    {
      // As with ValueBrush, the default black brush is one instance shared across all controls.
      get { return (System.Windows.Media.Brush)GetValue(TargetBrushProperty); }
      set { SetValue(TargetBrushProperty, value); }
    }

    /// <summary>
    /// Static method to determine when TargetBrush changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new TargetBrush</param>
    /// <param name="e">data containing both new and old TargetBrush</param>
    private static void OnTargetBrushChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
    }

    #endregion

    #region AnnotationTextStyle

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the AnnotationTextStyle property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty AnnotationTextStyleProperty = System.Windows.DependencyProperty.Register("AnnotationTextStyle", typeof(System.Windows.Style), typeof(BulletGraph), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnAnnotationTextStyleChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the AnnotationTextStyle dependency property
    /// Gets / sets the AnnotationTextStyle data the current BulletGraph displays.  Includes callbacks when
    /// the AnnotationTextStyle is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Style AnnotationTextStyle
    {
      get { return (System.Windows.Style)GetValue(AnnotationTextStyleProperty); }
      set { SetValue(AnnotationTextStyleProperty, value); }
    }

    /// <summary>
    /// Static method to determine when AnnotationTextStyle changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new AnnotationTextStyle</param>
    /// <param name="e">data containing both new and old AnnotationTextStyle</param>
    private static void OnAnnotationTextStyleChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
    }

    #endregion

    #region Orientation

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the Orientation property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty OrientationProperty = System.Windows.DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(BulletGraph), new System.Windows.PropertyMetadata(Orientation.Horizontal, new System.Windows.PropertyChangedCallback(OnOrientationChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the Orientation dependency property
    /// Gets / sets the Orientation data the current BulletGraph displays.  Includes callbacks when
    /// the Orientation is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public System.Windows.Controls.Orientation Orientation
    {
      get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    /// <summary>
    /// Static method to determine when Orientation changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new Orientation</param>
    /// <param name="e">data containing both new and old Orientation</param>
    private static void OnOrientationChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
    }

    #endregion
    #endregion

    #region Layout

    /// <summary>
    /// An explicit Width wins, even before layout has run. ActualWidth is used only when Width is
    /// unset (NaN). ActualWidth is 0 until the first layout pass.
    /// </summary>
    private double ControlWidth
    {
      get { return double.IsNaN(this.Width) ? ActualWidth : this.Width; }
    }

    /// <summary>
    /// Same rule as ControlWidth: an explicit Height, otherwise ActualHeight.
    /// </summary>
    private double ControlHeight
    {
      get { return double.IsNaN(this.Height) ? ActualHeight : this.Height; }
    }

    #endregion

    #region Widget Methods

    /// <summary>
    /// Order matters here. Theme and palette are resolved first, then the base template is applied
    /// and the licence checked, and only then are the template parts read and sized.
    /// </summary>
    public override void OnApplyTemplate()
    {
      if (!onApplyTemplateRunOnce)
      {
        // Update theming and palette properties for template components:
        onApplyTemplateRunOnce = true;
        // "Palette" on the next line binds to the Palette type's static member even though the
        // class also has a Palette property. C# resolves a same-named property and type this way.
        Theming.UpdateTheme(this);
        Palette.UpdateEffectivePalette(this);
      }

      base.OnApplyTemplate();
      Licensing.VerifyLicense(this);

      // The gauge is fetched again on every template application, because a new template produces
      // new part instances.
      templateGauge = InnerGauge;

      // When the template has no gauge part, colour stops and sizing are skipped, but the control
      // is still marked as templated.
      if (templateGauge != null)
      {
        // Set the gauge's color stops:
        templateGauge.ColorStops = this.ColorStops;
        
        // Initial assignment of control's default template component sizes:
        ResizeControlInternals();
      }

      // Flag that the control's template has been retrieved and applied:
      _templateApplied = true;
    }
    #endregion

    #region sizing event handlers

    private void BulletGraph_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Forces the template to be built once the control is in the tree. ApplyTemplate calls
      // OnApplyTemplate only when a template is actually applied, so repeated Loaded events do not
      // rerun it.
      this.ApplyTemplate();
    }

    private void BulletGraph_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
      // SizeChanged can fire before the template exists. Resizing then would look up parts that
      // are not there yet.
      if (_templateApplied)
      {
        ResizeControlInternals();
      }
    }

    /// <summary>
    /// Scales the template parts from the control's current size. Example, horizontal at 300x50:
    /// major = 300, minor = 50, barThickness = 2, pointerWidth ≈ 47 and tickThickness = 20. That
    /// gives range tick and strip sizes of 20, an annotation offset of -11, a bar pointer Size of
    /// 10 and a marker of about 37 x 1.6.
    /// </summary>
    private void ResizeControlInternals()
    {
      // If internal control sizing is not enabled, return immediately:

      if (!autoSizeComponents)
        return;

      // The major dimension runs along the scale axis and the minor dimension runs across it.
      // Swapping them for vertical orientation lets the same formulas serve both layouts.
      double minorDimension, majorDimension;

      // Derive the major and minor dimensions based on whether this is a horizontally or vertically-
      // oriented bullet graph:

      if (Orientation == System.Windows.Controls.Orientation.Horizontal)
      {
        minorDimension = this.ControlHeight;
        majorDimension = this.ControlWidth;
      }
      else
      {
        minorDimension = this.ControlWidth;
        majorDimension = this.ControlHeight;
      }

      // When the template has been applied and the gauge is accessible, configure it to fit within the 
      // bullet graph's bounds:

      double barThickness = minorDimension / 25; // base on carriage tick 5 proportion
      // This is proportional to the thickness across the axis, not its length. Example: a minor
      // dimension of 50 gives about 47.
      double pointerWidth = minorDimension * 0.9333333;
      double tickThickness = minorDimension / 2.5;

      // The template must supply all three parts under exactly these names and types. The lines
      // below use them without a null check. The local names follow the code: the
      // "BulletGraphBarPointer" part is stored in targetPointer, and the marker part is stored in
      // valuePointer.
      LinearBarPointer targetPointer = this.GetTemplateChild("BulletGraphBarPointer") as LinearBarPointer;
      LinearMarkerPointer valuePointer = this.GetTemplateChild("BulletGraphMarkerPointer") as LinearMarkerPointer;
      LinearRange range = this.GetTemplateChild("BulletGraphRange") as LinearRange;

      // Tick marks and both strip ends share one thickness, so the range band keeps an even width
      // as the control resizes.
      range.MajorTickMarkSize = tickThickness;
      range.StripStartSize = tickThickness;
      range.StripEndSize = tickThickness;
      // The negative offset scales with the tick thickness, so annotations keep the same placement
      // relative to the band at any size. Example: thickness 20 gives -11.
      range.AnnotationOffset = -0.55 * tickThickness;

      // Sets the "BulletGraphBarPointer" part to half the band thickness. Example: 20 gives 10.
      targetPointer.Size = 0.5 * tickThickness;
      // AbsoluteSize takes a fixed size, so it has to be recomputed on every resize. The marker is
      // 80% of pointerWidth long and 80% of barThickness thick.
      valuePointer.AbsoluteSize = new Size(0.8 * pointerWidth, 0.8 * barThickness);
    }

    #endregion sizing event handlers

    /// <summary>
    /// Looked up again on each call instead of cached. It returns null before the template is
    /// applied, or if the part is missing or of another type.
    /// </summary>
    internal LinearGauge InnerGauge
    {
      get
      {
        return this.GetTemplateChild("BulletLinearGauge") as LinearGauge;
      }
    }

    #region Dispose Implementation
    public void Dispose()
    {
    }
    #endregion

    #region IThemable Dependency Properties

    #region Theme

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the Theme property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ThemeProperty = System.Windows.DependencyProperty.Register("Theme", typeof(string), typeof(BulletGraph), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnThemeChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the Theme dependency property
    /// Gets / sets the Theme data the current BulletGraph displays.  Includes callbacks when
    /// the Theme is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public string Theme
    {
      get { return (string)GetValue(ThemeProperty); }
      set { SetValue(ThemeProperty, value); }
    }

    /// <summary>
    /// Static method to determine when Theme changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new Theme</param>
    /// <param name="e">data containing both new and old Theme</param>
    private static void OnThemeChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnThemeChanged((string)e.OldValue, (string)e.NewValue);
    }

    /// <summary>
    /// Instance method to set Theme Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">String containing old Theme for bullet graph</param>
    /// <param name="newValue">String to contain new value for bullet graph</param>
    private void OnThemeChanged(string oldValue, string newValue)
    {
      // Reapplies the theme on every change, including changes made before the template exists.
      Theming.UpdateTheme(this); //update internal template for control
    }
    #endregion

    #region ThemeVariant

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the ThemeVariant property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ThemeVariantProperty = System.Windows.DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(BulletGraph), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnThemeVariantChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the ThemeVariant dependency property
    /// Gets / sets the ThemeVariant data the current BulletGraph displays.  Includes callbacks when
    /// the ThemeVariant is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public Nullable<ThemeVariant> ThemeVariant
    {
      get { return (Nullable<ThemeVariant>)GetValue(ThemeVariantProperty); }
      set { SetValue(ThemeVariantProperty, value); }
    }

    /// <summary>
    /// Static method to determine when ThemeVariant changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new ThemeVariant</param>
    /// <param name="e">data containing both new and old ThemeVariant</param>
    private static void OnThemeVariantChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      current.OnThemeVariantChanged((Nullable<ThemeVariant>)e.OldValue, (Nullable<ThemeVariant>)e.NewValue);
    }

    /// <summary>
    /// Instance method to set ThemeVariant Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">ThemeVariant containing old ThemeVariant for bullet graph</param>
    /// <param name="newValue">ThemeVariant to contain new value for bullet graph</param>
    private void OnThemeVariantChanged(Nullable<ThemeVariant> oldValue, Nullable<ThemeVariant> newValue)
    {
      // A variant change goes through the same theme update as a Theme change.
      Theming.UpdateTheme(this);
    }
    #endregion

    #endregion

    #region IPalettizable Dependency Properties

    #region EffectivePalette

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the EffectivePalette property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty EffectivePaletteProperty = System.Windows.DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(BulletGraph), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnEffectivePaletteChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the EffectivePalette dependency property
    /// Gets / sets the EffectivePalette data the current BulletGraph displays.  Includes callbacks when
    /// the EffectivePalette is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public Palette EffectivePalette
    {
      // Holds the palette resolved by Palette.UpdateEffectivePalette. Palette-aware members such
      // as ColorStops follow this value, not the Palette property.
      get { return (Palette)GetValue(EffectivePaletteProperty); }
      set { SetValue(EffectivePaletteProperty, value); }
    }

    /// <summary>
    /// Static method to determine when EffectivePalette changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new EffectivePalette</param>
    /// <param name="e">data containing both new and old EffectivePalette</param>
    private static void OnEffectivePaletteChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      // Every new effective palette is pushed into the current ColorStops. The instance handler
      // tolerates ColorStops having been set to null.
      current.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
    }

    /// <summary>
    /// Instance method to set EffectivePalette Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Palette containing old effective EffectivePalette for bullet graph</param>
    /// <param name="newValue">Palette to contain new value for bullet graph</param>
    private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
    {
      // Update the palettes of palette-aware properties:
      if (ColorStops != null)
        ColorStops.Palette = newValue;
    }
    #endregion

    #region Palette

    #region Backing Store

    /// <summary>
    /// Identifies the System.Windows.DependencyProperty for the Palette property.
    /// </summary>
    public static readonly System.Windows.DependencyProperty PaletteProperty = System.Windows.DependencyProperty.Register("Palette", typeof(Palette), typeof(BulletGraph), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnPaletteChanged)));

    #endregion Backing Store

    /// <summary>
    /// This is the Palette dependency property
    /// Gets / sets the Palette data the current BulletGraph displays.  Includes callbacks when
    /// the Palette is changed and implements proper change detection to make sure display
    /// updates when needed.
    /// </summary>
    public Palette Palette
    {
      get { return (Palette)GetValue(PaletteProperty); }
      set { SetValue(PaletteProperty, value); }
    }

    /// <summary>
    /// Static method to determine when Palette changes
    /// </summary>
    /// <param name="o">BulletGraph that will be set the new Palette</param>
    /// <param name="e">data containing both new and old Palette</param>
    private static void OnPaletteChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      BulletGraph current = (BulletGraph)o;
      // A Palette change does not touch ColorStops directly. It recomputes the effective palette,
      // and ColorStops pick that up through OnEffectivePaletteChanged when EffectivePalette
      // changes.
      current.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
    }

    /// <summary>
    /// Instance method to set Palette Changed event on the bullet graph
    /// </summary>
    /// <param name="oldValue">Palette containing old palette for bullet graph</param>
    /// <param name="newValue">Palette to contain new value for bullet graph</param>
    private void OnPaletteChanged(Palette oldValue, Palette newValue)
    {
      Palette.UpdateEffectivePalette(this);
    }
    #endregion

    #endregion

    #region IBulletGraphRenderer Members
    Pointer IBulletGraphRenderer.GetValuePointer()
    {
      // The value is drawn by the bar pointer part. The name must match the template.
      return base.GetTemplateChild("BulletGraphBarPointer") as Pointer;
    }

    Pointer IBulletGraphRenderer.GetTargetPointer()
    {
      // The target is drawn by the marker pointer part.
      return base.GetTemplateChild("BulletGraphMarkerPointer") as Pointer;
    }
    #endregion
  }
}
