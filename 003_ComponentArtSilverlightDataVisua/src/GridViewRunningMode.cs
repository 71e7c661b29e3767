/*
 * Enumerates the running modes a grid view can be set to.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewRunningMode
  {
    Callback,
    Client,
    Server,
    Min_Server
  }
}
