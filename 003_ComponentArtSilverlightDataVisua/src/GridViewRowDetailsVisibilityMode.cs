/*
 * Lists the modes that decide when a row's details area is shown.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewRowDetailsVisibilityMode
  {
    Collapsed,
    Visible,
    VisibleWhenSelected,
    Expandable
  }
}
