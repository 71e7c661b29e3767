/*
 * Grows a UI element from zero to full size about a fixed centre. PrepareScale gives the target
 * one ScaleTransform the first time it is called, then resets that transform to zero on the
 * Initial and Begin statuses and before each storyboard, so the element stays hidden until the
 * storyboard runs. GetStoryboard then animates both axes from 0 to 1 within the allowed time.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Scales its target up from nothing around the point (CenterX, CenterY).
    /// </summary>
    public class ScaleInAnimator : Animator
    {
        #region Fields

        private ScaleTransform scale;

        #endregion

        #region Properties

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        #endregion

        #region Animator overrides

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Initial || status == AnimationStatus.Begin)
                PrepareScale();
        }

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            if (!PrepareScale())
                return null;
            return CreateStoryboard(allowedTimeMs,
                CreateAnimation(scale, "ScaleX", 0, 1),
                CreateAnimation(scale, "ScaleY", 0, 1));
        }

        #endregion

        #region Private methods

        private bool PrepareScale()
        {
            UIElement element = TargetObject as UIElement;
            // A target that is not a UIElement gets no storyboard.
            if (element == null)
                return false;
            if (scale == null)
            {
                scale = new ScaleTransform();
                // This replaces any render transform the element already had.
                element.RenderTransform = scale;
            }
            // The centre is copied on every call, so a change to CenterX or CenterY takes effect
            // on the next run.
            scale.CenterX = CenterX;
            scale.CenterY = CenterY;
            scale.ScaleX = 0;
            scale.ScaleY = 0;
            return true;
        }

        #endregion
    }
}
