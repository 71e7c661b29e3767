/*
 * Holds legend items in an observable list, so adding or removing entries raises collection-change
 * notifications.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class LegendItemCollection : ObservableCollection<LegendItem>
    {
        public LegendItemCollection() : base() { }
    }
}
