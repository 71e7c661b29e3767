/*
 * Builds one fade-in for each point annotation, in the order of the series' points, and lets the
 * composite base run them with the default overlap.
 */
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Fades in the annotations of a series' points, one after another.
    /// </summary>
    public class SeriesAnnotationAnimator : CompositeAnimator
    {
        #region Constructor

        public SeriesAnnotationAnimator()
        {
            SetMembersOverlap(SeriesAnimator.DefaultDataPointAnimationOverlap);
        }

        #endregion

        #region Properties

        public Series Series { get; set; }

        #endregion

        #region Animator overrides

        public override void SetStatus(AnimationStatus status)
        {
            // The list is rebuilt only at Prepared; a point whose annotation visual does not exist
            // yet at that moment gets no fade.
            if (status == AnimationStatus.Prepared && Series != null)
            {
                // Clearing first keeps repeated Prepared calls from adding duplicates.
                subAnimators.Clear();
                foreach (DataPoint dataPoint in Series.DataPoints)
                {
                    if (dataPoint.AnnotationVisual != null)
                        subAnimators.Add(new FadeInAnimator() { TargetObject = dataPoint.AnnotationVisual });
                }
            }
            base.SetStatus(status);
        }

        #endregion
    }
}
