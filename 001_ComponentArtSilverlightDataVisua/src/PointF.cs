/*
 * A single-precision point that can be converted from a double-precision Point and can measure the
 * straight-line distance to another point.
 */
using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A point in single precision.
    /// </summary>
    internal struct PointF
    {
        #region Constructors

        internal PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// The doubles are narrowed to float, so large or very fine coordinates lose digits.
        /// </summary>
        internal PointF(double x, double y)
            : this((float)x, (float)y)
        {
        }

        #endregion

        #region Fields

        public float X;
        public float Y;

        #endregion

        #region Methods

        internal float Distance(PointF other)
        {
            // Euclidean distance, summed in float before the square root; for example, (0,0) to
            // (3,4) gives 5.
            return (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }

        #endregion

        #region Operators

        public static explicit operator PointF(Point point)
        {
            return new PointF(point.X, point.Y);
        }

        #endregion
    }
}
