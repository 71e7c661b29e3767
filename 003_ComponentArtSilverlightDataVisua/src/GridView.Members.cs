/*
 * Holds the grid's state and public surface: its template parts, its loaded items and columns, its
 * flags for work that is done or queued, and the collections and options that the constructor
 * fills with defaults. Refresh redraws headings, rows, footer, pager and scroll bar once the
 * template is applied. Clear empties the four row panels, so the next Refresh rebuilds them.
 * Search swaps its own compound filter, built from the shown columns, for a new one and re-applies
 * the filters. Row lookups walk the same four panels and their nested groups by data item, and
 * Dispose detaches the frozen-collection and items-source handlers, disposes the timers and clears
 * the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public partial class GridView
  {
    // Handlers of the events declared in GridView.EventsAndProperties.cs.
    private EventHandler<GridViewRecordOffsetChangedEventArgs> _recordOffsetChanged;
    private EventHandler<EventArgs> _rendered;
    private EventHandler<GridViewRowDetailsEventArgs> _rowDetailsLoaded;
    private EventHandler<GridViewRowDetailsEventArgs> _rowDetailsVisibilityChanged;
    private EventHandler<GridViewRowEventArgs> _rowClicked;
    private EventHandler<GridViewRowEventArgs> _rowDoubleClicked;
    private EventHandler<GridViewRowDropEventArgs> _rowDropped;
    private EventHandler<GridViewSortingChangedEventArgs> _sortingChanged;

    // Template parts.
    private Panel _root;
    internal Panel _innerPanel;
    internal Panel _header;
    private Panel _footer;
    /// <summary>
    /// The scrolling rows. With the three frozen containers below, it is one of the four panels
    /// that Clear and GetRows walk in this order.
    /// </summary>
    internal Panel _rows;
    internal Panel _frozenRowsContainer;
    internal Panel _frozenColumnsContainer;
    internal Panel _frozenRowsFrozenColumnsContainer;
    private Panel _columnHeadings;
    private Panel _scrollAnimation;
    internal Canvas _popupCanvas;
    private ScrollBar _horizontalScrollBar;
    private ScrollBar _verticalScrollBar;
    private FrameworkElement _horizontalScrollBarContainer;
    private FrameworkElement _verticalScrollBarContainer;
    private FrameworkElement _columnDropPopup;
    private FrameworkElement _freezeColumnsGrip;
    private FrameworkElement _freezeRowsGrip;
    private FrameworkElement _searchBoxWatermark;
    private TextBox _searchBox;
    private ContentPresenter _sliderPopup;
    private CommonPopup _scrollerPopup;
    private CommonPopup _toolTipPopup;
    private GridViewSlider _slider;
    private Rectangle _freezeDragElement;

    // Data and its state.
    private IEnumerable _itemsSourceEnumerable;
    /// <summary>
    /// When set, Search takes its sample item from this view's SourceCollection before trying the
    /// items source.
    /// </summary>
    private ICollectionView _collectionView;
    /// <summary>
    /// The loaded items. DeleteRow removes items from it, in client mode RecordCount follows its
    /// count, and Search samples it when neither a view nor an items source yields a collection.
    /// </summary>
    internal List<object> _itemsList = new List<object>();
    /// <summary>
    /// The columns over which Search builds its conditions, walked from the last to the first.
    /// </summary>
    internal List<GridViewColumn> _displayColumns = new List<GridViewColumn>();
    private List<GridViewGroup> _loadedGroups = new List<GridViewGroup>();
    private List<GridViewGroup> _collapsedGroups = new List<GridViewGroup>();
    private List<GridViewClientGroupIndexEntry> _groupAccessIndex;
    /// <summary>
    /// The head of the condition chain that the last Search put into Filters, or null. It is kept
    /// so that the next Search removes exactly that chain and nothing else.
    /// </summary>
    private GridViewDataCondition _searchCondition;
    private int _currentPageIndex;
    /// <summary>
    /// Starts at -1, outside any valid row or column index.
    /// </summary>
    private int _lastSelectionStartRowIndex = -1;
    private int _lastSelectionStartColumnIndex = -1;
    private double _lastOffset;
    private Point _freezeGrip_mouseDownPoint;
    /// <summary>
    /// System.Threading timers, whose callbacks run on thread-pool threads rather than the UI
    /// thread. Dispose disposes whichever of them exist.
    /// </summary>
    private Timer _scrollTimer;
    private Timer _scrollSlideTimer;

    // What is done or queued.
    internal bool _templateApplied;
    private bool _onApplyTemplateRunOnce;
    internal bool _designTimeDataGenerated;
    private bool _dataLoaded;
    /// <summary>
    /// Refresh sets it before drawing the scrolling rows.
    /// </summary>
    internal bool _normalRowsLayoutDirty;
    private bool _verticalScrollQueued;
    private bool _horizontalScrollBarUpdateQueued;
    private bool _refreshRowsQueued;
    private bool _updateHierarchyScheduled;
    private bool _slidingInProgress;

    public GridView()
    {
      // The control takes its default template from the style keyed by the GridView type.
      this.DefaultStyleKey = typeof(GridView);

      // Only the column collection is given the grid itself; the other collections are made
      // without an owner.
      this.Columns = new GridViewColumnCollection(this);
      this.Groupings = new GridViewGroupingCollection();
      this.Sortings = new GridViewSortingCollection();
      this.Filters = new GridViewDataConditionCollection();
      this.SelectedItems = new GridViewBulkObservableCollection<object>();
      this.SelectedColumns = new GridViewBulkObservableCollection<GridViewColumn>();
      this.ExpandedItems = new GridViewBulkObservableCollection<object>();
      this.FrozenColumns = new GridViewBulkObservableCollection<GridViewColumn>();
      this.FrozenItems = new GridViewBulkObservableCollection<object>();
      // Dispose removes these same two handlers.
      this.FrozenColumns.CollectionChanged += FrozenColumns_CollectionChanged;
      this.FrozenItems.CollectionChanged += FrozenItems_CollectionChanged;

      // PageCount divides RecordCount by this value.
      this.PageSize = 20;
      this.PagerMode = GridViewPagerMode.Dynamic;
      // Client mode counts and shows the rows of ItemsSource without a NeedData handler.
      this.RunningMode = GridViewRunningMode.Client;
      this.ColumnResizingMode = GridViewColumnResizingMode.Normal;
      this.Indent = new GridLength(20);
      this.AutoGenerateColumns = true;
      this.AllowPaging = true;
      this.AllowSorting = true;
      this.AllowGrouping = true;
      this.AllowColumnResizing = true;
      this.AllowColumnReordering = true;
      this.PreExpandGroups = true;
      this.ShowTextOverflowToolTip = true;

      this.Loaded += GridView_Loaded;
      this.SizeChanged += GridView_SizeChanged;
    }

    #region Properties

    public GridViewColumnCollection Columns { get; private set; }

    public GridViewGroupingCollection Groupings { get; private set; }

    public GridViewSortingCollection Sortings { get; private set; }

    public GridViewDataConditionCollection Filters { get; private set; }

    public GridViewBulkObservableCollection<object> SelectedItems { get; private set; }

    public GridViewBulkObservableCollection<GridViewColumn> SelectedColumns { get; private set; }

    /// <summary>
    /// Gets the items of a hierarchy whose children are shown.
    /// </summary>
    public GridViewBulkObservableCollection<object> ExpandedItems { get; private set; }

    /// <summary>
    /// Gets the columns kept in view at the left while the others scroll.
    /// </summary>
    public GridViewBulkObservableCollection<GridViewColumn> FrozenColumns { get; private set; }

    /// <summary>
    /// Gets the items kept in view at the top while the others scroll.
    /// </summary>
    public GridViewBulkObservableCollection<object> FrozenItems { get; private set; }

    /// <summary>
    /// PageCount is computed from it. In client mode DeleteRow resets it to the number of loaded
    /// items.
    /// </summary>
    public int RecordCount { get; set; }

    public int PageSize { get; set; }

    /// <summary>
    /// It is read-only from outside, backed by a field that starts at 0.
    /// </summary>
    public int CurrentPageIndex
    {
      get { return _currentPageIndex; }
    }

    /// <summary>
    /// Gets the number of pages that RecordCount fills, one at least.
    /// </summary>
    public int PageCount
    {
      // This is ceiling division. 45 records at 20 a page give (45 + 19) / 20 = 3, and 40 give 59
      // / 20 = 2. No records, or a page size of zero or less, give 1.
      get { return PageSize > 0 && RecordCount > 0 ? (RecordCount + PageSize - 1) / PageSize : 1; }
    }

    public GridViewPagerMode PagerMode { get; set; }

    public GridViewRunningMode RunningMode { get; set; }

    public GridViewSelectionMode SelectionMode { get; set; }

    public GridViewTextOverflowMode TextOverflowMode { get; set; }

    public GridViewColumnResizingMode ColumnResizingMode { get; set; }

    /// <summary>
    /// Gets or sets the width of one level of grouping or hierarchy.
    /// </summary>
    public GridLength Indent { get; set; }

    public string ItemKeyPath { get; set; }

    public string ParentItemKeyPath { get; set; }

    /// <summary>
    /// Gets or sets the names, comma separated, of the elements a column may be dropped on.
    /// </summary>
    public string ColumnDropTargets { get; set; }

    public string SearchBoxWatermarkText { get; set; }

    public bool AutoGenerateColumns { get; set; }

    public bool AllowPaging { get; set; }

    public bool AllowSorting { get; set; }

    public bool AllowGrouping { get; set; }

    public bool AllowColumnResizing { get; set; }

    public bool AllowColumnReordering { get; set; }

    public bool AllowColumnDragging { get; set; }

    public bool AllowRowDragging { get; set; }

    public bool AllowRowFreezing { get; set; }

    public bool AllowColumnFreezing { get; set; }

    public bool PreExpandGroups { get; set; }

    public bool PreExpandHierarchy { get; set; }

    public bool ShowSelectorCells { get; set; }

    public bool ShowTextOverflowToolTip { get; set; }

    public bool UseVirtualizedScrolling { get; set; }

    public IEnumerable ItemsSource
    {
      get { return (IEnumerable)GetValue(ItemsSourceProperty); }
      set { SetValue(ItemsSourceProperty, value); }
    }

    public int RecordOffset
    {
      get { return (int)GetValue(RecordOffsetProperty); }
      set { SetValue(RecordOffsetProperty, value); }
    }

    public double RowHeight
    {
      get { return (double)GetValue(RowHeightProperty); }
      set { SetValue(RowHeightProperty, value); }
    }

    public DataTemplate RowDetailsTemplate
    {
      get { return (DataTemplate)GetValue(RowDetailsTemplateProperty); }
      set { SetValue(RowDetailsTemplateProperty, value); }
    }

    public GridViewRowDetailsVisibilityMode RowDetailsVisibilityMode
    {
      get { return (GridViewRowDetailsVisibilityMode)GetValue(RowDetailsVisibilityModeProperty); }
      set { SetValue(RowDetailsVisibilityModeProperty, value); }
    }

    public ScrollBarVisibility HorizontalScrollBarVisibility
    {
      get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
      set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
    }

    public ScrollBarVisibility VerticalScrollBarVisibility
    {
      get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
      set { SetValue(VerticalScrollBarVisibilityProperty, value); }
    }

    public Visibility FooterVisibility
    {
      get { return (Visibility)GetValue(FooterVisibilityProperty); }
      set { SetValue(FooterVisibilityProperty, value); }
    }

    public Style CellStyle
    {
      get { return (Style)GetValue(CellStyleProperty); }
      set { SetValue(CellStyleProperty, value); }
    }

    public Style SelectorCellStyle
    {
      get { return (Style)GetValue(SelectorCellStyleProperty); }
      set { SetValue(SelectorCellStyleProperty, value); }
    }

    public Style RowStyle
    {
      get { return (Style)GetValue(RowStyleProperty); }
      set { SetValue(RowStyleProperty, value); }
    }

    public Style GroupStyle
    {
      get { return (Style)GetValue(GroupStyleProperty); }
      set { SetValue(GroupStyleProperty, value); }
    }

    public Style GroupBoxStyle
    {
      get { return (Style)GetValue(GroupBoxStyleProperty); }
      set { SetValue(GroupBoxStyleProperty, value); }
    }

    public Style ColumnHeaderStyle
    {
      get { return (Style)GetValue(ColumnHeaderStyleProperty); }
      set { SetValue(ColumnHeaderStyleProperty, value); }
    }

    public Style ColumnResizeElementStyle
    {
      get { return (Style)GetValue(ColumnResizeElementStyleProperty); }
      set { SetValue(ColumnResizeElementStyleProperty, value); }
    }

    public DataTemplate ColumnDragTemplate
    {
      get { return (DataTemplate)GetValue(ColumnDragTemplateProperty); }
      set { SetValue(ColumnDragTemplateProperty, value); }
    }

    public DataTemplate GroupHeadingTemplate
    {
      get { return (DataTemplate)GetValue(GroupHeadingTemplateProperty); }
      set { SetValue(GroupHeadingTemplateProperty, value); }
    }

    public DataTemplate GroupedHeaderPrefixTemplate
    {
      get { return (DataTemplate)GetValue(GroupedHeaderPrefixTemplateProperty); }
      set { SetValue(GroupedHeaderPrefixTemplateProperty, value); }
    }

    public DataTemplate GroupBoxSeparatorTemplate
    {
      get { return (DataTemplate)GetValue(GroupBoxSeparatorTemplateProperty); }
      set { SetValue(GroupBoxSeparatorTemplateProperty, value); }
    }

    public DataTemplate UnGroupedHeaderTemplate
    {
      get { return (DataTemplate)GetValue(UnGroupedHeaderTemplateProperty); }
      set { SetValue(UnGroupedHeaderTemplateProperty, value); }
    }

    public DataTemplate EmptyHeaderTemplate
    {
      get { return (DataTemplate)GetValue(EmptyHeaderTemplateProperty); }
      set { SetValue(EmptyHeaderTemplateProperty, value); }
    }

    public DataTemplate PagerInfoTemplate
    {
      get { return (DataTemplate)GetValue(PagerInfoTemplateProperty); }
      set { SetValue(PagerInfoTemplateProperty, value); }
    }

    public DataTemplate ScrollerPopupTemplate
    {
      get { return (DataTemplate)GetValue(ScrollerPopupTemplateProperty); }
      set { SetValue(ScrollerPopupTemplateProperty, value); }
    }

    public DataTemplate SliderPopupTemplate
    {
      get { return (DataTemplate)GetValue(SliderPopupTemplateProperty); }
      set { SetValue(SliderPopupTemplateProperty, value); }
    }

    public string Theme
    {
      get { return (string)GetValue(ThemeProperty); }
      set { SetValue(ThemeProperty, value); }
    }

    public ThemeVariant? ThemeVariant
    {
      get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
      set { SetValue(ThemeVariantProperty, value); }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Draws the headings, the frozen and the scrolling rows again from the current columns and
    /// items, with the cells of reused rows laid out anew, then the footer, the pager and the
    /// vertical scroll bar, and raises Rendered.
    /// </summary>
    public void Refresh()
    {
      // Before the template is applied, Refresh draws nothing and does not raise Rendered.
      if (!_templateApplied)
        return;

      // It is set first, so that RenderNormalRows, which runs after the headings and frozen rows,
      // lays out the cells of reused rows again.
      _normalRowsLayoutDirty = true;
      RenderColumnHeadings();
      RenderFrozenRows();
      RenderNormalRows();
      UpdateHeaderInfo();
      UpdateFooterInfo();
      UpdatePager();
      UpdateVerticalScrollbar();
      // Rendered is raised last, once rows, header, footer, pager and scroll bar are all updated.
      if (_rendered != null)
        _rendered(this, EventArgs.Empty);
    }

    /// <summary>
    /// Removes every drawn row and group, so that the next Refresh builds them anew.
    /// </summary>
    public void Clear()
    {
      // Panels that are not set are skipped. Only the row panels are emptied; items, columns and
      // group lists stay as they are.
      foreach (Panel panel in new Panel[] { _rows, _frozenRowsContainer, _frozenColumnsContainer, _frozenRowsFrozenColumnsContainer })
      {
        if (panel != null)
          panel.Children.Clear();
      }
    }

    /// <summary>
    /// Groups the items by the column, after the groupings already made.
    /// </summary>
    public void GroupBy(GridViewColumn oColumn, SortDirection oDirection)
    {
      // The grouping is appended, so it nests inside the groupings already present before
      // ReactToGroupingChange acts on the set.
      Groupings.Add(new GridViewGrouping(oColumn, oDirection));
      ReactToGroupingChange();
    }

    /// <summary>
    /// Shows only the items that hold the text in one of the shown columns that is a property of
    /// the items; an empty text shows all of them again. The filters set otherwise stay.
    /// </summary>
    public void Search(string sText)
    {
      // Only the grid's own previous search chain is taken out, so filters added by other means
      // stay in Filters.
      if (_searchCondition != null)
        Filters.Remove(_searchCondition);
      _searchCondition = null;

      if (!string.IsNullOrEmpty(sText))
      {
        object oSample = null;
        // Only the first item is taken, as a sample whose type decides which columns can be
        // searched. The view's source is tried first, then the items source, then the loaded list.
        // An empty source leaves the sample null.
        foreach (object item in (_collectionView != null ? _collectionView.SourceCollection : _itemsSourceEnumerable) ?? _itemsList)
        {
          oSample = item;
          break;
        }
        // The columns are walked backwards, so each new condition takes the chain built so far as
        // its compound part, and the finished chain starts at the first column. Columns A, B, C
        // give A OR B OR C, headed by A.
        for (int i = _displayColumns.Count - 1; i >= 0; i--)
        {
          // A condition is read through the item's property of the column's name.
          if (oSample == null || oSample.GetType().GetProperty(_displayColumns[i].ColumnName) == null)
            continue;
          GridViewCompoundDataCondition oCondition = new GridViewCompoundDataCondition(_displayColumns[i].ColumnName, sText, GridViewDataConditionOperand.Contains);
          oCondition.CompoundCondition = _searchCondition;
          oCondition.CompoundOperator = GridViewDataConditionLogicalOperator.Or;
          _searchCondition = oCondition;
        }
        if (_searchCondition != null)
          Filters.Add(_searchCondition);
      }

      // This runs on every call, so an empty text still re-applies the filters that remain.
      ReactToFilterChange(false);
    }

    /// <summary>
    /// The drawn row that shows the item, or null when it is not drawn.
    /// </summary>
    internal GridViewRow GetRow(object dataItem)
    {
      // The first match in panel order, so a scrolling row comes before a frozen one.
      List<GridViewRow> rows = GetRows(dataItem);
      return rows.Count > 0 ? rows[0] : null;
    }

    /// <summary>
    /// The drawn rows that show the item: in the scrolling and the frozen rows, inside their
    /// groups, and the frozen-columns half of each.
    /// </summary>
    internal List<GridViewRow> GetRows(object dataItem)
    {
      List<GridViewRow> rows = new List<GridViewRow>();
      // The panel order sets the result order: scrolling rows, frozen rows, frozen columns, then
      // the corner where frozen rows and frozen columns meet.
      foreach (Panel panel in new Panel[] { _rows, _frozenRowsContainer, _frozenColumnsContainer, _frozenRowsFrozenColumnsContainer })
        AddRows(panel, dataItem, rows);
      return rows;
    }

    private void AddRows(Panel panel, object dataItem, List<GridViewRow> rows)
    {
      if (panel == null)
        return;
      foreach (UIElement child in panel.Children)
      {
        GridViewRow oRow = child as GridViewRow;
        // Hidden rows are skipped. Items are matched with Equals, so distinct items that compare
        // equal all match. A group is searched through its own rows panel, recursively, to any
        // depth.
        if (oRow != null && oRow.Visibility == Visibility.Visible && Equals(oRow.DataItem, dataItem))
          rows.Add(oRow);
        else if (child is GridViewGroup)
          AddRows(((GridViewGroup)child)._rows, dataItem, rows);
      }
    }

    /// <summary>
    /// The cell that holds the element, or null when it lies in none.
    /// </summary>
    internal GridViewCell GetOwningCell(DependencyObject oElement)
    {
      // The climb starts at the element itself, so a cell passed in returns itself. Reaching the
      // root without finding a cell gives null.
      while (oElement != null && !(oElement is GridViewCell))
        oElement = VisualTreeHelper.GetParent(oElement);
      return oElement as GridViewCell;
    }

    private void AddRow(object dataItem)
    {
      // An added item gets a row only if it passes the filters in force.
      if (AreFiltersPassedByObject(dataItem))
        LoadRow(dataItem, null);
    }

    private void DeleteRow(object dataItem)
    {
      // List.Remove drops only the first equal item and does nothing when the item is absent. The
      // item also leaves the selection.
      _itemsList.Remove(dataItem);
      SelectedItems.Remove(dataItem);
      // In other running modes RecordCount is left as it was set.
      if (RunningMode == GridViewRunningMode.Client)
        RecordCount = _itemsList.Count;
    }

    /// <summary>
    /// The element drawn through the transform, as Silverlight's
    /// new WriteableBitmap(element, transform) gives it.
    /// </summary>
    internal static WriteableBitmap RenderSnapshot(FrameworkElement oElement, Transform oTransform)
    {
      // The size of the element's box after the transform. A 100×40 element scaled by 0.5 gives
      // 50×20.
      Rect oBounds = oTransform.TransformBounds(new Rect(0, 0, oElement.ActualWidth, oElement.ActualHeight));
      // Each side is rounded up and held at 1 pixel or more, since RenderTargetBitmap does not
      // accept a zero size. At 96 DPI one pixel is one device-independent unit.
      RenderTargetBitmap oBitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(oBounds.Width)), Math.Max(1, (int)Math.Ceiling(oBounds.Height)), 96, 96, PixelFormats.Pbgra32);
      DrawingVisual oVisual = new DrawingVisual();
      // The element is painted through a VisualBrush onto a rectangle of its own size, under the
      // transform. The context must be closed, at the end of the using block, before Render draws
      // the visual.
      using (DrawingContext oContext = oVisual.RenderOpen())
      {
        oContext.PushTransform(oTransform);
        oContext.DrawRectangle(new VisualBrush(oElement), null, new Rect(0, 0, oElement.ActualWidth, oElement.ActualHeight));
      }
      oBitmap.Render(oVisual);
      return new WriteableBitmap(oBitmap);
    }

    public void Dispose()
    {
      // Removes the two subscriptions made in the constructor.
      this.FrozenColumns.CollectionChanged -= FrozenColumns_CollectionChanged;
      this.FrozenItems.CollectionChanged -= FrozenItems_CollectionChanged;
      // The items source is unsubscribed only when it raises collection-change notifications.
      if (_itemsSourceEnumerable is System.Collections.Specialized.INotifyCollectionChanged)
        (_itemsSourceEnumerable as System.Collections.Specialized.INotifyCollectionChanged).CollectionChanged -= OnItemsSourceCollectionChanged;
      if (_scrollTimer != null)
        _scrollTimer.Dispose();
      if (_scrollSlideTimer != null)
        _scrollSlideTimer.Dispose();
      // Rows are cleared last; data, columns and settings are kept.
      Clear();
    }

    #endregion
  }
}
