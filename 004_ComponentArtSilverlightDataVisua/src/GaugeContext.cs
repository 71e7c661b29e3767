/*
 * Wraps a Gauge as a context object; ScaleContext reaches its gauge through the scale's
 * GaugeContext.
 */
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class GaugeContext
    {
        #region Fields

        private Gauge gauge;

        #endregion

        #region Constructors

        public GaugeContext(Gauge gauge)
        {
            this.gauge = gauge;
        }

        #endregion

        #region Properties

        public Gauge Gauge
        {
            get
            {
                return this.gauge;
            }
        }

        #endregion
    }
}
