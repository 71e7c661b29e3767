using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The popup that shows a data point's values: its template, filled with the point's
    /// context, points where the chart found the point under the mouse.
    /// </summary>
    public class DataPointPopup
    {
        #region Fields

        private DataPoint dataPoint;
        private Point position;

        #endregion

        #region Properties

        public DataTemplate ValueTemplate { get; set; }

        #endregion

        #region Internal methods

        internal void CreateVisual(DataPoint dataPoint, Point position)
        {
            this.dataPoint = dataPoint;
            this.position = position;
            UpdateContext();
            dataPoint.Chart.ShowPopup();
        }

        internal void UpdateContext()
        {
            DashboardPopup popup = dataPoint == null ? null : dataPoint.Chart.ChartPopup;
            if (popup == null)
                return;
            popup.ValueTemplate = ValueTemplate;
            popup.Value = new DataPointContext(dataPoint);
        }

        internal Point DataPointPosition()
        {
            return position;
        }

        #endregion
    }
}
