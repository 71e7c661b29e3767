/*
 * Implements the row control of a GridView. It builds one cell per grid column on first need, then
 * lays those cells into a Grid that OnApplyTemplate creates inside the cells presenter. Expansion
 * and selection are not stored on the row: they are looked up in the owning grid by the row's
 * DataContext. Mouse handlers turn plain, Ctrl, Shift and quick repeated clicks into selection
 * calls and click events on the owning grid. The details section is built from RowDetailsTemplate
 * the first time it is shown, and the DetailsVisibility property callback drives it through
 * SetDetailsVisibility. Render does nothing until OnApplyTemplate has assigned the template parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    /// <summary>
    /// Provides the base functionality for a GridView row.
    /// </summary>
    public class GridViewRow : Control, IDisposable
    {
        /// <summary>
        /// Time of the last press that was handled as a single click. A press within 500 ms of it
        /// counts as a double click. The default DateTime.MinValue keeps the first press from ever
        /// counting as one.
        /// </summary>
        internal DateTime _lastClicked;
        /// <summary>
        /// Set at the end of Render. Until then, Render rebuilds the cells grid and applies the
        /// indent and any pending details. After that, it rebuilds only when the owning grid marks
        /// the row layout dirty.
        /// </summary>
        internal bool _rendered = false;

        /// <summary>
        /// Template parts assigned in OnApplyTemplate. _cellsGrid is created in code and placed as
        /// the content of _cellsPresenter.
        /// </summary>
        internal Grid _root;
        internal ContentPresenter _cellsPresenter;
        internal Grid _cellsGrid;
        internal ContentPresenter _detailsPresenter;

        /// <summary>
        /// Built lazily by EnsureCellsLoaded with one cell per entry of OwningGrid.Columns, in that
        /// order. Render looks cells up by the column's Index.
        /// </summary>
        private GridViewCellCollection _cells;

        /// <summary>
        /// Nesting level of the row. It is multiplied by OwningGrid.Indent to offset the first
        /// display column's cell, the expand/collapse buttons and the bitmap snapshot. For example,
        /// depth 2 with an indent of 20 gives a 40-pixel left margin.
        /// </summary>
        internal int _hierarchyDepth = 0;

        /// <summary>
        /// Root-relative position of the last left press, cleared again on release.
        /// </summary>
        private Point? _mouseDownPoint = null;

        #region Index

        /// <summary>
        /// Gets the index of the item represented by the GridViewRow within the collection of bound items.
        /// </summary>
        public int Index
        {
            get
            {
                if (OwningGrid != null)
                {
                    // Position of the bound item in the grid's current items list, or -1 when it
                    // is not there.
                    int index = OwningGrid._itemsList.IndexOf(DataContext);
                    // In server mode the list holds only the fetched records, so RecordOffset is
                    // added. For example, list position 3 with offset 100 gives 103. A -1 result
                    // is returned unchanged, so "not found" stays negative.
                    if (OwningGrid.RunningMode == GridViewRunningMode.Server && index >= 0)
                    {
                        return index + OwningGrid.RecordOffset;
                    }
                    else
                    {
                        return index;
                    }
                }
                else
                {
                    return -1;
                }
            }
        }

        #endregion

        #region DisplayIndex

        /// <summary>
        /// Gets the position of the row within its containing panel.
        /// </summary>
        public int DisplayIndex
        {
            get
            {
                if (Parent != null && Parent is Panel)
                {
                    // Counts every child of the panel, not only rows. A row that is not hosted in
                    // a Panel reports -1.
                    return ((Panel)Parent).Children.IndexOf(this);
                }

                return -1;
            }
        }

        #endregion

        #region PageIndex

        /// <summary>
        /// Gets the page index of this row.
        /// </summary>
        public int PageIndex
        {
            get
            {
                // In client mode the raw list position is used. Otherwise Index is used, which in
                // server mode already includes RecordOffset. For example, index 25 with a PageSize
                // of 10 gives Floor(2.5), which is page 2.
                int index = OwningGrid.RunningMode == GridViewRunningMode.Client && OwningGrid._itemsList != null ? OwningGrid._itemsList.IndexOf(this.DataItem) : this.Index;
                if (index < 0)
                {
                    return -1;
                }
                return (int)Math.Floor((double)index / OwningGrid.PageSize);
            }
        }
        #endregion

        #region Cells

        /// <summary>
        /// Gets the collection of GridViewCell objects that are within a GridViewRow object.
        /// </summary>
        public GridViewCellCollection Cells
        {
            get
            {
                // The first access builds the cells, which requires OwningGrid and its Columns to
                // be set.
                EnsureCellsLoaded();
                return this._cells;
            }
        }

        #endregion

        #region DataItem

        public object DataItem
        {
            get
            {
                return DataContext;
            }
        }

        #endregion

        #region DetailsVisibility

        /// <summary>
        /// DetailsVisibility DependencyProperty
        /// </summary>
        public static readonly DependencyProperty DetailsVisibilityProperty =
            DependencyProperty.Register(
                "DetailsVisibility",
                typeof(Visibility),
                typeof(GridViewRow),
                new PropertyMetadata(
                    new PropertyChangedCallback(OnDetailsVisibilityPropertyChanged)));

        /// <summary>
        /// Gets or sets the visibility of the details section of the GridViewRow.
        /// </summary>
        public Visibility DetailsVisibility
        {
            get
            { return (Visibility)GetValue(DetailsVisibilityProperty); }
            set
            { SetValue(DetailsVisibilityProperty, value); }
        }

        #endregion

        #region IsExpanded

        public bool IsExpanded
        {
            get
            {
                // Expansion is kept in the grid's ExpandedItems keyed by the data item, so it
                // belongs to the item and not to this row control. With no owning grid the row
                // reports false.
                return OwningGrid != null && OwningGrid.ExpandedItems.Contains(this.DataItem);
            }
            set
            {
                if (OwningGrid != null)
                    if (value)
                    {
                        // The guard keeps the item from being added to ExpandedItems twice.
                        // Setting this property does not update the buttons or details; Expand and
                        // Collapse do that.
                        if (!OwningGrid.ExpandedItems.Contains(this.DataItem))
                        {
                            OwningGrid.ExpandedItems.Add(DataItem);
                        }
                    }
                    else
                    {
                        OwningGrid.ExpandedItems.Remove(this.DataItem);
                    }
            }
        }

        #endregion

        #region IsSelected

        /// <summary>
        /// Gets a value indicating whether this GridViewRow is currently selected in the GridView.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // Delegates to the grid, so this requires OwningGrid to be set.
                return OwningGrid.IsRowSelected(this);
            }
        }

        #endregion

        #region OwningGrid

        /// <summary>
        /// Gets or sets the GridView object that contains this GridViewRow.
        /// </summary>
        public GridView OwningGrid
        {
            get;
            set;
        }

        #endregion

        #region OwningGroup

        /// <summary>
        /// Gets or sets the group this GridViewRow belongs to.
        /// </summary>
        public GridViewGroup OwningGroup
        {
            get;
            set;
        }

        #endregion

        #region GridViewRow

        /// <summary>
        /// Initializes a new instance of the GridViewRow class.
        /// </summary>
        public GridViewRow(GridView oOwningGrid)
            : base()
        {
            // The grid is required here: its RowStyle and RowDetailsVisibilityMode are read
            // immediately.
            OwningGrid = oOwningGrid;
            DefaultStyleKey = typeof(GridViewRow);

            if (oOwningGrid.RowStyle != null)
            {
                Style = oOwningGrid.RowStyle;
            }

            // Before the template is applied, SetDetailsVisibility finds no details presenter and
            // does nothing. The first Render reapplies a Visible setting once the template parts
            // exist.
            DetailsVisibility = (oOwningGrid.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Visible ? Visibility.Visible : Visibility.Collapsed);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes of objects in the GridViewRow object by clearing its cells.
        /// </summary>
        public void Dispose()
        {
            // Goes through Cells, so a row whose cells were never built creates them before
            // clearing.
            Cells.Clear();
        }

        #endregion

        #region Rendering and Layout

        /// <summary>
        /// Check if the row is part of a rendered state. If it is, 
        /// re-adjust its width when columns are added, or removed, or when the grid is resized.
        /// </summary>
        internal void AdjustWidth()
        {
            // Only rows hosted in the scrollable rows panel are resized; rows in frozen containers
            // are left alone. Both presenters get the same width, so the details line up with the
            // cells.
            if (this.Parent == OwningGrid._rows)
            {
                double totalWidth = OwningGrid.GetScrollableDataWidth();
                if (_cellsPresenter != null)
                {
                    _cellsPresenter.Width = totalWidth;
                }
                if (_detailsPresenter != null)
                {
                    _detailsPresenter.Width = totalWidth;
                }
            }
        }

        #region Collapse

        internal void Collapse()
        {
            // Details are hidden here only in Expandable mode. In VisibleWhenSelected mode,
            // Refresh ties them to selection instead.
            if (OwningGrid.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Expandable)
            {
                this.DetailsVisibility = Visibility.Collapsed;
            }

            // The buttons follow IsExpanded, so the caller must update that flag first, as
            // ExpandCollapseButton_Click does.
            UIElement oExpandButton = GetTemplateChild("ExpandButton") as UIElement;
            oExpandButton.Visibility = (!this.IsExpanded ? Visibility.Visible : Visibility.Collapsed);

            UIElement oCollapseButton = GetTemplateChild("CollapseButton") as UIElement;
            oCollapseButton.Visibility = (this.IsExpanded ? Visibility.Visible : Visibility.Collapsed);
        }

        #endregion

        #region Expand

        internal void Expand()
        {
            // Mirror of Collapse: it shows details only in Expandable mode and then syncs the
            // buttons with IsExpanded.
            if (OwningGrid.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Expandable)
            {
                this.DetailsVisibility = Visibility.Visible;
            }

            UIElement oExpandButton = GetTemplateChild("ExpandButton") as UIElement;
            oExpandButton.Visibility = (!this.IsExpanded ? Visibility.Visible : Visibility.Collapsed);

            UIElement oCollapseButton = GetTemplateChild("CollapseButton") as UIElement;
            oCollapseButton.Visibility = (this.IsExpanded ? Visibility.Visible : Visibility.Collapsed);
        }

        #endregion

        /// <summary>
        /// Refreshes every cell currently laid out in the cells grid. _cellsPresenter and
        /// _cellsGrid are assigned together in OnApplyTemplate, so checking one covers both.
        /// </summary>
        internal void Refresh()
        {
            // cells
            if (_cellsPresenter != null)
            {

                foreach (FrameworkElement oItem in _cellsGrid.Children)
                {
                    if (oItem is GridViewCell)
                    {
                        (oItem as GridViewCell).Refresh();
                    }
                }
            }

            // details Visibility
            if (this.OwningGrid.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.VisibleWhenSelected)
            {
                // In VisibleWhenSelected mode, this re-syncs the details section with the current
                // selection each time the row refreshes.
                this.DetailsVisibility = (this.IsSelected ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        #endregion

        #region Mouse and key events

        /// <summary>
        /// System.Windows.Controls.Control.OnMouseLeftButtonUp override
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            _mouseDownPoint = null;

            // Narrowing a multi-selection happens on release rather than on press, because a plain
            // press on an already selected row leaves the selection untouched. A plain release on
            // one of several selected rows then makes it the only selection. Ctrl or Shift keep
            // the group.
            if (OwningGrid.SelectedItems.Count > 1 && this.IsSelected)
            {
                // handle multiple selection rows/cells
                bool bControlKeyPressed = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
                bool bShiftKeyPressed = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);

                bool bNewSelection = (!bShiftKeyPressed && !bControlKeyPressed);

                if (bNewSelection)
                {
                    this.OwningGrid.Select(this, false);
                }
            }
        }

        /// <summary>
        /// System.Windows.Controls.Control.OnMouseLeftButtonDown override
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Rows whose item is not in the items list ignore the press entirely, including the
            // base handler.
            if (this.Index < 0)
            {
                return;
            }

            base.OnMouseLeftButtonDown(e);
            _mouseDownPoint = e.GetPosition(null);

            // The double-click path returns before _lastClicked is updated. For example, presses
            // at 0, 300 and 450 ms all measure against the 0 ms press, so the second and third
            // both raise RowDoubleClicked.
            if (DateTime.Now.Subtract(_lastClicked) < TimeSpan.FromMilliseconds(500))
            {
                this.OwningGrid.RaiseRowDoubleClicked(this);
                return;
            }

            this.OwningGrid.RaiseRowClicked(this);
            _lastClicked = DateTime.Now;

            // Clicks change selection only in the two row selection modes; other modes still get
            // the click events above.
            if (this.OwningGrid.SelectionMode == GridViewSelectionMode.SingleRow || this.OwningGrid.SelectionMode == GridViewSelectionMode.MultipleRows)
            {
                bool bControlKeyPressed = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
                bool bShiftKeyPressed = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);

                // Ctrl toggles this row: it unselects a selected row or adds an unselected one,
                // keeping the rest of the selection.
                if (bControlKeyPressed)
                {
                    // CTRL + click
                    if (this.IsSelected)
                    {
                        // UnSelect clicked row
                        this.OwningGrid.UnSelectRow(this);
                    }
                    else
                    {
                        // select extra row
                        this.OwningGrid.Select(this, true);
                    }
                }
                else if (bShiftKeyPressed)
                {
                    // SHIFT + click
                    if (this.OwningGrid.SelectedItems.Count > 0)
                    {
                        // The anchor of a Shift range is the most recently added selected item. It
                        // must still map to a row that sits in a panel.
                        object oLastSelectedItem = this.OwningGrid.SelectedItems[this.OwningGrid.SelectedItems.Count - 1];
                        GridViewRow oLastSelectedRow = this.OwningGrid.GetRow(oLastSelectedItem);
                        if (oLastSelectedRow != null && oLastSelectedRow.DisplayIndex >= 0)
                        {
                            if (this.OwningGrid.Groupings.Count > 0)
                            {
                                // don't support multiple shift+click select in grouped grids
                                return;
                            }

                            // The range is taken between display positions, inclusive, and each
                            // row in it is added to the selection. For example, an anchor at
                            // position 7 and a click at 3 add rows 3 to 7 of the scrollable rows
                            // panel.
                            int iLastIndex = oLastSelectedRow.DisplayIndex;
                            int iCurrentIndex = this.DisplayIndex;

                            int iLowestIndex = Math.Min(iLastIndex, iCurrentIndex);
                            int iHighestIndex = Math.Max(iLastIndex, iCurrentIndex);

                            for (int i = iLowestIndex; i <= iHighestIndex; i++)
                            {
                                this.OwningGrid.Select(this.OwningGrid._rows.Children[i] as GridViewRow, true);
                            }
                        }
                    }
                }
                else
                {
                    // single click
                    if (!this.IsSelected)
                    {
                        // A plain click on an unselected row replaces the selection with it. A
                        // plain click on a selected row is handled on release.
                        this.OwningGrid.Select(this, false);
                    }
                }
            }
        }

        #endregion

        #region Event Raising

        /// <summary>
        /// Lets other code forward a press or release to this row, running the same click and
        /// selection logic as a direct mouse event.
        /// </summary>
        internal void RaiseMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            OnMouseLeftButtonDown(e);
        }

        internal void RaiseMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            OnMouseLeftButtonUp(e);
        }
        #endregion

        #region Event Handling

        private void ExpandCollapseButton_Click(object sender, RoutedEventArgs e)
        {
            Button oExpandButton = (Button)sender;
            // The flag is flipped first because Expand and Collapse read IsExpanded to decide
            // which button to show.
            this.IsExpanded = !this.IsExpanded;

            if (this.IsExpanded)
            {
                this.Expand();
            }
            else
            {
                this.Collapse();
            }

            // When both key paths are set, the whole grid is refreshed rather than only this row.
            if (!String.IsNullOrEmpty(OwningGrid.ParentItemKeyPath) && !String.IsNullOrEmpty(OwningGrid.ItemKeyPath))
            {
                this.OwningGrid.Refresh();
            }
        }
        #endregion

        #region Dependency property changed callbacks

        private static void OnDetailsVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow grid = (GridViewRow)d;
            Visibility newDetailsVisibility = (Visibility)e.NewValue;

            // Every change of DetailsVisibility, including the one made in the constructor, goes
            // through SetDetailsVisibility.
            grid.SetDetailsVisibility(newDetailsVisibility);
        }

        #endregion
        #region Pre-rendering of cells

        /// <summary>
        /// Runs once per row: after _cells exists, columns added to the grid later get no cell from
        /// this method. Each cell takes its column's CellStyle, or the grid's CellStyle when the
        /// column has none.
        /// </summary>
        internal void EnsureCellsLoaded()
        {
            if (this._cells == null)
            {
                this._cells = new GridViewCellCollection(this);

                foreach (GridViewColumn oColumn in OwningGrid.Columns)
                {
                    GridViewCell oCell = new GridViewCell(this, oColumn);
                    oCell.Style = (oColumn.CellStyle != null ? oColumn.CellStyle : this.OwningGrid.CellStyle);

                    if (!object.Equals(this.DataItem, ""))
                    {
                        // The binding is evaluated against the cell's inherited DataContext, which
                        // is the row's data item.
                        if (oColumn is GridViewBoundColumn && ((GridViewBoundColumn)oColumn).Binding != null)
                        {
                            oCell.SetBinding(ContentControl.ContentProperty, ((GridViewBoundColumn)oColumn).Binding);
                        }

                        if (oColumn is GridViewTemplateColumn)
                        {
                            // With content caching enabled, the template is not assigned here.
                            if (!((GridViewTemplateColumn)oColumn).ContentCachingEnabled)
                            {
                                oCell.ContentTemplate = ((GridViewTemplateColumn)oColumn).CellTemplate;
                            }
                        }
                        else if (oColumn is GridViewCheckBoxColumn)
                        {
                            // Each cell gets its own CheckBox. Its Tag holds the column so the
                            // shared click handler can find it, and its IsChecked uses the
                            // column's binding.
                            CheckBox oColumnCheckBox = new CheckBox();
                            oColumnCheckBox.Tag = oColumn;
                            oColumnCheckBox.Click += new RoutedEventHandler(ColumnCheckBox_Click);

                            if (((GridViewBoundColumn)oColumn).Binding != null)
                            {
                                oColumnCheckBox.SetBinding(CheckBox.IsCheckedProperty, ((GridViewBoundColumn)oColumn).Binding);
                            }

                            oCell.Content = oColumnCheckBox;
                        }
                    }

                    this._cells.Add(oCell);
                }
            }
        }

        /// <summary>
        /// Forwards the click to the column's InvokeCheckChange along with the clicked checkbox.
        /// Boxes whose Tag is not a checkbox column are ignored.
        /// </summary>
        private void ColumnCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (cb != null && cb.Tag is GridViewCheckBoxColumn)
            {
                GridViewCheckBoxColumn oColumn = cb.Tag as GridViewCheckBoxColumn;

                if (oColumn != null)
                {
                    oColumn.InvokeCheckChange(cb);
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates WriteableBitmap version of the GridViewRow, to replace for printing and other uses.
        /// </summary>
        /// <returns>WriteableBitmap of the container</returns>
        internal BitmapSource RenderBitmap()
        {
            // Shifts the snapshot left by the hierarchy indent. For example, depth 1 with an
            // indent of 20 gives X = -20, so nested rows are captured without their leading
            // offset.
            return GridView.RenderSnapshot(this, new TranslateTransform { X = -(this._hierarchyDepth) * OwningGrid.Indent.Value });
        }

        internal void Render()
        {
            if (_root == null || _cellsGrid == null)
            {
                return;
            }

            // A first render or a dirty layout wipes the cells grid so it can be rebuilt.
            // Otherwise the existing cells are kept and only refreshed below.
            if (!_rendered || OwningGrid._normalRowsLayoutDirty)
            {
                this._cellsGrid.Children.Clear();
                this._cellsGrid.ColumnDefinitions.Clear();
            }

            // Rows in either frozen-column container count as frozen. Only these rows host the
            // selector cell.
            bool bIsFrozen = this.Parent == OwningGrid._frozenColumnsContainer || this.Parent == OwningGrid._frozenRowsFrozenColumnsContainer;

            // Hierarchy mode means expandable details with a template, or a self-referencing
            // hierarchy with both key paths set.
            bool bHierarchyMode = OwningGrid.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Expandable && OwningGrid.RowDetailsTemplate != null
                                  ||
                                  !String.IsNullOrEmpty(OwningGrid.ParentItemKeyPath) && !String.IsNullOrEmpty(OwningGrid.ItemKeyPath);

            // Because && binds tighter than ||, the child-count test applies only to the key-path
            // case. A key-path row with no children gets no expand button, while
            // expandable-details rows always get one.
            bool bHierarchyExpandable = OwningGrid.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Expandable && OwningGrid.RowDetailsTemplate != null
                                        || !String.IsNullOrEmpty(OwningGrid.ParentItemKeyPath) && !String.IsNullOrEmpty(OwningGrid.ItemKeyPath)
                                        && OwningGrid.GetHierarchyChildren(this.DataContext).Count > 0;

            Button _expandButton = GetTemplateChild("ExpandButton") as Button;
            Button _collapseButton = GetTemplateChild("CollapseButton") as Button;

            if (!_rendered)
            {
                if (bHierarchyMode && !bIsFrozen)
                {
                    // Reserves the root's first column at Indent width on non-frozen hierarchy
                    // rows, set once on first render.
                    this._root.ColumnDefinitions[0].Width = OwningGrid.Indent;
                }

                // Applies a Visible details setting made before the template existed, which
                // SetDetailsVisibility could not act on at that time.
                if (this.DetailsVisibility == Visibility.Visible && this.OwningGrid.RowDetailsTemplate != null)
                {
                    SetDetailsVisibility(Visibility.Visible);
                }
            }

            if (OwningGrid.ShowSelectorCells)
            {
                if (bIsFrozen)
                {
                    // frozen pane row, and shows selector cells
                    if (this._cellsGrid.Children.Count > 0 && this._cellsGrid.Children[0] is GridViewCell && (string)((GridViewCell)this._cellsGrid.Children[0]).Tag == "Selector")
                    {
                        ((GridViewCell)this._cellsGrid.Children[0]).Refresh();
                    }
                    else
                    {
                        // The selector cell gets its own Indent-wide column. Its style falls back
                        // to the grid's CellStyle when there is no SelectorCellStyle.
                        this._cellsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = OwningGrid.Indent });
                        int iOwnIndex = this._cellsGrid.ColumnDefinitions.Count - 1;

                        GridViewCell nCell = new GridViewCell(this, null);
                        nCell.Tag = "Selector";

                        if (OwningGrid.SelectorCellStyle != null)
                        {
                            nCell.Style = OwningGrid.SelectorCellStyle;
                        }
                        else
                        {
                            nCell.Style = OwningGrid.CellStyle;
                        }

                        this._cellsGrid.Children.Add(nCell);

                        nCell.SetValue(Grid.ColumnProperty, iOwnIndex);
                    }
                }
            }

            if (!_rendered || OwningGrid._normalRowsLayoutDirty)
            {
                foreach (GridViewColumn oColumn in OwningGrid._displayColumns)
                {
                    // Grouped rows (those with an OwningGroup) take every display column. Other
                    // rows take only the columns for their container: frozen columns in the
                    // frozen-column containers, and the rest in the scrollable or frozen-row
                    // containers.
                    if (OwningGroup == null &&
                        !(
                            (OwningGrid.FrozenColumns.Contains(oColumn) && (this.Parent == OwningGrid._frozenColumnsContainer || this.Parent == OwningGrid._frozenRowsFrozenColumnsContainer))
                            ||
                            (!OwningGrid.FrozenColumns.Contains(oColumn) && (this.Parent == OwningGrid._rows || this.Parent == OwningGrid._frozenRowsContainer))
                        )
                       )
                    {
                        continue;
                    }

                    this._cellsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    int iOwnIndex = this._cellsGrid.ColumnDefinitions.Count - 1;

                    this._cellsGrid.ColumnDefinitions[iOwnIndex].Width = oColumn.Width;

                    // The same cell object from Cells is placed into the grid, so bindings and
                    // content built by EnsureCellsLoaded are reused.
                    GridViewCell oCell = this.Cells[oColumn.Index];
                    this._cellsGrid.Children.Add(oCell);
                    oCell.SetValue(Grid.ColumnProperty, iOwnIndex);
                }
            }

            // Every child, the selector included, is refreshed on each render. Only the cell of
            // display column 0 is pushed right by depth times Indent.
            foreach (GridViewCell oCell in this._cellsGrid.Children)
            {
                if (oCell.OwningColumn != null && oCell.OwningColumn.DisplayIndex == 0)
                {
                    oCell.Margin = new Thickness((this._hierarchyDepth) * OwningGrid.Indent.Value, 0, 0, 0);
                }

                oCell.Refresh();
            }

            if (bHierarchyExpandable)
            {
                if (_expandButton != null)
                {
                    // The negative right margin matches the left offset, so the button moves right
                    // without changing the width it takes in layout.
                    _expandButton.Margin = new Thickness((this._hierarchyDepth) * OwningGrid.Indent.Value, 0, -(this._hierarchyDepth) * OwningGrid.Indent.Value, 0);
                    _expandButton.Visibility = (!this.IsExpanded ? Visibility.Visible : Visibility.Collapsed);

                    // The handler is removed before it is added, so repeated renders never attach
                    // it twice.
                    _expandButton.Click -= new RoutedEventHandler(ExpandCollapseButton_Click);
                    _expandButton.Click += new RoutedEventHandler(ExpandCollapseButton_Click);
                }
                if (_collapseButton != null)
                {
                    _collapseButton.Margin = new Thickness((this._hierarchyDepth) * OwningGrid.Indent.Value, 0, -(this._hierarchyDepth) * OwningGrid.Indent.Value, 0);
                    _collapseButton.Visibility = (this.IsExpanded ? Visibility.Visible : Visibility.Collapsed);

                    _collapseButton.Click -= new RoutedEventHandler(ExpandCollapseButton_Click);
                    _collapseButton.Click += new RoutedEventHandler(ExpandCollapseButton_Click);
                }
            }
            else
            {
                // Rows that cannot expand hide both buttons, whatever the template's defaults are.
                if (_expandButton != null)
                {
                    _expandButton.Visibility = Visibility.Collapsed;
                }
                if (_collapseButton != null)
                {
                    _collapseButton.Visibility = Visibility.Collapsed;
                }
            }

            _rendered = true;
        }

        /// <summary>
        /// Does nothing until the template supplies the details presenter and the grid has a
        /// RowDetailsTemplate.
        /// </summary>
        internal void SetDetailsVisibility(Visibility visibility)
        {
            ContentPresenter detailsContainer = GetTemplateChild("RowDetailsPresenter") as ContentPresenter;

            if (detailsContainer != null && this.OwningGrid.RowDetailsTemplate != null)
            {
                if (visibility == Visibility.Collapsed)
                {
                    // A collapsed row is pinned back to RowHeight. A visible one uses NaN, meaning
                    // auto height, so the row can grow to fit the details.
                    this.Height = OwningGrid.RowHeight;
                    detailsContainer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.Height = double.NaN;

                    // Details content is created only on first show and kept afterwards, so
                    // RowDetailsLoaded fires once per content instance.
                    if (detailsContainer.Content == null)
                    {
                        FrameworkElement detailsContent = (FrameworkElement)this.OwningGrid.RowDetailsTemplate.LoadContent();
                        detailsContainer.Content = detailsContent;
                        detailsContent.DataContext = this.DataContext;

                        detailsContainer.MaxWidth = OwningGrid.GetScrollableDataWidth();

                        // The layout is forced so the new content is measured before handlers of
                        // RowDetailsLoaded inspect it.
                        detailsContainer.UpdateLayout();

                        this.OwningGrid.OnRowDetailsLoaded(new GridViewRowDetailsEventArgs(this, detailsContainer));
                    }

                    detailsContainer.Visibility = Visibility.Visible;
                }

                // Raised on every call that gets this far, even when the visibility did not
                // actually change.
                this.OwningGrid.OnRowDetailsVisibilityChanged(new GridViewRowDetailsEventArgs(this, detailsContainer.Content as FrameworkElement));
            }
        }

        /// <summary>
        /// Finds the laid-out cell of the given column and resizes the grid column it sits in. For
        /// example, a width of 2 with Star gives that column 2*. It does nothing before the
        /// template is applied.
        /// </summary>
        internal void SetColumnWidth(GridViewColumn oColumn, double width, GridUnitType unitType)
        {
            if (_cellsGrid != null)
            {
                foreach (var oChild in _cellsGrid.Children)
                {
                    var oNeededChild = oChild as GridViewCell;
                    if (oNeededChild != null && oNeededChild.OwningColumn == oColumn)
                    {
                        var oCurrentColumn = oNeededChild.GetValue(Grid.ColumnProperty) as int?;
                        if (oCurrentColumn.HasValue)
                        {
                            _cellsGrid.ColumnDefinitions[oCurrentColumn.Value].Width = new GridLength(width, unitType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RootElement is cast directly and RowCellsPresenter's Content is assigned, so the
        /// template must provide both. A fresh cells grid is created each time the template is
        /// applied, then Render fills it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _root = (Grid)GetTemplateChild("RootElement");
            _cellsPresenter = GetTemplateChild("RowCellsPresenter") as ContentPresenter;
            _detailsPresenter = GetTemplateChild("RowDetailsPresenter") as ContentPresenter;

            _cellsGrid = new Grid();
            _cellsPresenter.Content = _cellsGrid;

            this.Render();
        }
    }
}
