/*
 * Observable list of gauge pointers, adding no members of its own.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class PointerCollection : ObservableCollection<Pointer>
    {
    }
}
