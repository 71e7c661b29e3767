/*
 * Links a Scale to its owning gauge; pointers and ranges go through it to reach both.
 */
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class ScaleContext
    {
        #region Fields

        private Scale scale;

        #endregion

        #region Constructors

        public ScaleContext(Scale scale)
        {
            this.scale = scale;
        }

        #endregion

        #region Properties

        public Scale Scale
        {
            get
            {
                return this.scale;
            }
        }

        public Gauge Gauge
        {
            get
            {
                // The gauge is found through the scale's own GaugeContext, so each read makes two
                // hops.
                return this.scale.GaugeContext.Gauge;
            }
        }

        #endregion
    }
}
