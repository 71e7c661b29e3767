using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A pie or donut chart: each point of a series is a slice between StartingAngle and
    /// EndingAngle.
    /// </summary>
    public class PieChart : ChartBase
    {
        public static readonly DependencyProperty StartingAngleProperty =
            DependencyProperty.Register("StartingAngle", typeof(double), typeof(PieChart), new PropertyMetadata(0.0, OnLookChanged));

        public static readonly DependencyProperty EndingAngleProperty =
            DependencyProperty.Register("EndingAngle", typeof(double), typeof(PieChart), new PropertyMetadata(360.0, OnLookChanged));

        public static readonly DependencyProperty PieThicknessProperty =
            DependencyProperty.Register("PieThickness", typeof(double), typeof(PieChart), new PropertyMetadata(0.0, OnLookChanged));

        private PieChartKind pieChartKind;

        public PieChart()
        {
            this.ChartKind = PieChartKind.Pie;
        }

        /// <summary>
        /// Gets or sets whether the chart draws pies or donuts, in 3D or flat.
        /// </summary>
        public new PieChartKind ChartKind
        {
            get { return pieChartKind; }
            set
            {
                pieChartKind = value;
                this.InternalIs3D = value == PieChartKind.Pie || value == PieChartKind.Donut;
                this.RootSeries.SetChartKind(value);
                InvalidateChartVisual("ChartKind changed");
            }
        }

        /// <summary>
        /// Gets or sets the angle, in degrees, where the first slice starts.
        /// </summary>
        public double StartingAngle
        {
            get { return (double)GetValue(StartingAngleProperty); }
            set { SetValue(StartingAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the angle, in degrees, where the last slice ends.
        /// </summary>
        public double EndingAngle
        {
            get { return (double)GetValue(EndingAngleProperty); }
            set { SetValue(EndingAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of a 3D pie; unset takes 15% of the smaller side of the plot.
        /// </summary>
        public double PieThickness
        {
            get { return (double)GetValue(PieThicknessProperty); }
            set { SetValue(PieThicknessProperty, value); }
        }

        private static void OnLookChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PieChart chart = (PieChart)o;
            // The 3D builder reads the thickness from the mapping; unset leaves it to the default.
            chart.CoordinatesMapping.PieThickness = Utils.IsSet(PieThicknessProperty, chart) ? chart.PieThickness : (double?)null;
            chart.InvalidateChartVisual(e.Property.Name + " changed");
        }
    }
}
