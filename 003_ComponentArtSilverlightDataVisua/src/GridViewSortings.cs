/*
 * Turns the grid's sort rules into ORDER BY-style text. Each rule writes its column name and ASC
 * or DESC, and the collection joins the non-empty parts with ", ".
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewSortingCollection : Collection<GridViewSorting>
    {
        public bool IsEmpty
        {
            get { return this.Items.Count == 0; }
        }

        /// <summary>
        /// An empty collection gives an empty string, not a default ordering.
        /// </summary>
        public string ToSqlString()
        {
            if (!IsEmpty)
            {
                string sResult = "";
                for (int i = 0; i < this.Items.Count; i++)
                {
                    // A rule with no column name adds nothing, and no separator is written for it.
                    string sItem = this.Items[i].ToSqlString();
                    if (string.IsNullOrEmpty(sItem))
                    {
                        continue;
                    }
                    if (sResult != "")
                    {
                        sResult += ", ";
                    }
                    sResult += sItem;
                }

                return sResult;
            } else {
                return "";
            }
        }
    }

    public class GridViewSorting
    {
        public GridViewColumn Column { get; set; }
        public SortDirection Direction { get; set; }

        public GridViewSorting(GridViewColumn oColumn, SortDirection oDirection)
        {
            this.Column = oColumn;
            this.Direction = oDirection;
        }

        /// <summary>
        /// A null column or an empty column name gives an empty string, which the collection skips.
        /// </summary>
        public string ToSqlString()
        {
            if (this.Column != null && this.Column.ColumnName != "")
            {
                // Any direction other than Ascending writes DESC, so Name with Descending gives
                // "Name DESC". The name is not bracketed or escaped.
                return this.Column.ColumnName + " " + (this.Direction == SortDirection.Ascending ? "ASC" : "DESC");
            }
            else
            {
                return "";
            }
        }
    }
}
