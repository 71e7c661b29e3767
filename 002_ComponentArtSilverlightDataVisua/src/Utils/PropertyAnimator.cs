using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Animates one property of its target from From (or its current value) to To, or by By.
    /// </summary>
    public abstract class PropertyAnimator : Animator
    {
        #region Properties

        public object From { get; set; }

        public object To { get; set; }

        public object By { get; set; }

        /// <summary>
        /// Gets or sets the name of the animated property of TargetObject.
        /// </summary>
        public string TargetProperty { get; set; }

        /// <summary>
        /// The animated property of TargetObject.
        /// </summary>
        protected PropertyInfo Property
        {
            get { return TargetObject.GetType().GetProperty(TargetProperty); }
        }

        /// <summary>
        /// Set by a timeline that targets an object of its own, so that no target is given to it.
        /// </summary>
        protected bool TargetIsSet { get; set; }

        #endregion

        #region Abstract members

        /// <summary>
        /// Returns the animation's timeline.
        /// </summary>
        public abstract Timeline GetTimeline();

        #endregion

        #region Animator

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            if (TargetObject == null)
                return null;
            TargetIsSet = false;
            Timeline timeline = GetTimeline();
            if (!TargetIsSet)
            {
                Storyboard.SetTarget(timeline, TargetObject);
                Storyboard.SetTargetProperty(timeline, new PropertyPath(TargetProperty));
            }
            return CreateStoryboard(allowedTimeMs, timeline);
        }

        #endregion
    }
}
