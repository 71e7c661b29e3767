namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection of TreeMapNode objects.
    /// </summary>
    public class TreeMapNodeCollection : Collection<TreeMapNode>
    {
    }
}
