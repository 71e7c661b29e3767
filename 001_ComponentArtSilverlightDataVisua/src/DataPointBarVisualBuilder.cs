namespace ComponentArt.Silverlight.DataVisualization.Charting {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the visual builder for the Bar chart type.
    /// </summary>
    internal class DataPointBarVisualBuilder : DataPointVisualBuilder {
        #region Constructors
        /// <summary>
        /// Initializes an instance of <see cref="DataPointBarVisualBuilder"/>.
        /// </summary>
        /// <param name="dataPoint">The data point represented by this visual builder.</param>
        internal DataPointBarVisualBuilder(DataPoint dataPoint) : base(dataPoint) {}
        #endregion
        #region Internal Overriden Methods
        /// <summary>
        /// Builds the visual.
        /// </summary>
        /// <param name="cv">The visual to build on.</param>
        /// <returns>The visual built.</returns>
        internal override ChartVisual BuildVisual(ChartVisual cv) {
            // Missing values produce no visual at all, so callers must accept a null result.
            if (this.DataPoint.State == DataPointState.Missing) return null;
            return base.BuildVisual(cv);
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Gets the device space rectangle for the data point.
        /// </summary>
        /// <returns>The device space rectangle for the data point.</returns>
        internal Rect DeviceRect() {
            // A missing value has no area; callers get Rect.Empty rather than a zero-size
            // rectangle at the origin.
            if (this.DataPoint.State == DataPointState.Missing) return Rect.Empty;
            PrepareForBuilding();
            ChartCoordinatesMapping mapping = CoordinateSystem;
            double y0 = DataPoint.Y0Target;
            double y1 = DataPoint.Y1Target;
            // Clamping to [0, TargetLength] keeps a bar that runs past the axis range from
            // extending outside the plot area.
            y0 = Math.Max(0, Math.Min(y0, mapping.YAxisMapping.TargetLength));
            y1 = Math.Max(0, Math.Min(y1, mapping.YAxisMapping.TargetLength));
            Point P0 = mapping.Target2Device(DataPoint.X0Target, y0, Series.Z0);
            Point P1 = mapping.Target2Device(DataPoint.X1Target, y1, Series.Z0);
            // Min/max normalise the corners, because reversed axes or negative values can map P0
            // below or right of P1.
            double X0 = Math.Min(P0.X, P1.X);
            double Y0 = Math.Min(P0.Y, P1.Y);
            double X1 = Math.Max(P0.X, P1.X);
            double Y1 = Math.Max(P0.Y, P1.Y);
            // Rounding to whole device pixels keeps bar edges sharp; a bar from 10.4 to 20.6
            // becomes 10 to 21.
            X0 = Math.Round(X0);
            X1 = Math.Round(X1);
            Y0 = Math.Round(Y0);
            Y1 = Math.Round(Y1);
            return new Rect(X0, Y0, X1 - X0, Y1 - Y0);
        }
        #endregion
        #region Internal Overriden Methods
        /// <summary>
        /// Performs a hit test on the data point.
        /// </summary>
        /// <returns>The hit test polygon.</returns>
        internal override MultiPolygon HitTestPolygon() {
            // An empty polygon means a missing point can never be hit.
            if (this.DataPoint.State == DataPointState.Missing) return new MultiPolygon();
            PrepareForBuilding();
            SinglePolygon sp = new SinglePolygon();
            double z0 = Series.Z0;
            double z1 = Series.Z1;
            ChartCoordinatesMapping mapping = CoordinateSystem;
            // The four corners go around the bar in order, so the polygon does not cross itself;
            // unlike DeviceRect, the Y values are not clamped here.
            Point P0 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y0Target, z0);
            Point P1 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y1Target, z0);
            Point P2 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y1Target, z0);
            Point P3 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y0Target, z0);
            sp.Add(P0); sp.Add(P1); sp.Add(P2); sp.Add(P3);
            return new MultiPolygon(sp);
        }
        /// <summary>
        /// Converts a relative position in the data point into a device point.
        /// </summary>
        /// <param name="xRelative">The relative position on the X axis.</param>
        /// <param name="yRelative">The relative position on the Y axis.</param>
        /// <param name="zTarget">The Z coordinate in target space.</param>
        /// <returns>The device point.</returns>
        internal override Point Relative2Device(double xRelative, double yRelative, double zTarget) {
            Point point = Relative2Target(xRelative, yRelative);
            return Series.CoordinateSystem.Target2Device(point.X,point.Y,zTarget);
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Converts a relative position in the data point into a target point.
        /// </summary>
        /// <param name="xRelative">The relative position on the X axis.</param>
        /// <param name="yRelative">The relative position on the Y axis.</param>
        /// <returns>The target point.</returns>
        internal Point Relative2Target(double xRelative, double yRelative) {
            // Linear interpolation between the two edges: 0 gives X0Target, 1 gives X1Target, 0.5
            // gives the midpoint.
            double xTarget = xRelative * DataPoint.X1Target + (1 - xRelative) * DataPoint.X0Target;
            double yTarget = yRelative * DataPoint.Y1Target + (1 - yRelative) * DataPoint.Y0Target;
            return new Point(xTarget, yTarget);
        }
        #endregion
    }
}
