namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.MD
{
    /// <summary>
    /// An axis that may be given as a raw MDX set expression instead of hierarchies and members.
    /// </summary>
    public class Axis : ComponentArt.Silverlight.DataVisualization.Data.MD.Axis
    {
        public string Expression { get; set; }
    }
}
