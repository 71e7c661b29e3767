/*
 * Static extension helpers for the Silverlight visual tree, grouped around a few shared walks.
 * WalkVisualTreeBreadthFirst feeds AttachToVisualTree and FindElementByName.
 * WalkVisualTreeAncestry feeds ParentOfType. RootVisual supplies the default origin for
 * PositionRelativeTo and PointRelativeTo. The rest look up visual-state storyboards, transitions
 * and named keyframes, detach an element from whichever container holds it, hit-test filtered by
 * type, trace a Border's rounded outline, parse ARGB hex colours and cancel a Thumb drag. No state
 * is kept between calls.
 */
using System;
using System.Windows.Browser;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    public static class Visual
    {
        /// <summary>
        /// Only the visual-state groups attached directly to parent are searched, not its children.
        /// The first state named stateName inside a group named groupName wins, and null comes back
        /// if nothing matches.
        /// </summary>
        public static Storyboard FindStoryboard(this FrameworkElement parent, string groupName, string stateName)
        {
            if (parent == null)
                return (null);

            foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(parent))
            {
                if (group.Name != groupName)
                    continue;
                foreach (VisualState state in group.States)
                {
                    if (state.Name == stateName)
                        return (state.Storyboard);
                }
            }
            return (null);
        }

        /// <summary>
        /// Matching uses string ==, so a null from or to only matches a transition whose From or To
        /// is also null.
        /// </summary>
        public static VisualTransition FindTransition(this FrameworkElement parent, string groupName, String from, String to)
        {
            if (parent == null)
                return (null);

            // When parent carries no state groups but has visual children, the search moves to the
            // first child, where a template root would usually hold them.
            if ((VisualStateManager.GetVisualStateGroups(parent).Count == 0) && (VisualTreeHelper.GetChildrenCount(parent) > 0))
                parent = VisualTreeHelper.GetChild(parent, 0) as FrameworkElement;

            foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(parent))
            {
                if (group.Name != groupName)
                    continue;
                foreach (VisualTransition transition in group.Transitions)
                {
                    if ((from == transition.From) && (to == transition.To))
                        return (transition);
                }
            }
            return (null);
        }


        /// <summary>
        /// Only direct children of type DoubleAnimationUsingKeyFrames are scanned, and the first
        /// keyframe whose Name equals keyframeName is returned.
        /// </summary>
        public static DoubleKeyFrame FindDoubleKeyFrame(this Storyboard parent, string keyframeName)
        {
            if (parent == null)
                return (null);

            foreach (var child in parent.Children)
            {
                if (child is DoubleAnimationUsingKeyFrames)
                {
                    foreach (DoubleKeyFrame keyframe in (child as DoubleAnimationUsingKeyFrames).KeyFrames)
                    {
                        if (keyframe.GetValue(Control.NameProperty).ToString() == keyframeName)
                            return (keyframe);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Compares the Name of each direct child timeline and returns the first match. Unlike the
        /// other lookups, parent is not checked for null here.
        /// </summary>
        public static Timeline FindAnimationByName(this Storyboard parent, string animationName)
        {
            foreach (Timeline child in parent.Children)
            {
                if (child.GetValue(Control.NameProperty).ToString() == animationName)
                    return (child);
            }
            return (null);
        }

        /// <summary>
        /// The popup goes into the shallowest Panel found, either the root visual itself or the
        /// first Panel met breadth-first. It is inserted at index 0, ahead of existing children,
        /// and laid out at once. If no Panel exists, the popup stays unattached.
        /// </summary>
        public static void AttachToVisualTree(Popup p)
        {
            // now, show this new popup in the visual tree
            FrameworkElement targetElement = Tools.GetRootVisual() as FrameworkElement;
            FrameworkElement popupParent = null;
            if (targetElement is Panel)
                popupParent = targetElement;
            else
            {
                foreach (FrameworkElement e in targetElement.WalkVisualTreeBreadthFirst())
                {
                    if (e is Panel)
                    {
                        popupParent = e;
                        break;
                    }
                }

            }

            if (popupParent != null)
            {
                (popupParent as Panel).Children.Insert(0, p);
                p.UpdateLayout();
            }
        }

        /// <summary>
        /// The logical Parent is tried first and the visual parent is the fallback. Only Panel,
        /// Border, ContentPresenter and ContentControl parents are handled. With any other
        /// container, or with no parent, the element is left where it is.
        /// </summary>
        public static void DetachFromVisualTree(FrameworkElement element)
        {
            if (element == null)
                return;

            FrameworkElement parent = element.Parent as FrameworkElement;
            if (parent == null)
                parent = VisualTreeHelper.GetParent(element) as FrameworkElement;

            if (parent == null)
                return;

            if (parent is Panel)
            {
                (parent as Panel).Children.Remove(element);
                return;
            }

            if (parent is Border)
            {
                (parent as Border).Child = null;
                return;
            }

            if (parent is ContentPresenter)
            {
                (parent as ContentPresenter).Content = null;
                return;
            }

            if (parent is ContentControl)
            {
                (parent as ContentControl).Content = null;
                return;
            }
        }
        /// <summary>
        /// Transforms this element's origin into grandparent's coordinates, or into the root
        /// visual's when grandparent is null. A null element yields (0,0). For example, an element
        /// placed 10 right and 20 down inside the root returns (10,20).
        /// </summary>
        public static Point PositionRelativeTo(this UIElement parent, UIElement grandparent)
        {
            if (parent == null)
                return (new Point(0, 0));

            if (grandparent == null)
                grandparent = parent.RootVisual();

            return (parent.TransformToVisual(grandparent).Transform(new Point(0, 0)));
        }

        /// <summary>
        /// Climbs visual parents while seclast tracks the highest element reached. When the climb
        /// hits null and the top element is a Popup, it jumps to the Popup's logical Parent and
        /// keeps going, so content hosted in a popup still resolves to the main root. The loop
        /// stops when the top element has no parent and is not a Popup, or when a Popup has no
        /// Parent.
        /// </summary>
        public static UIElement RootVisual(this UIElement el)
        {
            if (el == null)
                return (null);

            UIElement seclast = el;
            UIElement last = el;
            while ((last != null) || (seclast is Popup))
            {
                if (last == null)
                    last = (seclast as Popup).Parent as UIElement;
                if (last == null)
                    break;
                seclast = last;	  // will be part of the visual tree in case the last is a popup
                // (thus not connected to the visual tree)
                try
                {
                    // If GetParent throws, the logical Parent is used instead. This assumes last
                    // is a FrameworkElement.
                    last = VisualTreeHelper.GetParent(last) as UIElement;
                }
                catch
                {
                    last = (last as FrameworkElement).Parent as UIElement;
                }
            }
            return (seclast);
        }

        /// <summary>
        /// Plain offset subtraction, e.g. point (50,40) against reference (10,15) gives (40,25).
        /// </summary>
        public static Point PointRelativeTo(Point point, Point referencePoint)
        {
            return (new Point(point.X - referencePoint.X, point.Y - referencePoint.Y));
        }

        /// <summary>
        /// The reference element's position is taken in root-visual coordinates, so point should be
        /// in the same space. A null referenceElement gives (0,0) and leaves the point unchanged.
        /// </summary>
        public static Point PointRelativeTo(Point point, UIElement referenceElement)
        {
            Point startingPosition = referenceElement.PositionRelativeTo(null);
            return (PointRelativeTo(point, startingPosition));
        }

        /// <summary>
        /// Lazily yields ancestors from the immediate parent upward, excluding e itself. It stops
        /// at the first parent that is null or not a UIElement.
        /// </summary>
        public static IEnumerable<UIElement> WalkVisualTreeAncestry(this UIElement e)
        {
            if (e != null)
            {
                UIElement parent = VisualTreeHelper.GetParent(e) as UIElement;

                while (parent != null)
                {
                    yield return parent;
                    parent = VisualTreeHelper.GetParent(parent) as UIElement;
                }
            }
        }

        /// <summary>
        /// Queue-based breadth-first walk that yields parent first, then each level in child-index
        /// order. Non-UIElement children are skipped along with their subtrees. Because evaluation
        /// is lazy, the tree is read as enumeration proceeds.
        /// </summary>
        public static IEnumerable<UIElement> WalkVisualTreeBreadthFirst(this UIElement parent)
        {
            if (parent != null)
            {
                Queue<UIElement> q = new Queue<UIElement>();
                q.Enqueue(parent);

                while (q.Count > 0)
                {
                    var top = q.Dequeue();
                    yield return (top);

                    int len = VisualTreeHelper.GetChildrenCount(top);
                    for (int i = 0; i < len; i++)
                    {
                        object c = VisualTreeHelper.GetChild(top, i);
                        if (c is UIElement)
                            q.Enqueue(c as UIElement);
                    }
                }
            }
        }


        // walk the visual tree, skip the branches for which skipCondition is true
        public static IEnumerable<UIElement> SelectiveWalkVisualTreeBreadthFirst(this UIElement parent, Func<UIElement, bool> skipCondition)
        {
            // The starting element is always yielded even if skipCondition would match it. A child
            // that matches is neither yielded nor descended into.
            if (parent != null)
            {
                Queue<UIElement> q = new Queue<UIElement>();
                q.Enqueue(parent);

                while (q.Count > 0)
                {
                    var top = q.Dequeue();
                    yield return (top);

                    int len = VisualTreeHelper.GetChildrenCount(top);
                    for (int i = 0; i < len; i++)
                    {
                        object c = VisualTreeHelper.GetChild(top, i);
                        if (c is UIElement)
                        {
                            if (!skipCondition(c as UIElement))
                                q.Enqueue(c as UIElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T, excluding el itself, or default(T) if there is
        /// none. The cast goes through object because T is unconstrained.
        /// </summary>
        public static T ParentOfType<T>(UIElement el)
        {
            if (el == null)
                return (default(T));

            foreach (var e in el.WalkVisualTreeAncestry())
            {
                if (e is T)
                    return ((T)(object)e);
            }
            return (default(T));
        }

        /// <summary>
        /// subtree is still tested against T before the walk breaks, so ancestors above subtree are
        /// never considered. Example: with el inside Grid G inside Border B, subtree = G and T =
        /// Border gives default.
        /// </summary>
        public static T ParentOfType<T>(UIElement el, UIElement subtree)
        {
            if (el == null)
                return (default(T));

            foreach (var e in el.WalkVisualTreeAncestry())
            {
                if (e is T)
                    return ((T)(object)e);
                if (e == subtree)
                    break;
            }
            return (default(T));
        }

        /// <summary>
        /// Breadth-first order means the shallowest element with a matching Name wins, and parent
        /// itself is a candidate.
        /// </summary>
        public static UIElement FindElementByName(UIElement parent, string name)
        {
            if (parent == null)
                return (null);

            foreach (var e in parent.WalkVisualTreeBreadthFirst())
            {
                if ((e.GetValue(Control.NameProperty) != null) && ((string)e.GetValue(Control.NameProperty) == name))
                    return (e);
            }
            return (null);
        }

        /// <summary>
        /// Expects AARRGGBB hex digits with no leading '#', e.g. "FF00FF00" gives a=255, r=0,
        /// g=255, b=0. Strings shorter than eight characters make Substring throw, and non-hex
        /// characters make Convert.ToByte throw.
        /// </summary>
        public static Color GetColorFromHexString(string s)
        {
            byte a = Convert.ToByte(s.Substring(0, 2), 16);
            byte r = Convert.ToByte(s.Substring(2, 2), 16);
            byte g = Convert.ToByte(s.Substring(4, 2), 16);
            byte b = Convert.ToByte(s.Substring(6, 2), 16);

            var color = Color.FromArgb(a, r, g, b);
            return (color);
        }

        /// <summary>
        /// Euclidean distance, e.g. from (0,0) to (3,4) is sqrt(9+16) = 5.
        /// </summary>
        public static Double GetDistance(Point p1, Point p2)
        {
            double w = Math.Abs(p1.X - p2.X);
            double h = Math.Abs(p1.Y - p2.Y);

            return (Math.Sqrt(Math.Pow(w, 2) + Math.Pow(h, 2)));
        }

        /// <summary>
        /// Builds a closed clockwise path around the border's outer edge from its ActualWidth,
        /// ActualHeight and CornerRadius, not inset by BorderThickness. It returns null for a null
        /// border or a zero size. With a 100x50 border and radius 10 everywhere, the path runs
        /// (10,0) to (90,0), arcs to (100,10), goes down to (100,40), arcs to (90,50), and so on,
        /// arcing back to (10,0).
        /// </summary>
        public static Geometry GetGeometry(this Border myBorder)
        {
            if (myBorder == null)
                return (null);

            Double width = myBorder.ActualWidth;
            Double height = myBorder.ActualHeight;
            if (!((width > 0) && (height > 0)))
                return (null);

            PathFigure figure = new PathFigure() { IsClosed = true, StartPoint = new Point(myBorder.CornerRadius.TopLeft, 0) };
            figure.Segments.Add(new LineSegment() { Point = new Point(width - myBorder.CornerRadius.TopRight, 0) });
            figure.Segments.Add(new ArcSegment() { Point = new Point(width, myBorder.CornerRadius.TopRight), Size = new Size(myBorder.CornerRadius.TopRight, myBorder.CornerRadius.TopRight), SweepDirection = SweepDirection.Clockwise });
            figure.Segments.Add(new LineSegment() { Point = new Point(width, height - myBorder.CornerRadius.BottomRight) });
            figure.Segments.Add(new ArcSegment() { Point = new Point(width - myBorder.CornerRadius.BottomRight, height), Size = new Size(myBorder.CornerRadius.BottomRight, myBorder.CornerRadius.BottomRight), SweepDirection = SweepDirection.Clockwise });
            figure.Segments.Add(new LineSegment() { Point = new Point(myBorder.CornerRadius.BottomLeft, height) });
            figure.Segments.Add(new ArcSegment() { Point = new Point(0, height - myBorder.CornerRadius.BottomLeft), Size = new Size(myBorder.CornerRadius.BottomLeft, myBorder.CornerRadius.BottomLeft), SweepDirection = SweepDirection.Clockwise });
            figure.Segments.Add(new LineSegment() { Point = new Point(0, myBorder.CornerRadius.TopLeft) });
            figure.Segments.Add(new ArcSegment() { Point = new Point(myBorder.CornerRadius.TopLeft, 0), Size = new Size(myBorder.CornerRadius.TopLeft, myBorder.CornerRadius.TopLeft), SweepDirection = SweepDirection.Clockwise });
            PathGeometry g = new PathGeometry();
            g.Figures.Add(figure);
            return (g);
        }

        /// <summary>
        /// Hit-tests at a host-coordinate point. A null subtree falls back to
        /// Tools.GetRootVisual(), and if that is also null nothing is yielded. Results keep
        /// VisualTreeHelper's order and are filtered to T.
        /// </summary>
        public static IEnumerable<T> FindElementsInHostCoordinates<T>(Point intersectingPoint, UIElement subtree) where T : UIElement
        {
            if (subtree == null)
            {
                subtree = Tools.GetRootVisual();
                if (subtree == null)
                    yield break;
            }

            foreach (UIElement e2 in VisualTreeHelper.FindElementsInHostCoordinates(intersectingPoint, subtree))
            {
                if (e2 is T)
                    yield return (e2 as T);
            }
        }

        /// <summary>
        /// Rectangle variant of the point overload, with the same root fallback and type filter,
        /// yielding elements that intersect intersectingRect.
        /// </summary>
        public static IEnumerable<T> FindElementsInHostCoordinates<T>(Rect intersectingRect, UIElement subtree)
            where T : UIElement
        {
            if (subtree == null)
            {
                subtree = Tools.GetRootVisual();
                if (subtree == null)
                    yield break;
            }

            foreach (UIElement e2 in VisualTreeHelper.FindElementsInHostCoordinates(intersectingRect, subtree))
            {
                if (e2 is T)
                    yield return (e2 as T);
            }
        }

        public static void CancelDrag(Thumb thumb)
        {
            // CancelDrag is called only while the thumb is dragging and CaptureMouse returns
            // false. Otherwise the drag is left running.
            if ((thumb != null) && thumb.IsDragging && (!thumb.CaptureMouse()))
                thumb.CancelDrag();
        }
    }
}
