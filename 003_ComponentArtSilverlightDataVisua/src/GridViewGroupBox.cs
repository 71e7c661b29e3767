/*
 * Box standing for one grouping column: its template shows an arrow for the grouping direction and
 * a close button. Clicking the arrow flips the matching grouping's direction and asks the grid to
 * react, while clicking close ungroups the column. A press captures the mouse and attaches release
 * and move handlers, which the release detaches again.
 */
using System.Windows.Controls;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
	public class GridViewGroupBox : Control {
		public SortDirection Direction { get; set; }
		public GridViewColumn OwningColumn { get; set; }

		public GridViewGroupBox(GridViewColumn oColumn) {
			this.DefaultStyleKey = typeof(GridViewGroupBox);
			OwningColumn = oColumn;
			if(oColumn.OwningGrid.GroupBoxStyle != null) {
				this.Style = oColumn.OwningGrid.GroupBoxStyle;
			}
			this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(MouseDown);
		}

		/// <summary>
		/// Handlers are attached on each press and removed in MouseDrop, so they do not pile up
		/// across presses.
		/// </summary>
		private void MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(MouseDrop);
			this.MouseMove += new System.Windows.Input.MouseEventHandler(MouseDrag);
			this.CaptureMouse();
		}

		private void MouseDrop(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			this.MouseLeftButtonUp -= MouseDrop;
			this.MouseMove -= MouseDrag;
			this.ReleaseMouseCapture();
		}

		private void MouseDrag(object sender, System.Windows.Input.MouseEventArgs e) {
		}

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// Direction is read only here, so changing it after the template applies does not
			// switch the visible arrow.
			string sArrow = this.Direction == SortDirection.Ascending ? "AscendingArrow" : "DescendingArrow";
			Button oDirectionArrow = (Button)this.GetTemplateChild(sArrow);
			oDirectionArrow.Visibility = Visibility.Visible;
			oDirectionArrow.Click += new RoutedEventHandler(DirectionArrow_Click);
			Button oCloseIcon = (Button)this.GetTemplateChild("Close");
			if(oCloseIcon != null) {
				oCloseIcon.Click += new RoutedEventHandler(Close_Click);
			}
		}

		private void Close_Click(object sender, RoutedEventArgs e) {
			Button oCloseIcon = (Button)sender;
			OwningColumn.OwningGrid.UnGroup(OwningColumn);
		}

		private void DirectionArrow_Click(object sender, RoutedEventArgs e) {
			Button oDirectionArrow = (Button)sender;
			// Only the first grouping on this column is flipped; ReactToGroupingChange then
			// applies it.
			foreach(GridViewGrouping oGrouping in OwningColumn.OwningGrid.Groupings) {
				if(oGrouping.Column == OwningColumn) {
					oGrouping.Direction = (oGrouping.Direction == SortDirection.Ascending) ? SortDirection.Descending : SortDirection.Ascending;
					break;
				}
			}
			OwningColumn.OwningGrid.ReactToGroupingChange();
		}
	}
}
