/*
 * Animates a UIElement's scale and offset through a ScaleTransform and a TranslateTransform, which
 * it makes on first use and sets as the element's render transform. StartTransform and
 * EndTransform each give four values: scale X, scale Y, offset X and offset Y. Without rectangles,
 * the start shrinks the axis that StretchKind names to zero, and the end is the identity. With
 * OrigRect and FromRect or ToRect, the values map OrigRect onto that rectangle. SetStatus and
 * GetStoryboard both put the start values on the element first, so it shows its start state before
 * the storyboard runs.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Stretches its target out of one edge, or, where rectangles are given, moves and sizes it
    /// from FromRect to ToRect, both measured in the space where the target fills OrigRect.
    /// </summary>
    public class StretchAnimator : Animator
    {
        #region Kind

        public enum Kind
        {
            BottomUp,
            TopDown,
            LeftRight,
            RightLeft
        }

        #endregion

        #region Properties

        public Kind StretchKind { get; set; }

        public Rect? OrigRect { get; set; }

        public Rect? FromRect { get; set; }

        public Rect? ToRect { get; set; }

        #endregion

        #region Fields

        ScaleTransform scale;
        TranslateTransform translate;

        #endregion

        #region Animator

        public override void SetStatus(AnimationStatus status)
        {
            if (status == AnimationStatus.Initial || status == AnimationStatus.Begin)
                ApplyTransform(StartTransform());
        }

        public override Storyboard GetStoryboard(double allowedTimeMs)
        {
            // This call also creates the transforms that the four animations below target. A
            // target that is not a UIElement gets no storyboard.
            if (!ApplyTransform(StartTransform()))
                return null;
            double[] from = StartTransform();
            double[] to = EndTransform();
            return CreateStoryboard(allowedTimeMs,
                CreateAnimation(scale, "ScaleX", from[0], to[0]),
                CreateAnimation(scale, "ScaleY", from[1], to[1]),
                CreateAnimation(translate, "X", from[2], to[2]),
                CreateAnimation(translate, "Y", from[3], to[3]));
        }

        #endregion

        #region Private methods

        // Scale X, scale Y, offset X, offset Y.
        double[] StartTransform()
        {
            if (OrigRect.HasValue && FromRect.HasValue)
                return Mapping(FromRect.Value);
            // A horizontal kind starts with scale X zero and a vertical kind with scale Y zero.
            // The other axis stays at full size, with no offset.
            return new double[]
            {
                (StretchKind == Kind.LeftRight || StretchKind == Kind.RightLeft) ? 0 : 1,
                (StretchKind == Kind.BottomUp || StretchKind == Kind.TopDown) ? 0 : 1,
                0, 0
            };
        }

        double[] EndTransform()
        {
            if (OrigRect.HasValue && ToRect.HasValue)
                return Mapping(ToRect.Value);
            return new double[] { 1, 1, 0, 0 };
        }

        // The transform that takes OrigRect onto the given rectangle.
        double[] Mapping(Rect rect)
        {
            Rect orig = OrigRect.Value;
            double sx = orig.Width > 0 ? rect.Width / orig.Width : 1;
            double sy = orig.Height > 0 ? rect.Height / orig.Height : 1;
            // Example: OrigRect (10,0,100,50) onto (20,0,50,50) gives sx 0.5, sy 1 and offset X 20
            // − 10·0.5 = 15, so the left edge 10 lands at 10·0.5 + 15 = 20. An axis of zero size
            // keeps scale 1.
            return new double[] { sx, sy, rect.X - orig.X * sx, rect.Y - orig.Y * sy };
        }

        bool ApplyTransform(double[] values)
        {
            UIElement element = TargetObject as UIElement;
            if (element == null)
                return false;
            if (scale == null)
            {
                scale = new ScaleTransform();
                translate = new TranslateTransform();
                TransformGroup group = new TransformGroup();
                group.Children.Add(scale);
                group.Children.Add(translate);
                element.RenderTransform = group;
            }
            bool rects = OrigRect.HasValue && (FromRect.HasValue || ToRect.HasValue);
            // The mapping is computed about the point (0,0), so the rectangle mode needs that
            // origin. Otherwise the element grows from the right edge for RightLeft, from the
            // bottom for BottomUp, and from the top-left corner for the other kinds.
            element.RenderTransformOrigin = rects ? new Point(0, 0) : new Point(
                StretchKind == Kind.RightLeft ? 1 : 0,
                StretchKind == Kind.BottomUp ? 1 : 0);
            scale.ScaleX = values[0];
            scale.ScaleY = values[1];
            translate.X = values[2];
            translate.Y = values[3];
            return true;
        }

        #endregion
    }
}
