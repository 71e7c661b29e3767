/*
 * Lists the two ways a grid view can resize its columns.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewColumnResizingMode
  {
    Distribute,
    Normal
  }
}
