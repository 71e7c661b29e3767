namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class Level : IUniqueMember
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the depth of the level in its hierarchy, 0 for the top level.
        /// </summary>
        public int LevelNumber { get; set; }

        public Hierarchy ParentHierarchy { get; set; }
    }
}
