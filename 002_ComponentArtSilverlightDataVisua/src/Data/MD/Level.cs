using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class Level : IUniqueMember
    {
        public Level()
        {
            Members = new List<Member>();
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the depth of the level in its hierarchy, 0 for the top level.
        /// </summary>
        public int LevelNumber { get; set; }

        public Hierarchy ParentHierarchy { get; set; }

        /// <summary>
        /// Gets the members of the level that were last listed for it.
        /// </summary>
        public List<Member> Members { get; private set; }
    }
}
