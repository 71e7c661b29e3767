namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// An object that a collection finds by its Id.
    /// </summary>
    public interface INamedObject
    {
        string Id { get; set; }
    }
}
