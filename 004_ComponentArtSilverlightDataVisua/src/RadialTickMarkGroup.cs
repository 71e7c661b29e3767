/*
 * Defines the major and minor tick mark controls and lays them out around a radial gauge range.
 * RadialTickMarkGroup keeps two canvases, minors added before majors so majors render on top. On
 * each Draw it recomputes tick values and angles from the range and scale, adds or removes tick
 * controls to match, then positions each one. Placing a tick sets its Canvas position plus a scale
 * and rotate transform, and saves the inputs in the tick's Tag as a TickMarkPlot so the
 * SizeChanged handler can place it again once layout gives it a real size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{

    public abstract class TickMark : Control
    {
        public TickMark()
            : base()
        {

        }
    }
    public class MajorTickMark : TickMark
    {
        public MajorTickMark()
            : base()
        {
            // DefaultStyleKey makes each tick kind pick up its own default style.
            this.DefaultStyleKey = typeof(MajorTickMark);
        }
    }
    public class MinorTickMark : TickMark
    {
        public MinorTickMark()
            : base()
        {
            this.DefaultStyleKey = typeof(MinorTickMark);
        }
    }
    /// <summary>
    /// Inputs of one tick placement, kept in the tick's Tag so it can be placed again after a size
    /// change.
    /// </summary>
    internal class TickMarkPlot
    {
        public Point Point { get; set; }
        public double Angle { get; set; }
        public double Size { get; set; }
        public double Offset { get; set; }
        public RangePosition Position { get; set; }
        public TickMarkStretch Stretch { get; set; }
        public RangeMappingMode MappingMode { get; set; }
        public TickMarkOrientation Orientation { get; set; }
    }

    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    internal class RadialTickMarkGroup : Container
    {
        private RangeContext rangeContext;
        private bool templateApplied;
        /// <summary>
        /// Empty arrays rather than null, so MajorValues and MajorAngles can be read before the
        /// first Draw.
        /// </summary>
        private double[] majorValues = new double[0];
        private double[] majorAngles = new double[0];
        private double[] minorValues = new double[0];
        private double[] minorAngles = new double[0];
        private Canvas majorTickMarks;
        private Canvas minorTickMarks;

        internal RadialTickMarkGroup(RangeContext rangeContext)
        {
            this.rangeContext = rangeContext;
        }
        /// <summary>
        /// Values from the latest CreateTickMarks, index-aligned with MajorAngles; empty when major
        /// ticks are hidden.
        /// </summary>
        internal double[] MajorValues
        {
            get { return this.majorValues; }
        }
        internal double[] MajorAngles
        {
            get { return this.majorAngles; }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The canvases are created here, so Draw must not run before the template; minors are
            // added first so majors draw over them.
            this.minorTickMarks = new Canvas();
            this.majorTickMarks = new Canvas();
            this.LayoutRoot.Children.Add(this.minorTickMarks);
            this.LayoutRoot.Children.Add(this.majorTickMarks);
            this.templateApplied = true;
            this.Draw();
            
        }
        internal void Draw()
        {
            if (!this.templateApplied)
                return;

            this.CreateTickMarks();

            RadialRange range = this.rangeContext.Range as RadialRange;

            this.majorTickMarks.Visibility = range.MajorTickMarkVisibility;
            this.minorTickMarks.Visibility = range.MinorTickMarkVisibility;
            

            // Child i pairs with value i because CreateTickMarks has just matched child counts to
            // the value arrays.
            for (int i = 0, n = this.majorValues.Length; i < n; i++)
            {
                if (this.majorTickMarks != null)
                {
                    MajorTickMark tickMark = (MajorTickMark)this.majorTickMarks.Children[i];
                    this.PlotTickMark(tickMark, this.majorAngles[i], range.MajorTickMarkSize, range.MajorTickMarkOffset, range.MajorTickMarkPosition, range.MajorTickMarkStretch, range.MajorTickMarkMappingMode, range.MajorTickMarkOrientation);
                }
            }
            for (int i = 0, n = this.minorValues.Length; i < n; i++)
            {
                if (this.minorTickMarks != null)
                {
                    MinorTickMark tickMark = (MinorTickMark)this.minorTickMarks.Children[i];
                    this.PlotTickMark(tickMark, this.minorAngles[i], range.MinorTickMarkSize, range.MinorTickMarkOffset, range.MinorTickMarkPosition, range.MinorTickMarkStretch, range.MinorTickMarkMappingMode, range.MinorTickMarkOrientation);
                }
            }
        }
        private void CreateTickMarks()
        {
            RadialRange range = this.rangeContext.Range as RadialRange;
            RadialScale scale = this.rangeContext.Scale as RadialScale;

            // NaN means no step was set, so the range's default step is used.
            double tickMarkStep = range.MajorTickMarkStep;
            if (Double.IsNaN(range.MajorTickMarkStep))
                tickMarkStep = range.CalculateDefaultStep();
            bool tickMarks = range.MajorTickMarkVisibility == Visibility.Visible;
            // Hidden tick marks get no values, which removes their controls below.
            this.majorValues = tickMarks ? range.CalculateValueRange(tickMarkStep) : new double[0];
            this.majorAngles = tickMarks ? scale.CalculateAngleRange(this.majorValues) : new double[0];

            int majors = this.majorValues.Length;
            UIElementCollection majorElements = this.majorTickMarks.Children;
            // Trimming from the end and unhooking SizeChanged keeps removed ticks from being
            // placed again.
            while (majorElements.Count > majors)
            {
                
                MajorTickMark last = (majorElements[majorElements.Count - 1] as MajorTickMark);
                last.SizeChanged -= this.tickMark_SizeChanged;
                
                majorElements.RemoveAt(majorElements.Count - 1);
            }
            while (majorElements.Count < majors)
            {
                MajorTickMark tickMark = new MajorTickMark();
                tickMark.SizeChanged += this.tickMark_SizeChanged;
                // A template is applied only when a tick is created; existing ticks keep theirs.
                if (range.MajorTickMarkTemplate != null)
                    tickMark.Template = range.MajorTickMarkTemplate;

                majorElements.Add(tickMark);
            }

            double minorTickMarkStep = range.MinorTickMarkStep;
            // The default minor step divides the major step: by 5 when it is a multiple of 5 (10 →
            // 2), by 4 when it is even and a quarter of it is even (8 → 2), otherwise by 2 (4 → 2,
            // 3 → 1.5). The major step is used even when major ticks are hidden.
            if (Double.IsNaN(range.MinorTickMarkStep))
            {
                if (tickMarkStep % 5 == 0)
                    minorTickMarkStep = tickMarkStep / 5;
                else if (tickMarkStep % 2 == 0 && (tickMarkStep / 4) % 2 == 0)
                    minorTickMarkStep = tickMarkStep / 4;
                else
                    minorTickMarkStep = tickMarkStep / 2;
            }

            bool minorTickMarks = range.MinorTickMarkVisibility == Visibility.Visible;
            this.minorValues = minorTickMarks ? range.CalculateValueRange(minorTickMarkStep, 0, true) : new double[0];
            this.minorAngles = minorTickMarks ? scale.CalculateAngleRange(this.minorValues) : new double[0];

            int minors = this.minorValues.Length;
            UIElementCollection minorElements = this.minorTickMarks.Children;
            while (minorElements.Count > minors)
            {

                MinorTickMark last = (minorElements[minorElements.Count - 1] as MinorTickMark);
                last.SizeChanged -= this.tickMark_SizeChanged;
                minorElements.RemoveAt(minorElements.Count - 1);
            }
            while (minorElements.Count < minors)
            {   
                MinorTickMark tickMark = new MinorTickMark();
                tickMark.SizeChanged += this.tickMark_SizeChanged;
                if (range.MinorTickMarkTemplate != null)
                    tickMark.Template = range.MinorTickMarkTemplate;
                
                minorElements.Add(tickMark);
            }

            
        }
        private void tickMark_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //re-plot this tick mark after it is measured and has a real size
            TickMark tickMark;
            tickMark = sender as TickMark;
            if(tickMark != null && tickMark.Tag is TickMarkPlot)
            {
                this.PlotTickMark(tickMark, tickMark.Tag as TickMarkPlot);
                return;
            }
            // Without a stored plot the tick has never been placed, so the whole group is redrawn.
            this.Draw();
        }
        private void PlotTickMark(TickMark tickMark, TickMarkPlot plot)
        {
            this.PlotTickMark(tickMark, plot.Angle, plot.Size, plot.Offset, plot.Position, plot.Stretch, plot.MappingMode, plot.Orientation);
        }
        /// <summary>
        /// Saves the inputs first so a later SizeChanged can repeat this placement exactly.
        /// </summary>
        private void PlotTickMark(TickMark tickMark, double angle, double size, double offset, RangePosition position, TickMarkStretch stretch, RangeMappingMode mappingMode, TickMarkOrientation orientation)
        {
            TickMarkPlot plot = new TickMarkPlot() 
            {
              Angle = angle,
              Size = size,
              Offset = offset,
              Position = position,
              Stretch = stretch,
              MappingMode = mappingMode,
              Orientation = orientation
            };
            tickMark.Tag = plot;

            RadialRange range = this.rangeContext.Range as RadialRange;
            
            // Applying the template and measuring gives the tick a natural size; while ActualWidth
            // is still 0 the ratio falls back to 1 and no scale is applied, and the SizeChanged
            // pass corrects it.
            tickMark.ApplyTemplate();
            tickMark.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            
            // Unstretched ticks keep their natural length, so size becomes ActualWidth in pixels
            // and the mapping mode does not scale it.
            if (stretch == TickMarkStretch.None)
                size = tickMark.ActualWidth;

            double rangeSize = range.CalculatedSize;
            // Relative mode treats size and offset as fractions of the range radius.
            if(mappingMode == RangeMappingMode.RelativeToRangeSize)
            {
                if (stretch != TickMarkStretch.None)
                    size *= rangeSize;
                offset *= rangeSize;
            }

            // The ratio stretches the natural width to the wanted length; e.g. size 0.1 relative
            // on radius 100 gives 10 pixels, and a natural width of 20 gives ratio 0.5.
            double ratio = tickMark.ActualWidth == 0 ? 1 : size / tickMark.ActualWidth;
            // Half the tick's height, also scaled under Uniform, shifts it across the radius so
            // its thickness is centred on the radial line.
            double ratioOffset = (stretch == TickMarkStretch.Uniform ? ratio : 1) * tickMark.ActualHeight * 0.5;

            double positionOffset = 0;
            // Inside ends the tick at the range radius, Middle centres it there, and other
            // positions start it there.
            if (position == RangePosition.Inside)
                positionOffset = -1 * size;
            else if (position == RangePosition.Middle)
                positionOffset = -0.5 * size;
            double rangeOffset = rangeSize + positionOffset + offset;

            // Perpendicular direction used for the half-height shift.
            double angleRight = angle + Math.PI / 2;

            RadialScale scale = this.rangeContext.Scale as RadialScale;
            Point point = new Point();
            // Inverted ticks start at the outer end and are turned an extra 180 degrees so they
            // point back toward the center; the sideways shift changes sign to match.
            if(orientation == TickMarkOrientation.Inverted)
            {
                point.X = scale.CalculatedCenterPoint.X + (rangeOffset + size) * Math.Cos(angle) - ratioOffset * Math.Cos(angleRight);
                point.Y = scale.CalculatedCenterPoint.Y - (rangeOffset + size) * Math.Sin(angle) + ratioOffset * Math.Sin(angleRight);
            }
            else
            {
                point.X = scale.CalculatedCenterPoint.X + (rangeOffset) * Math.Cos(angle) + ratioOffset * Math.Cos(angleRight);
                point.Y = scale.CalculatedCenterPoint.Y - (rangeOffset) * Math.Sin(angle) - ratioOffset * Math.Sin(angleRight);
            }
            Canvas.SetLeft(tickMark, point.X);
            Canvas.SetTop(tickMark, point.Y);

            //Scale to size
            ScaleTransform scaleTransform = new ScaleTransform();
            if (tickMark.ActualWidth > 0)
            {
                scaleTransform.ScaleX = ratio;
                if(stretch == TickMarkStretch.Uniform)
                    scaleTransform.ScaleY = ratio;
            }

            //Rotate
            RotateTransform rotateTransform = new RotateTransform();
            // Positive degrees rotate clockwise on screen while angle runs counter-clockwise in
            // radians, hence the negation; e.g. angle π/2 (straight up) gives −90 degrees.
            rotateTransform.Angle = (-1 * angle * 180 / Math.PI) + (orientation == TickMarkOrientation.Inverted ? 180 : 0) ;

            // Scaling comes before rotation, so ScaleX stretches the tick's length and ScaleY
            // (Uniform only) its thickness before it is turned onto the radius.
            TransformGroup transforms = new TransformGroup();
            transforms.Children.Add(scaleTransform);
            transforms.Children.Add(rotateTransform);

            tickMark.RenderTransform = transforms;
        }
    }

}
