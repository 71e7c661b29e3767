/*
 * Keeps the grid's template-built chrome in step with its state: it rebuilds the header panel from
 * the current groupings, the visible-column list, the footer position info and pager controls, and
 * the scroll-position popup. Each Update method looks up a named part with GetTemplateChild and
 * does nothing when that part is absent, so it is only effective once the control template has
 * been applied. A palette change sets AccentBrush from the effective palette, then clears and
 * refreshes the grid. The explicit IGridViewRenderer members expose the heading and row panels and
 * render scaled bitmap snapshots of them through RenderSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using ComponentArt.Silverlight.DataVisualization;
using System.Windows.Automation.Peers;
using System.Windows.Threading;


namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public partial class GridView : Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer
    {
        #region UIElement properties
        internal void UpdateHeaderInfo()
        {
            Panel headerContainer = (Panel)GetTemplateChild("GridViewHeader");

            if (headerContainer != null)
            {
                // Emptied first so that repeated calls replace the header instead of appending a
                // second copy of every group box.
                headerContainer.Children.Clear();

                if (Groupings.Count > 0)
                {
                    // LoadContent builds a fresh element tree on each call; the "as" cast skips a
                    // template whose root is not a FrameworkElement rather than throwing.
                    if (GroupedHeaderPrefixTemplate != null)
                    {
                        FrameworkElement prefix = GroupedHeaderPrefixTemplate.LoadContent() as FrameworkElement;

                        if (prefix != null)
                        {
                            headerContainer.Children.Add(prefix);
                        }
                    }
                    // The flag starts false and turns true after the first box, so separators go
                    // only between boxes: three groupings give prefix, box, separator, box,
                    // separator, box.
                    bool first = false;
                    foreach (GridViewGrouping grouping in Groupings)
                    {
                        if (first && GroupBoxSeparatorTemplate != null)
                        {
                            FrameworkElement groupSeparator = GroupBoxSeparatorTemplate.LoadContent() as FrameworkElement;

                            if (groupSeparator != null)
                            {
                                headerContainer.Children.Add(groupSeparator);
                            }
                        }

                        // Each box is bound to its grouping's column and shows that grouping's
                        // sort direction, in the order of the Groupings collection.
                        GridViewGroupBox groupBox = new GridViewGroupBox(grouping.Column);
                        groupBox.DataContext = grouping.Column;
                        groupBox.Direction = grouping.Direction;

                        headerContainer.Children.Add(groupBox);
                        first = true;
                    }
                }
                else
                {
                    // With no groupings, AllowGrouping picks the ungrouped template; if grouping
                    // is allowed but that template is null, the header stays empty and
                    // EmptyHeaderTemplate is not used as a fallback.
                    if (AllowGrouping)
                    {
                        if (UnGroupedHeaderTemplate != null)
                        {
                            FrameworkElement header = UnGroupedHeaderTemplate.LoadContent() as FrameworkElement;

                            if (header != null)
                            {
                                headerContainer.Children.Add(header);
                            }
                        }
                    }
                    else if (EmptyHeaderTemplate != null)
                    {
                        FrameworkElement emptyHeader = EmptyHeaderTemplate.LoadContent() as FrameworkElement;
                        if (emptyHeader != null)
                        {
                            headerContainer.Children.Add(emptyHeader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds _displayColumns in the order of Columns, keeping only columns whose Visibility
        /// is Visible, so Collapsed columns drop out of the displayed set.
        /// </summary>
        internal void UpdateDisplayColumns()
        {
            _displayColumns.Clear();

            foreach (GridViewColumn column in Columns)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    _displayColumns.Add(column);
                }
            }
        }

        internal void UpdateFooterInfo()
        {
            // A collapsed footer skips both the info content and the slider sync.
            if (FooterVisibility == Visibility.Collapsed)
                return;

            ContentPresenter footerInfo = GetTemplateChild("FooterInfo") as ContentPresenter;

            if (footerInfo != null && PagerInfoTemplate != null)
            {
                // A template already assigned to the presenter is kept; PagerInfoTemplate is only
                // a default.
                if (footerInfo.ContentTemplate == null)
                {
                    footerInfo.ContentTemplate = PagerInfoTemplate;
                }

                // A new context object is assigned on every call so the template's bindings pick
                // up the current position.
                footerInfo.Content = new GridViewPositionDataContext(this);
            }

            if (_slider != null)
            {
                // The value is written only when it differs from the current page index.
                if (_slider.Value != CurrentPageIndex)
                {
                    _slider.Value = CurrentPageIndex;
                }

                // Page indexes start at zero, so five pages give a slider range ending at 4.
                _slider.Maximum = PageCount - 1;
            }
        }

        /// <summary>
        /// Visibility table by mode: Dynamic shows every button and the slider, ButtonsOnly shows
        /// all four buttons without the slider, SliderOnly shows only the slider, None hides
        /// everything; any other mode shows only Previous and Next.
        /// </summary>
        private void UpdatePager()
        {
            Button firstButton = GetTemplateChild("FirstButton") as Button;

            if (firstButton != null)
            {
                firstButton.Visibility = (PagerMode == GridViewPagerMode.Dynamic || PagerMode == GridViewPagerMode.ButtonsOnly) ? Visibility.Visible : Visibility.Collapsed;
            }

            Button prevButton = GetTemplateChild("PreviousButton") as Button;

            if (prevButton != null)
            {
                prevButton.Visibility = (PagerMode == GridViewPagerMode.SliderOnly || PagerMode == GridViewPagerMode.None) ? Visibility.Collapsed : Visibility.Visible;
            }

            Button nextButton = GetTemplateChild("NextButton") as Button;

            if (nextButton != null)
            {
                nextButton.Visibility = (PagerMode == GridViewPagerMode.SliderOnly || PagerMode == GridViewPagerMode.None) ? Visibility.Collapsed : Visibility.Visible;
            }

            Button lastButton = GetTemplateChild("LastButton") as Button;

            if (lastButton != null)
            {
                lastButton.Visibility = (PagerMode == GridViewPagerMode.Dynamic || PagerMode == GridViewPagerMode.ButtonsOnly) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_slider != null)
            {
                _slider.Visibility = (PagerMode == GridViewPagerMode.SliderOnly || PagerMode == GridViewPagerMode.Dynamic) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fills the popup shown while scrolling with position info, plus the data item at the
        /// given offset when _itemsList holds that many items.
        /// </summary>
        internal void UpdateScrollerPopup(int offset)
        {
            if (ScrollerPopupTemplate != null && _scrollerPopup != null)
            {
                GridViewPositionDataContext context = new GridViewPositionDataContext(this);
                // If the offset is at or past the end of _itemsList, DataItem is left unset and
                // the popup shows only the position data.
                if (_itemsList.Count > offset)
                {
                    context.DataItem = _itemsList[offset];
                }
                // This is a direct cast, so a template whose root is not a FrameworkElement throws
                // here instead of being skipped as in the header code.
                FrameworkElement popup = (FrameworkElement)ScrollerPopupTemplate.LoadContent();
                popup.DataContext = context;
                _scrollerPopup.Child = popup;
                // Forces a layout pass so DesiredSize is measured before it is used to size the
                // popup.
                popup.UpdateLayout();
                _scrollerPopup.Width = popup.DesiredSize.Width;
                _scrollerPopup.VerticalOffset = 20;
                // Places the popup to the left of its anchor with a 20-pixel gap: a popup 120 wide
                // gets a horizontal offset of -140, and it sits 20 pixels lower.
                _scrollerPopup.HorizontalOffset = -_scrollerPopup.Width - 20;
            }
        }
        #endregion

        #region AccentBrush

        /// <summary>
        /// A Brush that applies to various visual elements based on the selected visual theme.
        /// </summary>
        public Brush AccentBrush
        {
            get { return (Brush)GetValue(AccentBrushProperty); }
            set { SetValue(AccentBrushProperty, value); }
        }

        static void OnAccentBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Dependency-property callback that casts the sender and forwards the old and new
            // brushes to the instance handler.
            GridView target = (GridView)o;
            target.OnAccentBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        void OnAccentBrushChanged(Brush oldValue, Brush newValue)
        {
        }
        #endregion

        #region Palettizable Members
        /// <summary>
        /// Gets or sets a <see cref="ComponentArt.Silverlight.DataVisualization.Palette" /> object, which defines
        /// the visual appearance of the grid view.
        /// </summary>
        /// <returns>Returns a value of type Palette.</returns>
        public Palette EffectivePalette
        {
            // The "as" cast returns null instead of throwing when the stored value is not a
            // Palette.
            get { return GetValue(EffectivePaletteProperty) as Palette; }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="ComponentArt.Silverlight.DataVisualization.Palette" /> object, which defines
        /// the visual appearance of the grid view.
        /// </summary>
        /// <returns>Returns a value of type Palette.</returns>
        public Palette Palette
        {
            get { return GetValue(PaletteProperty) as Palette; }
            set { SetValue(PaletteProperty, value); }
        }
                
        static void OnEffectivePalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridView gridView = d as GridView;
            
            // Only acts when the new effective palette has at least one GridViewAccent color, so a
            // null or accent-less palette leaves the previous AccentBrush in place.
            if ((gridView != null) && gridView.EffectivePalette != null && gridView.EffectivePalette.GridViewAccent.Count > 0)
            {
                // The first accent color becomes the accent brush, and the grid is then cleared
                // and refreshed so rebuilt elements pick up the new brush.
                gridView.AccentBrush = new SolidColorBrush(gridView.EffectivePalette.GridViewAccent[0]);
                gridView.Clear();
                gridView.Refresh();
            }
        }

        static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IPalettizable element = d as IPalettizable;

            if (element != null)
            {
                // Setting Palette does not touch visuals directly; working out EffectivePalette is
                // left to Palette.UpdateEffectivePalette.
                Palette.UpdateEffectivePalette(element);
            }
        }
        #endregion

        #region Rendering support
        /// <summary>
        /// Renders one bitmap for each GridViewRow child of _rows that has at least one cell, in
        /// child order; scale 2 doubles both dimensions.
        /// </summary>
        List<WriteableBitmap> IGridViewRenderer.GetRows(double scale)
        {
            List<WriteableBitmap> result = new List<WriteableBitmap>();

            for (int i=0; i<_rows.Children.Count; i++)
            {
                GridViewRow row = _rows.Children[i] as GridViewRow;
                // Children that are not rows, or are rows with no cells, are skipped, so an index
                // in the result need not match the same index in _rows.Children.
                if (row != null && row.Cells.Count > 0)
                {
                    result.Add(GridView.RenderSnapshot(row,
                        new ScaleTransform()
                        {
                            ScaleX = scale,
                            ScaleY = scale
                        }));
                }   
            }
            return result;
        }

        BitmapSource IGridViewRenderer.GetBackgroundSnapshot()
        {
            // The parameterless overloads render at scale 1, which is natural size.
            return ((IGridViewRenderer)this).GetBackgroundSnapshot(1);
        }

        BitmapSource IGridViewRenderer.GetBackgroundSnapshot(double scale)
        {
            // The background snapshot renders the whole control, so it includes the headings and
            // rows as well as the chrome around them.
            return GridView.RenderSnapshot(this,
                        new ScaleTransform()
                        {
                            ScaleX = scale,
                            ScaleY = scale
                        });
        }

        FrameworkElement IGridViewRenderer.GetHeadingsElement()
        {
            // Returns the live headings element, not a rendered copy, so callers see its current
            // state.
            return _columnHeadings;
        }

        BitmapSource IGridViewRenderer.GetHeadingsSnapshot()
        {
            return ((IGridViewRenderer)this).GetHeadingsSnapshot(1);
        }

        BitmapSource IGridViewRenderer.GetHeadingsSnapshot(double scale)
        {
            // Null is returned when the headings element has not been created.
            if (_columnHeadings == null)
                return null;

            return GridView.RenderSnapshot(_columnHeadings,
                        new ScaleTransform()
                        {
                            ScaleX = scale,
                            ScaleY = scale
                        });
        }

        FrameworkElement IGridViewRenderer.GetDataElement()
        {
            // Returns the live rows panel, the same element whose children GetRows renders.
            return _rows;
        }

        BitmapSource IGridViewRenderer.GetDataSnapshot()
        {
            return ((IGridViewRenderer)this).GetDataSnapshot(1);
        }

        BitmapSource IGridViewRenderer.GetDataSnapshot(double scale)
        {
            // Null is returned when the rows panel does not exist yet, instead of attempting a
            // render.
            if (_rows == null)
                return null;

            return GridView.RenderSnapshot(_rows,
                        new ScaleTransform()
                        {
                            ScaleX = scale,
                            ScaleY = scale
                        });
        }
        #endregion

        #region ColumnAutoGenerated event

        /// <summary>
        /// Raised before a column is automatically generated from the bound data.
        /// </summary>
        public event EventHandler<GridViewColumnAutoGeneratedCancelEventArgs> BeforeColumnAutoGenerated;

        #endregion

        #region GroupingChanged event

        /// <summary>
        /// Raised before the grouping is changed.
        /// </summary>
        public event EventHandler<GridViewGroupingChangedCancelEventArgs> BeforeGroupingChanged;

        #endregion

        #region SortingChanged event

        /// <summary>
        /// Raised when sorting is modified, before it is applied.
        /// </summary>
        public event EventHandler<GridViewSortingChangedCancelEventArgs> BeforeSortingChanged;

        #endregion

        #region CellClicked event

        /// <summary>
        /// Raised when a cell is clicked.
        /// </summary>
        public event System.EventHandler<GridViewCellEventArgs> CellClicked;

        #endregion

        #region ColumnDropped event

        /// <summary>
        /// Raised when a column is dropped in relation to a target column.
        /// </summary>
        public event System.EventHandler<GridViewColumnDropEventArgs> ColumnDroppedOnTarget;

        #endregion

        #region ColumnResized event
        /// <summary>
        /// Raised when a column is resized.
        /// </summary>
        public event System.EventHandler<GridViewColumnEventArgs> ColumnResized;

        #endregion

        #region ColumnReordered event
        /// <summary>
        /// Raised when a column is reordered in the grid.
        /// </summary>
        public event System.EventHandler<GridViewColumnEventArgs> ColumnReordered;

        #endregion

        #region FilterChanged event

        /// <summary>
        /// Raised when the filter expression applied to the grid view has changed.
        /// </summary>
        public event System.EventHandler<GridViewFilterChangedEventArgs> FilterChanged;

        #endregion

        #region GroupCollapsed event

        /// <summary>
        /// Raised when a group (or branch) is collapsed in the grid.
        /// </summary>
        public event System.EventHandler<GridViewGroupEventArgs> GroupCollapsed;

        #endregion

        #region GroupExpanded event

        /// <summary>
        /// Raised when a group (or branch) is expanded in the grid.
        /// </summary>
        public event System.EventHandler<GridViewGroupEventArgs> GroupExpanded;

        #endregion

        #region GroupLoaded event
        /// <summary>
        /// Raised when items are loaded under a group.
        /// </summary>
        public event System.EventHandler<GridViewGroupEventArgs> GroupLoaded;

        #endregion

        #region GroupingChanged event
        /// <summary>
        /// Raised when grouping is applied.
        /// </summary>
        public event System.EventHandler<GridViewGroupingChangedEventArgs> GroupingChanged;

        #endregion

        #region HierarchyArranged event

        /// <summary>
        /// Raised when the hierarchy has been arranged.
        /// </summary>
        public event System.EventHandler<System.EventArgs> HierarchyArranged;

        #endregion

        #region NeedData event

        /// <summary>
        /// Raised when the layout changes and new data is required.
        /// </summary>
        public event System.EventHandler<GridViewNeedDataCancelEventArgs> NeedData;

        #endregion

        #region NeedGroups event
        /// <summary>
        /// Raised when another level of groups is required when dynamic grouping is in effect.
        /// </summary>
        public event System.EventHandler<GridViewNeedGroupsCancelEventArgs> NeedGroups;

        #endregion

        #region PageIndexChanged event

        /// <summary>
        /// Raised when the current page is changed.
        /// </summary>
        public event System.EventHandler<GridViewPageIndexChangedEventArgs> PageIndexChanged;

        #endregion
    }
}
