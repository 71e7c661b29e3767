/*
 * Draws a one-pixel rectangle, stroked with the palette's frame brush, around the area of the
 * coordinates mapping.
 */
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The frame around the plot of an XY chart.
    /// </summary>
    internal class CoordinateSystemFrame : MainChartAreaMember
    {
        #region Visual

        internal override void BuildVisual()
        {
            // Clearing before the check leaves the frame empty when it can't be built.
            Visual.Children.Clear();
            if (!CanBuildVisual)
                return;
            Visual.Children.Add(new Rectangle()
            {
                Width = CoordinatesMapping.Width,
                Height = CoordinatesMapping.Height,
                Stroke = Chart.ChartPalette.CoordinatePlaneFrameBrush,
                StrokeThickness = 1
            });
        }

        #endregion
    }
}
