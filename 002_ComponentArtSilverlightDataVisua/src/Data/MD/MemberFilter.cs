/*
 * A filter whose member items sit in an observable collection. Any add, remove, replace, move or
 * reset of Items calls the base OnFilterChanged.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class MemberFilter : Filter 
    {
        public MemberFilter() : base()
        {
            Items = new ObservableCollection<MemberFilterItem>();
            Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }

        public ObservableCollection<MemberFilterItem> Items
        {
            get;
           private set;
        }

        /// <summary>
        /// Only edits to the collection reach this handler; a property change inside an existing
        /// item does not.
        /// </summary>
        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnFilterChanged();

        }
    }
}
