/*
 * Draws a straight line across the chart area at a fixed value of one axis. CreateVisual makes a
 * canvas holding one Line and calls BuildVisual. BuildVisual converts Value to a logical
 * coordinate on the axis named by AxisId, spans the line over the whole logical range of the other
 * axis and maps both ends to device points. Changing Value rebuilds the line; the stroke callbacks
 * are empty, so stroke changes apply on the next build.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    /// <summary>
    /// Represents a straight line drawn at a constant value
    /// of an axis.
    /// </summary>
    public class ConstantLine : MainChartAreaMember, IXYMainChartAreaMember {
        private Canvas canvas = null;
        private Line line = null;
        private Size size = new Size(0, 0);

        public ConstantLine() {
        }

        public Brush Stroke {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
            typeof(ConstantLine), new PropertyMetadata(new PropertyChangedCallback(OnStrokeChanged)));
        private static void OnStrokeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
        }


        public DoubleCollection StrokeDashArray {
            get { return (DoubleCollection)this.GetValue(StrokeDashArrayProperty); }
            set { this.SetValue(StrokeDashArrayProperty, value); }
        }
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection),
            typeof(ConstantLine), new PropertyMetadata(new PropertyChangedCallback(OnStrokeDashArrayChanged)));
        private static void OnStrokeDashArrayChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
        }

        public double StrokeThickness {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double),
            typeof(ConstantLine), new PropertyMetadata(1.0, new PropertyChangedCallback(OnStrokeThicknessChanged)));
        private static void OnStrokeThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
        }

        public string AxisId {
            get { return (string)this.GetValue(AxisIdProperty); }
            set { this.SetValue(AxisIdProperty, value); }
        }
        public static readonly DependencyProperty AxisIdProperty = DependencyProperty.Register("AxisId", typeof(string),
            typeof(ConstantLine), new PropertyMetadata("YAxis", new PropertyChangedCallback(OnAxisIdChanged)));
        private static void OnAxisIdChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
        }

        public object Value {
            get { return this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object),
            typeof(ConstantLine), new PropertyMetadata(new PropertyChangedCallback(OnValueChanged)));
        /// <summary>
        /// Rebuilds on each change, but BuildVisual draws nothing until CreateVisual has made the
        /// line.
        /// </summary>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            ConstantLine cl = (ConstantLine)o;
            cl.BuildVisual();
        }

        /// <summary>
        /// Looks the axis up by AxisId among all axes of the chart areas.
        /// </summary>
        internal Axis ActualAxis {
            get { return this.Chart.ChartAreasManager.AllAxes[this.AxisId]; }
        }

        /// <summary>
        /// Each call clears the visual and makes a new canvas and line, so earlier lines are
        /// discarded.
        /// </summary>
        public override void CreateVisual(object context) {
            this.Context = context as IMainChartAreaMemberContext;
            this.PrepareYAxis();

            this.Visual.Children.Clear();

            this.canvas = new Canvas();
            this.line = new Line();
            this.canvas.Children.Add(this.line);

            this.BuildVisual();

            if (this.canvas != null) {
                this.Visual.Children.Add(this.canvas);
            }
        }

        private AxisCoordinatesMapping AxisMapping {
            get { return this.ActualAxis.AxisMapping; }
        }

        private AxisCoordinatesMapping OtherAxisMapping {
            // Any id other than XAxis spans along the X mapping; only the exact id XAxis spans
            // along the Y mapping.
            get { return this.AxisId != "XAxis" ? this.CoordinatesMapping.XAxisMapping : this.CoordinatesMapping.YAxisMapping; }
        }

        internal override void BuildVisual() {
            if (this.line == null || this.Value == null)
                return;

            double v = this.AxisMapping.Data2Logical(this.Value);

            // A value outside the axis' logical range returns early, leaving the line's
            // coordinates as they were.
            if (v < this.AxisMapping.ActualLogicalMinValue || v > this.AxisMapping.ActualLogicalMaxValue)
                return;

            double o0 = this.OtherAxisMapping.ActualLogicalMinValue;
            double o1 = this.OtherAxisMapping.ActualLogicalMaxValue;
            // Both endpoints share the mapping's ActualDepth as z.
            double z = this.CoordinatesMapping.ActualDepth;

            // Only a locally set Stroke is used; otherwise a fixed gray brush is drawn.
            if (Utils.IsSet(StrokeProperty, this)) {
                this.line.Stroke = this.Stroke;
            } else
                this.line.Stroke = new SolidColorBrush(Color.FromArgb(255, 0x80, 0x80, 0x80));

            this.line.StrokeThickness = this.StrokeThickness;

            // Dash values are copied into a new collection; with no dash array set, the line keeps
            // its current dashes.
            if (this.StrokeDashArray != null) {
                this.line.StrokeDashArray = new DoubleCollection();
                foreach (double d in this.StrokeDashArray) {
                    this.line.StrokeDashArray.Add(d);
                }
            }

            double p0, p1, p2, p3;

            // For an X axis the line is vertical at x = v from o0 to o1, otherwise horizontal at y
            // = v, since Line takes x1 = p0, y1 = p2, x2 = p1, y2 = p3.
            if (this.AxisMapping.IsXAxis) {
                p0 = v; p1 = p0; p2 = o0; p3 = o1;
            } else {
                p0 = o0; p1 = o1; p2 = v; p3 = p2;
            }

            this.Line(p0, p2, z, p1, p3, z);
        }

        /// <summary>
        /// A horizontal or vertical result is moved to a pixel's middle, e.g. Y 100.7 becomes
        /// floor(100.7) + 0.5 = 100.5, so a one-pixel stroke covers one pixel row instead of
        /// spreading over two.
        /// </summary>
        internal void Line(double x1, double y1, double z1, double x2, double y2, double z2) {
            Point start = this.CoordinatesMapping.Logical2Device(x1, y1, z1);
            Point end = this.CoordinatesMapping.Logical2Device(x2, y2, z2);

            if (start.Y == end.Y) {
                start.Y = Math.Floor(start.Y) + 0.5;
                end.Y = start.Y;
            } else if (start.X == end.X) {
                start.X = Math.Floor(start.X) + 0.5;
                end.X = start.X;
            }

            this.line.X1 = start.X;
            this.line.Y1 = start.Y;
            this.line.X2 = end.X;
            this.line.Y2 = end.Y;
        }
    }
}
