/*
 * Represents a range on a linear gauge scale that owns three child visuals, a strip, a tick-mark
 * group and an annotation group, all built from the range's Context. On the first template
 * application it hangs each child on the matching canvas of the LinearGauge and draws. Each Draw
 * computes the range's pixel length from the scale before the base draw, then the tick marks,
 * strip and annotations render in that order. Two helpers derive a default tick step and evenly
 * spaced points from the scale's geometry.
 */
using System;
using System.Windows.Controls;
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class LinearRange : Range
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the LinearRange
        /// </summary>
        public LinearRange()
        {
            // The children are built here, sharing this range's context, so they already exist
            // when the template adds them to the gauge canvases.
            DefaultStyleKey = typeof(LinearRange);
            strip = new LinearStrip(Context);
            tickMarks = new LinearTickMarkGroup(Context);
            annotations = new LinearAnnotationGroup(Context);
        }

        #endregion


        #region Field Declarations

        private bool templateApplied;
        private LinearStrip strip;
        private LinearTickMarkGroup tickMarks;
        private LinearAnnotationGroup annotations;
        private Canvas stripCanvas;
        private Canvas tickMarkCanvas;
        private Canvas annotationCanvas;
        /// <summary>
        /// Pixel length of the range; it stays zero until the first Draw runs
        /// CalculateLocalGeometry.
        /// </summary>
        private double calculatedSize;

        #endregion

        #region Properties

        internal double CalculatedSize
        {
            get
            {
                return calculatedSize;
            }
        }

        internal LinearAnnotationGroup Annotations
        {
            get 
            {
                return annotations;
            }
        }

        internal LinearTickMarkGroup TickMarks
        {
            get
            {
                return tickMarks;
            }
        }

        #endregion


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Later template applications stop here, so the children, already placed, are not
            // added to the canvases a second time.
            if (templateApplied)
            {
                return;
            }
            LinearGauge linearGauge = this.ScaleContext.Gauge as LinearGauge;
            stripCanvas = linearGauge.StripCanvas;
            stripCanvas.Children.Add(strip);
            tickMarkCanvas = linearGauge.TickMarkCanvas;
            tickMarkCanvas.Children.Add(tickMarks);
            annotationCanvas = linearGauge.AnnotationCanvas;
            annotationCanvas.Children.Add(annotations);
            templateApplied = true;
            Draw();
        }

        internal override void Draw()
        {
            if (!templateApplied || ScaleContext == null)
            {
                return;
            }
            // The geometry comes first because the children read CalculatedSize while they draw.
            CalculateLocalGeometry();
            base.Draw();
            tickMarks.Draw();
            strip.Draw();
            annotations.Draw();
        }

        private void CalculateLocalGeometry()
        {
            // The scale's pixel length times the range's Size fraction: a 400 pixel scale with
            // Size 0.5 gives 200.
            calculatedSize = (this.ScaleContext.Scale as LinearScale).CalculatedSize * Size;
        }

        public double CalculateDefaultStep()
        {
            int stepsPerSize = 40;
            // One step per 40 pixels, plus one: a CalculatedSize of 200 gives 200 / 40 = 5, so 6
            // is passed to the base overload.
            int totalCount = (int)Math.Round(CalculatedSize / stepsPerSize) + 1;
            return CalculateDefaultStep(totalCount);
        }

        internal System.Windows.Point[] CalculatePointRange(int totalCount)
        {
            return (ScaleContext.Scale as LinearScale).CalculatePointRange(Minimum, Maximum, totalCount);
        }
    }
}
