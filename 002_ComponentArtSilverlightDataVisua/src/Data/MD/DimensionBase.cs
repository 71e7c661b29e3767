namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// A dimension of a cube: an ordinary dimension or the measure dimension.
    /// </summary>
    public abstract class DimensionBase
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public string UniqueName { get; set; }

        public string Description { get; set; }
    }
}
