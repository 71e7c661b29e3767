/*
 * Builds a funnel chart control on a Grid and exposes its settings as dependency properties. The
 * constructor lays out three columns of canvases, creates the shared FunnelGeometry, seeds four
 * fixed segments and hooks Loaded and SizeChanged. Nothing is drawn until Loaded has set IsLoaded
 * and SizeChanged has stored a positive Size, because RenderFunnel returns early otherwise. Most
 * property callbacks do one of three things: convert a percentage into the geometry, rebuild the
 * segments from the data source, or call QueueUpdateVisual so that several changes made in a row
 * collapse into one redraw on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using ComponentArt.Silverlight.DataVisualization.Data;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    ///<exclude/>
    public partial class Funnel : Grid, IControl, IDisposable, IThemable, IPalettizable
    {
        ///<exclude/>
        public Funnel() : base()
        {
            // The child canvases must exist before anything can render into them, so the grid
            // structure is built first.
            InitializeStructure();
            // Dependency property defaults raise no change callback, so the geometry is seeded
            // here from the defaults, turning percentages into fractions. RelativeNeckHeight 25
            // becomes 0.25 and RelativeSegmentGap 1 becomes 0.01. The callbacks further down apply
            // the same division by 100 to later changes.
            Geometry = new FunnelGeometry();
            Geometry.RelativeNeckHeight = RelativeNeckHeight * 0.01;
            Geometry.RelativeNeckRadius = RelativeNeckRadius * 0.01;
            Geometry.RelativeSegmentGap = RelativeSegmentGap * 0.01;
            // An empty Size and IsLoaded set to false keep RenderFunnel a no-op until both Loaded
            // and a usable SizeChanged have arrived.
            Size = Size.Empty;
            IsLoaded = false;
            // If SizeChanged arrives before Loaded, UpdateVisual still runs but only RenderFunnel
            // is skipped, because IsLoaded is still false.
            this.SizeChanged += Funnel_SizeChanged;
            this.Loaded += Funnel_Loaded;
            // Mirrors Visibility into InternalVisibility so that becoming visible again refreshes
            // the size and triggers a redraw.
            SetupInternalVisibility();
            // This must run after Geometry is assigned, because every seeded segment keeps a
            // reference to it.
            CreateTestSegments();
        }
        ///<exclude/>
        public void Dispose()
        {
        }

        /// <summary>
        /// Runs once, since the handler detaches itself first. Palette and theme are resolved
        /// before IsLoaded is set and UpdateVisual runs, so the first render already has its
        /// colors. This first render runs synchronously instead of being queued, and the license
        /// check follows it.
        /// </summary>
        private void Funnel_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= Funnel_Loaded;
            Palette.UpdateEffectivePalette(this);
            Theming.UpdateTheme(this);
            IsLoaded = true;
            UpdateVisual();
            Licensing.VerifyLicense(this);
        }

        /// <summary>
        /// Keeps the last good size by ignoring empty, NaN or non-positive sizes, for example a
        /// collapsed 0 by 0 layout, so the geometry is never computed from them. A valid size is
        /// stored and rendered at once instead of being queued.
        /// </summary>
        private void Funnel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size size = e.NewSize;
            if ((!size.IsEmpty) && (!Double.IsNaN(size.Width)) && (!Double.IsNaN(size.Height)) && size.Width > 0 && size.Height > 0)
            {
                this.Size = size;
                UpdateVisual();
            }
        }

        
        /// <summary>
        /// Seeds four fixed segments with values 450, 190, 60 and 20, so the control shows a funnel
        /// before any DataSource is set; CreateSegmentsFromDataSource later replaces the whole
        /// list. Each segment is linked to the one after it through Next, and the last keeps Next
        /// unset.
        /// </summary>
        private void CreateTestSegments()
        {
            Segments = new FunnelSegments();
            Segments.Add(new FunnelSegment() { Value = 450, Label = "Step 1", Geometry = Geometry, SideColor = Colors.Blue, Funnel = this });
            Segments.Add(new FunnelSegment() { Value = 190, Label = "Step 2", Geometry = Geometry, SideColor = Colors.Green, Funnel = this });
            Segments.Add(new FunnelSegment() { Value = 60, Label = "Step 3", Geometry = Geometry, SideColor = Colors.Orange, Funnel = this });
            Segments.Add(new FunnelSegment() { Value = 20, Label = "Step 4", Geometry = Geometry, SideColor = Colors.Red, Funnel = this });
            for (int i = 0; i < Segments.Count - 1; i++)
            {
                Segments[i].Next = Segments[i + 1];
            }
        }

        /// <summary>
        /// Lays out three columns: the outer two size to their content and the middle one takes the
        /// remaining width. Children are added back to front, so the segment Canvas draws over
        /// BackgroundCanvas and the label canvases draw over both. Canvas and CenterCanvas share
        /// the middle column, with CenterCanvas on top.
        /// </summary>
        private void InitializeStructure()
        {
            this.Column0 = new ColumnDefinition();
            this.Column1 = new ColumnDefinition();
            this.Column2 = new ColumnDefinition();
            this.ColumnDefinitions.Add(this.Column0);
            this.ColumnDefinitions.Add(this.Column1);
            this.ColumnDefinitions.Add(this.Column2);
            Column0.Width = GridLength.Auto;
            Column2.Width = GridLength.Auto;
            this.BackgroundCanvas = new Canvas();
            this.Canvas = new Canvas();
            this.LeftCanvas = new Canvas();
            this.CenterCanvas = new Canvas();
            this.RightCanvas = new Canvas();
            this.Children.Add(BackgroundCanvas);
            this.Children.Add(Canvas);
            this.Children.Add(LeftCanvas);
            this.Children.Add(CenterCanvas);
            this.Children.Add(RightCanvas);
            LeftCanvas.SetValue(Grid.ColumnProperty, 0);
            Canvas.SetValue(Grid.ColumnProperty, 1);
            CenterCanvas.SetValue(Grid.ColumnProperty, 1);
            RightCanvas.SetValue(Grid.ColumnProperty, 2);
        }
        #region Properties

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

        /// <summary>
        /// Recomputes the effective palette from the new Palette and queues a redraw, which reads
        /// the colors again through GetSegmentColors.
        /// </summary>
        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            Palette.UpdateEffectivePalette(funnel);
            funnel.QueueUpdateVisual();
        }

        /// <summary>
        /// Holds the palette actually used for segment colors. When it is null, GetSegmentColors
        /// falls back to Palette.GetPalette(null).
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

        /// <summary>
        /// Keeps InternalPalette in step and drops the cached segmentColors. They are fetched again
        /// in UpdateVisual before any segment is drawn.
        /// </summary>
        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.InternalPalette = (Palette)e.NewValue;
            funnel.segmentColors = null;
            funnel.QueueUpdateVisual();
        }
        

        public ChartAppearance Appearance
        {
            get
            {
                return (ChartAppearance)GetValue(AppearanceProperty);
            }
            set
            {
                SetValue(AppearanceProperty, value);
            }
        }
        private static void OnAppearanceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }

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
        /// <summary>
        /// Theme and ThemeVariant changes go straight to Theming.UpdateTheme and do not queue a
        /// redraw themselves.
        /// </summary>
        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            Theming.UpdateTheme(funnel);
        }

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

        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            Theming.UpdateTheme(funnel);
        }


        /// <summary>
        /// Any IEnumerable works as a source, and a source that implements INotifyCollectionChanged
        /// also triggers a rebuild when its items change. Any other object is reported through
        /// Utils.ExceptionHandler.
        /// </summary>
        public object DataSource
        {
            get
            {
                return GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        /// <summary>
        /// Moves the collection-change subscription to the new source and rebuilds the segments.
        /// </summary>
        private static void OnDataSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.HandleDataSource();
        }

        /// <summary>
        /// Property path on each data item that feeds the segment's Value. LabelPath, ColorPath and
        /// InnerColorPath feed Label, SideColor and TopColor. An empty ColorPath or InnerColorPath
        /// makes the segment take a palette color by its index instead.
        /// </summary>
        public string ValuePath
        {
            get
            {
                return (string)GetValue(ValuePathProperty);
            }
            set
            {
                SetValue(ValuePathProperty, value);
            }
        }
        /// <summary>
        /// Each path is read only while segments are built, so changing one rebuilds every segment.
        /// Before a DataSource is set, the rebuild returns without doing anything.
        /// </summary>
        private static void OnValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.CreateSegmentsFromDataSource();
        }
        

        public string LabelPath
        {
            get
            {
                return (string)GetValue(LabelPathProperty);
            }
            set
            {
                SetValue(LabelPathProperty, value);
            }
        }
        private static void OnLabelPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.CreateSegmentsFromDataSource();
        }
        

        public string ColorPath
        {
            get
            {
                return (string)GetValue(ColorPathProperty);
            }
            set
            {
                SetValue(ColorPathProperty, value);
            }
        }
        private static void OnColorPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.CreateSegmentsFromDataSource();
        }
        

        public string InnerColorPath
        {
            get
            {
                return (string)GetValue(InnerColorPathProperty);
            }
            set
            {
                SetValue(InnerColorPathProperty, value);
            }
        }
        private static void OnInnerColorPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.CreateSegmentsFromDataSource();
        }


        public double RelativeNeckRadius
        {
            get
            {
                return (double)GetValue(RelativeNeckRadiusProperty);
            }
            set
            {
                SetValue(RelativeNeckRadiusProperty, value);
            }
        }
        /// <summary>
        /// The property holds a percentage and the geometry holds a fraction, so 30 becomes 0.3.
        /// RelativeNeckHeight and RelativeSegmentGap follow the same rule.
        /// </summary>
        private static void OnRelativeNeckRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.Geometry.RelativeNeckRadius = ((double)e.NewValue) / 100;
            funnel.QueueUpdateVisual();
        }
        

        public double RelativeNeckHeight
        {
            get
            {
                return (double)GetValue(RelativeNeckHeightProperty);
            }
            set
            {
                SetValue(RelativeNeckHeightProperty, value);
            }
        }
        private static void OnRelativeNeckHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.Geometry.RelativeNeckHeight = ((double)e.NewValue) / 100;
            funnel.QueueUpdateVisual();
        }
        

        public double RelativeSegmentGap
        {
            get
            {
                return (double)GetValue(RelativeSegmentGapProperty);
            }
            set
            {
                SetValue(RelativeSegmentGapProperty, value);
            }
        }
        private static void OnRelativeSegmentGapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.Geometry.RelativeSegmentGap = ((double)e.NewValue) / 100;
            funnel.QueueUpdateVisual();
        }
        

        /// <summary>
        /// Only queues a redraw here; the geometry is not touched.
        /// </summary>
        public double BackgroundAreasSeparatorHeight
        {
            get
            {
                return (double)GetValue(BackgroundAreasSeparatorHeightProperty);
            }
            set
            {
                SetValue(BackgroundAreasSeparatorHeightProperty, value);
            }
        }
        private static void OnBackgroundAreasSeparatorHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public bool Is3D
        {
            get
            {
                return (bool)GetValue(Is3DProperty);
            }
            set
            {
                SetValue(Is3DProperty, value);
            }
        }
        /// <summary>
        /// Switches the geometry between a radius ratio of 0.2 and a flat 0. UpdateVisual applies
        /// the same mapping on every redraw, so the default of true also takes effect even though
        /// it raises no callback.
        /// </summary>
        private static void OnIs3DChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.Geometry.RadiusRatio = (bool)e.NewValue ? 0.2 : 0;
            funnel.QueueUpdateVisual();
        }
        

        public bool HasReflection
        {
            get
            {
                return (bool)GetValue(HasReflectionProperty);
            }
            set
            {
                SetValue(HasReflectionProperty, value);
            }
        }
        /// <summary>
        /// UpdateVisual also copies HasReflection into the geometry on each redraw.
        /// </summary>
        private static void OnHasReflectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.Geometry.HasReflection = (bool)e.NewValue;
            funnel.QueueUpdateVisual();
        }
        

        public bool ShowCenterLabels
        {
            get
            {
                return (bool)GetValue(ShowCenterLabelsProperty);
            }
            set
            {
                SetValue(ShowCenterLabelsProperty, value);
            }
        }
        /// <summary>
        /// Label toggles only affect drawing, so their callbacks just queue a redraw.
        /// </summary>
        private static void OnShowCenterLabelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public bool ShowLeftLabels
        {
            get
            {
                return (bool)GetValue(ShowLeftLabelsProperty);
            }
            set
            {
                SetValue(ShowLeftLabelsProperty, value);
            }
        }
        private static void OnShowLeftLabelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public bool ShowRightLabels
        {
            get
            {
                return (bool)GetValue(ShowRightLebelsProperty);
            }
            set
            {
                SetValue(ShowRightLebelsProperty, value);
            }
        }
        private static void OnShowRightLebelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }

        public bool ShowLeftStripes
        {
            get
            {
                return (bool)GetValue(ShowLeftStripesProperty);
            }
            set
            {
                SetValue(ShowLeftStripesProperty, value);
            }
        }
        private static void OnShowLeftStripesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public bool ShowRightStripes
        {
            get
            {
                return (bool)GetValue(ShowRightStripesProperty);
            }
            set
            {
                SetValue(ShowRightStripesProperty, value);
            }
        }
        private static void OnShowRightStripesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public bool ShowLeftSegmentLines
        {
            get
            {
                return (bool)GetValue(ShowLeftSegmentLinesProperty);
            }
            set
            {
                SetValue(ShowLeftSegmentLinesProperty, value);
            }
        }
        /// <summary>
        /// Redraws immediately instead of queueing. UpdateVisual clears isVisualUpdateQueued, so a
        /// redraw that was already queued still runs afterward.
        /// </summary>
        private static void OnShowLeftSegmentLinesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.UpdateVisual();
        }
        

        public bool ShowRightSegmentLines
        {
            get
            {
                return (bool)GetValue(ShowRightSegmentLinesProperty);
            }
            set
            {
                SetValue(ShowRightSegmentLinesProperty, value);
            }
        }
        private static void OnShowRightSegmentLinesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public Brush LeftStripesBrush
        {
            get
            {
                return (Brush)GetValue(LeftStripesBrushProperty);
            }
            set
            {
                SetValue(LeftStripesBrushProperty, value);
            }
        }
        private static void OnLeftStripesBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public ColorShiftGradient LeftStripesShiftGradient
        {
            get
            {
                return (ColorShiftGradient)GetValue(LeftStripesShiftGradientProperty);
            }
            set
            {
                SetValue(LeftStripesShiftGradientProperty, value);
            }
        }
        private static void OnLeftStripesShiftGradientChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        

        public bool LeftStripesUseSegmentColor
        {
            get
            {
                return (bool)GetValue(LeftStripesUseSegmentColorProperty);
            }
            set
            {
                SetValue(LeftStripesUseSegmentColorProperty, value);
            }
        }
        private static void OnLeftStripesUseSegmentColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        

        public Brush RightStripesBrush
        {
            get
            {
                return (Brush)GetValue(RightStripesBrushProperty);
            }
            set
            {
                SetValue(RightStripesBrushProperty, value);
            }
        }
        private static void OnRightStripesBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public ColorShiftGradient RightStripesShiftGradient
        {
            get
            {
                return (ColorShiftGradient)GetValue(RightStripesShiftGradientProperty);
            }
            set
            {
                SetValue(RightStripesShiftGradientProperty, value);
            }
        }
        private static void OnRightStripesShiftGradientChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        

        /// <summary>
        /// ActualLeftSegmentLinesBrush returns this brush only when Utils.IsSet reports it as set.
        /// Otherwise it uses the LeftSegmentLinesBrush entry from Funnel.DefaultValues.xaml, and
        /// the right-hand brush works the same way.
        /// </summary>
        public Brush LeftSegmentLinesBrush
        {
            get
            {
                return (Brush)GetValue(LeftSegmentLinesBrushProperty);
            }
            set
            {
                SetValue(LeftSegmentLinesBrushProperty, value);
            }
        }
        private static void OnLeftSegmentLinesBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public Brush RightSegmentLinesBrush
        {
            get
            {
                return (Brush)GetValue(RightSegmentLinesBrushProperty);
            }
            set
            {
                SetValue(RightSegmentLinesBrushProperty, value);
            }
        }
        private static void OnRightSegmentLinesBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public bool RightStripesUseSegmentColor
        {
            get
            {
                return (bool)GetValue(RightStripesUseSegmentColorProperty);
            }
            set
            {
                SetValue(RightStripesUseSegmentColorProperty, value);
            }
        }
        private static void OnRightStripesUseSegmentColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        

        /// <summary>
        /// When this is null, ActualCenterLabelsTemplate falls back to the CenterAnnotation
        /// template in Funnel.DefaultDataTemplates.xaml. The left and right templates fall back in
        /// the same way.
        /// </summary>
        public DataTemplate CenterLabelsTemplate
        {
            get
            {
                return (DataTemplate)GetValue(CenterLabelsTemplateProperty);
            }
            set
            {
                SetValue(CenterLabelsTemplateProperty, value);
            }
        }
        private static void OnCenterLabelsTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public DataTemplate LeftLabelsTemplate
        {
            get
            {
                return (DataTemplate)GetValue(LeftLabelsTemplateProperty);
            }
            set
            {
                SetValue(LeftLabelsTemplateProperty, value);
            }
        }
        private static void OnLeftLabelsTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public DataTemplate RightLabelsTemplate
        {
            get
            {
                return (DataTemplate)GetValue(RightLabelsTemplateProperty);
            }
            set
            {
                SetValue(RightLabelsTemplateProperty, value);
            }
        }
        private static void OnRightLabelsTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            funnel.QueueUpdateVisual();
        }
        

        public DataTemplate PopupIndexTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PopupIndexTemplateProperty);
            }
            set
            {
                SetValue(PopupIndexTemplateProperty, value);
            }
        }
        private static void OnPopupIndexTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        

        public DataTemplate PopupValueTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PopupValueTemplateProperty);
            }
            set
            {
                SetValue(PopupValueTemplateProperty, value);
            }
        }
        private static void OnPopupValueTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        

        /// <summary>
        /// Read each time ScheduleAnimation runs. When it is false, neither rendering nor Animate
        /// starts an animation.
        /// </summary>
        public bool EnableAnimation
        {
            get
            {
                return (bool)GetValue(EnableANimationProperty);
            }
            set
            {
                SetValue(EnableANimationProperty, value);
            }
        }
        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }

        /// <summary>
        /// Passed to the composite animator in DoAnimation when playback starts.
        /// </summary>
        public TimeSpan AnimationDuration
        {
            get
            {
                return (TimeSpan)GetValue(AnimationDurationProperty);
            }
            set
            {
                SetValue(AnimationDurationProperty, value);
            }
        }
        private static void OnAnimationDurationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }

        /// <summary>
        /// Clamped to the range 0 to 1 in ActualAnimator. At 0 the segments play one after another,
        /// and at 1 all segment animations get the full 1000 and no delay.
        /// </summary>
        public double SegmentAnimationOverlap
        {
            get
            {
                return (double)GetValue(SegmentAnimationOverlapProperty);
            }
            set
            {
                SetValue(SegmentAnimationOverlapProperty, value);
            }
        }
        private static void OnSegmentAnimationOverlapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
        }
        #endregion

        /// <summary>
        /// Builds the entry animation again and plays it on the next dispatcher turn. It does
        /// nothing while EnableAnimation is false.
        /// </summary>
        public void Animate()
        {
            ScheduleAnimation();
        }
    }
}
