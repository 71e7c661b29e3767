/*
 * Draws an open-high-low-close bar for a financial data point as three lines on a canvas. A
 * vertical line joins the low and high in device space, a tick to the left marks the open, and a
 * tick to the right marks the close. Each tick reaches half of the series' financial point width
 * from the centre x. Stroke and thickness come from the series, with fallbacks to the chart
 * palette brush and a thickness of 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class DataPointOpenHighLowCloseVisualBuilder : DataPointFinancialVisualBuilder
    {
        internal DataPointOpenHighLowCloseVisualBuilder(DataPoint dataPoint)
            : base(dataPoint)
        {
        }

        internal override void BuildMainVisual()
        {
            Canvas canvas = new Canvas();
            canvas.Width = this.Series.FinancialDataPointWidth;
            canvas.Height = DataPoint.Chart.CoordinatesMapping.Height;
            // Layout rounding snaps the thin lines to whole pixels.
            canvas.UseLayoutRounding= true;

            Brush stroke;
            if (this.Series.Stroke != null)
                stroke = this.Series.Stroke;
            else
                stroke = this.Series.OwningChart.ChartPalette.FinancialPointStrokeBrush;

            // A thickness the series has not set explicitly falls back to 1.
            double strokeThickness = this.Series.StrokeThicknessKnown ? this.Series.StrokeThickness : 1;

            double width = this.Series.FinancialDataPointWidth;

            Line line;

            // The vertical range line is added first and spans low to high at the point's x.
            line = new Line();
            line.Stroke = stroke;
            line.StrokeThickness = strokeThickness;
            line.X1 = DataPoint.XDevice;
            line.X2 = DataPoint.XDevice;
            line.Y1 = DataPoint.YLowDevice;
            line.Y2 = DataPoint.YHighDevice;
            canvas.Children.Add(line);

            line = new Line();
            line.Stroke = stroke;
            line.StrokeThickness = strokeThickness;
            // With width 10 and XDevice 50, the open tick runs from 45 to 50 at the open's y.
            line.X1 = DataPoint.XDevice - width * .5;
            line.X2 = DataPoint.XDevice;
            line.Y1 = DataPoint.YOpenDevice;
            line.Y2 = DataPoint.YOpenDevice;
            canvas.Children.Add(line);

            line = new Line();
            line.Stroke = stroke;
            line.StrokeThickness = strokeThickness;
            // The close tick mirrors the open tick on the right, so the same example runs from 55
            // to 50.
            line.X1 = DataPoint.XDevice + width * .5;
            line.X2 = DataPoint.XDevice;
            line.Y1 = DataPoint.YCloseDevice;
            line.Y2 = DataPoint.YCloseDevice;
            canvas.Children.Add(line);

            SetMainVisual(canvas);
        }
    }
}
