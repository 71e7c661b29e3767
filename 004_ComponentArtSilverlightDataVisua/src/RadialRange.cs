/*
 * Places a radial scale's strip, tick marks and annotations on the owning gauge's shared canvases,
 * then redraws them at a radius scaled from the scale's. OnApplyTemplate adds the three parts to
 * the canvases and sets templateApplied, after which Draw runs. Draw sets the range's radius
 * before base.Draw and the parts draw.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// A range of a radial scale: its strip, tick marks and annotations along the arc.
    /// </summary>
    public class RadialRange : Range
    {
        #region Fields

        private bool templateApplied;
        private RadialStrip strip;
        private RadialTickMarkGroup tickMarks;
        private RadialAnnotationGroup annotations;
        private double calculatedSize;

        #endregion

        #region Constructor

        public RadialRange()
        {
            DefaultStyleKey = typeof(RadialRange);
            strip = new RadialStrip(Context);
            tickMarks = new RadialTickMarkGroup(Context);
            annotations = new RadialAnnotationGroup(Context);
        }

        #endregion

        #region Properties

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

        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Returning on a reapplied template keeps the three parts from being added to the
            // canvases a second time.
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
            // For example, a scale radius of 100 with Size 0.8 gives 80.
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
            // Abs is needed because a clockwise sweep gives a negative rotation angle.
            double arcLength = CalculatedSize * Math.Abs(scale.CalculatedRotationAngle);
            // For example, radius 80 over 270° (4.712 rad) gives an arc of about 377 pixels:
            // Round(9.42) is 9, plus 1 gives 10.
            int totalCount = (int)Math.Round(arcLength / 40) + 1;
            return CalculateDefaultStep(totalCount);
        }

        #endregion
    }
}
