using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A member of an axis area: the line, labels, coordinates, scroll bar or title drawn beside
    /// the main area for one of the chart's axes.
    /// </summary>
    public abstract class AxisChartAreaMember : ChartAreaMember
    {
        public static readonly DependencyProperty AxisIdProperty =
            DependencyProperty.Register("AxisId", typeof(string), typeof(AxisChartAreaMember), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Id of the axis the member is drawn for; empty takes the default axis
        /// of the area it is placed in.
        /// </summary>
        public string AxisId
        {
            get { return (string)GetValue(AxisIdProperty); }
            set { SetValue(AxisIdProperty, value); }
        }

        /// <summary>
        /// Gets the panel of the axis area that holds the member.
        /// </summary>
        public CoordinateAxisStackPanel AxisStackPanel { get; internal set; }

        internal Axis Axis
        {
            get
            {
                ChartBase chart = Chart ?? (AxisStackPanel == null ? null : AxisStackPanel.Chart);
                if (chart == null)
                    return null;
                if (string.IsNullOrEmpty(AxisId))
                    return AxisStackPanel == null ? null : AxisStackPanel.DefaultAxis;
                return chart.ChartAreasManager.GetAxis(AxisId);
            }
        }

        internal AxisCoordinatesMapping AxisMapping
        {
            get { return Axis == null ? null : Axis.AxisMapping; }
        }
    }
}
