namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Represents custom data context for LegendItem elements which are specified in the ComponentArt.Silverlight.DataVisualization.Charting.Primitives.LegendItem.DefaultData property.
    /// </summary>
    public class DefaultLegendItemDataContext
    {
        /// <summary>
        /// Gets or sets the ComponentArt.Silverlight.DataVisualization.Charting.Series which the legend item belongs to.
        /// </summary>
        public Series Series { get; set; }

        /// <summary>
        /// Gets or sets the specific DataPoint of the Series.
        /// </summary>
        public DataPoint DataPoint { get; set; }
    }
}
