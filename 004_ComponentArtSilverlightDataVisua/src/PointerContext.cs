/*
 * Gives consumers of a pointer, such as the popup that receives Pointer.Context as its value, the
 * pointer together with the scale and gauge it belongs to.
 */
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class PointerContext
    {
        #region Fields

        private Pointer pointer;

        #endregion

        #region Constructors

        public PointerContext(Pointer pointer)
        {
            this.pointer = pointer;
        }

        #endregion

        #region Properties

        public Pointer Pointer
        {
            get
            {
                return this.pointer;
            }
        }

        public Scale Scale
        {
            get
            {
                // Read through the pointer's ScaleContext on each access; that field is null until
                // assigned, so reading this earlier throws a NullReferenceException.
                return this.pointer.ScaleContext.Scale;
            }
        }

        public Gauge Gauge
        {
            get
            {
                return this.pointer.ScaleContext.Gauge;
            }
        }

        #endregion
    }
}
