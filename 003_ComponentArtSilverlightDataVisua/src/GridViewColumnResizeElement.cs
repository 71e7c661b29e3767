/*
 * Outline control shown inside the resize popup; it takes the grid's ColumnResizeElementStyle when
 * one is set, otherwise its default style.
 */
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
	public class GridViewColumnResizeElement : Control {
		public GridViewColumnResizeElement(GridViewColumn oColumn) {
			this.DefaultStyleKey = typeof(GridViewColumnResizeElement);
			if(oColumn.OwningGrid.ColumnResizeElementStyle != null) {
				this.Style = oColumn.OwningGrid.ColumnResizeElementStyle;
			}
		}
	}
}
