/*
 * Header control for a field shown in a PivotGrid area, such as a column or row hierarchy, a
 * measure or a filter. Its template may supply a close button, which removes the field from the
 * grid collection chosen by the string in Tag. For hierarchies it may also supply a filter button
 * that opens a popup tree of members. Confirming the popup rebuilds a MemberFilter from the tree's
 * items and puts it back into the grid's Filters. Pressing and then moving the mouse over the
 * header hands its DataContext to the grid's shared drag element, which starts a drag.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Data.MD;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class PivotGridHeader : Control
    {
        /// <summary>
        /// Set by a press and cleared by any move or release, so a drag can start only on the first
        /// move after a press.
        /// </summary>
        private bool isMouseDown = false;

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(PivotGridHeader), null);

        public PivotGrid OwningGrid { get; private set; }

        private ObservableCollection<IUniqueMember> _filterMembers = new ObservableCollection<IUniqueMember>();

        /// <summary>
        /// owningGrid is needed by OnMouseMove and by the button handlers, which use OwningGrid
        /// without a null check.
        /// </summary>
        public PivotGridHeader(PivotGrid owningGrid)
        {
            DefaultStyleKey = typeof(PivotGridHeader);
            OwningGrid = owningGrid;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // CLOSE BUTTON
            Button CloseButton = GetTemplateChild("CloseButton") as Button;

            if (CloseButton != null)
            {
                CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
            }

            // FILTER
            if (DataContext is Hierarchy)
            {
                Button FilterButton = GetTemplateChild("FilterButton") as Button;
                if (FilterButton != null)
                {
                    FilterButton.Visibility = Visibility.Visible;
                    FilterButton.Click += new RoutedEventHandler(FilterButton_Click);

                    Button FilterOkButton = GetTemplateChild("FilterOkButton") as Button;
                    if (FilterOkButton != null)
                    {
                        FilterOkButton.Click += new RoutedEventHandler(FilterOkButton_Click);
                    }

                    Button FilterCancelButton = GetTemplateChild("FilterCancelButton") as Button;
                    if (FilterCancelButton != null)
                    {
                        FilterCancelButton.Click += new RoutedEventHandler(FilterCancelButton_Click);
                    }
                }
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            VisualStateManager.GoToState(this, "Normal", true);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Marked handled so the press is not processed again by elements further up the tree.
            e.Handled = true;
            isMouseDown = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            isMouseDown = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A drag starts only when the grid has a drag element and the button went down on this
            // header. Since isMouseDown is cleared at the end of every move, only the first move
            // after a press can start one.
            if (OwningGrid.DragElement != null)
            {
                if (isMouseDown)
                {
                    // Only these metadata types can be dragged; a header bound to anything else
                    // ignores the gesture.
                    if (DataContext is Hierarchy || DataContext is Level || DataContext is Measure || DataContext is Dimension || DataContext is MeasureDimension)
                    {
                        OwningGrid.DragElement.DataContext = DataContext;
                        // Capturing the mouse on the drag element sends the rest of the gesture,
                        // including the release, to it instead of this header.
                        OwningGrid.DragElement.CaptureMouse();
                        OwningGrid.DragElement.IsDragging = true;
                    }
                }
            }

            isMouseDown = false;
        }

        /// <summary>
        /// Returns the first grid filter whose hierarchy has the same UniqueName as this header's
        /// hierarchy. It returns null when none matches or when DataContext is not a Hierarchy.
        /// </summary>
        private Filter GetFilter()
        {
            if (DataContext is Hierarchy)
            {
                foreach (Filter filter in OwningGrid.Filters)
                {
                    if (filter.Hierarchy.UniqueName == (DataContext as Hierarchy).UniqueName)
                    {
                        return filter;
                    }
                }
            }

            return null;
        }

        private int GetAxis()
        {
            foreach (IUniqueMember hierarchy in OwningGrid.ColumnHierarchies)
            {
                if (hierarchy == DataContext)
                {
                    return 0;
                }
            }

            foreach (IUniqueMember hierarchy in OwningGrid.RowHierarchies)
            {
                if (hierarchy == DataContext)
                {
                    return 1;
                }
            }

            return -1;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag chooses which grid collection loses the field; any other Tag value does nothing.
            // For filters, the entry to remove is found by UniqueName through GetFilter rather
            // than by reference.
            switch ((string)this.Tag)
            {
                case "column":
                    OwningGrid.ColumnHierarchies.Remove(DataContext as IUniqueMember);
                    break;
                case "row":
                    OwningGrid.RowHierarchies.Remove(DataContext as IUniqueMember);
                    break;
                case "measure":
                    OwningGrid.Measures.Remove(DataContext as Measure);
                    break;
                case "filter":
                    OwningGrid.Filters.Remove(GetFilter());
                    break;
            }
        }

        private void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            // SHOW FILTER EDITOR
            CommonPopup FilterPopup = GetTemplateChild("FilterPopup") as CommonPopup;
            if (FilterPopup != null)
            {
                (FilterPopup.Child as FrameworkElement).Visibility = Visibility.Visible;
                FilterPopup.IsOpen = true;

                PivotTree FilterTree = GetTemplateChild("FilterTree") as PivotTree;
                if (FilterTree != null)
                {
                    FilterTree.Root = DataContext;
                    FilterTree.DataSource = OwningGrid.DataSource;
                }                
            }
        }

        private void FilterOkButton_Click(object sender, RoutedEventArgs e)
        {
            CommonPopup FilterPopup = GetTemplateChild("FilterPopup") as CommonPopup;
            if (FilterPopup != null)
            {
                if (DataContext is Hierarchy)
                {
                    PivotTree FilterTree = GetTemplateChild("FilterTree") as PivotTree;
                    if (FilterTree != null)
                    {
                        // An existing member filter is taken out of Filters and added back after
                        // its items are replaced, so the collection reports a removal followed by
                        // an addition. If no member filter exists, a new one is created for this
                        // hierarchy.
                        MemberFilter filter = GetFilter() as MemberFilter;
                        if (filter != null)
                        {
                            OwningGrid.Filters.Remove(filter);
                        }
                        else
                        {
                            filter = new MemberFilter() { Hierarchy = DataContext as Hierarchy };
                        }

                        // The items are replaced wholesale by what the tree currently reports.
                        filter.Items.Clear();
                        foreach (MemberFilterItem item in FilterTree.GetFilterItems())
                        {
                            filter.Items.Add(item);
                        }

                        OwningGrid.Filters.Add(filter);                        
                    }
                }

                // The popup closes even when no filter could be built.
                FilterPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the popup without reading the tree, so Filters stays as it was.
        /// </summary>
        private void FilterCancelButton_Click(object sender, RoutedEventArgs e)
        {
            CommonPopup FilterPopup = GetTemplateChild("FilterPopup") as CommonPopup;
            if (FilterPopup != null)
            {
                FilterPopup.IsOpen = false;
            }
        }
    }
}
