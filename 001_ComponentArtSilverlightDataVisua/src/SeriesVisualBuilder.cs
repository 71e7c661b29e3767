/*
 * Turns a series into a ChartVisual keyed by name. Each point in the visible index range builds
 * its own visual, which is stored as "DataPoint" followed by the point's index. Line and area
 * series then get one extra panel. The Y1 values of the points that are not missing become a
 * polyline, and for an area their Y0 values, in reverse order, close a polygon. Logical2Device
 * places every vertex and switches to the radar mapping when the coordinate system is a radar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Builds the visual of a series: the visual of each visible point and, for line and area
    /// series, the series' own "Main" panel, which holds the polygon at child 0, the markers at
    /// child 1 and the series line at child 2, with the area's "AreaWall" beside it.
    /// </summary>
    internal class SeriesVisualBuilder
    {
        private readonly Series series;

        private SeriesVisualBuilder(Series series)
        {
            this.series = series;
        }

        internal static SeriesVisualBuilder GetBuilder(Series series)
        {
            return new SeriesVisualBuilder(series);
        }

        internal ChartVisual BuildVisual()
        {
            ChartVisual chartVisual = new ChartVisual();
            ChartKind kind = series.ActualChartKind;
            bool isLine = kind == ChartKind.Line;
            bool isArea = kind == ChartKind.Area || kind == ChartKind.Area2D;

            // Both bounds are inclusive, and the Count check stops an Ix1Visible past the end from
            // indexing out of range; for example, 2 to 9 with 5 points visits 2, 3 and 4.
            for (int i = series.Ix0Visible; i <= series.Ix1Visible && i < series.DataPoints.Count; i++)
            {
                DataPoint dataPoint = series.DataPoints[i];
                dataPoint.BuildVisual();
                if (dataPoint.ObjectModelNode.Visual != null)
                    chartVisual.Add("DataPoint" + i, dataPoint.ObjectModelNode.Visual);
            }

            if (isLine || isArea)
            {
                Canvas main = new Canvas();
                Canvas polygonCanvas = new Canvas();
                Canvas markerCanvas = new Canvas();
                Canvas seriesLineCanvas = new Canvas();
                main.Children.Add(polygonCanvas);
                main.Children.Add(markerCanvas);
                main.Children.Add(seriesLineCanvas);

                PointCollection values = new PointCollection();
                PointCollection baseLine = new PointCollection();
                for (int i = series.Ix0Visible; i <= series.Ix1Visible && i < series.DataPoints.Count; i++)
                {
                    DataPoint dataPoint = series.DataPoints[i];
                    // A missing point is skipped entirely, so the line and the polygon join its
                    // neighbours directly and it gets no marker.
                    if (dataPoint.State == DataPointState.Missing)
                        continue;
                    values.Add(Logical2Device(dataPoint.XLogical, dataPoint.Y1Logical));
                    // Inserting at 0 reverses the base line, so when it is appended after the
                    // values the outline walks back and closes without crossing itself; points at
                    // X 1, 2 and 3 give Y1(1), Y1(2), Y1(3), Y0(3), Y0(2), Y0(1).
                    baseLine.Insert(0, Logical2Device(dataPoint.XLogical, dataPoint.Y0Logical));
                    if (dataPoint.ActualMarkerVisible)
                        markerCanvas.Children.Add(new DataPointMarkerVisualBuilder(dataPoint).BuildMarker());
                }

                Brush lineBrush = new SolidColorBrush(series.ActualLineColor);
                Polyline line = new Polyline()
                {
                    Points = values,
                    Stroke = lineBrush,
                    StrokeThickness = series.ActualLineThickness,
                    StrokeDashArray = series.ActualLineStrokeDashArray
                };
                if (isArea)
                {
                    // Copying into a new collection keeps the polyline's own points free of the
                    // base line.
                    PointCollection outline = new PointCollection(values);
                    foreach (Point point in baseLine)
                        outline.Add(point);
                    polygonCanvas.Children.Add(new Polygon() { Points = outline, Fill = series.SeriesBrush() });
                    seriesLineCanvas.Children.Add(line);
                    chartVisual["AreaWall"] = new Canvas();
                }
                else
                {
                    // A line series puts its polyline in the polygon slot, child 0, and leaves the
                    // series line slot empty.
                    polygonCanvas.Children.Add(line);
                }
                chartVisual["Main"] = main;
            }
            return chartVisual;
        }

        /// <summary>
        /// The device point of the logical values; on a radar chart it lies round the centre, as
        /// DataPointMarkerVisualBuilder places the markers.
        /// </summary>
        private Point Logical2Device(double logicalX, double logicalY)
        {
            ChartCoordinatesMapping mapping = series.CoordinateSystem;
            if (!mapping.IsRadar)
                return mapping.Logical2Device(logicalX, logicalY, series.Z0);
            Point point = mapping.Logical2Radar(logicalX, logicalY);
            // The radar point's Y is flipped against the mapping's height; for example, a Y of 30
            // on a height of 200 becomes 170.
            return new Point(point.X, mapping.Height - point.Y);
        }
    }
}
