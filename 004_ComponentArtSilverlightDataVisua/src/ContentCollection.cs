using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Represents an observable collection of framework elements
    /// used as content.
    /// </summary>
    public class ContentCollection : ObservableCollection<FrameworkElement>
    {
        /// <summary>
        /// Initializes a new <see cref="ContentCollection"/> instance.
        /// </summary>
        public ContentCollection() : base()
        {
        }
    }
}
