/*
 * Builds and lays out the regions around a chart's plotting area: the main chart area, the four
 * axis strips (X1 and X2 for the two X sides, Y1 and Y2 for the two Y sides), the legend panels
 * and the spacers between them. The manager owns the list of axes and keeps each axis mapping
 * registered with one shared ChartCoordinatesMapping, which the series, the main area and the
 * strips all read. InitializeChartAreas must run first: it creates the panels and sets the flag
 * that RenderChartAreas checks. RenderChartAreas then creates any referenced axes, inserts default
 * labels, fills the strips and measures them in a loop until the centre size settles. The left,
 * right, bottom and top accessors swap X and Y when the coordinate mapping is horizontal.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Shapes;
  
  /// <summary>
  /// Manages the chart areas for a chart.
  /// </summary>
  internal class ChartAreasManager : IMainChartAreaMemberContext, IDisposable
  {
    /// <summary>
    /// Constructs a new ChartAreasManager based on a ChartBase
    /// </summary>
    /// <param name="chart">The chart that owns this ChartAreasManager.</param>
    public ChartAreasManager(ChartBase chart)
    {
      // AllAxes must exist before the XAxis and YAxis getters below run, because those getters
      // search it and add a default axis to it.
      Chart = chart;
      this.AllAxes = new AxisCollection();

      // Create a new ChartCoordinatesMapping.
      this.CoordinatesMapping = new ChartCoordinatesMapping();
      this.CoordinatesMapping.XAxisMapping = this.XAxis.AxisMapping;
      this.CoordinatesMapping.YAxisMapping = this.YAxis.AxisMapping;
      
      // Only the chart's runtime type decides radar mode; the donut radii are copied once here and
      // are not tracked afterwards.
      this.CoordinatesMapping.IsRadar = this.Chart is RadarChart;
      this.CoordinatesMapping.RelativeInnerCircleRadius = Chart.RelativeDonutInnerCircleRadius;
      this.CoordinatesMapping.RelativeOuterCircleRadius = Chart.RelativeDonutOuterCircleRadius;

      // The root series group shares the same mapping and the two default axes, so a range set on
      // those axes is seen by the series as well.
      this.rootSeries = new SeriesGroup(this.CoordinatesMapping, this.XAxis, this.YAxis);
      
      Y1AxisAreaMembers = new AxisChartAreaMembers(chart);
      X2AxisAreaMembers = new AxisChartAreaMembers(chart);
      X1AxisAreaMembers = new AxisChartAreaMembers(chart);
      Y2AxisAreaMembers = new AxisChartAreaMembers(chart);
      // All four member collections report to one handler, which asks the chart to redraw when a
      // member is added from outside.
      Y1AxisAreaMembers.CollectionChanged += AxisAreaMembers_CollectionChanged;
      X2AxisAreaMembers.CollectionChanged += AxisAreaMembers_CollectionChanged;
      X1AxisAreaMembers.CollectionChanged += AxisAreaMembers_CollectionChanged;
      Y2AxisAreaMembers.CollectionChanged += AxisAreaMembers_CollectionChanged;

      // Create the main chart area
      this.MainChartArea = new MainChartArea(this);
      // MainChartArea receives this manager as its context before it is given the shared root
      // series.
      this.MainChartArea.RootSeries = this.rootSeries;
    }

    /// <summary>
    /// Only detaches the four collection handlers; the panels, axes and main area stay as they are.
    /// </summary>
    public void Dispose()
    {
      Y1AxisAreaMembers.CollectionChanged -= AxisAreaMembers_CollectionChanged;
      X2AxisAreaMembers.CollectionChanged -= AxisAreaMembers_CollectionChanged; 
      X1AxisAreaMembers.CollectionChanged -= AxisAreaMembers_CollectionChanged; 
      Y2AxisAreaMembers.CollectionChanged -= AxisAreaMembers_CollectionChanged;
    }

    /// <summary>
    /// Raises a redraw only for additions; a remove, replace or reset never invalidates the chart
    /// from here.
    /// </summary>
    private void AxisAreaMembers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      bool invalidate = false;
      if (e.Action == NotifyCollectionChangedAction.Add) {
        foreach (object item in e.NewItems) { 
          // Items that SetupDefaultAxisLabels recorded before inserting them are skipped, so the
          // manager's own default annotations do not request another redraw. One foreign item in a
          // batch is enough to invalidate.
          if (!this.insertdDefaultAxisAnnotations.Contains(item)) { 
            invalidate = true;
            break; 
          } 
        }
      } 
      if (invalidate) { Chart.InvalidateChartVisual("AxisAreaMembers_CollectionChanged"); } 
    }

    #region Public properties

    /// <summary>
    /// Gets the chart managed by this ChartAreasManager instance.
    /// </summary>
    public ChartBase Chart { get; private set; }

    /// <summary>
    /// Gets an instance of ChartCoordinatesMapping contained in this ChartAreasManager instance.
    /// </summary>
    public ChartCoordinatesMapping CoordinatesMapping { get; set; }

    /// <summary>
    /// Gets an instance of ChartPalette contained in this ChartAreasManager instance.
    /// </summary>
    public ChartPalette Palette { get; set; }

    #endregion Public properties

    #region Internal properties and fields

    internal SeriesGroup RootSeries
    {
      get { return this.rootSeries; }
    }

    /// <summary>
    /// The setter copies a change into CoordinatesMapping.IsHorizontal. The left, right, top and
    /// bottom accessors read that mapping flag, while PopulateAxisStackPanels reads this field.
    /// </summary>
    internal bool IsHorizontal
    {
      get
      {
        return this.isHorizontal;
      }

      set
      {
        if (this.isHorizontal != value)
        {
          this.CoordinatesMapping.IsHorizontal = value;
          this.isHorizontal = value;
        }
      }
    }

    /// <summary>
    /// The spacers and side stacks are assigned from outside; InitializeAreasSizes returns early
    /// until LeftSpacer is set, and InitializeChartAreas clears and refills the four stacks.
    /// </summary>
    internal Rectangle TopSpacer { get; set; }

    internal Rectangle BottomSpacer { get; set; }

    internal Rectangle LeftSpacer { get; set; }

    internal Rectangle RightSpacer { get; set; }

    internal StackPanel TopStack { get; set; }

    internal StackPanel BottomStack { get; set; }

    internal StackPanel LeftStack { get; set; }

    internal StackPanel RightStack { get; set; }

    /// <summary> Contains the Legend controls in left area of the Charts when the control InnerMargins are empty. </summary>
    internal StackPanel LeftLegendsPanel { get; private set; }

    /// <summary> Contains the Legend controls in Right area of the Charts when the control InnerMargins are empty. </summary>
    internal StackPanel RightLegendsPanel { get; private set; }

    /// <summary> Contains the Legend controls in Top area of the Charts when the control InnerMargins are empty. </summary>
    internal StackPanel TopLegendsPanel { get; private set; }

    /// <summary> Contains the Legend controls in Bottom area of the Charts when the control InnerMargins are empty. </summary>
    internal StackPanel BottomLegendsPanel { get; private set; }

    /// <summary>
    /// Contains the main ChartArea. The main chart area is the area in wich the various data series are displayed.
    /// There can be only one main chart area.
    /// </summary>
    internal MainChartArea MainChartArea { get; set; }

    /// <summary>
    /// Contains all secondary chart areas placed on the bottom part of the main chart area.
    /// This collection only exist for cartesian charts.
    /// </summary>
    internal CoordinateAxisStackPanel X1AxisStackPanel { get; private set; }

    /// <summary>
    /// Contains all secondary chart areas placed on the top part of the main chart area.
    /// This collection only exist for cartesian charts.
    /// </summary>
    internal CoordinateAxisStackPanel X2AxisStackPanel { get; private set; }

    /// <summary>
    /// Contains all secondary chart areas placed on the left part of the main chart area.
    /// This collection only exist for cartesian charts.
    /// </summary>
    internal CoordinateAxisStackPanel Y1AxisStackPanel { get; private set; }

    /// <summary>
    /// Contains all secondary chart areas placed on the right part of the main chart area.
    /// This collection only exist for cartesian charts.
    /// </summary>
    internal CoordinateAxisStackPanel Y2AxisStackPanel { get; private set; }

    #region axis area members

    /// <summary>
    /// Each collection holds the members, such as labels or scroll bars, that are shown in one axis
    /// strip; the X1, X2, Y1 and Y2 names are fixed to axes rather than to screen sides.
    /// </summary>
    public AxisChartAreaMembers X1AxisAreaMembers { get; private set; }
    public AxisChartAreaMembers X2AxisAreaMembers { get; private set; }
    public AxisChartAreaMembers Y1AxisAreaMembers { get; private set; }
    public AxisChartAreaMembers Y2AxisAreaMembers { get; private set; }

    /// <summary>
    /// The eight side accessors resolve a screen side to a strip or member collection: for a
    /// vertical chart left is Y1, right Y2, bottom X1 and top X2; when horizontal, left is X1,
    /// right X2, bottom Y1 and top Y2.
    /// </summary>
    internal CoordinateAxisStackPanel LeftCoordinateAxis
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.Y1AxisStackPanel; }
        return this.X1AxisStackPanel;
      }
    }

    internal CoordinateAxisStackPanel RightCoordinateAxis
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.Y2AxisStackPanel; }
        return this.X2AxisStackPanel;
      }
    }

    internal CoordinateAxisStackPanel BottomCoordinateAxis
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.X1AxisStackPanel; }
        return this.Y1AxisStackPanel;
      }
    }

    internal CoordinateAxisStackPanel TopCoordinateAxis
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.X2AxisStackPanel; }
        return this.Y2AxisStackPanel;
      }
    }

    public AxisChartAreaMembers LeftAxisAreaMembers
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.Y1AxisAreaMembers; }
        return this.X1AxisAreaMembers;
      }
    }

    public AxisChartAreaMembers RightAxisAreaMembers
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.Y2AxisAreaMembers; }
        return this.X2AxisAreaMembers;
      }
    }

    public AxisChartAreaMembers BottomAxisAreaMembers
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return this.X1AxisAreaMembers; }
        return this.Y1AxisAreaMembers;
      }
    }

    public AxisChartAreaMembers TopAxisAreaMembers
    {
      get
      {
        if (!CoordinatesMapping.IsHorizontal) { return X2AxisAreaMembers; }
        return Y2AxisAreaMembers;
      }
    }

    #endregion axis area members

    /// <summary>
    /// Only SetupDefaultAxisLabels reads this flag; unlike the next three settings it is not
    /// forwarded to MainChartArea.
    /// </summary>
    internal bool DefaultAxisAnnotationsVisible
    {
      get { return this.defaultAxisAnnotationsVisible; }
      set { defaultAxisAnnotationsVisible = value; }
    }

    /// <summary>
    /// The grid-line, stripe and frame settings are stored here and also pushed straight into
    /// MainChartArea on every assignment.
    /// </summary>
    internal bool DefaultGridLinesVisible
    {
      get { return this.defaultGridLinesVisible; }
      set { defaultGridLinesVisible = value; this.MainChartArea.DefaultGridLinesVisible = value; }
    }

    internal bool DefaultStripesVisible
    {
      get { return this.defaultStripesVisible; }
      set { defaultStripesVisible = value; this.MainChartArea.DefaultStripesVisible = value; }
    }

    internal bool DefaultCoordinateSystemFrameVisible
    {
      get { return defaultCoordinateSystemFrameVisible; }
      set { defaultCoordinateSystemFrameVisible = value; this.MainChartArea.DefaultCoordinateSystemFrameVisible = value; }
    }

    /// <summary>
    /// Forwarded to the X mapping currently held by CoordinatesMapping at the time of assignment.
    /// </summary>
    internal bool AllowFractionalPointXRange
    {
      get { return this.allowFractionalPointXRange; }
      set
      {
        allowFractionalPointXRange = value;
        this.CoordinatesMapping.XAxisMapping.AllowFractionalPointRange = value;
      }
    }

    internal AxisCollection AllAxes { get; private set; }

    /// <summary>
    /// Looks up the axis with Id "XAxis" and, if none is stored, creates one at the bottom, marks
    /// its mapping as an X mapping and registers it.
    /// </summary>
    internal Axis XAxis
    {
      get
      {
        Axis axis = GetAxis("XAxis");
        if (axis == null)
        {
          axis = new Axis { Id = "XAxis", Chart = Chart, Position = AxisPosition.Bottom };
          axis.AxisMapping.IsXAxis = true;
          AddAxis(axis);
        }

        return axis;
      }

      // The setter forces the Id, keeps the axis primary and allows only Top or Bottom; any other
      // position becomes Bottom.
      set
      {
        value.Id = "XAxis";
        value.IsSecondaryYAxis = false;
        if (value.Position != AxisPosition.Top) { value.Position = AxisPosition.Bottom; }
        value.AxisMapping.IsXAxis = true;
        value.Chart = Chart;
        // If an "XAxis" is already stored, AddAxis merges the passed axis into it through
        // UpdateFrom rather than storing the new instance, though the passed mapping is still
        // registered.
        AddAxis(value);
      }
    }

    /// <summary>
    /// Same lazy lookup as XAxis, with Id "YAxis", a Left position and a non-X mapping.
    /// </summary>
    internal Axis YAxis
    {
      get
      {
        Axis axis = GetAxis("YAxis");
        if (axis == null)
        {
          axis = new Axis { Id = "YAxis", Chart = Chart, Position = AxisPosition.Left };
          axis.AxisMapping.IsXAxis = false;
          AddAxis(axis);
        }
        return axis;
      }

      set
      {
        // A null assignment is ignored.
        if (value != null)
        {
          value.Id = "YAxis";
          // CoordinatesMapping is pointed at the mapping of the passed instance, even when AddAxis
          // then merges that instance into an already stored "YAxis".
          CoordinatesMapping.YAxisMapping = value.AxisMapping;
          this.AddAxis(value);
        }
      }
    }

    #region axis management

    /// <summary>
    /// Linear search with ordinal, case-sensitive string equality; returns the first axis with the
    /// Id, or null when none matches.
    /// </summary>
    public Axis GetAxis(string axisId)
    {
      for (int i = 0; i < this.AllAxes.Count; i++)
      {
        if (this.AllAxes[i].Id == axisId)
        {
          return this.AllAxes[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Registers the axis mapping with the shared coordinates mapping, then either merges into the
    /// stored axis with the same Id or appends the axis.
    /// </summary>
    internal void AddAxis(Axis axis)
    {
      if (!this.CoordinatesMapping.AxisMappingCollection.Contains(axis.AxisMapping))
      {
        this.CoordinatesMapping.AddAxisMapping(axis.AxisMapping);
      }

      Axis storedAxis = this.GetAxis(axis.Id);
      if (storedAxis != null)
      {
        storedAxis.UpdateFrom(axis);
      }

      // An axis whose Id is already stored (the same instance included) was merged above and is
      // not added again.
      if (storedAxis == null) { this.AllAxes.Add(axis); }
    }

    /// <summary>
    /// Removes the axis and its mapping from both lists; a stored axis that does not match is left
    /// unchanged.
    /// </summary>
    internal void RemoveAxis(Axis axis)
    {
      this.AllAxes.Remove(axis);
      this.CoordinatesMapping.AxisMappingCollection.Remove(axis.AxisMapping);
    }

    /// <summary>
    /// Keeps the current Y axis when its mapping already has a MinValue; otherwise promotes another
    /// axis that has one.
    /// </summary>
    internal void FindValidYAxis()
    {
      // The YAxis getter creates a default axis when none exists, so the null test never triggers
      // here.
      if (YAxis != null && YAxis.AxisMapping.MinValue != null) { return; }
      Axis xAxis = XAxis;

      // The loop does not stop at the first match, so each qualifying non-X axis is passed to the
      // YAxis setter in turn and the last one assigned is applied last.
      for (int index = 0; index < this.AllAxes.Count; index++)
      {
        if (this.AllAxes[index] != xAxis && this.AllAxes[index].AxisMapping.MinValue != null)
        {
          YAxis = this.AllAxes[index];
        }
      }
    }

    internal object XRangeStart
    {
      get
      {
        return xRangeStart;
      }

      set
      {
        if (value != xRangeStart)
        {
          xRangeStart = value;
          // The start goes to the chart's root series and to both the hard and the visible minimum
          // of the X mapping.
          this.Chart.RootSeries.XRangeStart = xRangeStart;
          XAxis.AxisMapping.MinValue = xRangeStart;
          XAxis.AxisMapping.VisibleMinValue = xRangeStart;

          // When the Y range is computed only from visible points, the computed bounds are reset
          // so that they are recomputed for the new X window.
          if (YAxis.AxisMapping.UseOnlyVisiblePointsToComputeRange)
          {
            CoordinatesMapping.InitializeComputedMinMaxValues();
          }

          // Also pushes the start to every scroll bar in the X strips.
          UpdateXStart();
        }
      }
    }

    internal object XRangeEnd
    {
      get
      {
        return xRangeEnd;
      }

      set
      {
        if (value != xRangeEnd)
        {
          xRangeEnd = value;
          this.Chart.RootSeries.XRangeEnd = xRangeEnd;
          XAxis.AxisMapping.MaxValue = xRangeEnd;
          XAxis.AxisMapping.VisibleMaxValue = xRangeEnd;

          if (YAxis.AxisMapping.UseOnlyVisiblePointsToComputeRange)
          {
            CoordinatesMapping.InitializeComputedMinMaxValues();
          }

          UpdateXEnd();
        }
      }
    }

    /// <summary>
    /// These overloads replay the stored range values without running the setter's change check.
    /// </summary>
    internal void UpdateXStart()
    {
      this.UpdateXStart(XRangeStart);
    }

    internal void UpdateXEnd()
    {
      this.UpdateXEnd(XRangeEnd);
    }

    /// <summary>
    /// Sets the X minimum and copies the start to every AxisScrollBar in X1 and X2; other member
    /// types in those strips are skipped.
    /// </summary>
    internal void UpdateXStart(object xRangeStart)
    {
      XAxis.AxisMapping.MinValue = xRangeStart;
      foreach (AxisChartAreaMember member in this.X1AxisAreaMembers)
      {
        if (member is AxisScrollBar) { (member as AxisScrollBar).RangeMinValue = xRangeStart; }
      }

      foreach (AxisChartAreaMember member in this.X2AxisAreaMembers)
      {
        if (member is AxisScrollBar) { (member as AxisScrollBar).RangeMinValue = xRangeStart; }
      }
    }

    /// <summary>
    /// Unlike the X methods, one call sets both ends, first on every scroll bar in the Y strips and
    /// then on the default Y axis mapping.
    /// </summary>
    internal void SetYRange(object yRangeStart, object yRangeEnd)
    {
      foreach (AxisChartAreaMember member in this.Y1AxisAreaMembers)
      {
        if (member is AxisScrollBar) { (member as AxisScrollBar).RangeMinValue = yRangeStart; (member as AxisScrollBar).RangeMaxValue = yRangeEnd; }
      }

      foreach (AxisChartAreaMember member in this.Y2AxisAreaMembers)
      {
        if (member is AxisScrollBar) { (member as AxisScrollBar).RangeMinValue = yRangeStart; (member as AxisScrollBar).RangeMaxValue = yRangeEnd; }
      }

      YAxis.AxisMapping.MinValue = yRangeStart; 
      YAxis.AxisMapping.MaxValue = yRangeEnd;
    }

    internal void UpdateXEnd(object xRangeEnd)
    {
      XAxis.AxisMapping.MaxValue = xRangeEnd;
      foreach (AxisChartAreaMember member in this.X1AxisAreaMembers)
      {
        if (member is AxisScrollBar) { (member as AxisScrollBar).RangeMaxValue = xRangeEnd; }
      }

      foreach (AxisChartAreaMember member in this.X2AxisAreaMembers)
      {
        if (member is AxisScrollBar) { (member as AxisScrollBar).RangeMaxValue = xRangeEnd; }
      }
    }

    /// <summary>
    /// Returns the strips in bottom, top, left, right order, resolved through the orientation-aware
    /// accessors.
    /// </summary>
    private CoordinateAxisStackPanel[] Panels()
    {
      return new CoordinateAxisStackPanel[] { this.BottomCoordinateAxis, this.TopCoordinateAxis, this.LeftCoordinateAxis, this.RightCoordinateAxis };
    }
    #endregion axis management

    #endregion Internal properties and fields

    #region Implementation of initialization and layout update
    #region Fields

    private SeriesGroup rootSeries;
    private bool isHorizontal;
    private bool defaultCoordinateSystemFrameVisible = true;
    private bool defaultAxisAnnotationsVisible = true;
    private bool defaultGridLinesVisible = true;
    private bool defaultStripesVisible = true;

    /// <summary>
    /// Holds the default annotations inserted during the latest SetupDefaultAxisLabels run; the
    /// collection-changed handler checks it to ignore those additions.
    /// </summary>
    private Collection<object> insertdDefaultAxisAnnotations = new Collection<object>();

    /// <summary>
    /// False while InitializeChartAreas runs and before its first call; RenderChartAreas does
    /// nothing until it is true.
    /// </summary>
    private bool initialized;
    private bool allowFractionalPointXRange;
    private object xRangeStart;
    private object xRangeEnd;

    /// <summary>
    /// The layout budget: side widths, top and bottom heights, the centre left for the plot and the
    /// totals they are cut from. The centre values can become zero or negative and are clamped only
    /// when passed through SafeSize.
    /// </summary>
    private double availableLeft;
    private double availableRight;
    private double availableTop;
    private double availableBottom;
    private double availableCenterWidth;
    private double availableCenterHeight;
    private double availableTotalWidth;
    private double availableTotalHeight;

    /// <summary>
    /// V1 and V2 are the left and right strips and H1 and H2 the bottom and top strips; which X or
    /// Y panel fills each slot depends on orientation.
    /// </summary>
    private CoordinateAxisStackPanel V1;
    private CoordinateAxisStackPanel V2;
    private CoordinateAxisStackPanel H1;
    private CoordinateAxisStackPanel H2;

    #endregion Fields

    #region Initialization entry points

    /// <summary>
    /// Ininitializes the UI root structure of the chart.
    /// Called when the Seriess collection is updated.
    /// </summary>
    internal void InitializeChartAreas()
    {
      initialized = false;
      // Lets the root series add its independent Y axes to the shared axis list before any panel
      // is rebuilt.
      this.RootSeries.AddIndependentYAxis(AllAxes);


      // New legend panels are built on every call; each one is aligned toward the plot, for
      // example the left panel leans right.
      this.LeftLegendsPanel = CreateStackPanel(Orientation.Vertical, HorizontalAlignment.Right, VerticalAlignment.Center);
      this.RightLegendsPanel = CreateStackPanel(Orientation.Vertical, HorizontalAlignment.Left, VerticalAlignment.Center);
      this.TopLegendsPanel = CreateStackPanel(Orientation.Horizontal, HorizontalAlignment.Center, VerticalAlignment.Bottom);
      this.BottomLegendsPanel = CreateStackPanel(Orientation.Horizontal, HorizontalAlignment.Center, VerticalAlignment.Top);

      // Clearing the side stacks removes whatever the previous initialization placed in them.
      this.LeftStack.Children.Clear();
      this.RightStack.Children.Clear();
      this.TopStack.Children.Clear();
      this.BottomStack.Children.Clear();
      
      // Only XY and radar charts get axis strips; for other chart types the four strip properties
      // and V1, V2, H1 and H2 are not set here.
      if (this.Chart is XYChart || this.Chart is RadarChart)
      {
        this.X1AxisStackPanel = new CoordinateAxisStackPanel(Chart);
        this.X2AxisStackPanel = new CoordinateAxisStackPanel(Chart);
        this.Y1AxisStackPanel = new CoordinateAxisStackPanel(Chart);
        this.Y2AxisStackPanel = new CoordinateAxisStackPanel(Chart);
        // No side stack takes a radar chart's panels, and its Y labels stand one above another,
        // so the default Y labels are fitted as on a left axis.
        if (this.Chart is RadarChart)
          this.Y1AxisStackPanel.Position = AxisPosition.Left;

        // A horizontal chart puts the X strips at the sides and the Y strips at the bottom and
        // top.
        if (this.CoordinatesMapping.IsHorizontal)
        {
          this.V1 = X1AxisStackPanel;
          this.V2 = X2AxisStackPanel;
          this.H1 = Y1AxisStackPanel;
          this.H2 = Y2AxisStackPanel;
        }
        else
        {
          this.V1 = Y1AxisStackPanel;
          this.V2 = Y2AxisStackPanel;
          this.H1 = X1AxisStackPanel;
          this.H2 = X2AxisStackPanel;
        }

        // The main area is detached from any previous parent before being added again, since an
        // element can have only one parent.
        Utils.Detach(this.MainChartArea);
        Chart.InnerGrid.Children.Add(this.MainChartArea);
        this.TopStack.Children.Add(this.TopLegendsPanel);
        this.BottomStack.Children.Add(this.BottomLegendsPanel);
        this.LeftStack.Children.Add(this.LeftLegendsPanel);
        this.RightStack.Children.Add(this.RightLegendsPanel);
      }
      else
      {
        Utils.Detach(this.MainChartArea);
        this.Chart.InnerGrid.Children.Add(this.MainChartArea);
        this.TopStack.Children.Add(this.TopLegendsPanel);
        this.BottomStack.Children.Add(this.BottomLegendsPanel);
        this.LeftStack.Children.Add(this.LeftLegendsPanel);
        this.RightStack.Children.Add(this.RightLegendsPanel);
      }

      // Shifts strip members by the top-left corner size; UpdateAxisAreasOffset returns early when
      // V1 has never been assigned.
      if (this.Chart != null && this.Chart.TopLeftCorner != null) { this.UpdateAxisAreasOffset(Chart.TopLeftCornerSize.Width, Chart.TopLeftCornerSize.Height); }
      initialized = true;
    }

    private StackPanel CreateStackPanel(Orientation orientation, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
    {
      return new StackPanel
      {
        Orientation = orientation,
        HorizontalAlignment = horizontalAlignment,
        VerticalAlignment = verticalAlignment
      };
    }

    /// <summary>
    /// Resets the spacers from the current inner margins and passes the clamped centre size to the
    /// chart.
    /// </summary>
    internal void InitializeAreasSizes()
    {
      if (LeftSpacer == null) { return; }

      this.ComputeInitialAvailableSizeOfChartAreas();
      Chart.Trace(string.Format("InitializeAreasSizes: H:{0:N0},{1:N0},{2:N0} V:{3:N0},{4:N0},{5:N0} --> H:{6:N0},{7:N0},{8:N0} V:{9:N0},{10:N0},{11:N0}", LeftSpacer.Width, Chart.InnerGrid.Width, RightSpacer.Width, BottomSpacer.Height, Chart.InnerGrid.Height, TopSpacer.Height, availableLeft, availableCenterWidth, availableRight, availableBottom, availableCenterHeight, availableTop));

      // With default margins on an XY chart the spacers start at zero, and the measured strips
      // supply the space instead. Otherwise the spacers take the margin sizes.
      if (IsResizingAxisAreasToFitAnnotationRequired && Chart is XYChart)
      {
        this.LeftSpacer.Width = 0;
        this.RightSpacer.Width = 0;
        this.TopSpacer.Height = 0;
        this.BottomSpacer.Height = 0;
      }
      else
      {
        this.LeftSpacer.Width = availableLeft;
        this.RightSpacer.Width = availableRight;
        this.TopSpacer.Height = availableTop;
        this.BottomSpacer.Height = availableBottom;
      }

      // SafeSize turns a negative centre size into zero before the chart sees it.
      this.Chart.HandleCoordinateSystemSize(this.SafeSize(availableCenterWidth, availableCenterHeight));
    }

    /// <summary>
    /// Returns false and changes nothing while the control is 1 unit or less in either direction.
    /// </summary>
    internal bool SizeAxisAnnotations()
    {
      if ((Chart.ChartControlSize.Width <= 1) || (Chart.ChartControlSize.Height <= 1)) { return false; }

      Chart.TraceEnter("SizeAxisAnnotations");      
        
      Thickness innerMargins = Chart.GetInnerMarginsCorrectedForLegendSize();
      // With default margins the spacers only grow toward the margins and never shrink; with
      // custom margins they are zeroed.
      if (this.IsResizingAxisAreasToFitAnnotationRequired)
      {
        this.RightSpacer.Width = Math.Max(this.RightSpacer.Width, innerMargins.Right);
        this.TopSpacer.Height = Math.Max(this.TopSpacer.Height, innerMargins.Top);
        this.BottomSpacer.Height = Math.Max(this.BottomSpacer.Height, innerMargins.Bottom);
        this.LeftSpacer.Width = Math.Max(this.LeftSpacer.Width, innerMargins.Left);
      }
      else
      {
        this.LeftSpacer.Width = 0;
        this.RightSpacer.Width = 0;
        this.TopSpacer.Height = 0;
        this.BottomSpacer.Height = 0;
      }

      // Requires the four axis panels, which InitializeChartAreas creates for these two chart
      // types.
      if (this.Chart is XYChart || this.Chart is RadarChart)
      {
        this.RootSeries.XAxis = this.XAxis;
        this.RootSeries.YAxis = this.YAxis;
        this.X1AxisStackPanel.SetDefaultAxis(XAxis);
        this.X2AxisStackPanel.SetDefaultAxis(XAxis);
        this.Y1AxisStackPanel.SetDefaultAxis(YAxis);
        this.Y2AxisStackPanel.SetDefaultAxis(YAxis);

        // The first Y axis in AllAxes order becomes primary, and every later Y axis is marked
        // secondary and linked to it.
        Axis primaryYAxis = null;

        foreach (Axis axis in this.AllAxes)
        {
          this.AdjustAxisPosition(axis);

          if (axis.AxisMapping.IsYAxis)
          {
            if (primaryYAxis == null) // takes the 1st one
            {
              axis.IsSecondaryYAxis = false;
              primaryYAxis = axis;
            }
            else
            {
              axis.IsSecondaryYAxis = true;
              axis.PrimaryYAxis = primaryYAxis;
            }
          }
        }

        // The side strips span the full control height and the top and bottom strips the full
        // control width.
        this.LeftCoordinateAxis.Height = Chart.ChartControlSize.Height;
        this.RightCoordinateAxis.Height = Chart.ChartControlSize.Height;
        this.TopCoordinateAxis.Width = Chart.ChartControlSize.Width;
        this.BottomCoordinateAxis.Width = Chart.ChartControlSize.Width;
      }

      Chart.TraceExit("SizeAxisAnnotations");
      return true;
    }

    /// <summary>
    /// Restricts each axis to its two legal sides, keeping the alternative if already chosen. For
    /// example, a Y axis set to Right stays Right in a vertical chart but becomes Bottom in a
    /// horizontal one.
    /// </summary>
    private void AdjustAxisPosition(Axis axis)
    {
      if (Chart.IsHorizontal)
      {
        if (axis == Chart.XAxis)
        {
          if (axis.Position != AxisPosition.Right) { axis.Position = AxisPosition.Left; }
        }
        else if (axis.Position != AxisPosition.Top) { axis.Position = AxisPosition.Bottom; }
      }
      else
      {
        if (axis == Chart.XAxis)
        {
          if (axis.Position != AxisPosition.Top) { axis.Position = AxisPosition.Bottom; }
        }
        else if (axis.Position != AxisPosition.Right) { axis.Position = AxisPosition.Left; }
      }
    }

    /// <summary>
    /// Maps a screen side to the chart's X or Y axis; any position other than Bottom, Left or Top
    /// takes the default branch.
    /// </summary>
    private Axis GetAxis(AxisPosition position)
    {
      if (Chart.IsHorizontal)
      {
        switch (position)
        {
          case AxisPosition.Bottom: return Chart.YAxis;
          case AxisPosition.Left: return Chart.XAxis;
          case AxisPosition.Top: return Chart.YAxis;
          default: return Chart.XAxis;
        }
      }
      else
      {
        switch (position)
        {
          case AxisPosition.Bottom: return Chart.XAxis;
          case AxisPosition.Left: return Chart.YAxis;
          case AxisPosition.Top: return Chart.XAxis;
          default: return Chart.YAxis;
        }
      }
    }

    #endregion Initialization entry points
    #region Layout update entry point

    /// <summary>
    /// The order matters: missing axes are created before the default labels refer to them, and the
    /// strips are filled before axis lengths and strip lengths are set and the layout loop runs.
    /// </summary>
    internal void RenderChartAreas()
    {
      // Nothing is drawn before initialization or while the mapping or its X mapping is missing.
      if (!initialized || this.CoordinatesMapping == null || this.CoordinatesMapping.XAxisMapping == null) { return; }

      Chart.TraceEnter("RenderChartAreas");
      // Re-links every axis to this chart, including axes added since the last pass.
      foreach (Axis axis in this.AllAxes) { axis.Chart = this.Chart; }
      CreateMissingAndReferencedAxes();
      SetupDefaultAxisLabels();
      PopulateAxisStackPanels();

      this.CoordinatesMapping.AdjustAxisLengths(this.AllAxes);
      
      this.SetAxisStackPanelsLenghts();
      
      ChartAreasUpdateVisual();
      Chart.TraceExit("RenderChartAreas");
    }

    #endregion Layout update entry point

    #region Rendering

    /// <summary>
    /// Each side uses the member collection resolved for the current orientation.
    /// </summary>
    private void CreateMissingAndReferencedAxes()
    {
      CreateMissingAndReferencedAxes(AxisPosition.Left, this.LeftAxisAreaMembers);
      CreateMissingAndReferencedAxes(AxisPosition.Right, this.RightAxisAreaMembers);
      CreateMissingAndReferencedAxes(AxisPosition.Top, this.TopAxisAreaMembers);
      CreateMissingAndReferencedAxes(AxisPosition.Bottom, this.BottomAxisAreaMembers);
    }

    /// <summary>
    /// Creates a placeholder axis for any member Id not yet in AllAxes; it is appended directly,
    /// without AddAxis, so its mapping is not registered here.
    /// </summary>
    private void CreateMissingAndReferencedAxes(AxisPosition position, AxisChartAreaMembers members)
    {
      foreach (AxisChartAreaMember member in members)
      {
        if (!string.IsNullOrEmpty(member.AxisId))
        {
          Axis axis = this.GetAxis(member.AxisId);
          if (axis == null)
          {
            axis = new Axis();
            axis.Id = member.AxisId;
            axis.Position = position;
            // The axis is an X axis when the side matches the orientation. For example, a vertical
            // chart with Bottom gives false == false, which is true, so the axis is an X axis;
            // with Left it gives false == true, so it is a Y axis.
            axis.AxisMapping.IsXAxis = (this.CoordinatesMapping.IsHorizontal) == ((position == AxisPosition.Left) || (position == AxisPosition.Right));
            AllAxes.Add(axis);
          }
        }
      }
    }

    /// <summary>
    /// Inserts default coordinate labels only into empty strips. Once inserted they stay in the
    /// member collections, so later runs see the strips as non-empty.
    /// </summary>
    private void SetupDefaultAxisLabels()
    {
      // Only the record is cleared; annotations inserted by earlier runs remain in the strips.
      insertdDefaultAxisAnnotations.Clear();

      if (DefaultAxisAnnotationsVisible)
      {
        // The X axis gets a default label in X1 only when neither X strip has any member.
        if (X1AxisAreaMembers.Count == 0 && X2AxisAreaMembers.Count == 0)
        {
          AxisCoordinates annotation = new AxisCoordinates();
          annotation.AxisId = XAxis.Id;
          annotation.Visible = DefaultAxisAnnotationsVisible;
          // Each annotation is recorded before it is added, so the collection handler already
          // finds it when the Add event fires.
          insertdDefaultAxisAnnotations.Add(annotation);
          this.X1AxisAreaMembers.Add(annotation);
        }

        // Every axis other than the two defaults gets a label in Y2 unless Y1 already shows it.
        // For example, with one extra axis "Y2" and no user members, Y2 receives a single label
        // and no separator.
        if (Y2AxisAreaMembers.Count == 0)
        {
          foreach (Axis axis in AllAxes)
          {
            if (axis.Id != "XAxis" && axis.Id != "YAxis")
            {
              bool addCoordinates = true;
              for (int i = 0; i < Y1AxisAreaMembers.Count; i++)
              {
                AxisCoordinates axisCoordinates = Y1AxisAreaMembers[i] as AxisCoordinates;
                if (axisCoordinates != null && axisCoordinates.AxisId == axis.Id)
                {
                  addCoordinates = false;
                  break;
                }
              }

              if(addCoordinates)
              {
                // From the second added label on, an AxisLine is placed before each new label.
                if (Y2AxisAreaMembers.Count > 0) { 
                  AxisLine seperator = new AxisLine { AxisId = axis.Id }; 
                  Y2AxisAreaMembers.Add(seperator); 
                }

                AxisCoordinates annotation = new AxisCoordinates();
                annotation.AxisId = axis.Id;
                annotation.Visible = DefaultAxisAnnotationsVisible;
                insertdDefaultAxisAnnotations.Add(annotation);
                this.Y2AxisAreaMembers.Add(annotation);
              }
            }
          }
        }

        // The default Y axis is labelled in Y1 only when Y1 is empty and Y2 does not already show
        // it.
        if (Y1AxisAreaMembers.Count == 0)
        {
          bool addCoordinates = true;
          for (int i = 0; i < Y2AxisAreaMembers.Count; i++)
          {
            AxisCoordinates coordinates = Y2AxisAreaMembers[i] as AxisCoordinates;
            if (coordinates != null && coordinates.AxisId == "YAxis")
            {
              addCoordinates = false;
              break;
            }
          }

          if (addCoordinates)
          {
            AxisCoordinates coordinates = new AxisCoordinates();
            coordinates.AxisId = YAxis.Id;
            coordinates.Visible = DefaultAxisAnnotationsVisible;
            insertdDefaultAxisAnnotations.Add(coordinates);
            this.Y1AxisAreaMembers.Add(coordinates);
          }
        }
      }
    }

    /// <summary>
    /// Only XY charts place their strips into the side stacks; radar strips are never placed in a
    /// side stack.
    /// </summary>
    private void PopulateAxisStackPanels()
    {
      if (Chart is XYChart)
      {
        if (this.IsHorizontal)
        {
          X1AxisStackPanel.PopulateAndTakePosition(this.LeftStack, AxisPosition.Left, X1AxisAreaMembers);
          Y1AxisStackPanel.PopulateAndTakePosition(this.BottomStack, AxisPosition.Bottom, Y1AxisAreaMembers);
          X2AxisStackPanel.PopulateAndTakePosition(this.RightStack, AxisPosition.Right, X2AxisAreaMembers);
          Y2AxisStackPanel.PopulateAndTakePosition(this.TopStack, AxisPosition.Top, Y2AxisAreaMembers);
        }
        else
        {
          X1AxisStackPanel.PopulateAndTakePosition(this.BottomStack, AxisPosition.Bottom, X1AxisAreaMembers);
          Y1AxisStackPanel.PopulateAndTakePosition(this.LeftStack, AxisPosition.Left, Y1AxisAreaMembers);
          X2AxisStackPanel.PopulateAndTakePosition(this.TopStack, AxisPosition.Top, X2AxisAreaMembers);
          Y2AxisStackPanel.PopulateAndTakePosition(this.RightStack, AxisPosition.Right, Y2AxisAreaMembers);
        }
      }
    }

    /// <summary>
    /// Each strip receives both dimensions of the coordinate area and uses whichever fits its side.
    /// </summary>
    private void SetAxisStackPanelsLenghts()
    {
      if (Chart is XYChart)
      {
        X1AxisStackPanel.SetLength(CoordinatesMapping.Width, CoordinatesMapping.Height);
        Y1AxisStackPanel.SetLength(CoordinatesMapping.Width, CoordinatesMapping.Height);
        X2AxisStackPanel.SetLength(CoordinatesMapping.Width, CoordinatesMapping.Height);
        Y2AxisStackPanel.SetLength(CoordinatesMapping.Width, CoordinatesMapping.Height);
      }
    }

    #endregion Rendering

    /// <summary>
    /// Updates the UI content of the chart.
    /// Called when one of the properties of the Chart class is updated.
    /// </summary>
    private void ChartAreasUpdateVisual()
    {
      Chart.TraceEnter("ChartAreasUpdateVisual");
      
      // The main area is given the current mapping before any sizing.
      this.MainChartArea.CoordinatesMapping = CoordinatesMapping;

      // These sizes come from the last ComputeInitialAvailableSizeOfChartAreas run; while either
      // is zero or negative, as before any run, nothing is laid out.
      if (availableCenterWidth > 0 && availableCenterHeight > 0)
      {
        this.InitializeAreasSizes();

        if (Chart is XYChart) { this.XYChartAreasUpdateVisual(); }
        else 
        { 
          // Non-XY charts skip the strip loop: radar charts refresh the Y range, then the main
          // area takes the whole clamped centre.
          if (Chart is RadarChart) { AdjustYAxisRange(); }
          ComputeInitialAvailableSizeOfChartAreas();
          this.MainChartArea.AvailableSize = this.SafeSize(availableCenterWidth, availableCenterHeight);
          Chart.HandleCoordinateSystemSize(this.MainChartArea.AvailableSize);
          MainChartArea.UpdateVisual(); 
        }
      }

      Chart.TraceExit("ChartAreasUpdateVisual");
    }

    /// <summary>
    /// True when the chart still uses the default inner margins; only then may strips grow beyond
    /// the margins to fit their labels.
    /// </summary>
    private bool IsResizingAxisAreasToFitAnnotationRequired
    {
      get { return this.Chart.InnerMargins == ChartBase.defaultInnerMargins; }
    }
    
    /// <summary>
    /// Fits the strips and the plot by repeated measurement: each strip is drawn, its actual size
    /// is compared with its budget and the centre is shrunk as needed.
    /// </summary>
    private void XYChartAreasUpdateVisual()
    {
      Chart.TraceEnter("UpdateAreasInRightSequence");

      // Computed Y bounds are set from the axis labels before any strip is measured.
      AdjustYAxisRange();

      // The slots are reassigned because the orientation may have changed since
      // InitializeChartAreas.
      if (CoordinatesMapping.IsHorizontal)
      {
        this.V1 = X1AxisStackPanel;
        this.V2 = X2AxisStackPanel;
        this.H1 = Y1AxisStackPanel;
        this.H2 = Y2AxisStackPanel;
      }
      else
      {
        this.V1 = Y1AxisStackPanel;
        this.V2 = Y2AxisStackPanel;
        this.H1 = X1AxisStackPanel;
        this.H2 = X2AxisStackPanel;
      }

      this.ComputeInitialAvailableSizeOfChartAreas();
      this.SetInitialAvailableSizeOfChartAreas();

      // Repeats while either pass grew a strip, since a smaller centre changes axis lengths and
      // therefore the label sizes of the other strips.
      bool adjustSelf = true;
      while (adjustSelf) {
        adjustSelf = false;
        V1.UpdateVisual();
        V2.UpdateVisual();
        adjustSelf = ResizeBasedOnActualSizeOfVerticalAreas();
        H1.UpdateVisual();
        H2.UpdateVisual();
        // The horizontal pass is evaluated first, so it still runs when the vertical pass already
        // asked for another round.
        adjustSelf = ResizeBasedOnActualSizeOfHorizontalAreas() || adjustSelf;
      }

      // The final centre is passed to the chart, the axis lengths follow it and the main area is
      // drawn.
      if (availableCenterWidth > 0 && availableCenterHeight > 0)
      {
        MainChartArea.AvailableSize = new Size(availableCenterWidth, availableCenterHeight);
        Chart.HandleCoordinateSystemSize(MainChartArea.AvailableSize);
        this.CoordinatesMapping.AdjustAxisLengths(AllAxes);

        MainChartArea.UpdateVisual();

        // The inner grid is made exactly as large as the plot area.
        Chart.InnerGrid.Width = MainChartArea.AvailableSize.Width;
        Chart.InnerGrid.Height = MainChartArea.AvailableSize.Height;
      }

      Chart.TraceExit("UpdateAreasInRightSequence");
    }

    /// <summary>
    /// The sides take the legend-corrected margins and the centre takes the remainder. For example,
    /// a total width of 500 with margins of 40 and 20 leaves a centre width of 440.
    /// </summary>
    private void ComputeInitialAvailableSizeOfChartAreas()
    {
      Thickness innerMargins = Chart.GetInnerMarginsCorrectedForLegendSize();
      availableLeft = innerMargins.Left;
      availableRight = innerMargins.Right;
      availableTop = innerMargins.Top;
      availableBottom = innerMargins.Bottom;

      availableTotalWidth = Chart.ChartControlSizeCorrectedForLegendSize.Width;
      availableTotalHeight = Chart.ChartControlSizeCorrectedForLegendSize.Height;
      availableCenterWidth = availableTotalWidth - availableLeft - availableRight;
      availableCenterHeight = availableTotalHeight - availableTop - availableBottom;
      Chart.Trace(String.Format("ComputeInitialAvailableSizeOfChartAreas: (H:{0:N0},{1:N0},{2:N0} V:{3:N0},{4:N0},{5:N0})", availableLeft, availableCenterWidth, availableRight, availableBottom, availableCenterHeight, availableTop));
    }

    /// <summary>
    /// Vertical strips get their side width by the centre height; horizontal strips get the centre
    /// width by their own height.
    /// </summary>
    private void SetInitialAvailableSizeOfChartAreas()
    {
      this.V1.AvailableSize = this.SafeSize(availableLeft, availableCenterHeight);
      this.V2.AvailableSize = this.SafeSize(availableRight, availableCenterHeight);
      this.H1.AvailableSize = this.SafeSize(availableCenterWidth, availableBottom);
      this.H2.AvailableSize = this.SafeSize(availableCenterWidth, availableTop);
    }

    /// <summary>
    /// Clamps negative sizes to zero, since Size rejects negative dimensions.
    /// </summary>
    private Size SafeSize(double w, double h)
    {
      return new Size { Width = Math.Max(0, w), Height = Math.Max(0, h) };
    }

    /// <summary>
    /// Returns true only when a side strip grew and a positive centre remains.
    /// </summary>
    private bool ResizeBasedOnActualSizeOfVerticalAreas()
    {
      double leftMeasure = V1.ActualSize.Width;
      double rightMeasure = V2.ActualSize.Width;
      // A strip wider than its budget grows only with default margins; otherwise a margin pads it
      // toward the centre. For example, a left strip measuring 30 in a budget of 40 gets a left
      // margin of 10.
      bool adjusted = false;

      // Adjust sizes if required.
      if (leftMeasure > availableLeft && IsResizingAxisAreasToFitAnnotationRequired)
      {
        // With a total of 500, a right side of 20 and a left strip measuring 55 against a budget
        // of 40, the left side becomes 55 and the centre becomes 425.
        availableLeft = leftMeasure;
        if (availableLeft >= 0 && availableCenterHeight > 0)
        {
          V1.AvailableSize = new Size(availableLeft, availableCenterHeight);
          adjusted = true;
        }
      }
      else { V1.Margin = new Thickness(availableLeft - leftMeasure, 0, 0, 0); }

      if (rightMeasure > availableRight && IsResizingAxisAreasToFitAnnotationRequired)
      {
        availableRight = rightMeasure;
        if (availableRight >= 0 && availableCenterHeight > 0)
        {
          V2.AvailableSize = new Size(availableRight, availableCenterHeight);
          adjusted = true;
        }
      }
      else { V2.Margin = new Thickness(0, 0, availableRight - rightMeasure, 0); }

      // After growth, the new centre is passed to the chart and the axis lengths are rescaled so
      // that the next round measures against them.
      if (adjusted)
      {
        availableCenterWidth = availableTotalWidth - availableLeft - availableRight;
        if (availableCenterWidth > 0 && availableCenterHeight > 0)
        {
          Chart.HandleCoordinateSystemSize(new Size(availableCenterWidth, availableCenterHeight));
          CoordinatesMapping.AdjustAxisLengths(AllAxes);
        }
        else
        {
          // A centre of zero or less ends the loop instead of growing further.
          adjusted = false;
        }
      }

      Chart.Trace(string.Format("ResizeBasedOnActualSizeOfVerticalAreas: H {0:N0},{1:N0},{2:N0}", availableLeft, availableCenterWidth, availableRight));
      Chart.Trace(">>>> Left  Margin: " + this.V1.Margin);
      Chart.Trace(">>>> Right Margin: " + this.V2.Margin);

      return adjusted;
    }

    /// <summary>
    /// H1 is the bottom strip and H2 the top one. The rules mirror the vertical case, applied to
    /// heights.
    /// </summary>
    private bool ResizeBasedOnActualSizeOfHorizontalAreas()
    {
      double bottomMeasure = H1.ActualSize.Height;
      double topMeasure = H2.ActualSize.Height;
      bool adjusted = false;

      // Adjust sizes if required.
      if (topMeasure > availableTop && IsResizingAxisAreasToFitAnnotationRequired)
      {
        availableTop = topMeasure;
        if (availableCenterWidth > 0 && availableTop >= 0)
        {
          H2.AvailableSize = new Size(availableCenterWidth, availableTop);
          adjusted = true;
        }
      }
      else { H2.Margin = new Thickness(0, availableTop - topMeasure, 0, 0); }

      if (bottomMeasure > availableBottom && IsResizingAxisAreasToFitAnnotationRequired)
      {
        availableBottom = bottomMeasure;
        if (availableCenterWidth > 0 && availableBottom >= 0)
        {
          H1.AvailableSize = new Size(availableCenterWidth, availableBottom);
          adjusted = true;
        }
      }
      else { H1.Margin = new Thickness(0, 0, 0, availableBottom - bottomMeasure); }

      // After growth, the centre height is recomputed and, if still positive, passed to the chart
      // with rescaled axis lengths; otherwise adjusted falls back to false.
      if (adjusted)
      {
        availableCenterHeight = availableTotalHeight - availableTop - availableBottom;
        if (availableCenterWidth > 0 && availableCenterHeight > 0)
        {
          Chart.HandleCoordinateSystemSize(new Size(availableCenterWidth, availableCenterHeight));
          CoordinatesMapping.AdjustAxisLengths(AllAxes);
        }
        else
        {
          adjusted = false;
        }
      }

      Chart.Trace(string.Format("ResizeBasedOnActualSizeOfHorizontalAreas: H {0:N0},{1:N0},{2:N0}", availableBottom, availableCenterHeight, availableTop));
      Chart.Trace(">>>> Bottom  Margin: " + this.H1.Margin);
      Chart.Trace(">>>> Top     Margin: " + this.H2.Margin);

      return adjusted;
    }

    /// <summary>
    /// Vertical strips shift their members down by the corner height, and horizontal strips shift
    /// theirs right by the corner width.
    /// </summary>
    internal void UpdateAxisAreasOffset(double xOffset, double yOffset)
    {
      if (V1 == null) { return; }
      this.V1.MembersXOffset = 0;
      this.V1.MembersYOffset = yOffset;
      this.V2.MembersXOffset = 0;
      this.V2.MembersYOffset = yOffset;
      this.H1.MembersXOffset = xOffset;
      this.H1.MembersYOffset = 0;
      this.H2.MembersXOffset = xOffset;
      this.H2.MembersYOffset = 0;
    }

    /// <summary>
    /// Sets each Y axis's computed range to the span of its default labels, so that the plot range
    /// matches the first and last tick.
    /// </summary>
    private void AdjustYAxisRange()
    {
      if (Chart is XYChart || Chart is RadarChart)
      {
        // Without data points the computed bounds are left as they are.
        if (this.RootSeries.HasDataPoints())
        {         
          // The Y1 and Y2 strips adjust the axes they can from their own annotation values and
          // list them here, so the loops below skip those axes.
          Collection<Axis> processedVerticalAxis = new Collection<Axis>();

          // Adjust the computed min and max values.
          foreach (CoordinateAxisStackPanel axis in new CoordinateAxisStackPanel[]{Y1AxisStackPanel, Y2AxisStackPanel})
          {
            axis.AdjustYAxisRangeUsingAnnotationValues(processedVerticalAxis);
          }

          // First, for primary axes.
          foreach (Axis axis in AllAxes)
          {
            // Primary axes come first, because each secondary axis reads the labels of its
            // primary.
            if (axis.AxisMapping.IsYAxis && !processedVerticalAxis.Contains(axis) && !axis.IsSecondaryYAxis)
            {
              axis.AxisMapping.ComputedMaxValue = null;
              axis.AxisMapping.ComputedMinValue = null;
              axis.Chart = Chart;
              AxisAnnotation annotation = axis.GetDefaultAxisAnnotation();
              
              if (annotation != null)
              {
                Coordinates annotationCoordinates = annotation.ActualLabelCoordinates;
                Collection<Coordinate> values = annotationCoordinates.GetCoordinateValues();
                if (values.Count > 0)
                {
                  // The first and last label values become the minimum and maximum; an annotation
                  // with no values leaves both bounds null.
                  axis.AxisMapping.ComputedMaxValue = values[values.Count - 1].Value;
                  axis.AxisMapping.ComputedMinValue = values[0].Value;
                }
              }
            }
          }

          // Then, for secondary axes.
          foreach (Axis axis in AllAxes)
          {
            // Secondary axes are included only when their mapping has a Dimension.
            if (axis.AxisMapping.IsYAxis && axis.AxisMapping.Dimension != null && !processedVerticalAxis.Contains(axis) && axis.IsSecondaryYAxis)
            {
              axis.AxisMapping.ComputedMaxValue = null;
              axis.AxisMapping.ComputedMinValue = null;
              axis.Chart = Chart;
              AxisAnnotation annotation = axis.PrimaryYAxis.GetDefaultAxisAnnotation();
              
              if (annotation != null)
              {
                Coordinates annotationCoordinates = annotation.ActualLabelCoordinates;
                Collection<Coordinate> values = annotationCoordinates.GetCoordinateValues();
                int count = values.Count;
                
                if (count > 0)
                {
                  NumericCoordinates coordinates = axis.GetDefaultAxisAnnotation().LabelCoordinates as NumericCoordinates;
                  if (coordinates != null)
                  {
                    // The secondary's numeric labels are given the same count as the primary's
                    // labels. For example, if the primary shows 6 labels, the secondary is
                    // recomputed with 6 points and its first and last values become its bounds.
                    coordinates.NumberOfPoints = count;
                    values = coordinates.GetCoordinateValues();
                    axis.AxisMapping.ComputedMaxValue = values[values.Count - 1].Value;
                    axis.AxisMapping.ComputedMinValue = values[0].Value;
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Horizontal mappings take Left as the minimum padding and Right as the maximum; vertical
    /// mappings take Bottom and Top. For example, Thickness(5,10,0,0) gives a horizontal minimum of
    /// 5 and a vertical maximum of 10.
    /// </summary>
    internal void SetCoordinatesPaddingPercentage(Thickness thickness)
    {
      foreach (Axis axis in AllAxes)
      {
        AxisCoordinatesMapping axisMapping = axis.AxisMapping;
        if (axisMapping.IsHorizontal)
        {
          axisMapping.MaxValuePaddingPercent = thickness.Right;
          axisMapping.MinValuePaddingPercent = thickness.Left;
        }
        else
        {
          axisMapping.MaxValuePaddingPercent = thickness.Top;
          axisMapping.MinValuePaddingPercent = thickness.Bottom;
        }
      }
    }
    
    #endregion Implementation of initialization and layout update
  }
}
