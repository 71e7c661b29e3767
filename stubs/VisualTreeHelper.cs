// Stand-in for Silverlight's VisualTreeHelper.FindElementsInHostCoordinates, which WPF lacks:
// the elements of a subtree under a point or inside a rectangle given in host coordinates (those of
// the application's main page, wherever the subtree is shown), topmost first, by WPF's hit testing,
// which reads them in the subtree's own coordinates.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public static class SilverlightVisualTreeHelper
    {
        extension(VisualTreeHelper)
        {
            public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
            {
                return HitElements(subtree, new PointHitTestParameters(FromHost(subtree, intersectingPoint)));
            }

            public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
            {
                return HitElements(subtree, new GeometryHitTestParameters(new RectangleGeometry(new Rect(FromHost(subtree, intersectingRect.TopLeft), FromHost(subtree, intersectingRect.BottomRight)))));
            }
        }

        private static Point FromHost(UIElement subtree, Point point)
        {
            return subtree.PointFromScreen(Application.Current.RootVisual.PointToScreen(point));
        }

        private static IEnumerable<UIElement> HitElements(UIElement subtree, HitTestParameters parameters)
        {
            List<UIElement> elements = new List<UIElement>();
            VisualTreeHelper.HitTest(subtree, null, result =>
            {
                for (DependencyObject hit = result.VisualHit; hit != null && hit != subtree; hit = VisualTreeHelper.GetParent(hit))
                {
                    UIElement element = hit as UIElement;
                    if (element != null && !elements.Contains(element))
                        elements.Add(element);
                }
                return HitTestResultBehavior.Continue;
            }, parameters);
            if (elements.Count > 0)
                elements.Add(subtree);
            return elements;
        }
    }
}
