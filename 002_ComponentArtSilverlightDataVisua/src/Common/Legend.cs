/*
 * Draws a legend as a grid of items, each a horizontal stack holding a symbol and a description
 * that the item builds for itself. Any layout property change, any swap of the item collection and
 * any change inside it call Render. Render does nothing until OnApplyTemplate has run, and after
 * that it rebuilds the template's grid from scratch. The control starts at zero opacity and
 * becomes visible when Render lays out at least one item; on its first load it asks Theming to
 * update its theme. The internal Raise methods republish mouse activity as the legend's own
 * events, carrying LegendItemEventArgs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Makes children written inside the legend's XAML element go into the LegendItems collection.
    /// </summary>
    [System.Windows.Markup.ContentProperty("LegendItems")]
    public class Legend : Control, IThemable
    {
        #region DependencyProperties

        /// <summary>
        /// Each property registered here uses a change callback that only calls Render, so changing
        /// any of them rebuilds the grid. Render itself never reads CornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Legend), new PropertyMetadata(new CornerRadius(5), new PropertyChangedCallback(OnCornerRadiusChanged)));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(LegendItemOrientation), typeof(Legend), new PropertyMetadata(LegendItemOrientation.Vertical, new PropertyChangedCallback(OnOrientationChanged)));
        /// <summary>
        /// NumberOfColumns fixes the column count when Orientation is Vertical, and NumberOfRows
        /// fixes the row count otherwise; Render computes the other dimension from the item count.
        /// </summary>
        public static readonly DependencyProperty NumberOfColumnsProperty = DependencyProperty.Register("NumberOfColumns", typeof(int), typeof(Legend), new PropertyMetadata(1, new PropertyChangedCallback(OnNumberOfColumnsChanged)));
        public static readonly DependencyProperty NumberOfRowsProperty = DependencyProperty.Register("NumberOfRows", typeof(int), typeof(Legend), new PropertyMetadata(1, new PropertyChangedCallback(OnNumberOfRowsChanged)));
        public static readonly DependencyProperty ItemDescriptionTemplateProperty = DependencyProperty.Register("ItemDescriptionTemplate", typeof(DataTemplate), typeof(Legend), new PropertyMetadata(new PropertyChangedCallback(OnItemDescriptionTemplateChanged)));
        /// <summary>
        /// There is no default here, so the value is null until the constructor assigns a
        /// collection; a null collection makes Render clear the grid and stop.
        /// </summary>
        public static readonly DependencyProperty LegendItemsProperty = DependencyProperty.Register("LegendItems", typeof(LegendItemCollection), typeof(Legend), new PropertyMetadata(new PropertyChangedCallback(OnLegendItemsChanged)));
        /// <summary>
        /// Each item's margin; Render adds InterColumnGap to the right side for items left of the
        /// last configured column.
        /// </summary>
        public static readonly DependencyProperty ItemMarginProperty = DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(Legend), new PropertyMetadata(new Thickness(2, 2, 2, 2), new PropertyChangedCallback(OnItemMarginChanged)));
        public static readonly DependencyProperty LegendItemSymbolPositionProperty = DependencyProperty.Register("LegendItemSymbolPosition", typeof(LegendItemSymbolPosition), typeof(Legend), new PropertyMetadata(LegendItemSymbolPosition.Left, new PropertyChangedCallback(OnLegendItemSymbolPositionChanged)));
        public static readonly DependencyProperty ItemSymbolCornerRadiusProperty = DependencyProperty.Register("ItemSymbolCornerRadius", typeof(CornerRadius), typeof(Legend), new PropertyMetadata(new CornerRadius(2), new PropertyChangedCallback(OnItemSymbolCornerRadiusChanged)));
        public static readonly DependencyProperty ItemSymbolBorderBrushProperty = DependencyProperty.Register("ItemSymbolBorderBrush", typeof(Brush), typeof(Legend), new PropertyMetadata(new PropertyChangedCallback(OnItemSymbolBorderBrushChanged)));
        public static readonly DependencyProperty ItemSymbolBorderThicknessProperty = DependencyProperty.Register("ItemSymbolBorderThickness", typeof(Thickness), typeof(Legend), new PropertyMetadata(new Thickness(1, 1, 2, 2), new PropertyChangedCallback(OnItemSymbolBorderThicknessChanged)));
        public static readonly DependencyProperty ItemSymbolSizeProperty = DependencyProperty.Register("ItemSymbolSize", typeof(Size), typeof(Legend), new PropertyMetadata(new Size(10, 10), new PropertyChangedCallback(OnItemSymbolSizeChanged)));
        /// <summary>
        /// Render uses this only when it is set as a local value; otherwise the marker is derived
        /// from ItemSymbolSize.
        /// </summary>
        public static readonly DependencyProperty ItemSymbolMarkerSizeProperty = DependencyProperty.Register("ItemSymbolMarkerSize", typeof(Size), typeof(Legend), new PropertyMetadata(new Size(7, 7), new PropertyChangedCallback(OnItemSymbolMarkerSizeChanged)));
        /// <summary>
        /// The default is written as 5.0 because the registered type is double; an int default
        /// would not match that type and registration would throw.
        /// </summary>
        public static readonly DependencyProperty InterColumnGapProperty = DependencyProperty.Register("InterColumnGap", typeof(double), typeof(Legend), new PropertyMetadata(5.0, new PropertyChangedCallback(OnInterColumnGapChanged)));

        /// <summary>
        /// Half-transparent black, handed to items for symbol borders whenever
        /// ItemSymbolBorderBrush has no local value; see ActualItemSymbolBorderBrush.
        /// </summary>
        private Brush defaultItemSymbolBorderBrush = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));


        #endregion DependencyProperties

        #region Events

        /// <summary>
        /// These events are raised only through the internal Raise methods below, and always with
        /// the legend as sender.
        /// </summary>
        public event EventHandler<LegendItemEventArgs> MouseEnterLegendItem;
        public event EventHandler<LegendItemEventArgs> MouseLeaveLegendItem;
        public event EventHandler<LegendItemEventArgs> MouseLeftButtonDownOnLegendItem;
        public event EventHandler<LegendItemEventArgs> MouseLeftButtonUpOnLegendItem;

        #endregion Events

        #region Properties

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Callbacks like this one cast and re-render. Render returns at once until the template is
        /// applied, so properties set in XAML before then cost no layout work.
        /// </summary>
        private static void OnCornerRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public LegendItemOrientation Orientation
        {
            get
            {
                return (LegendItemOrientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        private static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public int NumberOfColumns
        {
            get
            {
                return (int)GetValue(NumberOfColumnsProperty);
            }
            set
            {
                SetValue(NumberOfColumnsProperty, value);
            }
        }


        private static void OnNumberOfColumnsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }



        public int NumberOfRows
        {
            get
            {
                return (int)GetValue(NumberOfRowsProperty);
            }
            set
            {
                SetValue(NumberOfRowsProperty, value);
            }
        }

        private static void OnNumberOfRowsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public DataTemplate ItemDescriptionTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemDescriptionTemplateProperty);
            }
            set
            {
                SetValue(ItemDescriptionTemplateProperty, value);
            }
        }

        private static void OnItemDescriptionTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public LegendItemCollection LegendItems
        {
            get
            {
                return (LegendItemCollection)GetValue(LegendItemsProperty);
            }
            set
            {
                SetValue(LegendItemsProperty, value);
            }
        }

        /// <summary>
        /// Moves the change subscription from the old collection to the new one. Edits to a
        /// replaced collection then stop re-rendering this legend, and edits to the new one start
        /// doing so.
        /// </summary>
        private static void OnLegendItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            LegendItemCollection oldItems = e.OldValue as LegendItemCollection;
            if (oldItems != null)
                oldItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(l.LegendItems_CollectionChanged);
            LegendItemCollection newItems = e.NewValue as LegendItemCollection;
            if (newItems != null)
            {
                // Removing before adding leaves exactly one subscription even if this handler is
                // already attached, so one change in the collection never triggers Render twice.
                newItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(l.LegendItems_CollectionChanged);
                newItems.CollectionChanged += new NotifyCollectionChangedEventHandler(l.LegendItems_CollectionChanged);
            }
            // Replacing the collection re-renders even if neither collection raises an event.
            l.Render();
        }

        public Thickness ItemMargin
        {
            get
            {
                return (Thickness)GetValue(ItemMarginProperty);
            }
            set
            {
                SetValue(ItemMarginProperty, value);
            }
        }

        private static void OnItemMarginChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public LegendItemSymbolPosition LegendItemSymbolPosition
        {
            get
            {
                return (LegendItemSymbolPosition)GetValue(LegendItemSymbolPositionProperty);
            }
            set
            {
                SetValue(LegendItemSymbolPositionProperty, value);
            }
        }

        private static void OnLegendItemSymbolPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public CornerRadius ItemSymbolCornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(ItemSymbolCornerRadiusProperty);
            }
            set
            {
                SetValue(ItemSymbolCornerRadiusProperty, value);
            }
        }

        private static void OnItemSymbolCornerRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public Brush ItemSymbolBorderBrush
        {
            get
            {
                return (Brush)GetValue(ItemSymbolBorderBrushProperty);
            }
            set
            {
                SetValue(ItemSymbolBorderBrushProperty, value);
            }
        }

        private static void OnItemSymbolBorderBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public Thickness ItemSymbolBorderThickness
        {
            get
            {
                return (Thickness)GetValue(ItemSymbolBorderThicknessProperty);
            }
            set
            {
                SetValue(ItemSymbolBorderThicknessProperty, value);
            }
        }

        private static void OnItemSymbolBorderThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public Size ItemSymbolSize
        {
            get
            {
                return (Size)GetValue(ItemSymbolSizeProperty);
            }
            set
            {
                SetValue(ItemSymbolSizeProperty, value);
            }
        }

        private static void OnItemSymbolSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public Size ItemSymbolMarkerSize
        {
            get
            {
                return (Size)GetValue(ItemSymbolMarkerSizeProperty);
            }
            set
            {
                SetValue(ItemSymbolMarkerSizeProperty, value);
            }
        }

        private static void OnItemSymbolMarkerSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        public double InterColumnGap
        {
            get
            {
                return (double)GetValue(InterColumnGapProperty);
            }
            set
            {
                SetValue(InterColumnGapProperty, value);
            }
        }

        private static void OnInterColumnGapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Legend l = (Legend)o;
            l.Render();
        }

        #endregion Properties

        public Legend()
        {
            // The control takes its default style keyed on Legend; that style's template has to
            // supply the LegendGrid part, or Render draws nothing.
            DefaultStyleKey = typeof(Legend);
            // Each instance gets its own collection; the property's metadata has no default, and a
            // shared default instance would be shared by every legend.
            // OnLegendItemsChanged hooks this collection and any collection assigned later.
            LegendItems = new LegendItemCollection();

            this.Loaded += new RoutedEventHandler(Legend_Loaded);

            this.Opacity = 0; // since we are waiting for currentTheme to be set to set the Opacity to 1
        }

        void Legend_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself first, so later Loaded events (for example after the
            // legend is removed from the tree and added back) do not call UpdateTheme again from
            // here.
            this.Loaded -= new RoutedEventHandler(Legend_Loaded);
            Theming.UpdateTheme(this);
        }

        #region Rendering

        /// <summary>
        /// Any add, remove, replace or reset in LegendItems triggers a full rebuild rather than an
        /// update of the affected item only.
        /// </summary>
        void LegendItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Render();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Setting the flag before calling Render lets Render pass its first guard; all
            // property values set before this point are laid out here in one pass.
            _templateApplied = true;
            Render();
        }

        bool _templateApplied = false;

        internal void Render()
        {
            // Every property callback and collection change ends up here, often before the
            // template exists, so rendering waits for OnApplyTemplate. An empty or null item list
            // removes the previous children and grid definitions and then returns, leaving the
            // opacity as it was.
            if (!_templateApplied)
                return;
            // The template must contain a Grid named LegendGrid; without it Render returns and
            // changes nothing.
            Grid root = this.GetTemplateChild("LegendGrid") as Grid;
            if (root == null)
                return;

            // Remove old renderings
            root.Children.Clear();
            // The definitions are recreated on every call because the row and column counts depend
            // on the current items and properties.
            root.RowDefinitions.Clear();
            root.ColumnDefinitions.Clear();
            if (LegendItems == null || LegendItems.Count == 0)
                return;

            // This lifts the zero opacity set in the constructor; Render never sets it back to
            // zero.
            this.Opacity = 1;

            // Arrange grid
            if (Orientation == LegendItemOrientation.Vertical)
            {
                // Create a column for every grid column requested
                for (int i = 0; i < NumberOfColumns; i++)
                {
                    ColumnDefinition def = new ColumnDefinition();
                    def.Width = GridLength.Auto;
                    root.ColumnDefinitions.Add(def);
                }

                // Create as many rows as the items need.
                int actualRows = (int)Math.Ceiling(LegendItems.Count / (double)NumberOfColumns);
                // Worked example: 7 items and NumberOfColumns 3 give Ceiling(7 / 3.0) = 3 rows.
                // The double division keeps the remainder, so the partly filled last row is
                // counted.
                for (int i = 0; i < actualRows; i++)
                {
                    RowDefinition def = new RowDefinition();
                    def.Height = GridLength.Auto;
                    root.RowDefinitions.Add(def);
                }
            }
            else
            {
                // Create a row for every grid row requested
                for (int i = 0; i < NumberOfRows; i++)
                {
                    RowDefinition def = new RowDefinition();
                    def.Height = GridLength.Auto;
                    root.RowDefinitions.Add(def);
                }

                // Create as many columns as the items need.
                int actualColumns = (int)Math.Ceiling(LegendItems.Count / (double)NumberOfRows);
                // Worked example: 5 items and NumberOfRows 2 give Ceiling(2.5) = 3 columns, and
                // the last column holds one item.
                for (int i = 0; i < actualColumns; i++)
                {
                    ColumnDefinition def = new ColumnDefinition();
                    def.Width = GridLength.Auto;
                    root.ColumnDefinitions.Add(def);
                }
            }

            // row and column give the cell for the next item. They advance after each item in the
            // order the orientation sets, which matches the definitions created above.
            int row = 0;
            int column = 0;
            foreach (LegendItem li in LegendItems)
            {
                StackPanel sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                // The gap goes into the right margin only while column is below NumberOfColumns -
                // 1. With 3 columns, items in columns 0 and 1 get it and items in column 2 do not,
                // so no gap follows the last column.
                sp.Margin = new Thickness(
                    ItemMargin.Left,
                    ItemMargin.Top,
                    ItemMargin.Right + (column < NumberOfColumns - 1 ? InterColumnGap : 0),
                    ItemMargin.Bottom);
                sp.SetValue(Grid.RowProperty, row);
                sp.SetValue(Grid.ColumnProperty, column);

                Size markerSize;
                // ReadLocalValue sees only values set directly on this legend, in code or as a
                // XAML attribute. A style value or the metadata default counts as unset, and the
                // marker is then 60% of the symbol: a 10 by 10 symbol gives a 6 by 6 marker.
                if (ReadLocalValue(ItemSymbolMarkerSizeProperty) != DependencyProperty.UnsetValue)
                {
                    markerSize = ItemSymbolMarkerSize;
                }
                else
                {
                    markerSize = new Size(0.6 * ItemSymbolSize.Width, 0.6 * ItemSymbolSize.Height);
                }

                // Each item builds its own symbol and description from the legend's settings and
                // template; Render only arranges the results.
                FrameworkElement symbol = li.GetItemSymbolVisual(ItemSymbolSize, markerSize, ActualItemSymbolBorderBrush, ItemSymbolBorderThickness, ItemSymbolCornerRadius);
                FrameworkElement description = li.GetItemDescriptionVisual(ItemDescriptionTemplate);

                // Right puts the description first and right-aligns the pair in its cell; any
                // other value puts the symbol first and left-aligns the pair.
                if (LegendItemSymbolPosition == Common.LegendItemSymbolPosition.Right)
                {
                    sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    sp.Children.Add(description);
                    sp.Children.Add(symbol);
                }
                else
                {
                    sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    sp.Children.Add(symbol);
                    sp.Children.Add(description);
                }

                root.Children.Add(sp);

                // Determine the next row and column.
                if (Orientation == LegendItemOrientation.Vertical)
                {
                    // Vertical fills across each row: with 3 columns the items go to cells (row 0,
                    // col 0), (0,1), (0,2), then wrap to (1,0).
                    column++;
                    if (column == NumberOfColumns)
                    {
                        column = 0;
                        row++;
                    }
                }
                else
                {
                    // Horizontal fills down each column: with 2 rows the items go to (row 0, col
                    // 0), (1,0), then (0,1), (1,1).
                    row++;
                    if (row == NumberOfRows)
                    {
                        row = 0;
                        column++;
                    }
                }
            }
        }

        /// <summary>
        /// This follows the same local-value rule as the marker size. Only a brush set directly on
        /// the legend is passed to the items; otherwise they get the half-transparent black
        /// default.
        /// </summary>
        private Brush ActualItemSymbolBorderBrush
        {
            get
            {
                if (ReadLocalValue(ItemSymbolBorderBrushProperty) != DependencyProperty.UnsetValue)
                {
                    return ItemSymbolBorderBrush;
                }
                return defaultItemSymbolBorderBrush;
            }
        }
        #region ItemDataTemplate related functionality

        private FrameworkElement ItemSymbol(LegendItem li)
        {
            return null;
        }

        private FrameworkElement ItemDescription(LegendItem li)
        {
            return null;
        }

        #endregion ItemDataTemplate related functionality

        #endregion Rendering

        #region Event Routing

        /// <summary>
        /// The null check skips raising when there are no subscribers. Subscribers receive the
        /// legend as sender and the args unchanged; the other three Raise methods work the same
        /// way.
        /// </summary>
        internal void RaiseMouseLeftButtonDown(LegendItemEventArgs e)
        {
            if (MouseLeftButtonDownOnLegendItem != null)
            {
                MouseLeftButtonDownOnLegendItem(this, e);
            }
        }

        internal void RaiseMouseLeftButtonUp(LegendItemEventArgs e)
        {
            if (MouseLeftButtonUpOnLegendItem != null)
            {
                MouseLeftButtonUpOnLegendItem(this, e);
            }
        }

        internal void RaiseMouseEnter(LegendItemEventArgs e)
        {
            if (MouseEnterLegendItem != null)
            {
                MouseEnterLegendItem(this, e);
            }
        }

        internal void RaiseMouseLeave(LegendItemEventArgs e)
        {
            if (MouseLeaveLegendItem != null)
            {
                MouseLeaveLegendItem(this, e);
            }
        }

        #endregion Event Routing

        #region Theming

        /// <summary>
        /// Both theme callbacks call Theming.UpdateTheme again whenever Theme or ThemeVariant
        /// changes, on top of the single call on the first load. A Legend always passes the
        /// IThemable cast.
        /// </summary>
        private static void OnThemePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IThemable chart = d as IThemable;
            if (chart != null)
            {
                Theming.UpdateTheme(chart);
            }
        }

        private static void OnThemeVariantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IThemable chart = d as IThemable;
            if (chart != null)
            {
                Theming.UpdateTheme(chart);
            }
        }
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(string), typeof(Legend), new PropertyMetadata(new PropertyChangedCallback(OnThemePropertyChanged)));
        /// <summary>
        /// The registered type is nullable and the metadata sets no default, so the property reads
        /// null until a variant is assigned.
        /// </summary>
        public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(Legend), new PropertyMetadata(new PropertyChangedCallback(OnThemeVariantPropertyChanged)));

        public string Theme
        {
            // The as-cast returns null instead of throwing when the stored value is not a string.
            get { return GetValue(ThemeProperty) as string; }
            set { SetValue(ThemeProperty, value); }
        }

        public ThemeVariant? ThemeVariant
        {
            get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
            set { SetValue(ThemeVariantProperty, value); }
        }

        #endregion Theming

    }

    /// <summary>
    /// Carries the legend item that an event refers to, together with that item's Data as read when
    /// the args were created.
    /// </summary>
    public class LegendItemEventArgs : EventArgs
    {
        public LegendItemEventArgs(LegendItem legendItem)
        {
            // A null item is accepted; ItemContext then stays null.
            if (legendItem != null)
                this.itemContext = legendItem.Data;
            LegendItem = legendItem;
        }

        /// <summary>
        /// Setting LegendItem later does not change ItemContext, which keeps the Data reference
        /// taken from the item passed to the constructor.
        /// </summary>
        public LegendItem LegendItem { get; set; }

        object itemContext = null;
        public object ItemContext
        {
            get
            {
                return this.itemContext;
            }
        }

    }
}
