
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A radar chart: the X values go round the centre and the Y values out from it.
    /// </summary>
    public class RadarChart : ChartBase
    {
    }
}
