/*
 * Builds the value labels of a radar chart's Y axis. A fresh canvas replaces the previous labels.
 * Each coordinate gets a label from the template, bound to a context carrying its value, font
 * brush and format, then measured and placed.
 */
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    public class RadarYAxisLabels : RadarAxisLabels, IRadarMainChartAreaMember {
        public RadarYAxisLabels() {
        }

        internal override string LabelTemplateName {
            get { return "YAxisLabelTemplate"; }
        }

        internal override Axis Axis {
            get { return this.YAxis; }
        }

        internal override void BuildVisual() {
            if (!this.CanBuildVisual)
                return;

            this.Visual.Children.Clear();

            Canvas canvas = new Canvas();
            this.Visual.Children.Add(canvas);

            DataTemplate template = this.ActualTemplate;
            double min0 = CoordinatesMapping.XAxisMapping.ActualLogicalMinValue;

            System.Collections.ObjectModel.Collection<Coordinate> list = this.ActualCoordinates;
            for (int i = 0; i < list.Count; i++) {
                FrameworkElement label = template.LoadContent() as FrameworkElement;
                AxisAnnotationContext context = AxisAnnotationContext.CreateContext(list[i], this, this.LabelValueConverter);
                // A locally set FontBrush wins; otherwise the chart appearance's axis annotation
                // brush is used.
                if (!Utils.IsSet(RadarAxisLabels.FontBrushProperty, this)) {
                    context.FontBrush = this.Axis.Chart.Appearance.AxisAnnotationFontBrush;
                } else
                    context.FontBrush = this.FontBrush;
                context.SetFormattingString(this.Format)
                ;
                label.DataContext = context;

                canvas.Children.Add(label);

                label.UpdateLayout();
                // Measuring against 1000 by 1000 gives the size used to center the label.
                label.Measure(new Size(1000, 1000));
                Size desiredSize = label.DesiredSize;

                double r2 = CoordinatesMapping.LogicalY2Radius(list[i].LogicalValue);

                double dx0 = CoordinatesMapping.RadarCenterX;

                // The label's left edge sits at the radar center X and its middle r2 above the
                // vertical center; with height 400, r2 = 100 and label height 20, top = 200 - 100
                // - 10 = 90.
                double dy0 = CoordinatesMapping.Height * 0.5 - r2 - desiredSize.Height * 0.5;

                label.SetValue(Canvas.TopProperty, dy0);
                label.SetValue(Canvas.LeftProperty, dx0);
            }
        }
    }
}
