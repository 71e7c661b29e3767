using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The members of an XY chart's main area. Series go to the chart's series, the other
    /// members to its main area; while the chart itself adds or removes series
    /// (InInternalContentsUpdate), only the collection changes.
    /// </summary>
    public class XYMainChartAreaMemberCollection : ObservableCollection<IXYMainChartAreaMember>
    {
        #region Fields

        private readonly XYChart chart;

        #endregion

        #region Constructor

        internal XYMainChartAreaMemberCollection(XYChart chart)
        {
            this.chart = chart;
        }

        #endregion

        #region Properties

        internal bool InInternalContentsUpdate { get; set; }

        #endregion

        #region Internal methods

        internal static void Remove(XYMainChartAreaMemberCollection collection, IXYMainChartAreaMember member)
        {
            collection.Remove(member);
        }

        #endregion

        #region Protected overrides

        protected override void InsertItem(int index, IXYMainChartAreaMember item)
        {
            base.InsertItem(index, item);
            if (InInternalContentsUpdate)
                return;
            if (item is SeriesBase)
                chart.RootSeries.SubSeries.Add(item as SeriesBase);
            else if (item is MainChartAreaMember)
                chart.ChartAreasManager.MainChartArea.MembersAdd(item as MainChartAreaMember);
        }

        protected override void RemoveItem(int index)
        {
            IXYMainChartAreaMember item = this[index];
            base.RemoveItem(index);
            if (!InInternalContentsUpdate)
                chart.ChartAreasManager.MainChartArea.Remove(item);
        }

        #endregion
    }
}
