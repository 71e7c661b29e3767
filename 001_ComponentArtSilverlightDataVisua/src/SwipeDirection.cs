/*
 * Chooses whether a SwipeAnimator sweeps left to right or bottom to top.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public enum SwipeDirection
    {
        Horizontal,
        Vertical
    }
}
