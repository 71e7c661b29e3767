/*
 * Numeric axis coordinates that always take the major logarithmic fill, one coordinate per power
 * of the axis logarithm base across the range.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using ComponentArt.Silverlight.DataVisualization.Charting;


namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// NumericCoordinates handles the axis display marks, grid lines and tick marks,
    /// for axes that use NumericDimension.
    /// </summary>
    [CalibrationCollection(typeof(NumericLogarithmicCoordinates))]
    public class NumericLogarithmicCoordinates : NumericCoordinates
    {
        private int logBase = 10;

        public NumericLogarithmicCoordinates() : base()
        {
        }

        /// <summary>
        /// Stores the base and, once an axis is attached, passes it to Axis.LogarithmBase; a base
        /// assigned earlier stays only in this object.
        /// </summary>
        public int Base
        {
            get { return logBase; }
            set
            {
                logBase = value;
                if (Axis != null)
                    Axis.LogarithmBase = value;
            }
        }

        /// <summary>
        /// A non-logarithmic axis still falls back to the arithmetic fill inside
        /// PopulateCoordinatesLogarithmicMajor.
        /// </summary>
        internal override void PopulateCoordinates(System.Collections.IList collection, double minLogicalDistance, int levelIndex)
        {
            PopulateCoordinatesLogarithmicMajor(collection, minLogicalDistance);
        }

    }
}
