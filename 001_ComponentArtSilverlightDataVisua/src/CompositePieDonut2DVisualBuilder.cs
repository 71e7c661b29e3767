/*
 * Pie and donut 2D composite builder that adds nothing to the base preparation and building.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting {
    internal class CompositePieDonut2DVisualBuilder : CompositeSeriesVisualBuilder {
        internal CompositePieDonut2DVisualBuilder(CompositeSeries series) : base(series) {
        }

        internal override void Prepare() {
            base.Prepare();
        }
    }
}
