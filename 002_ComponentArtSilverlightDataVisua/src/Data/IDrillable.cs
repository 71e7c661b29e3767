using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Data.MD;


namespace ComponentArt.Silverlight.DataVisualization.Data
{
    /// <summary>
    /// Drilling methods are named Begin..., so a drill may finish after the call returns;
    /// CancelDrill stops a pending drill task.
    /// </summary>
    public interface IDrillable
    {
        /// <summary>
        /// Drills - Changes context to children at specified target.
        /// </summary>
        void BeginDrillDown(object drillTarget);

        /// <summary>
        /// Drill up - changes context to parent
        /// </summary>
        void BeginDrillUp();

        /// <summary>
        /// Drill up specifuc number of levels
        /// </summary>
        /// <param name="levels">Levels to move </param>
        void BeginDrillUp(int levels);

        /// <summary>
        /// Cancel task on this drilling object.
        /// </summary>
        void CancelDrill();

    }
}
