/*
 * Provides the shared base control for the chart types: it turns a data source into a tree of
 * series and data points, sizes its template parts, renders the chart areas and routes mouse input
 * to hover highlighting, selection and popups. Property changes and size events do not rebuild
 * directly; they call one of three Invalidate methods, and ScheduleUpdate folds these into one
 * pending ChartUpdateLevel that DoScheduledUpdate runs later on the Dispatcher. A full rebuild can
 * preprocess data on a BackgroundWorker; requests made meanwhile are parked and replayed when it
 * completes. Rendering in FinishUpdatingChartVisual needs an applied template, visibility, no
 * pending EndUpdate or background work, created data points and an inner grid larger than 2 by 2.
 * Mouse enter, move and leave are coalesced into one Dispatcher callback that handles only the
 * latest event.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Animation;


using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Resources;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Windows.Data;
using ComponentArt.Silverlight.DataVisualization.Data;
using ComponentArt.Silverlight.DataVisualization.Transitions;
using System.Windows.Media.Effects;
using System.Threading;
using System.Collections.Specialized;
using ComponentArt.Silverlight.DataVisualization.Utils;

#endregion Using Directives

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// ChartBase is an abstract base class for all kinds of charts supported by Component Studio Charting. 
    /// </summary>
    ///
    [TemplatePart(Name = "InfoText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "LeftStack", Type = typeof(StackPanel))]
    [TemplatePart(Name = "RightStack", Type = typeof(StackPanel))]
    [TemplatePart(Name = "TopStack", Type = typeof(StackPanel))]
    [TemplatePart(Name = "BottomStack", Type = typeof(StackPanel))]

    [TemplatePart(Name = "InnerGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "TopLeftCorner", Type = typeof(Rectangle))]
    [TemplatePart(Name = "TopSpacer", Type = typeof(Rectangle))]
    [TemplatePart(Name = "LeftSpacer", Type = typeof(Rectangle))]
    [TemplatePart(Name = "BottomSpacer", Type = typeof(Rectangle))]
    [TemplatePart(Name = "RightSpacer", Type = typeof(Rectangle))]
    [TemplatePart(Name = "ChartPopup", Type = typeof(DashboardPopup))]
    [TemplatePart(Name = "PopupParent", Type = typeof(Grid))]

    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]

    public class ChartBase : Control, IAnimationProvider, IDrillable, IThemable, IPalettizable
    {
        #region Backing Store

        /// <summary>
        /// Sentinel meaning "InnerMargins not set": it is the default of InnerMarginsProperty, and
        /// ActualInnerMargins and GetInnerMarginsCorrectedForLegendSize compare InnerMargins
        /// against it and fall back to margins computed as fractions of the available size when
        /// they are equal.
        /// </summary>
        static internal Thickness defaultInnerMargins = new Thickness(double.MaxValue);

        // for internal Visibility control, will change future
        internal static readonly DependencyProperty InternalVisibilityProperty = DependencyProperty.Register(
            "InternalVisibility", typeof(Visibility), typeof(ChartBase), new PropertyMetadata(OnInternalVisibilityChanged));

        #region Original Properties & Events

        /// <summary>
        /// Backs the SeriesPath wrapper even though it is registered as "SeriesValue"; any change
        /// schedules a full series-and-visual rebuild.
        /// </summary>
        public static readonly DependencyProperty SeriesValueProperty = DependencyProperty.Register(
           "SeriesValue", typeof(string), typeof(ChartBase), new PropertyMetadata(null, OnSeriesValueChanged));

        /// <summary>
        /// A change is copied to RootSeries.XPath and then triggers a full rebuild, so the root
        /// series always reads the current path on the next data pass.
        /// </summary>
        public static readonly DependencyProperty XPathProperty = DependencyProperty.Register(
          "XPath", typeof(string), typeof(ChartBase), new PropertyMetadata(OnXPathChanged));


        /// <summary>
        /// Inner donut radius as a fraction, default 0.25; the constructor sets the same value,
        /// which leaves the effective value unchanged and so raises no change callback.
        /// </summary>
        public static readonly DependencyProperty RelativeDonutInnerCircleRadiusProperty = DependencyProperty.Register(
           "RelativeDonutInnerCircleRadius", typeof(double), typeof(ChartBase), new PropertyMetadata(0.25, OnRelativeDonutInnerCircleRadiusChanged));

        /// <summary>
        /// Default 0.9; only an explicit change reaches
        /// CoordinatesMapping.RelativeOuterCircleRadius, because a dependency property's default
        /// value never raises its change callback.
        /// </summary>
        public static readonly DependencyProperty RelativeDonutOuterCircleRadiusProperty = DependencyProperty.Register(
           "RelativeDonutOuterCircleRadius", typeof(double), typeof(ChartBase), new PropertyMetadata(0.9, OnRelativeDonutOuterCircleRadiusChanged));

        /// <summary>
        /// A new value is routed through InternalDataSource, so once a TransitionManager exists it
        /// receives the source instead of the root series.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(object), typeof(ChartBase), new PropertyMetadata(OnDataSourceChanged));

        /// <summary>
        /// Mirrors the BackgroundWorker's ProgressPercentage (0 to 100) while the data source is
        /// preprocessed in the background.
        /// </summary>
        public static readonly DependencyProperty DataSourcePreprocessingProgressProperty = DependencyProperty.Register(
            "DataSourcePreprocessingProgress", typeof(int), typeof(ChartBase), new PropertyMetadata(0, OnDataSourcePreprocessingProgressChanged));

        /// <summary>
        /// Defaults to the double.MaxValue sentinel; any change schedules a full rebuild because
        /// margins affect the coordinate system size.
        /// </summary>
        public static readonly DependencyProperty InnerMarginsProperty = DependencyProperty.Register(
            "InnerMargins", typeof(Thickness), typeof(ChartBase), new PropertyMetadata(defaultInnerMargins, OnInnerMarginsChanged));

        /// <summary>
        /// Default Right; AttachLegend uses it to pick which of the four legend panels receives the
        /// Legend, and a change only redraws.
        /// </summary>
        public static readonly DependencyProperty LegendDockProperty = DependencyProperty.Register(
            "LegendDock", typeof(Dock), typeof(ChartBase), new PropertyMetadata(Dock.Right, OnLegendDockChanged));

        /// <summary>
        /// The Legend instance created in the constructor; ProcessLegend moves it between legend
        /// panels.
        /// </summary>
        public static readonly DependencyProperty LegendProperty = DependencyProperty.Register(
            "Legend", typeof(Common.Legend), typeof(ChartBase), new PropertyMetadata(OnLegendChanged));

        /// <summary>
        /// Default false; its callback turns the value into Legend.Visibility and schedules a
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty LegendVisibleProperty = DependencyProperty.Register(
            "LegendVisible", typeof(bool), typeof(ChartBase), new PropertyMetadata(false, OnLegendVisibleChanged));

        /// <summary>
        /// Default false; for non-pie charts the callback adds or removes a glare overlay on the
        /// root series.
        /// </summary>
        public static readonly DependencyProperty GlareCoverVisibleProperty = DependencyProperty.Register(
            "GlareCoverVisible", typeof(bool), typeof(ChartBase), new PropertyMetadata(false, OnGlareCoverVisibleChanged));

        /// <summary>
        /// Replaced with a freshly built collection by CreateLegendItems on every successful
        /// FinishUpdatingChartVisual pass.
        /// </summary>
        public static readonly DependencyProperty LegendItemCollectionProperty = DependencyProperty.Register(
            "LegendItemCollection", typeof(Common.LegendItemCollection), typeof(ChartBase), new PropertyMetadata(OnLegendItemCollectionChanged));

        /// <summary>
        /// Default DashedLine; forwarded to the root series on change.
        /// </summary>
        public static readonly DependencyProperty SelectionVisualHintProperty = DependencyProperty.Register(
            "SelectionVisualHint", typeof(SelectionVisualHint), typeof(ChartBase), new PropertyMetadata(SelectionVisualHint.DashedLine, OnSelectionVisualHintChanged));

        /// <summary>
        /// User palette; a change goes through Palette.UpdateEffectivePalette, and it is
        /// EffectivePalette whose callback feeds the colors to ChartPalette.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(
             "Palette", typeof(Palette), typeof(ChartBase), new PropertyMetadata(OnPaletteChanged));

        /// <summary>
        /// The palette actually used; its callback hands it to ChartPalette.DataPointsPalette,
        /// rebuilds legend items and redraws.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty = DependencyProperty.Register(
             "EffectivePalette", typeof(Palette), typeof(ChartBase), new PropertyMetadata(OnEffectivePaletteChanged));

        /// <summary>
        /// The constructor assigns a new ChartAppearance, so its callback runs once during
        /// construction and needs ChartPalette to exist already.
        /// </summary>
        public static readonly DependencyProperty AppearanceProperty = DependencyProperty.Register(
             "Appearance", typeof(ChartAppearance), typeof(ChartBase), new PropertyMetadata(OnAppearanceChanged));

        /// <summary>
        /// Default true; copied into the plain CLR property DataPointSubsamplingEnabledShadow on
        /// change and in the constructor.
        /// </summary>
        public static readonly DependencyProperty DataPointSubsamplingEnabledProperty = DependencyProperty.Register(
            "DataPointSubsamplingEnabled", typeof(bool), typeof(ChartBase), new PropertyMetadata(true, OnDataPointSubsamplingEnabledChanged));

        /// <summary>
        /// Default true; pushed to RootSeries.EnableShadows on change, followed by a redraw.
        /// </summary>
        public static readonly DependencyProperty EnableShadowsProperty = DependencyProperty.Register(
            "EnableShadows", typeof(bool), typeof(ChartBase), new PropertyMetadata(true, OnEnableShadowsChanged));

        /// <summary>
        /// Default true; the constructor copies the default into AnimationManager because a default
        /// never raises the change callback.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register(
            "EnableAnimation", typeof(bool), typeof(ChartBase), new PropertyMetadata(true, OnEnableAnimationChanged));

        public static readonly DependencyProperty AnimationOnLoadProperty = DependencyProperty.Register(
            "AnimationOnLoad", typeof(bool), typeof(ChartBase), new PropertyMetadata(true, OnAnimationOnLoadChanged));

        /// <summary>
        /// Default false; when true, setting DataSource to a non-null value appends an animator of
        /// AnimationDuration length.
        /// </summary>
        public static readonly DependencyProperty AnimateOnDataSourceChangeProperty = DependencyProperty.Register(
            "AnimateOnDataSourceChange", typeof(bool), typeof(ChartBase), new PropertyMetadata(false, OnAnimateOnDataSourceChangeChanged));

        /// <summary>
        /// Default one second; used by Animate(), by the data-source-change animation and as the
        /// series duration in DefaultAnimator.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register(
             "AnimationDuration", typeof(TimeSpan), typeof(ChartBase), new PropertyMetadata(TimeSpan.FromSeconds(1.0), OnAnimationDurationChanged));

        /// <summary>
        /// Default true; forwarded to the root series, gates popup rendering in MouseAtPosition and
        /// ShowPopup, and on its own keeps mouse movement handling active in
        /// ToHandleMouseMovements.
        /// </summary>
        public static readonly DependencyProperty EnableDataPointPopupProperty = DependencyProperty.Register(
            "EnableDataPointPopup", typeof(bool), typeof(ChartBase), new PropertyMetadata(true, OnEnableDataPointPopupChanged));

        /// <summary>
        /// Default one second; reaches the TransitionManager immediately if one exists, otherwise
        /// it is copied when AfterUpdatingChartVisual creates it.
        /// </summary>
        public static readonly DependencyProperty DrillDownTransitionDurationProperty = DependencyProperty.Register(
            "DrillDownTransitionDuration", typeof(TimeSpan), typeof(ChartBase), new PropertyMetadata(TimeSpan.FromSeconds(1.0), OnDrillDownTransitionDurationChanged));

        /// <summary>
        /// Same rule as the drill-down duration: pushed now if a TransitionManager exists, copied
        /// at its creation otherwise.
        /// </summary>
        public static readonly DependencyProperty DrillBackTransitionDurationProperty = DependencyProperty.Register(
            "DrillBackTransitionDuration", typeof(TimeSpan), typeof(ChartBase), new PropertyMetadata(TimeSpan.FromSeconds(1.0), OnDrillBackTransitionDurationChanged));

        /// <summary>
        /// Any change, like a ThemeVariant change, reapplies the theme through Theming.UpdateTheme.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
            "Theme", typeof(string), typeof(ChartBase), new PropertyMetadata(OnThemeChanged));

        /// <summary>
        /// Nullable, so a variant can be left unset and the theme applies without one.
        /// </summary>
        public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register(
            "ThemeVariant", typeof(ThemeVariant?), typeof(ChartBase), new PropertyMetadata(OnThemeVariantChanged));


        #endregion Original Properties & Events


        #endregion Backing Store

        #region Event handlers

        #region Original Events

        /// <summary>
        /// The event is fired during the creation of a datapoint tree from the data source.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> DataSourcePreprocessingProgressChanged;
        /// <summary>
        /// The event is fired when the animation triggered by a “Drill Down” action has completed.
        /// </summary>
        public event EventHandler DrillAnimationCompleted;
        /// <summary>
        /// The event is fired when the mouse cursor enters the datapoint.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> MouseEnterDataPoint;
        /// <summary>
        /// The event is fired when the mouse cursor leaves the datapoint.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> MouseLeaveDataPoint;
        /// <summary>
        /// The event is fired when the mouse cursor enters the series.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> MouseEnterSeries;
        /// <summary>
        /// The event is fired when the mouse cursor leaves the series.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> MouseLeaveSeries;
        /// <summary>
        /// The event is fired when the mouse hovers over the coordinate system.
        /// </summary>
        public event EventHandler<CoordinateSystemPointEventArgs> MouseHoverOverCoordinateSystem;
        /// <summary>
        /// The event is fired when the left mouse button on the chart is pressed.
        /// </summary>
        public event EventHandler<CoordinateSystemPointEventArgs> MouseLeftButtonDownOnCoordinateSystem;
        /// <summary>
        /// The event is fired when the left mouse button on the datapoint is pressed.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> MouseLeftButtonDownOnDataPoint;
        /// <summary>
        /// The event is fired when the left mouse button on the series is pressed.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> MouseLeftButtonDownOnSeries;
        /// <summary>
        /// The event is fired when the left mouse button on the chart is released.
        /// </summary>
        public event EventHandler<CoordinateSystemPointEventArgs> MouseLeftButtonUpOnCoordinateSystem;
        /// <summary>
        /// The event is fired when the left mouse button on the datapoint is released.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> MouseLeftButtonUpOnDataPoint;
        /// <summary>
        /// The event is fired when the left mouse button on the series is released.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> MouseLeftButtonUpOnSeries;
        /// <summary>
        /// The event is fired when the right mouse button on the chart is pressed.
        /// </summary>
        public event EventHandler<CoordinateSystemPointEventArgs> MouseRightButtonDownOnCoordinateSystem;
        /// <summary>
        /// The event is fired when the right mouse button on the datapoint is pressed.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> MouseRightButtonDownOnDataPoint;
        /// <summary>
        /// The event is fired when the right mouse button on the series is pressed.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> MouseRightButtonDownOnSeries;
        /// <summary>
        /// The event is fired when the right mouse button on the chart is released.
        /// </summary>
        public event EventHandler<CoordinateSystemPointEventArgs> MouseRightButtonUpOnCoordinateSystem;
        /// <summary>
        /// The event is fired when the right mouse button on the datapoint is released.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> MouseRightButtonUpOnDataPoint;
        /// <summary>
        /// The event is fired when the right mouse button on the series is released.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> MouseRightButtonUpOnSeries;
        /// <summary>
        /// The event is fired after the data tree creation has completed.
        /// </summary>
        public event EventHandler<EventArgs> DataStructureCreated;
        /// <summary>
        /// The event is fired after custom drawing has completed rendering of the chart.
        /// </summary>
        public event EventHandler<EventArgs> CustomDrawing;
        /// <summary>
        /// The event is fired after animation has completed rendering of the chart.
        /// </summary>
        public event EventHandler<EventArgs> AnimationCompleted;
        /// <summary>
        /// The event is fired when datapoint selection has changed.
        /// </summary>
        public event EventHandler<SelectedDataPointEventArgs> DataPointSelectionChanged;
        /// <summary>
        /// The event is fired when series selection has changed.
        /// </summary>
        public event EventHandler<SelectedSeriesEventArgs> SeriesSelectionChanged;

        #endregion Original Events

        #endregion Event Handlers

        #region data members

        #region Original Data Members

        /// <summary>
        /// The overlay added while GlareCoverVisible is true; kept so the same instance can be
        /// removed when glare is turned off.
        /// </summary>
        private Overlay glareOverlay = null;

        /// <summary>
        /// Backing field of InternalIs3D.
        /// </summary>
        private bool is3D = false;

        /// <summary>
        /// Desired sizes of the left, top, right and bottom legend panels as measured in
        /// ProcessLegend; ChartControlSizeCorrectedForLegendSize subtracts them from the chart
        /// size.
        /// </summary>
        protected Thickness legendMargins = new Thickness(0);

        /// <summary>
        /// Latest mouse event stored by ScheduleMouseHandler; a newer event overwrites it before
        /// the queued callback runs.
        /// </summary>
        private MouseEventArgs mouseEventArgs = null;

        /// <summary>
        /// True from the moment a HandleMouse callback is queued until it starts, so at most one
        /// mouse callback is pending at a time.
        /// </summary>
        private bool isMouseHandlingScheduled = false;

        /// <summary>
        /// Set by the inner grid's left button down and up handlers; while true, ShowPopup hides
        /// the popup and ToHandleMouseMovements may skip hover work.
        /// </summary>
        private bool leftMouseButtonDown = false;

        /// <summary>
        /// One drop shadow effect instance per chart with fixed settings.
        /// </summary>
        internal Effect ShadowEffect = new DropShadowEffect
        {
            Direction = 345,
            Opacity = 0.4,
            BlurRadius = 5,
            ShadowDepth = 3
        };

        #endregion Original Data Members

        /// <summary>
        /// The numeric order matters: ScheduleUpdate keeps the larger of a pending and a new level,
        /// and each level's update work includes that of the levels below it. For example a pending
        /// ChartVisual (1) followed by a SeriesAndChartVisual (3) request becomes 3, while the
        /// reverse order stays at 3.
        /// </summary>
        private enum ChartUpdateLevel
        {
            SeriesAndChartVisual = 3, // everything must be rebuild      
            AfterCoordinateRangesChanged = 2, // objectmodel update must happen, maybe container and axis update,  partial rendering update
            ChartVisual = 1, // just renderers must be updates
            /// <summary>
            /// The state of updateLevel and delayedUpdateLevel when no update is pending;
            /// DoScheduledUpdate and ProcessDelayedUpdateScheduling reset them to it.
            /// </summary>
            None = 0
        }

        /// <summary>
        /// Last valid LayoutRoot size, Size.Empty until the first real layout; ProcessLegend
        /// measures the legend panels against it.
        /// </summary>
        protected Size layoutRootSize = Size.Empty;

        /// <summary>
        /// Anchor for shift-click range selection; set after each click on a data point and cleared
        /// when a ctrl-click deselects.
        /// </summary>
        private DataPoint lastSelectedPoint = null;

        protected bool enableShadows = true;

        /// <summary>
        /// Set at the end of OnApplyTemplate; UpdateSeriesAndChartVisual and
        /// FinishUpdatingChartVisual do nothing before it is true.
        /// </summary>
        protected bool templateLoaded = false;

        protected ComponentArt.Silverlight.DataVisualization.Utils.Animator animator;

        /// <summary>
        /// Starts true and is recomputed from the root series after each data rebuild; combined
        /// with HighlightDataPointOnHover in ActualHighlightDataPointOnHover.
        /// </summary>
        bool anySeriesNeedsDataPointHighlighting = true;

        /// <summary>
        /// Loaded on first use by ActualHighlightTemplate from the "HighlightRectangle" entry of
        /// DefaultDataTemplates.
        /// </summary>
        internal DataTemplate highlightTemplate;

        /// <summary>
        /// Set once in Chart_Loaded; a full rebuild requested before loading returns without work.
        /// </summary>
        protected bool chartLoaded = false;

        protected bool innerGridSized = false;
        /// <summary>
        /// Set once LayoutRoot reports a valid size; ProcessLegend skips legend placement until
        /// then.
        /// </summary>
        protected bool layoutRootSized = false;
        /// <summary>
        /// Result of the last ChartAreasManager.SizeAxisAnnotations call; FinishUpdatingChartVisual
        /// renders only while it is true.
        /// </summary>
        protected bool xyAreaResized = false;
        /// <summary>
        /// False while a full rebuild is in progress and true after CreateDataPoints; it gates the
        /// LayoutCompleted state, annotation sizing on resize, legend population and rendering.
        /// </summary>
        protected bool dataPointsCreated = false;

        protected bool animationInProgress = false;

        /// <summary>
        /// True from RunWorkerAsync until the completion handler; while set, ScheduleUpdate parks
        /// requests in delayedUpdateLevel and FinishUpdatingChartVisual returns at once.
        /// </summary>
        private bool backgroundWorkerActive = false;

        /// <summary>
        /// Each ScheduleUpdate sets its ChartInBuildingMode to true, and FinishUpdatingChartVisual
        /// sets it back to false, on success or after an exception.
        /// </summary>
        internal AnimationManager AnimationManager = new AnimationManager();
        /// <summary>
        /// Holds the UI thread's SynchronizationContext only while background preprocessing runs;
        /// null otherwise.
        /// </summary>
        internal SynchronizationContext SynchronizationContext = null;
        /// <summary>
        /// Level of the single pending Dispatcher update; None means no DoScheduledUpdate callback
        /// is queued.
        /// </summary>
        ChartUpdateLevel updateLevel = ChartUpdateLevel.None;
        /// <summary>
        /// Highest level requested while the background worker runs, replayed by
        /// ProcessDelayedUpdateScheduling after completion.
        /// </summary>
        ChartUpdateLevel delayedUpdateLevel = ChartUpdateLevel.None;

        /// <summary>
        /// Reason text of the pending update, passed to the update methods and used in trace
        /// messages.
        /// </summary>
        string updateReason = "";
        string delayedUpdateReason = "";
        /// <summary>
        /// Data point under the mouse at the last MouseAtPosition call; comparing against it
        /// decides which enter and leave events fire. Reset on rebuild and on mouse leave.
        /// </summary>
        protected DataPoint activeDataPoint = null;

        /// <summary>
        /// Series under the mouse, tracked like activeDataPoint to raise MouseEnterSeries and
        /// MouseLeaveSeries only on change.
        /// </summary>
        protected Series activeSeries = null;

        /// <summary>
        /// Filled in the constructor from the static resource cache; DefaultDataTemplates reloads
        /// it if it is ever null.
        /// </summary>
        protected ResourceDictionary defaultDataTemplates = null;

        /// <summary>
        /// The "Values" entry of the axis annotation resource, loaded once in the constructor.
        /// </summary>
        protected AxisAnnotationSchemeCollection axisAnnotationList = null;

        /// <summary>
        /// The chart's own node; RootSeries, XAxis and any global YAxis nodes are attached under
        /// it.
        /// </summary>
        ObjectModelNode objectModelNode = null;

        /// <summary>
        /// Parent of objectModelNode; it stores the chart's BuildState, which ChartState reads and
        /// writes.
        /// </summary>
        ObjectModelNode rootObjectModelNode = null;

        /// <summary>
        /// Created lazily after the first render with a non-null data source; once present,
        /// DataSource changes and drill calls go through it.
        /// </summary>
        private TransitionManager transitionManager = null;

        /// <summary>
        /// Binding of InternalVisibility to this control's own Visibility, set up in
        /// SetupInternalVisibility.
        /// </summary>
        private Binding internalVisibilityBinding = null;

        /// <summary>
        /// Current data source, written either directly or by the transition manager through
        /// SetDataSource.
        /// </summary>
        private object internalDataSource = null;

        /// <summary>
        /// A new worker is created for each background full rebuild.
        /// </summary>
        internal BackgroundWorker backgroundWorker = null;

        /// <summary>
        /// Removed from InnerGrid at the start of the next rendering pass if it is set.
        /// </summary>
        private UIElement exceptionMessageElement = null;

        internal TextBlock InfoText;

        /// <summary>
        /// Template root; it hosts AreaMembersContainer and reports sizes to
        /// LayoutRoot_SizeChanged.
        /// </summary>
        internal Grid LayoutRoot;

        /// <summary>
        /// Off-screen host used by Measure to measure elements that have no parent.
        /// </summary>
        internal Grid MeasuringGrid;

        /// <summary>
        /// Rebuilt on every DefaultAnimator call.
        /// </summary>
        private ChartAnimator defaultAnimator = null;

        /// <summary>
        /// Set when Animate is called between BeginUpdate and EndUpdate; EndUpdate then runs one
        /// animation with animationWaitingForEndUpdateDuration, and only the last requested
        /// duration is kept.
        /// </summary>
        private bool animationWaitingForEndUpdate = false;

        private TimeSpan animationWaitingForEndUpdateDuration;

        private int tracingDepth = 0;

        private string nameCache = null;

        protected Point mousePosition = new Point(0, 0);

        /// <summary>
        /// Kind of the pending coalesced mouse event; HandleMouse dispatches on it and resets it to
        /// MouseInactive.
        /// </summary>
        private MouseActionKind mouseActionKind = MouseActionKind.MouseInactive;
        #endregion data members

        #region Constructors

        /// <summary>
        /// ChartBase constructor
        /// </summary>
        /// 
        public ChartBase()
        {

            // Selects the default style for ChartBase, whose template must provide the parts
            // OnApplyTemplate looks up.
            this.DefaultStyleKey = typeof(ChartBase);
            this.UseLayoutRounding = true;
            this.MinHeight = 10;
            this.MinWidth = 10;
            // Full rebuilds run data preprocessing on a BackgroundWorker unless this is turned
            // off.
            this.ProcessDataSourceInBackgroundThread = true;
            // Copies the default EnableAnimation value, because the property's change callback
            // never runs for a default.
            AnimationManager.AnimationEnabled = this.EnableAnimation;
            this.AreaMembersContainer = new Grid();
            // Must come before anything touching RootSeries, XAxis, YAxis or CoordinatesMapping,
            // since all of those properties delegate to ChartAreasManager.
            this.ChartAreasManager = new ChartAreasManager(this);
            // The root node holds the build state and the chart's node hangs beneath it, so
            // ChartState can be set on the next line.
            rootObjectModelNode = new ObjectModelNode(this);
            objectModelNode = new ObjectModelNode(this);
            rootObjectModelNode.AddPropertyChild(objectModelNode, null);
            this.ChartState = BuildState.Loading;
            // Both resources come from embedded XAML; default data templates go through the static
            // cache shared by all charts.
            defaultDataTemplates = GetDefaultDataTemplates();
            axisAnnotationList = GetAxisAnnotationList();
            this.ChartPalette = new ChartPalette();
            // Any ChartPalette property change schedules a redraw without a data rebuild.
            this.ChartPalette.PropertyChanged += ChartPalette_PropertyChanged;
            // Raises OnAppearanceChanged, which writes to ChartPalette, so ChartPalette has to be
            // created first.
            this.Appearance = new ChartAppearance();

            // Links the root series back to this chart and gives it the id "Root" before any data
            // is attached.
            this.RootSeries.Owner = this;
            this.RootSeries.InternalySetChart = this;
            this.RootSeries.Id = "Root";
            this.RootSeries.EnableDataPointPopup = this.EnableDataPointPopup;
            this.RelativeDonutInnerCircleRadius = 0.25;
            this.ActualHighlightXCoordinateOnHover = false;
            this.HighlightDataPointOnHover = true;
            // Size.Empty never equals a real size, so the first valid InnerGrid size always passes
            // the change test in InnerGrid_SizeChanged.
            this.InnerGridSize = Size.Empty;

            // Captures SeriesPath at construction; in the code shown nothing else writes
            // InternalSeriesPath.
            this.InternalSeriesPath = this.SeriesPath;
            this.DataPointSubsamplingEnabledShadow = this.DataPointSubsamplingEnabled;
            // Besides storing false, the setter pushes the flag into CoordinatesMapping and
            // schedules a redraw.
            this.InternalIs3D = false;

            this.SizeChanged += new SizeChangedEventHandler(Chart_SizeChanged);
            this.Loaded += new RoutedEventHandler(Chart_Loaded);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Chart_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(Chart_MouseLeftButtonUp);
            this.MouseRightButtonDown += new MouseButtonEventHandler(Chart_MouseRightButtonDown);
            this.MouseRightButtonUp += new MouseButtonEventHandler(Chart_MouseRightButtonUp);
            // The chart handles its own MouseEnterDataPoint and MouseLeaveDataPoint events to
            // drive hover highlighting, so these run alongside user handlers.
            this.MouseEnterDataPoint += new EventHandler<SelectedDataPointEventArgs>(Chart_MouseEnterDataPoint);
            this.MouseLeaveDataPoint += new EventHandler<SelectedDataPointEventArgs>(Chart_MouseLeaveDataPoint);
            // LayoutUpdated marks layout completion and re-enables animation after each render
            // once data points exist.
            this.LayoutUpdated += new EventHandler(Chart_LayoutUpdated);

            // The legend starts collapsed to match LegendVisible's default of false.
            this.Legend = new Common.Legend();
            this.Legend.Margin = new Thickness(5);
            this.Legend.Visibility = Visibility.Collapsed;
            // Registers the root series and x-axis nodes under the chart's node with their
            // property names.
            this.ObjectModelNode.AddPropertyChild(RootSeries.ObjectModelNode, "RootSeries");
            this.ObjectModelNode.AddPropertyChild(XAxis.ObjectModelNode, "XAxis");
            this.SelectedDataPoints = new ObservableCollection<DataPoint>();
            // Keeps each point's Selected flag in step with membership in SelectedDataPoints.
            this.SelectedDataPoints.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedDataPoints_CollectionChanged);
            // Binds InternalVisibility to Visibility so later visibility changes reach
            // OnInternalVisibilityChanged.
            SetupInternalVisibility();
        }

        #endregion Constructors

        #region Theming

        /// <summary>
        /// Any palette property change only redraws.
        /// </summary>
        void ChartPalette_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            InvalidateChartVisual("Palette changed");
        }

        #endregion Theming

        #region Destructors

        /// <summary>
        /// Unsubscribes the size, collection-changed and layout handlers, disposes the palette and
        /// detaches data sources from the root series. Removing with new delegate instances works
        /// because C# delegate equality compares target and method.
        /// </summary>
        public void Dispose()
        {
            if (LayoutRoot != null)
            {
                LayoutRoot.SizeChanged -= new SizeChangedEventHandler(LayoutRoot_SizeChanged);
            }
            this.SizeChanged -= new SizeChangedEventHandler(Chart_SizeChanged);
            if (InnerGrid != null)
            {
                InnerGrid.SizeChanged -= new SizeChangedEventHandler(InnerGrid_SizeChanged);
            }
            if (this.SelectedDataPoints != null)
            {
                this.SelectedDataPoints.CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectedDataPoints_CollectionChanged);
            }
            if (this.ChartPalette != null)
            {
                this.ChartPalette.Dispose();
            }
            this.RootSeries.DetachDataSources();
            this.LayoutUpdated -= new EventHandler(Chart_LayoutUpdated);
        }

        #endregion Destructors

        /// <summary>
        /// The chart's object model node, exposed for attaching axis and series nodes.
        /// </summary>
        internal ObjectModelNode ObjectModelNode
        {
            get
            {
                return this.objectModelNode;
            }
        }

        /// <summary>
        /// Event handler for the Chart being measured, for the calculation
        /// of the size of all Chart parts according to the available space.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">SizeChangedEventArgs</param>
        private void Chart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The chart's size is handed to HandleNewControlSize.
            this.HandleNewControlSize(e.NewSize);
        }


        /// <summary>
        /// Shrinks the new size by Padding and applies it to the template's MainGrid. Example:
        /// 400x300 with padding 10 on each side gives MainGrid and ChartControlSize 380x280, a full
        /// rebuild, and a clip of 0,0,400,300 so nothing draws outside the control. A size with
        /// zero width or height skips all of this; exactly 0x0 also hides the popup.
        /// </summary>
        private void HandleNewControlSize(Size newSize)
        {
            if (newSize.Width > 0 && newSize.Height > 0)
            {
                Grid mainGrid = this.GetTemplateChild("MainGrid") as Grid;

                // Clamped at zero so padding larger than the control never yields a negative size.
                double width = Math.Max(0, newSize.Width - Padding.Left - Padding.Right);
                double height = Math.Max(0, newSize.Height - Padding.Top - Padding.Bottom);

                mainGrid.Width = width;
                mainGrid.Height = height;


                this.ChartControlSize = new Size(width, height);

                this.InvalidateSeriesAndChartVisual("Chart_SizeChanged: (" + ((int)newSize.Width).ToString() + "," + ((int)newSize.Height).ToString() + ")");
                this.Clip = new RectangleGeometry { Rect = new Rect(0, 0, newSize.Width, newSize.Height) };
            }
            // A 0x0 size, as when the control is collapsed, hides any open popup.
            if (newSize.Width == 0 && newSize.Height == 0 && this.ChartPopup != null)
                this.ChartPopup.Hide();
        }

        /// <summary>
        /// Keep track of our loading progress through the data loading, data processing, visualization and layout phases. 
        /// Also, disable animation on layout updates.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs after every layout pass; until data points exist it does nothing, and
            // afterwards it marks the build as LayoutCompleted and lets animation start again
            // after FinishUpdatingChartVisual turned CanAnimate off.
            if (this.dataPointsCreated)
            {
                this.ChartState = BuildState.LayoutCompleted;
                this.AnimationManager.CanAnimate = true;
            }
        }




        /// <summary>
        /// Handles the control template logic.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Looks up the template parts, wires size and mouse handlers, hands the stacks and
            // spacers to ChartAreasManager, and only then sets templateLoaded and schedules a full
            // rebuild.
            TraceEnter("Applying Template");

            base.OnApplyTemplate();
            Licensing.VerifyLicense(this);


            // Text for information if Chart is empty
            this.InfoText = this.GetTemplateChild("InfoText") as TextBlock;

            // the layout root element with event handling for the size properties
            this.LayoutRoot = this.GetTemplateChild("LayoutRoot") as Grid;
            // LayoutRoot sizes feed layoutRootSize, which legend measuring depends on.
            this.LayoutRoot.SizeChanged += new SizeChangedEventHandler(LayoutRoot_SizeChanged);
            this.LayoutRoot.UseLayoutRounding = true;
            // The container for area members is created in the constructor and placed into the
            // template here.
            this.LayoutRoot.Children.Add(this.AreaMembersContainer);
            this.ChartPopup = this.GetTemplateChild("ChartPopup") as DashboardPopup;
            this.PopupParent = this.GetTemplateChild("PopupParent") as Grid;

            this.TopLeftCorner = this.GetTemplateChild("TopLeftCorner") as Rectangle;
            // The top-left corner's size gives the axis area offsets, so axis areas line up with
            // the coordinate system.
            this.TopLeftCorner.SizeChanged += new SizeChangedEventHandler(TopLeftCorner_SizeChanged);

            // a grid for measuring purposes
            this.MeasuringGrid = this.GetTemplateChild("MeasuringGrid") as Grid;

            // the Grid of all ChartAreas
            this.InnerGrid = this.GetTemplateChild("InnerGrid") as Grid;
            // InnerGrid holds the coordinate system; its size drives the coordinate mapping and
            // its mouse events drive hover, popup and selection.
            this.InnerGrid.UseLayoutRounding = true;
            this.InnerGrid.SizeChanged += new SizeChangedEventHandler(InnerGrid_SizeChanged);
            this.InnerGrid.MouseEnter += new MouseEventHandler(this.InnerGrid_MouseEnter);
            this.InnerGrid.MouseLeave += new MouseEventHandler(this.InnerGrid_MouseLeave);
            this.InnerGrid.MouseMove += new MouseEventHandler(this.InnerGrid_MouseMove);
            this.InnerGrid.MouseLeftButtonDown += new MouseButtonEventHandler(InnerGrid_MouseLeftButtonDown);
            this.InnerGrid.MouseLeftButtonUp += new MouseButtonEventHandler(InnerGrid_MouseLeftButtonUp);
            this.InnerGrid.MouseRightButtonDown += new MouseButtonEventHandler(InnerGrid_MouseRightButtonDown);
            this.InnerGrid.MouseRightButtonUp += new MouseButtonEventHandler(InnerGrid_MouseRightButtonUp);

            // Syncs orientation and 3D mode into the mapping before the first render.
            this.CoordinatesMapping.IsHorizontal = this.IsHorizontal;
            this.CoordinatesMapping.Is3D = this.InternalIs3D;

            // The four stacks and spacers around the inner grid are where ChartAreasManager places
            // axes and legends.
            this.ChartAreasManager.TopStack = this.GetTemplateChild("TopStack") as StackPanel;
            this.ChartAreasManager.BottomStack = this.GetTemplateChild("BottomStack") as StackPanel;
            this.ChartAreasManager.LeftStack = this.GetTemplateChild("LeftStack") as StackPanel;
            this.ChartAreasManager.RightStack = this.GetTemplateChild("RightStack") as StackPanel;
            this.ChartAreasManager.TopSpacer = this.GetTemplateChild("TopSpacer") as Rectangle;
            this.ChartAreasManager.LeftSpacer = this.GetTemplateChild("LeftSpacer") as Rectangle;
            this.ChartAreasManager.BottomSpacer = this.GetTemplateChild("BottomSpacer") as Rectangle;
            this.ChartAreasManager.RightSpacer = this.GetTemplateChild("RightSpacer") as Rectangle;

            // Pie charts have no axes, so their side stacks stretch across the full edge.
            if (this is PieChart)
            {
                this.ChartAreasManager.TopStack.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.ChartAreasManager.BottomStack.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.ChartAreasManager.LeftStack.VerticalAlignment = VerticalAlignment.Stretch;
                this.ChartAreasManager.RightStack.VerticalAlignment = VerticalAlignment.Stretch;
            }

            // templateLoaded must be set before invalidating, or the scheduled rebuild would
            // return without work.
            this.templateLoaded = true;
            this.InvalidateSeriesAndChartVisual("OnApplyTemplate()");
            TraceExit("Applying Template");
        }

        /// <summary>
        /// Last reported size of the TopLeftCorner template part.
        /// </summary>
        internal Size TopLeftCornerSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores the size and passes width and height to ChartAreasManager as the axis area
        /// offsets.
        /// </summary>
        private void TopLeftCorner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.TopLeftCornerSize = e.NewSize;
            this.ChartAreasManager.UpdateAxisAreasOffset(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// Owns the root series, axes, coordinate mapping and layout panels; many chart properties
        /// simply delegate to it.
        /// </summary>
        internal ChartAreasManager ChartAreasManager
        {
            get;
            set;
        }

        /// <summary>
        /// The four legend panels belong to ChartAreasManager; these properties only pass them
        /// through.
        /// </summary>
        internal StackPanel LeftLegendsPanel
        {
            get
            {
                return ChartAreasManager.LeftLegendsPanel;
            }
        }


        internal StackPanel RightLegendsPanel
        {
            get
            {
                return ChartAreasManager.RightLegendsPanel;
            }
        }


        internal StackPanel TopLegendsPanel
        {
            get
            {
                return ChartAreasManager.TopLegendsPanel;
            }
        }


        internal StackPanel BottomLegendsPanel
        {
            get
            {
                return ChartAreasManager.BottomLegendsPanel;
            }
        }

        /// <summary>
        /// Target element for popup coordinates: MouseAtPosition transforms CenterCanvas points
        /// into it and ShowPopup places the popup relative to it.
        /// </summary>
        internal Grid PopupParent { get; set; }


        // for  internal Visibility control, will change future
        void SetupInternalVisibility()
        {
            // Binds to this control's own Visibility so that any change of it, including one set
            // directly as a dependency property, raises OnInternalVisibilityChanged.
            this.internalVisibilityBinding = new Binding("Visibility");
            this.internalVisibilityBinding.Source = this;
            this.SetBinding(ChartBase.InternalVisibilityProperty, this.internalVisibilityBinding);
        }

        internal Visibility InternalVisibility
        {
            get { return (Visibility)this.GetValue(InternalVisibilityProperty); }
            set { this.SetValue(InternalVisibilityProperty, value); }
        }

        static void OnInternalVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            // Only the new value matters: Visible schedules a redraw, anything else does nothing
            // here.
            chart.HandleVisibilityChange((Visibility)(e.NewValue) == Visibility.Visible);
        }

        /// <summary>
        /// UpdateChartVisual and FinishUpdatingChartVisual skip their work while the chart is not
        /// visible, so becoming visible has to request the redraw that was skipped.
        /// </summary>
        void HandleVisibilityChange(bool visible)
        {
            if (visible)
            {
                this.InvalidateChartVisual("Visibility changed");
            }
        }

        /// <summary>
        /// Trigger the proper data processing and rendering operation(s) once the chart has been fully loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so the load-time work runs only for the first Loaded
            // event.
            this.Loaded -= new RoutedEventHandler(Chart_Loaded);
            TraceEnter("Loading");
            this.chartLoaded = true;
            // chartLoaded must be true before this call, or UpdateSeriesAndChartVisual would
            // return without work.
            this.InvalidateSeriesAndChartVisual("Loading");
            TraceExit("Loading");




            // Theme and effective palette are applied after loading, each through its own helper.
            Theming.UpdateTheme(this);
            Palette.UpdateEffectivePalette(this);

            nameCache = this.Name;
        }

        /// <summary>
        /// Handle sizing information while the layout is being computed (nd that the space for all chart areas
        /// is available).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // when visual structure is first created, this handler is called with a value of e.NewSize {Width:0 Height:0}
            // then when layout is calculated it is called with the real size

            if (Utils.IsValidActualSize(this.LayoutRoot))
            {
                TraceEnter("LayoutRoot_SizeChanged = " + e.NewSize);

                // Stores the size used as the measuring constraint for the legend panels and
                // unlocks ProcessLegend.
                this.layoutRootSize = e.NewSize;
                this.layoutRootSized = true;

                TraceExit("LayoutRoot_SizeChanged");
            }
        }

        /// <summary>
        /// Handle sizing information while the layout is being computed individually per chart area 
        /// (i.e. this is not the global layout computationg as LayoutRoot_SizedChanged handles it). 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The reason string carries old and new size into the scheduled update for tracing.
            string reason = "InnerGrid_SizeChanged = " + e.PreviousSize + " --> " + e.NewSize;
            TraceEnter(reason);

            this.innerGridSized = false;

            if (Utils.IsValidActualSize(this.InnerGrid))
            {
                // Sizes of 2 pixels or less are ignored, as are repeats of the stored size: a
                // 1x500 grid does nothing, while 2.5x3 is handled.
                if (e.NewSize.Width > 2 && e.NewSize.Height > 2)
                {
                    if (this.InnerGridSize != e.NewSize)
                    {
                        this.HandleCoordinateSystemSize(e.NewSize);
                        // A resize of the coordinate system only redraws; it does not rebuild the
                        // data tree.
                        this.InvalidateChartVisual(reason);
                    }
                }
            }
            TraceExit(reason);
        }

        /// <summary>
        /// Stores the new coordinate system size and gives it to the mapping. Once data points
        /// exist, axis annotations are resized and xyAreaResized updated. For XY charts InnerGrid
        /// is clipped 100 pixels larger along one side: a vertical 600x400 chart gets a clip of
        /// 0,0,600,500 and a horizontal one 0,0,700,400.
        /// </summary>
        internal void HandleCoordinateSystemSize(Size coordinateSystemSize)
        {
            this.InnerGridSize = coordinateSystemSize;
            this.CoordinatesMapping.Width = coordinateSystemSize.Width;
            this.CoordinatesMapping.Height = coordinateSystemSize.Height;
            if (this.dataPointsCreated)
            {
                this.xyAreaResized = this.ChartAreasManager.SizeAxisAnnotations();
            }
            if (this is XYChart)
            {
                RectangleGeometry clip = new RectangleGeometry();
                if (IsHorizontal)
                    clip.Rect = new Rect(0, 0, coordinateSystemSize.Width + 100, coordinateSystemSize.Height);
                else
                    clip.Rect = new Rect(0, 0, coordinateSystemSize.Width, coordinateSystemSize.Height + 100);
                if (InnerGrid != null)
                {
                    InnerGrid.Clip = clip;
                }
            }

        }
        /// <summary>
        /// Wrapper of SeriesValueProperty; setting it schedules a full rebuild.
        /// </summary>
        public string SeriesPath
        {
            get { return (string)GetValue(SeriesValueProperty); }
            set { SetValue(SeriesValueProperty, value); }
        }

        private static void OnSeriesValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.InvalidateSeriesAndChartVisual("SeriesValue changed");
        }


        /// <summary>
        /// Path handed to the root series; setting it schedules a full rebuild.
        /// </summary>
        public string XPath
        {
            get { return (string)GetValue(XPathProperty); }
            set { SetValue(XPathProperty, value); }
        }

        private static void OnXPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.RootSeries.XPath = (string)e.NewValue;
            chart.InvalidateSeriesAndChartVisual("OnXPathChanged");
        }

        /// <summary>
        /// Internal wrapper of RelativeDonutInnerCircleRadiusProperty.
        /// </summary>
        internal double RelativeDonutInnerCircleRadius
        {
            get { return (double)GetValue(RelativeDonutInnerCircleRadiusProperty); }
            set
            {
                SetValue(RelativeDonutInnerCircleRadiusProperty, value);

            }
        }

        private static void OnRelativeDonutInnerCircleRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
        }

        /// <summary>
        /// Internal wrapper of RelativeDonutOuterCircleRadiusProperty; a changed value is passed on
        /// to CoordinatesMapping.
        /// </summary>
        internal double RelativeDonutOuterCircleRadius
        {
            get { return (double)GetValue(RelativeDonutOuterCircleRadiusProperty); }
            set
            {
                SetValue(RelativeDonutOuterCircleRadiusProperty, value);

            }
        }

        private static void OnRelativeDonutOuterCircleRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.CoordinatesMapping.RelativeOuterCircleRadius = (double)e.NewValue;
        }


        /// <summary>
        /// Public data source; its change callback forwards the value to InternalDataSource.
        /// </summary>
        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void OnDataSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            // Goes through the InternalDataSource setter, which picks either the transition
            // manager or the direct path.
            chart.InternalDataSource = e.NewValue;
            // Clearing the source to null never starts this animation.
            if (chart.AnimateOnDataSourceChange && e.NewValue != null)
                chart.AnimationManager.AppendAnimator(chart, chart.AnimationDuration);

        }

        /// <summary>
        /// Short debug text for a data source: "{null}" for null, "{List`1[3]}" for a generic List
        /// of 3 items, and just the braced type name for anything that is not an ICollection.
        /// </summary>
        internal static string ToString(object dataSource)
        {
            if (dataSource == null)
                return "{null}";
            string nm = "{" + dataSource.GetType().Name;
            if (dataSource is System.Collections.ICollection)
            {
                nm += "[" + (dataSource as System.Collections.ICollection).Count + "]}";
            }
            else
            {
                nm += "}";
            }
            return nm;
        }


        /// <summary>
        /// Set only in the constructor in the code shown.
        /// </summary>
        internal string InternalSeriesPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Backing accessor for the current data source, fed by OnDataSourceChanged.
        /// </summary>
        internal object InternalDataSource
        {
            get
            {
                return this.internalDataSource;
            }
            set
            {
                // The field is written here and, when the source goes straight through, again in
                // SetDataSource.
                this.internalDataSource = value;
                if (this.transitionManager != null)
                {
                    // After the first render with data, the new source goes to the transition
                    // manager, which decides how and when it reaches SetDataSource.
                    this.transitionManager.DataSource = this.internalDataSource;
                }
                else
                {
                    // Before a transition manager exists, the source goes straight to the root
                    // series.
                    this.SetDataSource(this.internalDataSource);
                }
            }
        }

        /// <summary>
        /// Stores the source and hands it to the root series through DataSourceShadow.
        /// </summary>
        internal void SetDataSource(Object newDataSource)
        {
            this.internalDataSource = newDataSource;
            this.RootSeries.DataSourceShadow = newDataSource;
        }


        /// <summary>
        /// Public wrapper of the preprocessing progress percentage.
        /// </summary>
        public int DataSourcePreprocessingProgress
        {
            get { return (int)GetValue(DataSourcePreprocessingProgressProperty); }
            set { SetValue(DataSourcePreprocessingProgressProperty, value); }
        }

        private static void OnDataSourcePreprocessingProgressChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;

        }


        /// <summary>
        /// Explicit margins around the coordinate system; while equal to the double.MaxValue
        /// sentinel, fractional margins are used instead.
        /// </summary>
        public Thickness InnerMargins
        {
            get { return (Thickness)GetValue(InnerMarginsProperty); }
            set { SetValue(InnerMarginsProperty, value); }
        }

        private static void OnInnerMarginsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.InvalidateSeriesAndChartVisual("InnerMargins changed");
        }

        /// <summary>
        /// Decides which legend panel AttachLegend uses.
        /// </summary>
        public Dock LegendDock
        {
            get { return (Dock)GetValue(LegendDockProperty); }
            set { SetValue(LegendDockProperty, value); }
        }

        private static void OnLegendDockChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.InvalidateChartVisual("LegendDock changed");
        }

        public Common.Legend Legend
        {
            get { return (Common.Legend)GetValue(LegendProperty); }
            set { SetValue(LegendProperty, value); }
        }

        private static void OnLegendChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
        }


        /// <summary>
        /// Public wrapper; its callback also sets Legend.Visibility.
        /// </summary>
        public bool LegendVisible
        {
            get { return (bool)GetValue(LegendVisibleProperty); }
            set { SetValue(LegendVisibleProperty, value); }
        }

        private static void OnLegendVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            // Setting Legend.Visibility here makes ProcessLegend and PopulateLegend, which check
            // either the flag or the visibility, treat the legend as shown or hidden.
            chart.Legend.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            chart.InvalidateChartVisual("Legend visibility changed");

        }


        public bool GlareCoverVisible
        {
            get { return (bool)GetValue(GlareCoverVisibleProperty); }
            set { SetValue(GlareCoverVisibleProperty, value); }
        }

        /// <summary>
        /// For non-pie charts, true builds a glare overlay through OverlayTypeConverter and adds it
        /// to the root series, and false removes the stored overlay. Pie charts get no overlay, but
        /// every chart type redraws.
        /// </summary>
        private static void OnGlareCoverVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            if (!(chart is PieChart))
            {
                if ((bool)e.NewValue)
                {
                    chart.glareOverlay = new OverlayTypeConverter().ConvertFrom("Glare") as Overlay;
                    if (chart.glareOverlay != null)
                        chart.RootSeries.Overlays.Add(chart.glareOverlay);
                }
                else
                {
                    chart.RootSeries.Overlays.Remove(chart.glareOverlay);
                }
            }

            chart.InvalidateChartVisual("Glare Visibility Changed");
        }

        public Common.LegendItemCollection LegendItemCollection
        {
            get { return (Common.LegendItemCollection)GetValue(LegendItemCollectionProperty); }
            set { SetValue(LegendItemCollectionProperty, value); }
        }

        private static void OnLegendItemCollectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
        }

        /// <summary>
        /// Exposes the root series group as the top of the series tree.
        /// </summary>
        public CompositeSeries SeriesHierarchyRoot
        {
            get
            {
                return this.RootSeries;
            }
        }

        /// <summary>
        /// Color source for series and data points; constructed in the constructor, its property
        /// changes trigger redraws.
        /// </summary>
        public ChartPalette ChartPalette { get; internal set; }

        /// <summary>
        /// Public wrapper; the value is forwarded to the root series.
        /// </summary>
        public SelectionVisualHint SelectionVisualHint
        {
            get { return (SelectionVisualHint)GetValue(SelectionVisualHintProperty); }
            set { SetValue(SelectionVisualHintProperty, value); }
        }

        private static void OnSelectionVisualHintChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.RootSeries.SelectionVisualHint = (SelectionVisualHint)e.NewValue;
        }


        /// <summary>
        /// Setting it recomputes EffectivePalette through Palette.UpdateEffectivePalette.
        /// </summary>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            Palette.UpdateEffectivePalette(chart);
        }

        /// <summary>
        /// Its change callback passes the palette to ChartPalette, rebuilds legend items if data
        /// points exist and redraws.
        /// </summary>
        public Palette EffectivePalette
        {
            get { return (Palette)GetValue(EffectivePaletteProperty); }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;

            chart.ChartPalette.DataPointsPalette = (Palette)e.NewValue;
            chart.PopulateLegend();
            chart.InvalidateChartVisual("Effective palette changed");
        }

        /// <summary>
        /// Setting it forwards the appearance to ChartPalette and redraws.
        /// </summary>
        public ChartAppearance Appearance
        {
            get { return (ChartAppearance)GetValue(AppearanceProperty); }
            set { SetValue(AppearanceProperty, value); }
        }

        private static void OnAppearanceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.ChartPalette.Appearance = (ChartAppearance)e.NewValue;
            chart.InvalidateChartVisual("Appearance changed");
        }

        public bool DataPointSubsamplingEnabled
        {
            get { return (bool)GetValue(DataPointSubsamplingEnabledProperty); }
            set { SetValue(DataPointSubsamplingEnabledProperty, value); }
        }

        private static void OnDataPointSubsamplingEnabledChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.DataPointSubsamplingEnabledShadow = (bool)e.NewValue;
        }

        /// <summary>
        /// Plain CLR mirror of DataPointSubsamplingEnabled, set in the constructor and by the
        /// property's change callback.
        /// </summary>
        internal bool DataPointSubsamplingEnabledShadow
        {
            get;
            set;
        }

        /// <summary>
        /// Animation timings of the root series' sub-series, exposed directly.
        /// </summary>
        public ObservableCollection<AnimationTiming> SeriesAnimationTimings
        {
            get
            {
                return this.RootSeries.SubSeriesAnimationTimings;
            }
        }


        /// <summary>
        /// The root series' custom drawing canvas, exposed directly.
        /// </summary>
        public CustomDrawingCanvas CustomDrawingCanvas
        {
            get
            {
                return this.RootSeries.CustomDrawingCanvas;
            }
        }

        /// <summary>
        /// Return internal series structure
        /// </summary>
        public SeriesCollection DataSeries
        {
            // Reads and writes RootSeries.SubSeries directly, so replacing the collection replaces
            // the chart's top-level series.
            get
            {
                return this.RootSeries.SubSeries;
            }
            set
            {
                this.RootSeries.SubSeries = value;
            }
        }

        /// <summary>
        /// Overlays live on the root series; the glare overlay is added to the same collection.
        /// </summary>
        public OverlayCollection Overlays
        {
            get
            {
                return this.RootSeries.Overlays;
            }
            set
            {
                this.RootSeries.Overlays = value;
            }
        }


        /// <summary>
        /// Plain CLR property, set to true in the constructor; only effective while some series
        /// needs highlighting.
        /// </summary>
        public bool HighlightDataPointOnHover
        {
            get;
            set;
        }

        /// <summary>
        /// True only if hover highlighting is requested and the last data rebuild found a series
        /// that needs it.
        /// </summary>
        private bool ActualHighlightDataPointOnHover
        {
            get
            {
                return this.HighlightDataPointOnHover && this.anySeriesNeedsDataPointHighlighting;
            }
        }

        /// <summary>
        /// The property is used to allow the highlighting of values on the x-axis when hovering the 
        /// mouse cursor over the chart. The functionality is mainly needed for multi-axis horizontal 
        /// or vertical axis line charts, on which the additional highlighting of a position on other 
        /// axis is required.
        /// </summary>
        /// 
        internal virtual bool ActualHighlightXCoordinateOnHover
        {
            get;
            set;
        }

        /// <summary>
        /// The property is used to allow the data point selection on mouse click.
        /// </summary>
        /// 
        public bool EnableDataPointSelectionOnMouseClick
        {
            get
            {
                return this.RootSeries.EnableDataPointSelectionOnMouseClick;
            }
            set
            {
                this.RootSeries.EnableDataPointSelectionOnMouseClick = value;
            }
        }

        /// <summary>
        /// The property is used to allow the series selection on mouse click.
        /// </summary>
        /// 
        public bool EnableSeriesSelectionOnMouseClick
        {
            get
            {
                return this.RootSeries.EnableSeriesSelectionOnMouseClick;
            }
            set
            {
                this.RootSeries.EnableSeriesSelectionOnMouseClick = value;
            }
        }

        /// <summary>
        /// Created in the constructor; adding or removing points sets or clears their Selected
        /// flag.
        /// </summary>
        public ObservableCollection<DataPoint> SelectedDataPoints
        {
            get;
            private set;
        }

        /// <summary>
        /// The property is used to allocate a background thread for the expensive
        /// conversion operations from the data source into a Charting data structure.
        /// </summary>
        /// 
        public bool ProcessDataSourceInBackgroundThread
        {
            get;
            set;
        }

        /// <summary>
        /// The property returns a value of 'true' if data source update operations have been deferred.
        /// </summary>
        /// 
        public bool WaitingForEndUpdate { get; private set; }

        /// <summary>
        /// Defers all data source update operations until the Charting EndUpdate function has been called.
        /// </summary>
        /// 
        public void BeginUpdate()
        {
            // Only sets a flag: invalidations are still scheduled, but FinishUpdatingChartVisual
            // returns early while it is set. Calls do not nest, so one EndUpdate ends any number
            // of BeginUpdate calls.
            this.WaitingForEndUpdate = true;
        }

        /// <summary>
        /// Causes all deferred update operations to be executed once the EndUpdate function has been called.
        /// </summary>
        /// 
        public void EndUpdate()
        {
            // Does nothing unless BeginUpdate was called; otherwise it clears the flag, schedules
            // a full rebuild and then runs any animation requested meanwhile.
            if (this.WaitingForEndUpdate)
            {
                this.WaitingForEndUpdate = false;
                this.InvalidateSeriesAndChartVisual("EndUpdate Invoked");
                if (this.animationWaitingForEndUpdate)
                {
                    this.animationWaitingForEndUpdate = false;
                    this.Animate(this.animationWaitingForEndUpdateDuration);
                }
            }
        }



        /// <summary>
        /// IsHorizontal if X-Axis is displayed horizontally
        /// i.e. if Axis are "swapped"
        /// </summary>
        /// 
        internal bool IsHorizontal
        {
            // Orientation is owned by ChartAreasManager.
            get
            {
                return this.ChartAreasManager.IsHorizontal;
            }
        }

        /// <summary>
        /// Loads the highlight template on first access and then reuses it.
        /// </summary>
        internal DataTemplate ActualHighlightTemplate
        {
            get
            {
                if (this.highlightTemplate == null)
                    this.highlightTemplate = this.DefaultDataTemplates["HighlightRectangle"] as DataTemplate;
                return this.highlightTemplate;
            }
        }

        /// <summary>
        /// Flag to enable implementation of 'Is3D' according to charttype
        /// </summary>
        /// 
        internal bool InternalIs3D
        {
            // The setter always pushes the value into the mapping and redraws, even when it does
            // not change.
            get { return this.is3D; }
            set
            {
                this.is3D = value;
                this.CoordinatesMapping.Is3D = this.is3D;
                this.InvalidateChartVisual("OnIs3DChanged");
            }
        }


        /// <summary>
        /// Builds a fresh legend item collection from the root series and publishes it through
        /// LegendItemCollection.
        /// </summary>
        private void CreateLegendItems(Common.Legend legend)
        {

            Common.LegendItemCollection col = new Common.LegendItemCollection();
            this.RootSeries.PopulateLegendItemCollection(col, legend);
            this.LegendItemCollection = col;
        }



        /// <summary>
        /// The build state lives on the root object model node, so it reads back whatever the node
        /// holds.
        /// </summary>
        internal BuildState ChartState
        {
            get
            {
                return this.rootObjectModelNode.BuildState;
            }
            set
            {
                this.rootObjectModelNode.BuildState = value;
            }
        }


        /// <summary>
        /// Control size minus Padding, set in HandleNewControlSize.
        /// </summary>
        internal Size ChartControlSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Chart size minus measured legend sizes, clamped at zero. Example: 500x400 with a
        /// 120-pixel right legend gives 380x400; a 600-pixel legend gives width 0.
        /// </summary>
        internal Size ChartControlSizeCorrectedForLegendSize
        {
            get
            {
                return new Size(Math.Max(0, this.ChartControlSize.Width - legendMargins.Left - legendMargins.Right), Math.Max(0, this.ChartControlSize.Height - legendMargins.Bottom - legendMargins.Top));
            }
        }

        /// <summary>
        /// The root series group is owned by ChartAreasManager.
        /// </summary>
        internal SeriesGroup RootSeries
        {
            get
            {
                return this.ChartAreasManager.RootSeries;
            }
        }


        internal Canvas HighlightCanvas
        {
            get { return RootSeries.HighlightCanvas; }
        }


        /// <summary>
        /// Public wrapper; a change is forwarded to the root series and redraws.
        /// </summary>
        public bool EnableShadows
        {
            get { return (bool)GetValue(EnableShadowsProperty); }
            set { SetValue(EnableShadowsProperty, value); }
        }

        private static void OnEnableShadowsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.RootSeries.EnableShadows = (bool)e.NewValue;
            chart.InvalidateChartVisual("EnableShadows");
        }

        /// <summary>
        /// Set / Unset datapoint selection flag for all selected datapoints
        /// </summary>
        /// 
        void SelectedDataPoints_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove actions change Selected flags; other actions such as Reset or
            // Replace leave them as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (DataPoint p in e.NewItems)
                {
                    p.Selected = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (DataPoint p in e.OldItems)
                {
                    // A removed point keeps Selected if the same change also lists it among the
                    // new items.
                    if (e.NewItems == null || !e.NewItems.Contains(p))
                    {
                        p.Selected = false;
                    }
                }
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
        }

        private void Chart_MouseLeaveDataPoint(object sender, SelectedDataPointEventArgs e)
        {
            // Hover highlighting sets DynamicHighlighted on the point, except on radar charts, and
            // only while some series needs it.
            if (this.ActualHighlightDataPointOnHover && e.DataPointContext.DataPoint != null)
            {
                if (!(this is RadarChart))
                {
                    e.DataPointContext.DataPoint.DynamicHighlighted = false;
                }
            }
        }

        private void Chart_MouseEnterDataPoint(object sender, SelectedDataPointEventArgs e)
        {
            if (this.ActualHighlightDataPointOnHover && e.DataPointContext.DataPoint != null)
            {
                if (!(this is RadarChart))
                {
                    e.DataPointContext.DataPoint.DynamicHighlighted = true;
                }
            }
        }

        /// <summary>
        /// The chart's left button events go to MouseButtonDown and MouseButtonUp with left set to
        /// true.
        /// </summary>
        private void Chart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.MouseButtonDown(sender, e, true);
        }

        private void Chart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.MouseButtonUp(sender, e, true);
        }

        /// <summary>
        /// Right button events are marked handled after processing; in Silverlight, handling
        /// MouseRightButtonDown is what suppresses the built-in context menu.
        /// </summary>
        private void Chart_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.MouseButtonDown(sender, e, false);
            e.Handled = true;
        }

        private void Chart_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.MouseButtonUp(sender, e, false);
            e.Handled = true;
        }

        /// <summary>
        /// In order: x highlight, coordinate-system event if both coordinates map, hit test,
        /// left-click selection as the clicked point's series allows, then the series event and
        /// last the data point event. Selection therefore changes before data point handlers run,
        /// and they see the new Selected state.
        /// </summary>
        private void MouseButtonDown(object sender, MouseButtonEventArgs e, bool left)
        {
            if (!this.ToHandleMouseMovements())
                return;
            Point pos = e.GetPosition(this.CenterCanvas);
            DataPoint dataPoint = null;
            Series series = null;
            this.HandleCoordinateHighlight(e);
            var x = this.CoordinatesMapping.XCoordinate(pos);
            var y = this.CoordinatesMapping.YCoordinate(pos);
            // Both coordinates must map to values; a press where either comes back null raises no
            // coordinate-system event.
            if (x != null && y != null)
            {
                if (left && this.MouseLeftButtonDownOnCoordinateSystem != null)
                    this.MouseLeftButtonDownOnCoordinateSystem(this, new CoordinateSystemPointEventArgs(x, y, pos));
                else if (!left && this.MouseRightButtonDownOnCoordinateSystem != null)
                    this.MouseRightButtonDownOnCoordinateSystem(this, new CoordinateSystemPointEventArgs(x, y, pos));
            }


            // Hit test on the root series; series and dataPoint stay null where nothing is hit.
            this.RootSeries.GetActiveObjects(pos, ref series, ref dataPoint);

            if (dataPoint != null)
                if (left)
                {
                    if (dataPoint.Series.ActualEnableDataPointSelectionOnMouseClick)
                    {
                        this.HandleCLickonDataPoint(dataPoint);
                    }
                    if (dataPoint.Series.ActualEnableSeriesSelectionOnMouseClick)
                    {
                        this.HandleCLickonSeries(dataPoint);
                    }
                }
            if (series != null)
            {
                if (left && this.MouseLeftButtonDownOnSeries != null)
                    this.MouseLeftButtonDownOnSeries(this, new SelectedSeriesEventArgs(series, e));
                else if (!left && this.MouseRightButtonDownOnSeries != null)
                    this.MouseRightButtonDownOnSeries(this, new SelectedSeriesEventArgs(series, e));
            }


            if (dataPoint != null)
            {
                if (left && this.MouseLeftButtonDownOnDataPoint != null)
                    this.MouseLeftButtonDownOnDataPoint(this, new SelectedDataPointEventArgs(dataPoint, e));
                else if (!left && this.MouseRightButtonDownOnDataPoint != null)
                    this.MouseRightButtonDownOnDataPoint(this, new SelectedDataPointEventArgs(dataPoint, e));
            }
        }

        /// <summary>
        /// Mirrors MouseButtonDown without highlighting or selection, and raises the data point
        /// event before the series event.
        /// </summary>
        private void MouseButtonUp(object sender, MouseButtonEventArgs e, bool left)
        {
            if (!this.ToHandleMouseMovements())
                return;
            Point pos = e.GetPosition(this.CenterCanvas);
            DataPoint dataPoint = null;
            Series series = null;

            var x = this.CoordinatesMapping.XCoordinate(pos);
            var y = this.CoordinatesMapping.YCoordinate(pos);
            if (x != null && y != null)
            {
                if (left && this.MouseLeftButtonUpOnCoordinateSystem != null)
                    this.MouseLeftButtonUpOnCoordinateSystem(this, new CoordinateSystemPointEventArgs(x, y, pos));
                if (!left && this.MouseRightButtonUpOnCoordinateSystem != null)
                    this.MouseRightButtonUpOnCoordinateSystem(this, new CoordinateSystemPointEventArgs(x, y, pos));
            }


            this.RootSeries.GetActiveObjects(pos, ref series, ref dataPoint);



            if (dataPoint != null)
            {
                if (left && this.MouseLeftButtonUpOnDataPoint != null)
                    this.MouseLeftButtonUpOnDataPoint(this, new SelectedDataPointEventArgs(dataPoint, e));
                else if (!left && this.MouseRightButtonUpOnDataPoint != null)
                    this.MouseRightButtonUpOnDataPoint(this, new SelectedDataPointEventArgs(dataPoint, e));
            }

            if (series != null)
            {
                if (left && this.MouseLeftButtonUpOnSeries != null)
                    this.MouseLeftButtonUpOnSeries(this, new SelectedSeriesEventArgs(series, e));
                else if (!left && this.MouseRightButtonUpOnSeries != null)
                    this.MouseRightButtonUpOnSeries(this, new SelectedSeriesEventArgs(series, e));
            }
        }


        /// <summary>
        /// Private setter: only the inner grid's left button handlers change it.
        /// </summary>
        internal bool LeftMouseButtonDown
        {
            get { return this.leftMouseButtonDown; }
            private set { this.leftMouseButtonDown = value; }
        }


        /// <summary>
        /// Notifies the main chart area, shows the popup if it has content, and queues the
        /// coalesced enter handling.
        /// </summary>
        private void InnerGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ChartAreasManager.MainChartArea.OnMouseEnter(e.GetPosition(InnerGrid));
            this.ShowPopup();
            ScheduleMouseHandler(e, MouseActionKind.MouseEnter);
        }

        /// <summary>
        /// Moves outside the main chart area's mapped bounds are ignored completely.
        /// </summary>
        private void InnerGrid_MouseMove(object sender, MouseEventArgs e)
        {
            Point pos = e.GetPosition(InnerGrid);
            if (this.MousePositionInsideMainChartArea(pos))
            {
                this.ChartAreasManager.MainChartArea.OnMouseMove(e.GetPosition(InnerGrid));
                ScheduleMouseHandler(e, MouseActionKind.MouseMove);
            }
        }

        /// <summary>
        /// Hides the popup, notifies the main area and queues the coalesced leave handling.
        /// </summary>
        private void InnerGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.HidePopup();
            this.ChartAreasManager.MainChartArea.OnMouseLeave(e.GetPosition(InnerGrid));
            ScheduleMouseHandler(e, MouseActionKind.MouseLeave);
        }

        /// <summary>
        /// Captures the mouse so the matching button up arrives at InnerGrid even if released
        /// outside it.
        /// </summary>
        private void InnerGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.LeftMouseButtonDown = true;
            this.HidePopup();
            this.InnerGrid.CaptureMouse();
            this.HidePopup();
            this.ChartAreasManager.MainChartArea.OnMouseLeftButtonDown(e.GetPosition(InnerGrid));
        }

        /// <summary>
        /// Releases capture and shows the popup again now that the button is up.
        /// </summary>
        private void InnerGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.LeftMouseButtonDown = false;
            this.InnerGrid.ReleaseMouseCapture();
            this.ShowPopup();
            this.ChartAreasManager.MainChartArea.OnMouseLeftButtonUp(e.GetPosition(InnerGrid));
        }

        /// <summary>
        /// HideNow is used here instead of Hide for an immediate hide on right press.
        /// </summary>
        private void InnerGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ChartPopup != null)
                this.ChartPopup.HideNow();
            this.ChartAreasManager.MainChartArea.OnMouseRightButtonDown(e.GetPosition(InnerGrid));
        }

        private void InnerGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ShowPopup();
            this.ChartAreasManager.MainChartArea.OnMouseRightButtonUp(e.GetPosition(InnerGrid));
        }

        /// <summary>
        /// Inclusive bounds against the mapping size: with width 600, x = 600 is inside and 600.5
        /// is not.
        /// </summary>
        private bool MousePositionInsideMainChartArea(Point position)
        {
            return 0 <= position.X && position.X <= this.CoordinatesMapping.Width &&
                0 <= position.Y && position.Y <= this.CoordinatesMapping.Height;
        }

        /// <summary>
        /// Kinds of mouse action that can be pending; MouseInactive means none.
        /// </summary>
        private enum MouseActionKind { MouseEnter, MouseMove, MouseLeave, MouseInactive }

        /// <summary>
        /// Some intermediate movements during the ChartType animation generate exceptions which are called in MouseHandlers. 
        /// This issue is resolved by scheduling the MouseHandler, which also enables the deferring of the mouse handling until the next Dispatcher cycle.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="mouseActionKind"></param>
        private void ScheduleMouseHandler(MouseEventArgs e, MouseActionKind mouseActionKind)
        {
            // Overwrites the pending event and kind on every call, so only the latest survives.
            // Example: enter, then two moves before the Dispatcher runs, ends in one HandleMouse
            // call for the last move; the enter is never handled on its own.
            this.mouseEventArgs = e;
            this.mouseActionKind = mouseActionKind;
            if (this.isMouseHandlingScheduled)
                return;
            this.isMouseHandlingScheduled = true;
            this.Dispatcher.BeginInvoke(delegate() { this.HandleMouse(); });
        }

        /// <summary>
        /// The flag is cleared first so events raised during handling can queue a new callback.
        /// </summary>
        private void HandleMouse()
        {
            this.isMouseHandlingScheduled = false;
            switch (this.mouseActionKind)
            {
                case MouseActionKind.MouseEnter: this.HandleMouseEnter(this.mouseEventArgs); break;
                case MouseActionKind.MouseMove: this.HandleMouseMove(this.mouseEventArgs); break;
                case MouseActionKind.MouseLeave: this.HandleMouseLeave(this.mouseEventArgs); break;
                case MouseActionKind.MouseInactive:
                    break;
                default:
                    break;
            }
            this.mouseActionKind = MouseActionKind.MouseInactive;
        }

        /// <summary>
        /// MouseEnter is triggered when the mouse cursor enters the chart 
        /// area and should be handled in the same way as MouseMove. The 
        /// difference is that the MouseEnter Event contains OriginalSource 
        /// objects, which can be used from inside the framework in some cases.
        /// </summary>
        /// <param name="e"></param>
        private void HandleMouseEnter(MouseEventArgs e)
        {
            // Only the latest event takes this path, and unlike a move it skips the bounds check
            // and the coordinate hover event.
            base.OnMouseEnter(e);
            if (!this.ToHandleMouseMovements())
                return;
            try
            {
                this.MouseAtPosition(e.GetPosition(CenterCanvas), e);
            }
            catch (Exception)
            {
            }
        }

        private void HandleMouseLeave(MouseEventArgs e)
        {
            // Clears the x highlight with a null range, raises leave events for the active point
            // and series, resets both and hides the popup. It does not check
            // ToHandleMouseMovements, so a leave is always processed.
            try
            {
                if (this.ActualHighlightXCoordinateOnHover)
                {
                    if (!(this is RadarChart))
                    {
                        this.RootSeries.HighlightXYChartRange(this.XAxis.AxisMapping, null, null);
                    }

                }
                if (this.activeDataPoint != null)
                {
                    if (this.MouseLeaveDataPoint != null)
                        this.MouseLeaveDataPoint(this, new SelectedDataPointEventArgs(this.activeDataPoint, e));
                }
                if (this.activeSeries != null)
                {
                    if (this.MouseLeaveSeries != null)
                        this.MouseLeaveSeries(this, new SelectedSeriesEventArgs(this.activeSeries, e));
                }
                this.activeDataPoint = null;
                this.activeSeries = null;
                if (this.EnableDataPointPopup)
                {
                    this.HideDataPointPopup();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ignores moves that start on a ResizableScrollBar and points outside the mapped area;
        /// inside, it highlights, raises MouseHoverOverCoordinateSystem and runs the hover logic.
        /// </summary>
        private void HandleMouseMove(MouseEventArgs e)
        {
            if (!this.ToHandleMouseMovements())
                return;
            if (e.OriginalSource is ResizableScrollBar)
                return;
            try
            {
                Point p = e.GetPosition(this.CenterCanvas);
                if (0 <= p.X && p.X <= this.CoordinatesMapping.Width &&
                    0 <= p.Y && p.Y <= this.CoordinatesMapping.Height)
                {
                    this.HandleCoordinateHighlight(e);
                    var x = this.CoordinatesMapping.XCoordinate(p);
                    var y = this.CoordinatesMapping.YCoordinate(p);
                    if (this.MouseHoverOverCoordinateSystem != null)
                        this.MouseHoverOverCoordinateSystem(this, new CoordinateSystemPointEventArgs(x, y, p));
                    this.MouseAtPosition(p, e);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Always true while the left button is up. While it is held, mouse handling continues only
        /// if a listed event has a subscriber or popups, click selection or hover highlighting are
        /// enabled; a drag with none of these skips all hover work.
        /// </summary>
        private bool ToHandleMouseMovements()
        {
            return
                !this.LeftMouseButtonDown ||
                this.MouseLeftButtonDownOnCoordinateSystem != null ||
                this.MouseLeftButtonDownOnDataPoint != null ||
                this.MouseLeftButtonDownOnSeries != null ||
                this.MouseLeftButtonUpOnCoordinateSystem != null ||
                this.MouseLeftButtonUpOnDataPoint != null ||
                this.MouseLeftButtonUpOnSeries != null ||
                this.DataPointSelectionChanged != null ||
                this.SeriesSelectionChanged != null ||
                this.EnableDataPointPopup ||
                this.EnableDataPointSelectionOnMouseClick ||
                this.EnableSeriesSelectionOnMouseClick ||
                this.ActualHighlightDataPointOnHover ||
                this.MouseEnterDataPoint != null ||
                this.MouseLeaveDataPoint != null;
        }

        /// <summary>
        /// Finds the point and series under the cursor, raises leave events for old ones and enter
        /// events for new ones, then shows or hides the popup. The hit test uses strict bounds on
        /// CenterCanvas size, so a point on the edge counts as nothing being hit.
        /// </summary>
        private void MouseAtPosition(Point position, MouseEventArgs e)
        {
            if (!this.ToHandleMouseMovements())
                return;
            DataPoint dataPoint = null;
            Series series = null;

            if (0 < position.X && position.X < this.CenterCanvas.Width &&
                0 < position.Y && position.Y < this.CenterCanvas.Height)
            {
                this.RootSeries.GetActiveObjects(position, ref series, ref dataPoint);
            }
            // Reference comparisons: moving within the same point raises no events, and only the
            // popup is updated.
            bool newPoint = dataPoint != this.activeDataPoint;
            bool newSeries = series != this.activeSeries;

            // Leave events fire only when a series was active before, so a stale point without a
            // series raises no leave.
            if (this.activeSeries != null)
            {
                if (newPoint && this.activeDataPoint != null)
                {
                    if (this.MouseLeaveDataPoint != null)
                        this.MouseLeaveDataPoint(this, new SelectedDataPointEventArgs(this.activeDataPoint, e));
                }
                if (newSeries)
                {
                    if (this.MouseLeaveSeries != null)
                        this.MouseLeaveSeries(this, new SelectedSeriesEventArgs(this.activeSeries, e));
                }

            }
            this.activeDataPoint = dataPoint;
            this.activeSeries = series;
            if (newSeries && this.activeSeries != null)
            {
                if (this.MouseEnterSeries != null)
                    this.MouseEnterSeries(this, new SelectedSeriesEventArgs(this.activeSeries, e));
            }


            if (newPoint && this.activeDataPoint != null)
            {

                if (this.MouseEnterDataPoint != null)
                {
                    this.MouseEnterDataPoint(this, new SelectedDataPointEventArgs(this.activeDataPoint, e));
                }
            }
            // The popup position is converted from CenterCanvas coordinates into PopupParent
            // coordinates before rendering.
            if (this.EnableDataPointPopup && this.activeDataPoint != null)
            {
                GeneralTransform t = this.CenterCanvas.TransformToVisual(this.PopupParent);
                Point pos = t.Transform(position);
                this.RenderDataPointPopup(this.activeDataPoint, pos);

            }
            else if (this.EnableDataPointPopup && this.activeDataPoint == null)
            {
                this.HideDataPointPopup();
            }
        }

        /// <summary>
        /// Clearing Tag with the hide leaves the popup without its last attached object.
        /// </summary>
        private void HideDataPointPopup()
        {
            if (this.ChartPopup != null)
            {
                this.ChartPopup.Hide();
                this.ChartPopup.Tag = null;
            }
        }

        /// <summary>
        /// Hides the main popup and every DashboardPopup that sits directly in InnerGrid, which
        /// includes those added by CreatePopup.
        /// </summary>
        internal void HideAllPopupsNow()
        {
            int k = 0;
            if (this.ChartPopup != null)
            {
                this.ChartPopup.HideNow();
            }
            foreach (var ch in this.InnerGrid.Children)
            {
                if (ch is DashboardPopup)
                {
                    (ch as DashboardPopup).HideNow();
                    k++;
                }
            }

        }

        /// <summary>
        /// Maps the cursor to an x data value and highlights that single value on all series, using
        /// it as both start and end. In a horizontal chart the axes swap, so the y logical value
        /// comes from device X and the x value from device Y. If the y mapping yields NaN, a null
        /// range clears the highlight.
        /// </summary>
        private void HandleCoordinateHighlight(MouseEventArgs e)
        {

            if (this is RadarChart)
            {
                return;
            }

            if (this.CenterCanvas == null || !this.ActualHighlightXCoordinateOnHover)
                return;
            Point p = e.GetPosition(this.CenterCanvas);

            object coordinateValue = null;
            if (this.IsHorizontal)
            {
                var logicalY = this.CoordinatesMapping.YAxisMapping.Device2Logical(p.X);
                if (Double.IsNaN(logicalY))
                {
                    coordinateValue = null;
                }
                else
                {
                    coordinateValue = this.CoordinatesMapping.XAxisMapping.Device2Data(p.Y);
                }
            }
            else
            {
                var logicalY = this.CoordinatesMapping.YAxisMapping.Device2Logical(p.Y);
                if (Double.IsNaN(logicalY))
                {
                    coordinateValue = null;
                }
                else
                {
                    coordinateValue = this.CoordinatesMapping.XAxisMapping.Device2Data(p.X);
                }

            }

            this.RootSeries.HighlightXYChartRange(this.XAxis.AxisMapping, coordinateValue, coordinateValue);
        }

        /// <summary>
        /// Adds or removes the point to match its Selected flag, with Contains checks so the
        /// collection never holds duplicates, then raises DataPointSelectionChanged on every call,
        /// even when membership did not change.
        /// </summary>
        internal void HandleDataPointSelectionChanged(DataPoint dataPoint, MouseEventArgs e)
        {
            if (dataPoint.Selected)
            {
                if (!this.SelectedDataPoints.Contains(dataPoint))
                {
                    this.SelectedDataPoints.Add(dataPoint);
                }
            }
            else
            {
                if (this.SelectedDataPoints.Contains(dataPoint))
                {
                    this.SelectedDataPoints.Remove(dataPoint);
                }
            }
            if (this.DataPointSelectionChanged != null)
                this.DataPointSelectionChanged(this, new SelectedDataPointEventArgs(dataPoint, e));
        }
        /// <summary>
        /// Raises SeriesSelectionChanged for the series and event.
        /// </summary>
        internal void HandleSeriesSelectionChanged(Series series, MouseEventArgs e)
        {
            if (this.SeriesSelectionChanged != null)
                this.SeriesSelectionChanged(this, new SelectedSeriesEventArgs(series, e));
        }

        /// <summary>
        /// Keyboard.Modifiers must equal Control or Shift exactly, so ctrl+shift counts as a plain
        /// click. Ctrl toggles one point, and a deselect clears the anchor. Shift with an anchor in
        /// the same series selects the whole index range: anchor index 7 and click index 3 select
        /// indices 3 to 7 and keep other selections. A plain click clears selection only in the
        /// clicked point's series and selects the point.
        /// </summary>
        private void HandleCLickonDataPoint(DataPoint dataPoint)
        {
            if (dataPoint == null)
            {
                // deselecting all existing datapoints
                this.RootSeries.SelectAllPoints(false);
                this.lastSelectedPoint = null;

            }
            else
            {
                bool ctrlPressed = (Keyboard.Modifiers == ModifierKeys.Control);
                bool shiftPressed = (Keyboard.Modifiers == ModifierKeys.Shift);



                if (ctrlPressed)
                {
                    // select/unselect the individual datapoint
                    bool val = !dataPoint.Selected;
                    dataPoint.Selected = val;
                    Trace("Ctrl pressed - " + (val ? "select " : "unselect ") + dataPoint.X);
                    if (!dataPoint.Selected)
                    {
                        dataPoint = null;
                    }

                }
                else if (shiftPressed && this.lastSelectedPoint != null && dataPoint.Series == this.lastSelectedPoint.Series)
                {
                    // select the range between the current and the last selected datapoint
                    int ipoint = dataPoint.Index;
                    int ilastpoint = lastSelectedPoint.Index;

                    for (int i = Math.Min(ipoint, ilastpoint); i <= Math.Max(ipoint, ilastpoint); i++)
                    {
                        dataPoint.Series.DataPoints[i].Selected = true;
                    }
                    Trace("Shift pressed - interval " + ipoint + " - " + ilastpoint);

                }
                else
                {
                    // deselect all existing datapoints, select the individual datapoint
                    dataPoint.Series.SelectAllPoints(false);
                    dataPoint.Selected = true;
                    Trace("Standard DataPoint Selection: " + dataPoint.X);
                }
                this.lastSelectedPoint = dataPoint;
            }
        }

        /// <summary>
        /// Ctrl toggles the clicked point's series; a plain click deselects all series under the
        /// root and selects that one.
        /// </summary>
        private void HandleCLickonSeries(DataPoint dataPoint)
        {
            if (dataPoint == null)
            {
                // deselecting all existing series
                this.RootSeries.SelectAllSeries(false);
                this.lastSelectedPoint = null;
            }
            else
            {
                bool ctrlPressed = (Keyboard.Modifiers == ModifierKeys.Control);
                Series ser = dataPoint.Series;
                if (ctrlPressed)
                {
                    // select/unselect the series
                    bool val = !ser.Selected;
                    ser.Selected = val;
                }
                else
                {
                    this.RootSeries.SelectAllSeries(false);
                    ser.Selected = true;
                }
            }
        }


        /// <summary>
        /// Plain property of the chart's kind; nothing shown reads it.
        /// </summary>
        internal ChartKind ChartKind
        {
            get;
            set;
        }

        /// <summary>
        /// Both axes are stored in ChartAreasManager; YAxis may be replaced by
        /// MakeSureThereIsGlobalYAxis on each rebuild.
        /// </summary>
        public Axis XAxis
        {
            get
            {
                return this.ChartAreasManager.XAxis;
            }
            set
            {
                this.ChartAreasManager.XAxis = value;
            }
        }
        public Axis YAxis
        {
            get
            {
                return this.ChartAreasManager.YAxis;
            }
            set
            {
                this.ChartAreasManager.YAxis = value;
            }
        }

        /// <summary>
        /// With the sentinel, margins are 10% of the inner grid: a 500x300 grid gives left and
        /// right 50 and top and bottom 30.
        /// </summary>
        internal Thickness ActualInnerMargins
        {
            get
            {
                if (this.InnerMargins == defaultInnerMargins)
                {
                    Size actualSize = Utils.MeaningFulSize(this.InnerGrid);
                    return new Thickness(0.1 * actualSize.Width, 0.1 * actualSize.Height, 0.1 * actualSize.Width, 0.1 * actualSize.Height);
                }
                else
                    return this.InnerMargins;
            }
        }

        /// <summary>
        /// Fractions of the available size used by GetInnerMarginsCorrectedForLegendSize when no
        /// InnerMargins are set; derived charts can override them.
        /// </summary>
        internal virtual double LeftMarginFraction
        {
            get
            {
                return 0.1;
            }
        }
        internal virtual double TopMarginFraction
        {
            get
            {
                return 0.1;
            }
        }

        internal virtual double RightMarginFraction
        {
            get
            {
                return 0.1;
            }
        }

        internal virtual double BottomMarginFraction
        {
            get
            {
                return 0.1;
            }
        }


        /// <summary>
        /// Starts from InnerMargins, or from the fraction properties times ChartControlSize,
        /// subtracts each side's legend size, clamps at zero and rounds. Example: 600x400 with
        /// default fractions gives 60,40,60,40; a 45-pixel right legend makes the right margin 15,
        /// and an 80-pixel one makes it 0. It reads DesiredSize, so the legend panels must have
        /// been measured first.
        /// </summary>
        internal Thickness GetInnerMarginsCorrectedForLegendSize()
        {
            Size actualSize = ChartControlSize;
            double availableWidth = actualSize.Width;
            double availableHeight = actualSize.Height;

            double legendWidthRight = this.LegendPanelSize(this.RightLegendsPanel).Width;
            double legendWidthLeft = this.LegendPanelSize(this.LeftLegendsPanel).Width;
            double legendHeightTop = this.LegendPanelSize(this.TopLegendsPanel).Height;
            double legendHeightBottom = this.LegendPanelSize(this.BottomLegendsPanel).Height;


            Thickness innerMargins;
            if (this.InnerMargins != defaultInnerMargins)
                innerMargins = this.InnerMargins;
            else
            {
                innerMargins = new Thickness(this.LeftMarginFraction * availableWidth, this.TopMarginFraction * availableHeight, this.RightMarginFraction * availableWidth, this.BottomMarginFraction * availableHeight);
            }

            double innerMarginTop = innerMargins.Top;
            double innerMarginLeft = innerMargins.Left;
            double innerMarginRight = innerMargins.Right;
            double innerMarginBottom = innerMargins.Bottom;

            innerMarginRight = Math.Max(0, innerMarginRight - legendWidthRight);
            innerMarginLeft = Math.Max(0, innerMarginLeft - legendWidthLeft);
            innerMarginTop = Math.Max(0, innerMarginTop - legendHeightTop);
            innerMarginBottom = Math.Max(0, innerMarginBottom - legendHeightBottom);

            innerMarginRight = (Math.Round(innerMarginRight));
            innerMarginLeft = (Math.Round(innerMarginLeft));
            innerMarginTop = (Math.Round(innerMarginTop));
            innerMarginBottom = (Math.Round(innerMarginBottom));

            return new Thickness(innerMarginLeft, innerMarginTop, innerMarginRight, innerMarginBottom);
        }

        /// <summary>
        /// Any failure reading DesiredSize, including a null panel, counts as a zero size.
        /// </summary>
        private Size LegendPanelSize(Panel panel)
        {
            try
            {
                return panel.DesiredSize;
            }
            catch
            {
                return new Size(0, 0);
            }
        }

        /// <summary>
        /// Pie charts are skipped. If the root series needs a global y-axis, one is created and
        /// registered only when none exists. Otherwise YAxis becomes the first axis other than
        /// XAxis, or stays null if there is none.
        /// </summary>
        private void MakeSureThereIsGlobalYAxis()
        {
            if (this is PieChart)
            {
                return;
            }
            if (this.RootSeries.NeedsGlobalYAxis())
            {
                if (this.YAxis == null)
                {
                    this.Trace("Created global y-axis");
                    this.YAxis = new Axis();
                    this.YAxis.IsSecondaryYAxis = false;
                    this.ObjectModelNode.AddPropertyChild(this.YAxis.ObjectModelNode, "YAxis");
                }
            }
            else
            {
                this.YAxis = null;
                AxisCollection axes = this.ChartAreasManager.AllAxes;
                foreach (var axis in axes)
                {
                    if (axis != this.XAxis)
                    {
                        this.YAxis = axis;
                        this.Trace("Global y-axis taken from series");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Last accepted coordinate system size, compared in InnerGrid_SizeChanged and checked by
        /// InnerGridValidSize.
        /// </summary>
        internal Size InnerGridSize
        {
            get;
            set;
        }


        /// <summary>
        /// The three invalidation entry points differ only in the level they request.
        /// </summary>
        internal void InvalidateSeriesAndChartVisual(string reason)
        {
            this.ScheduleUpdate(ChartUpdateLevel.SeriesAndChartVisual, reason);
        }

        internal void InvalidateCoordinateRanges(string reason)
        {
            this.ScheduleUpdate(ChartUpdateLevel.AfterCoordinateRangesChanged, reason);
        }

        internal void InvalidateChartVisual(string reason)
        {
            this.ScheduleUpdate(ChartUpdateLevel.ChartVisual, reason);
        }

        private void ScheduleUpdate(ChartUpdateLevel level, string reason)
        {
            // Marks the chart as building at once, even if the actual update runs later.
            this.AnimationManager.ChartInBuildingMode = true;
            if (this.backgroundWorkerActive)
            {
                // During background work only the highest request is remembered; no callback is
                // queued, because DoScheduledUpdate could not run meanwhile anyway.
                if (level > this.delayedUpdateLevel)
                {
                    this.Trace("~~~ " + level + " invalidated(" + reason + ") - upgrade update from " + this.updateLevel + " to " + level);
                    this.delayedUpdateLevel = level;
                    this.delayedUpdateReason = reason;
                }
            }
            else
            {
                this.HideDataPointPopup();
                // The first request queues exactly one DoScheduledUpdate; later ones only raise
                // the pending level. Example: a resize (level 3) and a palette change (level 1) in
                // the same cycle lead to one full rebuild carrying the resize reason.
                if (this.updateLevel == ChartUpdateLevel.None)
                {
                    this.updateLevel = level;
                    this.Trace("### " + level + " invalidated(" + reason + ") - update scheduled ");
                    this.updateReason = reason;
                    Action a = delegate()
                    {
                        this.DoScheduledUpdate();
                    };
                    this.Dispatcher.BeginInvoke(a);
                }
                else
                {
                    if (level > this.updateLevel)
                    {
                        this.Trace("~~~ " + level + " invalidated(" + reason + ") - upgrade update from " + this.updateLevel + " to " + level);
                        this.updateLevel = level;
                        this.updateReason = reason;
                    }
                    else
                    {
                        this.Trace("~~~ " + level + " invalidated(" + reason + ") - update already scheduled for " + this.updateLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Called after background work completes; replays the parked request through
        /// ScheduleUpdate and clears it.
        /// </summary>
        private void ProcessDelayedUpdateScheduling()
        {
            if (this.delayedUpdateLevel != ChartUpdateLevel.None)
            {
                this.ScheduleUpdate(this.delayedUpdateLevel, this.delayedUpdateReason);
            }
            this.delayedUpdateLevel = ChartUpdateLevel.None;
            this.delayedUpdateReason = "";
        }

        /// <summary>
        /// Runs the pending level's update method and resets the pending state. Because updateLevel
        /// stays set while the switch runs, a ScheduleUpdate made inside the update queues no new
        /// callback; it only raises updateLevel, which is then reset here.
        /// </summary>
        internal void DoScheduledUpdate()
        {
            // If background work started after this callback was queued, the request is moved into
            // the delayed slot, since backgroundWorkerActive sends ScheduleUpdate there, and the
            // pending state is cleared.
            if (this.backgroundWorkerActive)
            {
                this.ScheduleUpdate(this.updateLevel, this.updateReason);
                this.updateLevel = ChartUpdateLevel.None;
                this.updateReason = "";
                return;
            }
            if (this.updateLevel != ChartUpdateLevel.None)
            {
                this.TraceEnter("### Update" + this.updateLevel + "(" + this.updateReason + ") - invoked ");
            }
            switch (this.updateLevel)
            {
                case ChartUpdateLevel.SeriesAndChartVisual:
                    this.UpdateSeriesAndChartVisual(this.updateReason);
                    break;
                case ChartUpdateLevel.AfterCoordinateRangesChanged:
                    this.UpdateAfterCoordinateRangesChanged(this.updateReason);
                    break;
                case ChartUpdateLevel.ChartVisual:
                    this.UpdateChartVisual(this.updateReason);
                    break;
                case ChartUpdateLevel.None:
                    break;
            }
            if (this.updateLevel != ChartUpdateLevel.None)
            {
                this.TraceExit("### Update" + this.updateLevel + "(" + this.updateReason + ") - end ");
            }
            this.updateLevel = ChartUpdateLevel.None;
            this.updateReason = "";
        }

        /// <summary>
        /// Returns without work until the chart is loaded, the template applied, every series has a
        /// data source and an x-axis exists. Otherwise it resets per-build state, makes sure a
        /// global y-axis exists, initializes and merges same-name axes, then preprocesses data on a
        /// worker or inline; both paths end in UpdateSeriesAndChartVisualSecondPart.
        /// </summary>
        internal void UpdateSeriesAndChartVisual(string reason)
        {
            if (!this.chartLoaded || !this.templateLoaded ||
                !this.RootSeries.EachSeriesHasDataSource() || this.XAxis == null)
            {
                this.Trace("UpdateSeriesAndChartVisual(" + reason + ") - nothing to do");
                return;
            }
            this.TraceEnter("UpdateSeriesAndChartVisual(" + reason + ")");
            // Per-build state is reset so stale hover targets and pie radius adjustments from the
            // last build do not carry over.
            this.CoordinatesMapping.PieRadiusReduction = 0;
            this.activeDataPoint = null;
            this.activeSeries = null;
            this.ChartState = BuildState.CreatingDataTree;


            this.RootSeries.RestoreDynamicParents();


            // Cleared before rebuilding so layout, legend and rendering code wait for the new
            // points.
            this.dataPointsCreated = false;
            this.MakeSureThereIsGlobalYAxis();
            AxisCollection axes = this.ChartAreasManager.AllAxes;
            foreach (Axis axis in axes)
            {
                axis.Initialize();
            }

            axes.CombineSameNameAxes();


            // A fresh worker is created each time, with progress reporting on; its completion
            // handler continues the build on the UI thread.
            if (this.ProcessDataSourceInBackgroundThread)
            {
                this.SynchronizationContext = SynchronizationContext.Current;
                this.backgroundWorker = new BackgroundWorker();
                this.backgroundWorker.DoWork += new DoWorkEventHandler(this.BackgroundWorkerDoWork);

                this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BackgroundWorkerRunWorkerCompleted);
                this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                this.backgroundWorker.WorkerReportsProgress = true;


                this.Trace(">>>>>>>>>>>>>>>>> Going Background >>>>>>>>>>>>>>>>>>>>>>>");
                // Set before RunWorkerAsync so invalidations from here on are parked instead of
                // scheduled.
                this.backgroundWorkerActive = true;
                this.backgroundWorker.RunWorkerAsync();
            }
            else
            {
                this.RootSeries.PreprocessDataSource();
                this.UpdateSeriesAndChartVisualSecondPart();
            }
        }

        /// <summary>
        /// Raises the public event and then mirrors the percentage into
        /// DataSourcePreprocessingProgress.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.DataSourcePreprocessingProgressChanged != null)
            {
                this.DataSourcePreprocessingProgressChanged(this, e);
            }
            this.DataSourcePreprocessingProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the worker thread; only data preprocessing happens here, and all further steps
        /// run in the completion handler.
        /// </summary>
        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            TraceEnter("Background Work");
            this.RootSeries.PreprocessDataSource();
            TraceExit("Background Work");
        }

        /// <summary>
        /// This event handler is raised when the (preliminary) data extraction is complete (in the background thread).
        /// It's on the GUI (main) thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both fields are cleared before the second part, because FinishUpdatingChartVisual
            // returns early while backgroundWorkerActive is true; parked requests are replayed
            // only after the build finishes.
            this.SynchronizationContext = null;
            this.backgroundWorkerActive = false;
            this.Trace("<<<<<<<<<<<<<<<<< Returning from Background <<<<<<<<<<<<<<");
            this.UpdateSeriesAndChartVisualSecondPart();
            this.ProcessDelayedUpdateScheduling();



        }

        /// <summary>
        /// Finishes a full rebuild: initializes chart areas, runs the ProcessAfterDataSource hook,
        /// creates data points and raises DataStructureCreated, sets x start and end, prepares the
        /// model, sizes axis annotations, and renders only if that sizing succeeded. Whether any
        /// series needs hover highlighting is recomputed last.
        /// </summary>
        private void UpdateSeriesAndChartVisualSecondPart()
        {
            this.ChartAreasManager.InitializeChartAreas();

            this.ObjectModelNode.Remove(this.ChartState);
            // When all x values are equal, XRangeStart and XRangeEnd are registered to widen the
            // range: points all at x 5 with XRangeStart 0 give a 0 to 5 dimension.
            if (this is XYChart && this.XAxis.AxisMapping.Dimension != null && object.Equals(this.XAxis.AxisMapping.Dimension.MinValue, this.XAxis.AxisMapping.Dimension.MaxValue))
            {
                if ((this as XYChart).XRangeStart != null)
                {
                    this.XAxis.AxisMapping.Dimension.RegisterValue((this as XYChart).XRangeStart);
                }
                if ((this as XYChart).XRangeEnd != null)
                {
                    this.XAxis.AxisMapping.Dimension.RegisterValue((this as XYChart).XRangeEnd);
                }
            }
            ProcessAfterDataSource();
            this.RootSeries.CreateDataPoints();
            this.dataPointsCreated = true;
            if (this.DataStructureCreated != null)
            {
                this.DataStructureCreated(this, EventArgs.Empty);
            }
            this.ChartAreasManager.UpdateXStart();
            this.ChartAreasManager.UpdateXEnd();
            PrepareObjectModelForRendering();
            xyAreaResized = this.ChartAreasManager.SizeAxisAnnotations();

            if (this.xyAreaResized)
            {
                this.FinishUpdatingChartVisual("UpdateDataPointsAndVisual()");
            }
            anySeriesNeedsDataPointHighlighting = this.RootSeries.NeedsDataPointHighlighting();
            this.TraceExit("UpdateSeriesAndChartVisual");
        }

        /// <summary>
        /// Recreates data points and prepares the model without reading the data source again, then
        /// renders if the last annotation sizing succeeded.
        /// </summary>
        internal void UpdateAfterCoordinateRangesChanged(string reason)
        {
            XYChart xyChart = (this as XYChart);
            string minMax = "";
            if (xyChart != null)
            {
                minMax = ": " + xyChart.ActualXRangeStart + " -- " + xyChart.ActualXRangeEnd;
            }
            this.TraceEnter("UpdateAfterXRangeChanged(" + reason + ")" + minMax);


            this.RootSeries.CreateDataPoints();
            this.PrepareObjectModelForRendering();

            if (this.xyAreaResized)
            {
                this.FinishUpdatingChartVisual("UpdateAfterXRangeChanged(" + reason + ")");
            }
            this.TraceExit("UpdateAfterXRangeChanged");

        }

        /// <summary>
        /// UpdateChartVisual is called for major events that don't effect rendering, for example Animator change
        /// </summary>
        internal void UpdateChartVisual(string reason)
        {
            // Skipped while the chart is not visible; becoming visible triggers a new redraw
            // through the visibility binding.
            if (Visibility == Visibility.Visible)
            {
                this.PrepareObjectModelForRendering();
                this.FinishUpdatingChartVisual(reason);
            }
        }

        /// <summary>
        /// Returns at once while not visible, inside BeginUpdate or during background work.
        /// Otherwise, with data points created, it builds the legend, sizes the areas and, given an
        /// applied template, a valid inner grid and successful annotation sizing, renders the
        /// areas, runs custom drawing and starts chart animation. Exceptions are caught and
        /// building mode is always reset.
        /// </summary>
        internal void FinishUpdatingChartVisual(string reason)
        {
            if (Visibility != Visibility.Visible || this.WaitingForEndUpdate || this.backgroundWorkerActive)
            {
                return;
            }
            try
            {
                TraceEnter("FinishUpdatingChartVisual(" + reason + ")");
                if (this.xyAreaResized)
                {
                    this.ChartAreasManager.SizeAxisAnnotations();
                }
                if (this.dataPointsCreated)
                {
                    if (this is XYChart)
                    {
                        (this as XYChart).UpdateActualLogicalXRange();
                    }


                    // Stays off until the next LayoutUpdated after data points exist, so rendering
                    // passes do not start animations.
                    this.AnimationManager.CanAnimate = false;
                    this.CreateLegendItems(this.Legend);
                    ProcessLegend();
                    this.ChartAreasManager.InitializeAreasSizes();


                    if (this.exceptionMessageElement != null)
                    {
                        this.InnerGrid.Children.Remove(this.exceptionMessageElement);
                        this.exceptionMessageElement = null;
                    }
                    // Rendering needs the template, an inner grid larger than 2 by 2 and
                    // successfully sized annotations; without these only the legend and area sizes
                    // are updated.
                    if (this.templateLoaded && this.InnerGridValidSize && this.xyAreaResized)
                    {
                        this.ChartState = BuildState.CreatingVisualTree;
                        this.RootSeries.UpdateVisibleYRange();
                        this.HideDataPointPopup();
                        this.CoordinatesMapping.Is3D = this.InternalIs3D;
                        if (this is PieChart)
                        {
                            this.CoordinatesMapping.PreparePieDounutParameters(this);

                        }

                        this.ChartAreasManager.RenderChartAreas();

                        this.AfterUpdatingChartVisual();
                        // Redraws requested with the reason "Animation" do not start a new chart
                        // animation.
                        if (reason != "Animation")
                        {
                            this.AnimationManager.ChartInBuildingMode = false;
                            this.AnimationManager.ProcessChartAnimation(this);
                        }
                    }
                }
                this.AnimationManager.ChartInBuildingMode = false;
                this.TraceExit("FinishUpdatingChartVisual");
            }
            catch (Exception ex)
            {
                this.AnimationManager.ChartInBuildingMode = false;
                this.CreateExceptionTraceInControl(ex);
            }
        }

        /// <summary>
        /// Rebuilds legend items and reattaches the legend without a full redraw.
        /// </summary>
        internal void UpdateLegend()
        {
            this.CreateLegendItems(this.Legend);
            ProcessLegend();
        }

        /// <summary>
        /// The TopLeftCorner template part, whose size gives the axis area offsets.
        /// </summary>
        internal Rectangle TopLeftCorner
        {
            get;
            private set;
        }

        /// <summary>
        /// The transition manager is created once, after the first render with a non-null data
        /// source, and inherits the current drill durations. Then the state moves to CustomDrawing
        /// and the CustomDrawing event is raised; exceptions from handlers are caught.
        /// </summary>
        internal void AfterUpdatingChartVisual()
        {
            try
            {
                if (this.transitionManager == null && this.InternalDataSource != null)
                {
                    this.transitionManager = new TransitionManager(this);
                    this.transitionManager.DrillDownTransitionDuration = this.DrillDownTransitionDuration;
                    this.transitionManager.DrillBackTransitionDuration = this.DrillBackTransitionDuration;
                    this.transitionManager.TransitionCompleted += new EventHandler(this.transitionManager_TransitionCompleted);

                }
                this.ChartState = BuildState.CustomDrawing;

                if (this.CustomDrawing != null)
                    this.CustomDrawing(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                this.CreateExceptionTraceInControl(ex);
            }
        }

        /// <summary>
        /// Hook for derived charts, called after chart areas are initialized and before data points
        /// are created.
        /// </summary>
        internal virtual void ProcessAfterDataSource()
        {

        }

        /// <summary>
        /// Resets computed min and max values, resolves series composition and missing points, then
        /// picks a valid y-axis and binds the y mapping to the global y-axis. The mapping step
        /// needs YAxis to be non-null.
        /// </summary>
        private void PrepareObjectModelForRendering()
        {
            TraceEnter("PrepareObjectModelForRendering");

            this.ChartAreasManager.CoordinatesMapping.InitializeComputedMinMaxValues();
            this.RootSeries.ProcessSeriesComposition();
            this.RootSeries.ProcessMissingPoints();

            this.ChartState = BuildState.DataTreeCreated;
            this.ChartAreasManager.FindValidYAxis();
            this.MakeSureThereIsGlobalYAxis();
            this.CoordinatesMapping.YAxisMapping = this.YAxis.AxisMapping;
            TraceExit("PrepareObjectModelForRendering");
        }

        /// <summary>
        /// Container for area members; created in the constructor and added to LayoutRoot in
        /// OnApplyTemplate.
        /// </summary>
        internal Grid AreaMembersContainer { get; set; }


        /// <summary>
        /// The InnerGrid template part that holds the coordinate system.
        /// </summary>
        internal Grid InnerGrid
        {
            get;
            set;
        }

        /// <summary>
        /// Shows the legend when LegendVisible is true or the Legend is visible, but only after
        /// LayoutRoot has a valid size. It detaches, refills and, if items exist, re-attaches the
        /// legend, measures all four panels against the layout root size and records their desired
        /// sizes in legendMargins. A hidden legend is detached.
        /// </summary>
        private void ProcessLegend()
        {
            if (this.Legend == null)
                return;

            if (this.LegendVisible || (this.Legend != null && this.Legend.Visibility == Visibility.Visible))
            {
                if (!this.layoutRootSized)
                    return;

                if (this.Legend.Parent != null)
                    Utils.Detach(this.Legend);

                this.PopulateLegend();
                if (this.Legend.LegendItems.Count > 0)
                {
                    this.AttachLegend();
                    Size size = this.layoutRootSize;
                    this.LeftLegendsPanel.Measure(size);
                    this.TopLegendsPanel.Measure(size);
                    this.RightLegendsPanel.Measure(size);
                    this.BottomLegendsPanel.Measure(size);
                    this.legendMargins = new Thickness(this.LeftLegendsPanel.DesiredSize.Width,
                        this.TopLegendsPanel.DesiredSize.Height,
                        this.RightLegendsPanel.DesiredSize.Width,
                        this.BottomLegendsPanel.DesiredSize.Height);
                }
            }
            else if (this.Legend.Parent != null)
                Utils.Detach(this.Legend);

        }

        /// <summary>
        /// Works only after data points exist and while the legend is shown; the palette color
        /// count is set to the number of simple series before items are built so each item gets a
        /// color.
        /// </summary>
        private void PopulateLegend()
        {
            if (this.dataPointsCreated)
            {
                if (this.LegendVisible || (this.Legend != null && this.Legend.Visibility == Visibility.Visible))
                {
                    this.ChartPalette.NumberOfColors = SeriesBase.GetTotalNumberOfSimpleSeries(this.RootSeries);

                    Common.LegendItemCollection legendItemCol = new Common.LegendItemCollection();
                    this.RootSeries.PopulateLegendItemCollection(legendItemCol, this.Legend);
                    this.Legend.LegendItems = legendItemCol;
                }
            }
        }

        /// <summary>
        /// Left and right docks center the legend vertically; top and bottom docks center it
        /// horizontally and force one horizontal row. A missing panel only skips the add, not the
        /// layout settings.
        /// </summary>
        private void AttachLegend()
        {
            switch (this.LegendDock)
            {
                case Dock.Left:
                    if (this.LeftLegendsPanel != null)
                    {
                        this.LeftLegendsPanel.Children.Add(this.Legend);
                    }
                    this.Legend.VerticalAlignment = VerticalAlignment.Center;
                    break;
                case Dock.Right:
                    if (this.RightLegendsPanel != null)
                    {
                        this.RightLegendsPanel.Children.Add(this.Legend);
                        this.RightLegendsPanel.VerticalAlignment = VerticalAlignment.Stretch;
                    }
                    this.Legend.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    break;
                case Dock.Top:
                    this.Legend.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    this.Legend.NumberOfRows = 1;
                    this.Legend.Orientation = ComponentArt.Silverlight.DataVisualization.Common.LegendItemOrientation.Horizontal;
                    if (this.TopLegendsPanel != null)
                    {
                        this.TopLegendsPanel.Children.Add(this.Legend);
                    }
                    break;
                case Dock.Bottom:
                    this.Legend.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    this.Legend.NumberOfRows = 1;
                    this.Legend.Orientation = ComponentArt.Silverlight.DataVisualization.Common.LegendItemOrientation.Horizontal;
                    if (this.BottomLegendsPanel != null)
                    {
                        this.BottomLegendsPanel.Children.Add(this.Legend);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same 2-pixel threshold as InnerGrid_SizeChanged.
        /// </summary>
        private bool InnerGridValidSize
        {
            get
            {
                return (this.InnerGridSize.Width > 2 && this.InnerGridSize.Height > 2);
            }
        }

        private void CreateExceptionTraceInControl(Exception ex)
        {
        }

        /// <summary>
        /// Passes the transition manager's completion on as DrillAnimationCompleted.
        /// </summary>
        private void transitionManager_TransitionCompleted(object sender, EventArgs e)
        {
            if (this.DrillAnimationCompleted != null)
            {
                this.DrillAnimationCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The color count comes from the root series.
        /// </summary>
        internal void UpdateDefaultPalette()
        {
            this.ChartPalette.NumberOfColors = this.RootSeries.GetNumberOfColors();
        }

        /// <summary>
        /// Measures with unlimited space: an attached element is measured in place, and a detached
        /// one is briefly added to MeasuringGrid and removed again. Before the template is applied
        /// a detached element yields Size.Empty.
        /// </summary>
        internal Size Measure(FrameworkElement FE)
        {
            Size siz = Size.Empty;
            if (FE.Parent != null)
            {
                FE.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                siz = FE.DesiredSize;
            }
            else if (this.MeasuringGrid != null)
            {
                this.MeasuringGrid.Children.Add(FE);
                FE.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                siz = FE.DesiredSize;
                this.MeasuringGrid.Children.Remove(FE);
            }
            return siz;
        }

        /// <summary>
        /// A counter passed by reference lets the root series number series in tree order.
        /// </summary>
        internal int SeriesIndex(Series s)
        {
            int index = 0;
            return this.RootSeries.SeriesIndex(ref index, s);
        }

        /// <summary>
        /// Builds a one-line description of an element with type, text for TextBlocks, hex hash
        /// code, sizes and canvas position, and recurses into the children of panels with the depth
        /// increased by one; each level indents two spaces.
        /// </summary>
        internal static void Dump(string title, FrameworkElement fe, int depth)
        {
            string indent = "";
            for (int i = 0; i < depth; i++)
                indent += "  ";
            string ps = "";
            double x = (double)fe.GetValue(Canvas.LeftProperty);
            double y = (double)fe.GetValue(Canvas.TopProperty);
            // The canvas position is added unless both Left and Top are NaN.
            if (!(double.IsNaN(x) && double.IsNaN(y)))
            {
                ps = " Left=" + x + " Top=" + y;
            }
            string s;
            if (fe is TextBlock)
            {
                s = "(" + fe.GetType().Name + " \"" + (fe as TextBlock).Text + "\" ";
            }
            else
            {
                s = "(" + fe.GetType().Name + " ";
            }

            s += fe.GetHashCode().ToString("X") + ") AW=" + fe.ActualWidth + " AH=" + fe.ActualHeight + " W=" + fe.Width + " H=" + fe.Height + " DS=" + fe.DesiredSize + ps;


            Panel panel = fe as Panel;
            if (panel != null)
            {
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    UIElement child = panel.Children[i];
                    FrameworkElement cfe = child as FrameworkElement;
                    if (cfe != null)
                    {
                        Dump(null, cfe, depth + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Canvases are owned by the root series and only exposed here.
        /// </summary>
        internal Canvas DataPointAnnotationCanvas
        {
            get { return RootSeries.DataPointAnnotationCanvas; }
        }


        internal Canvas CenterCanvas
        {
            get { return RootSeries.CenterCanvas; }
        }

        internal Canvas ShadowCanvas
        {
            get { return RootSeries.ShadowCanvas; }
        }




        /// <summary>
        /// The coordinate mapping is owned by ChartAreasManager; OnApplyTemplate, size handling and
        /// rendering write into it.
        /// </summary>
        internal ChartCoordinatesMapping CoordinatesMapping
        {
            get
            {
                return this.ChartAreasManager.CoordinatesMapping;
            }
            set
            {
                this.ChartAreasManager.CoordinatesMapping = value;
            }
        }

        /// <summary>
        /// The DashboardPopup template part used for data point popups.
        /// </summary>
        internal DashboardPopup ChartPopup
        {
            get;
            set;
        }


        /// <summary>
        /// Filled by the constructor from the static cache; if it is null, it is loaded again
        /// directly from embedded resources.
        /// </summary>
        internal ResourceDictionary DefaultDataTemplates
        {
            get
            {
                if (this.defaultDataTemplates == null)
                {
                    this.defaultDataTemplates = Utils.LoadFromEmbededResources("Chart.DefaultDataTemplates.xaml") as ResourceDictionary;

                }
                return this.defaultDataTemplates;
            }
        }

        /// <summary>
        /// Return resource dictionary with axis decorations
        /// </summary>
        internal AxisAnnotationSchemeCollection AxisAnnotationList
        {
            // Filled once in the constructor.
            get
            {
                return this.axisAnnotationList;
            }
        }


        #region Animation-related members

        /// <summary>
        /// User-set animator; when null, ActualAnimator falls back to a default one.
        /// </summary>
        public ComponentArt.Silverlight.DataVisualization.Utils.Animator Animator
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the user animator if set, otherwise a newly built default one, which may be null
        /// before the first render.
        /// </summary>
        public ComponentArt.Silverlight.DataVisualization.Utils.Animator ActualAnimator
        {
            get
            {
                if (this.Animator != null)
                    return this.Animator;
                else
                    return this.DefaultAnimator();

            }
        }

        /// <summary>
        /// Returns null until the root series has a ChartVisual; otherwise it builds a new
        /// ChartAnimator on each call, wired to this chart, the root series' animator and
        /// AnimationDuration.
        /// </summary>
        internal virtual ComponentArt.Silverlight.DataVisualization.Utils.Animator DefaultAnimator()
        {
            if (this.RootSeries.ChartVisual == null)
            {
                return null;
            }

            this.defaultAnimator = new ChartAnimator();
            this.defaultAnimator.Chart = this;

            this.defaultAnimator.SeriesAnimator = this.RootSeries.ActualAnimator;
            this.defaultAnimator.SeriesAnimationDuration = this.AnimationDuration;
            return this.defaultAnimator;

        }

        /// <summary>
        /// Inside BeginUpdate the request is stored for EndUpdate, replacing any earlier one;
        /// otherwise it is appended to the animation manager at once.
        /// </summary>
        public void Animate(TimeSpan duration)
        {
            if (this.WaitingForEndUpdate)
            {
                this.animationWaitingForEndUpdate = true;
                this.animationWaitingForEndUpdateDuration = duration;
            }
            else
                this.AnimationManager.AppendAnimator(this, duration);
        }

        public void Animate()
        {
            this.Animate(this.AnimationDuration);
        }



        /// <summary>
        /// Public wrapper; changes reach AnimationManager.AnimationEnabled.
        /// </summary>
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            if (chart.AnimationManager != null)
                chart.AnimationManager.AnimationEnabled = (bool)e.NewValue;

        }

        public bool AnimationOnLoad
        {
            get { return (bool)GetValue(AnimationOnLoadProperty); }
            set { SetValue(AnimationOnLoadProperty, value); }
        }

        private static void OnAnimationOnLoadChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;


        }

        public bool AnimateOnDataSourceChange
        {
            get { return (bool)GetValue(AnimateOnDataSourceChangeProperty); }
            set { SetValue(AnimateOnDataSourceChangeProperty, value); }
        }

        private static void OnAnimateOnDataSourceChangeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;


        }


        public TimeSpan AnimationDuration
        {
            get { return (TimeSpan)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        private static void OnAnimationDurationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;

        }

        #endregion

        /// <summary>
        /// Raises AnimationCompleted if anyone subscribed.
        /// </summary>
        internal void HandleAnimationOnLoadCompleted()
        {
            if (this.AnimationCompleted != null)
                this.AnimationCompleted(this, EventArgs.Empty);
        }

        #region DEBUGGING stuff

        internal void Trace(string message)
        {
        }

        internal void TraceEnter(string message)
        {
        }

        internal void TraceExit(string message)
        {
        }
        #endregion



        /// <summary>
        /// Goes through the static cache, so every chart receives the same ResourceDictionary
        /// instance.
        /// </summary>
        internal static ResourceDictionary GetDefaultDataTemplates()
        {
            return LoadFromEmbededResources("Chart.DefaultDataTemplates.xaml") as ResourceDictionary;
        }

        internal static ResourceDictionary GetMarkerStyles()
        {
            return LoadFromEmbededResources("Markers.xaml") as ResourceDictionary;
        }

        /// <summary>
        /// Loads the annotation resource directly, not from the cache, and returns its "Values"
        /// entry, or null if that entry is not an AxisAnnotationSchemeCollection.
        /// </summary>
        internal AxisAnnotationSchemeCollection GetAxisAnnotationList()
        {
            ResourceDictionary dict = Utils.LoadFromEmbededResources("AxisAnnotationTemplates.xaml") as ResourceDictionary;
            return dict["Values"] as AxisAnnotationSchemeCollection;
        }

        /// <summary>
        /// Static cache of loaded resources by name, shared by all chart instances.
        /// </summary>
        static Dictionary<string, object> resourceDictionaries = new Dictionary<string, object>();

        internal static object LoadFromEmbededResources(string resourceName)
        {
            lock (new object())
            {
                object dict;
                // Names that have been loaded once come from the cache; a load that returned null
                // is cached as null too.
                if (resourceDictionaries.TryGetValue(resourceName, out dict))
                {
                    return dict;
                }
                dict = Utils.LoadFromEmbededResources(resourceName);
                resourceDictionaries.Add(resourceName, dict);
                return dict;
            }
        }

        #region DataPointPopup
        /// <summary>
        /// Public wrapper; changes are forwarded to the root series.
        /// </summary>
        public bool EnableDataPointPopup
        {
            get { return (bool)GetValue(EnableDataPointPopupProperty); }
            set { SetValue(EnableDataPointPopupProperty, value); }
        }

        private static void OnEnableDataPointPopupChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            chart.RootSeries.EnableDataPointPopup = (bool)e.NewValue;
        }

        /// <summary>
        /// While the left button is down the popup is hidden at once. Otherwise it is shown only if
        /// it has a Value or Index, the chart is not a radar chart and popups are enabled, at the
        /// data point's position when a DataPointPopup exists and relative to the chart otherwise.
        /// </summary>
        internal void ShowPopup()
        {
            if (this.ChartPopup != null)
            {
                if (this.LeftMouseButtonDown)
                {
                    this.ChartPopup.HideNow();
                    return;
                }
                if (this.ChartPopup.Value != null || this.ChartPopup.Index != null)
                {
                    if (!(this is RadarChart))
                    {
                        if (this.EnableDataPointPopup)
                        {
                            if (this.DataPointPopup != null)
                            {
                                this.DataPointPopup.UpdateContext();
                                this.ChartPopup.Show(this.PopupParent, this.DataPointPopup.DataPointPosition());
                            }
                            else
                            {
                                this.ChartPopup.Show(this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the main popup using Hide rather than HideNow.
        /// </summary>
        internal void HidePopup()
        {
            if (this.ChartPopup != null)
            {
                this.ChartPopup.Hide();
            }
        }

        /// <summary>
        /// The popup is added directly to InnerGrid, where HideAllPopupsNow finds it.
        /// </summary>
        internal DashboardPopup CreatePopup()
        {
            DashboardPopup popup = new DashboardPopup();
            this.InnerGrid.Children.Add(popup);
            return popup;
        }


        /// <summary>
        /// The current popup is stored on the root series.
        /// </summary>
        public DataPointPopup DataPointPopup
        {
            get
            {
                return this.RootSeries.DataPointPopup;
            }
            set
            {
                this.RootSeries.DataPointPopup = value;
            }
        }
        /// <summary>
        /// Makes the series' actual popup the current one and builds its visual, so a later
        /// ShowPopup uses that popup.
        /// </summary>
        private void RenderDataPointPopup(DataPoint activeDataPoint, Point position)
        {
            if (!this.EnableDataPointPopup || activeDataPoint == null)
            {
                return;
            }
            DataPointPopup dataPointPopup = activeDataPoint.Series.ActualDataPointPopup;
            this.DataPointPopup = dataPointPopup;
            dataPointPopup.CreateVisual(activeDataPoint, position);

        }
        #endregion

        #region Drilling

        /// <summary>
        /// Hides the C# Control.Visibility: the popup is hidden only when the value is set through
        /// a ChartBase-typed reference, while XAML, bindings and base-typed callers set the
        /// dependency property directly.
        /// </summary>
        public new Visibility Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                if (this.ChartPopup != null && value != Visibility.Visible)
                    this.ChartPopup.Hide();
                base.Visibility = value;
            }
        }

        /// <summary>
        /// The transition manager must already exist, which holds only after a render with a
        /// non-null data source.
        /// </summary>
        public void BeginDrillDown(object drillTarget)
        {
            this.transitionManager.BeginDrillDown(drillTarget);
        }

        public void BeginDrillUp()
        {
            this.transitionManager.BeginDrillUp();
        }

        public void BeginDrillUp(int numberOfStepsBack)
        {
            this.transitionManager.BeginDrillUp(numberOfStepsBack);
        }

        public void CancelDrill()
        {
        }

        /// <summary>
        /// Starts at depth 0 with no target.
        /// </summary>
        DrillDownState drillDownState = new DrillDownState
        {
            Depth = 0,
            Target = null

        };
        /// <summary>
        /// The setter compares depths: deeper starts a drill down to the new target, shallower
        /// drills up by the difference (3 to 1 drills up 2 steps), and an equal depth only stores
        /// the state.
        /// </summary>
        public DrillDownState DrillDownState
        {
            get
            {
                return this.drillDownState;
            }
            set
            {
                DrillDownState oldState = this.drillDownState;
                this.drillDownState = value;
                if (this.drillDownState.Depth > oldState.Depth)
                {
                    this.BeginDrillDown(value.Target);
                }
                else if (this.drillDownState.Depth < oldState.Depth)
                {
                    this.BeginDrillUp(oldState.Depth - this.drillDownState.Depth);
                }
            }
        }

        /// <summary>
        /// Public wrapper; a change reaches the transition manager if it exists, otherwise it is
        /// copied when the manager is created.
        /// </summary>
        public TimeSpan DrillDownTransitionDuration
        {
            get { return (TimeSpan)GetValue(DrillDownTransitionDurationProperty); }
            set { SetValue(DrillDownTransitionDurationProperty, value); }
        }

        private static void OnDrillDownTransitionDurationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            if (chart.transitionManager != null)
            {
                chart.transitionManager.DrillDownTransitionDuration = (TimeSpan)e.NewValue;
            }
        }
        /// <summary>
        /// Same rule as DrillDownTransitionDuration, for drilling back.
        /// </summary>
        public TimeSpan DrillBackTransitionDuration
        {
            get { return (TimeSpan)GetValue(DrillBackTransitionDurationProperty); }
            set { SetValue(DrillBackTransitionDurationProperty, value); }
        }

        private static void OnDrillBackTransitionDurationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            if (chart.transitionManager != null)
            {
                chart.transitionManager.DrillBackTransitionDuration = (TimeSpan)e.NewValue;
            }
        }
        #endregion Drilling
        #region Theme

        /// <summary>
        /// Public wrapper; any change reapplies the theme.
        /// </summary>
        public string Theme
        {
            get { return (string)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            ComponentArt.Silverlight.DataVisualization.Theming.UpdateTheme(chart);
        }

        /// <summary>
        /// Public wrapper; any change reapplies the theme.
        /// </summary>
        public ThemeVariant? ThemeVariant
        {
            get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
            set { SetValue(ThemeVariantProperty, value); }
        }

        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ChartBase chart = (ChartBase)o;
            ComponentArt.Silverlight.DataVisualization.Theming.UpdateTheme(chart);
        }

        #endregion

        public System.ComponentModel.RunWorkerCompletedEventHandler backgroundWorker_RunWorkerCompleted
        {
            get;
            set;
        }
    }
}
