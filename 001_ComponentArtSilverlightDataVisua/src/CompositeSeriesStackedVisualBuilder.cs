/*
 * Gives each visible sub-series of a stacked composite the composite's full MergeX range, so
 * stacked series share one horizontal slot.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    // Stacked, Stacked100
    internal class CompositeSeriesStackedVisualBuilder : CompositeSeriesXYVisualBuilder {
        internal CompositeSeriesStackedVisualBuilder(CompositeSeries series)
            : base(series) {
        }

        internal override void Prepare() {
            base.Prepare();

            int n = this.Series.SubSeries.Count;
            for (int k = 0; k < n; k++) {
                Series series = this.Series.SubSeries[k] as Series;
                // Only plain Series can be stacked; a composite sub-series is reported through the
                // exception handler.
                if (series == null) {
                    Utils.ExceptionHandler(this, new Exception("Composite series '" + this.Series.SubSeries[k].Id + "' cannot be stacked."));
                }

                if (series.Visible) {
                    series.MergeX0 = this.Series.MergeX0;
                    series.MergeX1 = this.Series.MergeX1;
                }
            }
        }
    }
}
