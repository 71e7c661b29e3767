/*
 * Places a child element beside an axis so that it spans the device positions of a data range. The
 * child goes into a new StackPanel after an empty Rectangle spacer whose length is the start
 * offset, and the child's own length is set to the span. Vertical orientations first wrap the
 * child in a VerticalContainer; without an axis mapping the child is returned unsized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// XAML content of the element goes into Child.
    /// </summary>
    [ContentProperty("Child")]
    public class ChartLabel : AxisChartAreaMember
    {
        public ChartLabel()
            : base()
        {
            Orientation = ChartLabelOrientation.Horizontal;
        }

        public FrameworkElement Child { get; set; }
        public ChartLabelOrientation Orientation { get; set; }
        public object RangeFrom { get; set; }
        public object RangeTo { get; set; }

        public override void CreateVisual(object context)
        {
            BuildVisual();
        }

        /// <summary>
        /// Rebuilds from scratch on each call by emptying Visual first. Upwards is true only for
        /// ChartLabelOrientation.Vertical; every other non-horizontal orientation gets false.
        /// </summary>
        internal override void BuildVisual()
        {
            Visual.Children.Clear();
            if (Orientation == ChartLabelOrientation.Horizontal)
            {
                Visual.Children.Add(this.EmbedAndAdjustSize(Child));
            }
            else
            {
                VerticalContainer vc = new VerticalContainer();
                vc.Upwards = (Orientation == ChartLabelOrientation.Vertical) ? true : false;
                Utils.Detach(Child);
                vc.Child = Child;
                Visual.Children.Add(EmbedAndAdjustSize(vc));
            }
        }

        /// <summary>
        /// Missing range ends default to the axis's actual min and max and are stored back into
        /// RangeFrom and RangeTo, so later builds reuse them. The start uses the low end (0.0) of
        /// RangeFrom's slot and the end the high end (1.0) of RangeTo's, at logical y 0 for an axis
        /// at the bottom and 1 otherwise.
        /// </summary>
        FrameworkElement EmbedAndAdjustSize(FrameworkElement fe)
        {
            bool mapped = AxisMapping != null;

            double logicalAxisY = 0, rawStart = 0, rawEnd = 0;
            if (mapped)
            {
                if (RangeFrom == null)
                {
                    RangeFrom = AxisMapping.ActualMinValue;
                }
                if (RangeTo == null)
                {
                    RangeTo = AxisMapping.ActualMaxValue;
                }

                logicalAxisY = AxisStackPanel.Position == AxisPosition.Bottom ? 0.0 : 1.0;

                rawStart = AxisMapping.Data2Device(RangeFrom, 0.0, logicalAxisY);
                rawEnd = AxisMapping.Data2Device(RangeTo, 1.0, logicalAxisY);

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation == ChartLabelOrientation.Horizontal ? System.Windows.Controls.Orientation.Vertical :
                    System.Windows.Controls.Orientation.Horizontal;
                Rectangle r = new Rectangle();
                // The spacer length is the smaller device coordinate and the child's length the
                // distance between the two: rawStart 40 and rawEnd 120, or the reverse, give a
                // spacer of 40 and a child 80 long.
                if (Orientation == ChartLabelOrientation.Horizontal)
                {
                    r.Width = Math.Min(rawStart, rawEnd);
                    fe.Width = Math.Abs(rawEnd - rawStart);
                }
                else
                {
                    r.Height = Math.Min(rawStart, rawEnd);
                    fe.Height = Math.Abs(rawEnd - rawStart);
                }
                if (!sp.Children.Contains(r))
                {
                    Utils.Detach(r);
                    sp.Children.Add(r);
                }
                if (!sp.Children.Contains(fe))
                {
                    Utils.Detach(fe);
                    sp.Children.Add(fe);
                }
                return sp;
            }
            else
            {
                return fe;
            }
        }
    }
}
