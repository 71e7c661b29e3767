/*
 * An observable collection that can hold back change events while a batch of changes runs.
 * AddRange and RemoveRange bracket their loops with BeginUpdate and EndUpdate. EndUpdate then
 * raises one Reset in place of one event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewBulkObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// While true, OnCollectionChanged drops collection-change events. The base class still
        /// raises its Count and indexer property notifications for each item.
        /// </summary>
        private bool _deferNotification = false;

        public void AddRange(IEnumerable<T> collection)
        {
            this.BeginUpdate();
            foreach (T item in collection)
            {
                this.Add(item);
            }
            this.EndUpdate();
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            this.BeginUpdate();
            foreach (T item in collection)
            {
                // Each Remove takes out the first equal element. Items that are not in the
                // collection are ignored.
                this.Remove(item);
            }
            this.EndUpdate();
        }

        public void BeginUpdate()
        {
            _deferNotification = true;
        }

        /// <summary>
        /// Calls do not nest: one EndUpdate ends any number of BeginUpdate calls. It raises Reset
        /// even when nothing changed, so adding 500 items gives one notification instead of 500.
        /// </summary>
        public void EndUpdate()
        {
            _deferNotification = false;
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this._deferNotification == false)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
