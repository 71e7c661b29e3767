namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// What a member of the main chart area is drawn in: the chart, its coordinate mapping and
    /// its axes.
    /// </summary>
    public interface IMainChartAreaMemberContext
    {
        ChartBase Chart { get; }

        ChartCoordinatesMapping CoordinatesMapping { get; set; }

        Axis GetAxis(string axisId);
    }

    /// <summary>
    /// Marks the main chart area members an XY chart draws.
    /// </summary>
    public interface IXYMainChartAreaMember
    {
    }

    /// <summary>
    /// Marks the main chart area members a radar chart draws.
    /// </summary>
    public interface IRadarMainChartAreaMember
    {
    }

    /// <summary>
    /// An object that a collection finds by its Id.
    /// </summary>
    public interface INamedObject
    {
        string Id { get; set; }
    }
}
