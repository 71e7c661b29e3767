using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Fades its target in, from opacity From (0) to To (1); From 1 and To 0 fade it out.
    /// </summary>
    public class FadeInAnimator : DoubleAnimator
    {
        public FadeInAnimator()
        {
            From = 0.0;
            To = 1.0;
            TargetProperty = "Opacity";
        }

        public override void SetStatus(AnimationStatus status)
        {
            UIElement element = TargetObject as UIElement;
            if (element != null && (status == AnimationStatus.Initial || status == AnimationStatus.Begin))
                element.Opacity = System.Convert.ToDouble(From);
        }
    }
}
