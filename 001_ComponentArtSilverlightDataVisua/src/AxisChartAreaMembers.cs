/*
 * Keeps the chart's area member container in step with this collection. Inserting binds the item
 * to the owning chart, detaches it from any former parent and adds it to the container; removing
 * reverses those steps.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
	public class AxisChartAreaMembers : ObservableCollection<AxisChartAreaMember>
	{
		private ChartBase chart;
		internal AxisChartAreaMembers(ChartBase chart)
		{
			this.chart = chart;
		}

		#region Protected overrides
		protected override void InsertItem(int index, AxisChartAreaMember item)
		{
			base.InsertItem(index, item);
			item.InternalySetChart = chart;
			Utils.Detach(item);
			chart.AreaMembersContainer.Children.Add(item);
		}

		protected override void RemoveItem(int index)
		{
			// Read the item before base removal, since afterwards the index no longer refers to
			// it.
			var item = this[index];
			base.RemoveItem(index);
			item.DetachAreaMember();
			Utils.Detach(item);
			chart.AreaMembersContainer.Children.Remove(item);
		}
		#endregion
	}
}
