namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Marks the main chart area members a radar chart draws.
    /// </summary>
    public interface IRadarMainChartAreaMember
    {
    }
}
