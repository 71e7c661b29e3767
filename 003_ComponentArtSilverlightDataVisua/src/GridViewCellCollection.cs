/*
 * Holds the cells of one row. Add and Insert set the parent row as the cell's OwningRow before
 * storing it. The string indexer finds a cell by column name through the owning grid's column
 * lookup, and uses the column's Index as the cell's position.
 */
using System;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewCellCollection : Collection<GridViewCell>
    {

        private GridViewRow _parentRow;

        public GridViewCellCollection(GridViewRow parentRow)
        {
            this._parentRow = parentRow;
        }

        /// <summary>
        /// The new modifier only hides the base method. Adding through a
        /// Collection&lt;GridViewCell&gt; reference skips this method and leaves OwningRow unset.
        /// </summary>
        public new void Add(GridViewCell cell)
        {
            cell.OwningRow = this._parentRow;
            base.Add(cell);
        }

        public new void Insert(int cellIndex, GridViewCell cell)
        {
            cell.OwningRow = this._parentRow;
            base.Insert(cellIndex, cell);
        }

        /// <summary>
        /// Returns null when the grid has no column of that name. The lookup assumes cell order
        /// matches column Index order.
        /// </summary>
        public GridViewCell this[string sColumnName]
        {
            get
            {
                GridViewColumn oColumn = this._parentRow.OwningGrid.Columns[sColumnName];
                if(oColumn != null)
                    return base[oColumn.Index];
                return null;
            }
        }


    }
}
