/*
 * Holds the funnel's internal state and drives rendering and animation. A DataSource enumerable is
 * turned into a chain of FunnelSegment objects, each tied to one item through data links, and that
 * chain replaces Segments. Redraws go through QueueUpdateVisual, which keeps at most one
 * UpdateVisual waiting on the dispatcher. UpdateVisual syncs the geometry, fetches colors, lays
 * out and draws the segments, then draws labels and background. RenderFunnel divides the funnel
 * height by each segment's share of the total value and schedules the entry animation, which
 * DoAnimation starts one dispatcher turn later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Collections;
using System.Windows.Resources;
using ComponentArt.Silverlight.DataVisualization.Data;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    ///<exclude/>
    public partial class Funnel
    {
        internal ColumnDefinition Column0
        { get; private set; }
        
        internal ColumnDefinition Column1
        { get; private set; }
        
        internal ColumnDefinition Column2
        { get; private set; }

        internal Canvas Canvas
        { get; private set; }

        internal Canvas CenterCanvas
        { get; private set; }

        internal Canvas LeftCanvas
        { get; private set; }

        internal Canvas RightCanvas
        { get; private set; }

        internal Canvas BackgroundCanvas
        { get; private set; }

        internal FunnelSegments Segments
        { get; set; }

        internal FunnelGeometry Geometry
        { get; private set; }

        /// <summary>
        /// Widths reserved for the left and right annotations. RenderFunnel subtracts both from the
        /// control width to get the funnel's own width.
        /// </summary>
        internal double LeftAnnotationsWidth
        { get; set; }

        internal double RightAnnotationsWidth
        { get; set; }

        /// <summary>
        /// The last valid control size. It stays Size.Empty until SizeChanged, or a return to
        /// visibility, provides one.
        /// </summary>
        internal Size Size
        { get; set; }

        internal bool IsLoaded
        { get; set; }

        /// <summary>
        /// Binds this control's own Visibility to InternalVisibility, whose callback notices when
        /// the control is shown again.
        /// </summary>
        void SetupInternalVisibility()
        {
            internalVisibilityBinding = new Binding("Visibility");
            internalVisibilityBinding.Source = this;
            this.SetBinding(InternalVisibilityProperty, internalVisibilityBinding);
        }

        internal Visibility InternalVisibility
        {
            get
            {
                return (Visibility)GetValue(InternalVisibilityProperty);
            }
            set
            {
                SetValue(InternalVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Only a change to Visible matters: the stored Size is refreshed from ActualWidth and
        /// ActualHeight and a redraw is queued. Other visibility changes do nothing.
        /// </summary>
        static void OnInternalVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Funnel funnel = (Funnel)o;
            if ((Visibility)e.NewValue == Visibility.Visible)
            {
                funnel.Size = new Size(funnel.ActualWidth, funnel.ActualHeight);
                funnel.QueueUpdateVisual();
            }
        }

        /// <summary>
        /// A template set on CenterLabelsTemplate wins. Otherwise the default from the embedded
        /// dictionary is cached in centerLabelsTemplate. If the key is missing, the cache stays
        /// null and the dictionary is loaded again on the next read. The left and right getters
        /// below follow the same pattern with their own keys.
        /// </summary>
        internal DataTemplate ActualCenterLabelsTemplate
        {
            get
            {
                if (CenterLabelsTemplate != null)
                {
                    return CenterLabelsTemplate;
                }
                if (centerLabelsTemplate == null)
                {
                    ResourceDictionary rd = GetDefaultDataTemplates();
                    centerLabelsTemplate = rd["CenterAnnotation"] as DataTemplate;
                }
                return centerLabelsTemplate;
            }
        }

        internal DataTemplate ActualLeftLabelsTemplate
        {
            get
            {
                if (LeftLabelsTemplate != null)
                {
                    return LeftLabelsTemplate;
                }
                if (leftLabelsTemplate == null)
                {
                    ResourceDictionary rd = GetDefaultDataTemplates();
                    leftLabelsTemplate = rd["LeftAnnotation"] as DataTemplate;
                }
                return leftLabelsTemplate;
            }
        }

        internal DataTemplate ActualRightLabelsTemplate
        {
            get
            {
                if (RightLabelsTemplate != null)
                {
                    return RightLabelsTemplate;
                }
                if (rightLabelsTemplate == null)
                {
                    ResourceDictionary rd = GetDefaultDataTemplates();
                    rightLabelsTemplate = rd["RightAnnotation"] as DataTemplate;
                }
                return rightLabelsTemplate;
            }
        }

        internal Palette InternalPalette { get; set;}

        /// <summary>
        /// Asks for exactly one color per current segment from the effective palette, or from
        /// Palette.GetPalette(null) when none is in effect. This must run before
        /// ActualSegmentColor, because segmentColors starts null and is cleared whenever the
        /// effective palette changes.
        /// </summary>
        internal void GetSegmentColors()
        {
            Palette pal;
            pal = EffectivePalette;
            if (pal == null)
            {
                pal = Palette.GetPalette(null);
            }
            segmentColors = pal.GetColors("Charting", "DataPoints", Segments.Count);
        }

        /// <summary>
        /// Wraps around the color array, so with 3 colors segment 4 uses index 4 % 3 = 1.
        /// </summary>
        internal Color ActualSegmentColor(int iSegment)
        {
            return segmentColors[iSegment % segmentColors.Length];
        }

        /// <summary>
        /// Uses LeftSegmentLinesBrush only when Utils.IsSet reports it as set on this funnel.
        /// Otherwise the default entry is loaded once and cached in leftSegmentLinesBrush. The
        /// right-hand getter below mirrors this.
        /// </summary>
        internal Brush ActualLeftSegmentLinesBrush
        {
            get
            {
                if (Utils.IsSet(LeftSegmentLinesBrushProperty, this))
                {
                    return LeftSegmentLinesBrush;
                }
                if (leftSegmentLinesBrush == null)
                {
                    leftSegmentLinesBrush = DefaultValues()["LeftSegmentLinesBrush"] as Brush;
                }
                return leftSegmentLinesBrush;
            }
        }

        internal Brush ActualRightSegmentLinesBrush
        {
            get
            {
                if (Utils.IsSet(RightSegmentLinesBrushProperty, this))
                {
                    return RightSegmentLinesBrush;
                }
                if (rightSegmentLinesBrush == null)
                {
                    rightSegmentLinesBrush = DefaultValues()["RightSegmentLinesBrush"] as Brush;
                }
                return rightSegmentLinesBrush;
            }
        }

        /// <summary>
        /// The source last subscribed is kept in the dataSource field, separate from the DataSource
        /// property, so its CollectionChanged handler can still be removed after the property has
        /// moved on. A new handler is created for each new observable source, and then the segments
        /// are rebuilt.
        /// </summary>
        void HandleDataSource()
        {
            if (dataSource != null)
            {
                if (dataSource is INotifyCollectionChanged)
                {
                    (dataSource as INotifyCollectionChanged).CollectionChanged -= notifyCollectionChangedEventHandler;
                }
            }
            dataSource = DataSource;
            if (dataSource is INotifyCollectionChanged)
            {
                notifyCollectionChangedEventHandler = new NotifyCollectionChangedEventHandler(Funnel_CollectionChanged);
                (dataSource as INotifyCollectionChanged).CollectionChanged += notifyCollectionChangedEventHandler;
            }
            CreateSegmentsFromDataSource();
        }

        void CreateSegmentsFromDataSource()
        {
            // With no source, the current segments, such as the seeded ones, stay as they are.
            if (dataSource == null)
            {
                return;
            }
            // Colors are fetched for the current segment count before the new list is built.
            GetSegmentColors();
            IEnumerable ie = dataSource as IEnumerable;
            if (ie == null)
            {
                // A source that is not enumerable is reported through Utils.ExceptionHandler and
                // leaves the existing segments in place.
                Utils.ExceptionHandler(this, new NotSupportedException("The object type '" + dataSource.GetType().Name + "' cannot be used as funnel data source"));
                return;
            }
            FunnelSegments segments = new FunnelSegments();
            IEnumerator ien = ie.GetEnumerator();
            FunnelSegment previous = null;
            int i = 0;
            while (ien.MoveNext())
            {
                FunnelSegment fs = new FunnelSegment();
                fs.Geometry = Geometry;
                fs.Funnel = this;
                segments.Add(fs);
                // Each item becomes one segment. Value and Label always come from their paths.
                // Each color comes from its path when one is given, or else from the palette at
                // the item's index, so side and top share the index i.
                fs.DataLinks.RegisterLink("Value", ValuePath);
                if (String.IsNullOrEmpty(ColorPath))
                {
                    fs.SideColorPaletteIndex = i;
                }
                else
                {
                    fs.DataLinks.RegisterLink("SideColor", ColorPath);
                }
                if (String.IsNullOrEmpty(InnerColorPath))
                {
                    fs.TopColorPaletteIndex = i;
                }
                else
                {
                    fs.DataLinks.RegisterLink("TopColor", InnerColorPath);
                }
                fs.DataLinks.RegisterLink("Label", LabelPath);
                // All links are registered before the item is assigned as the segment's
                // DataSource.
                fs.DataSource = ien.Current;
                // Links each segment to the next in item order; the last one keeps Next unset.
                if (previous != null)
                {
                    previous.Next = fs;
                }
                previous = fs;
                i++;
            }
            // The new list replaces Segments only after enumeration finishes, and then a redraw is
            // queued.
            Segments = segments;
            QueueUpdateVisual();
        }

        void DataSource_DataChanged(object sender, EventArgs e)
        {
            QueueUpdateVisual();
        }

        /// <summary>
        /// Rebuilds the segments from the data source, so items that are added or removed are
        /// reflected in the funnel.
        /// </summary>
        void Funnel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateSegmentsFromDataSource();
        }

        /// <summary>
        /// Coalesces requests: while one UpdateVisual is waiting on the dispatcher, further calls
        /// return at once. For example, setting three properties in one handler yields a single
        /// redraw.
        /// </summary>
        internal void QueueUpdateVisual()
        {
            if (isVisualUpdateQueued)
            {
                return;
            }
            isVisualUpdateQueued = true;
            this.Dispatcher.BeginInvoke(() =>
                                        {
                                            UpdateVisual();
                                        }
            );
        }

        internal void UpdateVisual()
        {
            // Clearing the flag first lets changes made during or after this redraw queue another
            // one.
            isVisualUpdateQueued = false;
            // Geometry flags are reapplied from the properties on every redraw, which also covers
            // their defaults, since defaults raise no change callback.
            Geometry.HasReflection = HasReflection;
            Geometry.RadiusRatio = Is3D ? 0.2 : 0;
            GetSegmentColors();
            RenderFunnel();
            // Labels and background are drawn by a new helper each time, even when RenderFunnel
            // returned early.
            new FunellLabelsAndBackground(this).Render();
        }

        internal void RenderFunnel()
        {
            // Drawing needs a size, a completed Loaded and at least one segment.
            if (Size.IsEmpty || !IsLoaded || Segments == null || Segments.Count == 0)
            {
                return;
            }
            // The funnel gets the width left after the annotation areas, plus the full height.
            Geometry.Width = Size.Width - LeftAnnotationsWidth - RightAnnotationsWidth;
            Geometry.Height = Size.Height;
            Geometry.PrepareCoordinates();
            // Children are cleared on each render, and the segment visuals are added again below.
            this.Canvas.Children.Clear();
            this.Canvas.Width = this.Size.Width;
            this.Canvas.Height = this.Size.Height;
            // The values must not sum to zero, because each segment's share of the height is its
            // value divided by this total.
            double totalValue = 0;
            for (int i = 0; i < Segments.Count; i++)
            {
                totalValue += Segments[i].Value;
            }
            // The gap between segments is a fraction of the funnel body height, FunnelH1 minus
            // FunnelH0. With the default 1 percent and a body of 400, price is 4.
            double price = (Geometry.FunnelH1 - Geometry.FunnelH0) * Geometry.RelativeSegmentGap;
            double value = 0;
            for (int i = 0; i < Segments.Count; i++)
            {
                // Geometry.H maps a cumulative share of the total to a position. Each inner
                // boundary gives up half the gap on each side, while the top of the first segment
                // and the bottom of the last are not trimmed. With values 450, 190, 60 and 20
                // (total 720), the boundaries fall at shares 0, 0.625, 0.889, 0.972 and 1. With a
                // price of 4, segment 0 spans H(0) to H(0.625) - 2.
                Segments[i].H0 = Geometry.H(value) + (i > 0 ? price * 0.5 : 0);
                double nextSegmentH0 = value + Segments[i].Value / totalValue;
                Segments[i].H1 = Geometry.H(nextSegmentH0) - (i < Segments.Count - 1 ? price * 0.5 : 0);
                value = nextSegmentH0;
            }
            // Segments are rendered and added from last to first, so earlier segments are added
            // later and draw over the ones after them. Only visuals without a parent are added,
            // since an element can have just one parent.
            for (int i = Segments.Count - 1; i >= 0; i--)
            {
                Segments[i].Render();
                if (Segments[i].Visual.Parent == null)
                {
                    this.Canvas.Children.Add(Segments[i].Visual);
                }
            }
            // Each full render restarts the entry animation when EnableAnimation is true.
            ScheduleAnimation();
        }

        void ComputeRelativeHeights()
        {
            double totalValue = 0;
            for (int i = 0; i < Segments.Count; i++)
            {
                double value = Segments[i].Value;
                totalValue += value;
            }
            double h1 = 1 - (Segments.Count - 1) * Geometry.RelativeSegmentGap;
            double h0 = 0;
            for (int i = 0; i < Segments.Count; i++)
            {
                Segments[i].H0 = h0;
                double value = Segments[i].Value;
                Segments[i].H1 = h0 + h1 * Segments[i].Value / totalValue;
                h0 = Segments[i].H1 + Geometry.RelativeSegmentGap;
            }
        }

        /// <summary>
        /// Loaded once from the embedded resource and cached in defaultValues.
        /// </summary>
        internal ResourceDictionary DefaultValues()
        {
            if (defaultValues == null)
            {
                defaultValues = Utils.LoadFromEmbededResources("Funnel.DefaultValues.xaml") as ResourceDictionary;
            }
            return defaultValues;
        }

        /// <summary>
        /// Loads a fresh dictionary on every call; the template getters above cache what they take
        /// from it.
        /// </summary>
        internal static ResourceDictionary GetDefaultDataTemplates()
        {
            return Utils.LoadFromEmbededResources("Funnel.DefaultDataTemplates.xaml") as ResourceDictionary;
        }

        /// <summary>
        /// Builds a new animator on every read and stores it in actualAnimator for DoAnimation,
        /// with segments animated from last to first. The per-segment duration is chosen so that n
        /// durations minus n-1 overlaps of o times dur add up to 1000. For example, with 4 segments
        /// and o = 0.85, dur = 1000 / (4 - 2.55) ≈ 689.7, each delay is 0.15 × 689.7 ≈ 103.4, and 3
        /// × 103.4 + 689.7 ≈ 1000.
        /// </summary>
        internal Animator ActualAnimator
        {
            get
            {
                actualAnimator = new CompositeAnimator();
                double o = Math.Min(1, Math.Max(0, SegmentAnimationOverlap));
                CompositeAnimator ca = new CompositeAnimator();
                double dur = 1000 / (Segments.Count - (Segments.Count - 1) * o);
                for (int i = 0; i < Segments.Count; i++)
                {
                    int j = Segments.Count - i - 1;
                    Animator a = Segments[j].ActualAnimator;
                    a.Duration = dur;
                    ca.AppendWithDelay(a, (1 - o) * dur);
                }
                ca.Duration = 1000;
                actualAnimator.Add(ca);
                // The background and right canvases fade in with a delay of 0, and the left canvas
                // with a delay of 500, each over 500.
                FadeInAnimator backgroundFadeInAnimator = new FadeInAnimator { TargetObject = BackgroundCanvas, Duration = 500 };
                actualAnimator.AppendWithDelay(backgroundFadeInAnimator, 0);
                FadeInAnimator leftFadeInAnimator = new FadeInAnimator { TargetObject = LeftCanvas, Duration = 500 };
                actualAnimator.AppendWithDelay(leftFadeInAnimator, 500);
                FadeInAnimator rightFadeInAnimator = new FadeInAnimator { TargetObject = RightCanvas, Duration = 500 };
                actualAnimator.AppendWithDelay(rightFadeInAnimator, 0);
                return actualAnimator;
            }
        }


        /// <summary>
        /// Builds the animator and sets it to Begin at once, but posts DoAnimation only if none is
        /// already pending. Repeated calls before it runs replace actualAnimator, so the last one
        /// built is the one that plays.
        /// </summary>
        void ScheduleAnimation()
        {
            if (!EnableAnimation)
            {
                return;
            }
            Animator animator = ActualAnimator;
            if (animator != null)
            {
                animator.SetStatus(Animator.AnimationStatus.Begin);
                if (!animationScheduled)
                {
                    animationScheduled = true;
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        DoAnimation();
                    });
                }
            }
        }

        /// <summary>
        /// Plays the latest animator over AnimationDuration, then clears the pending flag so a
        /// later render can schedule again.
        /// </summary>
        void DoAnimation()
        {
            if (actualAnimator != null)
            {
                actualAnimator.Animate(AnimationDuration);
            }
            animationScheduled = false;
        }

        #region Properties
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(Palette), typeof(Funnel), new PropertyMetadata(OnPaletteChanged));
        public static readonly DependencyProperty EffectivePaletteProperty = DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(Funnel), new PropertyMetadata(OnEffectivePaletteChanged));
        
        
        /// <summary>
        /// The ChartAppearance in the metadata is a single default instance, shared by every Funnel
        /// that does not set its own.
        /// </summary>
        public static readonly DependencyProperty AppearanceProperty = DependencyProperty.Register("Appearance", typeof(ChartAppearance), typeof(Funnel), new PropertyMetadata(new ChartAppearance(), OnAppearanceChanged));
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(string), typeof(Funnel), new PropertyMetadata(OnThemeChanged));
        public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(Funnel), new PropertyMetadata(OnThemeVariantChanged));
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(Funnel), new PropertyMetadata(OnDataSourceChanged));
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register("ValuePath", typeof(string), typeof(Funnel), new PropertyMetadata(null, OnValuePathChanged));
        public static readonly DependencyProperty LabelPathProperty = DependencyProperty.Register("LabelPath", typeof(string), typeof(Funnel), new PropertyMetadata(null, OnLabelPathChanged));
        public static readonly DependencyProperty ColorPathProperty = DependencyProperty.Register("ColorPath", typeof(string), typeof(Funnel), new PropertyMetadata(null, OnColorPathChanged));
        public static readonly DependencyProperty InnerColorPathProperty = DependencyProperty.Register("InnerColorPath", typeof(string), typeof(Funnel), new PropertyMetadata(null, OnInnerColorPathChanged));
        /// <summary>
        /// The neck and gap values are percentages; their callbacks divide by 100 before storing
        /// them in the geometry.
        /// </summary>
        public static readonly DependencyProperty RelativeNeckRadiusProperty = DependencyProperty.Register("RelativeNeckRadius", typeof(double), typeof(Funnel), new PropertyMetadata(25.0, OnRelativeNeckRadiusChanged));
        public static readonly DependencyProperty RelativeNeckHeightProperty = DependencyProperty.Register("RelativeNeckHeight", typeof(double), typeof(Funnel), new PropertyMetadata(25.0, OnRelativeNeckHeightChanged));
        public static readonly DependencyProperty RelativeSegmentGapProperty = DependencyProperty.Register("RelativeSegmentGap", typeof(double), typeof(Funnel), new PropertyMetadata(1.0, OnRelativeSegmentGapChanged));
        public static readonly DependencyProperty BackgroundAreasSeparatorHeightProperty = DependencyProperty.Register("BackgroundAreasSeparatorHeight", typeof(double), typeof(Funnel), new PropertyMetadata(3.0, OnBackgroundAreasSeparatorHeightChanged));
        public static readonly DependencyProperty Is3DProperty = DependencyProperty.Register("Is3D", typeof(bool), typeof(Funnel), new PropertyMetadata(true, OnIs3DChanged));
        public static readonly DependencyProperty HasReflectionProperty = DependencyProperty.Register("HasReflection", typeof(bool), typeof(Funnel), new PropertyMetadata(true, OnHasReflectionChanged));
        public static readonly DependencyProperty ShowCenterLabelsProperty = DependencyProperty.Register("ShowCenterLabels", typeof(bool), typeof(Funnel), new PropertyMetadata(true, OnShowCenterLabelsChanged));
        /// <summary>
        /// Registrations without a default value start at the type default: false for the Show
        /// flags, null for brushes and templates.
        /// </summary>
        public static readonly DependencyProperty ShowLeftLabelsProperty = DependencyProperty.Register("ShowLeftLabels", typeof(bool), typeof(Funnel), new PropertyMetadata(OnShowLeftLabelsChanged));
        public static readonly DependencyProperty ShowRightLebelsProperty = DependencyProperty.Register("ShowRightLebels", typeof(bool), typeof(Funnel), new PropertyMetadata(OnShowRightLebelsChanged));
        public static readonly DependencyProperty ShowLeftStripesProperty = DependencyProperty.Register("ShowLeftStripes", typeof(bool), typeof(Funnel), new PropertyMetadata(OnShowLeftStripesChanged));
        public static readonly DependencyProperty ShowRightStripesProperty = DependencyProperty.Register("ShowRightStripes", typeof(bool), typeof(Funnel), new PropertyMetadata(OnShowRightStripesChanged));
        public static readonly DependencyProperty ShowLeftSegmentLinesProperty = DependencyProperty.Register("ShowLeftSegmentLines", typeof(bool), typeof(Funnel), new PropertyMetadata(OnShowLeftSegmentLinesChanged));
        public static readonly DependencyProperty ShowRightSegmentLinesProperty = DependencyProperty.Register("ShowRightSegmentLines", typeof(bool), typeof(Funnel), new PropertyMetadata(OnShowRightSegmentLinesChanged));
        public static readonly DependencyProperty LeftStripesBrushProperty = DependencyProperty.Register("LeftStripesBrush", typeof(Brush), typeof(Funnel), new PropertyMetadata(OnLeftStripesBrushChanged));
        public static readonly DependencyProperty LeftStripesShiftGradientProperty = DependencyProperty.Register("LeftStripesShiftGradient", typeof(ColorShiftGradient), typeof(Funnel), new PropertyMetadata(OnLeftStripesShiftGradientChanged));
        public static readonly DependencyProperty LeftStripesUseSegmentColorProperty = DependencyProperty.Register("LeftStripesUseSegmentColor", typeof(bool), typeof(Funnel), new PropertyMetadata(OnLeftStripesUseSegmentColorChanged));
        public static readonly DependencyProperty RightStripesBrushProperty = DependencyProperty.Register("RightStripesBrush", typeof(Brush), typeof(Funnel), new PropertyMetadata(OnRightStripesBrushChanged));
        public static readonly DependencyProperty RightStripesShiftGradientProperty = DependencyProperty.Register("RightStripesShiftGradient", typeof(ColorShiftGradient), typeof(Funnel), new PropertyMetadata(OnRightStripesShiftGradientChanged));
        public static readonly DependencyProperty LeftSegmentLinesBrushProperty = DependencyProperty.Register("LeftSegmentLinesBrush", typeof(Brush), typeof(Funnel), new PropertyMetadata(OnLeftSegmentLinesBrushChanged));
        public static readonly DependencyProperty RightSegmentLinesBrushProperty = DependencyProperty.Register("RightSegmentLinesBrush", typeof(Brush), typeof(Funnel), new PropertyMetadata(OnRightSegmentLinesBrushChanged));
        public static readonly DependencyProperty RightStripesUseSegmentColorProperty = DependencyProperty.Register("RightStripesUseSegmentColor", typeof(bool), typeof(Funnel), new PropertyMetadata(OnRightStripesUseSegmentColorChanged));
        public static readonly DependencyProperty CenterLabelsTemplateProperty = DependencyProperty.Register("CenterLabelsTemplate", typeof(DataTemplate), typeof(Funnel), new PropertyMetadata(OnCenterLabelsTemplateChanged));
        public static readonly DependencyProperty LeftLabelsTemplateProperty = DependencyProperty.Register("LeftLabelsTemplate", typeof(DataTemplate), typeof(Funnel), new PropertyMetadata(OnLeftLabelsTemplateChanged));
        public static readonly DependencyProperty RightLabelsTemplateProperty = DependencyProperty.Register("RightLabelsTemplate", typeof(DataTemplate), typeof(Funnel), new PropertyMetadata(OnRightLabelsTemplateChanged));
        public static readonly DependencyProperty PopupIndexTemplateProperty = DependencyProperty.Register("PopupIndexTemplate", typeof(DataTemplate), typeof(Funnel), new PropertyMetadata(OnPopupIndexTemplateChanged));
        public static readonly DependencyProperty PopupValueTemplateProperty = DependencyProperty.Register("PopupValueTemplate", typeof(DataTemplate), typeof(Funnel), new PropertyMetadata(OnPopupValueTemplateChanged));
        public static readonly DependencyProperty EnableANimationProperty = DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(Funnel), new PropertyMetadata(true, OnEnableAnimationChanged));
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(TimeSpan), typeof(Funnel), new PropertyMetadata(TimeSpan.FromSeconds(1), OnAnimationDurationChanged));
        public static readonly DependencyProperty SegmentAnimationOverlapProperty = DependencyProperty.Register("SegmentAnimationOverlap", typeof(double), typeof(Funnel), new PropertyMetadata(0.85, OnSegmentAnimationOverlapChanged));
        #endregion

        /// <summary>
        /// Internal mirror of Visibility, fed by the binding from SetupInternalVisibility.
        /// </summary>
        internal static readonly DependencyProperty InternalVisibilityProperty = DependencyProperty.Register("InternalVisibility", typeof(Visibility), typeof(Funnel), new PropertyMetadata(OnInternalVisibilityChanged));

        internal ResourceDictionary defaultValues;
        DataTemplate centerLabelsTemplate;
        DataTemplate leftLabelsTemplate;
        DataTemplate rightLabelsTemplate;
        Brush leftStripesBrush;
        Brush leftSegmentLinesBrush;
        Brush rightStripesBrush;
        Brush rightSegmentLinesBrush;
        Binding internalVisibilityBinding;
        /// <summary>
        /// One color per segment from GetSegmentColors. It is null until first fetched and again
        /// after the effective palette changes.
        /// </summary>
        Color[] segmentColors;
        object dataSource;
        NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler;
        /// <summary>
        /// True while an UpdateVisual is waiting on the dispatcher.
        /// </summary>
        bool isVisualUpdateQueued;
        CompositeAnimator actualAnimator;
        /// <summary>
        /// True while a DoAnimation is waiting on the dispatcher.
        /// </summary>
        bool animationScheduled;
    }
}
