/*
 * Describes a cube by name, caption and description. Its dimensions start as an empty list, which
 * LoadCube fills while it reads the cube's structure.
 */
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class Cube
    {
        public Cube()
        {
            Dimensions = new List<DimensionBase>();
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public List<DimensionBase> Dimensions { get; private set; }
    }
}
