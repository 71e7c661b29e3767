/*
 * Describes a named group of measures and its parent measure dimension. The constructor starts
 * Measures as an empty list, which callers fill in place because its setter is private.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class MeasureGroup
    {
        public MeasureGroup()
        {
            Measures = new List<Measure>();
        }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public MeasureDimension ParentDimension { get; set; }

        public List<Measure> Measures { get;  private set; }
    }
}
