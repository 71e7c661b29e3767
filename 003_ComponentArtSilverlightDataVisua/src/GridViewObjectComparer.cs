/*
 * Orders data items by the grid's sorting rules, in collection order; the first rule that finds a
 * difference decides. Each rule reads a value from both items: by column index from list rows,
 * through the column's calc expression, or through the bound column's SortBinding or Binding path
 * by reflection. Descending rules swap the two values. Nulls sort first, strings compare
 * case-insensitively in the current culture, other IComparable values use CompareTo, and any other
 * pair counts as equal under that rule.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    internal class GridViewObjectComparer : IComparer<object>
    {
        public GridViewObjectComparer(GridViewSortingCollection arSortings)
        {
            this.sortings = arSortings;
        }

        /// <summary>
        /// Created at the first string comparison with the thread's culture at that moment, then
        /// reused for the rest of this comparer's life.
        /// </summary>
        private System.Collections.IComparer comparer;
        private GridViewSortingCollection sortings;

        int IComparer<object>.Compare(object x, object y)
        {
            // With no sorting rules, all items compare as equal.
            if (this.sortings == null)
                return 0;
            foreach (GridViewSorting oSorting in this.sortings)
            {
                GridViewColumn oColumn = oSorting.Column;
                object value1 = null, value2 = null;

                // The type of x decides how values are read, and y is expected to have the same
                // form.
                if (x is System.Collections.IList)
                {
                    value1 = ((System.Collections.IList)x)[oColumn.Index];
                    value2 = ((System.Collections.IList)y)[oColumn.Index];
                }
                else if (oColumn.CalcExpression != null)
                {
                    value1 = GridView.EvaluateCalcExpression(oColumn.CalcExpression, x);
                    value2 = GridView.EvaluateCalcExpression(oColumn.CalcExpression, y);
                }
                else if (oColumn is GridViewBoundColumn && x != null)
                {
                    GridViewBoundColumn oBoundColumn = oColumn as GridViewBoundColumn;
                    // A column's SortBinding takes precedence over its display Binding.
                    System.Windows.Data.Binding b = (oBoundColumn.SortBinding != null) ? oBoundColumn.SortBinding : oBoundColumn.Binding;
                    if (b != null && b.Path != null)
                    {
                        value1 = x;
                        value2 = y;
                        // Follows a dotted binding path by reflection. Each property is looked up
                        // on x's type (y's when x's value is null) and read from both; a null value
                        // stays null. A step with no matching property is skipped, and the current
                        // value stays.
                        foreach (string path in b.Path.Path.Split(new char[] { '.' }))
                        {
                            object current = value1 ?? value2;
                            if (current == null)
                                break;
                            PropertyInfo pi = current.GetType().GetProperty(path);
                            if (pi != null)
                            {
                                value1 = value1 == null ? null : pi.GetValue(value1, null);
                                value2 = value2 == null ? null : pi.GetValue(value2, null);
                            }
                        }
                    }
                }

                // Swapping the values, rather than negating the result, reverses the null rule
                // too. Ascending, null against 5 gives -1. Descending, the swap makes 5 CompareTo
                // null, which gives 1, so nulls go last.
                if (oSorting.Direction == SortDirection.Descending)
                {
                    object temp = value1;
                    value1 = value2;
                    value2 = temp;
                }

                int result = 0;
                // A null first value sorts before any non-null value.
                if (value1 == null)
                {
                    if (value2 == null)
                        result = 0;
                    else
                        result = -1;
                }
                else if (value1 is string)
                {
                    if (this.comparer == null)
                        comparer = StringComparer.Create(Thread.CurrentThread.CurrentCulture, true);
                    result = comparer.Compare(value1, value2);
                }
                else if (value1 is IComparable)
                {
                    // A non-comparable value that is not null gives 0, so the next rule decides.
                    result = ((IComparable)value1).CompareTo(value2);
                }

                // Later rules only break ties of earlier ones.
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
