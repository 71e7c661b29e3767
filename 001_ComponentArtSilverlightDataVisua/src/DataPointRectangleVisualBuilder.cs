/*
 * Builds the visual for a bar-style data point as a single rectangle-shaped element that is sized
 * and positioned from DeviceRect. An existing lone Rectangle in mainCanvas is reused with only its
 * fill refreshed. Otherwise the series' rectangle template is loaded, or a default rectangle with
 * rounded corners is created. Values below the y axis reference value are mirrored vertically.
 * GetClipArea gives the same bar's extent as a device-space rectangle, computed at a fixed
 * mid-depth z.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class DataPointRectangleVisualBuilder : DataPointBarVisualBuilder
    {
        internal DataPointRectangleVisualBuilder(DataPoint dataPoint)
            : base(dataPoint)
        {
        }

        internal override void BuildMainVisual()
        {
            FrameworkElement visual = null;

            // Reuse only happens when the canvas holds exactly one child and that child is a
            // Rectangle; template-built visuals or any other layout are rebuilt from scratch.
            if (this.mainCanvas != null && this.mainCanvas.Children.Count == 1 && this.mainCanvas.Children[0] is Rectangle)
            {
                visual = this.mainCanvas.Children[0] as Rectangle;
                (visual as Rectangle).Fill = new SolidColorBrush(DataPoint.ActualColor);
            }
            else
            {
                BarSeriesBase series = DataPoint.Series as BarSeriesBase;
                // Series that are not BarSeriesBase have no template, so they get the default
                // rectangle.
                DataTemplate template = series == null ? null : series.ActualDataPointRectangleTemplate;

                if (template == null)
                {
                    visual = new Rectangle
                    {
                        RadiusX = 2,
                        RadiusY = 2,
                        Fill = new SolidColorBrush(DataPoint.ActualColor),
                        Stroke = this.Series.Stroke,
                        StrokeThickness = this.Series.StrokeThickness,
                    };
                }
                else
                {
                    DataPointContext dataPointContext = new DataPointContext(this.DataPoint);
                    visual = template.LoadContent() as FrameworkElement;
                    // The template content binds against a DataPointContext that wraps this data
                    // point.
                    visual.DataContext = dataPointContext;
                }
            }

            // Width, height and position are set on every path, so a reused rectangle also follows
            // the current device rect.
            Rect rect = DeviceRect();

            visual.Width = rect.Width;
            visual.Height = rect.Height;

            visual.SetValue(Canvas.LeftProperty, rect.X);
            visual.SetValue(Canvas.TopProperty, rect.Y);

            // A bar below the reference value is flipped about its vertical centre, so template
            // content hangs downward from the reference line; a null Y is never flipped.
            if (this.DataPoint.Y != null && Convert.ToDouble(this.DataPoint.Y) < this.Series.ActualYAxis.ReferenceValue)
            {
                visual.RenderTransform = new ScaleTransform
                {
                    CenterY = rect.Height / 2,
                    ScaleY = -1
                };
            }

            base.SetMainVisual(visual);
        }

        private double ZTarget
        {
            get
            {
                // Depth 100 with top and bottom padding of 10 each gives (100 - 10 + 10) * .5 =
                // 50.
                return (this.Series.CoordinateSystem.ActualDepth - this.Series.Padding.Top + this.Series.Padding.Bottom) * .5;
            }
        }

        internal override Geometry GetClipArea()
        {
            ChartCoordinatesMapping mapping = CoordinateSystem;
            Point device0 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y0Target, this.ZTarget);
            Point device1 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y1Target, this.ZTarget);
            // Taking min and max of both mapped corners gives a rectangle with non-negative width
            // and height whichever corner maps higher or further left.
            double xMin = System.Math.Min(device0.X, device1.X);
            double xMax = System.Math.Max(device0.X, device1.X);
            double yMin = System.Math.Min(device0.Y, device1.Y);
            double yMax = System.Math.Max(device0.Y, device1.Y);
            RectangleGeometry area = new RectangleGeometry();
            area.Rect = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            return area;
        }
    }
}
