/*
 * Three ordered stages: not yet started, in progress, done.
 */
namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public enum ReadyState
    {
        Uninitialized,
        Initializing,
        Initialized
    }
}
