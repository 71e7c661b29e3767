using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Grows a bar out of its base and lets it bounce at its full size.
    /// </summary>
    public class BarBouncingAnimator : BarGrowingAnimator
    {
        #region Constructor

        public BarBouncingAnimator(DataPoint dataPoint)
            : base(dataPoint)
        {
            EasingFunction = new BounceEase() { Bounces = 2, EasingMode = EasingMode.EaseOut };
        }

        #endregion
    }
}
