/*
 * Holds the group, its column and its value together as the DataContext of a group heading
 * template, which GridViewGroup.OnApplyTemplate creates.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewGroupDataContext
    {
        public GridViewGroup Group { get; set; }
        public GridViewColumn Column { get; set; }
        public Object Value { get; set; }

        public GridViewGroupDataContext(GridViewGroup group, GridViewColumn column, object value)
        {
            Group = group;
            Column = column;
            Value = value;
        }
    }
}
