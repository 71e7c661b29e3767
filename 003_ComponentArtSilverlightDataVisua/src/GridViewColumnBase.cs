/*
 * Describes a grid column as a dependency object: its name, header, brushes, templates, width,
 * visibility and per-column permissions. Permission properties keep a nullable override and fall
 * back to the owning grid's setting when unset, so OwningGrid must be assigned before they are
 * read. Visibility and width changes reach the grid through property-changed callbacks. Header,
 * IsSelected and SortState are mirrored onto the header control when one is attached. A bound
 * subclass derives the column name from its binding path.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewColumn : DependencyObject, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.Register("ColumnName", typeof(string), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderHorizontalAlignmentProperty = DependencyProperty.Register("HeaderHorizontalAlignment", typeof(HorizontalAlignment), typeof(GridViewColumn), new PropertyMetadata(HorizontalAlignment.Stretch));

        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(GridViewColumn), new PropertyMetadata(Visibility.Visible, OnVisibilityPropertyChanged));

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(GridViewColumn), new PropertyMetadata(new GridLength(1, GridUnitType.Star), OnWidthPropertyChanged));


        /// <summary>
        /// Null means not set on this column, and the matching property then reads the grid-wide
        /// value.
        /// </summary>
        private bool? _canUserGroupColumn = null;
        private bool? _canUserResizeColumn = null;
        private bool? _allowSearching = null;
        private bool? _canUserSortColumn = null;
        private string _calcExpression = null;
        private SortDirection _defaultSortDirection;
        private object _headerContent = null;
        private SortDirection? _sortState = null;

        /// <summary>
        /// Position in the grid's Columns collection, or -1 when the column is not in it.
        /// </summary>
        internal int Index
        {
            get { return this.OwningGrid.Columns.IndexOf(this); }
        }

        internal GridView OwningGrid { get; set; }

        public bool AllowGrouping
        {
            get { return (_canUserGroupColumn == null) ? this.OwningGrid.AllowGrouping : ((bool)_canUserGroupColumn); }
            set { _canUserGroupColumn = value; }
        }

        public bool AllowResizing
        {
            get { return (_canUserResizeColumn == null) ? this.OwningGrid.AllowColumnResizing : ((bool)_canUserResizeColumn); }
            set { _canUserResizeColumn = value; }
        }

        public bool AllowSearching
        {
            // Unlike the other permissions, this one falls back to false rather than to a grid
            // setting.
            get { return (_allowSearching == null) ? false : ((bool)_allowSearching); }
            set { _allowSearching = value; }
        }

        public bool AllowSorting
        {
            get { return (_canUserSortColumn == null) ? this.OwningGrid.AllowSorting : ((bool)_canUserSortColumn); }
            set { _canUserSortColumn = value; }
        }

        public Brush Background { get; set; }

        public string CalcExpression
        {
            get { return _calcExpression; }
            set { _calcExpression = value; }
        }

        public DataTemplate CellTemplate { get; set; }

        public Style CellStyle { get; set; }

        public string ColumnName
        {
            get
            {
                string sColumnName = (string)this.GetValue(ColumnNameProperty);
                // Unnamed columns get a positional name, so the third column becomes Column2.
                return (sColumnName == null) ? "Column" + this.Index : sColumnName;
            }
            set
            {
                this.SetValue(ColumnNameProperty, value);
            }
        }

        public SortDirection DefaultSortDirection
        {
            get { return _defaultSortDirection; }
            set { _defaultSortDirection = value; }
        }

        /// <summary>
        /// Display order is kept by the grid, not by the column.
        /// </summary>
        public int DisplayIndex
        {
            get { return this.OwningGrid.GetColumnDisplayIndex(this); }
            set { this.OwningGrid.SetColumnDisplayIndex(this, value); }
        }

        public Style FilterHeaderStyle { get; set; }

        public Brush Foreground { get; set; }

        public object Header
        {
            // With no explicit header, the column name is shown.
            get { return (_headerContent != null) ? _headerContent : ColumnName; }
            set { _headerContent = value; if (_header != null) { _header.Content = _headerContent; } }
        }

        /// <summary>
        /// Header control of this column; Header, IsSelected and SortState push their values to it
        /// whenever it is non-null.
        /// </summary>
        internal GridViewColumnHeader _header;

        public HorizontalAlignment HeaderHorizontalAlignment
        {
            get { return (HorizontalAlignment)this.GetValue(HeaderHorizontalAlignmentProperty); }
            set { this.SetValue(HeaderHorizontalAlignmentProperty, value); }
        }

        public Style HeaderStyle { get; set; }

        public bool IsSelected
        {
            // False whenever the column has no grid.
            get { return (this.OwningGrid != null) ? this.OwningGrid.SelectedColumns.Contains(this) : false; }
            set
            {
                if (_header != null) { _header.SelectedState = value; }
                if (this.OwningGrid != null)
                {
                    // Add and remove are guarded by Contains, so this setter never adds the column
                    // twice or removes it when absent.
                    if (value && !this.OwningGrid.SelectedColumns.Contains(this))
                    {
                        this.OwningGrid.SelectedColumns.Add(this);
                    }
                    else
                    {
                        if (!value && this.OwningGrid.SelectedColumns.Contains(this))
                        {
                            this.OwningGrid.SelectedColumns.Remove(this);
                        }
                    }
                }
            }
        }

        public SortDirection? SortState
        {
            get { return _sortState; }
            // Stored here and copied to the header control when there is one.
            set { _sortState = value; if (_header != null) { _header.SortState = value; } }
        }

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public GridLength Width
        {
            get { return (GridLength)this.GetValue(WidthProperty); }
            set { this.SetValue(WidthProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Keeps the grid's display list in step with visibility, then refreshes the grid; does
        /// nothing until the column has a grid.
        /// </summary>
        private static void OnVisibilityPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn oColumn = (GridViewColumn)d;
            if (oColumn.OwningGrid != null)
            {
                if ((Visibility)e.NewValue == Visibility.Collapsed)
                {
                    oColumn.OwningGrid._displayColumns.Remove(oColumn);
                }
                else
                {
                    // A shown column goes back at its Columns index when that falls inside the
                    // display list, else at the end: index 3 with two displayed columns appends.
                    if (oColumn.Index < oColumn.OwningGrid._displayColumns.Count)
                    {
                        oColumn.OwningGrid._displayColumns.Insert(oColumn.Index, oColumn);
                    }
                    else
                    {
                        oColumn.OwningGrid._displayColumns.Add(oColumn);
                    }
                    // Star and Auto widths become 150 pixels in Normal resizing mode. This sets
                    // Width again, so the width callback runs before the refresh.
                    if (oColumn.Width.IsAbsolute == false && oColumn.OwningGrid.ColumnResizingMode == GridViewColumnResizingMode.Normal)
                    {
                        oColumn.Width = new GridLength(150);
                    }
                }
                oColumn.OwningGrid.Refresh();
            }
        }

        /// <summary>
        /// Forwards the new size and unit type to the grid; a width of 2* arrives as value 2 with
        /// Star.
        /// </summary>
        private static void OnWidthPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn oColumn = (GridViewColumn)d;
            if (oColumn.OwningGrid != null && e.NewValue is GridLength)
            {
                oColumn.OwningGrid.SetColumnWidth(oColumn, ((GridLength)e.NewValue).Value, ((GridLength)e.NewValue).GridUnitType);
            }
        }

        private FrameworkElement _dragElement;

        /// <summary>
        /// Builds a column-drag visual from the grid's ColumnDragTemplate, with this column as its
        /// data context, and places it on the grid's popup canvas. Returns null when there is no
        /// template or its root is not a FrameworkElement. The element is remembered so
        /// DestroyDragElement can remove it.
        /// </summary>
        internal FrameworkElement CreateDragElement()
        {
            FrameworkElement oElement = null;
            if (this.OwningGrid.ColumnDragTemplate != null)
            {
                oElement = this.OwningGrid.ColumnDragTemplate.LoadContent() as FrameworkElement;
                if (oElement != null)
                {
                    oElement.DataContext = this;
                    this.OwningGrid._popupCanvas.Children.Add(oElement);
                }
            }
            _dragElement = oElement;
            return oElement;
        }

        /// <summary>
        /// Removes the remembered drag element from its parent panel and forgets it, so a second
        /// call does nothing.
        /// </summary>
        internal void DestroyDragElement()
        {
            if (_dragElement != null)
            {
                Panel oParent = _dragElement.Parent as Panel;
                if (oParent != null)
                {
                    oParent.Children.Remove(_dragElement);
                }
                _dragElement = null;
            }
        }
    }

    public class GridViewBoundColumn : GridViewColumn
    {
        private Binding _binding;

        public Binding Binding
        {
            get { return _binding; }
            // Setting a binding renames the column after its path, so a path of Customer.Name
            // gives that name. With no binding or path, the name is cleared and the positional
            // default returns.
            set
            {
                _binding = value;
                if (_binding != null && _binding.Path != null)
                {
                    this.ColumnName = _binding.Path.Path;
                }
                else
                {
                    this.ColumnName = null;
                }
            }
        }

        public Binding SortBinding { get; set; }
    }
}
