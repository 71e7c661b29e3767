using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ComponentArt.Silverlight.DataVisualization;
using ComponentArt.Silverlight.DataVisualization.Data;
using ComponentArt.Silverlight.DataVisualization.Utils;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.Windows.Shapes;
using System.Runtime;
using System.Reflection.Emit;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
    /// <summary>
    /// The GridView provides access to the structured display of data in a scrollable, two- 
    /// dimensional grid view. Through an interface of columns and rows, the grid can act as a
    /// data browser with icon and/or imagery support, paging and server-side data retrieval, 
    /// sorting, grouping, summaries, selection and more.
    /// </summary>
    public partial class GridView: Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer {

        #region Selection and sorting API

        /// <summary>
        /// Begins a range selection in the <see cref="GridView"/> at the specified location.
        /// </summary>
        /// <param name="cell">Specifies the cell from where the selection is to begin.</param>
        /// <remarks>
        /// Every call to this method must be followed by a call to 
        /// one of the SelectRangeTo(...) overloads to complete the range selection.
        /// </remarks>
        public void SelectRangeBegin(GridViewCell cell) {
            // The anchor is stored as a row index and a column display index. SelectRangeTo
            // measures from these, and it does nothing while either index is negative.
            _lastSelectionStartRowIndex = cell.OwningRow.Index;
            _lastSelectionStartColumnIndex = cell.OwningColumn.DisplayIndex;

            object item = cell.OwningRow.DataItem;

            // BeginUpdate and EndUpdate wrap the clear and add so that the change is applied as
            // one batch rather than one per step.
            SelectedItems.BeginUpdate();
            SelectedItems.Clear();
            SelectedItems.Add(item);
            SelectedItems.EndUpdate();

            SelectedColumns.BeginUpdate();
            SelectedColumns.Clear();
            SelectedColumns.Add(cell.OwningColumn);
            SelectedColumns.EndUpdate();
        }

        /// <summary>
        /// Ends a range selection in the <see cref="GridView"/> at the specified location.
        /// </summary>
        /// <param name="cell">Specifies the tail coordinates of the selection.</param>
        public void SelectRangeTo(GridViewCell cell) {
            // The range is dropped when no anchor has been set or when the target cell has no
            // column.
            if (_lastSelectionStartRowIndex < 0 || _lastSelectionStartColumnIndex < 0 || cell.OwningColumn == null)
                return;

            int iStartRowIndex = _lastSelectionStartRowIndex, iStartColIndex = _lastSelectionStartColumnIndex;

            int iEndRowIndex = cell.OwningRow.Index, iEndColIndex = cell.OwningColumn.DisplayIndex;

            SelectedItems.BeginUpdate();
            SelectedItems.Clear();
            // The range is inclusive in either direction. Indexes past the end of the item list or
            // of the display columns are skipped rather than raising an error.
            for (int i = Math.Min(iStartRowIndex, iEndRowIndex); i <= Math.Max(iStartRowIndex, iEndRowIndex); i++) {
                if (_itemsList.Count > i)
                    SelectedItems.Add(_itemsList[i]);
            }
            SelectedItems.EndUpdate();

            SelectedColumns.BeginUpdate();
            SelectedColumns.Clear();
            for (int i = Math.Min(iStartColIndex, iEndColIndex); i <= Math.Max(iStartColIndex, iEndColIndex); i++) {
                if (_displayColumns.Count > i)
                    SelectedColumns.Add(_displayColumns[i]);
            }
            SelectedColumns.EndUpdate();
        }

        /// <summary>
        /// Initiates selection of the specified row.
        /// </summary>
        /// <param name="oRow">The <see cref="GridViewRow"/> that is to be selected.</param>
        /// <param name="bMultiSelect">Specifies whether the grid is to allow the retention of prior selections.</param>
        public void Select(GridViewRow oRow, bool bMultiSelect) {
            Select(oRow.DataItem, bMultiSelect);
        }

        public void Select(Object dataItem, bool bMultiSelect) {
            // Clear the selection if multiselection is not allowed
            if (!bMultiSelect) {
                // In single selection, every row is refreshed so that the highlight disappears
                // from rows that are no longer selected.
                SelectedItems.Clear();
                RefreshRows();
            }
            // An item that is already selected is not added a second time. Only the rows that show
            // this item are redrawn, and only when they are rendered.
            if (!SelectedItems.Contains(dataItem)) {
                SelectedItems.Add(dataItem);
                foreach (GridViewRow row in GetRows(dataItem))
                    row.Refresh();
            }
        }
        /// <summary>
        /// Initiates selection of the specified data item.
        /// </summary>
        /// <param name="dataItem">The data item to be selected.</param>
        public void Select(Object dataItem) {
            Select(dataItem, false);
        }

        /// <summary>
        /// Initiates deselection of the specified <see cref="GridViewRow"/>.
        /// </summary>
        /// <param name="oRow">The <see cref="GridViewRow"/> that is to be deselected.</param>
        public void UnSelectRow(GridViewRow oRow) {
            UnSelectRow(oRow.DataItem);
        }

        /// <summary>
        /// Initiates deselection of the specified data item.
        /// </summary>
        /// <param name="dataItem">The data item to be deselected.</param>
        public void UnSelectRow(Object dataItem) {
            SelectedItems.Remove(dataItem);
            foreach (GridViewRow row in GetRows(dataItem))
                row.Refresh();
        }
        
        /// <summary>
        /// Reactively sorts the <see cref="GridView"/> by the specified <see cref="GridViewColumn"/> and SortDirection if sorting is allowed.
        /// </summary>
        /// <param name="oColumn">The <see cref="GridViewColumn"/> that is to be used sorted by..</param>
        /// <param name="oDirection">The sorting direction.</param>
        public void SortBy(GridViewColumn oColumn, SortDirection oDirection) {
            SortBy(oColumn, oDirection, false);
        }

        /// <summary>
        /// Reactively sorts the <see cref="GridView"/> by the specified <see cref="GridViewColumn"/> and SortDirection if sorting is allowed.
        /// </summary>
        /// <param name="oColumn">The <see cref="GridViewColumn"/> that is to be used sorted by..</param> 
        /// <param name="oDirection">The sorting direction.</param>
        /// <param name="bMultipleSort">Specifies whether previous sortings are preserved.</param>
        public void SortBy(GridViewColumn oColumn, SortDirection oDirection, bool bMultipleSort) {
            // Unless multiple sorting is requested, the new sorting replaces all earlier ones.
            // Otherwise it is added after them as a lower-priority key.
            if (!bMultipleSort) 
                Sortings.Clear();
            Sortings.Add(new GridViewSorting(oColumn, oDirection));
            ReactToSortCommand();    
        }

        /// <summary>
        /// Clears all previously-defined groupings.
        /// </summary>
        public void UnGroup() {
            Groupings.Clear();
            ReactToGroupingChange();
        }

        /// <summary>
        /// Clears grouping by the specified <see cref="GridViewColumn"/>.
        /// </summary>
        /// <param name="oColumn">The <see cref="GridViewColumn"/> to remove from grouping</param>
        public void UnGroup(GridViewColumn oColumn) {
            bool bFound = false;
            // Only the first grouping on this column is removed. When no grouping matches, nothing
            // is regrouped.
            for (int i = 0; i < Groupings.Count; i++) {
                if (Groupings[i].Column == oColumn) {
                    bFound = true;
                    Groupings.RemoveAt(i);
                    break;
                }
            }
            if (bFound)
                ReactToGroupingChange();
        }

        /// <summary>
        /// Clears all previously-defined sortings. Data will appear in the order it is defined in the data store until <see cref="GridView.SortBy(GridViewColumn,SortDirection)"/> is called.
        /// </summary>
        public void UnSort() {
            Sortings.Clear();
            ReactToSortCommand();
        }
        #endregion

       #region Overriden main methods

        /// <summary>
        /// Applies the control template to the control and connects together the visual elements and event handlers.
        /// </summary>
        public override void OnApplyTemplate() {
            // Theme and palette are resolved once per control, even when the template is applied
            // more than once.
            if (!_onApplyTemplateRunOnce) {
                _onApplyTemplateRunOnce = true;
                Theming.UpdateTheme(this);
                Palette.UpdateEffectivePalette(this);
            }

            // Without a root element the template is not this grid's template, so no wiring is
            // done.
            if (GetTemplateChild("RootElement") == null)
                return;

            base.OnApplyTemplate();

            _sliderPopup = GetTemplateChild("PageSliderPopup") as ContentPresenter;
            _scrollerPopup = GetTemplateChild("VerticalScrollerPopup") as CommonPopup;
            _columnDropPopup = GetTemplateChild("ColumnDropPopup") as FrameworkElement;
            _toolTipPopup = GetTemplateChild("ToolTipPopup") as CommonPopup;
            _root = GetTemplateChild("RootElement") as Panel;
            _innerPanel = GetTemplateChild("InnerPanel") as Panel;

            if (_innerPanel != null)
                _innerPanel.MouseWheel += new MouseWheelEventHandler(Rows_MouseWheel);

            _popupCanvas = GetTemplateChild("PopupCanvas") as Canvas;
            _header = GetTemplateChild("GridViewHeaderContainer") as Panel;
            _footer = GetTemplateChild("GridViewFooter") as Panel;
            _horizontalScrollBar = GetTemplateChild("RowsHorizontalScrollBar") as ScrollBar;
            _verticalScrollBar = GetTemplateChild("RowsVerticalScrollBar") as ScrollBar;
            _horizontalScrollBarContainer = GetTemplateChild("RowsHorizontalScrollBarContainer") as FrameworkElement;
            _verticalScrollBarContainer = GetTemplateChild("RowsVerticalScrollBarContainer") as FrameworkElement;
            _frozenRowsContainer = GetTemplateChild("FrRowsContainer") as Panel;
            _frozenColumnsContainer = GetTemplateChild("FcRowsContainer") as Panel;
            _frozenRowsFrozenColumnsContainer = GetTemplateChild("FcFrRowsContainer") as Panel;
            _freezeColumnsGrip = GetTemplateChild("FreezeColumnsGrip") as FrameworkElement;
            if (_freezeColumnsGrip != null) {
                _freezeColumnsGrip.MouseLeftButtonDown += new MouseButtonEventHandler(FreezeGrip_MouseLeftButtonDown);
                UpdateColumnFreezer();
            }

            _freezeRowsGrip = GetTemplateChild("FreezeRowsGrip") as FrameworkElement;
            if (_freezeRowsGrip != null) {
                _freezeRowsGrip.MouseLeftButtonDown += new MouseButtonEventHandler(FreezeGrip_MouseLeftButtonDown);
                UpdateRowFreezer();
            }

            _rows = (Panel)GetTemplateChild("RowsContainer");

            // The rows container is the only template part that is required. Every other part is
            // optional and is checked for null before use.
            if (_rows == null)
                throw new MissingTemplateException("Missing RowsContainer!");

            _columnHeadings = (Panel)GetTemplateChild("HeadingsContainer");

            if (_toolTipPopup != null && _toolTipPopup.Child is FrameworkElement) {
                (_toolTipPopup.Child as FrameworkElement).MouseLeave += new MouseEventHandler(this.GridViewToolTip_MouseLeave);
                (_toolTipPopup.Child as FrameworkElement).MouseLeftButtonDown += new MouseButtonEventHandler(this.GridViewToolTip_MouseLeftButtonDown);
                (_toolTipPopup.Child as FrameworkElement).MouseLeftButtonUp += new MouseButtonEventHandler(this.GridViewToolTip_MouseLeftButtonUp);
            }

            if (_horizontalScrollBar != null && _rows != null) {
                _horizontalScrollBar.Minimum = 0;
                _horizontalScrollBar.SmallChange = 5;
                _horizontalScrollBar.LargeChange = 40;
            }
           
            Button btn = GetTemplateChild("FirstButton") as Button;
            if (btn != null) {
                btn.Click += new RoutedEventHandler(this.PagerButton_Click);
                btn.MouseEnter += new MouseEventHandler(this.PagerButton_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(this.PagerButton_MouseLeave);
            }

            btn = GetTemplateChild("PreviousButton") as Button;
            if (btn != null) {
                btn.Click += new RoutedEventHandler(this.PagerButton_Click);
                btn.MouseEnter += new MouseEventHandler(this.PagerButton_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(this.PagerButton_MouseLeave);
            }

            btn = GetTemplateChild("NextButton") as Button;
            if (btn != null) {
                btn.Click += new RoutedEventHandler(this.PagerButton_Click);
                btn.MouseEnter += new MouseEventHandler(this.PagerButton_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(this.PagerButton_MouseLeave);
            }

            btn = GetTemplateChild("LastButton") as Button;
            if (btn != null) {
                btn.Click += new RoutedEventHandler(this.PagerButton_Click);
                btn.MouseEnter += new MouseEventHandler(this.PagerButton_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(this.PagerButton_MouseLeave);
            }

            _slider = GetTemplateChild("PageSlider") as GridViewSlider;
            if (_slider != null) {
                _slider.ThumbDragStarted += new EventHandler<EventArgs>(this.PageSlider_ThumbDragStarted);
                _slider.ThumbDragCompleted += new EventHandler<EventArgs>(this.PageSlider_ThumbDragCompleted);
                _slider.ValueChanged += new RoutedPropertyChangedEventHandler<Double>(this.PageSlider_ValueChanged);
            }

            _searchBox = GetTemplateChild("GridViewSearchBox") as TextBox;
            if (_searchBox != null) {
                _searchBox.KeyDown += new KeyEventHandler(this.GridViewSearchBox_KeyDown);
                _searchBox.GotFocus += new RoutedEventHandler(this.GridViewSearchBox_GotFocus);
                _searchBox.LostFocus += new RoutedEventHandler(this.GridViewSearchBox_LostFocus);
                _searchBoxWatermark = (FrameworkElement)GetTemplateChild("GridViewSearchBoxWatermark");
                if (_searchBoxWatermark != null) {
                    (_searchBoxWatermark as TextBlock).Text = SearchBoxWatermarkText == null ? "Search..." : SearchBoxWatermarkText;
                    if (_searchBox.Visibility == Visibility.Visible && _searchBox.Text == "")
                        _searchBoxWatermark.Visibility = Visibility.Visible;
                }
            }

            // This handler is added on every template application, so applying a template twice
            // attaches it twice.
            LayoutUpdated += new EventHandler(GridView_LayoutUpdated);
            _templateApplied = true;
            InitialRender();
        }
        void GridView_LayoutUpdated(object sender, EventArgs e) {
            // Design-time columns are generated only once, and only inside a designer, when no
            // columns have been defined.
            if (DesignerProperties.GetIsInDesignMode(this) && !_designTimeDataGenerated) {
                try {
                    _designTimeDataGenerated = true;
                } catch {
                }
                if (Columns == null || Columns.Count == 0)
                    if (AutoGenerateColumns)
                        GenerateColumns(ItemsSource);
            }
        }

        void FreezeGrip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            FrameworkElement grip = sender as FrameworkElement;
            // The mouse is captured so that the move and button-up events still reach the grip
            // once the pointer leaves it.
            grip.CaptureMouse();
            
            // The move and up handlers are attached only for the length of a single drag. They are
            // detached again on button up.
            grip.MouseMove += new MouseEventHandler(FreezeGrip_MouseMove);
            grip.MouseLeftButtonUp += new MouseButtonEventHandler(FreezeGrip_MouseLeftButtonUp);
           
            // The start point is taken relative to the inner panel, which is the same reference
            // used at button up, so the two points can be subtracted directly.
            _freezeGrip_mouseDownPoint = e.GetPosition(_innerPanel);
        }

        void FreezeGrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            FrameworkElement grip = sender as FrameworkElement;

            // The gray guide line exists only after at least one mouse move. A plain click leaves
            // nothing to remove.
            if (_popupCanvas != null && _freezeDragElement != null) {
                _popupCanvas.Children.Remove(_freezeDragElement);
                _freezeDragElement = null;
            }

            grip.ReleaseMouseCapture();
            
            // Detaching with a new delegate instance works because delegates that share the same
            // target and method compare equal.
            grip.MouseMove -= new MouseEventHandler(FreezeGrip_MouseMove);
            grip.MouseLeftButtonUp -= new MouseButtonEventHandler(FreezeGrip_MouseLeftButtonUp);

            Point pNow = e.GetPosition(_innerPanel);

            if (grip == _freezeRowsGrip) {
                double yDiff = pNow.Y - _freezeGrip_mouseDownPoint.Y;
                
                // A movement of 5 pixels or less counts as a click on the grip and changes
                // nothing.
                if (Math.Abs(yDiff) > 5) {
                    // The drag distance is rounded to whole rows. For example, a 60 pixel drag
                    // with a RowHeight of 25 gives 2 rows. A negative count unfreezes rows,
                    // starting from the most recently frozen.
                    int iRows = (int)Math.Round(yDiff / RowHeight);
                    if (iRows < 0) {
                        FrozenItems.BeginUpdate();
                        for (int i = 0; i < Math.Abs(iRows) && FrozenItems.Count > 0; i++) {
                            FrozenItems.RemoveAt(FrozenItems.Count - 1);
                        }
                        FrozenItems.EndUpdate();
                    } else if (iRows > 0) {
                        FrozenItems.BeginUpdate();
                        // Rows are frozen from the top of the rows panel downward. Children that
                        // are not rows are skipped but still count toward the number, and items
                        // that are already frozen are not added twice.
                        for (int i = 0; i < iRows && _rows.Children.Count > i; i++) {
                            if (_rows.Children[i] is GridViewRow) {
                                Object item = (_rows.Children[i] as GridViewRow).DataItem;
                                if (!FrozenItems.Contains(item)) {
                                    FrozenItems.Add(item);
                                }
                            }
                        }
                        FrozenItems.EndUpdate();
                    }
                }
            } else {
                double xDiff = pNow.X - _freezeGrip_mouseDownPoint.X;
                
                if (Math.Abs(xDiff) > 5) {
                    FrozenColumns.BeginUpdate();
                    // When dragging left, frozen columns are released from the rightmost one
                    // inward. Each column is released only if the remaining drag distance passes
                    // 70% of its width. The first column that falls short ends the loop.
                    if (xDiff < 0) {
                        for (int i = _displayColumns.Count - 1; i >= 0; i--) {
                            GridViewColumn column = _displayColumns[i];
                            if (FrozenColumns.Contains(column)) {
                                // A column that has no header yet is treated as 100 pixels wide.
                                // For example, a 100 pixel column is released only once the drag
                                // passes 70 pixels.
                                double width = column._header == null ? 100 : column._header.ActualWidth;
                                // Each released column gives its full width back to the drag
                                // distance. A 250 pixel drag over two 100 pixel columns therefore
                                // releases both columns and leaves 50 pixels, which is not enough
                                // for a third.
                                if (width * 0.70 < -xDiff) {
                                    xDiff += width;
                                    FrozenColumns.Remove(column);
                                }
                                else
                                    break;
                            }
                        }
                    } else {
                        // When dragging right, unfrozen columns are frozen from the left, using
                        // the same 70% rule. Each newly frozen column that is not in pixel units
                        // is fixed at its current pixel width, so the frozen area keeps its size.
                        for (int i = 0; i < _displayColumns.Count; i++) {
                            GridViewColumn column = _displayColumns[i];
                            if (!FrozenColumns.Contains(column)) {
                                double width = column._header == null ? 100 : column._header.ActualWidth;
                                if (width * 0.70 < xDiff) {
                                    xDiff -= width;
                                    FrozenColumns.Add(column);
                                    if (column.Width.GridUnitType != GridUnitType.Pixel)
                                        column.Width = new GridLength(width, GridUnitType.Pixel);
                                }
                                else
                                    break;
                            }
                        }
                    }
                    FrozenColumns.EndUpdate();
                }
            }
        }

        void FreezeGrip_MouseMove(object sender, MouseEventArgs e) {
            FrameworkElement grip = sender as FrameworkElement;

            if (_popupCanvas == null)
                return;

            // The guide line is created lazily on the first move, sized to span the panel in the
            // drag direction. Its negative margin centres the 3 pixel line on the pointer.
            if (_freezeDragElement == null) {
                _freezeDragElement = new Rectangle { Fill = new SolidColorBrush(Colors.Gray) };
                if (grip == _freezeRowsGrip) {
                    _freezeDragElement.Width = _innerPanel.ActualWidth;
                    _freezeDragElement.Height = 3;
                    _freezeDragElement.Margin = new Thickness(0, -1, 0, -1);
                }
                else {
                    _freezeDragElement.Width = 3;
                    _freezeDragElement.Height = _innerPanel.ActualHeight;
                    _freezeDragElement.Margin = new Thickness(-1, 0, -1, 0);
                }
                _popupCanvas.Children.Add(_freezeDragElement);
            }

            if (grip == _freezeRowsGrip) {
                // The line is clamped to the inner panel, so dragging outside the grid does not
                // draw it beyond the edges.
                Canvas.SetTop(_freezeDragElement, Math.Min(_innerPanel.ActualHeight, Math.Max(0, e.GetPosition(_popupCanvas).Y)));
                Canvas.SetLeft(_freezeDragElement, 0);
            }
            else {
                // The column guide starts below the header row.
                Canvas.SetTop(_freezeDragElement, _header.ActualHeight);
                Canvas.SetLeft(_freezeDragElement, Math.Min(_innerPanel.ActualWidth, Math.Max(0, e.GetPosition(_popupCanvas).X)));
            }

        }
        
        void Rows_MouseWheel(object sender, MouseWheelEventArgs e) {
            // Each wheel notch moves the rows by one page in the direction of the wheel. The event
            // is marked handled even when nothing scrolls, so that an enclosing scroller does not
            // take it.
            if(this.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden && _verticalScrollBar != null)
                _verticalScrollBar.Value += (e.Delta > 0 ? -_verticalScrollBar.LargeChange : _verticalScrollBar.LargeChange);
            e.Handled = true;
        }

        private void GridView_SizeChanged(object sender, SizeChangedEventArgs e) {
            // The handler detaches itself first, so the license check runs only on the first size
            // change.
            this.SizeChanged -= this.GridView_SizeChanged;
            Licensing.VerifyLicense(this);
        }
        #endregion

        #region Search Box event handlers

        private void GridViewSearchBox_GotFocus(object sender, RoutedEventArgs e) {
            if (_searchBoxWatermark != null)
                _searchBoxWatermark.Visibility = Visibility.Collapsed;
        }

        private void GridViewSearchBox_LostFocus(object sender, RoutedEventArgs e) {
            // Leaving the box runs the search, and so does Enter. An empty box runs a search with
            // the empty text, then shows the watermark again.
            this.Search((sender as TextBox).Text);

            if ((sender as TextBox).Text == "" && _searchBoxWatermark != null)
                _searchBoxWatermark.Visibility = Visibility.Visible;
        }

        private void GridViewSearchBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Enter) {
                this.Search((sender as TextBox).Text);
                e.Handled = true;
            }
        }
        #endregion

        #region ToolTip event handlers

        /// <summary>
        /// Called when the mouse is left-down within the scope of a <see cref="GridViewToolTip"/>.
        /// </summary>
        /// <param name="sender">The tool tip element that was clicked.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> that contains the state information and event data associated with 
        /// the LeftButtonDown event.</param>
        private void GridViewToolTip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // The popup's Tag is expected to hold the cell under the tool tip. Any other case, or
            // a missing parent, is silently ignored.
            try {
                ((((sender as FrameworkElement).Parent as System.Windows.Controls.Primitives.Popup)).Tag as GridViewCell).OwningRow.RaiseMouseLeftButtonDown(e);
            } catch {
            }
        }

        /// <summary>
        /// Executes when the mouse button goes up within the scope of a <see cref="GridViewToolTip"/> object.
        /// </summary>
        /// <param name="sender">The tool tip element that was clicked.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> that contains state and event information.</param>
        private void GridViewToolTip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                ((((sender as FrameworkElement).Parent as System.Windows.Controls.Primitives.Popup)).Tag as GridViewCell).OwningRow.RaiseMouseLeftButtonUp(e);
            } catch {
            }
        }

        /// <summary>
        /// Executes when the mouse leaves the a certain <see cref="GridViewToolTip"/> object.
        /// </summary>
        /// <param name="sender">The tool tip element from which the mouse has left.</param>
        /// <param name="e">The bubbling event data associated with this RoutedEvent.</param>
        private void GridViewToolTip_MouseLeave(object sender, MouseEventArgs e) {
            CloseTextOverflowToolTip();
        }

        #endregion

        #region Utility class methods
        /// <summary>
        /// Updates the <see cref="GridView"/> so as to enable or disable the ability to freeze rows via manual means.
        /// </summary>
        private void UpdateRowFreezer() {
            if (_freezeRowsGrip != null) {
                _freezeRowsGrip.Visibility = (AllowRowFreezing) ? Visibility.Visible : Visibility.Collapsed;
                FrameworkElement separator = GetTemplateChild("FrozenRowsSeparator") as FrameworkElement;
                if (separator != null)
                    separator.Visibility = _freezeRowsGrip.Visibility;
            }
        }

        /// <summary>
        /// Updates the <see cref="GridView"/> so as to enable or disable the ability to freeze columns via manual means.
        /// </summary>
        private void UpdateColumnFreezer() {
            if (_freezeColumnsGrip != null) {
                _freezeColumnsGrip.Visibility = (AllowColumnFreezing) ? Visibility.Visible : Visibility.Collapsed;
                FrameworkElement separator = GetTemplateChild("FrozenColumnsSeparator") as FrameworkElement;
                if (separator != null)
                    separator.Visibility = _freezeColumnsGrip.Visibility;
            }
        }

        bool UpdateHorizontalScrollbar() {
            bool updated = false;
            if (_horizontalScrollBar != null && _innerPanel != null) {
                // Before the first layout pass the panel width is zero, and any range computed
                // then would be meaningless. In that case nothing is changed and the method
                // returns false.
                if (_innerPanel.ActualWidth > 0) {
                    // Frozen columns do not scroll, so only the part of the panel left after them
                    // counts as the viewport.
                    double width = _innerPanel.ActualWidth - GetFrozenDataWidth();
                    // The handler is detached while the range is rewritten, so that changing
                    // Minimum and Maximum cannot move the rows.
                    _horizontalScrollBar.ValueChanged -= GridViewHorizontalScrollBar_ValueChanged;
                    _horizontalScrollBar.Minimum = 0;
                    // The maximum is how far the scrollable data extends past that viewport. For
                    // example, 900 pixels of scrollable data in a 600 pixel viewport gives a
                    // maximum of 300. When the data fits, the maximum is zero or negative.
                    _horizontalScrollBar.Maximum = GetScrollableDataWidth() - width;
                    // The viewport is scaled into the same units as Maximum, so the thumb shows
                    // the visible fraction of the data. With the figures above, 600 / 900 * 300
                    // gives 200.
                    _horizontalScrollBar.ViewportSize = width / GetScrollableDataWidth() * _horizontalScrollBar.Maximum;
                    _horizontalScrollBar.ValueChanged += GridViewHorizontalScrollBar_ValueChanged;
                    _horizontalScrollBar.IsEnabled = HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled ? false : true;
                    if (HorizontalScrollBarVisibility == ScrollBarVisibility.Auto) {
                        // In Auto mode the bar shows only when there is more than one pixel to
                        // scroll. The method returns true only when that visibility actually
                        // changed, so the caller can tell that the layout has shifted.
                        Visibility visibility = _horizontalScrollBar.Maximum > 1.0 ? Visibility.Visible : Visibility.Collapsed;
                        if (visibility != _horizontalScrollBarContainer.Visibility) {
                            _horizontalScrollBarContainer.Visibility = visibility;
                            updated = true;
                        }
                    } else if (HorizontalScrollBarVisibility == ScrollBarVisibility.Visible) {
                        _horizontalScrollBarContainer.Visibility = Visibility.Visible;
                    } else if (HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden) {
                        _horizontalScrollBarContainer.Visibility = Visibility.Collapsed;
                    } else if (HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled) {
                        _horizontalScrollBarContainer.Visibility = Visibility.Visible;
                    }
                }
            }
            return updated;
        }

        void UpdateVerticalScrollbar() {
            if (_verticalScrollBar != null) {
                if (this.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden) {
                    // Only PageSize minus the frozen items scroll, so one page of the vertical bar
                    // covers that many rows. With PageSize 20 and 3 frozen items, LargeChange is
                    // 17.
                    int iRows = PageSize - FrozenItems.Count;
                    // With virtualized scrolling the bar spans every record. Otherwise it spans
                    // only as many rows as fit in the rendered rows panel. For example, a 600
                    // pixel panel with a RowHeight of 25 gives 24 rows.
                    int iItems = UseVirtualizedScrolling ? RecordCount : (int)(_rows.RenderSize.Height / RowHeight);
                    // The handler is detached while the range and value are reset, so that
                    // assigning RecordOffset does not raise a scroll of its own. It is attached
                    // again afterwards.
                    _verticalScrollBar.ValueChanged -= GridViewVerticalScrollBar_ValueChanged;
                    _verticalScrollBar.Minimum = 0;
                    // Without row details, the maximum is the first offset at which the last page
                    // still fills the viewport. With 100 items and 17 scrollable rows that is 84.
                    // When a row details template is in use, the bar may scroll to any item but
                    // the last.
                    _verticalScrollBar.Maximum = (RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Collapsed) || (RowDetailsTemplate == null) ? iItems - iRows + 1 : iItems - 1;
                    _verticalScrollBar.LargeChange = iRows;
                    _verticalScrollBar.SmallChange = 1;
                    // The thumb keeps the same share of the track as the visible rows have of all
                    // items. With a maximum of 84, 17 rows and 100 items, the viewport is 14.28.
                    // With no items yet (rows not laid out) the viewport is zero.
                    _verticalScrollBar.ViewportSize = iItems > 0 ? _verticalScrollBar.Maximum * iRows / iItems : 0;
                    // The value is always taken from RecordOffset, so every refresh puts the thumb
                    // back on the current record offset.
                    _verticalScrollBar.Value = RecordOffset;
                    _verticalScrollBar.ValueChanged += GridViewVerticalScrollBar_ValueChanged;
                    if (this.VerticalScrollBarVisibility == ScrollBarVisibility.Auto) {
                        _verticalScrollBarContainer.Visibility = iItems > iRows ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                        _verticalScrollBarContainer.Visibility = Visibility.Visible;
                    _verticalScrollBar.IsEnabled = this.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled ? false : true;
                } else
                    _verticalScrollBarContainer.Visibility = Visibility.Collapsed;
            }
        }

        internal void SetColumnWidth(GridViewColumn oColumn, double widthInPixels) {
            this.SetColumnWidth(oColumn, widthInPixels, GridUnitType.Pixel);
        }

        /// <summary>
        /// Sets the width of a specific <see cref="GridViewColumn"/> given a value and grid unit type.
        /// </summary>
        /// <param name="oColumn">Specifies the specific instance of <see cref="GridViewColumn"/> whose width is to be changed.</param>
        /// <param name="width">A value that represents the width of the <see cref="GridViewColumn"/>.</param>
        /// <param name="unitType">The interpretation of <paramref name="width"/> as a <see cref="System.Windows.GridUnitType"/>.</param>
        /// <remarks>If <paramref name="width"/> is zero or less or <paramref name="oColumn"/> is null, then this method is immediately exited.</remarks>
        internal void SetColumnWidth(GridViewColumn oColumn, double width, GridUnitType unitType) {
            // A width of zero or less, or a null column, is ignored, so that ColumnResized is
            // never raised for a change that did not happen.
            if (width <= 0 || oColumn == null)
                return;
            oColumn.Width = new GridLength(width, unitType);
            UpdateVisibleColumnWidths(oColumn, width, unitType);
            if (ColumnResized != null)
                ColumnResized(this, new GridViewColumnEventArgs(oColumn));

            // A change in column width alters the scrollable data width, so the horizontal range
            // is recomputed.
            this.UpdateHorizontalScrollbar();
        }
        #endregion
    }
}
