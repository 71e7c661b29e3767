using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Builds the visual of one data point: its main shape, drawn by the derived builder of the
    /// series' chart kind, and its annotations.
    /// </summary>
    internal class DataPointVisualBuilder
    {
        protected ChartVisual chartVisual;
        protected Canvas mainCanvas;

        internal DataPointVisualBuilder(DataPoint dataPoint)
        {
            DataPoint = dataPoint;
        }

        internal DataPoint DataPoint { get; private set; }

        internal Series Series
        {
            get { return DataPoint.Series; }
        }

        internal ChartCoordinatesMapping CoordinateSystem
        {
            get { return Series.CoordinateSystem; }
        }

        /// <summary>
        /// Returns the builder of the point's chart kind.
        /// </summary>
        internal static DataPointVisualBuilder GetBuilder(DataPoint dataPoint)
        {
            switch (dataPoint.Series.ActualChartKind)
            {
                case ChartKind.Block:
                case ChartKind.RoundedBlock:
                    return new DataPointBlockVisualBuilder(dataPoint);
                case ChartKind.Rectangle:
                    return new DataPointRectangleVisualBuilder(dataPoint);
                case ChartKind.Cylinder:
                    return new DataPointCylinderVisualBuilder(dataPoint);
                case ChartKind.Line:
                    return new DataPointLineVisualBuilder(dataPoint);
                case ChartKind.Area:
                case ChartKind.Area2D:
                    return new DataPointAreaVisualBuilder(dataPoint);
                case ChartKind.Marker:
                case ChartKind.Bubble:
                    return new DataPointMarkerVisualBuilder(dataPoint);
                case ChartKind.Candlestick:
                    return new DataPointCandlestickVisualBuilder(dataPoint);
                case ChartKind.OpenHighLowClose:
                    return new DataPointOpenHighLowCloseVisualBuilder(dataPoint);
                case ChartKind.Pie:
                case ChartKind.Donut:
                    return new DataPointDonut3DVisualBuilder(dataPoint);
                case ChartKind.Pie2D:
                case ChartKind.Donut2D:
                    return new DataPointDonut2DVisualBuilder(dataPoint);
                default:
                    return new DataPointRectangleVisualBuilder(dataPoint);
            }
        }

        /// <summary>
        /// Whether this builder still draws the point, that is, the point's chart kind has not
        /// changed since.
        /// </summary>
        internal bool CanBuild(DataPoint dataPoint)
        {
            return dataPoint == DataPoint && GetBuilder(dataPoint).GetType() == GetType();
        }

        /// <summary>
        /// Computes the point's logical and target coordinates, which the builder reads.
        /// </summary>
        internal virtual void PrepareForBuilding()
        {
            DataPoint.PrepareForRendering();
        }

        /// <summary>
        /// Builds the point's visual into a new one, which the caller puts in place of the given
        /// one: "Main" holds its shape and "Annotation" its annotations.
        /// </summary>
        internal virtual ChartVisual BuildVisual(ChartVisual cv)
        {
            chartVisual = new ChartVisual();
            mainCanvas = cv == null ? null : cv["Main"] as Canvas;
            PrepareForBuilding();
            BuildOverlays();
            BuildMainVisual();
            BuildAnnotationVisual();
            return chartVisual;
        }

        internal virtual void BuildMainVisual()
        {
        }

        /// <summary>
        /// Makes the element the point's main visual; a panel also takes the overlays built for
        /// it.
        /// </summary>
        protected void SetMainVisual(FrameworkElement visual)
        {
            Panel panel = visual as Panel;
            if (panel != null && overlayVisuals != null)
            {
                foreach (FrameworkElement overlay in overlayVisuals)
                    panel.Children.Add(overlay);
            }
            overlayVisuals = null;
            chartVisual["Main"] = visual;
        }

        private System.Collections.Generic.List<FrameworkElement> overlayVisuals;

        /// <summary>
        /// Builds the series' overlays over the point's clip area, for the main visual to take.
        /// </summary>
        protected void BuildOverlays()
        {
            Geometry area = GetClipArea();
            overlayVisuals = new System.Collections.Generic.List<FrameworkElement>();
            if (area == null)
                return;
            foreach (Overlay overlay in Series.ActualOverlays)
                overlayVisuals.Add(overlay.CreateVisual(area));
        }

        /// <summary>
        /// Places each annotation's template at its point on the data point.
        /// </summary>
        private void BuildAnnotationVisual()
        {
            DataPointAnnotationCollection annotations = DataPoint.GetAnnotations();
            if (annotations == null || annotations.Count == 0)
            {
                chartVisual.Remove("Annotation");
                return;
            }
            Canvas canvas = new Canvas();
            foreach (DataPointAnnotation annotation in annotations)
            {
                if (annotation.Template == null)
                    continue;
                FrameworkElement element = annotation.Template.LoadContent() as FrameworkElement;
                if (element == null)
                    continue;
                element.DataContext = new DataPointContext(DataPoint);
                Point position = Relative2Device(annotation.RelativeX, annotation.RelativeY, Series.Z0);
                element.SetValue(Canvas.LeftProperty, position.X);
                element.SetValue(Canvas.TopProperty, position.Y);
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Series.NotifyOnAnnotationTargetRange(position.X, position.Y, position.X + element.DesiredSize.Width, position.Y + element.DesiredSize.Height);
                canvas.Children.Add(element);
            }
            chartVisual["Annotation"] = canvas;
        }

        /// <summary>
        /// The device point at the given fractions of the point's width and height.
        /// </summary>
        internal virtual Point Relative2Device(double xRelative, double yRelative, double z)
        {
            double x = xRelative * DataPoint.X1Logical + (1 - xRelative) * DataPoint.X0Logical;
            double y = yRelative * DataPoint.Y1Logical + (1 - yRelative) * DataPoint.Y0Logical;
            return CoordinateSystem.Logical2Device(x, y, z);
        }

        /// <summary>
        /// The area the point takes on the device, for hit testing.
        /// </summary>
        internal virtual MultiPolygon HitTestPolygon()
        {
            return new MultiPolygon();
        }

        internal bool IsAt(Point position)
        {
            return HitTestPolygon().Contains(position);
        }

        internal virtual Geometry GetClipArea()
        {
            return null;
        }

        /// <summary>
        /// The outline of the point's area.
        /// </summary>
        internal virtual Shape GetBoundaryShape()
        {
            return HitTestPolygon().ToPath();
        }

        /// <summary>
        /// The outline that marks the point when it is selected.
        /// </summary>
        internal Shape SelectedBoundaryShape()
        {
            Shape shape = GetBoundaryShape();
            shape.Stroke = new SolidColorBrush(Colors.Black);
            shape.StrokeThickness = 1;
            shape.StrokeDashArray = new DoubleCollection() { 2, 2 };
            shape.IsHitTestVisible = false;
            return shape;
        }
    }
}
