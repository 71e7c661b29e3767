/*
 * Draws one candlestick for a financial data point as a canvas holding a filled body rectangle and
 * up to two vertical wick lines. The body spans the device-space open and close values, and the
 * wicks reach from its edges to the high and low values. Stroke and thickness come from the
 * series, with fallbacks to the chart palette's financial stroke brush and a thickness of 1. The
 * finished canvas is handed to the base builder through SetMainVisual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class DataPointCandlestickVisualBuilder : DataPointFinancialVisualBuilder
    {
        internal DataPointCandlestickVisualBuilder(DataPoint dataPoint)
            : base(dataPoint)
        {
        }

        internal override void BuildMainVisual()
        {
            Canvas canvas = new Canvas();
            // An explicit series stroke wins; otherwise the palette supplies one, so every candle
            // shares one outline brush.
            Brush stroke;
            if (this.Series.Stroke != null)
                stroke = this.Series.Stroke;
            else
                stroke = this.Series.OwningChart.ChartPalette.FinancialPointStrokeBrush;
            // A thickness the series has not set explicitly falls back to 1 instead of the series
            // value.
            double strokeThickness = this.Series.StrokeThicknessKnown ? this.Series.StrokeThickness : 1;
            double width = this.Series.FinancialDataPointWidth;

            // Device y grows downward, so the smaller of open and close is the body's top edge:
            // open 120 and close 80 give top 80 and height 40.
            double yOpenCloseMin = System.Math.Min(DataPoint.YOpenDevice, DataPoint.YCloseDevice);
            double yOpenCloseMax = System.Math.Max(DataPoint.YOpenDevice, DataPoint.YCloseDevice);

            Rectangle rectangle = new Rectangle();
            // Shifting left by half the width centres the body on the point's x.
            rectangle.SetValue(Canvas.LeftProperty, DataPoint.XDevice - width * .5);
            rectangle.SetValue(Canvas.TopProperty, yOpenCloseMin);
            rectangle.Width = width;
            rectangle.Height = yOpenCloseMax - yOpenCloseMin;
            rectangle.Stroke = stroke;
            rectangle.StrokeThickness = strokeThickness;
            rectangle.Fill = new SolidColorBrush(DataPoint.ActualColor);
            canvas.Children.Add(rectangle);

            canvas.Width = width;
            canvas.Height = DataPoint.Chart.CoordinatesMapping.Width;

            Line line;
            // The upper wick runs from the body top up to the high; when the high equals the body
            // top no zero-length line is added.
            if (DataPoint.YHighDevice != yOpenCloseMin)
            {
                line = new Line();
                line.Stroke = stroke;
                line.StrokeThickness = strokeThickness;
                line.X1 = DataPoint.XDevice;
                line.X2 = DataPoint.XDevice;
                line.Y1 = yOpenCloseMin;
                line.Y2 = DataPoint.YHighDevice;
                canvas.Children.Add(line);
            }
            // The lower wick runs from the body bottom down to the low and is likewise skipped
            // when they coincide.
            if (DataPoint.YLowDevice != yOpenCloseMax)
            {
                line = new Line();
                line.Stroke = stroke;
                line.StrokeThickness = strokeThickness;
                line.X1 = DataPoint.XDevice;
                line.X2 = DataPoint.XDevice;
                line.Y1 = yOpenCloseMax;
                line.Y2 = DataPoint.YLowDevice;
                canvas.Children.Add(line);
            }

            SetMainVisual(canvas);
        }

    }
}
