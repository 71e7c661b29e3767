/*
 * Lists the selection modes, from single row to none, for a grid view.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewSelectionMode
  {
    SingleRow,
    MultipleRows,
    SpreadSheet,
    None
  }
}
