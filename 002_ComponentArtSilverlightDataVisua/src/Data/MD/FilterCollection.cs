/*
 * Observable filter list; MdDataSource reruns its query whenever it changes.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class FilterCollection : ObservableCollection<Filter>
    {
    }
}
