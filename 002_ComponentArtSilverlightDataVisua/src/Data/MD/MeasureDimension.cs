using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// The dimension that holds a cube's measures, grouped in measure groups.
    /// </summary>
    public class MeasureDimension : DimensionBase, IUniqueMember
    {
        public MeasureDimension()
        {
            MeasureGroups = new List<MeasureGroup>();
            Measures = new List<Measure>();
        }

        public List<MeasureGroup> MeasureGroups { get; private set; }

        /// <summary>
        /// Gets every measure of the cube, with or without a measure group.
        /// </summary>
        public List<Measure> Measures { get; private set; }
    }
}
