/*
 * Renders one grid cell and handles its mouse input. This covers refreshing its visual state and
 * content, shortening or fading text that overflows, range selection, and row drag-and-drop.
 * Refresh runs after the template is applied. It picks the Selected or Normal state, fills
 * row-number selector cells, alternates backgrounds, evaluates a column's calc expression and
 * places cached template content. Mouse down sets one of two flags and captures the mouse, mouse
 * move acts on whichever flag is set, and mouse up releases capture, clears the flag and, for row
 * drags, raises the drop. Text width is measured with a throwaway TextBlock, which feeds both the
 * overflow tooltip and the ellipsis search.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using ComponentArt.Silverlight.DataVisualization.Utils;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    /// <summary>
    /// Each cell knows its row, column and grid. The grid answers selection questions and supplies
    /// the overflow, selection-mode and dragging settings the handlers below read.
    /// </summary>
    public class GridViewCell : ContentControl, IDisposable
    {
        public GridViewRow OwningRow { get; set; }
        public GridViewColumn OwningColumn { get; set; }
        /// <summary>
        /// Resolved in the constructor from the column first, then the row; the mouse and size
        /// handlers dereference it and expect it to be set.
        /// </summary>
        public GridView OwningGrid { get; set; }

        /// <summary>
        /// True from a left press in SpreadSheet mode until the release; while set, mouse moves
        /// extend the selected range.
        /// </summary>
        private bool _dragSelecting = false;
        /// <summary>
        /// True from a left press that arms a row drag until the release; while set, mouse moves
        /// show the drag and drop popups.
        /// </summary>
        private bool _rowDragging = false;

        /// <summary>
        /// Shared by every cell and built on the first overflow in Fade mode.
        /// </summary>
        private static LinearGradientBrush _fadeMask = null;
        
        /// <summary>
        /// Both popups are created on the first drag move, reused on later drags by this cell and
        /// closed on release.
        /// </summary>
        private CommonPopup _rowDragPopup = null;
        private CommonPopup _rowDropPopup = null;

        /// <summary>
        /// When set, Refresh gives odd-indexed rows this brush and clears Background on the others.
        /// </summary>
        public static readonly DependencyProperty AlternatingBackgroundProperty = DependencyProperty.Register("AlternatingBackground", typeof(Brush), typeof(GridViewCell), null);
        public Brush AlternatingBackground
        {
            get { return (GetValue(AlternatingBackgroundProperty) as Brush); }
            set { SetValue(AlternatingBackgroundProperty, value); }
        }

        public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(GridViewCell), null);
        public Brush HoverBackground
        {
            get { return (GetValue(HoverBackgroundProperty) as Brush); }
            set { SetValue(HoverBackgroundProperty, value); }
        }

        /// <summary>
        /// Not stored on the cell: the grid answers, reached through the row, so OwningRow must be
        /// set before this is read.
        /// </summary>
        public bool IsSelected
        {
            get { return OwningRow.OwningGrid.IsCellSelected(this); }
        }

        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(GridViewCell), null);
        public Brush SelectedBackground
        {
            get { return (GetValue(SelectedBackgroundProperty) as Brush); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        public static readonly DependencyProperty SelectedBorderBrushProperty = DependencyProperty.Register("SelectedBorderBrush", typeof(Brush), typeof(GridViewCell), null);
        public Brush SelectedBorderBrush
        {
            get { return (GetValue(SelectedBorderBrushProperty) as Brush); }
            set { SetValue(SelectedBorderBrushProperty, value); }
        }

        /// <summary>
        /// Column brushes are copied only when non-null, so the template's defaults stay otherwise.
        /// The grid is taken from the column when it has one, else from the row, else left null.
        /// </summary>
        public GridViewCell(GridViewRow oOwningRow, GridViewColumn oOwningColumn)
            : base()
        {
            this.IsTabStop = true;
            this.DefaultStyleKey = typeof(GridViewCell);
            // Drives the overflow handling on resize; Dispose detaches it again.
            this.SizeChanged += new SizeChangedEventHandler(GridViewCell_SizeChanged);

            this.OwningRow = oOwningRow;
            this.OwningColumn = oOwningColumn;
            if (oOwningColumn != null)
            {
                if(oOwningColumn.Background != null)
                {
                    this.Background = oOwningColumn.Background;
                }
                if(oOwningColumn.Foreground != null)
                {
                    this.Foreground = oOwningColumn.Foreground;
                }
            }
            this.OwningGrid = (oOwningColumn != null && oOwningColumn.OwningGrid != null) ? oOwningColumn.OwningGrid : ((oOwningRow != null) ? oOwningRow.OwningGrid : null);
        }

        public void Dispose()
        {
            // Removing a new delegate with the same target and method detaches the handler
            // subscribed in the constructor.
            this.SizeChanged -= new SizeChangedEventHandler(GridViewCell_SizeChanged);
        }

        internal void GoToState(string sVisualState)
        {
            // The last argument makes the transition animate.
            VisualStateManager.GoToState(this, sVisualState, true);
        }

        internal void Refresh()
        {
            if (this.IsSelected)
            {
                this.GoToState("Selected");
            }
            else
            {
                this.GoToState("Normal");
            }

            // A cell tagged Selector shows the 1-based row number, so row index 0 displays 1.
            if (Object.Equals(this.Tag, "Selector"))
            {
                if (this.OwningRow != null)
                {
                    this.Content = this.OwningRow.Index + 1;
                }
                else
                {
                    this.Content = null;
                }
            }

            if (this.AlternatingBackground != null)
            {
                // Rows 1, 3, 5 and so on get the alternating brush. Even rows get a null
                // Background, which also drops any column background copied in the constructor.
                this.Background = (this.OwningRow != null && this.OwningRow.Index % 2 == 1) ? this.AlternatingBackground : null;
            }

            // A non-empty calc expression replaces whatever content the cell had with the value
            // evaluated against the row's data.
            if (this.OwningColumn != null && this.OwningColumn.CalcExpression != null && this.OwningColumn.CalcExpression != "")
            {
                this.Content = GridView.EvaluateCalcExpression(this.OwningColumn.CalcExpression, this.DataContext);
            }

            // Template content is built once per data item, keyed by the item's hash code in a
            // cache held on the column, and the same element is reused on later refreshes.
            if (this.OwningColumn is GridViewTemplateColumn && ((GridViewTemplateColumn)this.OwningColumn).ContentCachingEnabled && this.DataContext != null)
            {
                int iHashCode = this.DataContext.GetHashCode();
                if (!((GridViewTemplateColumn)this.OwningColumn).ContentCache.ContainsKey(iHashCode))
                {
                    FrameworkElement oContent = ((GridViewTemplateColumn)this.OwningColumn).CellTemplate.LoadContent() as FrameworkElement;
                    oContent.DataContext = this.DataContext;
                    ((GridViewTemplateColumn)this.OwningColumn).ContentCache.Add(iHashCode, oContent);
                }
                if (((GridViewTemplateColumn)this.OwningColumn).ContentCache.ContainsKey(iHashCode))
                {
                    FrameworkElement oContent = ((GridViewTemplateColumn)this.OwningColumn).ContentCache[iHashCode];
                    // The cached element lives inside a Grid host: an existing host is cleared and
                    // reused, otherwise a new one becomes the content.
                    if (this.Content is Grid)
                    {
                        ((Grid)this.Content as Grid).Children.Clear();
                    }
                    else
                    {
                        this.Content = new Grid();
                    }
                    // An element can have only one parent, so it is detached from the host of
                    // whichever cell showed it last before being added here.
                    if (oContent.Parent is Grid)
                    {
                        (oContent.Parent as Grid).Children.Remove(oContent);
                    }
                    (this.Content as Grid).Children.Add(oContent);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree. Each child's Name is checked before
        /// its own subtree, so the first match in that order wins; returns null when nothing
        /// matches.
        /// </summary>
        private DependencyObject FindTemplateChild(string sName, DependencyObject parent)
        {
            int nChildren = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < nChildren; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if ((string)child.GetValue(FrameworkElement.NameProperty) == sName)
                {
                    return child;
                }
                DependencyObject oFound = FindTemplateChild(sName, child);
                if (oFound != null)
                {
                    return oFound;
                }
            }
            return null;
        }

        public DependencyObject FindTemplateChild(string sName)
        {
            // Searches below this cell; the cell's own name is not tested.
            return FindTemplateChild(sName, this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Refresh runs once the template parts exist, so visual states and content apply to
            // them.
            this.Refresh();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (this.OwningGrid.ShowTextOverflowToolTip)
            {
                // Available text width is the rendered width minus left and right padding.
                double width = this.ActualWidth - this.Padding.Left - this.Padding.Right; ;
                // The tooltip opens only for text columns whose string content is wider than that;
                // in every other case any open tooltip is closed.
                if (this.OwningColumn is GridViewTextColumn && this.Content is string && MeasureString(this.Content as string, this.FontFamily, this.FontSize) > width)
                {
                    this.OwningGrid.OpenTextOverflowToolTip(this);
                }
                else
                {
                    this.OwningGrid.CloseTextOverflowToolTip();
                }
            }
        }

        private void GridViewCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Nothing happens in Hide mode or for non-text columns.
            if (this.OwningGrid.TextOverflowMode != GridViewTextOverflowMode.Hide && this.OwningColumn is GridViewTextColumn)
            {
                var size = e.NewSize;
                // Only width changes matter; height-only changes and non-string content are
                // ignored.
                if (size.Width != e.PreviousSize.Width && this.Content is string)
                {
                    double width = e.NewSize.Width - this.Padding.Left - this.Padding.Right;
                    if (MeasureString(this.Content as string, this.FontFamily, this.FontSize) > width)
                    {
                        switch (this.OwningGrid.TextOverflowMode)
                        {
                            case GridViewTextOverflowMode.Ellipsis:
                                // Searches for the longest prefix that fits with "..." appended,
                                // within the width less 5 units of slack, and the result replaces
                                // Content.
                                this.Content = CreateEllipsisString(this.Content as string, 0, (this.Content as string).Length - 2, width - 5);
                                break;
                            case GridViewTextOverflowMode.Fade:

                                // Horizontal mask, fully opaque from the left edge to 85% of the
                                // width, then fading to transparent at the right edge.
                                if (_fadeMask == null)
                                {
                                    LinearGradientBrush b = new LinearGradientBrush();
                                    b.StartPoint = new Point(0, 0.5);
                                    b.EndPoint = new Point(1, 0.5);
                                    b.GradientStops.Add(new GradientStop());
                                    b.GradientStops.Add(new GradientStop());
                                    b.GradientStops.Add(new GradientStop());
                                    b.GradientStops[0].Color = Color.FromArgb(255, 0, 0, 0);
                                    b.GradientStops[1].Color = Color.FromArgb(255, 0, 0, 0);
                                    b.GradientStops[2].Color = Color.FromArgb(0, 0, 0, 0);
                                    b.GradientStops[0].Offset = 0;
                                    b.GradientStops[1].Offset = 0.85;
                                    b.GradientStops[2].Offset = 1;
                                    _fadeMask = b;
                                }
                                this.OpacityMask = _fadeMask;

                                break;
                        }
                    }
                    else
                    {
                        // When the text fits again in Fade mode, the mask is removed.
                        if (this.OwningGrid.TextOverflowMode == GridViewTextOverflowMode.Fade)
                        {
                            this.OpacityMask = null;
                        }
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A cell with no column selects its whole row. Ctrl toggles instead of replacing,
            // selected columns are cleared first, and the event is marked handled.
            if (this.OwningColumn == null)
            {
                bool bToggle = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
                this.OwningGrid.SelectedColumns.Clear();
                this.OwningGrid.Select(this.OwningRow, bToggle);
                e.Handled = true;
            }
            else
            {
                if (this.OwningGrid.SelectionMode == GridViewSelectionMode.SpreadSheet)
                {
                    // Shift extends the range from the existing anchor, while a plain press starts
                    // a new range at this cell.
                    bool bAppendRange = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
                    if (bAppendRange)
                    {
                        this.OwningGrid.SelectRangeTo(this);
                    }
                    else
                    {
                        this.OwningGrid.SelectRangeBegin(this);
                    }

                    _dragSelecting = true;
                    // Capture keeps move and release events coming to this cell after the pointer
                    // leaves it, which both drag modes rely on.
                    this.CaptureMouse();
                }
                else
                {
                    // Outside SpreadSheet mode a press only arms a row drag, and only when the
                    // grid allows row dragging.
                    if (this.OwningGrid.AllowRowDragging)
                    {
                        _rowDragging = true;
                        this.CaptureMouse();
                    }
                }
            }
            
            // Raised on every press, whichever branch ran.
            this.OwningRow.OwningGrid.RaiseCellClicked(this);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_dragSelecting)
            {
                this.ReleaseMouseCapture();
                _dragSelecting = false;
            }
            else if (_rowDragging)
            {
                this.ReleaseMouseCapture();
                _rowDragging = false;
                if (_rowDropPopup != null)
                {
                    _rowDropPopup.IsOpen = false;
                }
                if (_rowDragPopup != null)
                {
                    _rowDragPopup.IsOpen = false;
                }
                // The drop target is the cell owning the element under the release. Dropping on
                // the dragged row raises nothing, and dropping outside any cell raises the event
                // with a null target row.
                GridViewCell oCell = this.OwningGrid.GetOwningCell(e.OriginalSource as DependencyObject);
                if (oCell == null || oCell.OwningRow != this.OwningRow)
                {
                    this.OwningGrid.RaiseRowDropped(this.OwningRow, (oCell == null) ? null : oCell.OwningRow, e.OriginalSource as FrameworkElement);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_dragSelecting)
            {
                // Extends the range to whatever cell the pointer is over; moves over elements that
                // belong to no cell leave the selection unchanged.
                GridViewCell oCell = this.OwningGrid.GetOwningCell(e.OriginalSource as DependencyObject);
                if (oCell != null)
                {
                    this.OwningGrid.SelectRangeTo(oCell);
                }
            }
            else if (_rowDragging)
            {
                // The drag image is a half-transparent snapshot of the row. Neither the popup nor
                // the image takes hit tests, so the cells beneath still resolve as drop targets.
                if (_rowDragPopup == null)
                {
                    _rowDragPopup = new CommonPopup() { IsHitTestVisible = false };
                    _rowDragPopup.Child = new Image() { Source = this.OwningRow.RenderBitmap(), Opacity = 0.5, IsHitTestVisible = false };
                }
                // Centres the popup on the pointer by half a row height on both axes: with
                // RowHeight 24 and the pointer at (200, 100), the popup sits at (188, 88).
                _rowDragPopup.HorizontalOffset = e.GetPosition(null).X - this.OwningGrid.RowHeight / 2;
                _rowDragPopup.VerticalOffset = e.GetPosition(null).Y - this.OwningGrid.RowHeight / 2;
                _rowDragPopup.IsOpen = true;

                GridViewCell oCell = this.OwningGrid.GetOwningCell(e.OriginalSource as DependencyObject);
                if (oCell != null)
                {
                    if (_rowDropPopup == null)
                    {
                        _rowDropPopup = new CommonPopup();
                        // The arrow path spans 15 by 10 with its tip at (15,5); the -15,-5 margin
                        // moves that tip onto the popup's origin.
                        Canvas oCanvas = new Canvas() { Margin = new Thickness(-15, -5, 0, 0) };
                        oCanvas.Children.Add(new Path()
                        {
                            Stroke = new SolidColorBrush(Colors.Black),
                            Fill = new SolidColorBrush(Colors.White),
                            Data = new PathGeometry()
                            {
                                Figures = new PathFigureCollection()
                                {
                                    new PathFigure()
                                    {
                                        StartPoint = new Point(0,3),
                                        Segments = new PathSegmentCollection()
                                        {
                                            new LineSegment() { Point = new Point(10,3) },
                                            new LineSegment() { Point = new Point(10,0) },
                                            new LineSegment() { Point = new Point(15,5) },
                                            new LineSegment() { Point = new Point(10,10) },
                                            new LineSegment() { Point = new Point(10,7) },
                                            new LineSegment() { Point = new Point(0,7) },
                                            new LineSegment() { Point = new Point(0,3) }
                                        }
                                    }
                                }
                            }
                        });
                        _rowDropPopup.Child = oCanvas;
                    }
                    // The arrow's tip is placed at the left edge of the hovered row's first cell
                    // and the bottom edge of the hovered cell, both in root-visual coordinates.
                    _rowDropPopup.HorizontalOffset = oCell.OwningRow.Cells[0].TransformToVisual(oCell.RootVisual()).Transform(new Point(0, 0)).X;
                    _rowDropPopup.VerticalOffset = oCell.TransformToVisual(oCell.RootVisual()).Transform(new Point(0, 0)).Y + oCell.ActualHeight;
                    _rowDropPopup.IsOpen = true;
                }
                else
                {
                    // Hidden while the pointer is over no cell.
                    if(_rowDropPopup != null)
                    {
                        _rowDropPopup.IsOpen = false;
                    }
                }

            }
        }

        /// <summary>
        /// Searches between minLength and maxLength for the longest prefix that, followed by "...",
        /// fits maxWidth. For "Hello world" called with 0 and 9: n = 4 tests "Hell...". If it fits,
        /// the range becomes 4–9 and n = 6 tests "Hello ..."; otherwise it becomes 0–4. Once the
        /// range is narrower than 2, the lower bound's prefix plus "..." is returned.
        /// </summary>
        private string CreateEllipsisString(string text, int minLength, int maxLength, double maxWidth)
        {
            // A one-character text becomes a single dot.
            if (text.Length == 1)
            {
                return ".";
            }

            if(maxLength - minLength < 2)
            {
                return text.Substring(0,minLength) + "...";
            }

            int n = minLength + ((maxLength - minLength) / 2);
            string s = text.Substring(0, n);
            double d = MeasureString(s + "...", this.FontFamily, this.FontSize);

            if (d <= maxWidth)  // Fits, try more characters
            {
                return CreateEllipsisString(text, n, maxLength, maxWidth);
            }
            else     // Does not fit, try fewer characters
            {
                return CreateEllipsisString(text, minLength, n, maxWidth);
            }
        }

        /// <summary>
        /// Measures by giving a new TextBlock the font and text and reading its ActualWidth; the
        /// block is never added to the visual tree.
        /// </summary>
        private static double MeasureString(string text, FontFamily fontFamily, double fontSize)
        {
            TextBlock t = new TextBlock { FontFamily = fontFamily, FontSize = fontSize, Text = text };
            return t.ActualWidth;
        }
    }
}
