/*
 * Bundles a Range with the scale and gauge it sits on, both read through the range's ScaleContext.
 */
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class RangeContext
    {
        #region Fields

        private Range range;

        #endregion

        #region Constructors

        public RangeContext(Range range)
        {
            this.range = range;
        }

        #endregion

        #region Properties

        public Range Range
        {
            get
            {
                return this.range;
            }
        }

        public Scale Scale
        {
            get
            {
                // Not cached: each access follows range.ScaleContext, so the result tracks
                // whatever context the range holds at that moment.
                return this.range.ScaleContext.Scale;
            }
        }

        public Gauge Gauge
        {
            get
            {
                return this.range.ScaleContext.Gauge;
            }
        }

        #endregion
    }
}
