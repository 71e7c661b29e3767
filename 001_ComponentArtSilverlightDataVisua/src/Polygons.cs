using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A closed polygon in device coordinates.
    /// </summary>
    internal class SinglePolygon : List<Point>
    {
        /// <summary>
        /// An ellipse of the given size around the given centre, as a polygon of
        /// as many corners as Utils.NumberOfApproximationPoints gives for it.
        /// </summary>
        internal static SinglePolygon CreateEllipse(double centerX, double centerY, double width, double height)
        {
            SinglePolygon polygon = new SinglePolygon();
            int count = Math.Max(8, Utils.NumberOfApproximationPoints(Math.Max(width, height) * 0.5, 360));
            for (int i = 0; i < count; i++)
            {
                double angle = 2 * Math.PI * i / count;
                polygon.Add(new Point(centerX + width * 0.5 * Math.Cos(angle), centerY + height * 0.5 * Math.Sin(angle)));
            }
            return polygon;
        }

        /// <summary>
        /// Whether the point lies inside, by the even-odd rule.
        /// </summary>
        internal bool Contains(Point point)
        {
            bool inside = false;
            for (int i = 0, j = Count - 1; i < Count; j = i++)
            {
                if ((this[i].Y > point.Y) != (this[j].Y > point.Y) &&
                    point.X < (this[j].X - this[i].X) * (point.Y - this[i].Y) / (this[j].Y - this[i].Y) + this[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>
    /// A shape made of polygons: the area a data point takes on the device.
    /// </summary>
    internal class MultiPolygon : List<SinglePolygon>
    {
        internal MultiPolygon()
        {
        }

        internal MultiPolygon(SinglePolygon polygon)
        {
            Add(polygon);
        }

        internal bool Contains(Point point)
        {
            return Exists(polygon => polygon.Contains(point));
        }

        internal PathGeometry GetGeometry()
        {
            PathGeometry geometry = new PathGeometry() { FillRule = FillRule.EvenOdd };
            foreach (SinglePolygon polygon in this)
            {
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
    }
}
