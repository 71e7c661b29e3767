/*
 * Gathers the animators of a composite series' visible sub-series into one composite animator. The
 * list is rebuilt whenever the status returns to Initial, so later statuses reach the current
 * sub-series.
 */
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Animates a composite series through the animators of its sub-series.
    /// </summary>
    public class CompositeSeriesAnimator : CompositeAnimator
    {
        #region Properties

        public CompositeSeries Series { get; set; }

        #endregion

        #region Internal methods

        /// <summary>
        /// Takes the animator of each visible sub-series.
        /// </summary>
        internal void PopulateCompositeAnimator()
        {
            // Clearing first keeps repeated calls from adding an animator twice. With no Series
            // the list stays empty.
            subAnimators.Clear();
            if (Series == null)
                return;
            foreach (SeriesBase subSeries in Series.SubSeries)
            {
                if (subSeries.Visible && subSeries.ActualAnimator != null)
                    subAnimators.Add(subSeries.ActualAnimator);
            }
        }

        #endregion

        #region Animator overrides

        public override void SetStatus(AnimationStatus status)
        {
            // The rebuild runs before the base call, so the Initial status reaches the fresh
            // sub-animators.
            if (status == AnimationStatus.Initial)
                PopulateCompositeAnimator();
            base.SetStatus(status);
        }

        #endregion
    }
}
