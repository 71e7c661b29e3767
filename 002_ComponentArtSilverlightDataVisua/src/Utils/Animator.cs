using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Implemented by objects that are animated through an animator of their own.
    /// </summary>
    public interface IAnimationProvider
    {
        Animator ActualAnimator { get; }
    }

    /// <summary>
    /// Base of the animators: builds a storyboard for its target and plays it.
    /// </summary>
    public abstract class Animator : DependencyObject
    {
        /// <summary>
        /// The stages an animation goes through: Initial and Begin put the target in its start
        /// state, Prepared and Ready let the animator take its targets and measures.
        /// </summary>
        public enum AnimationStatus
        {
            Initial,
            Prepared,
            Ready,
            Begin
        }

        protected Animator()
        {
            Duration = double.NaN;
            EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseOut };
        }

        /// <summary>
        /// Gets or sets the delay before the animation starts, in milliseconds.
        /// </summary>
        public double BeginTime { get; set; }

        /// <summary>
        /// Gets or sets the length of the animation in milliseconds; NaN fills the time allowed.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        /// Gets or sets the time its owner allows this animator when it plays it, in milliseconds.
        /// </summary>
        public double DesiredDurationMs { get; set; }

        /// <summary>
        /// Gets or sets the easing of the animation; null animates linearly.
        /// </summary>
        public IEasingFunction EasingFunction { get; set; }

        /// <summary>
        /// Gets or sets the object animated.
        /// </summary>
        public DependencyObject TargetObject { get; set; }

        /// <summary>
        /// Occurs when the animation has finished playing.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Returns the storyboard that plays this animation within the time allowed.
        /// </summary>
        /// <param name="allowedTimeMs">The maximum time which should be allowed before the storyboard expires, in milliseconds.</param>
        public abstract Storyboard GetStoryboard(double allowedTimeMs);

        /// <summary>
        /// Sets to the given status.
        /// </summary>
        public virtual void SetStatus(AnimationStatus status)
        {
        }

        /// <summary>
        /// Plays the animation in the given time and raises Completed when it has finished.
        /// </summary>
        public void Animate(TimeSpan duration)
        {
            SetStatus(AnimationStatus.Prepared);
            SetStatus(AnimationStatus.Ready);
            Storyboard storyboard = GetStoryboard(duration.TotalMilliseconds);
            SetStatus(AnimationStatus.Begin);
            if (storyboard == null)
            {
                OnCompleted();
                return;
            }
            storyboard.Completed += (sender, e) => OnCompleted();
            storyboard.Begin();
        }

        public static void Animate(Animator animator, TimeSpan duration)
        {
            animator.Animate(duration);
        }

        protected void OnCompleted()
        {
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The factor that shrinks BeginTime and Duration to fit the time allowed.
        /// </summary>
        protected double TimeScale(double allowedTimeMs)
        {
            double natural = BeginTime + (double.IsNaN(Duration) ? 0 : Duration);
            return (natural > allowedTimeMs && natural > 0) ? Math.Max(0, allowedTimeMs) / natural : 1;
        }

        /// <summary>
        /// The length this animator plays in, in milliseconds, within the time allowed.
        /// </summary>
        protected double ActualDuration(double allowedTimeMs)
        {
            double scale = TimeScale(allowedTimeMs);
            return double.IsNaN(Duration) ? Math.Max(0, allowedTimeMs - BeginTime * scale) : Duration * scale;
        }

        /// <summary>
        /// A storyboard that starts at BeginTime and plays the given timelines for the actual
        /// duration, each with the easing function where it takes one.
        /// </summary>
        protected Storyboard CreateStoryboard(double allowedTimeMs, params Timeline[] timelines)
        {
            Storyboard storyboard = new Storyboard() { BeginTime = TimeSpan.FromMilliseconds(BeginTime * TimeScale(allowedTimeMs)) };
            Duration duration = new Duration(TimeSpan.FromMilliseconds(ActualDuration(allowedTimeMs)));
            foreach (Timeline timeline in timelines)
            {
                timeline.Duration = duration;
                DoubleAnimation animation = timeline as DoubleAnimation;
                if (animation != null && animation.EasingFunction == null)
                    animation.EasingFunction = EasingFunction;
                storyboard.Children.Add(timeline);
            }
            return storyboard;
        }

        protected static DoubleAnimation CreateAnimation(DependencyObject target, string property, double from, double to)
        {
            DoubleAnimation animation = new DoubleAnimation() { From = from, To = to };
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            return animation;
        }
    }

    /// <summary>
    /// Animates one property of its target from From (or its current value) to To, or by By.
    /// </summary>
    public abstract class PropertyAnimator : Animator
    {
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

        /// <summary>
        /// Returns the animation's timeline.
        /// </summary>
        public abstract Timeline GetTimeline();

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
    }

    /// <summary>
    /// Plays a set of animators together, each at its own begin time.
    /// </summary>
    public class CompositeAnimator : Animator
    {
        protected List<Animator> subAnimators = new List<Animator>();

        private double membersOverlap = double.NaN;

        public CompositeAnimator()
        {
        }

        public Animator this[int index]
        {
            get { return subAnimators[index]; }
        }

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
    }
}
