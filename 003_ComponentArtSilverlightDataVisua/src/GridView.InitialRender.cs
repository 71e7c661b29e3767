/*
 * Prepares the grid's first render. If the visible-column list is still empty it is filled from
 * Columns. The pager is then updated, column headings drawn and rows refreshed. In Callback mode
 * with a vertical scroll bar that is not hidden, the scroll animation is created once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public partial class GridView : Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer
  {
    internal void InitialRender()
    {
      if (_displayColumns.Count == 0)
      {
        foreach (GridViewColumn column in this.Columns)
        {
          if (column.Visibility == Visibility.Visible)
          {
            _displayColumns.Add(column);
          }
        }
      }

      UpdatePager();
      RenderColumnHeadings();
      Refresh();

      if (RunningMode == GridViewRunningMode.Callback && _scrollAnimation == null && VerticalScrollBarVisibility != ScrollBarVisibility.Hidden)
      {
        this.RenderScrollerAnimation();
      }
    }
  }
}
