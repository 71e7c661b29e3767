using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Animates a series: the derived animators fill their slots for the series' shapes; the
    /// first slot animates the point annotations.
    /// </summary>
    public class SeriesAnimator : CompositeAnimator
    {
        #region Fields

        /// <summary>
        /// How much each point's animation overlaps the next one's by default.
        /// </summary>
        public const double DefaultDataPointAnimationOverlap = 0.7;

        private readonly int annotationSlot;

        #endregion

        #region Constructor

        public SeriesAnimator()
        {
            annotationSlot = subAnimators.Count;
            subAnimators.Add(new EmptyAnimator());
        }

        #endregion

        #region Properties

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

        #endregion

        #region Animator overrides

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Initial && Series != null && this[annotationSlot] is EmptyAnimator && Series.ActualAnnotationAnimator != null)
                subAnimators[annotationSlot] = Series.ActualAnnotationAnimator;
            base.SetStatus(status);
        }

        #endregion
    }
}
