using System.Collections;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Coordinates on a time hierarchy axis: the periods the hierarchy shows, labelled by a time
    /// formatting schema.
    /// </summary>
    [CalibrationCollection(typeof(DateTimeHierarchyCoordinates))]
    public class DateTimeHierarchyCoordinates : Coordinates
    {
        #region Properties

        public TimeFormattingSchema TimeFormattingSchema { get; set; }

        #endregion

        #region Internal overrides

        internal override double LogicalLabelReferenceValue(Coordinate coordinate)
        {
            return (coordinate.LogicalMinValue + coordinate.LogicalMaxValue) * 0.5;
        }

        internal override void PopulateCoordinates(IList collection, double minLogicalDistance, int levelIndex)
        {
            DataDimensionTimeHierarchy dimension = Dimension as DataDimensionTimeHierarchy;
            if (dimension == null)
                return;
            foreach (DataHierarchyNode node in dimension.GetDinstictIncreasingCoordinates())
            {
                TimeNode timeNode = node.Label as TimeNode;
                Coordinate coordinate = new Coordinate(node, dimension, FormattingString)
                {
                    LogicalMinValue = dimension.LogicalMin(node),
                    LogicalMaxValue = dimension.LogicalMax(node)
                };
                coordinate.LogicalValue = (coordinate.LogicalMinValue + coordinate.LogicalMaxValue) * 0.5;
                if (TimeFormattingSchema != null && timeNode != null)
                {
                    // A row of a coarser unit labels each node with the period of its unit that
                    // holds the node; equal labels are merged into one cell.
                    while (timeNode.TimeUnit > TimeFormattingSchema.TimeUnit && timeNode.GetParentNode() != null)
                        timeNode = timeNode.GetParentNode();
                    coordinate.Label = TimeNodeFormatter.Formatted(timeNode, TimeFormattingSchema);
                }
                collection.Add(coordinate);
            }
        }

        #endregion
    }
}
