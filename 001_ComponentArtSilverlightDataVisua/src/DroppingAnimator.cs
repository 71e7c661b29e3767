/*
 * Moves an element on its canvas by animating Canvas.Left and Canvas.Top from StartPoint to
 * EndPoint. SetStatus places the element at StartPoint at the Initial and Begin stages.
 * GetStoryboard builds one storyboard that moves both coordinates together for the given
 * allowedTimeMs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Drops its target from StartPoint to EndPoint on its canvas.
    /// </summary>
    public class DroppingAnimator : Animator
    {
        #region Properties

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        #endregion

        #region Animator overrides

        public override void SetStatus(AnimationStatus status)
        {
            UIElement element = TargetObject as UIElement;
            // Only UIElement targets are placed. Any other status leaves the element where the
            // animation has put it.
            if (element != null && (status == AnimationStatus.Initial || status == AnimationStatus.Begin))
            {
                element.SetValue(Canvas.LeftProperty, StartPoint.X);
                element.SetValue(Canvas.TopProperty, StartPoint.Y);
            }
        }

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            // With no target there is nothing to animate, so no storyboard is returned.
            if (TargetObject == null)
                return null;
            return CreateStoryboard(allowedTimeMs,
                CreateAnimation(TargetObject, "(Canvas.Left)", StartPoint.X, EndPoint.X),
                CreateAnimation(TargetObject, "(Canvas.Top)", StartPoint.Y, EndPoint.Y));
        }

        #endregion
    }
}
