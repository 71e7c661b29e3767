/*
 * Observable list of overlays; it adds nothing to its base collection.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public class OverlayCollection : ObservableCollection<Overlay>
    {
    }
}
