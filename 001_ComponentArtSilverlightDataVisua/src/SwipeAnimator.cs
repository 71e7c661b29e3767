/*
 * Hides a UIElement target behind a two-stop gradient opacity mask, then slides the stops across
 * it to reveal it. SetStatus and GetStoryboard both first put the stops in the hidden position.
 * The storyboard then moves the opaque stop from -Smoothness to 1 and the transparent stop from 0
 * to 1 + Smoothness, so the soft edge stays Smoothness wide throughout.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Reveals its target by sweeping a soft edge across it, left to right or bottom to top.
    /// </summary>
    public class SwipeAnimator : Animator
    {
        #region Constructor

        public SwipeAnimator()
        {
            // With 0.05, the soft edge spans a twentieth of the target's width or height.
            Smoothness = 0.05;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the width of the soft edge, as a fraction of the target.
        /// </summary>
        public double Smoothness { get; set; }

        public SwipeDirection Direction { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// edge is the opaque stop and fade is the transparent one; both stay null until ApplyMask
        /// first runs on a UIElement target.
        /// </summary>
        GradientStop edge;
        GradientStop fade;

        #endregion

        #region Animator overrides

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Initial || status == AnimationStatus.Begin)
                ApplyMask(-Smoothness);
        }

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            // Targets that are not UIElements get no storyboard.
            if (!ApplyMask(-Smoothness))
                return null;
            return CreateStoryboard(allowedTimeMs,
                CreateAnimation(edge, "Offset", -Smoothness, 1),
                CreateAnimation(fade, "Offset", 0, 1 + Smoothness));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The mask is built only once, and Direction is read only then, so a later change of
        /// Direction does not turn an existing mask. For example, offset -0.05 with Smoothness 0.05
        /// puts edge at -0.05 and fade at 0, which leaves everything from 0 to 1 transparent and
        /// the target hidden.
        /// </summary>
        bool ApplyMask(double offset)
        {
            UIElement element = TargetObject as UIElement;
            if (element == null)
                return false;
            if (edge == null)
            {
                edge = new GradientStop() { Color = Colors.Black };
                fade = new GradientStop() { Color = Colors.Transparent };
                LinearGradientBrush mask = Direction == SwipeDirection.Horizontal
                    ? new LinearGradientBrush() { StartPoint = new Point(0, 0), EndPoint = new Point(1, 0) }
                    : new LinearGradientBrush() { StartPoint = new Point(0, 1), EndPoint = new Point(0, 0) };
                mask.GradientStops.Add(edge);
                mask.GradientStops.Add(fade);
                element.OpacityMask = mask;
            }
            edge.Offset = offset;
            fade.Offset = offset + Smoothness;
            return true;
        }

        #endregion
    }
}
