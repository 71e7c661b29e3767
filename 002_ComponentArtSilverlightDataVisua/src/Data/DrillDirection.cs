/*
 * The two ways to drill: down into children or back up.
 */
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Data.MD;


namespace ComponentArt.Silverlight.DataVisualization.Data
{
    public enum DrillDirection
    {
        DrillDown, BackUp
    }
}
