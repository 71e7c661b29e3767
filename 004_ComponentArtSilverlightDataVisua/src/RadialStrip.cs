/*
 * Draws a colored band along a radial gauge range, either as one image of a computed angular color
 * gradient clipped to a tapered band shape, or as one filled path per color stop. Draw first makes
 * the LayoutRoot children match the current color stops through CreateStripItems (one Image for a
 * gradient, one Path per stop otherwise), then the matching draw method fills them. Color stops
 * come from the gauge when this range is the gauge's main range and the gauge has stops, and from
 * the range otherwise. Drawing is skipped until OnApplyTemplate sets templateApplied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Resources;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    internal class RadialStrip : Container
    {
        /// <summary>
        /// Supplies the range, scale and gauge this strip reads; each draw method casts them to the
        /// radial types.
        /// </summary>
        private RangeContext rangeContext;
        /// <summary>
        /// Set once the template is applied; Draw and CreateStripItems do nothing before that.
        /// </summary>
        private bool templateApplied = false;
        /// <summary>
        /// Transition kind the current children were built for; when the color stops switch kind,
        /// CreateStripItems clears the children so Images and Paths are never mixed.
        /// </summary>
        private ColorStopTransition transition;
        internal RadialStrip(RangeContext rangeContext)
        {
            this.rangeContext = rangeContext;
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            templateApplied = true;
            // Draws at once, because any Draw call made before the template was ignored.
            this.Draw();
        }
        internal void Draw()
        {
            if (!templateApplied)
                return;
            // Children must be reconciled first, because both draw methods index
            // LayoutRoot.Children by the count CreateStripItems leaves.
            CreateStripItems();
            if (transition == ColorStopTransition.Gradient)
                DrawGradientStrip();
            else
                DrawSolidStrip();

        }
        private void DrawGradientStrip()
        {
            RadialRange range = this.rangeContext.Range as RadialRange;
            RadialScale scale = this.rangeContext.Scale as RadialScale;
            RadialGauge gauge = this.rangeContext.Gauge as RadialGauge;
            int segmentCount = this.LayoutRoot.Children.Count;
            ColorStopCollection colorStops;
            // Gauge stops always show the strip, while range stops follow the range's
            // StripVisibility.
            if (this.UseGaugeColorStops)
            {
                colorStops = gauge.ColorStops;
                this.LayoutRoot.Visibility = Visibility.Visible;
            }
            else
            {
                colorStops = range.ColorStops;
                this.LayoutRoot.Visibility = range.StripVisibility; ;
            }

            if (this.LayoutRoot.Visibility == Visibility.Collapsed || segmentCount == 0 || colorStops.Count == 0)
            {
                return;
            }
            ((this.LayoutRoot.Children[0]) as Image).Source = this.GetBitmapSource() as ImageSource;

            // The bitmap covers the whole range sweep; the clip built below trims it to the band
            // shape.
            double rangeSize = range.CalculatedSize;
            double rangeAngleStart = scale.CalculateAngle(range.Minimum);
            double rangeAngleEnd = scale.CalculateAngle(range.Maximum);

            // One vertex pair per section: at least 6, and otherwise about one per 3 units of arc
            // length at the range radius (angle span in radians times radius, divided by 3).
            // Example: a span of π/2 at radius 100 gives 157.08 / 3, so 52 sections.
            int sectionCount = (int)Math.Max(6, Math.Abs(rangeAngleEnd - rangeAngleStart) * rangeSize / 3);
            double[] sectionAngles = scale.CalculateAngleRange(range.Minimum, range.Maximum, sectionCount);

            double stripOffset = range.StripOffset;
            double stripStartSize = range.StripStartSize;
            double stripEndSize = range.StripEndSize;
            
            // In relative mode the sizes and the offset are fractions of the range radius; e.g.
            // StripEndSize 0.1 on a radius of 150 becomes 15 pixels.
            if (range.StripMappingMode == RangeMappingMode.RelativeToRangeSize)
            {
                stripStartSize *= rangeSize;
                stripEndSize *= rangeSize;
                stripOffset *= rangeSize;
            }

            // Segments hold 2 × sectionCount points: the first half walks the outer edge from
            // start to end and the second half walks the inner edge back, so the figure closes
            // into one band.
            PathFigure figure = new PathFigure();
            for (int i = 0, n = sectionCount * 2; i < n; i++)
                figure.Segments.Add(new LineSegment());
            for (int i = 0; i < sectionCount; i++)
            {
                var sectionAngle = sectionAngles[i];
                // Width tapers linearly from start size to end size; sectionCount is at least 6,
                // so the divisor is never zero.
                var sectionSize = stripStartSize + (stripEndSize - stripStartSize) * (i / (double)(sectionCount - 1));

                double position;
                // Inside puts the band fully within the range radius, Middle centres it on that
                // radius, and any other position puts its inner edge on it.
                if (range.StripPosition == RangePosition.Inside)
                    position = -1 * sectionSize;
                else if (range.StripPosition == RangePosition.Middle)
                    position = -0.5 * sectionSize;
                else
                    position = 0;
                double rangeOffset = rangeSize + position + stripOffset;

                LineSegment outerPoint = (LineSegment)figure.Segments[i];
                // Y is subtracted because screen Y grows downward while positive angles point
                // upward.
                outerPoint.Point = new Point(
                            scale.CalculatedCenterPoint.X + (rangeOffset + sectionSize) * Math.Cos(sectionAngle),
                            scale.CalculatedCenterPoint.Y - (rangeOffset + sectionSize) * Math.Sin(sectionAngle));

                // Inner points fill the list from the end, so index 2n − 1 − i mirrors outer index
                // i.
                LineSegment innerPoint = (LineSegment)figure.Segments[sectionCount * 2 - i - 1];
                innerPoint.Point = new Point(
                            scale.CalculatedCenterPoint.X + (rangeOffset) * Math.Cos(sectionAngle),
                            scale.CalculatedCenterPoint.Y - (rangeOffset) * Math.Sin(sectionAngle));

                // The first inner point is also the last segment, so starting there closes the
                // outline.
                if (i == 0)
                    figure.StartPoint = innerPoint.Point;
            }

            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            // Clipping LayoutRoot masks the gradient Image to the band.
            this.LayoutRoot.Clip = geometry;
        }
        private void DrawSolidStrip()
        {
            RadialRange range = this.rangeContext.Range as RadialRange;
            RadialScale scale = this.rangeContext.Scale as RadialScale;
            RadialGauge gauge = this.rangeContext.Gauge as RadialGauge;
            int segmentCount = this.LayoutRoot.Children.Count;
            ColorStopCollection colorStops;
            if (this.UseGaugeColorStops)
            {
                colorStops = gauge.ColorStops;
                this.LayoutRoot.Visibility = Visibility.Visible;
            }
            else
            {
                colorStops = range.ColorStops;
                this.LayoutRoot.Visibility = range.StripVisibility; ;
            }

            if (this.LayoutRoot.Visibility == Visibility.Collapsed || segmentCount == 0 || colorStops.Count == 0)
            {
                return;
            }
            // Sorting by offset lets each Path span from its stop to the next one; indexing
            // sorted[s + 1] relies on CreateStripItems having made exactly one Path per stop.
            ColorStop[] sorted = colorStops.ToSortedArray();
            
            double rangeSize = range.CalculatedSize;
            double boundAngleStart = scale.CalculateAngle(range.Minimum);
            double boundAngleEnd = scale.CalculateAngle(range.Maximum);
            double boundAngleDiff = boundAngleEnd - boundAngleStart;
            
            double boundDiff = range.Maximum - range.Minimum;

            for (int s = 0; s < segmentCount; s++)
            {
                ColorStop colorStop = sorted[s];

                double offsetStart;
                double offsetEnd;
                // The first bar is pinned to the range start and the last to its end, whatever
                // their stop offsets; between them each bar runs from its stop to the next.
                // Example with absolute values on a 0 to 200 range and stops at 0, 50 and 150: the
                // bars cover fractions 0 to 0.25, 0.25 to 0.75 and 0.75 to 1.
                if (colorStops.MappingMode == ColorStopMappingMode.AbsoluteValues)
                {
                    offsetStart = s == 0 ? 0 : (colorStop.Offset - range.Minimum) / boundDiff;
                    offsetEnd = s == segmentCount - 1 ? 1 : (sorted[s + 1].Offset - range.Minimum) / boundDiff;
                }
                else
                {
                    offsetStart = s == 0 ? 0 : colorStop.Offset;
                    offsetEnd = s == segmentCount - 1 ? 1 : sorted[s + 1].Offset;
                }


                double rangeDiff = range.Maximum - range.Minimum;
                // Fractions are turned back into values so the scale can map them to angles.
                double rangeBarStart = range.Minimum + rangeDiff * offsetStart;
                double rangeBarEnd = range.Minimum + rangeDiff * offsetEnd;

                double barAngleStart = scale.CalculateAngle(rangeBarStart);
                double barAngleEnd = scale.CalculateAngle(rangeBarEnd);

                // Same section rule as the gradient strip, applied to this bar's own angle span.
                int sectionCount = (int)Math.Max(6, Math.Abs(barAngleEnd - barAngleStart) * rangeSize / 3);
                double[] sectionAngles = scale.CalculateAngleRange(rangeBarStart, rangeBarEnd, sectionCount);

                double stripOffset = range.StripOffset;
                // Widths at the bar ends are interpolated over the whole range's angle span, so
                // neighbouring bars meet with equal width and together taper like one strip.
                double barStartOffset = (barAngleStart - boundAngleStart) / boundAngleDiff;
                double barEndOffset = (barAngleEnd - boundAngleStart) / boundAngleDiff;
                double stripStartSize = range.StripStartSize + barStartOffset * (range.StripEndSize - range.StripStartSize);
                double stripEndSize = range.StripStartSize + barEndOffset * (range.StripEndSize - range.StripStartSize);

                if (range.StripMappingMode == RangeMappingMode.RelativeToRangeSize)
                {
                    stripStartSize *= rangeSize;
                    stripEndSize *= rangeSize;
                    stripOffset *= rangeSize;
                }

                PathFigure figure = new PathFigure();
                for (int i = 0, n = sectionCount * 2; i < n; i++)
                    figure.Segments.Add(new LineSegment());
                for (int i = 0; i < sectionCount; i++)
                {
                    var sectionAngle = sectionAngles[i];
                    var sectionSize = stripStartSize + (stripEndSize - stripStartSize) * (i / (double)(sectionCount - 1));

                    double position;
                    if (range.StripPosition == RangePosition.Inside)
                        position = -1 * sectionSize;
                    else if (range.StripPosition == RangePosition.Middle)
                        position = -0.5 * sectionSize;
                    else
                        position = 0;
                    double rangeOffset = rangeSize + position + stripOffset;

                    LineSegment outerPoint = (LineSegment)figure.Segments[i];
                    outerPoint.Point = new Point(
                                scale.CalculatedCenterPoint.X + (rangeOffset + sectionSize) * Math.Cos(sectionAngle),
                                scale.CalculatedCenterPoint.Y - (rangeOffset + sectionSize) * Math.Sin(sectionAngle));

                    LineSegment innerPoint = (LineSegment)figure.Segments[sectionCount * 2 - i - 1];
                    innerPoint.Point = new Point(
                                scale.CalculatedCenterPoint.X + (rangeOffset) * Math.Cos(sectionAngle),
                                scale.CalculatedCenterPoint.Y - (rangeOffset) * Math.Sin(sectionAngle));

                    if (i == 0)
                        figure.StartPoint = innerPoint.Point;
                }

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);

                Path strip = this.LayoutRoot.Children[s] as Path;
                strip.Data = geometry;
                // Each bar is filled with the single color the stops give at its own stop offset.
                strip.Fill = new SolidColorBrush(colorStops.GetColor(colorStop.Offset));                
            }
        }
        private bool UseGaugeColorStops
        {
            //if range is the gauge's main range and the gauge has color stops then use gauge color stops
            //else use range color stops
            get
            {
                RadialRange range = this.rangeContext.Range as RadialRange;
                RadialGauge gauge = this.rangeContext.Gauge as RadialGauge;
                return gauge != null && range != null && range == gauge.MainRange && gauge.ColorStops.Count != 0;
            }
        }
        /// <summary>
        /// Same choice as UseGaugeColorStops: gauge stops for the main range when the gauge has
        /// any, and range stops otherwise.
        /// </summary>
        private ColorStopCollection GetColorStops()
        {
            if (this.UseGaugeColorStops)
            {
                RadialGauge gauge = this.rangeContext.Gauge as RadialGauge;
                return gauge.ColorStops;
            }
            else
            {
                RadialRange range = this.rangeContext.Range as RadialRange;
                return range.ColorStops;
            }
        }
        /// <summary>
        /// Fits LayoutRoot's children to what the draw methods expect: none when the range strip is
        /// hidden and gauge stops are not in use, one Image for a gradient with stops, otherwise
        /// one Path per stop (so none when there are no stops).
        /// </summary>
        private void CreateStripItems()
        {
            if (!this.templateApplied)
                return;

            int count = 0;
            RadialRange range = this.rangeContext.Range as RadialRange;
            RadialScale scale = this.rangeContext.Scale as RadialScale;

            UIElementCollection segments = this.LayoutRoot.Children;

            ColorStopCollection colorStops = this.GetColorStops();

            // Clearing on a transition change also drops the clip, which only the gradient mode
            // sets.
            if (colorStops.Transition != this.transition)
            {
                segments.Clear();
                this.transition = colorStops.Transition;
                this.LayoutRoot.Clip = null;
            }

            if (range.StripVisibility != Visibility.Visible
                && !this.UseGaugeColorStops)
                count = 0;
            else if (this.transition == ColorStopTransition.Gradient && colorStops.Count > 0)
                count = 1;
            else
                count = colorStops.Count;
            // Extra children are removed from the front; the remaining ones are reused and
            // redrawn.
            while (segments.Count > count)
                segments.RemoveAt(0);
            while (segments.Count < count)
            {
                if (this.transition == ColorStopTransition.Gradient)
                    segments.Add(new Image());
                else
                    segments.Add(new Path());
            }
        }

        #region Bitmap Transition Methods
        /// <summary>
        /// Renders the gradient as a control-sized bitmap, coloring each pixel by how far its polar
        /// angle around the scale center lies through the range's sweep; radius is not tested, so
        /// the clip from DrawGradientStrip gives the band its shape.
        /// </summary>
        public BitmapSource GetBitmapSource()
        {
            RadialGauge gauge = this.rangeContext.Gauge as RadialGauge;
            RadialScale scale = this.rangeContext.Scale as RadialScale;
            RadialRange range = this.rangeContext.Range as RadialRange;

            ColorStopCollection colorStops = this.GetColorStops();
            
            if(scale.CalculatedRotationAngle == 0)
                return null; //this happens when control has zero size and will cause bitmap creation exception
            
            int width = (int)Math.Round(gauge.ControlWidth);
            int height = (int)Math.Round(gauge.ControlHeight);

            var center = scale.CalculatedCenterPoint;
            // Pixel (j, i) maps to Cartesian coordinates newX = j − center.X and newY = center.Y −
            // i, with Y pointing up.
            double x = -1 * center.X;
            double y = center.Y;
            
            // Fractions of the scale where the range begins and ends; e.g. a 0 to 100 scale and a
            // 20 to 60 range give 0.2 and 0.6, so the range starts 20% into the scale's rotation
            // and spans 40% of it.
            double areaRatio = (range.Minimum - scale.Minimum) / (scale.Maximum - scale.Minimum);
            double valueRatio = (range.Maximum - scale.Minimum) / (scale.Maximum - scale.Minimum);

            double startAngle = scale.NormalizeAngle(scale.CalculatedStartAngle + areaRatio * scale.CalculatedRotationAngle);
            double rotationAngle = scale.CalculatedRotationAngle * (valueRatio - areaRatio);

            //when transition is absolute val there colors cannot be calculated until here because range values are not known
            Color[] colors = colorStops.MappingMode == ColorStopMappingMode.AbsoluteValues
                ? colorStops.GetColorRange(range.Minimum, range.Maximum, (width + height) * 2, ColorStopTransition.Gradient)
                : colorStops.GetColorRange((width + height) * 2, ColorStopTransition.Gradient);
            // (width + height) × 2 sets the resolution of the color lookup; a 200 × 100 control
            // gets 600 samples, so indices run from 0 to 599.
            int colorStopMax = colors.Length - 1;


            bool stripRelative = range.StripMappingMode == RangeMappingMode.RelativeToRangeSize;
            bool counterClockwise = scale.SweepDirection == SweepDirection.Counterclockwise;
            double rangeSize = range.CalculatedSize;
            double offset = range.StripOffset * (stripRelative ? rangeSize : 1);
            double pi2 = 2 * Math.PI;
            double angleEnd = startAngle + pi2;
            double outerRadius = rangeSize + range.StripEndSize * (stripRelative ? rangeSize : 1);
            double innerRadius = rangeSize + range.StripStartSize * (stripRelative ? rangeSize : 1);

            // Pbgra32 stores each pixel as one int with blue in the low byte and alpha in the high
            // byte, matching the packing below.
            WriteableBitmap bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
            int[] pixels = bitmap.Pixels;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int index = i * width + j;

                    double newX = j + x;
                    double newY = y - i;
                    double radius = Math.Sqrt(newX * newX + newY * newY);
                    double angle = 0;
                    // Asin gives −π/2 to π/2, and the center pixel keeps angle 0; mirroring for
                    // newX < 0 and adding 2π to negatives yields [0, 2π). Example: a pixel
                    // straight below the center gives asin(−1) = −π/2, then 3π/2, and one straight
                    // left gives π.
                    if (radius != 0)
                        angle = Math.Asin(newY / radius);
                    if (newX < 0)
                    {
                        angle = Math.PI - angle;
                    }
                    if (angle < 0)
                    {
                        angle += pi2;
                    }

                    double angleDiff;
                    // On one side of the start angle, chosen by sweep direction, the angle is
                    // measured with a full turn subtracted (−(angleEnd − angle) equals angle −
                    // startAngle − 2π), so the sweep can cross the 0/2π seam; dividing by
                    // rotationAngle makes 0 the range start and 1 its end.
                    if ((counterClockwise) ? angle <= startAngle : angle > startAngle)
                        angleDiff = -1 * (angleEnd - angle) / rotationAngle;
                    else
                        angleDiff = (angle - startAngle) / rotationAngle;

                    // Pixels outside the range's sweep are not written.
                    if (angleDiff < 0 || angleDiff > 1)
                    {
                        continue;
                    }
                    else
                    {
                        // Nearest color sample for this fraction; e.g. 0.5 with 600 samples picks
                        // round(299.5) = 300.
                        Color color = colors[(int)Math.Round(angleDiff * colorStopMax)];
                        pixels[index] = color.B | (color.G << 8) | (color.R << 16) | (color.A << 24);
                    }
                }
            }
            // Stride is width × 4 bytes per row.
            bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, width * 4, 0);
            return bitmap;
        }
        #endregion

    }
}
