using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Animates a series: the derived animators fill their slots for the series' shapes; the
    /// first slot animates the point annotations.
    /// </summary>
    public class SeriesAnimator : CompositeAnimator
    {
        /// <summary>
        /// How much each point's animation overlaps the next one's by default.
        /// </summary>
        public const double DefaultDataPointAnimationOverlap = 0.7;

        private readonly int annotationSlot;

        public SeriesAnimator()
        {
            annotationSlot = subAnimators.Count;
            subAnimators.Add(new EmptyAnimator());
        }

        /// <summary>
        /// Gets or sets the series animated.
        /// </summary>
        public Series Series { get; set; }

        /// <summary>
        /// Gets or sets the animator of the point annotations; by default the series' own.
        /// </summary>
        public Animator AnnotationAnimator
        {
            get { return this[annotationSlot]; }
            set { subAnimators[annotationSlot] = value ?? new EmptyAnimator(); }
        }

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Initial && Series != null && this[annotationSlot] is EmptyAnimator && Series.ActualAnnotationAnimator != null)
                subAnimators[annotationSlot] = Series.ActualAnnotationAnimator;
            base.SetStatus(status);
        }
    }

    /// <summary>
    /// Animates a composite series through the animators of its sub-series.
    /// </summary>
    public class CompositeSeriesAnimator : CompositeAnimator
    {
        public CompositeSeries Series { get; set; }

        /// <summary>
        /// Takes the animator of each visible sub-series.
        /// </summary>
        internal void PopulateCompositeAnimator()
        {
            subAnimators.Clear();
            if (Series == null)
                return;
            foreach (SeriesBase subSeries in Series.SubSeries)
            {
                if (subSeries.Visible && subSeries.ActualAnimator != null)
                    subAnimators.Add(subSeries.ActualAnimator);
            }
        }

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Initial)
                PopulateCompositeAnimator();
            base.SetStatus(status);
        }
    }

    /// <summary>
    /// Fades in the annotations of a series' points, one after another.
    /// </summary>
    public class SeriesAnnotationAnimator : CompositeAnimator
    {
        public SeriesAnnotationAnimator()
        {
            SetMembersOverlap(SeriesAnimator.DefaultDataPointAnimationOverlap);
        }

        public Series Series { get; set; }

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Prepared && Series != null)
            {
                subAnimators.Clear();
                foreach (DataPoint dataPoint in Series.DataPoints)
                {
                    if (dataPoint.AnnotationVisual != null)
                        subAnimators.Add(new FadeInAnimator() { TargetObject = dataPoint.AnnotationVisual });
                }
            }
            base.SetStatus(status);
        }
    }

    /// <summary>
    /// Grows a bar out of its base and lets it bounce at its full size.
    /// </summary>
    public class BarBouncingAnimator : BarGrowingAnimator
    {
        public BarBouncingAnimator(DataPoint dataPoint)
            : base(dataPoint)
        {
            EasingFunction = new BounceEase() { Bounces = 2, EasingMode = EasingMode.EaseOut };
        }
    }

    /// <summary>
    /// Drops its target from StartPoint to EndPoint on its canvas.
    /// </summary>
    public class DroppingAnimator : Animator
    {
        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        public override void SetStatus(AnimationStatus status)
        {
            UIElement element = TargetObject as UIElement;
            if (element != null && (status == AnimationStatus.Initial || status == AnimationStatus.Begin))
            {
                element.SetValue(Canvas.LeftProperty, StartPoint.X);
                element.SetValue(Canvas.TopProperty, StartPoint.Y);
            }
        }

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            if (TargetObject == null)
                return null;
            return CreateStoryboard(allowedTimeMs,
                CreateAnimation(TargetObject, "(Canvas.Left)", StartPoint.X, EndPoint.X),
                CreateAnimation(TargetObject, "(Canvas.Top)", StartPoint.Y, EndPoint.Y));
        }
    }

    /// <summary>
    /// Scales its target up from nothing around the point (CenterX, CenterY).
    /// </summary>
    public class ScaleInAnimator : Animator
    {
        private ScaleTransform scale;

        public double CenterX { get; set; }

        public double CenterY { get; set; }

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

        private bool PrepareScale()
        {
            UIElement element = TargetObject as UIElement;
            if (element == null)
                return false;
            if (scale == null)
            {
                scale = new ScaleTransform();
                element.RenderTransform = scale;
            }
            scale.CenterX = CenterX;
            scale.CenterY = CenterY;
            scale.ScaleX = 0;
            scale.ScaleY = 0;
            return true;
        }
    }
}
