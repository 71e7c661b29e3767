using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Arguments for the click event defined on the mouse over panel of the chart.
    /// </summary>
    public class CoordinateSystemPointEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinateSystemPointEventArgs"/> class.
        /// </summary>
        /// <param name="xCoordinate">The X-coordinate value.</param>
        /// <param name="yCoordinate">The Y-coordinate value.</param>
        /// <param name="mainChartAreaPosition">The position of the mouse in the main chart area of the panel.</param>
        public CoordinateSystemPointEventArgs(object xCoordinate, object yCoordinate, Point mainChartAreaPosition)
        {
            // The coordinates are typed as object because their kind follows the axis data type.
            this.XCoordinate = xCoordinate;
            this.YCoordinate = yCoordinate;
            // Stored as MousePosition although the caller supplies a main chart area position.
            this.MousePosition = mainChartAreaPosition;
        }

        /// <summary>
        /// Returns the X-Coordinate of the click event.
        /// This may be double, datetime, or string, depending on the type of axis.
        /// </summary>
        public object XCoordinate { get; private set; }

        /// <summary>
        /// Returns the Y-Coordinate of the click event. This may be double, datetime, or string,
        /// depending on the type of axis.
        /// </summary>
        public object YCoordinate { get; private set; }

        /// <summary>
        /// Returns the mouse position. The coordinate is relative to the main top left corner 
        /// of the xaml container.
        /// </summary>
        public Point MousePosition { get; private set; }
    }
}
