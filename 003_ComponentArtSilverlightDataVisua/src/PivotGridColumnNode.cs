/*
 * Column-axis header node: all layout and selection come from PivotGridNode, and only its default
 * template style differs.
 */
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Data.MD;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class PivotGridColumnNode : PivotGridNode
    {
        public PivotGridColumnNode()
        {
            DefaultStyleKey = typeof(PivotGridColumnNode);
        }
    }
}
