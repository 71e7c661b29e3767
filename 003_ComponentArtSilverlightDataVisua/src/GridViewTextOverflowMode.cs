/*
 * Lists how cell text that overflows its space may be shown.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewTextOverflowMode
  {
    Ellipsis,
    Fade,
    Hide
  }
}
