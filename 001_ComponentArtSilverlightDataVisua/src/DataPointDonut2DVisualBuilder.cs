/*
 * Builds the flat visual for one donut or pie slice and maps slice-relative coordinates to screen
 * points. BuildMainVisual first runs PrepareValues to store the shifted slice centre, then stacks
 * on one canvas the solid slice, a radial shade and three glare ellipses. The shade and each glare
 * ellipse are clipped to the same outline that BorderPolygon traces for hit testing. BorderPolygon
 * works in a y-up space and flips each point against the coordinate system height, and
 * Relative2Target works in that same y-up space.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Visual builder for 2D donut-like data points
    /// </summary>
    internal class DataPointDonut2DVisualBuilder : DataPointVisualBuilder
    {
        //Fields
        private Path slice;
        /// <summary>
        /// Slice centre after the pie centre is moved by DataPoint.Shift along the mid-angle; set
        /// by PrepareValues and read by CreateCoverReflection, so PrepareValues has to run first.
        /// </summary>
        private Point sliceCenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointDonut2DVisualBuilder"/> class.
        /// </summary>
        /// <param name="dataPoint">The owning data point.</param>
        internal DataPointDonut2DVisualBuilder(DataPoint dataPoint)
            : base(dataPoint)
        { }

        internal double R0
        {
            get { return DataPoint.R0; }
        }

        internal double R1
        {
            get { return DataPoint.R1; }
        }

        internal double Angle0
        {
            get { return DataPoint.ActualAngle0; }
        }

        internal double Angle1
        {
            get { return DataPoint.ActualAngle1; }
        }

        /// <summary>
        /// Midpoint of the ring as a fraction of the outer radius, used as a radial gradient
        /// offset; for R0 = 50 and R1 = 100 it gives (100 + 50) / 100 / 2 = 0.75.
        /// </summary>
        internal double RelativeRadiusMidpoint
        {
            get { return (R1 + R0) / R1 / 2; }
        }

        /// <summary>
        /// Inner radius as a fraction of the outer one, so 0.5 for R0 = 50 and R1 = 100, and 0 for
        /// a solid pie slice.
        /// </summary>
        internal double RelativeInnerRadius
        {
            get { return R0 / R1; }
        }

        #region Geometry

        /// <summary>
        /// Angles are in degrees and are turned into radians inline; the centre moves outward along
        /// the bisector (a0 + a1) / 2 by the slice's shift distance.
        /// </summary>
        private void PrepareValues()
        {
            double a0 = DataPoint.ActualAngle0;
            double a1 = DataPoint.ActualAngle1;
            double ca = 0.5 * (a0 + a1);

            //Tuning:
            double pieShift = DataPoint.Shift;
            Point pieCenter = DataPoint.Series.CoordinatesMapping.PieCenter;
            double pieCenterX = pieCenter.X + pieShift * Math.Cos(ca * Math.PI / 180);
            double pieCenterY = pieCenter.Y + pieShift * Math.Sin(ca * Math.PI / 180);
            sliceCenter = new Point(pieCenterX, pieCenterY);
        }

        #endregion Geometry
        /// <summary>
        /// The order of Children.Add sets the z-order: slice at the bottom, then shade, then the
        /// three glare layers on top; overlays are built before the canvas is handed to
        /// SetMainVisual.
        /// </summary>
        internal override void BuildMainVisual()
        {
            //Prepare geometric values:
            PrepareValues();

            //Pie slice canvas:
            Canvas sliceCanvas = new Canvas();
            sliceCanvas.Children.Clear();
            // The canvas spans the whole coordinate system because the slice geometry is in
            // coordinate-system pixels, not relative to the slice.
            sliceCanvas.Width = DataPoint.Series.CoordinateSystem.Width;
            sliceCanvas.Height = DataPoint.Series.CoordinateSystem.Height;

            //Pie slice:
            sliceCanvas.Children.Add(CreatePieSlice(DataPoint.ActualColor));

            //Shade
            sliceCanvas.Children.Add(CreateShade(sliceCanvas.Width, sliceCanvas.Height));

            //Cover reflection
            sliceCanvas.Children.Add(CreateCoverReflection(sliceCanvas.Width, sliceCanvas.Height));

            //Cover reflection
            sliceCanvas.Children.Add(CreateCoverReflection(sliceCanvas.Width - 4, sliceCanvas.Height - 4));

            //Cover reflection
            sliceCanvas.Children.Add(CreateCoverReflection(sliceCanvas.Width - 8, sliceCanvas.Height - 8));

            // Build visuals for overlays
            BuildOverlays();

            SetMainVisual(sliceCanvas);
        }

        /// <summary>
        /// The outline used for hit testing is also the one used for clipping and for the slice
        /// fill.
        /// </summary>
        internal override MultiPolygon HitTestPolygon()
        {
            return BorderPolygon(DataPoint.ActualAngle0, DataPoint.ActualAngle1);
        }


        internal override System.Windows.Media.Geometry GetClipArea()
        {
            return HitTestPolygon().GetGeometry();
        }

        /// <summary>
        /// Traces the outline of the ring sector between angles a0 and a1 in degrees, with y
        /// measured upward from the bottom of the coordinate system and then flipped by chartHeight
        /// into screen space.
        /// </summary>
        internal MultiPolygon BorderPolygon(double a0, double a1)
        {
            DataPoint dataPoint = DataPoint;
            double chartHeight = dataPoint.Series.CoordinateSystem.Height;
            double innerRadius = dataPoint.R0;
            double outerRadius = dataPoint.R1;
            int pointCount = Utils.NumberOfApproximationPoints(outerRadius, a1 - a0);
            // The span is split into pointCount - 1 steps, so the first arc point falls exactly on
            // a0 and the last on a1; with 90 degrees and 10 points each step is 10 degrees.
            double angleIncrement = (a1 - a0) / (pointCount - 1);
            double pieShift = dataPoint.Shift;
            double ca = 0.5 * (a0 + a1);
            Point pieCenter = dataPoint.Series.CoordinatesMapping.PieCenter;
            double pieCenterX = pieCenter.X + pieShift * Math.Cos(ca * Math.PI / 180);
            double pieCenterY = pieCenter.Y + pieShift * Math.Sin(ca * Math.PI / 180);
            SinglePolygon totalContour = new SinglePolygon();

            //Outer arc
            for (int i = 0; i < pointCount; i++)
            {
                double a = (a0 + i * angleIncrement) * Math.PI / 180;
                double cos = Math.Cos(a);
                double sin = Math.Sin(a);
                // Outer arc points run from a0 to a1; subtracting from chartHeight turns the y-up
                // value into a screen y.
                Point p = new Point(pieCenterX + cos * outerRadius,
                                    chartHeight - (pieCenterY + sin * outerRadius));
                totalContour.Add(p);
            }

            //Inner arc
            if (innerRadius == 0)
            {
                // A zero inner radius makes a pie wedge, so the contour closes through the single
                // centre point.
                Point p2 = new Point(pieCenterX, chartHeight - pieCenterY);
                totalContour.Add(p2);
            }
            else
            {
                // The inner arc is walked backward from a1 to a0, so the contour goes out along
                // the outer arc and back along the inner one and never crosses itself.
                for (int i = pointCount - 1; i >= 0; i--)
                {
                    double a = (a0 + i * angleIncrement) * Math.PI / 180;
                    double cos = Math.Cos(a);
                    double sin = Math.Sin(a);
                    Point p = new Point(pieCenterX + cos * innerRadius,
                                        chartHeight - (pieCenterY + sin * innerRadius));
                    totalContour.Add(p);
                }
            }

            return new MultiPolygon(totalContour);
        }

        /// <summary>
        /// Maps into screen space by flipping the y-up target point against the owning chart's
        /// mapping height.
        /// </summary>
        internal override Point Relative2Device(double xRelative, double yRelative, double zRelative)
        {
            Point p = Relative2Target(xRelative, yRelative);
            return new Point(p.X, Series.OwningChart.CoordinatesMapping.Height - p.Y);
        }


        internal Point Relative2Target(double xRelative, double yRelative)
        {
            // xRelative blends the radius from R0 at 0 to R1 at 1, and yRelative blends the angle
            // from Angle0 at 0 to Angle1 at 1; for example (0.5, 0.5) on R0 = 50, R1 = 100, 0 to
            // 90 degrees gives radius 75 at 45 degrees.
            double r = xRelative * R1 + (1 - xRelative) * R0;
            double pieShift = DataPoint.Shift;
            double ca = (Angle0 + Angle1) / 2;
            double a = yRelative * Angle1 + (1 - yRelative) * Angle0;
            Point pieCenter = Series.CoordinatesMapping.PieCenter; ;
            double pieCenterX = pieCenter.X + pieShift * Math.Cos(ca * Math.PI / 180);
            double pieCenterY = pieCenter.Y + pieShift * Math.Sin(ca * Math.PI / 180);
            double x = pieCenterX + r * Math.Cos(a * Math.PI / 180);
            double y = pieCenterY + r * Math.Sin(a * Math.PI / 180);
            return new Point(x, y);
        }

        /// <summary>
        /// Splits the shift distance into x and y components along the mid-angle; callers subtract
        /// yOffset because screen y grows downward.
        /// </summary>
        private void GetShiftOffsets(out double xOffset, out double yOffset)
        {
            double shift = DataPoint.Shift;
            double ca = (Angle0 + Angle1) / 2;
            xOffset = shift * Math.Cos(ca * Math.PI / 180);
            yOffset = shift * Math.Sin(ca * Math.PI / 180);
        }

        private PathGeometry ComputeSliceGeometry()
        {
            return BorderPolygon(DataPoint.ActualAngle0, DataPoint.ActualAngle1).GetGeometry();
        }

        private FrameworkElement CreatePieSlice(Color color)
        {
            slice = new Path();
            slice.Data = ComputeSliceGeometry();
            slice.Fill = new SolidColorBrush(color);
            return slice;
        }

        /// <summary>
        /// Radial brush for a ring-shaped shade: transparent at the ring midpoint, darkening to
        /// alpha 50 at the outer edge (offset 1) and at the inner edge (RelativeInnerRadius).
        /// </summary>
        private RadialGradientBrush GetShadeBrush()
        {
            byte alpha = 50;
            RadialGradientBrush brush = new RadialGradientBrush();
            GradientStop gs1 = new GradientStop();
            gs1.Color = Color.FromArgb(0, 0, 0, 0);
            // Each extra stop lies halfway between the previous stop and the edge. For R0 = 50 and
            // R1 = 100 the outer stops fall at 0.875, 0.9375 and 0.96875 with alphas 6, 12 and 25.
            // The inner stops fall at 0.625, 0.5625 and 0.53125 with the same alphas.
            gs1.Offset = RelativeRadiusMidpoint;
            brush.GradientStops.Add(gs1);
            GradientStop gs2 = new GradientStop();
            gs2.Color = Color.FromArgb(alpha, 0, 0, 0);
            gs2.Offset = 1;
            brush.GradientStops.Add(gs2);
            GradientStop gs7 = new GradientStop();
            gs7.Color = Color.FromArgb((byte)(alpha * 0.125), 0, 0, 0);
            gs7.Offset = (gs2.Offset + gs1.Offset) / 2;
            brush.GradientStops.Add(gs7);
            GradientStop gs3 = new GradientStop();
            gs3.Color = Color.FromArgb((byte)(alpha * 0.25), 0, 0, 0);
            gs3.Offset = (gs2.Offset + gs7.Offset) / 2;
            brush.GradientStops.Add(gs3);
            GradientStop gs4 = new GradientStop();
            gs4.Color = Color.FromArgb((byte)(alpha * 0.5), 0, 0, 0);
            gs4.Offset = (gs2.Offset + gs3.Offset) / 2;
            brush.GradientStops.Add(gs4);
            GradientStop gs5 = new GradientStop();
            // Repeats the transparent midpoint stop as the start of the inner half of the shade.
            gs5.Color = Color.FromArgb(0, 0, 0, 0);
            gs5.Offset = RelativeRadiusMidpoint;
            brush.GradientStops.Add(gs5);
            GradientStop gs6 = new GradientStop();
            gs6.Color = Color.FromArgb(alpha, 0, 0, 0);
            gs6.Offset = RelativeInnerRadius;
            brush.GradientStops.Add(gs6);
            GradientStop gs8 = new GradientStop();
            gs8.Color = Color.FromArgb((byte)(alpha * 0.125), 0, 0, 0);
            gs8.Offset = (gs6.Offset + gs5.Offset) / 2;
            brush.GradientStops.Add(gs8);
            GradientStop gs9 = new GradientStop();
            gs9.Color = Color.FromArgb((byte)(alpha * 0.25), 0, 0, 0);
            gs9.Offset = (gs6.Offset + gs8.Offset) / 2;
            brush.GradientStops.Add(gs9);
            GradientStop gs10 = new GradientStop();
            gs10.Color = Color.FromArgb((byte)(alpha * 0.5), 0, 0, 0);
            gs10.Offset = (gs6.Offset + gs9.Offset) / 2;
            brush.GradientStops.Add(gs10);
            return brush;
        }

        /// <summary>
        /// A 2 x R1 ellipse is centred in the canvas, moved by the shift offsets and filled with
        /// the ring shade. Clipping it to the slice outline leaves only the part over this slice.
        /// </summary>
        private FrameworkElement CreateShade(double width, double height)
        {
            double xOffset, yOffset;
            GetShiftOffsets(out xOffset, out yOffset);
            Canvas canvas = new Canvas();
            canvas.Height = height;
            canvas.Width = width;
            Ellipse ellipse = new Ellipse();
            ellipse.Width = R1 * 2;
            ellipse.Height = R1 * 2;
            // The radial offsets are relative to the ellipse, so offset 1 lands on the outer
            // radius R1.
            ellipse.SetValue(Canvas.LeftProperty, (width - ellipse.Width) / 2 + xOffset);
            ellipse.SetValue(Canvas.TopProperty, (height - ellipse.Height) / 2 - yOffset);
            ellipse.Fill = GetShadeBrush();
            canvas.Children.Add(ellipse);
            canvas.Clip = ComputeSliceGeometry();
            return canvas;
        }

        /// <summary>
        /// Returns an empty canvas when the glare is turned off, so BuildMainVisual can add the
        /// result without checking.
        /// </summary>
        private FrameworkElement CreateCoverReflection(double width, double height)
        {
            Canvas canvas = new Canvas();
            // The glare shows when GlareCoverVisible was never set on the chart, or when it is set
            // to true.
            bool visible = (!Utils.IsSet(ChartBase.GlareCoverVisibleProperty, Series.Chart) || Series.Chart.GlareCoverVisible);
            if (visible)
            {
                double xOffset, yOffset;
                GetShiftOffsets(out xOffset, out yOffset);
                canvas.Height = height;
                canvas.Width = width;
                Ellipse ellipse = new Ellipse();
                // The ellipse is 1.5 times as wide as it is tall; for R1 = 100 it is 147 by 98.
                ellipse.Width = (R1 - 2) * 3 / 2;
                ellipse.Height = R1 - 2;
                double left = (width - ellipse.Width) / 2;
                // Centres the ellipse vertically R1 / 2 above sliceCenter.Y and horizontally in
                // the canvas, so the canvases that are 4 and 8 pixels narrower move the ellipse
                // left by 2 and 4 pixels.
                double top = sliceCenter.Y - R1 / 2 - ellipse.Height / 2;
                ellipse.SetValue(Canvas.LeftProperty, left + xOffset);
                ellipse.SetValue(Canvas.TopProperty, top - yOffset);
                ellipse.Fill = CoverReflectionBrush();
                canvas.Children.Add(ellipse);
                canvas.Clip = ComputeSliceGeometry();
            }
            return canvas;
        }

        /// <summary>
        /// Faint white sheen, alpha 32 at the top fading to 8 at the bottom.
        /// </summary>
        private Brush CoverReflectionBrush()
        {
            GradientStopCollection gsc = new GradientStopCollection();
            gsc.Add(new GradientStop() { Color = Color.FromArgb(32, 255, 255, 255), Offset = 0.0 }); ;
            gsc.Add(new GradientStop() { Color = Color.FromArgb(8, 255, 255, 255), Offset = 1.0 });
            // The angle given to the constructor is replaced by the explicit start and end points,
            // which make the gradient run top to bottom in relative units.
            LinearGradientBrush lgb = new LinearGradientBrush(gsc, 0.0);
            lgb.StartPoint = new Point(0d, 0d);
            lgb.EndPoint = new Point(0d, 1d);
            return lgb;
        }
    }
}
