/*
 * Holds a grid's columns, finds them by name and assigns the grid to every column whenever the
 * collection changes.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        private GridView _owningGrid;

        public GridViewColumnCollection(GridView oOwningGrid) 
            : base()
        {
            _owningGrid = oOwningGrid;
        }

        /// <summary>
        /// Linear search returning the first column whose name matches, or null; positional names
        /// such as Column0 match too.
        /// </summary>
        public GridViewColumn this[string sColumnName]
        {
            get
            {
                foreach (GridViewColumn oColumn in this.Items)
                {
                    if (oColumn.ColumnName == sColumnName)
                    {
                        return oColumn;
                    }
                }
                return null;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_owningGrid != null)
            {
                // Every current item gets the grid before the change event is raised, so handlers
                // see columns with their grid already set.
                foreach (GridViewColumn oColumn in this.Items)
                {
                    oColumn.OwningGrid = _owningGrid;
                }
            }

            base.OnCollectionChanged(e);
        }
    }
}
