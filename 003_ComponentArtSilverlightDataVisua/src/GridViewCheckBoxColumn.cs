/*
 * Column type whose check-change event is raised with empty event arguments when an internal
 * caller invokes it.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
	public class GridViewCheckBoxColumn : GridViewBoundColumn {
		public event EventHandler<EventArgs> CheckChange;
		internal void InvokeCheckChange(object sender) {
			if (CheckChange != null) {
				CheckChange(sender, EventArgs.Empty);
			}
		}
	}
}
