namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Marks the main chart area members an XY chart draws.
    /// </summary>
    public interface IXYMainChartAreaMember
    {
    }
}
