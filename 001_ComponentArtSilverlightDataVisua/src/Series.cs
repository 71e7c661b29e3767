/*
 * Holds a chart's data points and turns bound input items into them. During a data source scan,
 * InitializeDataSourcePreprocessing resets the per-scan state and PreprocessInputItem reads each
 * item's X and Y values through property bindings, or hands the item to a dynamic child series
 * keyed by the item's SeriesPath value; FinishDataSourcePreprocessing closes the scan.
 * CreateDataPoints later fills DataPoints from the data source cache and derives running sums and
 * the smallest X spacing. ComputeYRangesAndAssignToAxisMappings groups the per-item min and max Y
 * lists into segments to get overall and visible Y ranges. BuildChartVisual and UpdateChartVisual
 * hand drawing to a SeriesVisualBuilder over the visible index window, and the remaining members
 * serve hit testing, legends, pie animation and annotation layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Threading;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows.Shapes;
using System.Windows.Automation.Peers;
using System.Reflection;
using System.Windows.Automation;


namespace ComponentArt.Silverlight.DataVisualization.Charting
{
  /// <summary>
  /// Represents a visual series of data points in the Chart.
  /// </summary>
  /// <seealso cref="Chart.RootSeries"/>
  /// <seealso cref="Chart.DataSeries"/>
  public class Series : SeriesBase, IDisposable
  {
    /// <summary>
    /// Backing list for DataPoints. The constructor subscribes to its CollectionChanged event, and
    /// the DataPoints setter moves that subscription whenever the list is replaced.
    /// </summary>
    DataPointCollection dataPoints;
    object oldDataSource;

    /// <summary>
    /// A nullable flag. ActualIsCrossSectionMember treats null as "follow Visible", so only an
    /// explicit true or false overrides visibility.
    /// </summary>
    public static readonly DependencyProperty IsXCrossSectionVisibleProperty =
      DependencyProperty.Register("IsXCrossSectionVisible", typeof(Nullable<bool>), typeof(Series), 
        new PropertyMetadata(new PropertyChangedCallback(OnIsXCrossSectionVisibleChanged)));

    static void OnIsXCrossSectionVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
      Series s = (Series)o;
    }
  
    /// <summary>
    /// The change callback copies the new value into actualBrush, which ActualColor compares
    /// against to decide whether a new brush is needed.
    /// </summary>
    public static readonly DependencyProperty ActualBrushProperty =
      DependencyProperty.Register("ActualBrush", typeof(Brush), typeof(Series), 
        new PropertyMetadata(new PropertyChangedCallback(OnActualBrushChanged)));

    SolidColorBrush actualBrush;
    static void OnActualBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
      Series s = (Series)o;
      // The cast needs the new value to be a SolidColorBrush or null; ActualColor only ever
      // assigns a SolidColorBrush.
      s.actualBrush = (SolidColorBrush)e.NewValue;
    }

    /// <summary>
    /// Progress changes go to HandleAnimationProgress, which acts only for the pie and donut kinds;
    /// every other kind ignores them.
    /// </summary>
    public static readonly DependencyProperty AnimationProgressProperty =
      DependencyProperty.Register("AnimationProgress", typeof(double), typeof(Series), 
        new PropertyMetadata(new PropertyChangedCallback(OnAnimationProgressChanged)));

    /// <summary>
    /// actualAnnotationAnimator holds the default animator that ActualAnnotationAnimator creates
    /// when annotationAnimator, the user-set one, is null.
    /// </summary>
    SeriesAnnotationAnimator actualAnnotationAnimator;
    SeriesAnnotationAnimator annotationAnimator;


    /// <summary>
    /// Cached result of ToShowLineMarkersByDefault.
    /// </summary>
    Nullable<bool> toShowDefaultLineMarkers = null;

    /// <summary>
    /// Backing value for VisibleShadowProperty. It starts true, so a new series is visible until
    /// told otherwise.
    /// </summary>
    bool visible = true;

    /// <summary>
    /// Recorded by DefineBindings when it rebuilds the bindings, holding the type of the item the
    /// bindings were built for.
    /// </summary>
    Type previousBindingType;

    /// <summary>
    /// Initializes an instance of the Series class.
    /// </summary>
    public Series()
    {
      // The handler attaches every DataPoint later added to this list to this series and to its
      // object model node.
      dataPoints = new DataPointCollection();
      dataPoints.CollectionChanged += new NotifyCollectionChangedEventHandler(dataPoints_CollectionChanged);

      // Defaults: animation on, point annotations off, and financial points 6 units wide.
      EnableAnimation = true;
      ShowPointAnnotations = false;
      FinancialDataPointWidth = 6;
    }


    public void Dispose()
    {
      // A freshly created delegate over the same method and target compares equal to the
      // subscribed one, so this removes the handler added in the constructor.
      dataPoints.CollectionChanged -= new NotifyCollectionChangedEventHandler(dataPoints_CollectionChanged);
    }


    /// <summary>
    /// Utils.Clone copies this series, but the copy gets a fresh, empty point collection with its
    /// own handler so it does not share points with this series. The copy also gets its own
    /// ObjectModelNode.
    /// </summary>
    internal Series Clone()
    {
      Series result = Utils.Clone(this) as Series;
      result.objectModelNode = new ObjectModelNode(result);
      result.DataPoints = new DataPointCollection();
      return result;
    }

    /// <summary>
    /// Adds an entry keyed by this series' Id only when GetPointAtX finds a point at that X. When
    /// none is close enough the series is left out of the cross section.
    /// </summary>
    internal override void PopulateCrossSectionAtXCoordinate(SeriesCrossSectionContext dict, object xCoordinate)
    {
      DataPoint dataPoint = GetPointAtX(xCoordinate);
      if (dataPoint != null) {
        dict.Add(Id, new DataPointContext(dataPoint));
      }
    }


    /// <summary>
    /// Explicitly control wether this series belongs to the XCrossSection
    /// </summary>
    public Nullable<bool> IsXCrossSectionVisible {
      get { return ( Nullable<bool> )GetValue(IsXCrossSectionVisibleProperty); }
      set { SetValue(IsXCrossSectionVisibleProperty, value); }
    }


    /// <summary>
    /// An explicit IsXCrossSectionVisible wins. For example, a hidden series with the flag set to
    /// true still joins the cross section, while null falls back to Visible.
    /// </summary>
    internal bool ActualIsCrossSectionMember {
      get {
        if (IsXCrossSectionVisible != null) {
          return IsXCrossSectionVisible.Value;
        }
        return Visible;
      }
    }


    internal double FinancialDataPointWidth {
        get;
        set;
    }

    /// <summary>
    /// The &amp;&amp; binds tighter than ||, so the value is true for any pie chart, or for a
    /// BarSeriesBase subclass whose owning XYChart has UseDifferentBarColors set.
    /// </summary>
    internal bool UseDifferentBarColors {
      get {
        return OwningChart is PieChart || GetType().IsSubclassOf(typeof(BarSeriesBase))
          && (OwningChart as XYChart).UseDifferentBarColors;
      }
    }


    /// <summary>
    /// Backing field for LineColor.
    /// </summary>
    internal Color? InternalLineColor {  get; set; }

    /// <summary>
    /// Backing field for LineThickness.
    /// </summary>
    internal double? InternalLineThickness {  get; set; }

    /// <summary>
    /// Backing field for LineStrokeDashArray.
    /// </summary>
    internal DoubleCollection InternalLineStrokeDashArray {  get; set; }

    /// <summary>
    /// Backing field for DoubleLineStyle.
    /// </summary>
    internal bool? InternalDoubleLineStyle {  get; set; }
    

    /// <summary>
    /// Determines whether the series displays markers by default.
    /// </summary>
    /// <returns></returns>
    internal bool ToShowLineMarkersByDefault()
    {
      // The answer is cached until InitializeDataSourcePreprocessing or CreateDataPoints clears
      // it, so the point scan below runs at most once per data refresh.
      if (toShowDefaultLineMarkers != null) {
        return (bool)toShowDefaultLineMarkers;
      }
      
      double length; 
      // length is the pixel extent along the X direction: the control width for a vertical chart
      // and the height for a horizontal one.
      if (!Chart.IsHorizontal) {
        length = Chart.ChartControlSize.Width;
      }
      else {
        length = Chart.ChartControlSize.Height;
      }
      // Markers are shown only when neighbouring points are farther apart than twice the marker
      // size.
      double margin = ActualMarkerSize * 2;

      object xRangeStart = null;
      object xRangeEnd = null;
      
      if (Chart as XYChart != null) {
        xRangeStart = (Chart as XYChart).ActualXRangeStart;
        xRangeEnd = (Chart as XYChart).ActualXRangeEnd;
        // When ActualXRangeEnd is null on an XY chart, the even-spacing estimate below is used.
        if (Chart as XYChart != null && xRangeEnd != null) {
          // Converts the pixel margin into logical X units and squares it so it can be compared
          // with squared distances. For example, a margin of 10 px, a logical range of 100 and a
          // length of 500 px give 2 logical units, so epsilon is 4.
          double rangeLogical = Math.Abs(XAxisMapping.Data2Logical(xRangeEnd) - XAxisMapping.Data2Logical(xRangeStart));
          double data2PixelScale = (margin * rangeLogical) / length;
          double epsilon = data2PixelScale * data2PixelScale;

          if (DataPoints.Count > 1) {
            // Check each point against each other.
            for (int i = 1; i < DataPoints.Count; ++i) {
              double xi0 = XAxisMapping.Data2Logical(DataPoints[i - 1].X);
              double yi0 = YAxisMapping.Data2Logical(DataPoints[i - 1].Y);
              double xi1 = XAxisMapping.Data2Logical(DataPoints[i].X);
              double yi1 = YAxisMapping.Data2Logical(DataPoints[i].Y);

              double distanceSqr = (xi0 - xi1) * (xi0 - xi1) + (yi0 - yi1) * (yi0 - yi1);
              if (distanceSqr < epsilon) {
                toShowDefaultLineMarkers = false;
                return false;
              }
            }
          }
          toShowDefaultLineMarkers = true;
        }
        else {
          // Even-spacing estimate: the pixels per gap must exceed the margin. For example, 500 px
          // over 51 points gives 10 px per gap, which is not above a margin of 10, so markers are
          // off. Math.Max keeps the divisor at 1 for zero or one point.
          toShowDefaultLineMarkers = (length / Math.Max(dataPoints.Count - 1, 1) > margin);
        }
      }
      else {
        toShowDefaultLineMarkers = (length / Math.Max(dataPoints.Count - 1, 1) > margin);
      }

      return (bool)toShowDefaultLineMarkers;
    }


    /// <summary>
    /// Represents the color of the line emanating from the visible kind of the 
    /// data points.
    /// </summary>
    internal Color ActualLineColor
    {
      // An explicit line color wins; otherwise the line uses the series color from ActualColor.
      get {
        if (InternalLineColor != null) {
          return (Color)InternalLineColor;
        }
        return ActualColor;
      }
    }


    /// <summary>
    /// Represent the line thickness of line connecting the visible kind of the
    /// data points.
    /// </summary>
    internal double ActualLineThickness
    {
      // With no explicit thickness, lines are drawn 2 units thick.
      get {
        if (InternalLineThickness != null) {
          return (double)InternalLineThickness;
        }
        return 2;
      }
    }


    /// <summary>
    /// Represent the line stroke dash array of line that connects
    /// the data points.
    /// </summary>
    internal DoubleCollection ActualLineStrokeDashArray
    {
      // Returns a fresh copy on each read, so changes made by a caller do not reach
      // InternalLineStrokeDashArray. null means a solid line.
      get {
        if (InternalLineStrokeDashArray != null) {
          DoubleCollection collection = new DoubleCollection();
          foreach (var i in InternalLineStrokeDashArray) {
            collection.Add(i);
          }
          return collection;
        }

        return null;
      }
    }


    /// <summary>
    /// Represent the double line style of the specified series.
    /// </summary>
    internal bool ActualDoubleLineStyle
    {
      get {
        if (InternalDoubleLineStyle != null) {
          return (bool)InternalDoubleLineStyle;
        }
        return false;
      }
    }

    internal void SetDashes(LineDashStyle style) {
      // Cleared first so that Solid, or any style not listed, leaves the dash array null, which
      // means a solid line.
      InternalLineStrokeDashArray = null;

      double[] dashes = null;
      switch(style){
      case LineDashStyle.Solid:
        dashes = null;
        break;
      case LineDashStyle.Dash:
        // Dash arrays are in multiples of the stroke thickness. Here a dash of 3 alternates with a
        // gap of 1.5, and Dot uses zero-length dashes separated by 1.5 gaps.
        dashes = new double[] { 3, 1.5 };
        break;
      case LineDashStyle.Dot:
        dashes = new double[] { 0, 1.5 };
        break;
      case LineDashStyle.DashDot:
        dashes = new double[] { 3, 1.5, 0, 1.5 };
        break;
      case LineDashStyle.DashDotDot:
        dashes = new double[] { 3, 1.5, 0, 1.5, 0, 1.5 };
        break;
      }
      if (dashes != null) {
        InternalLineStrokeDashArray = new DoubleCollection();
        foreach(double d in dashes) {
          InternalLineStrokeDashArray.Add(d);
        }
      }
    }

    /// <summary>
    /// Gets the <see cref="DataPoint"/> at the specified X value of the series.
    /// </summary>
    /// <param name="X">The X value.</param>
    public DataPoint DataPointAt(object X) {
      // Asks the data source cache for the item index at X, then looks linearly for an existing
      // point with that DataSourceIndex. If none exists, the cache creates a point for that index.
      int index = ActualDataSourceCasche.IndexAtLogical(XAxisMapping.Data2Logical(X));
      for (int ix = 0; ix < DataPoints.Count; ix++) {
        if (DataPoints[ix].DataSourceIndex == index) {
          return DataPoints[ix];
        }
      }
      return ActualDataSourceCasche.CreateDataPoint(index, this);
    }

    public DataPoint DataPointBefore(object X) {
      int index = ActualDataSourceCasche.IndexAtLogical(XAxisMapping.Data2Logical(X));
      // On an exact hit the index steps back one, clamped at 0, so that the point strictly before
      // X is sought. At index 0 the first item itself is returned.
      if (ActualDataSourceCasche.Logical(index) == XAxisMapping.Data2Logical(X)){
        index = Math.Max(0, index-1);
      }
      for (int ix = 0; ix < DataPoints.Count; ix++) {
        if (DataPoints[ix].DataSourceIndex == index) {
          return DataPoints[ix];
        }
      }
      return ActualDataSourceCasche.CreateDataPoint(index, this);
    }

    public DataPoint DataPointAtOrAfter(object X) {
      int index = ActualDataSourceCasche.IndexAtLogical(XAxisMapping.Data2Logical(X));
      // Shift up if not exact match:
      if (ActualDataSourceCasche.Logical(index) < XAxisMapping.Data2Logical(X)) {
        // When the cache item at the index lies before X, the index moves one up, capped at the
        // last item. An exact hit keeps its index.
        index = Math.Min(ActualDataSourceCasche.Items.Count - 1, index + 1);
      }
      for (int ix = 0; ix < DataPoints.Count; ix++) {
        if (DataPoints[ix].DataSourceIndex == index) {
          return DataPoints[ix];
        }
      }
      return ActualDataSourceCasche.CreateDataPoint(index, this);
    }

    public DataPoint DataPointAfter(object X) {
      int index = ActualDataSourceCasche.IndexAtLogical(XAxisMapping.Data2Logical(X));
      // Unlike DataPointAtOrAfter, an exact hit also steps up, so the result lies strictly after X
      // unless the last item is reached.
      if (ActualDataSourceCasche.Logical(index) <= XAxisMapping.Data2Logical(X)) {
        index = Math.Min(ActualDataSourceCasche.Items.Count - 1, index + 1);
      }
      for (int ix = 0; ix < DataPoints.Count; ix++) {
        if (DataPoints[ix].DataSourceIndex == index) {
          return DataPoints[ix];
        }
      }
      return ActualDataSourceCasche.CreateDataPoint(index, this);
    }

    bool isRangeValue = false;

    /// <summary>
    /// Set by CreateDataPoints from whether a From path is configured. It selects the range popup
    /// template in ActualDataPointPopup.
    /// </summary>
    internal bool IsRange { get { return isRangeValue; } }

    bool isFinancial = false;
    /// <summary>
    /// Decided by type alone: true only for StockExchangeSeries instances.
    /// </summary>
    internal bool IsFinancial {
      get {
        return this as StockExchangeSeries != null;
      }
    }




    internal override void AddToVisualTree(Grid container) {
      container.Children.Add(this);
    }

    internal override void RemoveFromVisualTree(Grid container) {
      // Detached first so that the series is freed from any parent before the container removes
      // it.
      Utils.Detach(this);
      container.Children.Remove(this);
    }

    internal override bool HasDataPoints() {
      return DataPoints.Count > 0;
    }

    #region ObjectModelNode Management
    /// <summary>
    /// Only Add notifications are handled. Each added DataPoint is registered as a child under this
    /// node's "DataPoints" property and gets this series as its Series. Items that are not
    /// DataPoints are skipped.
    /// </summary>
    void dataPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      if (e.Action == NotifyCollectionChangedAction.Add) {
        IEnumerator en = e.NewItems.GetEnumerator();
        while (en.MoveNext()) {
          DataPoint item = en.Current as DataPoint;
          if (item != null) {
            ObjectModelNode.AddCollectionPropertyChild(item.ObjectModelNode, "DataPoints");
            item.Series = this;
          }
        }
      }
    }
    #endregion


    internal override double Z0 {
      get {
        // Area2D and Rectangle collapse to the middle depth: Z0 and Z1 both return the midpoint of
        // the base slab, so the shape is flat.
        if (ActualChartKind == ChartKind.Area2D
          || ActualChartKind == ChartKind.Rectangle) {
          return (base.Z0 + base.Z1) / 2;
        }

        // Pies and donuts put their near face at the pie thickness instead of the base depth.
        if (ActualChartKind == ChartKind.Pie || ActualChartKind == ChartKind.Donut) {
          return ActualPieThickness;
        }

        return base.Z0;
      }
    }


    internal override double Z1 {
      get {
        if (ActualChartKind == ChartKind.Area2D
          || ActualChartKind == ChartKind.Rectangle) {
          return (base.Z0 + base.Z1) / 2;
        }

        return base.Z1;
      }
    }

    internal Series DynamicParent { get; set; }

    /// <summary>
    /// Contain all the data points respresented in the Series.
    /// </summary>
    public DataPointCollection DataPoints {
      get { return dataPoints; }
      // Swapping the list moves the change handler to the new list. null is accepted and leaves no
      // handler attached.
      set {
        if (dataPoints != null) {
          dataPoints.CollectionChanged -= new NotifyCollectionChangedEventHandler(dataPoints_CollectionChanged);
        }
        dataPoints = value;
        if (dataPoints != null) {
          dataPoints.CollectionChanged += new NotifyCollectionChangedEventHandler(dataPoints_CollectionChanged);
        }
      }
    }

    /// <summary>
    /// Returns the data point at a given value on the X axis.
    /// </summary>
    /// <param name="xCoordinate">xCoordinate of a chosen data point.</param>
    /// <returns>Result.</returns>
    public DataPoint GetPointAtX(object xCoordinate) {
      double logicalX = XAxisMapping.Data2Logical(xCoordinate);

      // With no points, ix1 is -1. The range is then at most 5 wide, so the search goes straight
      // to the linear scan, finds nothing and returns null.
      DataPoint retval = GetPointAtXByBinarySearch(logicalX, 0, DataPoints.Count-1);
      return retval;
    }

    internal double MinimumLogicalDataPointDistance
    {
      get;
      set;
    }

    /// <summary>
    /// Halves the index window by comparing logicalX with the start of the center point. The center
    /// stays in the chosen half, so the boundary point is kept. Windows of six or fewer points are
    /// scanned linearly. For example, 0..99 tries 49, then 49..99 tries 74, and so on.
    /// </summary>
    DataPoint GetPointAtXByBinarySearch(double logicalX, int ix0, int ix1) {
      if (ix1 - ix0 <= 5) {
        // Numeric axes pick the point whose center (Data2Device at .5) is nearest in device units.
        // That point is accepted only within 10 units; for example, a cursor at 205 with the
        // nearest center at 198 is 7 away and matches.
        if (XAxisMapping.Dimension as DataDimensionNumeric != null) {
          // Numeric X axis:
          double device = XAxisMapping.Logical2Device(logicalX);
          // finds the closest point
          double distMin = double.MaxValue; DataPoint result = null;
          for (int i = ix0; i <= ix1; i++)
          {
            double dist = Math.Abs(device - XAxisMapping.Data2Device(DataPoints[i].X, .5));
            if (dist < distMin) {
              result = DataPoints[i];
              distMin = dist;
            }
          }
          if (distMin < 10)
            return result;
          else
            return null;
        }
        else {
          // General X axis:
          for (int i = ix0; i <= ix1; i++) {
            numberOfComparisons++;
            DataPoint point = DataPoints[i];
            double x0, x1;
            // For line and area kinds each point's span reaches halfway to its neighbours, so a
            // position between two points picks the nearer half. The first and last points use
            // their own edges. Other kinds use the point's own span from X at 0 to X at 1.
            if ((IsAreaKind || IsLineKind)) {
              if (i > 0) {
                x0 = (XAxisMapping.Data2Logical(point.X, 0) + XAxisMapping.Data2Logical(DataPoints[i - 1].X, 1)) / 2;
              }
              else {
                x0 = XAxisMapping.Data2Logical(point.X, 0);
              }
              if (i < DataPoints.Count - 1) {
                x1 = (XAxisMapping.Data2Logical(point.X, 1) + XAxisMapping.Data2Logical(DataPoints[i + 1].X, 0)) / 2;
              }
              else {
                x1 = XAxisMapping.Data2Logical(point.X, 1);
              }
            }
            else {
              x0 = XAxisMapping.Data2Logical(point.X, 0);
              x1 = XAxisMapping.Data2Logical(point.X, 1);
            }
            if (x0 <= logicalX && logicalX <= x1) {
              // These counters only record the ratio of comparisons to half the point count
              // accumulated over searches; they do not change the result.
              searchLength += DataPoints.Count / 2;
              _searchEfficiency = (double)numberOfComparisons / (double)searchLength;
              return point;
            }
          }
          return null;
        }
      }

      int center = (ix0 + ix1) / 2;
      double weight = XAxisMapping.Data2Logical(DataPoints[center].X, 0);
      numberOfComparisons++;
      if (weight < logicalX) {
        return GetPointAtXByBinarySearch(logicalX, center, ix1);
      }
      else {
        return GetPointAtXByBinarySearch(logicalX, ix0, center);
      }
    }

    int numberOfComparisons = 0;
    int searchLength = 0;
    double _searchEfficiency = 0;

    #region Data source management
    /// <summary>
    /// One X value per preprocessed input item, in input order. Its indices line up with minYValues
    /// and maxYValues, which MinMaxSegmentInfo and GetYRangeAtInputIndex rely on.
    /// </summary>
    internal Collection<object> XValuesOfInputItems {
      get;
      private set;
    }

    internal string InputSeriesName {
      get;set;
    }

    /// <summary>
    /// Zero before the first scan, when the list is still null.
    /// </summary>
    internal int NumberOfInputItems {
      get {
        if (XValuesOfInputItems != null) {
          return XValuesOfInputItems.Count;
        }
        else {
          return 0;
        }
      }
    }

    /// <summary>
    /// Must run before the PreprocessInputItem calls of a scan. It drops the cached bindings so
    /// they are rebuilt for the new item type, and it empties the per-item value lists and the
    /// min/max segments.
    /// </summary>
    internal override void InitializeDataSourcePreprocessing() {
      base.InitializeDataSourcePreprocessing();

      // Dynamic child series is needed only if series path is specified:
      if (String.IsNullOrEmpty(ActualSeriesPath)) {
        dynamicChildren = null;
      }
      else {
        dynamicChildren = new Dictionary<string, Series>();
      }

      seriesNameBP = null; xValueBP = null; minValueBP = null; maxValueBP = null;
      toShowDefaultLineMarkers = null;
      minYValues = new Collection<double>();
      maxYValues = new Collection<double>();
      XValuesOfInputItems = new Collection<object>();
      minMaxSegments = null;
      
      // Registered axis values are reset only for a series without an owning series, so a child
      // does not wipe values that were already registered for the scan.
      if (OwningSeries == null) { // Don't include dynamic child series (that will be removed anyway)
        XAxisMapping.InitializeRegisteredValues(false);
        YAxisMapping.InitializeRegisteredValues(false);
      }
    }

    /// <summary>
    /// Works in one of two modes. With dynamic children, the item's series name picks or creates a
    /// child that receives the item. Otherwise the item's X and Y values are read, registered on
    /// the axes and appended to the per-item lists.
    /// </summary>
    internal override void PreprocessInputItem(object item) {
      Series child;
      if (dynamicChildren != null) {
        // If dynamic children exist, find owner of the specified item:

        // Create seriesName property binding (only once):
        if (seriesNameBP == null) {
          oldChildName = null;
          oldChild = null;
          seriesNameBP = new PropertyBinding(ActualSeriesPath);
          if (seriesNameBP == null) {
            Utils.ExceptionHandler(new Exception("Specified SeriesPath='" + ActualSeriesPath + "' does not exist."));
            return;
          }
        }

        seriesNameBP.DataContext = item;
        // A null name is read as the empty string, so such items are grouped under "" instead of
        // becoming a null dictionary key.
        string childName = seriesNameBP.GetString ?? "";

        // Consecutive items with the same name reuse the last child without a dictionary lookup,
        // which is fastest when the input is grouped by series.
        if (childName == oldChildName) {
          // special case, small optimization
          child = oldChild;
        }
        else {
          // A null value from GetString is grouped under the empty name, because Dictionary does
          // not accept null keys.
          if (!dynamicChildren.TryGetValue(childName, out child)) {
            child = CreateAndCopyProperties(childName);
            // handle this case after the dynamic child was created!
            if (invisibleChildren.Contains(childName)) {
              child.Visible = false;
            }
          }
          oldChildName = childName;
          oldChild = child;
        }

        // add the appropriate input items to the data source cache of the series:
        child.ActualDataSourceCasche.AddItem(item);
        child.PreprocessInputItem(item);
        return;
      }
      else {
        // normal case, this series is either the root series or a child.

        // Cannot cache this, because it can change between data items:
        double y0 = double.NaN;
        double y1 = double.NaN;
        object x = null;
        string paramName = "";

        string actualXPath = ActualXPath;
        
        // Create property bindings (only once):
        if (minValueBP == null) {
          xValueBP = new PropertyBinding(actualXPath);

          if (!String.IsNullOrEmpty(YPathInternal)) {
            paramName = YPathInternal;
            minValueBP = new PropertyBinding(YPathInternal);
            maxValueBP = null;
          }
          else if (!String.IsNullOrEmpty(FromPathInternal)) {
            paramName = FromPathInternal;
            minValueBP = new PropertyBinding(FromPathInternal);
            maxValueBP = new PropertyBinding(ToPathInternal);
          }
          else if (!String.IsNullOrEmpty(LowPathInternal)) {
            paramName = LowPathInternal;
            minValueBP = new PropertyBinding(LowPathInternal);
            maxValueBP = new PropertyBinding(HighPathInternal);
          }

          // With no Y, From or Low path, an error is reported and the item is skipped. minValueBP
          // stays null, so the check repeats for every later item.
          if (minValueBP == null) {
            Utils.ExceptionHandler(new Exception("Cannot read value from input item type '"
              + item.GetType().Name + "'. Parameter '" + paramName + "' is wrong."));
            return;
          }
        }

        if (xValueBP != null) {
          xValueBP.DataContext = item;
          x = xValueBP.Value;
        }

        if (minValueBP != null) {
          minValueBP.DataContext = item;
          y0 = Convert.ToDouble(minValueBP.Value);
        }

        if (maxValueBP != null) {
          maxValueBP.DataContext = item;
          y1 = Convert.ToDouble(maxValueBP.Value);
        }

        // Tells whether X falls inside the chart's initial X range, taken from the shadow range or
        // else the axis min and max. Non-XY charts count every item as inside; an XY chart with no
        // range at all counts none.
        bool isInitialXRange = true;
        if (OwningChart as XYChart != null) {
          object xRangeStartInternal = (OwningChart as XYChart).XRangeStartShadow;
          if (xRangeStartInternal == null) {
            xRangeStartInternal = XAxisMapping.ActualMinValue;
          }
          object xRangeEndInternal = (OwningChart as XYChart).XRangeEndShadow;
          if (xRangeEndInternal == null){
            xRangeEndInternal = XAxisMapping.ActualMaxValue;
          }
          if (xRangeStartInternal != null && xRangeEndInternal != null) {
            DataDimension dim = XAxisMapping.Dimension;
            isInitialXRange = (dim != null) &&
              (dim.Logical(xRangeStartInternal) <= dim.Logical(x)) && (dim.Logical(x) <= dim.Logical(xRangeEndInternal));
          }
          else {
            isInitialXRange = false;
          }
        }

        
          XAxisMapping.RegisterValue(x, false);
          // A single-value series stores Y as both min and max, so the lists below always hold two
          // finite-or-NaN values per item.
          if (Double.IsNaN(y1)) {
            y1 = y0;
          }

          // With Stacked100 composition the Y axis always spans 0 to 100, whatever the item values
          // are.
          if (OwningSeries.ShadowCompositionKind == CompositionKind.Stacked100) {
            YAxisMapping.RegisterValue(0.0, true);
            YAxisMapping.RegisterValue(100.0, true);
          }
          else {
            YAxisMapping.RegisterValue(y0, isInitialXRange);
            YAxisMapping.RegisterValue(y1, isInitialXRange);
          }

          // These appends keep minYValues, maxYValues and XValuesOfInputItems at the same length,
          // indexed in input order.
          minYValues.Add(y0);
          maxYValues.Add(y1);

          XValuesOfInputItems.Add(x);
      }
    }

    /// <summary>
    /// Scan-time bindings. InitializeDataSourcePreprocessing and InvalidateBinding set them back to
    /// null, and the next item rebuilds them.
    /// </summary>
    PropertyBinding seriesNameBP;
    PropertyBinding xValueBP;
    PropertyBinding minValueBP;
    PropertyBinding maxValueBP;
    Collection<double> minYValues, maxYValues;

    // Note: Due to the way animation happens, it will not be possible to select pie series based on data
    // So in case of pie series, a seriesPath must be specified that selects different series
    // Alt: data.SeriesPath = "" points to this series, otherwise defintion of new series
    Dictionary<string, Series> dynamicChildren;

    /// <summary>
    /// The last routed child and its name. They are reset whenever seriesNameBP is recreated at the
    /// start of a scan.
    /// </summary>
    string oldChildName;
    Series oldChild;

    /// <summary>
    /// When the chart has a SynchronizationContext, the child is built through Send. That call
    /// blocks until the UI thread has created the series, so the caller always gets the finished
    /// copy.
    /// </summary>
    Series CreateAndCopyProperties(string childName) {
      if (OwningChart.SynchronizationContext != null) {
        Series copy = null;
        OwningChart.Trace("Calling UI thread from background worker to create series");
        OwningChart.SynchronizationContext.Send(
          new SendOrPostCallback(delegate(object obj) { copy = CreateAndCopyProperties(this, childName); }), null);
        OwningChart.Trace("Returned after calling UI thread");
        return copy;
      }

      return CreateAndCopyProperties(this, childName);
    }

    /// <summary>
    /// Builds the child through the first public constructor, called with no arguments, and copies
    /// every readable and writable public property except Id, DataPoints, DataSource and
    /// SeriesPath. A property whose get or set throws is skipped silently.
    /// </summary>
    static Series CreateAndCopyProperties(Series thisSeries, string childName) {
      PropertyInfo[] infos = thisSeries.GetType().GetProperties();
      ConstructorInfo constr = thisSeries.GetType().GetConstructors()[0];
      Series result = constr.Invoke(null) as Series;
      foreach (PropertyInfo info in infos) {
        if ((info.Name == "Id" || info.Name == "DataPoints" || info.Name == "DataSource" || info.Name == "SeriesPath")) {
          continue;
        }

        if (info.CanRead && info.CanWrite) {
          try {
            object value = info.GetValue(thisSeries, null);
            info.SetValue(result, value, null);
          }
          catch (Exception e) {
          }
        }
      }

      // The Id joins the parent Id and the child name with spaces replaced by underscores, for
      // example "Sales.North_America". The Label keeps the spaces.
      string id = thisSeries.Id + "." + childName;
      result.Id = id.Replace(' ', '_');
      result.Label = id;
      result.SeriesPath = null;
      result.InputSeriesName = childName;
      result.DynamicParent = thisSeries;
      // PreprocessInputItem calls this only after TryGetValue has missed, so this Add never meets
      // a duplicate key. The child also joins the owning series' SubSeries.
      thisSeries.dynamicChildren.Add(childName, result);
      thisSeries.OwningSeries.SubSeries.Add(result);

      // The child is reset, then given its own cache built on the parent's X dimension and X path,
      // with subsampling as the chart's shadow setting says.
      result.InitializeDataSourcePreprocessing();
      result.DataSourceCasche =
        new DataSourceCache(thisSeries.XAxisMapping.Dimension, null, thisSeries.ActualXPath,
          thisSeries.Chart.DataPointSubsamplingEnabledShadow);
      return result;
    }

    /// <summary>
    /// null means no grouping. An empty string means "inherit the chart's series path". A result
    /// that is still empty also becomes null.
    /// </summary>
    string ActualSeriesPath {
      get {
        if (InternalSeriesPath == null) {
          return null;
        }

        string seriesPath = InternalSeriesPath;
        if (seriesPath == "") {
          // Find series path from parent:
          seriesPath = OwningChart.InternalSeriesPath;
        }

        if (String.IsNullOrEmpty(seriesPath)) {
          return null;
        }
        else {
          return seriesPath;
        }
      }
    }

    /// <summary>
    /// Ends the cache scan. If this series split into dynamic children, it asks the owning series
    /// to remove it through RemoveDynamicChild.
    /// </summary>
    internal override void FinishDataSourcePreprocessing() {
      if (DataSourceCasche != null) {
        DataSourceCasche.FinishDataSourceScan();
      }
      if (dynamicChildren != null && dynamicChildren.Count > 0) {
        OwningSeries.RemoveDynamicChild(this);
      }
    }

    internal override bool AssignedDataSource {
      get { return AssignedOwnDataSource; }
    }

    Collection<string> invisibleChildren = new Collection<string>();

    /// <summary>
    /// A dynamic child reports its visibility changes to its parent, keyed by InputSeriesName, so
    /// the parent can restore them on later scans.
    /// </summary>
    internal override bool VisibleShadowProperty {
      get {
        return visible;
      }
      set
      {
        visible = value;
        if (DynamicParent != null) {
          DynamicParent.NotifyChildVisibility(InputSeriesName, visible);
        }
      }
    }

    /// <summary>
    /// Keeps at most one entry per child name. Showing a child removes its name; hiding it adds the
    /// name once.
    /// </summary>
    internal void NotifyChildVisibility(string childId, bool childVisible) {
      if (childVisible) {
        invisibleChildren.Remove(childId);
      }
      else {
        if (!invisibleChildren.Contains(childId)) {
          invisibleChildren.Add(childId);
        }
      }
    }

    /// <summary>
    /// Built lazily by ComputeYRangesAndAssignToAxisMappings and cleared at each scan start, so it
    /// always matches the current per-item lists.
    /// </summary>
    MinMaxSegmentInfo[] minMaxSegments = null;

    /// <summary>
    /// Computes the Y range over all input items and over those inside the chart's X range. When no
    /// item is inside, it falls back to the nearest items on each side. Hidden series, and series
    /// with no input, leave all four outputs null.
    /// </summary>
    internal override void ComputeYRangesAndAssignToAxisMappings(out object minY, out object maxY, out object minYVisible, out object maxYVisible) {

      minY = null; maxY = null; minYVisible = null; maxYVisible = null;

      if (minMaxSegments == null) {
        minMaxSegments = MinMaxSegmentInfo.CreateRanges(this);
      }

      if (Visible && minMaxSegments != null) {
        double overalMinY = double.MaxValue;
        double overalMaxY = double.MinValue;
        double visibleMinY = double.MaxValue;
        double visibleMaxY = double.MinValue;
        double prevMinY = double.MaxValue;
        double prevMaxY = double.MinValue;
        double nextMinY = double.MaxValue;
        double nextMaxY = double.MinValue;

        XYChart xyChart = Chart as XYChart;
        // Non-XY charts use the whole double range, so every item counts as visible.
        double minLogicalVisibleX = xyChart == null ? double.MinValue : XAxisMapping.Data2Logical(xyChart.ActualXRangeStart, 0);
        double maxLogicalVisibleX = xyChart == null ? double.MaxValue : XAxisMapping.Data2Logical(xyChart.ActualXRangeEnd, 0);

        for (int i = 0; i < minMaxSegments.Length; ++i) {
          double? minValue, maxValue, minValueVisible, maxValueVisible, prevMinValue, prevMaxValue, nextMinValue, nextMaxValue;

          minMaxSegments[i].ComputeYRanges(
            minLogicalVisibleX, maxLogicalVisibleX,
            out minValue, out maxValue,
            out minValueVisible, out maxValueVisible,
            out prevMinValue, out prevMaxValue,
            out nextMinValue, out nextMaxValue);

          if (minValue != null) {
            overalMinY = Math.Min(overalMinY, (double)minValue);
            overalMaxY = Math.Max(overalMaxY, (double)maxValue);
            if (minValueVisible != null) {
              visibleMinY = Math.Min(visibleMinY, (double)minValueVisible);
              visibleMaxY = Math.Max(visibleMaxY, (double)maxValueVisible);
            }
          }
          // The previous value is overwritten by each later segment and the next value is taken
          // from the first segment only. With input sorted by X this gives the items nearest to
          // each side of the window.
          if (prevMinValue != null) {
            prevMinY = (double)prevMinValue;
            prevMaxY = (double)prevMaxValue;
          }
          if (nextMinValue != null && nextMinY == double.MaxValue) {
            nextMinY = (double)nextMinValue;
            nextMaxY = (double)nextMaxValue;
          }
        }

        // Example: items at X 3 and 4 with a visible window of 3.2 to 3.8 leave no item inside.
        // The visible range then spans the Y values of those two items, so the line crossing the
        // window still fits.
        if(visibleMinY == double.MaxValue) {
          visibleMinY = Math.Min(visibleMinY, prevMinY);
          visibleMinY = Math.Min(visibleMinY, nextMinY);
          visibleMaxY = Math.Max(visibleMaxY, prevMaxY);
          visibleMaxY = Math.Max(visibleMaxY, nextMaxY);
        }

        if (xyChart != null) {
          Chart.Trace("ComputeYRangesAndAssignToAxisMappings: XRange = " + 
                xyChart.ActualXRangeStart + " " + xyChart.ActualXRangeEnd +
                " Global = " + overalMinY + " " + overalMaxY +
                "  Visible = " + visibleMinY + " " + visibleMaxY);
        }

          // TryToSetCurrentYRanges gets the first say. Only when it declines are the out values
          // filled, and an empty range (min above max) is left null.
          if (!TryToSetCurrentYRanges(overalMinY, overalMaxY, visibleMinY, visibleMaxY)) {
            if (overalMinY <= overalMaxY) {
              minY = overalMinY;
              maxY = overalMaxY;
            }
            if (visibleMinY <= visibleMaxY) {
              minYVisible = visibleMinY;
              maxYVisible = visibleMaxY;
            }
          }
      }
    }

    /// <summary>
    /// Looks up the values by input index. A hidden series reports null for both values, and an
    /// index outside the lists throws from the Collection indexer.
    /// </summary>
    internal void GetYRangeAtInputIndex(int index, out object minY, out object maxY) {
      try {
        if (!Visible) {
          minY = null; maxY = null;
        }
        else {
          minY = minYValues[index]; maxY = maxYValues[index];
        }
      }
      catch(Exception) {
        throw;
      }
    }

    internal Series StackedOn {
      get { return stackedOn; }
    }
    
    /// <summary>
    /// Pairs each point with the point at the same index in s, so s must have at least as many
    /// points as this series.
    /// </summary>
    internal void TopOfSeriesStack(Series s) {
      topOfSeriesStack = s;
      for(int ix=0; ix<DataPoints.Count; ix++) {
        DataPoints[ix].TopOfDataPointStack = topOfSeriesStack.DataPoints[ix];
      }
    }

    Series stackedOn;
    Series topOfSeriesStack;

    /// <summary>
    /// Clears the marker cache, rebuilds bindings, and lets the cache fill DataPoints. XY charts
    /// with items ask only for the current logical X range, at a resolution of twice
    /// Target2LogicalScale; other charts take all items with resolution 0.
    /// </summary>
    internal override void CreateDataPoints() {
      toShowDefaultLineMarkers = null;


      if (ActualDataSourceCasche != null) {
        InvalidateBinding();
        if (OwningChart as XYChart != null && ActualDataSourceCasche.Items.Count > 0) {
          ActualDataSourceCasche.GetDataPoints(this,
            XAxisMapping.ActualLogicalMinValue, XAxisMapping.ActualLogicalMaxValue,
          XAxisMapping.Target2LogicalScale() * 2
          );
        }
        else {
          ActualDataSourceCasche.GetDataPoints(this, double.MinValue, double.MaxValue, 0);
        }
        // MaximumZValue starts at .01, so it stays positive even when every Z is zero or negative.
        MaximumZValue = .01;
        // Starts at the full logical axis span and shrinks to the smallest positive gap between
        // neighbours; zero or negative gaps are ignored. For example, X values 0, 1, 1, 3 on a
        // span of 10 give 1.
        MinimumLogicalDataPointDistance = XAxisMapping.ActualLogicalMaxValue - XAxisMapping.ActualLogicalMinValue;
        foreach (DataPoint item in DataPoints)
        {
          MaximumZValue = Math.Max(MaximumZValue, item.Z);
        }

        // Only numeric Y with a Y path gets running sums. Value-state points get AccumulatedY and
        // a link to the previous value point. For example, Y values 2, 3, 5 give 2, 5, 10 and Sum
        // 10.
        if (YAxisMapping.Dimension as DataDimensionNumeric != null && !string.IsNullOrEmpty(YPathInternal)) {
          Sum = 0;

          // Compute accumulations for the chart components with values:
          DataPoint previousDataPoint = null;
          try {
            foreach (DataPoint item in DataPoints) {
              if (item.State == DataPointState.Value) {
                Sum += Convert.ToDouble(item.Y);
                item.AccumulatedY = Sum;
                item.PreviousDataPoint = previousDataPoint;
                previousDataPoint = item;
              }
            }
          }
          catch {
            // Failed to compute sums. Since this information is only used in PieChart and BarSeriesBase, you don't have to handle this in other cases.
          }
        }

        for (int ix = 1; ix < DataPoints.Count; ++ix) {
          double distanceWithMinimalEnvelopingRectangle = XAxisMapping.Data2Logical(DataPoints[ix].X) - XAxisMapping.Data2Logical(DataPoints[ix-1].X);
          if (distanceWithMinimalEnvelopingRectangle > 0) {
            MinimumLogicalDataPointDistance = Math.Min(MinimumLogicalDataPointDistance, distanceWithMinimalEnvelopingRectangle);
          }
        }
        if (XAxisMapping.Dimension != null) {
          XAxisMapping.Dimension.SetMinimumLogicalDataPointDistance(MinimumLogicalDataPointDistance);
        }

        // IsRange follows from a From path. The isFinancial flag follows from a High path, while
        // IsFinancial itself checks the type.
        isRangeValue = !String.IsNullOrEmpty(FromPathInternal);
        isFinancial = !String.IsNullOrEmpty(HighPathInternal);
      }
    }

    internal void PrepareDataPointsForRendering() {
      foreach (DataPoint item in DataPoints) {
        item.PrepareForRendering();
      }
    }

    /// <summary>
    /// Thins the points to the screen resolution. It finds the smallest power-of-two step at which
    /// some gap between points that many apart exceeds 2 target units, keeps every step-th point,
    /// and always adds the last point.
    /// </summary>
    internal DataPointCollection GetSubsetReducedByResolution() {
      DataPointCollection subset = new DataPointCollection();

      int count = DataPoints.Count;
      if (count > 0) {
        double[] x = new double[count];

        for (int i = 0; i < count; ++i) {
          DataPoint dataPoint = DataPoints[i];
          dataPoint.PrepareForRendering();
          x[i] = XAxisMapping.Logical2Target((dataPoint.X0Logical + dataPoint.X1Logical) / 2);
        }

        double minimumHorizontalTargetStep = 2;
        int step = 1;
        // Example: 1000 points evenly over 500 px. A step of 4 gives gaps of 2, which is not above
        // 2, and a step of 8 gives 4, so 125 points plus the last are kept. Without a break, the
        // step reaches count and only the first and last points remain.
        for (; step < count; step *= 2) {
          double maxHorizontalTargetStep = 0;
          for (int ix = 0; ix < count - step; ix += step) {
            maxHorizontalTargetStep = Math.Max(maxHorizontalTargetStep, Math.Abs(x[ix] - x[ix + step]));
          }
          if (maxHorizontalTargetStep > minimumHorizontalTargetStep) {
            break;
          }
        }

        for (int i = 0; i < count; i += step) {
          subset.Add(DataPoints[i]);
        }

        if (!subset.Contains(DataPoints[count - 1])) {
          subset.Add(DataPoints[count - 1]);
        }
      }
      
      return subset;
    }

    internal override void ProcessMissingPoints()
    {
      // Without a missing-point handler, points in the Missing state are left in place.
      MissingPointHandler handler = ActualMissingPointHandler;
      if (handler == null) {
        return;
      }

      handler.SetData(DataPoints);
      handler.ComputeMissingPoints();

      // delete missing points:
      DataPointCollection missingItems = new DataPointCollection();
      foreach (DataPoint i in DataPoints) {
        if (i.State == DataPointState.Missing)
          missingItems.Add(i);
      }

      foreach (DataPoint i in missingItems) {
        DataPoints.Remove(i);
      }
    }


    /// <summary>
    /// Computes the logical Y ranges of the series. By default logical min and max 
    /// are simply read from data points, but this may be overriden by subclasses.
    /// </summary>
    internal override void ComputeLogicalYRanges()
    {
      // Starts at inverted extremes, so the first non-missing point sets each bound. A series with
      // no such point ends with min above max.
      LogicalYMinValue = double.MaxValue;
      LogicalYMaxValue = double.MinValue;
      LogicalYVisibleMinValue = double.MaxValue;
      LogicalYVisibleMaxValue = double.MinValue;

      for(int ix=0; ix<DataPoints.Count; ix++) {
        DataPoint dataPoint = DataPoints[ix];
        if (dataPoint.State != DataPointState.Missing) {
          LogicalYMinValue = Math.Min(LogicalYMinValue, dataPoint.YLogicalComputed0);
          LogicalYMaxValue = Math.Max(LogicalYMaxValue, dataPoint.YLogicalComputed1);
          if (dataPoint.InXRange) {
            LogicalYVisibleMinValue = Math.Min(LogicalYVisibleMinValue, dataPoint.YLogicalComputed0);
            LogicalYVisibleMaxValue = Math.Max(LogicalYVisibleMaxValue, dataPoint.YLogicalComputed1);

            // Each in-range point registers the running visible min and max on the Y axis, except
            // with Stacked100 composition, whose axis already spans 0 to 100.
            if (OwningSeries.CompositionKind != CompositionKind.Stacked100) {
              YAxisMapping.RegisterValue(LogicalYVisibleMinValue, true);
              YAxisMapping.RegisterValue(LogicalYVisibleMaxValue, true);
            }
          }
        }
      }
    }
    #endregion


    /// <summary>
    /// Pie start and end angles come from the owning PieChart. Other charts use 0 and 360.
    /// </summary>
    internal double BeginPieDonutAngle {
      get { PieChart pieChart = OwningChart as PieChart;
                    return (pieChart != null) ? pieChart.StartingAngle : 0;
      }
    }

    internal double EndPieDonutAngle {
      get { PieChart pieChart = OwningChart as PieChart;
            return (pieChart != null) ? pieChart.EndingAngle : 360;
      }
    }

    internal PropertyBinding ColorBP { get; set; }
    internal PropertyBinding LabelBP { get; set; }
    internal PropertyBinding SeriesBP { get; set; }
    internal PropertyBinding XBP { get; set; }
    internal PropertyBinding YBP { get; set; }
    internal PropertyBinding ZBP { get; set; }
    internal PropertyBinding ShiftBP { get; set; }
    internal PropertyBinding ChartKindBP { get; set; }
    internal PropertyBinding FromBP { get; set; }
    internal PropertyBinding ToBP { get; set; }
    internal PropertyBinding OpenBP { get; set; }
    internal PropertyBinding HighBP { get; set; }
    internal PropertyBinding LowBP { get; set; }
    internal PropertyBinding CloseBP { get; set; }
    internal PropertyBinding MarkerBP { get; set; }

    /// <summary>
    /// Sets BindingInvalid so that DefineBindings rebuilds the per-point bindings, and drops the
    /// scan bindings too.
    /// </summary>
    internal override void InvalidateBinding() {
      base.BindingInvalid = true;
      xValueBP = null; minValueBP = null; maxValueBP = null;
    }

    /// <summary>
    /// After an invalidation, builds all fifteen bindings on source, which must not be null. Later
    /// calls only move DataContext, so they expect the bindings to exist and the items to share the
    /// same shape.
    /// </summary>
    internal void DefineBindings(object source)
    {
      if (BindingInvalid)
      {
        BindingInvalid = false;
        previousBindingType = source.GetType();
        ColorBP = new PropertyBinding(ColorPath, source) { Chart = OwningChart };
        LabelBP = new PropertyBinding(LabelPath, source) { Chart = OwningChart };
        SeriesBP = new PropertyBinding(ActualSeriesPath, source) { Chart = OwningChart };
        XBP = new PropertyBinding(ActualXPath, source) { Chart = OwningChart };
        YBP = new PropertyBinding(YPathInternal, source) { Chart = OwningChart };
        ZBP = new PropertyBinding(ZPathInternal, source) { Chart = OwningChart };
        ShiftBP = new PropertyBinding(ShiftPathInternal, source) { Chart = OwningChart };
        ChartKindBP = new PropertyBinding(ChartKindPathInternal, source) { Chart = OwningChart };
        FromBP = new PropertyBinding(FromPathInternal, source) { Chart = OwningChart };
        ToBP = new PropertyBinding(ToPathInternal, source) { Chart = OwningChart };
        OpenBP = new PropertyBinding(OpenPathInternal, source) { Chart = OwningChart };
        CloseBP = new PropertyBinding(ClosePathInternal, source) { Chart = OwningChart };
        HighBP = new PropertyBinding(HighPathInternal, source) { Chart = OwningChart };
        LowBP = new PropertyBinding(LowPathInternal, source) { Chart = OwningChart };
        MarkerBP = new PropertyBinding(MarkerPathInternal, source) { Chart = OwningChart };
      }
      else
      {
        ColorBP.DataContext = source;
        LabelBP.DataContext = source;
        SeriesBP.DataContext = source;
        XBP.DataContext = source;
        YBP.DataContext = source;
        ZBP.DataContext = source;
        ShiftBP.DataContext = source;
        ChartKindBP.DataContext = source;
        FromBP.DataContext = source;
        ToBP.DataContext = source;
        OpenBP.DataContext = source;
        CloseBP.DataContext = source;
        HighBP.DataContext = source;
        LowBP.DataContext = source;
        MarkerBP.DataContext = source;
      }
    }

    internal string YPathInternal { get; set; }

    internal string ZPathInternal { get; set; }

    internal string ShiftPathInternal { get; set; }

    internal string ChartKindPathInternal { get; set; }

    internal string FromPathInternal { get; set; }

    internal string ToPathInternal { get; set; }

    internal string OpenPathInternal { get; set; }

    internal string LowPathInternal { get; set; }

    internal string HighPathInternal { get; set; }

    internal string ClosePathInternal { get; set; }

    internal string MarkerPathInternal { get; set; }

    internal SeriesVisualBuilder Builder {
      get {
        return SeriesVisualBuilder.GetBuilder(this);
      }
    }

    internal Color[] ColorTable { get; set; }

    /// <summary>
    /// Until the chart, root series, coordinate mapping and cache all exist, the node gets an empty
    /// ChartVisual.
    /// </summary>
    internal override void BuildChartVisual() {
      Color actualColor = ActualColor;
      if (OwningChart == null || OwningChart.RootSeries == null
            || CoordinatesMapping == null || ActualDataSourceCasche == null) {
        ObjectModelNode.Visual = new ChartVisual();
        return;
      }

      CoordinatesMapping.YAxisMapping = ActualYAxis.AxisMapping;
      // Pies, and bars that use different colors, size the palette to the point count so each
      // point gets its own color.
      if (OwningChart as PieChart != null || UseDifferentBarColors) {
        OwningChart.ChartPalette.NumberOfColors = DataPoints.Count;
      }

      ObjectModelNode.Visual = BuildVisualAndHandleVisiblePoints();
    }

    /// <summary>
    /// Ix0Visible and Ix1Visible bound loops of the form i &lt;= Ix1. With no points they give 1
    /// and 0, so the loop is empty. When no point is in range, they give the last index and 0,
    /// which is empty unless there is one point.
    /// </summary>
    internal int Ix0Visible {
      get {
        if (DataPoints.Count == 0) {
          return 1; // force empty loop
        }
        if (XAxisMapping.Dimension == null) {
          return 0; // do whole range
        }
        for (int i = 0; i < DataPoints.Count; ++i) {
          if (DataPoints[i].InXRange) {
            return i;
          }
        }
        return DataPoints.Count - 1;
      }
    }

    internal int Ix1Visible {
      get {
        if (DataPoints.Count == 0) {
          return 0; // as if only one point
        }
        if (XAxisMapping.Dimension == null) {
          return 0; // as if only one point
        }
        for (int i = DataPoints.Count - 1; i >= 0; --i) {
          if (DataPoints[i].InXRange) {
            return i;
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// The visible window of the previous build, used to clear the visuals of points that have
    /// since left it.
    /// </summary>
    int ix0VisibleOld;
    int ix1VisibleOld;


    ChartVisual BuildVisualAndHandleVisiblePoints() {
      InitiateDPAnnotationsTargetRange();

      int ix0;
      int ix1;
      // A bar series drawn as an area uses the empty window 0..-1. Every previously visible
      // point's visual is therefore cleared, because the area is drawn for the series as a whole.
      if (barSeriesPretendingToBeArea) {
        ix0 = 0;
        ix1 = -1;
      }
      else {
        ix0 = Ix0Visible;
        ix1 = Ix1Visible;
      }
      for (int ix = ix0VisibleOld; ix <= ix1VisibleOld; ++ix) {
        if (ix < ix0 || ix > ix1) {
          // Guarded because DataPoints may now be shorter than at the previous build.
          if (ix < DataPoints.Count) {
            DataPoints[ix].ObjectModelNode.Visual = null;
          }
        }
      }
      ix0VisibleOld = ix0;
      ix1VisibleOld = ix1;
      return Builder.BuildVisual();
    }

    internal override double DataPointAnnotationsX0 { get; set; }
    internal override double DataPointAnnotationsX1 { get; set; }
    internal override double DataPointAnnotationsY0 { get; set; }
    internal override double DataPointAnnotationsY1 { get; set; }

    /// <summary>
    /// Resets the annotation bounds to inverted extremes so the first NotifyOnAnnotationTargetRange
    /// call sets them. A change in plot size resets the pie radius reduction, which was worked out
    /// for the old size.
    /// </summary>
    internal void InitiateDPAnnotationsTargetRange() {

      DataPointAnnotationsX0 = double.MaxValue;
      DataPointAnnotationsY0 = double.MaxValue;
      DataPointAnnotationsX1 = double.MinValue;
      DataPointAnnotationsY1 = double.MinValue;
      if (OwningChart.CoordinatesMapping.Width != oldWidth || OwningChart.CoordinatesMapping.Height != oldHeight) {
        OwningChart.CoordinatesMapping.PieRadiusReduction = 0.0;
        oldWidth = OwningChart.CoordinatesMapping.Width;
        oldHeight = OwningChart.CoordinatesMapping.Height;
        Chart.Trace(string.Format("Series '{2}': Annotation range reset W = {0:N0}  H = {1:N0}",
          oldWidth, oldHeight, Id));
      }
    }

    /// <summary>
    /// Start at -1 so the first InitiateDPAnnotationsTargetRange call always resets.
    /// </summary>
    double oldWidth = -1;
    double oldHeight = -1;

    /// <summary>
    /// Grows the annotation bounding box. For pies, the largest overhang of the label past the pie
    /// label range adds to PieRadiusReduction and invalidates the chart. For example, a label at x0
    /// 5 against a range X0 of 12 adds 7.
    /// </summary>
    internal void NotifyOnAnnotationTargetRange(double x0, double y0, double x1, double y1) {
      DataPointAnnotationsX0 = Math.Min(x0, DataPointAnnotationsX0);
      DataPointAnnotationsY0 = Math.Min(y0, DataPointAnnotationsY0);
      DataPointAnnotationsX1 = Math.Max(x1, DataPointAnnotationsX1);
      DataPointAnnotationsY1 = Math.Max(y1, DataPointAnnotationsY1);

      if (OwningChart as PieChart != null) {
        double adjustment = 0.0;
        adjustment = Math.Max(adjustment, OwningChart.CoordinatesMapping.PieLabelTargetRangeX0 - x0);
        adjustment = Math.Max(adjustment, OwningChart.CoordinatesMapping.PieLabelTargetRangeY0 - y0);
        adjustment = Math.Max(adjustment, x1 - OwningChart.CoordinatesMapping.PieLabelTargetRangeX1);
        adjustment = Math.Max(adjustment, y1 - OwningChart.CoordinatesMapping.PieLabelTargetRangeY1);

        if (adjustment > 0) {
          OwningChart.CoordinatesMapping.PieRadiusReduction += adjustment;
          OwningChart.InvalidateChartVisual(string.Format("New PieRadiusReduction: {0:N0}",
            OwningChart.CoordinatesMapping.PieRadiusReduction));
        }
      }
    }

    internal override void UpdateChartVisual() {
      // While HoldVisualUpdate is set, the request is only recorded in holdingVisualUpdate and
      // nothing is redrawn.
      if (HoldVisualUpdate) {
        this.holdingVisualUpdate = true;
        return;
      }
      else {
        holdingVisualUpdate = false;
      }

      if (OwningChart == null || OwningChart.RootSeries == null) {
        return;
      }

      // for pie chart easier to recompute all data points anyway:
      if (OwningChart as PieChart != null) {
        OwningChart.InvalidateChartVisual("Series " + Id + ".UpdateChartVisual() invoked");
      }
      else {
        if (ObjectModelNode.Visual.Count == 0) {
          BuildChartVisual();
        }
        else {
          ObjectModelNode.Visual.ReplaceElements(BuildVisualAndHandleVisiblePoints());
        }
      }
    }

    /// <summary>
    /// A bar kind becomes Area2D when the items in range times the minimum bar width exceed the
    /// axis length. For example, 300 items at 3 px need 900 px, which does not fit in 600 px. The
    /// cast expects every series with a bar kind to be a BarSeriesBase.
    /// </summary>
    internal override ChartKind ActualChartKind {
      get {
        ChartKind retval = base.ActualChartKind;
        // Reading this property sets barSeriesPretendingToBeArea as a side effect, and
        // BuildVisualAndHandleVisiblePoints reads that flag, so the kind must be read before
        // building.
        barSeriesPretendingToBeArea = false;
        if (IsBar(retval) && ActualDataSourceCasche != null) {
          int minBarWidth = ((BarSeriesBase)this).MinimumBarWidthBeforeConvertingToArea;
          int numberOfDataItems = ActualDataSourceCasche.NumberOfPointsInNonReducedSubset(
            XAxisMapping.ActualLogicalMinValue, XAxisMapping.ActualLogicalMaxValue);
          if (numberOfDataItems * minBarWidth > XAxisMapping.TargetLength) {
            barSeriesPretendingToBeArea = true;
            return ChartKind.Area2D;
          }
        }
        return retval;
      }
    }

    bool barSeriesPretendingToBeArea = false;

    #region render general kind
    /// <summary>
    /// Collects only the visible points whose builder draws bars, so the chart can lay out bars
    /// from all series together.
    /// </summary>
    internal override void PopulateBarDataPointCollection(Collection<DataPoint> collection) {
      if (Visible) {
        if (ActualDataSourceCasche == null) {
          return;
        }
        for (int i = Ix0Visible; i <= Ix1Visible; ++i) {
          DataPoint dataPoint = DataPoints[i];
          if (dataPoint.Builder as DataPointBarVisualBuilder != null) {
            collection.Add(dataPoint);
          }
        }
      }
    }

    internal override void PopulateMainVisualNonBars(Canvas canvas) {
      // Bar series are skipped entirely here. For a line, the series' own visual is added before
      // the point visuals, so the points draw above it.
      if (!Visible || ActualDataSourceCasche == null || this as BarSeriesBase != null) {
        return;
      }

      if (this.ActualChartKind == ChartKind.Line && this.MainVisual != null) {
        canvas.Children.Add(this.MainVisual);
      }

      for (int i = Ix0Visible; i <= Ix1Visible; ++i) {
        DataPoint dataPoint = DataPoints[i];
        if (!(dataPoint.Builder as DataPointBarVisualBuilder != null)) {
          if(dataPoint.MainVisual != null)  canvas.Children.Add(dataPoint.MainVisual);
        }
      }
    }

    /// <summary>
    /// Adds the series visual, then the point visuals, then the annotations last so they draw on
    /// top. Each annotation is detached first because an element can have only one parent.
    /// </summary>
    internal void PopulateMainVisualInSpecifiedOrder(System.Windows.Controls.Canvas canvas) {
      if (!Visible || ActualDataSourceCasche == null) {
        return;
      }

      if (this as BarSeriesBase != null) {
        for (int i = Ix0Visible; i <= Ix1Visible; ++i) {
          DataPoint dataPoint = DataPoints[i];
            canvas.Children.Add(dataPoint.MainVisual);
        }
      }
      else {
        if (this.MainVisual != null) canvas.Children.Add(this.MainVisual);

        for (int i = Ix0Visible; i <= Ix1Visible; ++i) {
          DataPoint dataPoint = DataPoints[i];
            if (dataPoint.MainVisual != null) canvas.Children.Add(dataPoint.MainVisual);
        }
      }


      // Add annotations as last element:
      for (int i = Ix0Visible; i <= Ix1Visible; ++i) {
        DataPoint dataPoint = DataPoints[i];

        if (dataPoint.ObjectModelNode != null) { // Missing points will not have node
          FrameworkElement v = dataPoint.ObjectModelNode.Visual["Annotation"] as FrameworkElement;
          if (v != null) {
            Utils.Detach(v);
            canvas.Children.Add(v);
          }
        }
      }
    }

    /// <summary>
    /// Built once from ActualColor on first read and cached, so later color changes do not reach
    /// it.
    /// </summary>
    internal override Brush DefaultMarkerFill {
      get {
        if (defaultMarkerFill == null) {
          defaultMarkerFill = new SolidColorBrush(Utils.Highlight(ActualColor, 1.3, 0.3));
        }
        return defaultMarkerFill;
      }
    }

    Brush defaultMarkerFill = null;

    internal int SeriesIndex { get { return OwningChart.SeriesIndex(this); } }

    /// <summary>
    /// Only the column-like kinds (Block, Cylinder, RoundedBlock, Rectangle) claim a slot in the
    /// shared X range. A hidden series claims none.
    /// </summary>
    internal override int NumberOfSeriesSharingXRange() {
      if (!Visible) {
        return 0;
      }

      switch (ActualChartKind) { 
        case ChartKind.Area2D: 
        case ChartKind.Line:
        case ChartKind.Marker:
        case ChartKind.Bubble:
        case ChartKind.Pie:
        case ChartKind.Pie2D:
        case ChartKind.Donut:
        case ChartKind.Donut2D:
        case ChartKind.Candlestick:
        case ChartKind.OpenHighLowClose:
        case ChartKind.None:
          return 0;

        case ChartKind.Auto: 
        case ChartKind.Area:
          return 0;
        case ChartKind.Block:
        case ChartKind.Cylinder:
        case ChartKind.RoundedBlock:
        case ChartKind.Rectangle:
          return 1;
        default:
          Utils.ExceptionHandler(this, new Exception("Implementation: Chart kind not handled here."));
          return 0;
      }
    }

    /// <summary>
    /// Uses the explicit color, or else the palette color for the series index, inverted when the
    /// series is selected with the InvertedColor hint. Reading it also replaces ActualBrush
    /// whenever the color differs from the cached brush.
    /// </summary>
    internal Color ActualColor {
      get {
        Color color;
        if (IsColorSet) {
          color = Color;
        }
        else {
          color = OwningChart.ChartPalette.PrimaryColor(SeriesIndex);
        }

        if (Selected && ActualSelectionVisualHint == SelectionVisualHint.InvertedColor) {
          color = Utils.Invert(color);
        }

        if (actualBrush == null || actualBrush.Color != color) {
          ActualBrush = new SolidColorBrush(color);
        }
        return color;
      }
    }

    public Brush ActualBrush
    {
      get { return (Brush)GetValue(ActualBrushProperty); }
      set { SetValue(ActualBrushProperty, value); }
    }

    internal override Brush ActualMarkerFill {
      get {
        if (ActualChartKind == ChartKind.Marker) {
          return new SolidColorBrush(ActualColor);
        }
        else {
          return base.ActualMarkerFill;
        }
      }
    }

    internal override ChartCategory GetChartCategory() {
      switch (ActualChartKind) {
        case ChartKind.Block:
        case ChartKind.Cylinder:
        case ChartKind.RoundedBlock:
        case ChartKind.Rectangle:
        case ChartKind.Area:
        case ChartKind.Area2D:
        case ChartKind.Line:
        case ChartKind.Marker:
        case ChartKind.Bubble:
        case ChartKind.Candlestick:
        case ChartKind.OpenHighLowClose:
          return ChartCategory.XYChart; 
        case ChartKind.Pie:
        case ChartKind.Pie2D:
          return ChartCategory.Pie; 
        case ChartKind.Donut:
        case ChartKind.Donut2D:
          return ChartCategory.Donut; 
        case ChartKind.None:
        default:
          Utils.ExceptionHandler(this, new Exception("Implementation: ChartKind '" + ActualChartKind + "' not handled in Series.GetChartCategory()."));
          return ChartCategory.Unknown;
      }
    }


    

    #endregion

    internal virtual System.Windows.Media.Brush SeriesBrush() {
        return SeriesBrushHandlingHighlightedPoint();
    }

    /// <summary>
    /// Builds a gradient along the series in device coordinates, using X+Y as a single position so
    /// it works whether the chart is horizontal or vertical. It needs at least one point.
    /// </summary>
    internal System.Windows.Media.LinearGradientBrush SeriesBrushHandlingHighlightedPoint() {
      int count = DataPoints.Count;
      GradientStopCollection stops = new GradientStopCollection();
      DataDimension windowDimension = XAxisMapping.Dimension;

      Point minPoint = CoordinateSystem.Logical2Device(windowDimension.LogicalMin(DataPoints[0].X), 0, Z0);
      Point maxPoint = CoordinateSystem.Logical2Device(windowDimension.LogicalMax(DataPoints[count - 1].X), 0, Z0);
      double minPos = minPoint.X + minPoint.Y;
      double maxPos = maxPoint.X + maxPoint.Y;
      // Each color change adds the old color epsilon before the new one, which gives a hard edge.
      // For example, positions 0 to 200 give epsilon .0025, so a change at 100 puts stops at .4975
      // and .5.
      double epsilonPos = Math.Abs(0.5 / (maxPos - minPos));
      Color lastColor = Color.FromArgb(0, 0, 0, 0);
      double pos = 0;
      for (int ix = 0; ix < count; ++ix) {
        Color color = DataPoints[ix].ActualColor;
        if (ix > 0 && color == lastColor) {
          continue;
        }

        Point pt = CoordinateSystem.Logical2Device(windowDimension.LogicalMin(DataPoints[ix].X), 0, Z0);
        pos = pt.X + pt.Y;
        if (ix > 0) {
          stops.Add(new GradientStop { Offset = (pos - minPos) / (maxPos - minPos) - epsilonPos, Color = lastColor });
        }
        stops.Add(new GradientStop { Offset = (pos - minPos) / (maxPos - minPos), Color = color });
        lastColor = color;
      }
      stops.Add(new GradientStop { Color = DataPoints[count - 1].ActualColor, Offset = 1 });

      LinearGradientBrush brush = new System.Windows.Media.LinearGradientBrush(stops, 0.00);
      brush.StartPoint = minPoint;
      brush.EndPoint = maxPoint;
      brush.MappingMode = BrushMappingMode.Absolute;
      return brush;
    }



    internal double Sum { get; set; }


    #region Event handling
    internal override void HandleMouseLeftButtonDown(UIElement sender, MouseButtonEventArgs e) {
      e.GetPosition(sender);
    }

    /// <summary>
    /// XY charts find the point by X and then confirm it with the builder's hit test. Other charts
    /// scan all points and the first hit wins. On a miss the refs are left untouched, so a hit from
    /// an earlier series survives.
    /// </summary>
    internal override void GetActiveObjects(Point position, ref Series activeSeries, ref DataPoint activePoint) {
      if (CoordinatesMapping == null) {
        activeSeries = null;
        activePoint = null;
        return;
      }

      if (Chart as XYChart != null) {
        object xCoordinate = CoordinatesMapping.XCoordinate(position);
        if (xCoordinate != null) {
          DataPoint point = GetPointAtX(xCoordinate);
          if (point != null && point.Builder.IsAt(position)) {
            activePoint = point;
            activeSeries = this;
            return;
          }
        }
      }
      else {
        foreach (DataPoint point in DataPoints) {
          if (point.Builder.IsAt(position)) {
            activePoint = point;
            activeSeries = this;
            return;
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// The chart kind picks the legend symbol fill. Pies, and bars with different colors, get one
    /// item per point. Auto, Candlestick, OpenHighLowClose and None add nothing.
    /// </summary>
    internal override void PopulateLegendItemCollection(LegendItemCollection itemCollection, Legend legend) {
      if (DataPoints.Count == 0) {
        return;
      }

      LegendItem item = new LegendItem();
      if (UseDifferentBarColors) {
        PopulatePieLegendItemCollection(itemCollection, legend);
      }
      else {
        switch (ActualChartKind) {
          case ChartKind.Block:
          case ChartKind.Cylinder:
          case ChartKind.RoundedBlock:
          case ChartKind.Rectangle:
            item.ItemSymbolFillType = LegendItemFillType.StrokeAndFill;
            break;
          case ChartKind.Area:
          case ChartKind.Area2D:
            item.ItemSymbolFillType = LegendItemFillType.FillOnly;
            break;
          case ChartKind.Line:
            item.ItemSymbolFillType = LegendItemFillType.StrokeOnly;
            break;
          case ChartKind.Marker:
            item.ItemSymbolFillType = LegendItemFillType.MarkerOnly;
            break;
          case ChartKind.Bubble:
            item.ItemSymbolFillType = LegendItemFillType.MarkerOnly;
            break;
          case ChartKind.Pie:
          case ChartKind.Pie2D:
          case ChartKind.Donut:
          case ChartKind.Donut2D:
            PopulatePieLegendItemCollection(itemCollection, legend);
            return;
          case ChartKind.Auto:
          case ChartKind.Candlestick:
          case ChartKind.OpenHighLowClose:
          case ChartKind.None:
          default:
            return;
        }
        // With a description template, the item carries a data context naming this series; without
        // one, it carries the label text.
        if (legend.ItemDescriptionTemplate !=null) {
          item.Data = new DefaultLegendItemDataContext { Series = this , DataPoint=null };
        }
        else {
          item.Data = ActualLabel;
        }
        item.ItemSymbolColor = ActualColor;
        if (ActualMarker != null && ActualMarkerVisible) {
          item.Marker = new Marker(ActualMarker);
        }
        if (item.Marker != null) {
          // Without a marker fill, the marker uses a highlighted version of the series color.
          if (ActualMarkerFill == null) {
            item.Marker.Fill = new SolidColorBrush(Utils.Highlight(ActualColor, 1.3, 128));
          }
          else {
            item.Marker.Fill = ActualMarkerFill;
          }
        }

        itemCollection.Add(item);
      }
    }

    /// <summary>
    /// Adds one item per distinct X value, comparing against InternalTag with object.Equals across
    /// the whole collection. X values already added by other series are therefore skipped.
    /// </summary>
    internal void PopulatePieLegendItemCollection(LegendItemCollection itemCollection, Legend legend) {
      if (DataPoints.Count == 0) {
        return;
      }

      DataDimension windowDimension = XAxisMapping.Dimension;
      OwningChart.ChartPalette.NumberOfColors = DataPoints.Count;

      for (int ix = 0; ix < DataPoints.Count; ++ix) {
        bool found = false;
        for(int jx=0; jx<itemCollection.Count && !found; ++jx){
          if(object.Equals(itemCollection[jx].InternalTag, DataPoints[ix].X)) {
            found = true;
          }
        }
        if(!found) {
         LegendItem item = new LegendItem();
        if (legend.ItemDescriptionTemplate != null) {
          item.Data = new DefaultLegendItemDataContext { DataPoint = DataPoints[ix], Series = this };
        }
        else {
          item.Data = DataPoints[ix].ActualLabel;
        }
        item.ItemSymbolColor = DataPoints[ix].ActualColor;
        item.ItemSymbolFillType = LegendItemFillType.StrokeAndFill;
        // Detect duplicate legend entries

        item.InternalTag = DataPoints[ix].X;
        itemCollection.Add(item);}
      }
    }


    public override Animator DefaultAnimator() {
      return null;
    }

    public double AnimationProgress {
      get { return (double)GetValue(AnimationProgressProperty); }
      set { SetValue(AnimationProgressProperty, value); }
    }

    static void OnAnimationProgressChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
      Series series = (Series)o;
      series.HandleAnimationProgress();
    }

    /// <summary>
    /// Pie2D and Donut2D push the progress into each point and redraw it right away. Pie and Donut
    /// only set the progress on the points.
    /// </summary>
    void HandleAnimationProgress() {
      if (OwningChart == null) {
        return;
      }

      switch (ActualChartKind) {
        case ChartKind.Pie2D:
        case ChartKind.Donut2D:
          HandlePie2DAnimationProgress();
          break;
        case ChartKind.Pie:
        case ChartKind.Donut:
          HandlePieAnimationProgress();
          break;
        default:
          break;
      }
    }

    void HandlePie2DAnimationProgress() {
      foreach (DataPoint dataPoint in DataPoints) {
        dataPoint.AnimationProgress = AnimationProgress;
        dataPoint.UpdateVisual();
      }
    }

    void HandlePieAnimationProgress() {
      foreach (DataPoint dataPoint in DataPoints) {
        dataPoint.AnimationProgress = AnimationProgress;
      }
    }


    /// <summary>
    /// Each read points the user's animator at this series, so one animator object follows
    /// whichever series last read it.
    /// </summary>
    public SeriesAnnotationAnimator AnnotationAnimator {
      get {
        if (annotationAnimator != null) {
          annotationAnimator.Series = this;
        }
        return annotationAnimator;
      }
      set { annotationAnimator = value; }
    }

    /// <summary>
    /// Returns null when point annotations are off and no data point annotations exist. Otherwise
    /// it returns the user's animator, or a new default one created on every read.
    /// </summary>
    internal virtual SeriesAnnotationAnimator ActualAnnotationAnimator {
      get {
        if (!ShowPointAnnotations) {
          if (DataPointAnnotations == null || DataPointAnnotations.Count == 0) {
            return null;
          }
        }

        if (AnnotationAnimator != null) {
          return AnnotationAnimator;
        }
        else {
          actualAnnotationAnimator = new SeriesAnnotationAnimator();
          actualAnnotationAnimator.Series = this;
          return actualAnnotationAnimator;
        }
      }
    }

    /// <summary>
    /// Walks up the owning series chain and returns the first popup found. Otherwise it builds a
    /// popup whose template fits the series: financial, range or plain.
    /// </summary>
    internal DataPointPopup ActualDataPointPopup {
      get {
        for (SeriesBase series = this; series != null; series = series.OwningSeries) {
          if (series.DataPointPopup != null) {
            return series.DataPointPopup;
          }
        }

        DataTemplate dataTemplate;

        if (IsFinancial) {
          dataTemplate = ChartBase.GetDefaultDataTemplates()["DataPointPopupFinancial"] as DataTemplate;
        }
        else if (IsRange) {
          dataTemplate = ChartBase.GetDefaultDataTemplates()["DataPointPopupRange"] as DataTemplate;
        }
        else {
          dataTemplate = ChartBase.GetDefaultDataTemplates()["DataPointPopup"] as DataTemplate;
        }

        return new DataPointPopup { ValueTemplate = dataTemplate };
      }
    }

    internal DataTemplate DefaultDataTemplate {
      get {
        if (IsFinancial) {
          return ChartBase.GetDefaultDataTemplates()["DataPointPopupFinancial"] as DataTemplate;
        }
        else if (IsRange) {
          return ChartBase.GetDefaultDataTemplates()["DataPointPopupRange"] as DataTemplate;
        }
        else {
          return ChartBase.GetDefaultDataTemplates()["DataPointPopup"] as DataTemplate;
        }
      }
    }

    internal DataTemplate DefaultIndexTemplate {
      get {
        return ChartBase.GetDefaultDataTemplates()["DataPointPopupIndex"] as DataTemplate;
      }
    }

    internal virtual DataPointPopup DefaultDataPointPopup() {
      return null;
    }

    public override void SelectAllPoints(bool select) {
      foreach (DataPoint dataPoint in DataPoints) {
        dataPoint.Selected = select;
      }
    }

    /// <summary>
    /// Pie, area and line visuals are joined across points, so one changed point redraws the whole
    /// series.
    /// </summary>
    internal void NotifyPointChanged(DataPoint thisDataPoint) {
      if (IsPieKind || IsAreaKind || ActualChartKind == ChartKind.Line) {
        UpdateChartVisual();
      }
    }

    /// <summary>
    /// Y min and max over a contiguous run of input items, with the run's X extent taken from its
    /// first and last items. This extent presumes the items are in ascending X.
    /// </summary>
    private class MinMaxSegmentInfo {
      int index0;
      int index1;
      Series series;
      double minY;
      double maxY;
      double logicalXStart;
      double logicalXEnd;
      
      public MinMaxSegmentInfo(Series s, int index0, int index1) {
        this.index0 = index0;
        this.index1 = index1;

        series = s;
        minY =  double.MaxValue;
        maxY = double.MinValue;

        // An empty run (index0 above index1) leaves min above max, so ComputeYRanges returns all
        // nulls for it.
        if (index0 <= index1) {
          for (int ix = index0; ix <= index1; ++ix) {
            minY = Math.Min(minY, s.minYValues[ix]);
            maxY = Math.Max(maxY, s.maxYValues[ix]);
          }
          logicalXStart = s.XAxisMapping.Data2Logical(s.XValuesOfInputItems[index0]);
          logicalXEnd = s.XAxisMapping.Data2Logical(s.XValuesOfInputItems[index1]);
        }
      }

      public void ComputeYRanges(
        double minLogicalVisibleX, double maxLogicalVisibleX,
        out double? minY, out double? maxY,
        out double? minYVisible, out double? maxYVisible,
        out double? prevMinValue, out double? prevMaxValue,
        out double? nextMinValue, out double? nextMaxValue) {

        ChartBase thisChart = series.Chart;

        minY = null; maxY = null; minYVisible = null; maxYVisible = null;
        prevMinValue = null; nextMinValue = null;
        prevMaxValue = null; nextMaxValue = null;

        if (this.minY <= this.maxY) {
          minY = this.minY;
          maxY = this.maxY;
          // The run is fully inside, overlaps, lies wholly before, or lies wholly after the
          // visible X window. Only the overlap case scans items one by one.
          if (minLogicalVisibleX <= logicalXStart && logicalXEnd <= maxLogicalVisibleX) {
            //  All inside, easy case:
            if (this.minY <= this.maxY) {
              minYVisible = this.minY;
              maxYVisible = this.maxY;
            }
          }
          else if (!(minLogicalVisibleX >= logicalXEnd || maxLogicalVisibleX <= logicalXStart)) {
            // Overlap:
            double overlapMinY = double.MaxValue;
            double overlapMaxY = double.MinValue;
            AxisCoordinatesMapping xMapping = series.XAxisMapping;
            // Inside items widen the visible range. The last item before the window becomes the
            // previous value, and the first item after the window becomes the next value.
            for (int ix = index0; ix <= index1; ++ix) {
              double x = xMapping.Data2Logical(series.XValuesOfInputItems[ix]);
              bool inside = minLogicalVisibleX <= x && x <= maxLogicalVisibleX;
              if (inside) {
                overlapMinY = Math.Min(overlapMinY, series.minYValues[ix]);
                overlapMaxY = Math.Max(overlapMaxY, series.maxYValues[ix]);
              }
              else if (x < minLogicalVisibleX) {
                prevMinValue = series.minYValues[ix];
                prevMaxValue = series.maxYValues[ix];
              }
              else if (maxLogicalVisibleX < x && nextMinValue == null) {
                nextMinValue = series.minYValues[ix];
                nextMaxValue = series.maxYValues[ix];
              }
            }
            if (overlapMinY <= overlapMaxY) {
              minYVisible = overlapMinY;
              maxYVisible = overlapMaxY;
            }
            else {
              minYVisible = null;
              maxYVisible = null;
            }
          }
          else if (logicalXEnd < minLogicalVisibleX) {
            if (this.minY <= this.maxY) {
              prevMinValue = series.minYValues[index1];
              prevMaxValue = series.maxYValues[index1];
            }
          }
          else if (maxLogicalVisibleX < logicalXStart) {
            if (this.minY <= this.maxY && nextMinValue == null) {
              nextMinValue = series.minYValues[index0];
              nextMaxValue = series.maxYValues[index0];
            }
          }
        }
      }

      /// <summary>
      /// Up to 100 items use one segment. Beyond that the width is floor(sqrt(n)) with n/width+1
      /// segments. For example, 1000 items give width 31 and 33 segments, the last covering
      /// 992..999.
      /// </summary>
      public static MinMaxSegmentInfo[] CreateRanges(Series s) {
        s.Chart.Trace("ComputeYRanges NumberOfInputItems = " + s.NumberOfInputItems);
        if (s.NumberOfInputItems == 0) {
          return null;
        }

        MinMaxSegmentInfo[] minMaxSegments;
        if (s.NumberOfInputItems <= 100) {
          minMaxSegments = new MinMaxSegmentInfo[1];
          minMaxSegments[0] = new MinMaxSegmentInfo(s, 0, s.NumberOfInputItems - 1);
        } else {
          int segmentWidth = (int)Math.Sqrt(s.NumberOfInputItems);
          int numSegments = s.NumberOfInputItems / segmentWidth + 1;
          minMaxSegments = new MinMaxSegmentInfo[numSegments];
          for (int i = 0; i < numSegments; ++i) {
            // For example, 1024 items give width 32 and 33 segments, so the last segment is empty
            // (1024..1023) and contributes nothing.
            minMaxSegments[i] = new MinMaxSegmentInfo(s, i * segmentWidth, Math.Min(s.NumberOfInputItems, (i + 1) * segmentWidth) - 1);
          }
        }

        return minMaxSegments;
      }
    }

    struct PointSection {
      public int i0;
      public int i1;
      public double x0;
      public double x1;
    }

    Collection<PointSection> sections;
  }
}
