/*
 * An observable list of drill-down levels that raises change notifications as levels are added or
 * removed.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
    public class DrillDownLevelCollection : ObservableCollection<DrillDownLevel>
    {
        public DrillDownLevelCollection()
        {
        }
    }
}
