/*
 * Chooses and runs the builder that turns a composite series into a ChartVisual holding one entry
 * per visible sub-series.
 */
using System;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    internal class CompositeSeriesVisualBuilder {
        protected CompositeSeries series;
        protected ChartVisual chartVisual;

        internal CompositeSeriesVisualBuilder(CompositeSeries series) {
            this.series = series;
        }

        internal CompositeSeries Series {
            get { return this.series; }
        }

        /// <summary>
        /// Pie and donut kinds are checked before the composition kind, so they win over Merged or
        /// Stacked; any other combination is reported and yields null.
        /// </summary>
        internal static CompositeSeriesVisualBuilder GetBuilder(CompositeSeries series) {
            if (series.ActualChartKind == ChartKind.Pie ||
                   series.ActualChartKind == ChartKind.Donut) {
                return new CompositePieDonutVisualBuilder(series);
            } else  if (series.ActualChartKind == ChartKind.Pie2D ||
                   series.ActualChartKind == ChartKind.Donut2D) {
                return new CompositePieDonut2DVisualBuilder(series);
            } else {
                if (series.CompositionKind == CompositionKind.Merged) {
                    return new CompositeSeriesMergedVisualBuilder(series);
                } else if (series.CompositionKind == CompositionKind.Stacked ||
                    series.CompositionKind == CompositionKind.Stacked100) {
                    return new CompositeSeriesStackedVisualBuilder(series);
                }
            }
            Utils.ExceptionHandler(new Exception("Implementation: Unsupported composite series builder"));
            return null;
        }

        /// <summary>
        /// Each Prepare starts a fresh ChartVisual, so a build never carries over earlier entries.
        /// </summary>
        internal virtual void Prepare() {
            this.chartVisual = new ChartVisual();
        }

        internal virtual ChartVisual BuildVisual() {
            this.Prepare();

            // Each visible sub-series takes the composite's context and builds its own visual,
            // which is stored under the sub-series id; invisible ones are left out.
            for (int i = 0; i < this.series.SubSeries.Count; i++) {
                if (this.series.SubSeries[i].Visible) {
                    this.series.SubSeries[i].Context = this.series.Context;
                    this.series.SubSeries[i].BuildChartVisual();
                    this.chartVisual.Add(this.series.SubSeries[i].Id, this.series.SubSeries[i].ObjectModelNode.Visual);
                }
            }

            return this.chartVisual;
        }
    }
}
