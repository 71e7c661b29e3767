/*
 * Column header control that turns left-button mouse gestures into column resizing, drag-to-group
 * or drag-to-reorder, sorting, spreadsheet-style column selection and a select-all action. A press
 * records its point, or starts a resize when an earlier hover move near the right edge set the
 * resize cursor. Later moves either resize, turn the press into a drag once it travels more than 4
 * pixels, or update the edge cursor. Release finishes whichever gesture _resizing, _draggingObject
 * and _mouseDownPoint show is active, checked in that order. The static _groupOnDrop flag is
 * shared by every header, so the group drop area is toggled only when its state changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
	public class GridViewColumnHeader : ContentControl, IDisposable {
		/// <summary>
		/// The column's own HeaderStyle wins over the grid-wide ColumnHeaderStyle; a header without
		/// a column gets only the press handler, since the move, release and hover handlers all
		/// dereference OwningColumn.
		/// </summary>
		public GridViewColumnHeader(GridView oGridView, GridViewColumn oColumn) {
			this.DefaultStyleKey = typeof(GridViewColumnHeader);
			this.OwningGrid = oGridView;
			this.OwningColumn = oColumn;
			if(this.OwningGrid != null && OwningGrid.ColumnHeaderStyle != null) {
				if(oColumn == null || oColumn.HeaderStyle == null) {
					this.Style = OwningGrid.ColumnHeaderStyle;
				}
			}
			this.MouseLeftButtonDown += GridViewColumnHeader_MouseLeftButtonDown;
			if(this.OwningColumn != null) {
				this.HorizontalContentAlignment = OwningColumn.HeaderHorizontalAlignment;
				// Registers this header on its column, because the right-side width sum and
				// IsOverGridViewColumn reach headers through _header.
				this.OwningColumn._header = this;
				if(this.OwningColumn.HeaderStyle != null) {
					this.Style = this.OwningColumn.HeaderStyle;
				}
				this.MouseLeftButtonUp += GridViewColumnHeader_MouseLeftButtonUp;
				this.MouseMove += GridViewColumnHeader_MouseMove;
				this.MouseEnter += GridViewColumnHeader_MouseEnter;
				this.MouseLeave += GridViewColumnHeader_MouseLeave;
			}
		}
		internal GridViewColumn OwningColumn { get; set; }
		internal GridView OwningGrid { get; set; }

		/// <summary>
		/// Set by a press over the right edge and cleared on release; while it is set, mouse moves
		/// change the width.
		/// </summary>
		internal bool _resizing;
		/// <summary>
		/// Popup holding the resize outline in Distribute mode: created on press, sized on move,
		/// then read and closed on release.
		/// </summary>
		internal CommonPopup _resizingObject;
		/// <summary>
		/// Floating copy of the header that follows the pointer; a non-null value means a drag is
		/// in progress.
		/// </summary>
		internal FrameworkElement _draggingObject;
		/// <summary>
		/// Header's top-left in root coordinates, refreshed by hover moves and used as the anchor
		/// for the resize math and the popup.
		/// </summary>
		internal Point _headerLocation;
		/// <summary>
		/// Static, so every header shares it: records whether the last drag move was over the grid
		/// header area.
		/// </summary>
		internal static bool _groupOnDrop = false;
		/// <summary>
		/// Press position in root coordinates; non-null means the press may still be a click, and
		/// it is cleared once it becomes a resize or drag or is handled on release.
		/// </summary>
		internal Point? _mouseDownPoint = null;


		private bool _selectedState = false;

		/// <summary>
		/// The enter and leave handlers skip hover states while this is true, so the Selected look
		/// stays.
		/// </summary>
		public bool SelectedState {
			get { return this._selectedState; }
			set {
				this._selectedState = value;
				if(value) {
					VisualStateManager.GoToState(this, "Selected", true);
				} else {
					VisualStateManager.GoToState(this, "Normal", true);
				}
			}
		}

		private SortDirection? _sortState = null;

		/// <summary>
		/// At most one arrow is visible, and null hides both; before the template is applied the
		/// parts are missing and only the field is stored.
		/// </summary>
		public SortDirection? SortState {
			get { return this._sortState; }
			set {
				this._sortState = value;

				FrameworkElement ascElement = this.GetTemplateChild("AscendingArrow") as FrameworkElement;
				if(ascElement != null) {
					ascElement.Visibility = (this._sortState == SortDirection.Ascending) ? Visibility.Visible : Visibility.Collapsed;
				}

				FrameworkElement descElement = this.GetTemplateChild("DescendingArrow") as FrameworkElement;
				if(descElement != null) {
					descElement.Visibility = (this._sortState == SortDirection.Descending) ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Template parts exist only from this point, so the column's sort and selection state are
		/// reassigned through the setters to reach them.
		/// </summary>
		public override void OnApplyTemplate() {
			//Apply the column's sort and selection state to the header
			if(this.OwningColumn != null) {
				this.SortState = this.OwningColumn.SortState;
				this.SelectedState = this.OwningColumn.IsSelected;
			}

			//Special processing for the select all indicator
			if((this.OwningColumn == null) && ((this.Tag as String) == "SelectAll")) {
				FrameworkElement selectAllFramework = this.GetTemplateChild("SelectAll") as FrameworkElement;
				if(selectAllFramework != null) {
					selectAllFramework.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Detaches the handlers the constructor added.
		/// </summary>
		public void Dispose() {
			this.MouseLeftButtonDown -= GridViewColumnHeader_MouseLeftButtonDown;
			this.MouseLeftButtonUp -= GridViewColumnHeader_MouseLeftButtonUp;
			this.MouseMove -= GridViewColumnHeader_MouseMove;
			this.MouseEnter -= GridViewColumnHeader_MouseEnter;
			this.MouseLeave -= GridViewColumnHeader_MouseLeave;
		}


		private void GridViewColumnHeader_MouseEnter(object sender, MouseEventArgs e) {
			if(!this.SelectedState) {
				VisualStateManager.GoToState((Control)sender, "MouseOver", true);
			}
		}

		private void GridViewColumnHeader_MouseLeave(object sender, MouseEventArgs e) {
			if(!this.SelectedState) {
				VisualStateManager.GoToState((Control)sender, "Normal", true);
			}
		}

		/// <summary>
		/// A header without a column acts as a select-all button: the rows in _itemsList and the
		/// columns in _displayColumns replace the current selections, each batch wrapped in
		/// BeginUpdate/EndUpdate.
		/// </summary>
		private void GridViewColumnHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if(this.OwningColumn == null) {
				if((this.Tag as String) == "SelectAll") {
					//Select all of the current visible items
					this.OwningGrid.SelectedItems.BeginUpdate();
					this.OwningGrid.SelectedItems.Clear();
					this.OwningGrid.SelectedItems.AddRange(this.OwningGrid._itemsList);
					this.OwningGrid.SelectedItems.EndUpdate();

					//Make sure all of the current visible columns are selected as well
					this.OwningGrid.SelectedColumns.BeginUpdate();
					this.OwningGrid.SelectedColumns.Clear();
					this.OwningGrid.SelectedColumns.AddRange(this.OwningGrid._displayColumns);
					this.OwningGrid.SelectedColumns.EndUpdate();
				}
			} else {
				// Capturing keeps move and release events arriving even when the pointer leaves
				// the header.
				this.CaptureMouse();
				this._mouseDownPoint = e.GetPosition(null);
				// The SizeWE cursor is set by hover moves near the right edge, so it marks a
				// resize press; clearing the press point keeps the release from counting as a
				// click.
				if(this.Cursor == Cursors.SizeWE && this.OwningColumn != null) {
					this.OwningColumn.OwningGrid.FixColumnWidths();
					this._resizing = true;
					this._mouseDownPoint = null;

					// In Distribute mode the new width is previewed in a popup outline and applied
					// on release; in other modes moves set the width directly.
					if(this.OwningColumn.OwningGrid.ColumnResizingMode == GridViewColumnResizingMode.Distribute) {					
						if(this._resizingObject == null) {
							this._resizingObject = CreateResizePopup(this.OwningColumn, this._headerLocation, this.ActualWidth);
							this._resizingObject.IsOpen = true;
						} 
					}
				}
			}
		}

		/// <summary>
		/// Release ends one gesture, checked in order: resize, then drag, then click.
		/// </summary>
		private void GridViewColumnHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			this.ReleaseMouseCapture();
			if(this._resizing) {
				this._resizing = false;
				if(this.OwningColumn.OwningGrid.ColumnResizingMode == GridViewColumnResizingMode.Distribute) {
					CommonPopup pop = this._resizingObject;
					if(pop != null) {
						FrameworkElement child = pop.Child as FrameworkElement;
						GridViewColumn oColumn = OwningColumn;
						// Example: a header 100 wide with a 130-wide outline gives resizeOffset
						// 30, which is then taken back from the columns to the right.
						double iWidth = child.ActualWidth;
						double resizeOffset = iWidth - this.ActualWidth;
						pop.IsOpen = false;
						this._resizingObject = null;

						//Keep track of how much space we have to the right of this column
						double rightColumnTotalWidth = 0;
						// Sums the header widths of all columns after this one in display order.
						for(int i = oColumn.DisplayIndex+1; i < oColumn.OwningGrid._displayColumns.Count; i++) {
							rightColumnTotalWidth += oColumn.OwningGrid._displayColumns[i]._header.ActualWidth;
						}

						//To resize to a pixel width you must do a light distribute
						if(rightColumnTotalWidth > resizeOffset) {
							oColumn.OwningGrid.SetColumnWidth(oColumn, iWidth, GridUnitType.Pixel);
							oColumn.OwningGrid.DistributeWidth((oColumn.DisplayIndex + 1), (-1d) * resizeOffset);
						}

						// Queued on the dispatcher so the unfixing runs after this handler
						// returns.
						this.Dispatcher.BeginInvoke(delegate() {
							oColumn.OwningGrid.UnFixColumnWidths();										
						});
					}
				}
			} else if(this._draggingObject != null) {
				// A drop over the grid header area groups by this column in its default direction;
				// otherwise a visible column drop indicator moves this column to that target's
				// display index.
				this.OwningColumn.DestroyDragElement();
				this._draggingObject = null;
				if(this.OwningColumn.OwningGrid.HeaderDropIsVisible()) {
					this.OwningColumn.OwningGrid.HeaderDropHide();
					this.OwningColumn.OwningGrid.GroupBy(this.OwningColumn, this.OwningColumn.DefaultSortDirection);
				} else {
					GridViewColumn oTarget = this.OwningColumn.OwningGrid.ColumnDropWhichIsVisible();
					if(oTarget != null && oTarget != this.OwningColumn) {
						this.OwningColumn.OwningGrid.MoveColumn(this.OwningColumn, oTarget.DisplayIndex);
					}
					this.OwningColumn.OwningGrid.ColumnDropHide();
				}

				// Names from the comma-separated ColumnDropTargets are matched against elements
				// under the pointer, and the first match raises the event; Split does not trim, so
				// "A, B" yields " B".
				if(OwningGrid.AllowColumnDragging && !String.IsNullOrEmpty(OwningGrid.ColumnDropTargets)) {
					List<string> dropTargets = new List<string>(OwningGrid.ColumnDropTargets.Split(','));
					IEnumerable<FrameworkElement> targets = Utils.Visual.FindElementsInHostCoordinates<FrameworkElement>(e.GetPosition(null), Utils.Visual.RootVisual(OwningGrid));
					foreach(FrameworkElement target in targets) {
						if(target != null && !String.IsNullOrEmpty(target.Name) && dropTargets.Contains(target.Name)){
							OwningGrid.RaiseColumnDroppedOnTarget(new GridViewColumnDropEventArgs(this.OwningColumn, target.Name));
							break;
						}
					}
				}
			} else if(this._mouseDownPoint != null) {
				// A plain click sorts when the column allows it and no grouping exists; otherwise
				// it changes spreadsheet column selection.
				GridViewColumnHeader oHeader = (GridViewColumnHeader)sender;
				GridViewColumn oColumn = (GridViewColumn)oHeader.Tag;
				GridView oGridView = oColumn.OwningGrid;
				if(oColumn.AllowSorting && oGridView.Groupings.Count == 0) {
					ModifierKeys mods = Keyboard.Modifiers;
					// Holding Control sets the append flag passed to SortBy.
					bool bAppend = !((mods & ModifierKeys.Control) == 0);
					SortDirection oSortDirection = oColumn.DefaultSortDirection;
					// Clicking the sole sorted column flips its direction; a click on another
					// column, or with several sortings, uses the column's default direction.
					if(oGridView.Sortings.Count == 1) {
						if(oGridView.Sortings[0].Column == oColumn) {
							oSortDirection = oGridView.Sortings[0].Direction == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
						}
					}
					oGridView.SortBy(oColumn, oSortDirection, bAppend);
				} else {
					// Control toggles this column in the selection; a plain click clears row and
					// column selection and selects just this column.
					if(oGridView.SelectionMode == GridViewSelectionMode.SpreadSheet) {
						bool ctrlDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
						if(ctrlDown) {
							if(oGridView.SelectedColumns.Contains(oColumn)) {
								oGridView.SelectedColumns.Remove(oColumn);
							} else {
								oGridView.SelectedColumns.Add(oColumn);
							}
						} else {
							oGridView.SelectedItems.Clear();
							oGridView.SelectedColumns.Clear();
							oGridView.SelectedColumns.Add(oColumn);
						}
						oGridView.Refresh();
					}
				}
				this._mouseDownPoint = null;
			}
		}

		/// <summary>
		/// State picks one mode: resizing, a pending press, or hovering; after that, drag
		/// positioning runs while a drag element exists.
		/// </summary>
		private void GridViewColumnHeader_MouseMove(object sender, MouseEventArgs e) {
			Point oPoint = e.GetPosition(null);
			if(this._resizing) {
				this._mouseDownPoint = null;
				// Width follows the pointer from the left edge: a header at X=200 and 100 wide
				// with the pointer at 250 gives offset -50 and width 50; widths of zero or less
				// are ignored.
				double resizeOffset = oPoint.X - (this._headerLocation.X + this.ActualWidth);
				double width = this.ActualWidth + resizeOffset;
				
				if(width > 0) {
					if(this.OwningColumn.OwningGrid.ColumnResizingMode == GridViewColumnResizingMode.Distribute) {
						FrameworkElement resizeElement = _resizingObject.Child as FrameworkElement;
						resizeElement.Width = width;
					} else {
						this.OwningColumn.OwningGrid.SetColumnWidth(this.OwningColumn, width, GridUnitType.Pixel);
					}
				}
			} else if(this._mouseDownPoint != null) {
				// A drag may start when grouping is allowed, or when reordering is allowed and
				// either no ItemKeyPath is set or this is not the first display column.
				if(this.OwningColumn.AllowGrouping || (this.OwningColumn.OwningGrid.AllowColumnReordering && (String.IsNullOrEmpty(OwningGrid.ItemKeyPath) || this.OwningColumn.DisplayIndex != 0))) {
					// Movement of more than 4 pixels from the press turns it into a drag and
					// cancels the click.
					if(Visual.GetDistance(this._mouseDownPoint.Value, oPoint) > 4) {
						this._mouseDownPoint = null;
						if(this._draggingObject == null) {
							this._draggingObject = this.OwningColumn.CreateDragElement();
						}
					}
				}
			} else {
				if(this.OwningColumn.AllowResizing) {
					this._headerLocation = GetPosition(this);
					// The resize cursor shows within min(width/3, 10) pixels of the right edge, so
					// a 24-pixel header gets an 8-pixel zone and wider ones get 10.
					if(Math.Abs((this._headerLocation.X + this.ActualWidth) - oPoint.X) < Math.Min(this.ActualWidth / 3d, 10)) {
						this.Cursor = Cursors.SizeWE;
					} else {
						this.Cursor = Cursors.Arrow;
					}
				}
			}
			if(this._draggingObject != null) {
				// Centres the drag element on the pointer within the grid's popup canvas.
				Point popupPoint = e.GetPosition(this.OwningColumn.OwningGrid._popupCanvas);
				Canvas.SetTop(this._draggingObject, popupPoint.Y - (this._draggingObject.ActualHeight / 2));
				Canvas.SetLeft(this._draggingObject, popupPoint.X - (this._draggingObject.ActualWidth / 2));
				if(this.OwningColumn.AllowGrouping) { //Just so we are not doing too much work
					bool overHeader = this.IsOverGridViewHeader(e);
					if(overHeader != _groupOnDrop) {
						_groupOnDrop = overHeader;
						if(_groupOnDrop) {
							this.OwningColumn.OwningGrid.HeaderDropShow();
						} else {
							this.OwningColumn.OwningGrid.HeaderDropHide();
						}
					}
				}
				if(this.OwningColumn.OwningGrid.AllowColumnReordering){
					GridViewColumn overColumn = this.IsOverGridViewColumn(e);
					// With an ItemKeyPath set, the first display column can neither be dragged
					// onto a target nor serve as one.
					if(overColumn != null && (String.IsNullOrEmpty(OwningGrid.ItemKeyPath) || overColumn.DisplayIndex != 0 && this.OwningColumn.DisplayIndex != 0)) {
						this.OwningColumn.OwningGrid.ColumnDropShow(overColumn);
					} else {
						this.OwningColumn.OwningGrid.ColumnDropHide();
					}
				}
			}
		}

		/// <summary>
		/// Strict bounds test of the pointer against the grid header area, in that area's own
		/// coordinates.
		/// </summary>
		private bool IsOverGridViewHeader(MouseEventArgs e) {
			Point oPoint = e.GetPosition(this.OwningColumn.OwningGrid._header);
			return (oPoint.X > 0 && oPoint.X < this.OwningColumn.OwningGrid._header.ActualWidth && oPoint.Y > 0 && oPoint.Y < this.OwningColumn.OwningGrid._header.ActualHeight);
		}

		/// <summary>
		/// Returns the first displayed column whose header contains the pointer, or null; columns
		/// without a header are skipped.
		/// </summary>
		private GridViewColumn IsOverGridViewColumn(MouseEventArgs e) {
			foreach(GridViewColumn oColumn in this.OwningColumn.OwningGrid._displayColumns) {
				if(oColumn._header != null) {
					Point oPoint = e.GetPosition(oColumn._header);
					if(oPoint.X >= 0 && oPoint.X < oColumn._header.ActualWidth && oPoint.Y >= 0 && oPoint.Y < oColumn._header.ActualHeight) {
						return oColumn;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Places the outline at the header's root position, with the header's width and the height
		/// of the grid's inner panel; the popup's Tag points back to the header.
		/// </summary>
		private static CommonPopup CreateResizePopup(GridViewColumn oColumn, Point headerLocation, double pixelWidth) {
			CommonPopup pop = new CommonPopup();
			pop.HorizontalOffset = headerLocation.X;
			pop.VerticalOffset = headerLocation.Y;
			GridViewColumnResizeElement resiz = new GridViewColumnResizeElement(oColumn);
			resiz.Tag = oColumn;
			resiz.Width = pixelWidth;
			resiz.Height = oColumn.OwningGrid._innerPanel.ActualHeight;
			pop.Child = resiz;
			pop.Tag = oColumn._header;
			return pop;
		}

		/// <summary>
		/// Maps the element's top-left corner into root visual coordinates.
		/// </summary>
		private static Point GetPosition(FrameworkElement o) {
			UIElement oRoot = Visual.RootVisual(o);
			GeneralTransform gTransform = o.TransformToVisual(oRoot);
			Point pTransform = gTransform.Transform(new Point(0, 0));
			return pTransform;
		}
	}
}
