using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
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
}
