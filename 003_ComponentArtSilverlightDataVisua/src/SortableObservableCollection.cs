/*
 * An observable collection that can sort its items in place. Every overload sorts a range of the
 * underlying list and then raises one Reset, because items move without per-item change events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public void Sort()
        {
            // A null comparer makes List<T>.Sort use Comparer<T>.Default.
            Sort(0, this.Count, null);
        }

        public void Sort(IComparer<T> comparer)
        {
            Sort(0, this.Count, comparer);
        }

        /// <summary>
        /// The class defines no constructor, so ObservableCollection's constructors back Items with
        /// a List&lt;T&gt;. List&lt;T&gt;.Sort checks index and count and throws when the range
        /// falls outside the list. The sort is not stable.
        /// </summary>
        public void Sort(int index, int count, IComparer<T> comparer)
        {
            (this.Items as List<T>).Sort(index, count, comparer);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
