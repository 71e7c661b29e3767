/*
 * Draws a range's coloured band along a linear scale as rectangles the size of the gauge, each
 * clipped to a four-sided polygon. Draw first matches the number of rectangles in LayoutRoot to
 * the colour stops, then fills them either with one gradient or with one solid colour per stop.
 * Colour stops come from the gauge when this range is the gauge's MainRange and the gauge has
 * stops, otherwise from the range itself. The band can taper from StripStartSize to StripEndSize,
 * optionally scaled by the range's pixel size, and is shifted across the scale line by
 * StripPosition and StripOffset. Nothing is drawn until the template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    internal class LinearStrip : Container
    {
        /// <summary>
        /// Supplies the range, scale and gauge that every drawing step reads.
        /// </summary>
        private RangeContext rangeContext;
        private bool templateApplied;

        #region Constructors

        internal LinearStrip(RangeContext rangeContext)
        {
            this.rangeContext = rangeContext;
        }

        #endregion


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            templateApplied = true;
            Draw();
        }


        internal void Draw()
        {
            if (!templateApplied)
            {
                return;
            }
            // Runs first because both drawing paths read LayoutRoot.Children.Count and index into
            // it.
            CreateStripItems();
            // Tests the same source that GetColorStops picks: gauge stops for the main range when
            // the gauge has any, otherwise the range's stops.
            if ((UseGaugeColorStops && (rangeContext.Gauge as LinearGauge).ColorStops.Transition == ColorStopTransition.Gradient)
                || (!UseGaugeColorStops && rangeContext.Range.ColorStops.Transition == ColorStopTransition.Gradient))
            {
                DrawGradientStrip();
            }
            else
            {
                DrawSolidStrip();
            }
        }

        private void DrawGradientStrip()
        {
            int length = LayoutRoot.Children.Count;
            LinearRange range = rangeContext.Range as LinearRange;
            LinearGauge linearGauge = rangeContext.Gauge as LinearGauge;
            ColorStopCollection colorStops;
            if (UseGaugeColorStops)
            {
                colorStops = linearGauge.ColorStops;
                LayoutRoot.Visibility = Visibility.Visible;
            }
            else
            {
                colorStops = range.ColorStops;
                LayoutRoot.Visibility = range.StripVisibility;
            }
            // Visibility ends up following range.StripVisibility in both branches.
            LayoutRoot.Visibility = range.StripVisibility;
            // Stops when the strip is hidden, no rectangle exists, or there are no colour stops.
            if (LayoutRoot.Visibility == Visibility.Collapsed
                || length == 0
                || colorStops.Count == 0)
            {
                return;
            }
            LinearScale linearScale = rangeContext.Scale as LinearScale;
            Point startPoint = linearScale.CalculatePoint(range.Minimum);
            Point endPoint = linearScale.CalculatePoint(range.Maximum);
            double sizePoint = range.CalculatedSize;
            double startPointSize = range.StripStartSize;
            double endPointSize = range.StripEndSize;
            double offset = range.StripOffset;
            // In relative mode the sizes and offset are fractions of the range's pixel length:
            // with CalculatedSize 200, a StripStartSize of 0.1 becomes 20 pixels.
            if (range.StripMappingMode == RangeMappingMode.RelativeToRangeSize)
            {
                startPointSize = startPointSize * sizePoint;
                endPointSize = endPointSize * sizePoint;
                offset = offset * sizePoint;
            }
            double dStart, dEnd;
            // Outside places the band wholly on the negative side of the scale line, Middle
            // centres it, and any other position starts it on the line; a 20 pixel Middle band
            // runs from -10 to +10 before the offset is added.
            if (range.StripPosition == RangePosition.Outside)
            {
                dStart = -1.0 * startPointSize;
                dEnd = -1.0 * endPointSize;
            }
            else if (range.StripPosition == RangePosition.Middle)
            {
                dStart = -0.5 * startPointSize;
                dEnd = -0.5 * endPointSize;
            }
            else
            {
                dStart = 0;
                dEnd = 0;
            }
            dStart += offset;
            dEnd += offset;

            LinearGradientBrush gradientBrush = new LinearGradientBrush();
            // Stops given as data values are converted using the range's Minimum and Maximum;
            // other stops are passed without bounds.
            if (colorStops.MappingMode == ColorStopMappingMode.RangeValue)
            {
                gradientBrush.GradientStops = colorStops.ToGradientStopCollection(range.Minimum, range.Maximum);
            }
            else
            {
                gradientBrush.GradientStops = colorStops.ToGradientStopCollection();
            }
            // The single rectangle covers the whole gauge so the gradient can be laid out in
            // control coordinates and then cut down by the clip.
            Rectangle rectangle = LayoutRoot.Children[0] as Rectangle;
            rectangle.Fill = gradientBrush;
            rectangle.Width = rangeContext.Gauge.ControlWidth;
            rectangle.Height = rangeContext.Gauge.ControlHeight;

            PathFigure pathFigure = new PathFigure();
            var pathSegments = pathFigure.Segments;
            if (linearScale.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                // The brush uses relative coordinates, so pixel positions are divided by the
                // rectangle size: a start X of 30 on a 300 pixel rectangle becomes 0.1, aligning
                // the gradient with the range ends.
                gradientBrush.StartPoint = new Point(startPoint.X / rectangle.Width, 0.0);
                gradientBrush.EndPoint = new Point(endPoint.X / rectangle.Width, 0.0);

                // Corners go start edge outer, start edge inner, end edge inner, end edge outer;
                // the position along the scale is cast to int, which truncates it to a whole
                // pixel.
                pathSegments.Add(new LineSegment() { Point = new Point((int)startPoint.X, startPoint.Y + dStart) });
                pathSegments.Add(new LineSegment() { Point = new Point((int)startPoint.X, startPoint.Y + dStart + startPointSize) });
                pathSegments.Add(new LineSegment() { Point = new Point((int)endPoint.X, endPoint.Y + dEnd + endPointSize) });
                pathSegments.Add(new LineSegment() { Point = new Point((int)endPoint.X, endPoint.Y + dEnd) });
            }
            else //linearScale.Orientation == System.Windows.Controls.Orientation.Vertical
            {
                gradientBrush.StartPoint = new Point(0.0, startPoint.Y / rectangle.Height);
                gradientBrush.EndPoint = new Point(0.0, endPoint.Y / rectangle.Height);

                pathSegments.Add(new LineSegment() { Point = new Point(startPoint.X + dStart, (int)startPoint.Y) });
                pathSegments.Add(new LineSegment() { Point = new Point(startPoint.X + dStart + startPointSize, (int)startPoint.Y) });
                pathSegments.Add(new LineSegment() { Point = new Point(endPoint.X + dEnd + endPointSize, (int)endPoint.Y) });
                pathSegments.Add(new LineSegment() { Point = new Point(endPoint.X + dEnd, (int)endPoint.Y) });

            }
            // Starting the figure at the fourth corner makes the first segment run back to corner
            // one, so the four segments trace every edge of the quadrilateral.
            pathFigure.StartPoint = (pathFigure.Segments[3] as LineSegment).Point;
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            // The clip trims the gauge-sized rectangle down to the band.
            rectangle.Clip = pathGeometry;
        }

        private void DrawSolidStrip()
        {
            int length = LayoutRoot.Children.Count;
            LinearRange range = rangeContext.Range as LinearRange;
            LinearGauge linearGauge = rangeContext.Gauge as LinearGauge;
            ColorStopCollection colorStops;
            if (UseGaugeColorStops)
            {
                colorStops = linearGauge.ColorStops;
                LayoutRoot.Visibility = Visibility.Visible;
            }
            else
            {
                colorStops = range.ColorStops;
                LayoutRoot.Visibility = range.StripVisibility;
            }
            LayoutRoot.Visibility = range.StripVisibility;
            if (LayoutRoot.Visibility == Visibility.Collapsed
                || length == 0
                || colorStops.Count == 0)
            {
                return;
            }
            double sizePoint = range.CalculatedSize;
            LinearScale linearScale = rangeContext.Scale as LinearScale;
            // Stops are sorted so that rectangle number i is paired with stop number i and the
            // next stop marks where its segment ends.
            var colorStopCollection = colorStops.ToSortedArray();

            Point startPoint = linearScale.CalculatePoint(range.Minimum);
            Point endPoint = linearScale.CalculatePoint(range.Maximum);
            double minMaxRange = range.Maximum - range.Minimum;
            // Vector from the range start to the range end, used below to turn a point back into a
            // fraction along the band.
            Point m = new Point()
            {
                X = endPoint.X - startPoint.X,
                Y = endPoint.Y - startPoint.Y
            };
            for (int index = 0; index < length; index++)
            {
                ColorStop colorStop = colorStopCollection[index];
                double startPosition, endPosition;
                // Positions are fractions of the range; the first segment always starts at 0 and
                // the last ends at 1. With value stops at 0, 50 and 80 on a 0 to 100 range the
                // segments are 0 to 0.5, 0.5 to 0.8 and 0.8 to 1.
                if (colorStops.MappingMode == ColorStopMappingMode.RangeValue)
                {
                    startPosition = index == 0 ? 0.0 : (colorStop.Offset - range.Minimum) / minMaxRange;
                    endPosition = index == (length - 1) ? 1.0 : (colorStopCollection[index + 1].Offset - range.Minimum) / minMaxRange;
                }
                else
                {
                    startPosition = index == 0 ? 0.0 : colorStop.Offset;
                    endPosition = index == (length - 1) ? 1.0 : colorStopCollection[index + 1].Offset;
                }
                
                double rangeLength = range.Maximum - range.Minimum;
                // Converts the fractions back to values so CalculatePoint can place the segment
                // ends on the scale.
                double startValue = range.Minimum + (rangeLength * startPosition);
                double endValue = range.Minimum + (rangeLength * endPosition);
                Point startPoint2 = linearScale.CalculatePoint(startValue);
                Point endPoint2 = linearScale.CalculatePoint(endValue);
                double stripOffset = range.StripOffset;
                double ratio1, ratio2;
                // Uses the X extent when the band has one, otherwise the Y extent, so both
                // orientations avoid dividing by a zero component.
                if (m.X != 0.0)
                {
                    ratio1 = (startPoint2.X - startPoint.X) / m.X;
                    ratio2 = (endPoint2.X - startPoint.X) / m.X;
                }
                else
                {
                    ratio1 = (startPoint2.Y - startPoint.Y) / m.Y;
                    ratio2 = (endPoint2.Y - startPoint.Y) / m.Y;
                }
                // Interpolates the taper: a start size of 10, end size of 30 and ratio 0.5 give a
                // width of 20 at that end of the segment.
                double length0 = range.StripStartSize + (ratio1 * (range.StripEndSize - range.StripStartSize));
                double length1 = range.StripStartSize + (ratio2 * (range.StripEndSize - range.StripStartSize));

                if (range.StripMappingMode == RangeMappingMode.RelativeToRangeSize)
                {
                    length0 = length0 * sizePoint;
                    length1 = length1 * sizePoint;
                    stripOffset = stripOffset * sizePoint;
                }

                double dStart, dEnd;
                if (range.StripPosition == RangePosition.Outside)
                {
                    dStart = -1.0 * length0;
                    dEnd = -1.0 * length1;
                }
                else if (range.StripPosition == RangePosition.Middle)
                {
                    dStart = -0.5 * length0;
                    dEnd = -0.5 * length1;
                }
                else
                {
                    dStart = 0;
                    dEnd = 0;
                }
                dStart += stripOffset;
                dEnd += stripOffset;

                Rectangle rectangle = LayoutRoot.Children[index] as Rectangle;
                // Each segment is filled with the single colour the collection returns for its own
                // stop offset.
                rectangle.Fill = new SolidColorBrush(colorStops.GetColor(colorStop.Offset));
                rectangle.Width = rangeContext.Gauge.ControlWidth;
                rectangle.Height = rangeContext.Gauge.ControlHeight;

                PathFigure pathFigure = new PathFigure();
                var segments = pathFigure.Segments;
                if (linearScale.Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    // Same corner order and truncation as the gradient path, applied to this
                    // segment's ends and widths.
                    segments.Add(new LineSegment() { Point = new Point((int)startPoint2.X, startPoint2.Y + dStart) });
                    segments.Add(new LineSegment() { Point = new Point((int)startPoint2.X, startPoint2.Y + dStart + length0) });
                    segments.Add(new LineSegment() { Point = new Point((int)endPoint2.X, endPoint2.Y + dEnd + length1) });
                    segments.Add(new LineSegment() { Point = new Point((int)endPoint2.X, endPoint2.Y + dEnd) });
                }
                else //linearScale.Orientation == System.Windows.Controls.Orientation.Vertical
                {
                    segments.Add(new LineSegment() { Point = new Point(startPoint2.X + dStart, (int)startPoint2.Y) });
                    segments.Add(new LineSegment() { Point = new Point(startPoint2.X + dStart + length0, (int)startPoint2.Y) });
                    segments.Add(new LineSegment() { Point = new Point(endPoint2.X + dEnd + length1, (int)endPoint2.Y) });
                    segments.Add(new LineSegment() { Point = new Point(endPoint2.X + dEnd, (int)endPoint2.Y) });
                }

                pathFigure.StartPoint = (pathFigure.Segments[3] as LineSegment).Point;
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                rectangle.Clip = pathGeometry;
            }
        }

        private void CreateStripItems()
        {
            int numChildrenNeeded = 0;
            LinearRange range = rangeContext.Range as LinearRange;
            LinearScale scale = rangeContext.Scale as LinearScale;
            ColorStopCollection colorStops = GetColorStops();

            // A hidden strip needs no rectangles; a gradient with stops needs one; otherwise one
            // per stop, which may be zero.
            if (range.StripVisibility == Visibility.Visible)
            {
                if (colorStops.Transition == ColorStopTransition.Gradient
                      && colorStops.Count > 0)
                {
                    numChildrenNeeded = 1;
                }
                else
                {
                    numChildrenNeeded = colorStops.Count;
                }
            }
            var children = LayoutRoot.Children;
            // Rectangles are removed from the front and new ones appended, so existing rectangles
            // are reused and get a fresh Fill and Clip on each draw.
            while (children.Count > numChildrenNeeded)
            {
                children.RemoveAt(0);
            }
            while (children.Count < numChildrenNeeded)
            {
                children.Add(new Rectangle()
                {
                    UseLayoutRounding = false
                });
            }
        }
        /// <summary>
        /// True only when this range is the gauge's MainRange and the gauge has a non-empty colour
        /// stop collection, letting the main range take the gauge's colours.
        /// </summary>
        private bool UseGaugeColorStops
        {
            get
            {
                LinearRange range = rangeContext.Range as LinearRange;
                LinearGauge linearGauge = rangeContext.Gauge as LinearGauge;
                return linearGauge != null
                        && range != null
                        && range == linearGauge.MainRange
                        && linearGauge.ColorStops != null
                        && linearGauge.ColorStops.Count != 0;
            }
        }

        /// <summary>
        /// Makes the same choice as UseGaugeColorStops, returning the gauge's stops when it holds
        /// and the range's stops otherwise.
        /// </summary>
        private ColorStopCollection GetColorStops()
        {
            LinearGauge linearGauge;
            if (UseGaugeColorStops)
            {
                linearGauge = rangeContext.Gauge as LinearGauge;
                return linearGauge.ColorStops;
            }
            LinearRange range = rangeContext.Range as LinearRange;
            return range.ColorStops;
        }
    }
}
