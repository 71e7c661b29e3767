/*
 * Bound column that adds nothing of its own to its base.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
	public class GridViewTextColumn : GridViewBoundColumn {
	}
}
