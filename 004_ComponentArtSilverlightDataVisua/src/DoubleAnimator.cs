/*
 * Builds a DoubleAnimation timeline from the animator's From, To and By settings, converting each
 * one that is set to double and passing on any easing function.
 */
using System;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    internal class DoubleAnimator : PropertyAnimator
    {
        public DoubleAnimator()
            : base()
        {

        }

        public override System.Windows.Media.Animation.Timeline GetTimeline()
        {

            DoubleAnimation retval = new DoubleAnimation();
            // A null setting leaves the matching DoubleAnimation property unset, so the animation
            // falls back to its own default for it.
            if (From != null)
                retval.From = Convert.ToDouble(From);


            if (To != null)
                retval.To = Convert.ToDouble(To);

            if (By != null)
                retval.By = Convert.ToDouble(By);

            if (this.EasingFunction != null)
                retval.EasingFunction = this.EasingFunction;

            return retval;
        }
    }
}
