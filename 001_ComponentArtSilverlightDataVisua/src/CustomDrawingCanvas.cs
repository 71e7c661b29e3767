using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A <see cref="Canvas"/> on which the chart can draw inside without clipping.
    /// </summary>
    public class CustomDrawingCanvas : Canvas
    {
        private ChartCoordinatesMapping coordinateSystem;

        internal CustomDrawingCanvas(ChartCoordinatesMapping coordinateSystem)
        {
            this.coordinateSystem = coordinateSystem;
        }

        /// <summary>
        /// Returns a <see cref="System.Windows.Rect"/> providing the location, within the canvas, of
        /// a bar representing a <see cref="DataPoint"/> in the context of a <see cref="StackedBarSeries"/>
        /// </summary>
        /// <param name="dataPoint">The <see cref="DataPoint"/> to locate</param>
        /// <returns>A <see cref="System.Windows.Rect"/> representing the dimension and location of the bar representing
        /// the data point</returns>
        public System.Windows.Rect BarRect(DataPoint dataPoint)
        {
            DataPointBarVisualBuilder barBuilder = dataPoint.Builder as DataPointBarVisualBuilder;
            if (barBuilder == null)
                return System.Windows.Rect.Empty;
            return barBuilder.DeviceRect();
        }

        /// <summary>
        /// Returns the (x,y) position from the specified logical coordinates, and
        /// take project the position in z using <paramref name="series"/>.
        /// </summary>
        /// <param name="xCoordinate">The X-coordinate value.</param>
        /// <param name="yCoordinate">The Y-coordinate value.</param>
        /// <param name="series">The series object, whose YAxis is used to project from Y value to the canvas</param>
        /// <returns>A <see cref="System.Windows.Point"/> giving the location of the logical coordiantes, within the 
        /// canvas</returns>
        public System.Windows.Point Data2Canvas(object xCoordinate, object yCoordinate, SeriesBase series)
        {
            if (series != null)
            {
                // Changes the shared mapping's Y axis and leaves it changed, so later conversions
                // use this series' axis until another series is passed.
                coordinateSystem.YAxisMapping = series.ActualYAxis.AxisMapping;
            }
            // With no series, no z projection is applied.
            return coordinateSystem.Data2Device(xCoordinate, yCoordinate, series != null ? series.Z0 : 0);
        }

        /// <summary>
        /// Returns the (x,y) position from the specified logical coordinates
        /// </summary>
        /// <param name="xCoordinate">The X-coordinate value.</param>
        /// <param name="yCoordinate">The Y-coordinate value.</param>
        /// <returns>Point in canvas</returns>
        public System.Windows.Point Data2Canvas(object xCoordinate, object yCoordinate)
        {
            // Uses ReferentSeries; when it is null, the current Y axis and no z projection are used.
            return Data2Canvas(xCoordinate, yCoordinate, this.ReferentSeries);
        }

        /// <summary>
        /// Returns the (x,y) position from the specified logical coordinates, and
        /// take project the position in z using <paramref name="series"/>.
        /// </summary>
        /// <param name="xCoordinate">The X-coordinate value.</param>
        /// <param name="yCoordinate">The Y-coordinate value.</param>
        /// <param name="series">The series object, whose YAxis is used to project from Y value to the canvas</param>
        /// <returns>Point in canvas</returns>
        public System.Windows.Point Data2Logical(object xCoordinate, object yCoordinate, SeriesBase series)
        {
            if (series != null)
            {
                coordinateSystem.YAxisMapping = series.ActualYAxis.AxisMapping;
            }
            // Unlike Data2Canvas, no z projection is applied.
            return coordinateSystem.Data2Logical(xCoordinate, yCoordinate);
        }

        /// <summary>
        /// Returns the (x,y) position from the specified logical coordinates
        /// </summary>
        /// <param name="xCoordinate">The X-coordinate value.</param>
        /// <param name="yCoordinate">The Y-coordinate value.</param>
        /// <returns>Point in canvas</returns>
        public System.Windows.Point Data2Logical(object xCoordinate, object yCoordinate)
        {
            return Data2Logical(xCoordinate, yCoordinate, this.ReferentSeries);
        }

        /// <summary>
        /// Returns the (x,y) position from the specified logical coordinates,
        /// take project the position in z using <paramref name="series"/>.
        /// </summary>
        /// <param name="xCoordinate">The X-coordinate value.</param>
        /// <param name="yCoordinate">The Y-coordinate value.</param>
        public System.Windows.Point LogicalToCanvas(double xCoordinate, double yCoordinate)
        {
            // Needs ReferentSeries to be set for its Z0 depth.
            return coordinateSystem.Logical2Device(xCoordinate, yCoordinate, this.ReferentSeries.Z0);
        }

        /// <summary>
        /// When drawing, the x and y1 axis will determine the z position of the drawn object
        /// </summary>
        public Series ReferentSeries
        {
            get;
            set;
        }

    }

}
