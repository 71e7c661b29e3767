/*
 * Shared base for merged and stacked composite builders; its preparation only runs the base one.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting {
    internal class CompositeSeriesXYVisualBuilder : CompositeSeriesVisualBuilder {
        internal CompositeSeriesXYVisualBuilder(CompositeSeries series)
            : base(series) {
        }

        internal override void Prepare() {
            base.Prepare();
        }
    }
}
