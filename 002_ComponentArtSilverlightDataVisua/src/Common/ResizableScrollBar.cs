/*
 * A scrollbar whose thumb has resize handles at one or both ends. Dragging a handle changes
 * ViewportSize instead of only scrolling, and Value is moved so the opposite edge stays put.
 * OnApplyTemplate finds the handle thumbs and wires their drag events. UpdateThumbSize then
 * shrinks the middle thumb by the handles' extent. Each drag snapshots Value and ViewportSize at
 * DragStarted and adds pixel deltas to that snapshot. The result is clamped to
 * MinimumViewportSize, MaximumViewportSize and the room left on the track, then written to Value
 * and ViewportSize. ThumbTrack is raised while dragging and EndScroll when the drag ends.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    [TemplatePart(Name = "HorizontalSmallDecrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "HorizontalLargeIncrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "HorizontalLargeDecrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "HorizontalSmallIncrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "VerticalThumbBottom", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalSmallDecrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "HorizontalThumbLeft", Type = typeof(Thumb))]
    [TemplatePart(Name = "HorizontalThumbRight", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalRoot", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "VerticalLargeIncrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "VerticalLargeDecrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "VerticalSmallIncrease", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "HorizontalThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalThumbTop", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "HorizontalRoot", Type = typeof(FrameworkElement))]
    [ContentProperty("Content")]
    public class ResizableScrollBar : ScrollBar
    {
        public static readonly System.Windows.DependencyProperty ResizeHandleVisibilityProperty = System.Windows.DependencyProperty.Register("ResizeHandleVisibility", typeof(Visibility), typeof(ResizableScrollBar), new PropertyMetadata(OnResizeHandleVisibilityChanged));

        public ResizableScrollBar()
        {
            DefaultStyleKey = typeof(ResizableScrollBar);
        }

        /// <summary>
        /// Resize handles found by name in OnApplyTemplate; any may be null, and each use checks
        /// for that.
        /// </summary>
        private Thumb horizontalThumbDecrease;
        private Thumb horizontalThumbIncrease;
        private Thumb verticalThumbIncrease;
        private Thumb verticalThumbDecrease;
        /// <summary>
        /// Viewport size summed over the current drag without clamping. Dragging past a bound and
        /// back therefore returns to the same size.
        /// </summary>
        private double actualViewportSize;

        /// <summary>
        /// Raised from OnViewportSizeChanged, so it also fires for the ViewportSize writes made by
        /// the drag handlers.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ViewportSizeChanged;

        private void RaiseViewportSizeChangedEvent(double oldValue, double newValue)
        {
            if (ViewportSizeChanged != null)
            {
                ViewportSizeChanged(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        public Visibility ResizeHandleVisibility
        {
            get { return (Visibility)GetValue(ResizeHandleVisibilityProperty); }
            set { SetValue(ResizeHandleVisibilityProperty, value); }
        }

        private static void OnResizeHandleVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ResizableScrollBar scrollBar = (ResizableScrollBar)o;
        }

        /// <summary>
        /// NaN means no bound. The drag handlers read a NaN minimum as 0 and a NaN maximum as the
        /// whole Maximum minus Minimum range.
        /// </summary>
        public static readonly DependencyProperty MinimumViewportSizeProperty = DependencyProperty.Register("MinimumViewportSize", typeof(double), typeof(ResizableScrollBar), new PropertyMetadata(double.NaN, OnMinimumViewportSizeChanged));

        public double MinimumViewportSize
        {
            get { return (double)GetValue(MinimumViewportSizeProperty); }
            set { SetValue(MinimumViewportSizeProperty, value); }
        }

        private static void OnMinimumViewportSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ResizableScrollBar scrollBar = (ResizableScrollBar)o;
            scrollBar.OnMinimumViewportSizeChanged((double)e.OldValue, (double)e.NewValue);

        }

        /// <summary>
        /// A new bound calls OnOrientationChanged, the same step that ends OnApplyTemplate.
        /// </summary>
        private void OnMinimumViewportSizeChanged(double oldValue, double newValue)
        {
            OnOrientationChanged();
        }

        public static readonly DependencyProperty MaximumViewportSizeProperty = DependencyProperty.Register("MaximumViewportSize", typeof(double), typeof(ResizableScrollBar), new PropertyMetadata(double.NaN, OnMaximumViewportSizeChanged));

        public double MaximumViewportSize
        {
            get { return (double)GetValue(MaximumViewportSizeProperty); }
            set { SetValue(MaximumViewportSizeProperty, value); }
        }

        private static void OnMaximumViewportSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ResizableScrollBar scrollBar = (ResizableScrollBar)o;
            scrollBar.OnMaximumViewportSizeChanged((double)e.OldValue, (double)e.NewValue);

        }

        private void OnMaximumViewportSizeChanged(double oldValue, double newValue)
        {
            OnOrientationChanged();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            horizontalThumbIncrease = GetTemplateChild("HorizontalThumbIncrease") as Thumb;
            horizontalThumbDecrease = GetTemplateChild("HorizontalThumbDecrease") as Thumb;
            verticalThumbIncrease = GetTemplateChild("VerticalThumbIncrease") as Thumb;
            verticalThumbDecrease = GetTemplateChild("VerticalThumbDecrease") as Thumb;

            // Horizontal and vertical handles share one set of handlers; the handlers read
            // Orientation to pick the horizontal or vertical drag change.
            if (horizontalThumbIncrease != null)
            {
                horizontalThumbIncrease.DragStarted += new DragStartedEventHandler(ThumbIncrease_DragStarted);
                horizontalThumbIncrease.DragDelta += new DragDeltaEventHandler(ThumbIncrease_DragDelta);
                horizontalThumbIncrease.DragCompleted += new DragCompletedEventHandler(ThumbIncrease_DragCompleted);
                horizontalThumbIncrease.MouseEnter += new MouseEventHandler(ThumbIncrease_MouseEnter);
            }
            if (horizontalThumbDecrease != null)
            {
                horizontalThumbDecrease.DragStarted += new DragStartedEventHandler(ThumbDecrease_DragStarted);
                horizontalThumbDecrease.DragDelta += new DragDeltaEventHandler(ThumbDecrease_DragDelta);
                horizontalThumbDecrease.DragCompleted += new DragCompletedEventHandler(ThumbDecrease_DragCompleted);
                horizontalThumbDecrease.MouseEnter += new MouseEventHandler(ThumbDecrease_MouseEnter);
            }

            if (verticalThumbIncrease != null)
            {
                verticalThumbIncrease.DragStarted += new DragStartedEventHandler(ThumbIncrease_DragStarted);
                verticalThumbIncrease.DragDelta += new DragDeltaEventHandler(ThumbIncrease_DragDelta);
                verticalThumbIncrease.DragCompleted += new DragCompletedEventHandler(ThumbIncrease_DragCompleted);
                verticalThumbIncrease.MouseEnter += new MouseEventHandler(ThumbIncrease_MouseEnter);
            }
            if (verticalThumbDecrease != null)
            {
                verticalThumbDecrease.DragStarted += new DragStartedEventHandler(ThumbDecrease_DragStarted);
                verticalThumbDecrease.DragDelta += new DragDeltaEventHandler(ThumbDecrease_DragDelta);
                verticalThumbDecrease.DragCompleted += new DragCompletedEventHandler(ThumbDecrease_DragCompleted);
                verticalThumbDecrease.MouseEnter += new MouseEventHandler(ThumbDecrease_MouseEnter);
            }

            OnOrientationChanged();
        }

        protected override void OnViewportSizeChanged(double oldValue, double newValue)
        {
            base.OnViewportSizeChanged(oldValue, newValue);
            RaiseViewportSizeChangedEvent(oldValue, newValue);
        }

        /// <summary>
        /// Adds the size along the orientation plus both margins of each handle that exists and is
        /// not collapsed. Two 8-pixel handles with 1-pixel margins give 20.
        /// </summary>
        private double GetResizeMin()
        {
            double min = 0;

            if (this.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                if (horizontalThumbIncrease != null && horizontalThumbIncrease.Visibility != Visibility.Collapsed)
                    min += horizontalThumbIncrease.ActualWidth + horizontalThumbIncrease.Margin.Left + horizontalThumbIncrease.Margin.Right;
                if (horizontalThumbDecrease != null && horizontalThumbDecrease.Visibility != Visibility.Collapsed)
                    min += horizontalThumbDecrease.ActualWidth + horizontalThumbDecrease.Margin.Left + horizontalThumbDecrease.Margin.Right;
            }
            else
            {
                if (verticalThumbIncrease != null && verticalThumbIncrease.Visibility != Visibility.Collapsed)
                    min += verticalThumbIncrease.ActualHeight + verticalThumbIncrease.Margin.Top + verticalThumbIncrease.Margin.Bottom;
                if (verticalThumbDecrease != null && verticalThumbDecrease.Visibility != Visibility.Collapsed)
                    min += verticalThumbDecrease.ActualHeight + verticalThumbDecrease.Margin.Top + verticalThumbDecrease.Margin.Bottom;
            }

            return min;
        }

        /// <summary>
        /// Adds the handle extent to the base minimum so the thumb, handles included, cannot shrink
        /// below what the handles need.
        /// </summary>
        public override double GetThumbMin()
        {
            return base.GetThumbMin() + GetResizeMin();
        }

        /// <summary>
        /// Gets the viewport's pixel length from GetViewportLength and gives the middle thumb that
        /// length minus the handles, since the handles fill the rest. It returns NaN when the range
        /// is zero or the length does not fit the track or control, and 0 when the track is 0; in
        /// both cases both thumbs are collapsed.
        /// </summary>
        protected override double UpdateThumbSize(double trackLength)
        {
            double thumbLength = double.NaN;
            double max = Maximum;
            double min = Minimum;
            bool valid = trackLength > 0;

            if (valid)
            {
                if (this.Orientation == System.Windows.Controls.Orientation.Horizontal && horizontalThumb != null)
                {
                    if (max - min != 0)
                        thumbLength = GetViewportLength(trackLength);

                    if ((max - min) == 0 || thumbLength > ActualWidth || thumbLength > trackLength || thumbLength <= 0)
                    {
                        valid = false;
                    }
                    else
                    {
                        horizontalThumb.Visibility = Visibility.Visible;
                        horizontalThumb.Width = thumbLength - GetResizeMin();
                    }
                }
                else if (this.Orientation == System.Windows.Controls.Orientation.Vertical && verticalThumb != null)
                {
                    if (max - min != 0)
                        thumbLength = GetViewportLength(trackLength);

                    if ((max - min) == 0 || thumbLength > ActualHeight || thumbLength > trackLength || thumbLength <= 0)
                    {
                        valid = false;
                    }
                    else
                    {
                        verticalThumb.Visibility = Visibility.Visible;
                        verticalThumb.Height = thumbLength - GetResizeMin();
                    }
                }
            }

            if (!valid)
            {
                if (trackLength == 0)
                    thumbLength = 0;

                if (horizontalThumb != null)
                    horizontalThumb.Visibility = Visibility.Collapsed;
                if (verticalThumb != null)
                    verticalThumb.Visibility = Visibility.Collapsed;
            }

            return thumbLength;
        }

        private void ThumbIncrease_MouseEnter(object sender, MouseEventArgs e)
        {
            Utils.Visual.CancelDrag(sender as Thumb);
        }

        /// <summary>
        /// Snapshots Value and ViewportSize; each later DragDelta adds to these snapshots rather
        /// than reading the clamped properties back.
        /// </summary>
        private void ThumbIncrease_DragStarted(object sender, DragStartedEventArgs e)
        {
            actualValue = Value;
            actualViewportSize = ViewportSize;
        }

        private void ThumbIncrease_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RaiseScrollEvent(ScrollEventType.EndScroll);
        }

        /// <summary>
        /// Grows or shrinks the viewport from its far edge while keeping the near edge where it
        /// was.
        /// </summary>
        private void ThumbIncrease_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double trackLength = GetTrackLength();

            double thumbLength = UpdateThumbSize(trackLength);
            // Deltas are measured against the track less the handles; with no room left the drag
            // step is ignored.
            trackLength -= GetThumbMin();

            if (trackLength <= 0)
                return;

            // The pixel change becomes a share of the track. On a 200-pixel usable track, a
            // 20-pixel drag gives 0.1, which adds 10 to the viewport when the range is 100.
            double change = (this.Orientation == System.Windows.Controls.Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange) / trackLength;
            double min = Minimum;
            double max = Maximum;
            double range = max - min;
            double viewport = ViewportSize;
            actualViewportSize += range * change;

            double vMin = !double.IsNaN(MinimumViewportSize) ? MinimumViewportSize : 0;
            double vMax = !double.IsNaN(MaximumViewportSize) ? MaximumViewportSize : range;

            // The viewport may grow only into the space between the thumb's current pixel position
            // and the track's end, and never past vMax.
            double maxViewport = Math.Min(vMax, range - ((actualValue - min) * ((trackLength) - (thumbLength - GetThumbMin())) / trackLength));
            double viewportClamp = Math.Max(vMin, Math.Min(maxViewport, actualViewportSize));

            //Adjust the Value proprotional to adjustments in ViewportSize
            double oldViewportOffset = 1 - viewport / range;
            double newViewportOffset = 1 - viewportClamp / range;
            // Scales Value by the old free share over the new one to keep the near edge fixed.
            // With range 100, Value 50 and viewport 20 growing to 40, the shares are 0.8 and 0.6,
            // so Value becomes 66.7. A viewport that fills the range sends Value to Maximum and
            // avoids dividing by zero.
            actualValue = (newViewportOffset == 0) ? max : (min + (actualValue - min) * oldViewportOffset / newViewportOffset);

            double valueClamp = Math.Max(min, Math.Min(max, actualValue));

            bool valueChanged = Value != valueClamp;

            Value = valueClamp;

            ViewportSize = viewportClamp;

            // ThumbTrack is raised only when the clamped Value moved and is a finite number.
            if (valueChanged && !double.IsNaN(valueClamp) && !double.IsInfinity(valueClamp))
            {
                RaiseScrollEvent(ScrollEventType.ThumbTrack);
            }
        }


        private void ThumbDecrease_MouseEnter(object sender, MouseEventArgs e)
        {
            Utils.Visual.CancelDrag(sender as Thumb);
        }

        private void ThumbDecrease_DragStarted(object sender, DragStartedEventArgs e)
        {
            actualValue = Value;
            actualViewportSize = ViewportSize;
        }

        private void ThumbDecrease_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RaiseScrollEvent(ScrollEventType.EndScroll);
        }

        /// <summary>
        /// Grows or shrinks the viewport from its near edge while keeping the far edge at the same
        /// pixel position.
        /// </summary>
        private void ThumbDecrease_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double trackLengthInitial = GetTrackLength();
            double trackLengthAdjusted = trackLengthInitial;

            double thumbLength = UpdateThumbSize(trackLengthAdjusted);
            double thumbMin = GetThumbMin();

            trackLengthAdjusted -= thumbMin;

            if (trackLengthAdjusted <= 0)
                return;

            double min = Minimum;
            double max = Maximum;
            double range = max - min;
            // Pixel position of the thumb's far edge. With a 200-pixel track, a 40-pixel thumb,
            // range 100 and Value 50, it is 50 * 160 / 100 + 40 = 120.
            double thumbOffset = ((Value - min) * (trackLengthInitial - thumbLength)) / range + thumbLength;

            // Negated so that dragging the near handle toward the start of the track enlarges the
            // viewport.
            double change = -1 * (this.Orientation == System.Windows.Controls.Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange) / trackLengthAdjusted;
            actualViewportSize += range * change;

            double vMin = !double.IsNaN(MinimumViewportSize) ? MinimumViewportSize : 0;
            double vMax = !double.IsNaN(MaximumViewportSize) ? MaximumViewportSize : range;
            
            // The viewport can grow only as far as the space before the fixed far edge, less the
            // handles.
            double maxViewport = Math.Min(vMax, (range * (thumbOffset - thumbMin)) / ((trackLengthInitial) - (thumbMin)));
            double viewportClamp = Math.Max(vMin, Math.Min(maxViewport, actualViewportSize));

            double viewportLength = GetViewportLength(trackLengthInitial, viewportClamp);
            // Picks the Value whose thumb ends at thumbOffset. In the example above, a 60-pixel
            // viewport gives 100 * 60 / 140 = 42.9, which starts the thumb at 60 and ends it at
            // 120. A viewport as long as the track sends Value to Minimum and avoids dividing by
            // zero.
            actualValue = (trackLengthInitial == viewportLength) ? min : (min + (range * (thumbOffset - viewportLength)) / (trackLengthInitial - viewportLength));

            double valueClamp = Math.Max(min, Math.Min(max, actualValue));

            bool valueChanged = Value != valueClamp;
            Value = valueClamp;

            ViewportSize = viewportClamp;

            if (valueChanged && !double.IsNaN(valueClamp) && !double.IsInfinity(valueClamp))
            {
                RaiseScrollEvent(ScrollEventType.ThumbTrack);
            }
        }
    }
}
