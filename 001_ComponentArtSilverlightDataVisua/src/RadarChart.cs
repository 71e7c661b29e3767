using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A radar chart: the X values go round the centre and the Y values out from it.
    /// </summary>
    [ContentProperty("RadarChartMainArea")]
    public class RadarChart : ChartBase
    {
        #region Constructor

        public RadarChart()
        {
            this.RadarChartMainArea = new RadarMainChartAreaMemberCollection(this);
            this.ChartKind = RadarChartKind.Line;
        }

        #endregion

        #region ChartKind

        private RadarChartKind radarChartKind;

        /// <summary>
        /// Gets or sets how the chart's series draw their points, where a series leaves its own
        /// kind to the chart.
        /// </summary>
        public new RadarChartKind ChartKind
        {
            get { return radarChartKind; }
            set
            {
                radarChartKind = value;
                this.RootSeries.SetChartKind(value);
                InvalidateChartVisual("ChartKind changed");
            }
        }

        #endregion

        #region RadarChartMainArea

        /// <summary>
        /// Gets the members of the main area: coordinate lines, stripes and the Y axis labels; the
        /// series go to DataSeries.
        /// </summary>
        public RadarMainChartAreaMemberCollection RadarChartMainArea { get; private set; }

        #endregion
    }
}
