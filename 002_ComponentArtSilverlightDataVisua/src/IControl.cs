namespace ComponentArt.Silverlight.DataVisualization
{
    /// <summary>
    /// Marks the library's controls: charts, gauges, grids, dashboard panels and popups.
    /// </summary>
    public interface IControl
    {
    }
}
