
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// How deep a chart is drilled, and into which target.
    /// </summary>
    public class DrillDownState
    {
        #region Properties

        public int Depth { get; set; }

        public object Target { get; set; }

        #endregion
    }
}
