/*
 * Gives a data point that spans a low and a high value a vertical band at its x position for
 * coordinate mapping and hit testing, and builds no main visual of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Visual builder for numerical type of data point based on 2 values (high and low)
    /// </summary>
    internal class DataPointFinancialVisualBuilder : DataPointVisualBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointFinancialVisualBuilder"/> class.
        /// </summary>
        /// <param name="dataPoint">The owning data point.</param>
        internal DataPointFinancialVisualBuilder(DataPoint dataPoint)
            : base(dataPoint) { }

        internal override ChartVisual BuildVisual(ChartVisual cv)
        {
            // Points flagged ToSkip produce no visual at all.
            if (DataPoint.ToSkip)
            {
                return null;
            }
            return base.BuildVisual(cv);
        }

        internal override void BuildMainVisual()
        {
        }

        /// <summary>
        /// x stays at the point's column, while yRelative 0 maps to the low value and 1 to the high
        /// value.
        /// </summary>
        internal override Point Relative2Device(double xRelative, double yRelative, double zRelative)
        {
            return new Point(DataPoint.XDevice,
                             yRelative * DataPoint.YHighDevice +
                             (1 - yRelative) * DataPoint.YLowDevice);
        }

        internal override MultiPolygon HitTestPolygon()
        {
            // Hit area is a rectangle of the series' financial point width centred on XDevice;
            // width 10 at x 100 spans 95 to 105, and the first corner is repeated to close it.
            double halfWidth = Series.FinancialDataPointWidth * 0.5;
            return new MultiPolygon(new SinglePolygon() { 
                new Point(DataPoint.XDevice - halfWidth, DataPoint.YLowDevice),
                new Point(DataPoint.XDevice - halfWidth, DataPoint.YHighDevice),
                new Point(DataPoint.XDevice + halfWidth, DataPoint.YHighDevice),
                new Point(DataPoint.XDevice + halfWidth, DataPoint.YLowDevice),
                new Point(DataPoint.XDevice - halfWidth, DataPoint.YLowDevice) });
        }
    }
}
