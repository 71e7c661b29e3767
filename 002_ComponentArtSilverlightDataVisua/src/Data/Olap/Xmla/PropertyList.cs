using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// A collection of property.
    /// </summary>
    public class PropertyList : List<Property>
    {
        /// <summary>
        /// Plain list of Property objects with no extra rules on order or duplicates.
        /// </summary>
        public PropertyList()
            : base()
        { }
    }
}
