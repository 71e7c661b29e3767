using System;
using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// A scale along an arc: a value's angle runs from the start angle at the minimum through the
    /// rotation angle at the maximum.
    /// </summary>
    public class RadialScale : Scale
    {
        #region Fields

        private bool templateApplied;

        #endregion

        #region Constructor

        public RadialScale()
        {
            DefaultStyleKey = typeof(RadialScale);
        }

        #endregion

        #region Properties

        private RadialScaleLayout Layout
        {
            get { return ScaleLayout as RadialScaleLayout ?? new RadialScaleLayout(); }
        }

        /// <summary>
        /// Gets the angle, in radians counter-clockwise from the right with y up, of the scale's
        /// minimum.
        /// </summary>
        internal double CalculatedStartAngle
        {
            get { return NormalizeAngle(CUtils.Radians(90.0 - Layout.StartAngle)); }
        }

        /// <summary>
        /// Gets the angle, in radians, between the scale's minimum and maximum: negative when the
        /// scale runs clockwise.
        /// </summary>
        internal double CalculatedRotationAngle
        {
            get { return CUtils.Radians(Layout.RotationAngle) * (SweepDirection == SweepDirection.Clockwise ? -1 : 1); }
        }

        internal SweepDirection SweepDirection
        {
            get { return Layout.SweepDirection; }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Returns the angle in [0, 2π).
        /// </summary>
        internal double NormalizeAngle(double angle)
        {
            angle %= 2 * Math.PI;
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// Returns the angle of a value on the scale, in radians counter-clockwise with y up; it
        /// runs on from the start angle without wrapping, so the angles of a range keep their order.
        /// </summary>
        internal double CalculateAngle(double value)
        {
            double ratio = CalculateValueRatio(ReverseDirection ? Maximum - value + Minimum : value);
            return CUtils.CalculateAngle(ratio, CalculatedStartAngle, CalculatedRotationAngle);
        }

        internal double[] CalculateAngleRange(double[] values)
        {
            double[] angles = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
                angles[i] = CalculateAngle(values[i]);
            return angles;
        }

        /// <summary>
        /// Returns the angles of the given number of values spread evenly from one value to the
        /// other.
        /// </summary>
        internal double[] CalculateAngleRange(double minValue, double maxValue, int count)
        {
            double[] values = new double[Math.Max(0, count)];
            for (int i = 0; i < values.Length; i++)
                values[i] = count == 1 ? minValue : minValue + (maxValue - minValue) * i / (count - 1);
            return CalculateAngleRange(values);
        }

        #endregion

        #region Methods

        protected override void CreateDefaultRange()
        {
            Ranges.Add(new RadialRange());
        }

        protected override void CreateDefaultPointer()
        {
            Pointers.Add(new RadialMarkerPointer());
        }

        protected override void CalculateLocalGeometry()
        {
            var gauge = GaugeContext.Gauge;
            // The scale's size is a fraction of the radius of the largest circle that fits.
            this.calculatedSize = Math.Min(gauge.ControlWidth, gauge.ControlHeight) * 0.5 * this.Size;
            this.calculatedCenterPoint = new Point()
            {
                X = gauge.ControlWidth * this.CenterPoint.X,
                Y = gauge.ControlHeight * this.CenterPoint.Y
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            templateApplied = true;
            Draw();
        }

        internal override void Draw()
        {
            if (templateApplied)
                base.Draw();
        }

        #endregion
    }
}
