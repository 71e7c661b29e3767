using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Provides double-specific animations.
    /// </summary>
    public class DoubleAnimator : PropertyAnimator
    {
        /// <summary>
        /// Initializes a new instance of the DoubleAnimator class.
        /// </summary>
	    public DoubleAnimator()
    	{}

        /// <summary>
        /// Returns the animation's timeline.
        /// </summary>
        /// <returns>Timeline</returns>
        public override Timeline GetTimeline()
        {
            DoubleAnimation da = new DoubleAnimation();

            // Each of From, To and By is copied only when set, so unset values fall back to
            // DoubleAnimation's defaults. For example, a null From with To 10 animates from the
            // property's current value to 10.
            if (this.From != null)
                da.From = System.Convert.ToDouble(this.From);

            if (this.To != null)
                da.To = System.Convert.ToDouble(this.To);

            if (this.By != null)
                da.By = System.Convert.ToDouble(this.By);

            // The timeline keeps its default linear interpolation when no easing function is
            // given.
            if (this.EasingFunction != null)
                da.EasingFunction = this.EasingFunction;

            return da;
        }
    }

    /// <summary>
    /// Provides color-specific animations.
    /// </summary>
    public class ColorAnimator : PropertyAnimator
    {
        /// <summary>
        /// Initializes a new instance of the ColorAnimator class.
        /// </summary>
        public ColorAnimator() { }

        /// <summary>
        /// Returns the animation's timeline.
        /// </summary>
        /// <returns>Timeline</returns>
        public override System.Windows.Media.Animation.Timeline GetTimeline()
        {
            ColorAnimation ca = new ColorAnimation();

            // The cast needs a boxed Color and throws InvalidCastException for any other type,
            // with no conversion as in DoubleAnimator.
            if (this.From != null)
                ca.From = (Color)this.From;

            if (this.To != null)
                ca.To = (Color)this.To;

            if (this.By != null)
                ca.By = (Color)this.By;

            if (this.EasingFunction != null)
                ca.EasingFunction = this.EasingFunction;

            return ca;
        }
    }

    /// <summary>
    /// Provides point-specific animations.
    /// </summary>
    public class PointAnimator : PropertyAnimator
    {
        /// <summary>
        /// Initializes a new instance of the PointAnimator class.
        /// </summary>
        public PointAnimator() { }

        /// <summary>
        /// Returns the animation's timeline.
        /// </summary>
        /// <returns>Timeline</returns>
        public override System.Windows.Media.Animation.Timeline GetTimeline()
        {
            PointAnimation pa = new PointAnimation();

            // The cast needs a boxed Point; any other type throws InvalidCastException.
            if (this.From != null)
                pa.From = (Point)this.From;

            if (this.To != null)
                pa.To = (Point)this.To;

            // By is an offset: with From (0,0) and By (10,5) and no To, the point ends at (10,5).
            if (this.By != null)
                pa.By = (Point)this.By;

            if (this.EasingFunction != null)
                pa.EasingFunction = this.EasingFunction;

            return pa;
        }
    }

    /// <summary>
    /// Provides brush-specific animations by animating the underlying color.
    /// </summary>
    public class BrushAnimator : PropertyAnimator
    {
        /// <summary>
        /// Initializes a new instance of the BrushAnimator class.
        /// </summary>
        public BrushAnimator()
        { }

        /// <summary>
        /// Returns the animation's timeline.
        /// </summary>
        /// <returns>Timeline</returns>
        public override System.Windows.Media.Animation.Timeline GetTimeline()
        {
            ColorAnimation ca = new ColorAnimation();

            if (this.From != null)
                ca.From = (Color)this.From;

            if (this.To != null)
                ca.To = (Color)this.To;

            if (this.By != null)
                ca.By = (Color)this.By;

            if (this.EasingFunction != null)
                ca.EasingFunction = this.EasingFunction;

            // The ColorAnimation targets this animator's own Color property, not the brush,
            // because a brush's color cannot be animated in place; each animated value reaches the
            // brush through OnColorChanged.
            Storyboard.SetTarget(ca, this);
            Storyboard.SetTargetProperty(ca, new PropertyPath("Color"));

            // Marks that the timeline already carries its target, so the base class need not
            // assign one to it.
            this.TargetIsSet = true;

            return ca;
        }

        /// <summary>
        /// Provides a UI color that corresponds to our internal Brush (SolidColorBrush).
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(BrushAnimator),
            new PropertyMetadata(OnColorChanged));

        /// <summary>
        /// Gets or sets the color of this BrushAnimator.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// The Color dependency property has changed.
        /// </summary>
        /// <param name="o">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BrushAnimator tbd = (BrushAnimator)o;
            // Color is a value type, so a boxed Color is never null here; the check only guards
            // the cast below.
            if (e.NewValue != null)
                tbd.SetBrush((Color)e.NewValue);
        }

        /// <summary>
        /// Sets the color of the animated brush.
        /// </summary>
        /// <param name="color">The color to set the brush to.</param>
        private void SetBrush(Color color)
        {
            // A new SolidColorBrush is assigned on every color change. Property and TargetObject
            // must be set before the animation runs, or this call has nothing to write to.
            Property.SetValue(this.TargetObject, new SolidColorBrush(color), null);
        }
    }

    /// <summary>
    /// Provides no-op animations.
    /// </summary>
    public class EmptyAnimator : Animator
    {
        /// <summary>
        /// Initializes a new instance of the EmptyAnimator class.
        /// </summary>
        public EmptyAnimator()
        { }

        /// <summary>
        /// Returns nothing.
        /// </summary>
        /// <param name="allowedTimeMs">The maximum time which should be allowed before the storyboard expires, in milliseconds.</param>
        /// <returns></returns>
        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            // Callers must handle a null storyboard, since this animator never produces one.
            return null;
        }

        /// <summary>
        /// Stub, does nothing.
        /// </summary>
        /// <param name="status">The new status of the animator.</param>
        public override void SetStatus(AnimationStatus status)
        {}
   }
}
