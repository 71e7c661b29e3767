using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The members of a radar chart's main area, such as RadarYAxisLabels and coordinate lines;
    /// its series go to the chart's DataSeries.
    /// </summary>
    public class RadarMainChartAreaMemberCollection : ObservableCollection<IRadarMainChartAreaMember>
    {
        #region Fields

        private readonly RadarChart chart;

        #endregion

        #region Constructor

        internal RadarMainChartAreaMemberCollection(RadarChart chart)
        {
            this.chart = chart;
        }

        #endregion

        #region ObservableCollection

        protected override void InsertItem(int index, IRadarMainChartAreaMember item)
        {
            base.InsertItem(index, item);
            if (item is MainChartAreaMember)
                chart.ChartAreasManager.MainChartArea.MembersAdd(item as MainChartAreaMember);
        }

        protected override void RemoveItem(int index)
        {
            IRadarMainChartAreaMember item = this[index];
            base.RemoveItem(index);
            chart.ChartAreasManager.MainChartArea.Remove(item);
        }

        #endregion
    }
}
