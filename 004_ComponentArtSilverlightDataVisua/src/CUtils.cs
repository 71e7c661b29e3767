using System;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Provides utilities.
    /// </summary>
    internal static class CUtils
    {
        /// <summary>
        /// Represents 2 x Pi.
        /// </summary>
        const double TwoPi = 2 * Math.PI;

        #region Gauges
        /// <summary>
        /// Calculates the value ratio between the minimum to the maximum
        /// in comparison to the value, optionally relative to a logarithmic
        /// scale.
        /// </summary>
        /// <param name="minimum">The minimum value.</param>
        /// <param name="maximum">The maximum value.</param>
        /// <param name="value">The value.</param>
        /// <param name="isLogarithmic">Specifies whether the value is rendered
        /// by taking the logarithm of the value first, using logBase as the base.</param>
        /// <param name="logBase">The logarithmic base that is used if isLogarithmic is true.</param>
        /// <returns>The ratio representing the relation
        /// between the minimum, maximum, and value, relative to the logarithmic scale
        /// if isLogarithmic is true.</returns>
        public static double CalculateValueRatio(double minimum, double maximum, double value, 
            bool isLogarithmic, double logBase)
        {
            if (isLogarithmic)
            {
                // Values below 1 are clamped to 1 so the logarithm is never negative infinity or
                // NaN; with base 10, min 1, max 1000 and value 10, the ratio is 1/3.
                value = Math.Log(Math.Max(1, value), logBase);
                minimum = Math.Log(Math.Max(1, minimum), logBase);
                maximum = Math.Log(Math.Max(1, maximum), logBase);
            }

            // An empty or inverted range, or NaN, yields 0 instead of dividing by zero.
            if (!(minimum < maximum)) 
                return 0d;
            // The result is not clamped; a value outside the range gives a ratio below 0 or above
            // 1.
            return (value - minimum) / (maximum - minimum);
        }

        /// <summary>
        /// Calculates the angle corresponding to the specified value ratio.
        /// </summary>
        /// <param name="valueRatio">The value ratio.</param>
        /// <returns>The angle.</returns>
        public static double CalculateAngle(double valueRatio, double startAngle, double rotationAngle)
        {
            // A zero ratio or zero rotation returns the start angle exactly, avoiding
            // floating-point drift at the origin.
            if (valueRatio == 0 || rotationAngle == 0) { return startAngle; }
            return startAngle + rotationAngle * valueRatio;
        }

        /// <summary>
        /// Normalizes the angle. Angles are normalized to an angle between
        /// 0 and <see cref="TwoPi"/>.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <returns>The normalized angle.</returns>
        private static double NormalizeAngle(double angle)
        {
            // The loop lifts negative angles first because % keeps the sign of the dividend in C#.
            while (angle < 0) { angle += TwoPi; }
            return angle % TwoPi;
        }
        #endregion

        #region Angles
        /// <summary>
        /// Converts radians to degrees.
        /// </summary>
        /// <param name="radians">The radians.</param>
        /// <returns>The degrees.</returns>
        public static double Degrees(double radians)
        {
            return radians * 180d / Math.PI;
        }

        /// <summary>
        /// Converts degrees to radians.
        /// </summary>
        /// <param name="degrees">The degrees.</param>
        /// <returns>The radians.</returns>
        public static double Radians(double degrees)
        {
            return degrees * Math.PI / 180d;
        }
        #endregion
    }
}
