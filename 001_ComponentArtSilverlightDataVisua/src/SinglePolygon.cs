using System;
using System.Collections.Generic;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A closed polygon in device coordinates.
    /// </summary>
    internal class SinglePolygon : List<Point>
    {
        #region Static factory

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

        #endregion

        #region Internal methods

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

        #endregion
    }
}
