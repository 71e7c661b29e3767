using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// Holds the hierarchies of a dimension; the list is created empty in the constructor and its
    /// reference cannot be replaced from outside.
    /// </summary>
    public class Dimension:DimensionBase
    {
        public Dimension()
        {
           Hierarchies = new List<IUniqueMember>();
        }

        public List<IUniqueMember> Hierarchies{ get; private set; }

        /// <summary>
        /// Gets or sets the unique name of the hierarchy that stands for the dimension.
        /// </summary>
        public string DefaultHierarchy { get; set; }
    }
}
