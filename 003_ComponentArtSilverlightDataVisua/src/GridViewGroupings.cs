/*
 * Turns the grid's group-by columns into ORDER BY-style text. Each grouping writes its column name
 * with ASC or DESC, and the collection joins the non-empty parts with ", ", so Region ascending
 * and Year descending give "Region ASC, Year DESC".
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewGroupingCollection : Collection<GridViewGrouping>
    {
        public bool IsEmpty
        {
            get { return this.Items.Count == 0; }
        }

        public string ToSqlString()
        {
            if (!IsEmpty)
            {
                string sResult = "";
                for (int i = 0; i < this.Items.Count; i++)
                {
                    string sItem = this.Items[i].ToSqlString();
                    // A grouping with no column or an empty column name adds nothing, and no
                    // separator is written for it.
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
            }
            else
            {
                // An empty collection gives an empty string, not a default ordering.
                return "";
            }
        }
    }

    public class GridViewGrouping
    {
        public GridViewColumn Column { get; set; }
        public SortDirection Direction { get; set; }

        public GridViewGrouping(GridViewColumn oColumn, SortDirection oDirection)
        {
            this.Column = oColumn;
            this.Direction = oDirection;
        }

        public string ToSqlString()
        {
            // The column name is written as it is, without brackets or escaping.
            if (this.Column != null && this.Column.ColumnName != "")
            {
                // Any direction other than Ascending writes DESC.
                return this.Column.ColumnName + " " + (this.Direction == SortDirection.Ascending ? "ASC" : "DESC");
            }
            else
            {
                return "";
            }
        }
    }
}
