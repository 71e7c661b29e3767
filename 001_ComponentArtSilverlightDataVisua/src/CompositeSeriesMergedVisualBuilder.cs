/*
 * Splits the horizontal slot of a merged composite series among its visible sub-series by setting
 * each one's MergeX0 and MergeX1.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    internal class CompositeSeriesMergedVisualBuilder : CompositeSeriesXYVisualBuilder {
        internal CompositeSeriesMergedVisualBuilder(CompositeSeries series)
            : base(series) {
        }

        internal override void Prepare() {
            base.Prepare();

            int nSharingXRange = this.Series.NumberOfSeriesSharingXRange();
            // If any visible sub-series sets both relative bar bounds, every visible one is placed
            // by its own bounds; otherwise the slot is split evenly.
            bool useBarRealtivePos = false;
            foreach (SeriesBase series in this.Series.SubSeries) {
                if (series.Visible && !Double.IsNaN(series.BarRelativeBegin) && !Double.IsNaN(series.BarRelativeEnd)) {
                    useBarRealtivePos = true;
                    break;
                }
            }

            if (useBarRealtivePos) {
                double width = this.Series.MergeX0;
                double stepPoints = this.Series.MergeX1;
                double f0, f1;
                foreach (SeriesBase series in this.Series.SubSeries) {
                    if (series.Visible) {
                        f0 = Double.IsNaN(series.BarRelativeBegin) ? 0.0 : series.BarRelativeBegin;
                        f1 = Double.IsNaN(series.BarRelativeEnd) ? 1.0 : series.BarRelativeEnd;
                        // Maps between MergeX0 (f = 0) and MergeX1 (f = 1), unset bounds meaning 0
                        // and 1; with 0.2 and 0.8, f0 = 0.25 gives 0.25 * 0.8 + 0.75 * 0.2 = 0.35.
                        series.MergeX0 = f0 * stepPoints + (1.0 - f0) * width;
                        series.MergeX1 = f1 * stepPoints + (1.0 - f1) * width;
                    }
                }
            } else {
                // Half the point space is trimmed from each side: 0..1 with space 0.2 and two
                // sharing series gives 0.1..0.9, d = 0.4, slots 0.1..0.5 and 0.5..0.9.
                double mergeX0 = this.Series.MergeX0 + this.Series.RelativePointSpace * 0.5;
                double mergeX1 = this.Series.MergeX1 - this.Series.RelativePointSpace * 0.5;

                double d = nSharingXRange > 0 ? (mergeX1 - mergeX0) / nSharingXRange : 0;
                double mergeX0d = mergeX0;
                for (int k = 0; k < this.Series.SubSeries.Count; k++) {
                    SeriesBase series = this.Series.SubSeries[k];
                    if (series.Visible) {
                        // Sharing sub-series take consecutive slots in order; any other visible
                        // one spans the whole trimmed range.
                        if (series.NumberOfSeriesSharingXRange() > 0) {
                            series.MergeX0 = mergeX0d;
                            series.MergeX1 = mergeX0d + d;
                            mergeX0d += d;
                        } else {
                            series.MergeX0 = mergeX0;
                            series.MergeX1 = mergeX1;
                        }
                    }
                }
            }
        }
    }
}
