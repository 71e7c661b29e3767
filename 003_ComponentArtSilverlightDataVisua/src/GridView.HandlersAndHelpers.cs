/*
 * Handles the grid's interaction events and shared helper logic. Pager buttons and the page slider
 * change the current page index and then call ReactToPageChange. Vertical scroll bar changes
 * update RecordOffset: in client mode rendering is queued at once, while other modes animate and
 * delay a data request through a timer and the dispatcher. Horizontal scrolling shifts and clips
 * the row, frozen and heading panels. Property callbacks re-render parts of the grid once the
 * template has been applied, and ItemsSource changes rewire collection-change notifications and
 * reload rows. Hierarchy helpers link items through the ItemKeyPath and ParentItemKeyPath
 * properties, and group indexing flattens groups into one linear list of header and row entries.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using ComponentArt.Silverlight.DataVisualization.Common;

    /// <summary>
    /// Data Grid Control
    /// </summary>
    public partial class GridView : Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer {
        /// <summary>
        /// Applies a new width to one column everywhere it is drawn. It first sets the heading
        /// grid's ColumnDefinition at the header's Grid.Column position, then updates every row and
        /// group in the four row panels, each of which sizes its own cells. The heading update is
        /// skipped when the header is not inside a Grid or its position lies beyond the defined
        /// columns.
        /// </summary>
        private void UpdateVisibleColumnWidths(GridViewColumn oColumn, double width, GridUnitType unitType) {
            if (oColumn._header != null) {
                Grid g = oColumn._header.Parent as Grid;
                int? columnPosition = oColumn._header.GetValue(Grid.ColumnProperty) as int?;
                if (g != null && columnPosition.HasValue && g.ColumnDefinitions.Count > columnPosition.Value) {
                    g.ColumnDefinitions[columnPosition.Value].Width = new GridLength(width, unitType);
                }
            }
            // All four panels are walked because frozen rows and frozen columns live in containers
            // separate from the scrolling rows. A child that is neither a row nor a group is left
            // alone.
            Panel[] panels = new Panel[] { 
				_rows, 
				_frozenRowsContainer,
				_frozenColumnsContainer,
				_frozenRowsFrozenColumnsContainer	
			};
            foreach (Panel p in panels) {
                foreach(object o in p.Children)
                {
                    if(o is GridViewRow) {
                        ((GridViewRow)o).SetColumnWidth(oColumn, width, unitType);
                    } else if(o is GridViewGroup) {
                        ((GridViewGroup)o).SetColumnWidth(oColumn, width, unitType);
                    }
                }
            }
        }

        /// <summary>
        /// Ends a thumb drag by clearing the sliding flag and hiding the preview popup. It then
        /// commits the rounded slider value as the page, calling ReactToPageChange only when the
        /// page differs. For example, a value of 3.6 becomes page 4.
        /// </summary>
        private void PageSlider_ThumbDragCompleted(object sender, EventArgs e) {
            Slider slider = (Slider)sender;
            _slidingInProgress = false;
            if (_sliderPopup != null) {
                _sliderPopup.Visibility = Visibility.Collapsed;
            }

            int pageIndex = (int)Math.Round(slider.Value);
            if (pageIndex != _currentPageIndex) {
                _currentPageIndex = pageIndex;
                ReactToPageChange();
            }
        }

        /// <summary>
        /// Marks a drag in progress so that ValueChanged shows the preview popup instead of
        /// switching pages on every move.
        /// </summary>
        private void PageSlider_ThumbDragStarted(object sender, EventArgs e) {
            Slider slider = (Slider)sender;
            _slidingInProgress = true;
        }

        /// <summary>
        /// Outside a drag, a value change switches pages at once. During a drag it only fills
        /// SliderPopupTemplate with a GridViewPositionDataContext that describes the first record
        /// of the page under the thumb.
        /// </summary>
        private void PageSlider_ValueChanged(object sender, RoutedEventArgs e) {
            Slider slider = (Slider)sender;
            int pageIndex = (int)Math.Round(slider.Value);

            if (!_slidingInProgress) {
                if (pageIndex != _currentPageIndex) {
                    _currentPageIndex = pageIndex;
                    ReactToPageChange();
                    return;
                }
            } else if (SliderPopupTemplate != null && _sliderPopup != null) {
                // The template is loaded fresh on every value change, and the result replaces the
                // popup's content.
                FrameworkElement frame = (FrameworkElement)SliderPopupTemplate.LoadContent();
                GridViewPositionDataContext dc = new GridViewPositionDataContext(this);

                int nextPage = pageIndex;
                // First linear record of the page under the thumb; with PageSize 20 and page 3
                // this is 60.
                int pagedCount = nextPage * PageSize;

                // With groups loaded, linear positions count group headers as well as rows. The
                // data item is therefore found through the group access index entry at that
                // position, which gives its start group and the row offset inside that group.
                if (_loadedGroups != null && _loadedGroups.Count > 0) {
                    if (_groupAccessIndex != null && _groupAccessIndex.Count > 0) {
                        int linearIndex = nextPage * PageSize;
                        GridViewGroup parentGroup = _groupAccessIndex[linearIndex].StartGroup;
                        int indexWithin = _groupAccessIndex[linearIndex].Skip;

                        if (parentGroup != null && parentGroup.RowIndices.Count > indexWithin) {
                            dc.DataItem = _itemsList[parentGroup.RowIndices[indexWithin]];
                        }
                    } else {
                        // Without an index, the page's first record is used as a position in the
                        // loaded groups list, and the first row of that group is shown.
                        if (_loadedGroups.Count > pagedCount && _loadedGroups[pagedCount].RowIndices.Count > 0) {
                            dc.DataItem = _itemsList[_loadedGroups[pagedCount].RowIndices[0]];
                        }
                    }

                } else if (_itemsList.Count > pagedCount) {
                    // Ungrouped data: the record at that position in the flat item list.
                    dc.DataItem = _itemsList[pagedCount];
                }

                dc.RecordIndex = pagedCount;
                dc.PageIndex = nextPage;
                frame.DataContext = dc;

                _sliderPopup.Content = frame;

                GeneralTransform t = slider.TransformToVisual(_sliderPopup.Parent as UIElement);

                Point leftTop = t.Transform(new Point(0, 0));
                double x = leftTop.X;
                double y = t.Transform(new Point(0, 0)).Y;

                // Layout is forced so that ActualHeight reflects the new content. The negative top
                // margin then lifts the popup above the slider by its own height plus 20 pixels.
                _sliderPopup.UpdateLayout();
                _sliderPopup.Margin = new Thickness(0, -_sliderPopup.ActualHeight - 20, 0, 0);
                _sliderPopup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Maps each pager button, matched by its Name, to a page move. A move that would leave the
        /// range 0 to PageCount - 1 is ignored, so ReactToPageChange runs only on a real change.
        /// Buttons with other names do nothing, and nothing happens when paging is off.
        /// </summary>
        private void PagerButton_Click(object sender, RoutedEventArgs e) {
            Button b = (Button)sender;
            if (!AllowPaging) {
                return;
            }

            switch (b.Name) {
                case "FirstButton":
                    if (_currentPageIndex > 0) {
                        _currentPageIndex = 0;
                        ReactToPageChange();
                    }
                    break;
                case "PreviousButton":
                    if (_currentPageIndex > 0) {
                        _currentPageIndex--;
                        ReactToPageChange();
                    }
                    break;
                case "NextButton":
                    // Example: with PageCount 5, Next is allowed up to page 3 and then moves to
                    // page 4.
                    if (_currentPageIndex < PageCount - 1) {
                        _currentPageIndex++;
                        ReactToPageChange();
                    }
                    break;
                case "LastButton":
                    if (_currentPageIndex < PageCount - 1) {
                        _currentPageIndex = PageCount - 1;
                        ReactToPageChange();
                    }
                    break;
            }
        }

        /// <summary>
        /// Pager buttons show hover through the MouseOver and Normal visual states.
        /// </summary>
        private void PagerButton_MouseEnter(object sender, MouseEventArgs e) {
            VisualStateManager.GoToState((Control)sender, "MouseOver", true);
        }

        private void PagerButton_MouseLeave(object sender, MouseEventArgs e) {
            VisualStateManager.GoToState((Control)sender, "Normal", true);
        }

        /// <summary>
        /// Changing which columns are frozen changes what scrolls horizontally, so the horizontal
        /// offset goes back to 0 before the full refresh.
        /// </summary>
        private void FrozenColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (_horizontalScrollBar != null) {
                _horizontalScrollBar.Value = 0;
            }

            Refresh();
        }

        private void FrozenItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Refresh();
        }

        /// <summary>
        /// Coalesces vertical scroll work. The flag allows only one dispatcher callback to be
        /// pending at a time, and that callback clears it after doing the work. In client mode,
        /// virtualized scrolling re-renders the visible rows, while non-virtualized scrolling only
        /// shifts and clips panels. Other modes request data for the new offset and hide the
        /// scrolling indicator.
        /// </summary>
        private void UpdateVerticalScroll() {
            if (!_verticalScrollQueued) {
                _verticalScrollQueued = true;
                if (RunningMode == GridViewRunningMode.Client) {
                    if (UseVirtualizedScrolling) {
                        Dispatcher.BeginInvoke(() => {
                            RenderNormalRows();
                            _verticalScrollQueued = false;
                        });
                    } else {
                        Dispatcher.BeginInvoke(() => {
                            UpdateScroll();
                            _verticalScrollQueued = false;
                        });
                    }
                } else {
                    Dispatcher.BeginInvoke(() => {
                        RequestData();
                        HideScrolling();
                        _verticalScrollQueued = false;
                    });
                }
            }
        }

        /// <summary>
        /// Can run on the timer's thread or be called directly. It stops and drops the timer so
        /// that the next scroll creates a new one, then queues the update. The queued work goes
        /// through the dispatcher, which keeps UI access on the UI thread.
        /// </summary>
        private void GridViewVerticalScrollBar_TimerCallback(object ignore) {
            if (_scrollTimer != null) {
                _scrollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _scrollTimer = null;
            }

            UpdateVerticalScroll();
        }

        /// <summary>
        /// The scroll bar value is a record position, floored so that 12.9 becomes offset 12.
        /// Nothing happens until the whole-record offset actually changes.
        /// </summary>
        private void GridViewVerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            double rangedRecordOffset = (sender as RangeBase).Value;
            int actualOffset = (int)Math.Floor(rangedRecordOffset);
            if (RecordOffset != actualOffset) {
                RecordOffset = actualOffset;

                if (RunningMode == GridViewRunningMode.Client) {
                    GridViewVerticalScrollBar_TimerCallback(this); // no deferred rendering for local runs
                } else {
                    // Outside client mode, the view animates at once to the pixel position (offset
                    // times RowHeight) and the position popup updates. The data request is
                    // debounced: the first change starts a 200 ms timer, and each later change
                    // before it fires pushes the timer out to 400 ms.
                    GoToScrollAnimationOffset(RecordOffset * RowHeight);
                    UpdateScrollerPopup(actualOffset);

                    if (_scrollTimer == null) {
                        ShowScrolling();
                        _scrollTimer = new Timer(GridViewVerticalScrollBar_TimerCallback, this, 200, Timeout.Infinite);
                    } else {
                        _scrollTimer.Change(400, Timeout.Infinite);
                    }
                }

                // Listeners receive the new whole-record offset after it has been stored.
                if (_recordOffsetChanged != null) {
                    _recordOffsetChanged(this, new GridViewRecordOffsetChangedEventArgs(RecordOffset));
                }
            }
        }

        /// <summary>
        /// Scrolls by moving panels with negative margins and clipping each one to a control-sized
        /// viewport at the scrolled position. Rows move on both axes; frozen columns move only
        /// vertically, and frozen rows and headings only horizontally, so each stays pinned on the
        /// other axis. With virtualized scrolling the vertical shift is 0, because the rendered
        /// rows already start at the offset. Example: offset 10 with RowHeight 25 gives yScroll
        /// 250, a top margin of -250 and a clip starting at y 250.
        /// </summary>
        private void UpdateScroll() {
            double xScroll = _horizontalScrollBar.Value;
            double yScroll = UseVirtualizedScrolling ? 0 : RecordOffset * RowHeight;
            double visibleClipWidth = ActualWidth;
            double visibleClipHeight = ActualHeight;

            if (_rows != null) {
                _rows.Margin = new Thickness(-1.0 * xScroll, -1.0 * yScroll, 0.0, 0.0);
                _rows.Clip = new RectangleGeometry() {
                    Rect = new Rect(xScroll, yScroll, visibleClipWidth, visibleClipHeight)
                };
            }

            if (_frozenColumnsContainer != null) {
                _frozenColumnsContainer.Margin = new Thickness(0, -1.0 * yScroll, 0.0, 0.0);
                _frozenColumnsContainer.Clip = new RectangleGeometry() {
                    Rect = new Rect(0, yScroll, visibleClipWidth, visibleClipHeight)
                };
            }

            if (_frozenRowsContainer != null) {
                _frozenRowsContainer.Margin = new Thickness(-1.0 * xScroll, 0, 0.0, 0.0);
                _frozenRowsContainer.Clip = new RectangleGeometry() {
                    Rect = new Rect(xScroll, 0, visibleClipWidth, visibleClipHeight)
                };
            }

            if (_columnHeadings != null) {
                _columnHeadings.Margin = new Thickness(-1.0 * xScroll, 0, 0.0, 0.0);
                // Headings clip to their own rendered height rather than the control's height.
                _columnHeadings.Clip = new RectangleGeometry() {
                    Rect = new Rect(xScroll, 0, visibleClipWidth, _columnHeadings.ActualHeight)
                };
            }
        }

        /// <summary>
        /// Coalesces horizontal changes into one queued UpdateScroll. Values that arrive while one
        /// is pending are still applied, because UpdateScroll reads the scroll bar's current value
        /// when it runs.
        /// </summary>
        private void GridViewHorizontalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (e.NewValue != e.OldValue && !_horizontalScrollBarUpdateQueued) {
                _horizontalScrollBarUpdateQueued = true;
                Dispatcher.BeginInvoke(() => {
                    UpdateScroll();
                    _horizontalScrollBarUpdateQueued = false;
                });
            }
        }

        /// <summary>
        /// Runs only once: the handler unsubscribes itself, forces the template, gives every column
        /// a reference back to this grid, and updates the headers only if the template was applied.
        /// </summary>
        private void GridView_Loaded(object sender, RoutedEventArgs e) {
            Loaded -= GridView_Loaded;

            ApplyTemplate();

            for (int i = 0; i < Columns.Count; i++) {
                Columns[i].OwningGrid = this;
            }

            if (_templateApplied) {
                UpdateHeaderInfo();
            }
        }

        /// <summary>
        /// This callback and the style and template callbacks below it do nothing before the
        /// template is applied.
        /// </summary>
        private static void OnCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._templateApplied) {
                g.Refresh();
            }
        }

        private static void OnColumnFilterHeaderStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;
            if (g._templateApplied) {
                g.RenderColumnHeadings();
            }
        }

        private static void OnColumnHeaderStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;
            if (g._templateApplied) {
                g.RenderColumnHeadings();
            }
        }

        /// <summary>
        /// Unsubscribes from the old collection before the swap, so a replaced source no longer
        /// drives this grid. Columns are generated from the new source only when none exist and
        /// AutoGenerateColumns is set. Rows are loaded even before the template is applied, and the
        /// new source is subscribed last.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._itemsSourceEnumerable != null && g._itemsSourceEnumerable is System.Collections.Specialized.INotifyCollectionChanged) {
                (g._itemsSourceEnumerable as System.Collections.Specialized.INotifyCollectionChanged).CollectionChanged -= g.OnItemsSourceCollectionChanged;
            }

            IEnumerable newEnumerable = e.NewValue as IEnumerable;
            g._designTimeDataGenerated = false;
            if (newEnumerable != null) { 
                if(g.Columns == null || !(g.Columns.Count > 0)) { 
                    if(g.AutoGenerateColumns) {
                        g.GenerateColumns(newEnumerable);
                    }
                }
            }

            g._itemsSourceEnumerable = newEnumerable;
            // A source that is an ICollectionView is also kept under that interface; otherwise
            // this field is null.
            g._collectionView = g._itemsSourceEnumerable as ICollectionView;

            g.LoadRows(g._itemsSourceEnumerable);

            if (g._templateApplied) {
                g.ReactToItemsSourceChange();
            }

            if (g._itemsSourceEnumerable is System.Collections.Specialized.INotifyCollectionChanged) {
                (g._itemsSourceEnumerable as System.Collections.Specialized.INotifyCollectionChanged).CollectionChanged += g.OnItemsSourceCollectionChanged;
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                IPagedCollectionView pagedCollectionView = _itemsSourceEnumerable as IPagedCollectionView;
                if (pagedCollectionView != null) {
                    if (pagedCollectionView.TotalItemCount >= 0) {
                        this.RecordCount = pagedCollectionView.TotalItemCount;
                        this.PageSize = pagedCollectionView.PageSize;
                        this._currentPageIndex = pagedCollectionView.PageIndex;
                    }
                }

                // this change might impact the auto-generated columns
                if (AutoGenerateColumns) {
                    // re-generate columns
                    _displayColumns.Clear();
                    Columns.Clear();
                    if (_rows != null) {
                        _rows.Children.Clear();
                    }

                    GenerateColumns(_itemsSourceEnumerable);
                    RenderColumnHeadings();
                }

                LoadRows(_itemsSourceEnumerable);
            } else if (e.Action == NotifyCollectionChangedAction.Remove) {
                foreach (object removedItem in e.OldItems) {
                    DeleteRow(removedItem);
                }
            } else if (e.Action == NotifyCollectionChangedAction.Add) {
                if (AutoGenerateColumns && Columns.Count == 0) { // adding columns for when there are no columns at all
                    _displayColumns.Clear();
                    GenerateColumns(_itemsSourceEnumerable);
                    RenderColumnHeadings();
                }

                foreach (object addedItem in e.NewItems) {
                    AddRow(addedItem);
                }
            }

            // The final refresh is skipped while the grid is disabled or before the template is
            // applied.
            if (_templateApplied && IsEnabled) {
                ReactToItemsSourceChange();
            }
        }

        private static void OnPagerInfoTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._templateApplied) {
                g.UpdateFooterInfo();
            }
        }

        /// <summary>
        /// Any change of RecordOffset, including one made in code, queues the vertical scroll
        /// update.
        /// </summary>
        private static void OnRecordOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;
            g.UpdateVerticalScroll();
        }

        private static void OnRowDetailsTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._templateApplied) {
                g.Refresh();
            }
        }

        private static void OnRowHeaderStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._templateApplied) {
                g.UpdateHeaderInfo();
            }
        }

        private static void OnRowStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._templateApplied) {
                g.Refresh();
            }
        }

        private static void OnVerticalScrollBarVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            GridView g = (GridView)d;

            if (g._templateApplied) {
                g.Refresh();
            }
        }
        
        /// <summary>
        /// Both theme properties reapply the theme through Theming.UpdateTheme; the variant
        /// callback below works the same way.
        /// </summary>
        private static void OnThemePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            IThemable themable = d as IThemable;
            if (themable != null) {
                Theming.UpdateTheme(themable);
            }
        }

        private static void OnThemeVariantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            IThemable themable = d as IThemable;
            if (themable != null) {
                Theming.UpdateTheme(themable);
            }
        }
        
        /// <summary>
        /// The display index is the column's position in display order, or -1 when the column is
        /// not displayed.
        /// </summary>
        internal int GetColumnDisplayIndex(GridViewColumn oColumn) {
            return _displayColumns.IndexOf(oColumn);
        }

        /// <summary>
        /// Moves a column to a new display position, where iNewIndex counts positions before the
        /// removal. Removing the column shifts later positions down by one, so the target is
        /// decremented when moving right. For example, moving index 1 to 4 removes the column and
        /// then inserts it at 3, just before the column that was at 4. Headings are re-rendered
        /// afterwards.
        /// </summary>
        internal void SetColumnDisplayIndex(GridViewColumn oColumn, int iNewIndex) {
            int oldIndex = _displayColumns.IndexOf(oColumn);
            _displayColumns.RemoveAt(oldIndex);

            if (oldIndex < iNewIndex) {
                iNewIndex--;
            }

            _displayColumns.Insert(iNewIndex, oColumn);

            RenderColumnHeadings();
        }

        /// <summary>
        /// Spreads a width change across resizable columns from a display index onward, in
        /// proportion to each column's current header width. Fixed columns get -1 as a placeholder
        /// and keep their width. Example: a diff of 30 over resizable widths 100 and 200 adds 10
        /// and 20. All widths are computed before any is set, so resizing one column cannot change
        /// the shares of the others.
        /// </summary>
        internal void DistributeWidth(int iStartDisplayIndex, double diff) {
            double variableWidth = 0;
            for (int i = iStartDisplayIndex; i < _displayColumns.Count; i++) {
                if (_displayColumns[i].AllowResizing) {
                    variableWidth += _displayColumns[i]._header.ActualWidth;
                }
            }

            List<double> newWidths = new List<double>();
            for (int i = iStartDisplayIndex; i < _displayColumns.Count; i++) {
                double index_wi = _displayColumns[i]._header.ActualWidth;

                if (_displayColumns[i].AllowResizing) {
                    double index_pi = index_wi / variableWidth;
                    double di = diff * index_pi;
                    
                    newWidths.Add(index_wi + di);
                } else {
                    newWidths.Add(-1);
                }
            }

            for (int i = iStartDisplayIndex; i < _displayColumns.Count; i++) {
                double updatedWidth = newWidths[i - iStartDisplayIndex];
                if (updatedWidth >= 0) {
                    SetColumnWidth(_displayColumns[i], updatedWidth, GridUnitType.Pixel);
                }
            }
        }

        /// <summary>
        /// Two values match when both are null or their ToString results are equal. Keys of
        /// different types with the same text therefore match, such as int 5 and string "5".
        /// </summary>
        private bool AreObjectsSame(object a, object b) {
            return a == null && b == null
                || a != null && b != null && a.ToString() == b.ToString();
        }

        /// <summary>
        /// Gets a list of children for an item that represents a parent in a hierarchical grid.
        /// </summary>
        /// <param name="parentItem">Item under whom the returned children belong.</param>
        /// <returns>List of child items for the passed in parent.</returns>
        public List<object> GetHierarchyChildren(object parentItem) {
            // A null parent returns the roots, meaning items whose parent lookup finds nothing.
            // Otherwise each item's ParentItemKeyPath value is compared with the parent's
            // ItemKeyPath value. The child property is looked up on the first item's type and
            // reused, so every item is expected to share that property.
            List<object> l = new List<object>();
            if (parentItem == null) {
                foreach (object o in _itemsList) {
                    if (GetHierarchyParent(o) == null) {
                        l.Add(o);
                    }
                }
            } else {
                // parentItem must have a key path
                PropertyInfo parentInfo_key = parentItem.GetType().GetProperty(ItemKeyPath);
                object parentID = parentInfo_key.GetValue(parentItem, null);

                PropertyInfo childInfo_key = null;
                foreach (object o in _itemsList) {
                    if (childInfo_key == null) {
                        childInfo_key = o.GetType().GetProperty(ParentItemKeyPath);
                    }

                    object childsParentID = childInfo_key.GetValue(o, null);
                    if (AreObjectsSame(childsParentID, parentID)) {
                        l.Add(o);
                    }
                }
            }

            return l;
        }

        /// <summary>
        /// Gets the hierarchy depth of an item.
        /// </summary>
        /// <param name="item">Item for which to retrieve the hierarchy depth.</param>
        /// <returns>Depth of the passed in item.</returns>
        public int GetHierarchyDepth(object item) {
            // Counts parent steps up to a root by recursion: a root has depth 0, its child 1, and
            // a grandchild 2.
            object parent = GetHierarchyParent(item);
            if (parent == null) {
                return 0;
            }

            return 1 + GetHierarchyDepth(parent);
        }

        /// <summary>
        /// Gets the hierarchy parent of an item.
        /// </summary>
        /// <param name="childItem">The item for which to retrieve the parent.</param>
        /// <returns>The parent of the passed in item.</returns>
        public object GetHierarchyParent(object childItem) {
            // childItem must have a parent key path
            PropertyInfo childInfo_pkey = childItem.GetType().GetProperty(ParentItemKeyPath);
            // A null parent key, or an int parent key of 0, marks the item as a root.
            object childParentID = childInfo_pkey.GetValue(childItem, null);
            
            if(childParentID == null || (childInfo_pkey.PropertyType == typeof(int) && AreObjectsSame(childParentID, 0))) {
                return null;
            }          
            
            // Searches the item list in order for the first item whose key matches, using the key
            // property from the child's type. Returns null when no item matches.
            PropertyInfo parentInfo_key = childItem.GetType().GetProperty(ItemKeyPath);
            foreach (object o in _itemsList) {
                object collectedObjectsID = parentInfo_key.GetValue(o, null);
                if (AreObjectsSame(childParentID, collectedObjectsID)) {
                    return o;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the hierarchy parent of an item.
        /// </summary>
        /// <param name="childItem">The child item for which to reassign the parent.</param>
        /// <param name="parentItem">The parent to assign to the given child.</param>
        public void SetHierarchyParent(object childItem, object parentItem) {
            // parentItem must have a key path
            PropertyInfo parentInfo_key = parentItem.GetType().GetProperty(ItemKeyPath);
            object parentID = parentInfo_key.GetValue(parentItem, null);

            // childItem must have a parentID path
            PropertyInfo childInfo_pkey = childItem.GetType().GetProperty(ParentItemKeyPath);
            // Writes the parent's key into the child's parent-key property. The item list is not
            // reordered here.
            childInfo_pkey.SetValue(childItem, parentID, null);
        }

        /// <summary>
        /// Depth-first walk that appends each child directly after its parent, producing the tree
        /// order used for display. The Contains check skips any item already placed, so no item is
        /// added twice.
        /// </summary>
        private void ArrangeHierarchyRecursive(List<object> items, object parentItem) {
            List<object> children = GetHierarchyChildren(parentItem);
            foreach (object child in children) {
                if (!items.Contains(child)) {
                    items.Add(child);
                    ArrangeHierarchyRecursive(items, child);
                }
            }
        }

        /// <summary>
        /// Replaces the item list with the tree order starting from the roots, so items not
        /// reachable from a root are left out. When PreExpandHierarchy is set, every arranged item
        /// is marked as expanded before listeners are told.
        /// </summary>
        private void ArrangeHierarchy(string keyPath, string parentKeyPath) {
            List<object> rearrangedItems = new List<object>();
            ArrangeHierarchyRecursive(rearrangedItems, null);

            _itemsList = rearrangedItems;
            if (PreExpandHierarchy) {
                ExpandedItems.Clear();
                ExpandedItems.AddRange(rearrangedItems);
            }

            if (HierarchyArranged != null) {
                HierarchyArranged(this, System.EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Hides the column drop marker and stops its optional ColumnDropAnimation storyboard.
        /// </summary>
        internal void ColumnDropHide() {
            if (_columnDropPopup != null) {
                _columnDropPopup.Visibility = Visibility.Collapsed;
                if (_columnDropPopup.Resources.Contains("ColumnDropAnimation")) {
                    Storyboard animation = _columnDropPopup.Resources["ColumnDropAnimation"] as Storyboard;
                    if (animation != null) {
                        animation.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the drop marker centered on the target header's left edge. The marker takes the
        /// headings' height (20 when there is no headings panel), and its layout slot gives its
        /// size. It is then moved up by half the height difference and left by half its width
        /// rounded up. The column is stored in Tag so that ColumnDropWhichIsVisible can report the
        /// drop target.
        /// </summary>
        internal void ColumnDropShow(GridViewColumn oColumn) {
            if (_columnDropPopup != null) {
                GridViewColumnHeader _header = oColumn._header;
                if (_header != null) {
                    _columnDropPopup.Height = (_columnHeadings != null) ? _columnHeadings.ActualHeight : 20;
                    Rect slotInheadings = LayoutInformation.GetLayoutSlot(_columnDropPopup);

                    double _yDelta = (slotInheadings.Height - _header.ActualHeight) / 2;
                    double _xDelta = Math.Ceiling(slotInheadings.Width / 2);

                    Point location = _header.TransformToVisual(_columnDropPopup.Parent as UIElement).Transform(new Point(0, 0));
                    Canvas.SetTop(_columnDropPopup, location.Y - _yDelta);
                    Canvas.SetLeft(_columnDropPopup, location.X - _xDelta);
                    _columnDropPopup.Visibility = Visibility.Visible;

                    _columnDropPopup.Tag = oColumn;

                    if (_columnDropPopup.Resources.Contains("ColumnDropAnimation")) {
                        Storyboard animation = _columnDropPopup.Resources["ColumnDropAnimation"] as Storyboard;
                        if (animation != null) {
                            animation.Begin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the target column only while the marker is visible, and null otherwise.
        /// </summary>
        internal GridViewColumn ColumnDropWhichIsVisible() {
            return (_columnDropPopup != null && _columnDropPopup.Visibility == Visibility.Visible) ? (GridViewColumn)_columnDropPopup.Tag : null;
        }

        /// <summary>
        /// Sums the widths of frozen columns in display order. It uses the rendered header width
        /// when that is known, otherwise the declared pixel width, and 150 for star or auto widths.
        /// The selector cell indent is added when selector cells are shown.
        /// </summary>
        internal double GetFrozenDataWidth() {
            double w = 0;

            foreach (GridViewColumn oColumn in _displayColumns) {
                if (FrozenColumns.Contains(oColumn)) {
                    if (oColumn._header != null && oColumn._header.ActualWidth > 0) {
                        w += oColumn._header.ActualWidth;
                    } else {
                        GridLength width = oColumn.Width;
                        if (width.IsAbsolute) {
                            w += oColumn.Width.Value;
                        }  else {
                            w += 150;
                        }
                    }
                }
            }

            if (ShowSelectorCells) {
                w += Indent.Value;
            }

            return w;
        }

        /// <summary>
        /// Same estimate for non-frozen columns, plus one Indent per grouping level for group
        /// indentation. For example, two groupings with an Indent of 20 add 40.
        /// </summary>
        internal double GetScrollableDataWidth() {
            double w = 0;

            foreach (GridViewColumn oColumn in _displayColumns) {
                if (!FrozenColumns.Contains(oColumn)) {
                    if (oColumn._header != null && oColumn._header.ActualWidth > 0) {
                        w += oColumn._header.ActualWidth;
                    } else {
                        GridLength width = oColumn.Width;
                        if (width.IsAbsolute) {
                            w += oColumn.Width.Value;
                        } else {
                            w += 150;
                        }                        
                    }
                }
            }

            w += Groupings.Count * Indent.Value;

            return w;
        }

        /// <summary>
        /// Appends one entry to the linear index: the group, the row offset within it and the
        /// top-level group number, flagged as a header or a row.
        /// </summary>
        private void IndexClientGroupsIncrementOffset(GridViewGroup oGroup, int iSkip, int iGroupIndex, bool bHeader) {
            GridViewClientGroupIndexEntry geci = new GridViewClientGroupIndexEntry();
            geci.StartGroup = oGroup;
            geci.Skip = iSkip;
            geci.GroupIndex = iGroupIndex;
            geci.IsHeader = bHeader;
            _groupAccessIndex.Add(geci);
        }

        /// <summary>
        /// Flattens groups in display order. Each group adds a header entry, and an expanded group
        /// then adds its subgroups or one entry per row; a collapsed group adds only its header.
        /// groupIndex advances only after a top-level group, so nested groups share their root's
        /// number. Example: two top-level groups, the first expanded with 3 rows and the second
        /// collapsed, give 5 entries: header, 3 rows, header.
        /// </summary>
        private void IndexClientGroups(List<GridViewGroup> arGroups, int groupIndex) {
            foreach (GridViewGroup oGroup in arGroups) {
                IndexClientGroupsIncrementOffset(oGroup, 0, groupIndex, true);

                if (oGroup != null && oGroup.IsExpanded) {
                    if(oGroup.Groups.Count > 0) {
                        IndexClientGroups(oGroup.Groups, groupIndex);
                    } else {
                        for (var i = 0; i < oGroup.RowIndices.Count; ++i) {
                            IndexClientGroupsIncrementOffset(oGroup, i, groupIndex, false);
                        }
                    }
                }

                if(oGroup == null || oGroup.ParentGroup == null) {
                    groupIndex++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the index from the loaded groups. RecordCount becomes the number of entries, so
        /// headers count as records for paging and scrolling.
        /// </summary>
        private void IndexClientGroups() {
            _groupAccessIndex = new List<GridViewClientGroupIndexEntry>();
            IndexClientGroups(_loadedGroups, 0);
            RecordCount = _groupAccessIndex.Count;
        }

        /// <summary>
        /// Converts star or auto widths to their current rendered pixel widths, so that later
        /// resizing works in fixed pixels.
        /// </summary>
        internal void FixColumnWidths() {
            foreach (GridViewColumn c in _displayColumns) {
                if (!c.Width.IsAbsolute) {
                    GridViewColumnHeader colheader = c._header;
                    if (colheader != null) {
                        SetColumnWidth(c, colheader.ActualWidth, GridUnitType.Pixel);
                    }
                }
            }
        }

        /// <summary>
        /// Turns resizable columns back into star widths equal to their share of the parent's
        /// width. For example, a 150 pixel header in a 600 pixel parent becomes 0.25*.
        /// </summary>
        internal void UnFixColumnWidths() {
            foreach (GridViewColumn c in _displayColumns) {
                if (c.AllowResizing) {
                    if (c._header != null) {
                        FrameworkElement element = c._header.Parent as FrameworkElement;
                        if (element != null) { 
                            SetColumnWidth(c, (c._header.ActualWidth / element.ActualWidth) , GridUnitType.Star);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a bound column for one property: a check box column for bool and a text column
        /// for anything else. Fixed widths of 70 for bool and int, 130 for DateTime and 100
        /// otherwise are set only in Normal resizing mode. Returns null when a
        /// BeforeColumnAutoGenerated handler cancels it.
        /// </summary>
        internal GridViewColumn GenerateColumn(string name, string bindingPath, Type type) {
            GridViewBoundColumn column;

            if (type == typeof(bool)) {
                column = new GridViewCheckBoxColumn();
            } else {
                column = new GridViewTextColumn();
            }

            if (ColumnResizingMode == GridViewColumnResizingMode.Normal) {
                if (type == typeof(bool) || type == typeof(int)) {
                    column.Width = new GridLength(70, GridUnitType.Pixel);
                } else if (type == typeof(DateTime)) {
                    column.Width = new GridLength(130, GridUnitType.Pixel);
                } else {
                    column.Width = new GridLength(100, GridUnitType.Pixel);
                }
            }

            column.Header = name;
            column.Binding = new Binding(bindingPath);

            if (BeforeColumnAutoGenerated != null) {
                // the GridView has a handler for the AutoGeneratedColumn event
                // - give it a chance to "cancel" the event, and not add the column

                // the event args object holds the responsibility of informing whether or not the event has been canceled
                GridViewColumnAutoGeneratedCancelEventArgs args = new GridViewColumnAutoGeneratedCancelEventArgs(column, name, type);

                // raise the event
                BeforeColumnAutoGenerated(this, args);

                // decide whether or not to include this column
                if (args.Cancel) {
                    return null;
                }
            }

            return column;
        }
    }
}
