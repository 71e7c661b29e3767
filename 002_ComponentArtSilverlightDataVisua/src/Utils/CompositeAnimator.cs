using System;
using System.Collections.Generic;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Plays a set of animators together, each at its own begin time.
    /// </summary>
    public class CompositeAnimator : Animator
    {
        #region Fields

        protected List<Animator> subAnimators = new List<Animator>();

        private double membersOverlap = double.NaN;

        #endregion

        #region Constructor

        public CompositeAnimator()
        {
        }

        #endregion

        #region Properties

        public Animator this[int index]
        {
            get { return subAnimators[index]; }
        }

        #endregion

        #region Public methods

        public void Add(Animator animator)
        {
            subAnimators.Add(animator);
        }

        /// <summary>
        /// Adds an animator that begins the given delay, in milliseconds, after the last one
        /// added begins.
        /// </summary>
        public void AppendWithDelay(Animator animator, double delayMs)
        {
            double previousBegin = subAnimators.Count > 0 ? subAnimators[subAnimators.Count - 1].BeginTime : 0;
            animator.BeginTime = previousBegin + delayMs;
            subAnimators.Add(animator);
        }

        /// <summary>
        /// Plays the members one after another over the whole duration, each overlapping the next
        /// by the given fraction (0: one after another, 1: all together).
        /// </summary>
        public void SetMembersOverlap(double overlap)
        {
            membersOverlap = Math.Min(1, Math.Max(0, overlap));
        }

        #endregion

        #region Animator

        public override void SetStatus(AnimationStatus status)
        {
            foreach (Animator animator in subAnimators)
            {
                animator.SetStatus(status);
            }
        }

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            double duration = ActualDuration(allowedTimeMs);
            Storyboard storyboard = new Storyboard() { BeginTime = TimeSpan.FromMilliseconds(BeginTime * TimeScale(allowedTimeMs)) };
            int count = subAnimators.Count;
            double memberDuration = double.IsNaN(membersOverlap) ? duration : duration / (count - (count - 1) * membersOverlap);
            for (int i = 0; i < count; i++)
            {
                Storyboard member = subAnimators[i].GetStoryboard(memberDuration);
                if (member == null)
                    continue;
                if (!double.IsNaN(membersOverlap))
                    member.BeginTime = TimeSpan.FromMilliseconds(i * (1 - membersOverlap) * memberDuration);
                storyboard.Children.Add(member);
            }
            return storyboard.Children.Count > 0 ? storyboard : null;
        }

        #endregion
    }
}
