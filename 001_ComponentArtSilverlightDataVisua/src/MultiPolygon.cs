/*
 * A list of polygons standing for the area a data point takes on the device. Contains hit-tests a
 * point against each polygon. GetGeometry turns all the polygons into one path geometry, which
 * ToPath wraps for drawing outlines.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A shape made of polygons: the area a data point takes on the device.
    /// </summary>
    internal class MultiPolygon : List<SinglePolygon>
    {
        #region Constructors

        internal MultiPolygon()
        {
        }

        internal MultiPolygon(SinglePolygon polygon)
        {
            Add(polygon);
        }

        #endregion

        #region Internal methods

        internal bool Contains(Point point)
        {
            // A point inside any one polygon counts, and an empty list contains no point.
            return Exists(polygon => polygon.Contains(point));
        }

        internal PathGeometry GetGeometry()
        {
            // EvenOdd fill cancels overlapping regions, so a polygon lying inside another draws as
            // a hole.
            PathGeometry geometry = new PathGeometry() { FillRule = FillRule.EvenOdd };
            foreach (SinglePolygon polygon in this)
            {
                // An empty polygon adds no figure, because a figure needs a first point to start
                // from.
                if (polygon.Count == 0)
                    continue;
                PathFigure figure = new PathFigure() { StartPoint = polygon[0], IsClosed = true };
                for (int i = 1; i < polygon.Count; i++)
                    figure.Segments.Add(new LineSegment() { Point = polygon[i] });
                geometry.Figures.Add(figure);
            }
            return geometry;
        }

        internal Path ToPath()
        {
            return new Path() { Data = GetGeometry() };
        }

        #endregion
    }
}
