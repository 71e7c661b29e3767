
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The timing of one series' animation within its chart's.
    /// </summary>
    public class AnimationTiming
    {
    }
}
