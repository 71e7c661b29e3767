/*
 * Chooses an Animator for a data point's main or annotation visual according to
 * DataPointAnimationKind. Growing on bubble and marker charts scales the visual in from its origin
 * rather than stretching it like a bar. Dropping and fading animators target the given visual and
 * return null when it is missing. BarGrowingAnimator picks its stretch direction from the chart's
 * orientation and whether its Y axis is reversed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Helper object to create animators depending on a kind and a ChartBase context.
    /// </summary>
    internal class DataPointAnimator
    {
        internal static Animator GetScaleInMarkerAnimator(DataPoint dataPoint)
        {
            Series series = dataPoint.Series;
            ChartBase chart = series.OwningChart;
            double x = dataPoint.X0Target;
            double y = dataPoint.X1Target;
            double yt = dataPoint.Y1Target;

            // Scales about the visual's own top-left corner.
            return new ScaleInAnimator()
            {
                CenterX = 0,
                CenterY = 0,
                TargetObject = dataPoint.MainVisual,
            };
        }

        internal static Animator GetAnnotationAnimator(DataPointAnimationKind kind, DataPoint dataPoint)
        {
            return GetAnimator(kind, dataPoint, dataPoint.AnnotationVisual);
        }

        internal static Animator GetMainAnimator(DataPointAnimationKind kind, DataPoint dataPoint)
        {
            // The bubble and marker case applies only to the main visual; annotation visuals
            // always use the general switch.
            if (kind == DataPointAnimationKind.Growing)
                if (dataPoint.Series.ActualChartKind == ChartKind.Bubble ||
                    dataPoint.Series.ActualChartKind == ChartKind.Marker)
                    return GetScaleInMarkerAnimator(dataPoint);
            return GetAnimator(kind, dataPoint, dataPoint.MainVisual);
        }

        private static Animator GetAnimator(DataPointAnimationKind kind, DataPoint dataPoint, FrameworkElement dataPointVisual)
        {
            Series series = dataPoint.Series;
            ChartBase chart = series.OwningChart;

            // Growing and Bouncing build animators even for a null visual, the other handled kinds
            // return null for one, and unknown kinds return null, so callers must accept null.
            switch (kind)
            {
                case DataPointAnimationKind.Growing:
                    BarGrowingAnimator anim = new BarGrowingAnimator(dataPoint);
                    // Required because the BarGrowingAnimator constructor targets MainVisual; this
                    // reassignment lets the annotation visual be animated instead.
                    anim.TargetObject = dataPointVisual;
                    return anim;
                case DataPointAnimationKind.Bouncing:
                    return new BarBouncingAnimator(dataPoint) { TargetObject = dataPointVisual };
                case DataPointAnimationKind.Dropping:
                    {
                        if (dataPointVisual == null) return null;
                        System.Random rand = new System.Random();

                        DroppingAnimator anim2 = new DroppingAnimator();
                        anim2.EasingFunction = null;
                        anim2.Duration = 1000;

                        // Positions come from the visual being animated.
                        double left = (double)dataPointVisual.GetValue(Canvas.LeftProperty);
                        double top = (double)dataPointVisual.GetValue(Canvas.TopProperty);
                        // An unplaced visual, such as the annotation canvas, sits at 0, 0; WPF
                        // reports its Canvas.Left and Top as NaN, which an animation cannot take.
                        if (double.IsNaN(left)) left = 0;
                        if (double.IsNaN(top)) top = 0;

                        // Starts at the same left position, two chart heights above; for example,
                        // a height of 300 starts at y = -600 and drops to the placed top.
                        anim2.StartPoint = new Point(left, -2 * chart.CoordinatesMapping.Height);
                        anim2.EndPoint = new Point(left, top);

                        anim2.TargetObject = dataPointVisual;
                        return anim2;
                    }
                case DataPointAnimationKind.FadeIn:
                    {
                        if (dataPointVisual == null) return null;
                        Animator animator = new FadeInAnimator()
                        {
                            TargetObject = dataPointVisual,
                            EasingFunction = null,
                        };
                        return animator;
                    }
                case DataPointAnimationKind.FadeOut:
                    {
                        if (dataPointVisual == null) return null;
                        // A FadeInAnimator run from 1 to 0 serves as the fade-out.
                        ComponentArt.Silverlight.DataVisualization.Utils.FadeInAnimator animator = new FadeInAnimator()
                        {
                            TargetObject = dataPointVisual,
                            From = 1,
                            To = 0,
                        };
                        return animator;
                    }
                default:
                    return null;
            }
        }

        static Random random = new Random(7);

    }

    /// <summary>
    /// Animates a bar from bottom if the axis is not reversed, from top if reversed, horizontally or vertically
    /// </summary>
    public class BarGrowingAnimator : StretchAnimator
    {
        public BarGrowingAnimator(DataPoint dataPoint)
        {
            this.dataPoint = dataPoint;
            this.TargetObject = dataPoint.MainVisual;

            ChartBase chart = dataPoint.Chart;
            // A vertical chart grows bottom-up, or top-down when the Y axis is reversed; a
            // horizontal chart grows left-right, or right-left when reversed.
            if (!chart.IsHorizontal)
            {
                if (chart.YAxis.Reversed)
                    StretchKind = Kind.TopDown;
                else
                    StretchKind = Kind.BottomUp;
            }
            else
            {
                if (chart.YAxis.Reversed)
                    StretchKind = Kind.RightLeft;
                else
                    StretchKind = Kind.LeftRight;
            }
        }

        DataPoint dataPoint;
    }
}
