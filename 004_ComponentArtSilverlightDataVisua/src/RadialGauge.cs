using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// A gauge whose scales run round a centre: a full circle, or the half or quarter circle its
    /// type names.
    /// </summary>
    public class RadialGauge : ScaledGauge
    {
        bool templateApplied;

        public static readonly DependencyProperty RadialGaugeTypeProperty =
            DependencyProperty.Register("RadialGaugeType", typeof(RadialGaugeType), typeof(RadialGauge), new PropertyMetadata(RadialGaugeType.Circular, OnRadialGaugeTypeChanged));

        public RadialGauge()
        {
        }

        /// <summary>
        /// Gets or sets the part of a circle the gauge takes.
        /// </summary>
        public RadialGaugeType RadialGaugeType
        {
            get { return (RadialGaugeType)GetValue(RadialGaugeTypeProperty); }
            set { SetValue(RadialGaugeTypeProperty, value); }
        }

        static void OnRadialGaugeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)d;
            gauge.SetStyle((RadialGaugeType)e.NewValue);
            gauge.Draw();
        }

        /// <summary>
        /// Reapplies the type's style once the theme dictionary is merged, as LinearGauge does for
        /// its orientation.
        /// </summary>
        protected override void OnThemeUpdated(bool isExplicit)
        {
            base.OnThemeUpdated(isExplicit);
            SetStyle(this.RadialGaugeType);
        }

        /// <summary>
        /// Looks up "RadialGauge" followed by the type's name (as "RadialGaugeCircular") in the
        /// control's resources, where the theme dictionary is merged; if the key is missing or not
        /// a Style, the current style stays.
        /// </summary>
        void SetStyle(RadialGaugeType type)
        {
            string styleKey = string.Format("RadialGauge{0}", type);
            if (Resources.Contains(styleKey))
            {
                Style style = Resources[styleKey] as Style;
                if (style != null)
                    Style = style;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (Scale scale in this.Scales)
            {
                if (scale is RadialScale && scale.ScaleLayout == null)
                    scale.ScaleLayout = this.ScaleLayout;
            }
            templateApplied = true;
            Draw();
        }

        protected override void OnScaleLayoutChanged(ScaleLayout oldValue, ScaleLayout newValue)
        {
            base.OnScaleLayoutChanged(oldValue, newValue);
            // Scales that follow the gauge take its new layout; a layout set on a scale is kept.
            foreach (Scale item in Scales)
            {
                if (item is RadialScale && (item.ScaleLayout == null || item.ScaleLayout == oldValue))
                    item.ScaleLayout = newValue;
            }
        }

        protected override void Draw()
        {
            if (!templateApplied)
                return;
            base.Draw();
        }

        protected override void CreateDefaultScale()
        {
            this.scales.Add(new RadialScale());
        }
    }

    /// <summary>
    /// The layout of a radial scale: where its arc starts, how far it turns and which way.
    /// </summary>
    public class RadialScaleLayout : ScaleLayout
    {
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(RadialScaleLayout), new PropertyMetadata(225.0));

        public static readonly DependencyProperty RotationAngleProperty =
            DependencyProperty.Register("RotationAngle", typeof(double), typeof(RadialScaleLayout), new PropertyMetadata(270.0));

        public static readonly DependencyProperty SweepDirectionProperty =
            DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(RadialScaleLayout), new PropertyMetadata(SweepDirection.Clockwise));

        /// <summary>
        /// Gets or sets the angle of the scale's minimum, in degrees clockwise from the top, as
        /// RadialGaugeType gives its start angles.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the angle, in degrees, between the scale's minimum and maximum.
        /// </summary>
        public double RotationAngle
        {
            get { return (double)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        public SweepDirection SweepDirection
        {
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }
    }

    /// <summary>
    /// A scale along an arc: a value's angle runs from the start angle at the minimum through the
    /// rotation angle at the maximum.
    /// </summary>
    public class RadialScale : Scale
    {
        private bool templateApplied;

        public RadialScale()
        {
            DefaultStyleKey = typeof(RadialScale);
        }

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
    }

    /// <summary>
    /// A range of a radial scale: its strip, tick marks and annotations along the arc.
    /// </summary>
    public class RadialRange : Range
    {
        private bool templateApplied;
        private RadialStrip strip;
        private RadialTickMarkGroup tickMarks;
        private RadialAnnotationGroup annotations;
        private double calculatedSize;

        public RadialRange()
        {
            DefaultStyleKey = typeof(RadialRange);
            strip = new RadialStrip(Context);
            tickMarks = new RadialTickMarkGroup(Context);
            annotations = new RadialAnnotationGroup(Context);
        }

        /// <summary>
        /// The radius of the range: a fraction of the scale's.
        /// </summary>
        internal double CalculatedSize
        {
            get { return calculatedSize; }
        }

        internal RadialTickMarkGroup TickMarks
        {
            get { return tickMarks; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (templateApplied)
                return;
            ScaledGauge gauge = this.ScaleContext.Gauge as ScaledGauge;
            gauge.StripCanvas.Children.Add(strip);
            gauge.TickMarkCanvas.Children.Add(tickMarks);
            gauge.AnnotationCanvas.Children.Add(annotations);
            templateApplied = true;
            Draw();
        }

        internal override void Draw()
        {
            if (!templateApplied || ScaleContext == null)
                return;
            calculatedSize = (this.ScaleContext.Scale as RadialScale).CalculatedSize * Size;
            base.Draw();
            tickMarks.Draw();
            strip.Draw();
            annotations.Draw();
        }

        /// <summary>
        /// Aims for roughly one step per 40 pixels along the arc.
        /// </summary>
        public double CalculateDefaultStep()
        {
            RadialScale scale = this.ScaleContext.Scale as RadialScale;
            double arcLength = CalculatedSize * Math.Abs(scale.CalculatedRotationAngle);
            int totalCount = (int)Math.Round(arcLength / 40) + 1;
            return CalculateDefaultStep(totalCount);
        }
    }
}
