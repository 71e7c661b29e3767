/*
 * Floating drag visual that a header uses, through the owning grid, to move a field. The header
 * sets its DataContext, captures the mouse to it and sets IsDragging. While it holds capture, each
 * move places the popup above the pointer and informs the PivotGrid under the pointer, if there is
 * one. Releasing the button ends the drag, releases capture and passes the DataContext to the grid
 * under the pointer through OnNodeDrop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Data.MD;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class PivotNodeDrag : Control
    {
        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set
            {
                // Any change to IsDragging hides the popup; OnMouseMove shows it again once its
                // content has a width.
                if (_dragPopup != null)
                {
                    _dragPopup.Opacity = 0d;
                }
                SetValue(IsDraggingProperty, value);
            }
        }

        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register("IsDragging", typeof(bool), typeof(PivotNodeDrag), new PropertyMetadata(false));

        /// <summary>
        /// Remembered so that when the pointer is over no grid, the last grid can still be
        /// notified, with null event args.
        /// </summary>
        private PivotGrid _lastDraggedOverPivotGrid = null;
        private CommonPopup _dragPopup;

        public PivotNodeDrag()
        {
            DefaultStyleKey = typeof(PivotNodeDrag);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _dragPopup = GetTemplateChild("DragPopup") as CommonPopup;
            if (_dragPopup != null)
            {
                _dragPopup.Opacity = 0d;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            IsDragging = false;

            ReleaseMouseCapture();

            // The target is found at release time, so it may be a different grid from the one that
            // started the drag, or no grid at all.
            PivotGrid targetGrid = GetPivotGridAt(e.GetPosition(null));
            if (targetGrid != null)
            {
                targetGrid.OnNodeDrop(DataContext);
            }

            _lastDraggedOverPivotGrid = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_dragPopup != null &&
                _dragPopup.Child is FrameworkElement)
            {
                Point localMousePosition = e.GetPosition(this);
                // Centres the popup horizontally on the pointer and puts its bottom edge at the
                // pointer. For example, pointer (200,150) and content 80×30 give offsets
                // (160,120).
                _dragPopup.HorizontalOffset = localMousePosition.X - (_dragPopup.Child as FrameworkElement).ActualWidth / 2;
                _dragPopup.VerticalOffset = localMousePosition.Y - (_dragPopup.Child as FrameworkElement).ActualHeight;

                // Stays transparent until the content has been laid out with a non-zero width.
                _dragPopup.Opacity = (_dragPopup.Child as FrameworkElement).ActualWidth > 0 ? 1 : 0;

                PivotGrid targetGrid = GetPivotGridAt(e.GetPosition(null));
            
                if (targetGrid != null)
                {
                    _lastDraggedOverPivotGrid = targetGrid;
                    targetGrid.OnNodeDragging(e, DataContext);
                }
                else
                {
                    if (_lastDraggedOverPivotGrid != null)
                    {
                        _lastDraggedOverPivotGrid.OnNodeDragging(null, DataContext);
                    }
                }
            }
        }
        
        private PivotGrid GetPivotGridAt(Point p)
        {
            // Hit-tests from the root visual at the given point and returns the first PivotGrid
            // found. The point must be in host coordinates, which is why callers pass
            // GetPosition(null).
            System.Collections.Generic.IEnumerable<UIElement> elements = VisualTreeHelper.FindElementsInHostCoordinates(p, Visual.RootVisual(this));
            foreach (UIElement element in elements)
            {
                if (element is PivotGrid)
                {
                    return element as PivotGrid;
                }
            }

            return null;
        }
    }
}
