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
}
