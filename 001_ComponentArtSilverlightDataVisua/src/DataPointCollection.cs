/*
 * An observable list of data points that reports each add, remove and replace.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public class DataPointCollection : ObservableCollection<DataPoint>
    {
    }
}
