using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The perspective of a 3D chart: a point raised by z moves away from the vanishing point,
    /// which lies below the base, so a raised edge shows above it.
    /// </summary>
    internal class PerspectiveMapping
    {
        #region Fields

        private double width;
        private double height;
        private readonly double depthRatio;
        private readonly double vanishX;
        private readonly double vanishY;

        #endregion

        #region Constructor

        /// <param name="depthRatio">How far from the vanishing point the full depth goes.</param>
        /// <param name="vanishX">The vanishing point's X, as a fraction of the width.</param>
        /// <param name="vanishY">The vanishing point's Y, as a fraction of the height.</param>
        internal PerspectiveMapping(double width, double height, double depthRatio, double vanishX, double vanishY)
        {
            this.depthRatio = depthRatio;
            this.vanishX = vanishX;
            this.vanishY = vanishY;
            UpdateMapping(width, height);
        }

        #endregion

        #region Internal methods

        internal void UpdateMapping(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        internal Point MapPerspective(double x, double y, double z)
        {
            double depth = Math.Max(width, height);
            double t = depth > 0 ? depthRatio * z / (depth + z) : 0;
            return new Point(x - (vanishX * width - x) * t, y - (vanishY * height - y) * t);
        }

        #endregion
    }
}
