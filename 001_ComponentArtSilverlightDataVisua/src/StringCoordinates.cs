using System;
using System.Collections;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Coordinates on a string axis: every Step-th value, from the From-th on.
    /// </summary>
    [CalibrationCollection(typeof(StringCoordinates))]
    public class StringCoordinates : Coordinates
    {
        #region Constructor

        public StringCoordinates()
        {
            Step = 1;
        }

        #endregion

        #region Calibrations

        [CalibrationsProperty]
        public int From { get; set; }

        [CalibrationsProperty]
        public int Step { get; set; }

        #endregion

        #region Internal overrides

        internal override double LogicalLabelReferenceValue(Coordinate coordinate)
        {
            return Dimension.Logical(coordinate.Value);
        }

        internal override void PopulateCoordinates(IList collection, double minLogicalDistance, int levelIndex)
        {
            DataDimensionString dimension = Dimension as DataDimensionString;
            if (dimension == null)
                return;
            int step = Math.Max(1, Step);
            // The step grows until neighbouring labels are the distance apart; each string takes
            // one logical unit.
            if (minLogicalDistance > step)
                step = (int)Math.Ceiling(minLogicalDistance);
            for (int i = Math.Max(0, From); i < dimension.Values.Count; i += step)
            {
                collection.Add(new Coordinate(dimension.Values[i], dimension, FormattingString));
            }
        }

        #endregion
    }
}
