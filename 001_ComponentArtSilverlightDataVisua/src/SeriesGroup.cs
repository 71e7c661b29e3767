/*
 * SeriesGroup is a composite series that draws its sub-series into one Grid of stacked canvases
 * and rebuilds them on each BuildVisual call. CreateVisual stores the chart context and calls
 * BuildVisual. BuildVisual applies the stored X range to the X axis mapping, stops if the axis
 * range is empty, sets the palette size, clears and resizes the canvases and fills the main one.
 * On an XYChart, dynamic children are added and removed through the chart's main area. Range
 * highlighting and Y-range recomputation draw on the same canvases and axis mappings.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System;
    using System.Threading;
    using System.Diagnostics;
    /// <summary>
    /// The visible output is visualRoot. Its children's insertion order fixes their stacking, and
    /// the canvas properties below let other code draw into each layer.
    /// </summary>
    internal class SeriesGroup : CompositeSeries
    {
        private Grid visualRoot = new Grid();
        private Canvas shadowCanvas = new Canvas();
        private Canvas backHighlightCanvas = new Canvas();
        private Canvas mainCanvas = new Canvas();
        private Canvas annotationCanvas = new Canvas();
        
        private Canvas highlightCanvas = new Canvas();
        private ChartAreasManager chartAreaManager;       

        private CustomDrawingCanvas customDrawingCanvas;
        /// <summary>
        /// Raw range bounds as assigned. The XRangeStart and XRangeEnd getters convert them through
        /// the X dimension before use.
        /// </summary>
        private object xRangeStart;
        private object xRangeEnd;
        public SeriesGroup(ChartCoordinatesMapping coordinatesMapping, Axis xAxis, Axis yAxis)
        {
            customDrawingCanvas = new CustomDrawingCanvas(coordinatesMapping);
            XAxis = xAxis;
            YAxis = yAxis;
            visualRoot = new Grid(); 
            visualRoot.UseLayoutRounding = true;
            mainCanvas.UseLayoutRounding = true; // useful for rendering Borders
            // Later children draw above earlier ones, so shadows sit lowest, then back highlights,
            // series, custom drawing, annotations, and front highlights on top.
            visualRoot.Children.Add(shadowCanvas);
            visualRoot.Children.Add(backHighlightCanvas);
            visualRoot.Children.Add(mainCanvas);
            visualRoot.Children.Add(customDrawingCanvas);
            visualRoot.Children.Add(annotationCanvas);
            visualRoot.Children.Add(highlightCanvas);                    
            // Shadows start enabled, but BuildVisual applies Chart.ShadowEffect only when the
            // chart is not 3D.
            EnableShadows = true;
        }

        /// <summary>
        /// On an XYChart the child goes to the main area instead of base.AddDynamicChild. The
        /// InInternalContentsUpdate flag is raised for the duration of that Add.
        /// </summary>
        internal override void AddDynamicChild(Series child)
        {
            XYChart xyChart = OwningChart as XYChart;
            if (xyChart != null)
            {
                xyChart.XYChartMainArea.InInternalContentsUpdate = true;
                xyChart.XYChartMainArea.Add(child as IXYMainChartAreaMember);
                xyChart.XYChartMainArea.InInternalContentsUpdate = false;
            }
            else {
                base.AddDynamicChild(child);

            }
        }

        /// <summary>
        /// Unlike AddDynamicChild, base.RemoveDynamicChild runs in both cases, after any removal
        /// from the XY main area.
        /// </summary>
        internal override void RemoveDynamicChild(Series child)
        {
            XYChart xyChart = OwningChart as XYChart;            
            if (xyChart != null)
            {
                xyChart.XYChartMainArea.InInternalContentsUpdate = true;

                // SynchronizationContext.Send blocks until the delegate has run on that context,
                // so the base removal below runs only after the main-area removal has finished.
                if (xyChart.SynchronizationContext != null)
                {
                    OwningChart.Trace("Calling UI thread from background worker to remove series");
                    SynchronizationContext ctx = xyChart.SynchronizationContext;
                    ctx.Send(delegate(object state) { XYMainChartAreaMemberCollection.Remove(xyChart.XYChartMainArea, child as IXYMainChartAreaMember); }, null);
                    OwningChart.Trace("Returned after calling UI thread");
                }
                else {
                    xyChart.XYChartMainArea.Remove(child as IXYMainChartAreaMember);// this could lead to storyboard / Animation errors.
                }
                xyChart.XYChartMainArea.InInternalContentsUpdate = false;
            }
            base.RemoveDynamicChild(child);                
        }

        /// <summary>
        /// Returns a new context that may stay empty if no sub-series contributes a point at
        /// xCoordinate.
        /// </summary>
        public SeriesCrossSectionContext CrossSectionAtXCoordinate(object xCoordinate)
        {
            SeriesCrossSectionContext outputContext = new SeriesCrossSectionContext();

            PopulateCrossSectionAtXCoordinate(outputContext, xCoordinate);

            return outputContext;
        }
        
        public override void CreateVisual(object context)
        {
            // context must implement IMainChartAreaMemberContext; otherwise Context is null and
            // the next line dereferences it.
            Context = context as IMainChartAreaMemberContext;
            chartAreaManager = Context.Chart.ChartAreasManager;          
            // visualRoot is added even when BuildVisual returns early, so Visual then holds the
            // canvases left from the previous build.
            Visual.Children.Clear();
            Visual.UseLayoutRounding = true;
            BuildVisual();            
            Visual.Children.Add(visualRoot);
            Visual.IsHitTestVisible = false; // whole chart background needs to be hit testable for XY chart highlightning
        }

        /// <summary>
        /// The value is converted only when the axis mapping, its dimension and the stored value
        /// are all non-null; otherwise the raw stored value is returned.
        /// </summary>
        internal object XRangeStart
        {
            get
            {                 
                if ((XAxisMapping != null) && (XAxisMapping.Dimension != null) && (xRangeStart != null))
                    return XAxisMapping.Dimension.ConvertValueToUnderlyingDimension(xRangeStart);
                else
                    return xRangeStart;
            }
            set { xRangeStart = value; }
        }

        internal object XRangeEnd
        {
            get
            {
                if ((XAxisMapping != null) && (XAxisMapping.Dimension != null) && (xRangeEnd != null))
                    return  XAxisMapping.Dimension.ConvertValueToUnderlyingDimension(xRangeEnd);
                else
                    return xRangeEnd ;
            }
            set { xRangeEnd = value; }
        }

        /// <summary>
        /// Descends through the first sub-series of each composite to the first simple series, then
        /// scans its points linearly with the X dimension's equality. Each composite on that path
        /// needs at least one sub-series. Example: points with X values a, b, c and x = b return 1;
        /// null or an unmatched x returns -1.
        /// </summary>
        internal int IndexOfXCoordinate(object x)
        {
            if (x == null)
                return -1;
            SeriesBase first = this;
            while (first is CompositeSeries)
                first = ((first as CompositeSeries).SubSeries[0]);

            DataPointCollection dataPoints = (first as Series).DataPoints;
               
            DataDimension xDimension = ActualDataSourceCasche.XDimension;
            for(int i = 0; i < dataPoints.Count ; i++)
                if (xDimension.Equal(x, dataPoints[i].X))
                    return i;
            return -1;
        }

        override internal void BuildVisual()
        {
            // Without an X mapping, a dimension or data points there is nothing to lay out, so the
            // canvases are left untouched.
            if ((CoordinatesMapping == null) || (CoordinatesMapping.XAxisMapping == null) ||
                (CoordinatesMapping.XAxisMapping.Dimension == null) || 
                (!HasDataPoints()))
                    return; // possibly during restore, there might not be data points for series...

            // Min and max are assigned only when they differ from the current values, so an
            // unchanged range does not reassign the mapping.
            if ((XRangeStart != null) && !object.Equals(CoordinatesMapping.XAxisMapping.MinValue, XRangeStart))
            {
                CoordinatesMapping.XAxisMapping.MinValue = XRangeStart;
            }
            if ((XRangeEnd != null) && !object.Equals(CoordinatesMapping.XAxisMapping.MaxValue, XRangeEnd))
            {
                CoordinatesMapping.XAxisMapping.MaxValue = XRangeEnd;
            }
            CoordinatesMapping.XAxisMapping.Logical2Target(CoordinatesMapping.XAxisMapping.ActualLogicalMinValue);// to get LogarithmicBase & CommonLogarithm for polar charts
                                           // we are overcompensating, by checking every time a visual is created, but this is necessary, because
                                           // it is not the Chart that draws all the visuals, but the Chart' series        
            if (!(Chart is PieChart))
            {
                // For non-pie charts the range must be positive and not vanishingly small. When x0
                // > 0 the width is taken relative to x0. Example: x0 = 1000 and x1 = 1000.000001
                // give dx = 1e-6, then 1e-9, which is below 1e-8, so nothing is drawn. When x0 <=
                // 0 the absolute width is compared.
                double x0 = CoordinatesMapping.XAxisMapping.ActualLogicalMinValue;
                double x1 = CoordinatesMapping.XAxisMapping.ActualLogicalMaxValue;
                double dx = x1 - x0;
                if (dx <= 0)
                    return;
                if (x0 > 0)
                    dx /= x0;
                if (dx < 0.00000001) // if we have a range with 8 digit precision we can consider the range as empty
                    return;
            }

            // NOTE: The following function sets the colors in the palette to the number of simpleSeries inside the current series
            // and sets the palette in action. If there would be in the future series made up of different number of simple series
            // this function must be removed from here and set the palette in every of the children series according
            // to the number of simple sereis that series has.
            Chart.ChartPalette.NumberOfColors = GetTotalNumberOfSimpleSeries(this);

            // The pie radius reduction has to be final before BuildChartVisual lays out the chart.
            UpdatePiePointAnnotationAreaRange();
            BuildChartVisual();
            // All six layers are emptied so elements from the previous build don't accumulate.
            shadowCanvas.Children.Clear();
            backHighlightCanvas.Children.Clear();
            mainCanvas.Children.Clear();
            customDrawingCanvas.Children.Clear();
            annotationCanvas.Children.Clear();
            highlightCanvas.Children.Clear();

            // Only visualRoot, mainCanvas, shadowCanvas and annotationCanvas are given the plot
            // size here.
            double w = CoordinatesMapping.Width;
            double h = CoordinatesMapping.Height;

            visualRoot.Width = w;
            visualRoot.Height = h;

            mainCanvas.Width = w;
            mainCanvas.Height = h;
            shadowCanvas.Width = w;
            shadowCanvas.Height = h;
            annotationCanvas.Width = w;
            annotationCanvas.Height = h;
            // Series content goes into mainCanvas. In the unordered case annotations are then
            // gathered into their own layer.
            PopulateMainVisual(mainCanvas);

            // legacy code - BEGIN
            if (!ToRenderSeriesInSpecifiedOrder)
                PopulateCanvasByVisualName("Annotation", annotationCanvas);
            // legacy code - END            

            if (EnableShadows && !Chart.InternalIs3D) // shadows experimental, not ready for prime time

                mainCanvas.Effect = Chart.ShadowEffect;
            else
                mainCanvas.Effect = null;

            // After the rebuild the visuals dictionary holds the single entry "MainVisual".
            visuals.Clear();
            visuals.Add("MainVisual", visualRoot);
            // Custom drawing is tied to the first simple series found in this group.
            customDrawingCanvas.ReferentSeries = GetFirstSeries(this);
            shadowCanvas.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Measures how far the data point annotations extend past the pie label target range on
        /// each side and keeps the largest overshoot. The radius reduction only grows. Example:
        /// reduction 10, target X0 = 50 and annotations X0 = 30 give an overshoot of 20, which
        /// exceeds 10, so the reduction becomes 25.
        /// </summary>
        private void UpdatePiePointAnnotationAreaRange()
        {
            if (Chart is PieChart)
            {
            double annotationMargin = CoordinatesMapping.PieRadiusReduction;
            annotationMargin = Math.Max(annotationMargin, CoordinatesMapping.PieLabelTargetRangeX0 - DataPointAnnotationsX0);
            annotationMargin = Math.Max(annotationMargin, DataPointAnnotationsX1 - CoordinatesMapping.PieLabelTargetRangeX1);
            annotationMargin = Math.Max(annotationMargin, CoordinatesMapping.PieLabelTargetRangeY0 - DataPointAnnotationsY0);
            annotationMargin = Math.Max(annotationMargin, DataPointAnnotationsY1 - CoordinatesMapping.PieLabelTargetRangeY1);
            if(annotationMargin > CoordinatesMapping.PieRadiusReduction)
                CoordinatesMapping.PieRadiusReduction = annotationMargin +5;
        }
        }

        internal double ShadowOffsetX { get; set; }
        internal double ShadowOffsetY { get; set; }
        internal double ShadowStrength { get; set; }
        internal bool EnableShadows { get; set; }

        /// <summary>
        /// The layer that PopulateMainVisual fills and that receives the shadow effect.
        /// </summary>
        internal Canvas CenterCanvas
        {
            get { return mainCanvas; }
        }
        internal Canvas HighlightCanvas
        {
            get { return highlightCanvas; }
        }
        internal Canvas BackHighlightCanvas
        {
            get { return backHighlightCanvas; }
        }        

        internal Canvas DataPointAnnotationCanvas
        {
            get { return annotationCanvas; }
        }

        internal CustomDrawingCanvas CustomDrawingCanvas
        {
            get { return customDrawingCanvas; }
        }

        internal Canvas ShadowCanvas
        {
            get {return shadowCanvas;}
        }
        

         /// <summary>
         /// Logical bounds of the band currently drawn. NaN means none, and since NaN never
         /// compares equal, the first call always draws.
         /// </summary>
         private double highlightedCoordinate0 = double.NaN;
         private double highlightedCoordinate1 = double.NaN;
        /// <summary>
        /// A single non-null coordinate is used for both ends. When both are null the highlight
        /// layers are cleared and the cache reset.
        /// </summary>
        internal void HighlightXYChartRange(AxisCoordinatesMapping axisMapping, object coordinate0, object coordinate1)
        {
            if (coordinate0 == null)
                coordinate0 = coordinate1;
            if (coordinate1 == null)
                coordinate1 = coordinate0;
            if (coordinate0 == null)
            {
                highlightCanvas.Children.Clear();
                backHighlightCanvas.Children.Clear();
                highlightedCoordinate0 = double.NaN;
                highlightedCoordinate1 = double.NaN;
                return;
            }

            ChartCoordinatesMapping ccm = OwningChart.CoordinatesMapping;
            // The band spans the full logical extent of the orthogonal axis, so it crosses the
            // whole plot.
            AxisCoordinatesMapping orthogonalAxis = (axisMapping.IsXAxis) ? ccm.YAxisMapping : ccm.XAxisMapping;           
      
            double min = orthogonalAxis.ActualLogicalMinValue;
            double max = orthogonalAxis.ActualLogicalMaxValue;

            // Taking the minimum of LogicalMin and the maximum of LogicalMax makes the band cover
            // both coordinates in either order.
            double logical0 = Math.Min(axisMapping.Dimension.LogicalMin(coordinate0), axisMapping.Dimension.LogicalMin(coordinate1));
            double logical1 = Math.Max(axisMapping.Dimension.LogicalMax(coordinate0), axisMapping.Dimension.LogicalMax(coordinate1));

            // An identical band is already shown, so no new template elements are created.
            if ((logical0 == highlightedCoordinate0) && (logical1 == highlightedCoordinate1))
                return;
            
            highlightedCoordinate0 = logical0;
            highlightedCoordinate1 = logical1;
            highlightCanvas.Children.Clear();
            backHighlightCanvas.Children.Clear();

            // p0 and p1 lie at the chart's full depth, and p0b and p1b at depth zero. Example: on
            // the X axis with logical 2 to 4, p0b maps (2, Ymin, 0) and p1b maps (4, Ymax, 0).
            Point p0, p1, p0b, p1b;
            if (axisMapping.IsXAxis)
            {
                p0 = ccm.Logical2Device(logical0, min, ccm.Depth);
                p1 = ccm.Logical2Device(logical1, max, ccm.Depth);
                p0b = ccm.Logical2Device(logical0, min, 0);
                p1b = ccm.Logical2Device(logical1, max, 0);
            }
            else
            {
                p0 = ccm.Logical2Device(min, logical0, ccm.Depth);
                p1 = ccm.Logical2Device(max, logical1, ccm.Depth);
                p0b = ccm.Logical2Device(min, logical0, 0);
                p1b = ccm.Logical2Device(max, logical1, 0);
            }
            // In 3D a second rectangle at the back plane goes into backHighlightCanvas, behind the
            // series; the front one goes into the top layer.
            if (ccm.Is3D)
            {
                // LoadContent creates a fresh element on each call, and the template's root must
                // be a FrameworkElement for the sizing below.
                FrameworkElement square2 = Chart.ActualHighlightTemplate.LoadContent() as FrameworkElement;                         
                square2.Width = Math.Abs(p0.X - p1.X);
                square2.Height = Math.Abs(p0.Y - p1.Y);
                square2.SetValue(Canvas.LeftProperty, Math.Min(p0.X, p1.X));
                square2.SetValue(Canvas.TopProperty, Math.Min(p0.Y, p1.Y));
                backHighlightCanvas.Children.Add(square2);
            }            

            FrameworkElement square = Chart.ActualHighlightTemplate.LoadContent() as FrameworkElement;

            square.Width = Math.Abs(p0b.X - p1b.X);
            square.Height = Math.Abs(p0b.Y - p1b.Y);
            square.SetValue(Canvas.LeftProperty, Math.Min(p0b.X, p1b.X));
            square.SetValue(Canvas.TopProperty, Math.Min(p0b.Y, p1b.Y));
            highlightCanvas.Children.Add(square);
        }
              

        /// <summary>
        /// Resets the registered Y values of visible series, then recomputes the ranges into the
        /// axis mappings. The out values are not used here.
        /// </summary>
        internal void UpdateVisibleYRange()
        {
            InitializeVisibleAndComputedYRange(this);

            object dX0, dX1, dY0, dY1;
            ComputeYRangesAndAssignToAxisMappings(out dX0, out dY0, out dX1, out dY1);
        }

        /// <summary>
        /// Recurses only through series whose VisibleShadowProperty is true, so hidden subtrees
        /// keep their registered values. Each SeriesBase here must be either a Series or a
        /// CompositeSeries.
        /// </summary>
        private void InitializeVisibleAndComputedYRange(SeriesBase sb)
        {
            if (sb.VisibleShadowProperty)
            {
                Series s = sb as Series;
                if (s != null)
                {
                    // Outside XY charts the X mapping re-registers its global min and max.
                    if (!(Chart is XYChart))
                    {
                        AxisCoordinatesMapping X = s.XAxisMapping;                        
                        X.RegisterValue(X.RegisteredGlobalMinValue, true);
                        X.RegisterValue(X.RegisteredGlobalMaxValue, true);
                    }
                    AxisCoordinatesMapping Y = s.YAxisMapping;                                        
                    Y.InitializeRegisteredValues(true);
                    // Clearing the computed bounds makes the next range computation start from the
                    // re-initialized registered values.
                    Y.ComputedMinValue = null;
                    Y.ComputedMaxValue = null;               
                }
                else
                {
                    CompositeSeries cs = sb as CompositeSeries;
                    foreach (SeriesBase sb2 in cs.SubSeries )
                    {
                        InitializeVisibleAndComputedYRange(sb2);
                    }
                }
            }
        }

        /// <summary>
        /// Pie charts color each data point, other charts each simple series. Example: three line
        /// series give 3, and one pie series with 5 points gives 5. No simple series gives 0.
        /// </summary>
        internal int GetNumberOfColors()
        {
            Collection<Series> simpleSeriesCollection = new Collection<Series>();
            AddSimpleSeriesToCollection(simpleSeriesCollection);
            if (simpleSeriesCollection.Count == 0)
                return 0;
            if ((Chart is PieChart) || (simpleSeriesCollection[0] is PieSeries))
                return simpleSeriesCollection[0].DataPoints.Count;
            else
                return simpleSeriesCollection.Count;
        }
    }

    /// <summary>
    /// Maps names to data point contexts and exposes them to the calculation engine via
    /// IPropertyProvider.
    /// </summary>
    public class SeriesCrossSectionContext : Dictionary<string, DataPointContext>, ComponentArt.Silverlight.DataVisualization.CalcEngine.IPropertyProvider
    {
        /// <summary>
        /// A missing name yields null rather than an exception, but a null name throws, as
        /// Dictionary keys cannot be null.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            DataPointContext outCxt = null;
            if (this.TryGetValue(propertyName, out outCxt))
            {
                return outCxt;
            }
            else {
                return null;
            }
            
        }
    }
}
