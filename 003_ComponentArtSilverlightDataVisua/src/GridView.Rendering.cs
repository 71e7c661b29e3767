/*
 * Builds the grid's visuals: heading cells split between a frozen and a scrolling heading grid,
 * the frozen rows, and the main row area, which is filled from loaded groups or from the flat item
 * list depending on running mode, groupings, key paths and virtual scrolling. A one-shot timer
 * chain eases a strip of blank placeholder rows toward a target offset, handing each margin change
 * to the Dispatcher. The ScrollTo overloads set the vertical scrollbar. When groupings exist, the
 * item overload first turns the item into a displayed line index. ToggleGroupExpand flips a
 * group's state, then reindexes and refreshes, asks for data or renders the group alone, and
 * raises the matching event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    /// <summary>
    /// Displays data in a tree-view containing columns and nested rows.
    /// </summary>
    public partial class GridView : Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer
    {
        #region Methods

        /// <summary>
        /// Rebuilds both heading grids from scratch in a fixed order. The selector cell goes in the
        /// frozen grid, followed by one blank cell per grouping, an optional expander cell, and
        /// then the display columns. Each cell's Grid.Column is the index of the column definition
        /// added just before it, so cells and definitions stay paired one to one.
        /// </summary>
        internal void RenderColumnHeadings()
        {
            // Both containers must be Grids, since they are cast to Grid below; if the template
            // lacks either or gives another panel type, the method returns without changing
            // anything.
            Panel frozenColumnHeadings = GetTemplateChild("FcHeadingsContainer") as Grid;
            Panel columnHeadings = GetTemplateChild("HeadingsContainer") as Grid;

            if (frozenColumnHeadings == null || columnHeadings == null)
                return;

            (frozenColumnHeadings as Panel).Children.Clear();
            (frozenColumnHeadings as Grid).ColumnDefinitions.Clear();
            (columnHeadings as Panel).Children.Clear();
            (columnHeadings as Grid).ColumnDefinitions.Clear();

            // Show blank header cell above the indent column.
            if (ShowSelectorCells)
            {
                (frozenColumnHeadings as Grid).ColumnDefinitions.Add(new ColumnDefinition() { Width = Indent });

                // A null column makes a blank heading cell with no column behind it.
                GridViewColumnHeader ch = new GridViewColumnHeader(this, null);

                // Only in SpreadSheet selection mode is the corner cell tagged "SelectAll"; in
                // other modes it has no tag.
                if (SelectionMode == GridViewSelectionMode.SpreadSheet)
                {
                    (ch as FrameworkElement).Tag = "SelectAll";
                }

                (ch as FrameworkElement).SetValue(Grid.ColumnProperty, (frozenColumnHeadings as Grid).ColumnDefinitions.Count - 1);
                (frozenColumnHeadings as Panel).Children.Add(ch);
            }

            // Add a blank header cell for each grouped column & the indent/expando column.
            foreach (GridViewGrouping grouping in Groupings)
            {
                (columnHeadings as Grid).ColumnDefinitions.Add(new ColumnDefinition() { Width = Indent });

                // One indent-wide blank per grouping lines the headings up with the group indent
                // cells in the rows below.
                GridViewColumnHeader ch = new GridViewColumnHeader(this, null);

                (ch as FrameworkElement).SetValue(Grid.ColumnProperty, (columnHeadings as Grid).ColumnDefinitions.Count - 1);
                (columnHeadings as Panel).Children.Add(ch);
            }

            // An extra indent column is needed when rows can expand to show a details template, or
            // when both key paths are set so rows form a parent/child hierarchy. Either way the
            // rows carry an expander before the data columns.
            bool addBlankSpot = (RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Expandable && RowDetailsTemplate != null) || (!string.IsNullOrEmpty(ParentItemKeyPath) && !string.IsNullOrEmpty(ItemKeyPath));

            if (addBlankSpot)
            {
                (columnHeadings as Grid).ColumnDefinitions.Add(new ColumnDefinition() { Width = Indent });

                GridViewColumnHeader ch = new GridViewColumnHeader(this, null);

                (ch as FrameworkElement).SetValue(Grid.ColumnProperty, (columnHeadings as Grid).ColumnDefinitions.Count - 1);
                (columnHeadings as Panel).Children.Add(ch);
            }

            foreach (GridViewColumn column in _displayColumns)
            {
                // Membership in FrozenColumns decides which heading grid a column goes in; the
                // order within each grid follows _displayColumns.
                Panel container = FrozenColumns.Contains(column)
                    ? frozenColumnHeadings
                    : columnHeadings;

                (container as Grid).ColumnDefinitions.Add(new ColumnDefinition());

                int index = (container as Grid).ColumnDefinitions.Count - 1;

                (container as Grid).ColumnDefinitions[index].Width = column.Width;

                // The column itself is stored in Tag, which sets this heading apart from the blank
                // ones made with a null column.
                GridViewColumnHeader columnHeaderControl = new GridViewColumnHeader(this, column);
                (columnHeaderControl as FrameworkElement).Tag = column;
                // A header that is a FrameworkElement may still be parented by a heading control
                // from an earlier render. Detaching it first lets it be assigned as Content again;
                // non-element headers such as strings give null here.
                FrameworkElement columnHeaderContent = column.Header as FrameworkElement;
                Utils.Visual.DetachFromVisualTree(columnHeaderContent);
                columnHeaderControl.Content = column.Header;

                (columnHeaderControl as FrameworkElement).SetValue(Grid.ColumnProperty, index);
                (container as Panel).Children.Add((UIElement)columnHeaderControl);
            }
        } // RenderColumnHeadings

        /// <summary>
        /// Creates a new row control for every frozen item, in the frozen-rows panel and also in
        /// the frozen-columns panel when frozen columns or selector cells exist; otherwise that
        /// second panel is emptied so no stale rows linger.
        /// </summary>
        internal void RenderFrozenRows()
        {
            // Without the main frozen-rows container nothing is rendered, and the frozen-columns
            // panel is not touched either.
            if (_frozenRowsContainer == null)
                return;

            System.Collections.Generic.List<Panel> panels = new System.Collections.Generic.List<Panel>();
            panels.Add(_frozenRowsContainer);

            if (FrozenColumns.Count > 0 || ShowSelectorCells)
            {
                panels.Add(_frozenRowsFrozenColumnsContainer);
            }
            else if (_frozenRowsFrozenColumnsContainer != null)
            {
                _frozenRowsFrozenColumnsContainer.Children.Clear();
            }

            foreach (var panel in panels)
            {
                // Rows are never reused here; each call discards the old controls and builds new
                // ones.
                panel.Children.Clear();

                foreach (var item in FrozenItems)
                {
                    GridViewRow row = new GridViewRow(this);
                    row.DataContext = item;
                    panel.Children.Add(row);
                    // The row index comes from IndexOf, so a duplicate item lands on the grid row
                    // of its first occurrence.
                    Grid.SetRow(row, FrozenItems.IndexOf(item));
                }

                // we are a grid with too few rows; add some
                if ((panel is Grid) && (panel as Grid).RowDefinitions.Count != panel.Children.Count)
                {
                    (panel as Grid).RowDefinitions.Clear();

                    // Row definitions are rebuilt only when their count differs from the child
                    // count; default RowDefinitions are star-sized, so frozen rows share the
                    // height equally.
                    for (int i = 0; i < panel.Children.Count; i++)
                    {
                        (panel as Grid).RowDefinitions.Add(new RowDefinition());
                    }
                }
            }
        } // RenderFrozenRows

        /// <summary>
        /// Fills the main row panel. The outer split is Min_Server versus other running modes, and
        /// inside each the split is loaded groups versus a flat item list. In flat modes existing
        /// row controls are reused by position and only rebound, rendered and shown or collapsed.
        /// </summary>
        internal void RenderNormalRows()
        {
            if (_rows == null)
                return;

            bool cleanAll = false;

            // Any group control left from an earlier render is cleaned, and then the whole panel
            // is cleared, so flat rows built below never sit next to stale groups.
            foreach (UIElement r in _rows.Children)
            {
                if (r is GridViewGroup)
                {
                    (r as GridViewGroup).Clean();
                    cleanAll = true;
                }
            }

            if (cleanAll)
            {
                _rows.Children.Clear();
            }

            if (RunningMode == GridViewRunningMode.Min_Server)
            {
                if (_loadedGroups != null && _loadedGroups.Count > 0)
                {
                    _rows.Children.Clear();

                    if (_groupAccessIndex != null && _groupAccessIndex.Count > 0)
                    {
                        // The access-index entry at RecordOffset names the group where the page
                        // begins and how many of its lines to skip. Rendering starts from that
                        // group's top-level ancestor.
                        int pageSize = PageSize;
                        GridViewGroup startGroup = _groupAccessIndex[RecordOffset].StartGroup;
                        int startSkip = _groupAccessIndex[RecordOffset].Skip;

                        GridViewGroup topGroup = startGroup;

                        while (topGroup.ParentGroup != null) topGroup = topGroup.ParentGroup;

                        int topGroupIndex = _loadedGroups.IndexOf(topGroup);

                        // c counts lines rendered so far. Each top group is given the remaining
                        // budget and returns how many lines it used. Example: with PageSize 20, if
                        // the first group renders 12, the second is asked for at most 8, and the
                        // loop stops once c reaches 20 or the groups run out.
                        for (int c = 0, i = topGroupIndex; i < _loadedGroups.Count && c < pageSize; i++)
                        {
                            topGroup = _loadedGroups[i];

                            _rows.Children.Add(topGroup);

                            int actualRendered = topGroup.Render(startGroup, startSkip, pageSize - c);

                            // Only the first group starts mid-way. Every later group renders from
                            // its own beginning.
                            startGroup = null;
                            startSkip = 0;

                            c += actualRendered;
                        }
                    }
                    else
                    {
                        // Without an access index, collapsed groups are interleaved with loaded
                        // groups. Each pass inserts one collapsed group that belongs at this
                        // position, or else the next loaded group, or else, once those run out,
                        // the nearest collapsed group in sort order. Passes repeat until one
                        // renders nothing.
                        object lastGroupValue = null;
                        int startIndex = RecordOffset;
                        int lsIndex = 0;
                        bool hasGroupRendered = false;

                        do
                        {
                            hasGroupRendered = false;

                            //collapsed groups will have their render indexes and proceding group value set when they are collapsed by the user.
                            foreach (GridViewGroup cg in _collapsedGroups)
                            {

                                // A collapsed group matches by the position saved when it was
                                // collapsed (RecordOffset plus its panel index) or by the value of
                                // the group that preceded it then.
                                if ((cg._renderIndex == startIndex) || ((cg._precedingGroupValue != null) && cg._precedingGroupValue.Equals(lastGroupValue)))
                                {
                                    // The IndexOf check keeps a group that matches on several
                                    // passes from being added twice.
                                    if (_rows.Children.IndexOf(cg) < 0)
                                    {
                                        cg.Clean();
                                        _rows.Children.Add(cg);

                                        cg.Render();
                                        lastGroupValue = cg.Value;
                                        hasGroupRendered = true;
                                    }
                                }
                            }

                            if (!hasGroupRendered)
                            {
                                if (_loadedGroups.Count > lsIndex)
                                {
                                    GridViewGroup groupToRender = _loadedGroups[lsIndex];
                                    groupToRender.Clean();
                                    _rows.Children.Add(groupToRender);

                                    groupToRender.Render();
                                    lastGroupValue = groupToRender.Value;

                                    hasGroupRendered = true;

                                    lsIndex++;
                                }
                                else
                                {
                                    // When loaded groups are exhausted, the closest collapsed
                                    // group not yet shown is chosen by comparing values under its
                                    // grouping's sort direction.
                                    GridViewGroup missingGroup = null;

                                    foreach (GridViewGroup cg in _collapsedGroups)
                                    {

                                        // Only groups with comparable values qualify, and only
                                        // once something is already in the panel, because
                                        // lastGroupValue then comes from a rendered group.
                                        if ((cg.Value is IComparable) && _rows.Children.IndexOf(cg) < 0 && _rows.Children.Count > 0)
                                        {

                                            // Ascending picks the smallest value above
                                            // lastGroupValue, and descending picks the largest
                                            // value below it. Example: ascending, last value "B",
                                            // collapsed groups "D" and "C" not yet shown: "C" wins
                                            // this pass and "D" wins the next.
                                            if ((Groupings[cg.Depth].Direction == SortDirection.Ascending
                                                && (missingGroup == null || (cg.Value as IComparable).CompareTo(missingGroup.Value) < 0)
                                                && (cg.Value as IComparable).CompareTo(lastGroupValue) > 0)
                                                ||
                                                (Groupings[cg.Depth].Direction == SortDirection.Descending
                                                && (missingGroup == null || (cg.Value as IComparable).CompareTo(missingGroup.Value) > 0)
                                                && (cg.Value as IComparable).CompareTo(lastGroupValue) < 0))
                                            {

                                                missingGroup = cg;
                                            }
                                        }

                                    }

                                    if (missingGroup != null)
                                    {

                                        missingGroup.Clean();
                                        _rows.Children.Add(missingGroup);

                                        missingGroup.Render();
                                        hasGroupRendered = true;

                                        lastGroupValue = missingGroup.Value;
                                    }
                                }
                            }

                            // startIndex advances once per pass, matching the _renderIndex
                            // positions that ToggleGroupExpand saves.
                            startIndex++;
                        } while (hasGroupRendered);
                    }
                }
                else
                {
                    // extra rows to pad spacing
                    List<Panel> panels = new List<Panel>();
                    // In flat Min_Server mode the page is already delivered, so _itemsList is read
                    // from index 0.
                    panels.Add(_rows);

                    if (FrozenColumns.Count > 0 || ShowSelectorCells)
                    {
                        panels.Add(_frozenColumnsContainer);
                    }
                    else if (_frozenColumnsContainer != null)
                    {
                        _frozenColumnsContainer.Children.Clear();
                    }

                    foreach (var panel in panels)
                    {
                        // Frozen items take part of the page. Looping to the larger of this count
                        // and the existing children lets surplus rows from a bigger earlier page
                        // be collapsed.
                        int itemsCount = PageSize
                                       - FrozenItems.Count;

                        for (int i = 0; i < Math.Max(itemsCount, panel.Children.Count); i++)
                        {
                            // not a row, remove it
                            if (panel.Children.Count > i && !(panel.Children[i] is GridViewRow))
                            {
                                while (panel.Children.Count > i)
                                {
                                    panel.Children.RemoveAt(i);
                                }
                            }

                            if (panel.Children.Count <= i)
                            {
                                GridViewRow row = new GridViewRow(this);
                                panel.Children.Add(row);

                                Grid.SetRow(row, i);
                            }

                            // Rows with an item are bound, rendered and shown; rows past the end
                            // of the list stay as collapsed spares.
                            if (_itemsList.Count > i)
                            {
                                (panel.Children[i] as GridViewRow).DataContext = _itemsList[i];
                                (panel.Children[i] as GridViewRow).Render();

                                (panel.Children[i] as GridViewRow).Visibility = Visibility.Visible;
                            }
                            else
                            {
                                (panel.Children[i] as GridViewRow).Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            else
            {
                if (_loadedGroups != null && _loadedGroups.Count > 0)
                {
                    _rows.Children.Clear();

                    if (_groupAccessIndex != null && _groupAccessIndex.Count > 0)
                    {
                        // With virtual scrolling the page starts at RecordOffset; otherwise it
                        // starts at the first displayed line, and PageSize still caps the lines
                        // rendered.
                        int startIndex = UseVirtualizedScrolling ? RecordOffset : 0;
                        int pageSize = PageSize;
                        GridViewGroup startGroup = _groupAccessIndex[startIndex].StartGroup;
                        int startSkip = _groupAccessIndex[startIndex].Skip;

                        GridViewGroup topGroup = startGroup;

                        while (topGroup.ParentGroup != null) topGroup = topGroup.ParentGroup;

                        int topGroupIndex = _loadedGroups.IndexOf(topGroup);

                        for (int c = 0, i = topGroupIndex; i < _loadedGroups.Count && c < pageSize; i++)
                        {
                            topGroup = _loadedGroups[i];

                            // Grid rows are counted from the first rendered top group, so it sits
                            // in row 0.
                            Grid.SetRow(topGroup, i - topGroupIndex);
                            _rows.Children.Add(topGroup);

                            int actualRendered = topGroup.Render(startGroup, startSkip, pageSize - c);

                            startGroup = null;
                            startSkip = 0;

                            c += actualRendered;
                        }

                        // Each group gets an Auto row. One trailing star row takes the leftover
                        // height, which keeps the groups packed at the top.
                        if ((_rows is Grid))
                        {
                            (_rows as Grid).RowDefinitions.Clear();

                            for (int i = 0; i < _rows.Children.Count; i++)
                            {
                                (_rows as Grid).RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.0, GridUnitType.Auto) });
                            }

                            (_rows as Grid).RowDefinitions.Add(new RowDefinition());
                        }
                    }
                }
                else
                {
                    // extra rows to pad spacing
                    List<Panel> panels = new List<Panel>();
                    panels.Add(_rows);

                    if (FrozenColumns.Count > 0 || ShowSelectorCells)
                    {
                        panels.Add(_frozenColumnsContainer);
                    }
                    else if (_frozenColumnsContainer != null)
                    {
                        _frozenColumnsContainer.Children.Clear();
                    }

                    // Virtual scrolling needs only one page of row controls, less the frozen
                    // items. Otherwise every record gets a row control.
                    int itemsCount = UseVirtualizedScrolling
                                   ? PageSize
                                   - FrozenItems.Count
                                   : RecordCount;

                    int startIndex = UseVirtualizedScrolling ? RecordOffset : 0;

                    foreach (var panel in panels)
                    {
                        // Controls are rebuilt only when the count changes; with the same count
                        // the existing rows are reused and only rebound below.
                        if (panel.Children.Count != itemsCount)
                        {
                            panel.Children.Clear();

                            for (int i = 0; i < itemsCount; i++)
                            {
                                GridViewRow row = new GridViewRow(this);
                                row.Height = RowHeight;
                                panel.Children.Add(row);

                                Grid.SetRow(row, i);
                            }

                            // we are a grid with too few rows; add some
                            if ((panel is Grid))
                            {
                                (panel as Grid).RowDefinitions.Clear();

                                // These Auto rows plus the trailing star row keep the rows at
                                // their own height and push the spare space to the bottom.
                                for (int i = 0; i < itemsCount; i++)
                                {
                                    (panel as Grid).RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                                }

                                (panel as Grid).RowDefinitions.Add(new RowDefinition());
                            }
                        }

                        // Hierarchical mode: i counts row controls used and j counts items
                        // examined. An item is shown when it is top level, is the first item,
                        // follows an expanded row, or is no deeper than the previous shown row.
                        // Example: after a collapsed depth-0 row, a depth-1 item is skipped
                        // without using a row, and the next depth-0 item takes that same row.
                        if (!string.IsNullOrEmpty(ParentItemKeyPath)
                            && !string.IsNullOrEmpty(ItemKeyPath))
                        {
                            GridViewRow previousRow = null;

                            int i = 0;

                            for (int j = 0; i < Math.Max(itemsCount, panel.Children.Count) && j < _itemsList.Count; j++)
                            {
                                GridViewRow row = (panel.Children[i] as GridViewRow);

                                // make sure our current child doesn't fall off the end of the collection
                                if (_itemsList.Count > j + startIndex)
                                {
                                    // Items are read from startIndex on, so with virtual scrolling
                                    // the first row shows the item at RecordOffset.
                                    object item = _itemsList[j + startIndex];
                                    int hierarchyDepth = GetHierarchyDepth(item);

                                    if (hierarchyDepth == 0
                                        || previousRow == null
                                        || previousRow.IsExpanded
                                        || previousRow._hierarchyDepth >= hierarchyDepth)
                                    {

                                        // update the row with new information
                                        row.DataContext = item;
                                        row._hierarchyDepth = hierarchyDepth;
                                        row.Render();

                                        row.Visibility = Visibility.Visible;

                                        // advance to the next task if we just changed
                                        i++;
                                        // Only shown rows become previousRow, so a skipped
                                        // descendant never makes a later sibling visible.
                                        previousRow = row;
                                    }
                                }
                                else
                                {
                                    // no more rows, bail out
                                    break;
                                }
                            }

                            // set trailing rows to be hidden
                            for (; i < panel.Children.Count; i++)
                            {
                                // Rows left over after the last shown item are collapsed rather
                                // than removed, so they can be reused on the next render.
                                GridViewRow row = (panel.Children[i] as GridViewRow);

                                row.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < Math.Max(itemsCount, panel.Children.Count); i++)
                            {
                                GridViewRow row = (panel.Children[i] as GridViewRow);

                                // i < itemsCount keeps surplus controls from an earlier larger
                                // page hidden. Paged without virtual scrolling, every item has a
                                // row and only those of the current page show.
                                if (_itemsList.Count > i + startIndex && i < itemsCount)
                                {
                                    (row as FrameworkElement).DataContext = _itemsList[i + startIndex];
                                    // Render runs before visibility is set. When paging without
                                    // virtual scrolling, IsRowVisible decides which bound rows
                                    // show.
                                    row.Render();
                                    (row as FrameworkElement).Visibility = !AllowPaging || UseVirtualizedScrolling || IsRowVisible(row) ? Visibility.Visible : Visibility.Collapsed;
                                }
                                else
                                {
                                    (row as FrameworkElement).Visibility = Visibility.Collapsed;
                                }
                            }

                        }
                    }
                }
            }

            // The flag is cleared on every path except the early return when _rows is missing.
            _normalRowsLayoutDirty = false;
        } // RenderNormalRows

        /// <summary>
        /// Refills the placeholder strip used during scroll animation with blank rows, twice as
        /// many as fit in the row area and capped at 50. Example: ActualHeight 300 and RowHeight 25
        /// give 300 / 25 * 2 = 24 rows.
        /// </summary>
        internal void RenderScrollerAnimation()
        {
            // The strip is looked up again on each call, and if the template lacks it, the
            // animation methods below have nothing to move.
            _scrollAnimation = GetTemplateChild("RowsScrollAnimation") as Panel;

            if (_scrollAnimation == null)
                return;

            _scrollAnimation.Children.Clear();

            int targetRows = (int)Math.Min(50, (_rows as FrameworkElement).ActualHeight / RowHeight * 2);

            for (int i = 0; i < targetRows; i++)
            {
                GridViewRow row = new GridViewRow(this);
                (row as FrameworkElement).HorizontalAlignment = HorizontalAlignment.Stretch;
                (row as FrameworkElement).Height = RowHeight;
                (row as FrameworkElement).DataContext = "";
                _scrollAnimation.Children.Add(row);
            }
        } // RenderScrollerAnimation

        /// <summary>
        /// Hides the scroller.
        /// </summary>
        internal void HideScrolling()
        {
            // Change(-1, -1) stops the timer, so a pending slide step does not fire after the
            // scroller is hidden.
            if (_scrollSlideTimer != null)
            {
                _scrollSlideTimer.Change(-1, -1);
            }

            if (_scrollerPopup != null)
            {
                _scrollerPopup.IsOpen = false;
            }

            VisualStateManager.GoToState(this, "Normal", true);
        } // HideScrolling

        /// <summary>
        /// A single static evaluator is shared by all calls. Code is reassigned only when the
        /// expression differs from the last one, so repeated calls with the same expression skip
        /// resetting it.
        /// </summary>
        internal static object EvaluateCalcExpression(string expression, object dataContext)
        {
            if (_expressionEvaluator.Code != expression)
            {
                _expressionEvaluator.Code = expression;
            }

            object result = null;

            try
            {
                CalcEngine.ExpressionEvaluationContext ct = new CalcEngine.ExpressionEvaluationContext(dataContext);
                result = _expressionEvaluator.Evaluate(ct);
            }

            catch (Exception exc)
            {
                result = exc.Message;
            }

            return result;

        } // EvaluateCalcExpression

        /// <summary>
        /// Runs on a thread-pool thread when fired by the timer, so the UI change is handed to the
        /// Dispatcher. Within 1 pixel it snaps to the target; within half a row it moves 1 pixel;
        /// otherwise it covers 70% of the way to a point 0.3 rows short of the target. Example with
        /// RowHeight 20: from 0 toward 100 the aim is 94, giving 65.8, then 85.54, then 91.46, then
        /// 1-pixel steps, then a snap.
        /// </summary>
        private void GridViewScrollSlideTimer_Callback(object state)
        {
            double destinationValue = (double)state;
            // Direction is +1 or -1. When destination equals _lastOffset this is 0/0 (NaN), but
            // the first branch then applies and never uses it.
            double direction = ((destinationValue - _lastOffset) / (Math.Abs(destinationValue - _lastOffset)));

            double newOffset;

            if (Math.Abs(destinationValue - _lastOffset) < 1)
            {
                newOffset = destinationValue;
            }
            else if (Math.Abs(destinationValue - _lastOffset) < RowHeight * .5)
            {
                newOffset = _lastOffset + direction;
            }
            else
            {
                newOffset = _lastOffset + ((destinationValue - (direction * .3 * RowHeight)) - _lastOffset) * .7;
            }

            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                SetScrollAnimationOffset(newOffset);
            }));

            // Each step schedules one more one-shot 20 ms tick until the target is reached. Any
            // earlier timer is stopped first so two chains do not run at once.
            if (newOffset != destinationValue)
            {
                if (_scrollSlideTimer != null)
                {
                    _scrollSlideTimer.Change(-1, -1);
                }

                _scrollSlideTimer = new System.Threading.Timer(GridViewScrollSlideTimer_Callback, destinationValue, 20, -1);
            }
            else
            {
                if (_scrollSlideTimer != null)
                {
                    _scrollSlideTimer.Change(-1, -1);
                }

                // Clearing the field marks the slide as finished; HideScrolling and later steps
                // then have no timer to stop.
                _scrollSlideTimer = null;
            }
        } // GridViewScrollSlideTimer_Callback

        /// <summary>
        /// For positive offsets the strip shifts up by the offset modulo RowHeight, so identical
        /// blank rows appear to scroll without limit while moving less than one row. Example:
        /// offset 70 and RowHeight 25 give a top margin of -20. Negative offsets push the strip
        /// down by their full amount.
        /// </summary>
        internal void SetScrollAnimationOffset(double offset)
        {
            (_scrollAnimation as FrameworkElement).Margin = new Thickness(0, -1 * (offset > 0 ? offset % RowHeight : offset), 0, 0);

            // The next timer step reads _lastOffset, so it is set only when this dispatched call
            // actually runs.
            _lastOffset = offset;

        } // SetScrollAnimationOffset

        /// <summary>
        /// The first easing step runs on the caller's thread; later steps run on timer threads.
        /// Without the strip, no animation starts.
        /// </summary>
        internal void GoToScrollAnimationOffset(double offset)
        {
            if (_scrollAnimation != null)
            {
                GridViewScrollSlideTimer_Callback(offset);
            }
        }

        /// <summary>
        /// Displays and positions the scroller.
        /// </summary>
        internal void ShowScrolling()
        {
            // The popup opens only when a template exists, but the visual state changes
            // regardless.
            if (_scrollerPopup != null && ScrollerPopupTemplate != null)
            {
                _scrollerPopup.IsOpen = true;
            }

            VisualStateManager.GoToState(this, "Scrolling", true);
        } // ShowScrolling

        /// <summary>
        /// Positions the <see cref="GridView"/> horizontally and vertically by a relative amount.
        /// </summary>
        /// <param name="horizontalDelta">
        /// The amount to scroll horizontally as a relative value.
        /// </param>
        /// <param name="verticalDelta">
        /// The amount to scroll vertically as a relative value.
        /// </param>
        public void ScrollBy(double horizontalDelta, double verticalDelta)
        {
            // Zero deltas leave the scrollbars untouched. Non-zero deltas go through
            // ScrollBar.Value, whose range limits apply.
            if (_horizontalScrollBar != null && horizontalDelta != 0)
            {
                _horizontalScrollBar.Value += horizontalDelta;
            }

            if (_verticalScrollBar != null && verticalDelta != 0)
            {
                _verticalScrollBar.Value += verticalDelta;
            }
        } // ScrollBy

        /// <summary>
        /// Positions the <see cref="GridView"/> vertically by an absolute row offset.
        /// </summary>
        /// <param name="recordOffset">
        /// The absolute record offset to scroll to.
        /// </param> 
        public void ScrollTo(int recordOffset)
        {
            // The vertical scrollbar's value is a record offset, so the offset is assigned
            // directly.
            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.Value = recordOffset;
            }
        } // ScrollTo

        /// <summary>
        /// Counts displayed lines up to dataItem, where each group header is one line. An expanded
        /// leaf adds the item's position, an expanded non-leaf recurses, and a collapsed group
        /// counts as its header only. Example: A collapsed, then B expanded leaf with the item
        /// third: A makes 1, B makes 2, giving 2 + 2 = 4.
        /// </summary>
        private int GetGroupedItemIndex(List<GridViewGroup> groups, object dataItem)
        {
            int rtn = 0;

            foreach (GridViewGroup group in groups)
            {
                rtn++;

                if (group.IsExpanded)
                {
                    if (group.Groups.Count == 0 && group.Items.Contains(dataItem))
                    {
                        // Only a leaf group shows its items as rows; any other shows its subgroups.
                        return rtn + group.Items.IndexOf(dataItem);
                    }
                    else
                    {
                        int idx = GetGroupedItemIndex(group.Groups, dataItem);

                        if (idx >= 0)
                        {
                            return rtn + idx;
                        }

                        // The lines under this group's header: its rows or its subgroups.
                        rtn += group.RenderCount - 1;
                    }
                }
            }

            // -1 means the item is not under any expanded path, including when it sits only inside
            // collapsed groups.
            return -1;
        }

        /// <summary>
        /// Positions the <see cref="GridView"/> vertically to display a data item.
        /// </summary>
        /// <param name="dataItem">
        /// The data item to scroll to.
        /// </param> 
        public void ScrollTo(object dataItem)
        {
            if (this.Groupings.Count > 0)
            {
                int idx = GetGroupedItemIndex(_loadedGroups, dataItem);

                // Scrolling happens only when the item was found, and one is added to the line
                // index before it is used as a record offset.
                if (idx >= 0) { ScrollTo(idx + 1); }
            }
            else
            {
                // Without groupings the position in the flat list is the record offset.
                int idx = _itemsList.IndexOf(dataItem);
                ScrollTo(idx);
            }
        } // ScrollTo

        /// <summary>
        /// Positions the <see cref="GridView"/> vertically to display a row.
        /// </summary> 
        public void ScrollTo(GridViewRow row)
        {
            // The row's data item is looked up in the flat list even when groupings exist.
            int index = _itemsList.IndexOf((row as FrameworkElement).DataContext);
            ScrollTo(index);
        } // ScrollTo

        internal void OpenTextOverflowToolTip(GridViewCell oCell)
        {
            // Opening requires the panels, a popup and a ContentControl child; if any is missing,
            // nothing happens.
            if (_innerPanel == null || _toolTipPopup == null || _rows == null || !(_toolTipPopup.Child is ContentControl))
                return;

            try
            {
                // Places the tooltip at the cell's top-left corner, measured relative to
                // _innerPanel, and shows the cell content as text. An exception from the
                // transform, such as for a cell outside that tree, is swallowed and the tooltip
                // just does not open.
                var transform = (oCell as FrameworkElement).TransformToVisual(_innerPanel);
                var position = transform.Transform(new Point(0, 0));

                _toolTipPopup.VerticalOffset = position.Y;
                _toolTipPopup.HorizontalOffset = position.X;

                (_toolTipPopup.Child as ContentControl).Content = oCell.Content == null ? "" : oCell.Content.ToString();

                (_toolTipPopup as FrameworkElement).Tag = oCell;

                _toolTipPopup.IsOpen = true;
            }
            catch { }
        } // OpenTextOverflowToolTip

        internal void CloseTextOverflowToolTip()
        {
            if (_toolTipPopup != null)
            {
                _toolTipPopup.IsOpen = false;
            }
        } // CloseTextOverflowToolTip

        /// <summary>
        /// Client mode always reindexes and refreshes. In Min_Server mode, expanding with
        /// PreExpandGroups drops the group from _collapsedGroups and requests data. Otherwise an
        /// empty group fetches its own data, and a populated one refreshes or renders alone. Any
        /// other mode only flips the flag. The matching event then fires in every mode.
        /// </summary>
        internal void ToggleGroupExpand(GridViewGroup oGroup)
        {
            oGroup.IsExpanded = !oGroup.IsExpanded;

            if (RunningMode == GridViewRunningMode.Client)
            {
                IndexClientGroups();
                Refresh();
            }
            else if (RunningMode == GridViewRunningMode.Min_Server)
            {
                if (oGroup.IsExpanded)
                {
                    if (PreExpandGroups)
                    {
                        //this group's render index was set when it was collapsed.
                        _collapsedGroups.Remove(oGroup);

                        RequestData();
                    }
                    else
                    {
                        // A group with no row indices and no subgroups has never been loaded, so
                        // its contents are requested from the server.
                        if (oGroup.RowIndices.Count == 0 && oGroup.Groups.Count == 0)
                        {
                            RequestGroupData(oGroup);
                        }
                        else if (_groupAccessIndex != null)
                        {
                            IndexClientGroups();
                            Refresh();
                        }
                        else
                        {
                            oGroup.Render();
                        }
                    }
                }
                else
                {
                    if (_groupAccessIndex != null)
                    {
                        IndexClientGroups();
                        Refresh();
                    }
                    else
                    {
                        oGroup.Render();
                    }

                    // On collapse with PreExpandGroups, the group's absolute position and the
                    // value of the group just before it are saved. RenderNormalRows uses both to
                    // slot it back in among freshly loaded groups.
                    if (PreExpandGroups)
                    {
                        if (_rows.Children.IndexOf(oGroup) >= 0)
                        {
                            oGroup._renderIndex = RecordOffset + _rows.Children.IndexOf(oGroup);
                        }

                        // A previous value exists only when the group is not first in the panel;
                        // the first group keeps whatever value it had.
                        if (_rows.Children.IndexOf(oGroup) > 0)
                        {
                            oGroup._precedingGroupValue = (((_rows.Children[_rows.Children.IndexOf(oGroup) - 1]) as GridViewGroup).Value);
                        }

                        _collapsedGroups.Add(oGroup);

                        RequestData();
                    }
                }

            }

            // The event reflects the state after toggling and is raised after the refresh or data
            // request has been started.
            if (oGroup.IsExpanded)
            {
                if (GroupExpanded != null)
                {
                    GroupExpanded(this, new GridViewGroupEventArgs(oGroup));
                }
            }
            else
            {
                if (GroupCollapsed != null)
                {
                    GroupCollapsed(this, new GridViewGroupEventArgs(oGroup));
                }
            }
        } // ToggleGroupExpand

        #endregion Methods
    }
}
