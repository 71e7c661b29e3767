/*
 * Names the two directions, ascending or descending, a sort can take.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum SortDirection
  {
    Ascending,
    Descending
  }
}
