/*
 * Provides an observable list of Annotation items that raises change notifications when
 * annotations are added or removed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Resources;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class AnnotationCollection : ObservableCollection<Annotation>
    {
    }
}
