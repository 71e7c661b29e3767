/*
 * Stretches a bar visual between two rectangles. When the animation becomes Ready, it reads the
 * bar's device rectangle from its DataPointBarVisualBuilder. It uses that rectangle for any
 * missing From or To value, then shifts all three rectangles into coordinates relative to the
 * bar's Canvas.Left and Canvas.Top. A flag makes that shift happen only once.
 */
using System.Linq;
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Stretches bars from a source position/size to a target position/size
    /// </summary>
    public class DataPointBarStretchAnimator : ComponentArt.Silverlight.DataVisualization.Utils.StretchAnimator
    {
        /// <param name="dataPoint">The <see cref="DataPoint"/> whose visual will be stretched</param>
        public DataPointBarStretchAnimator(DataPoint dataPoint)
        {
            this.dataPoint = dataPoint;
        }

        public override void SetStatus(Animator.AnimationStatus status)
        {
            // Only the Ready status prepares the rectangles; any other status goes straight to the
            // base.
            if (status == Animator.AnimationStatus.Ready)
            {
                this.bar = this.dataPoint.MainVisual;
                // With no main visual, it returns without calling base.SetStatus.
                if (this.bar == null) return;
                this.TargetObject = this.bar;
                // Prevents the Canvas offset from being subtracted again if Ready is set a second
                // time.
                if (!this.rectsTransformed)
                {
                    rectsTransformed = true;

                    // The cast assumes the data point is built by a DataPointBarVisualBuilder and
                    // throws otherwise.
                    Rect barRect = ((DataPointBarVisualBuilder)(this.dataPoint.Builder)).DeviceRect();
                    this.OrigRect = barRect;

                    double left = (double)(this.bar.GetValue(Canvas.LeftProperty));
                    double top = (double)(this.bar.GetValue(Canvas.TopProperty));
                    // Missing endpoints default to the bar's current rectangle, so a stretch set
                    // only one way animates to or from where the bar stands.
                    if (!this.FromRect.HasValue)
                        this.FromRect = this.OrigRect;
                    if (!this.ToRect.HasValue)
                        this.ToRect = this.OrigRect;

                    // Converts to the bar's local space; for example, a device rect of 110, 50,
                    // 20, 100 with left 100 and top 40 becomes 10, 10, 20, 100.
                    this.OrigRect = new Rect(
                        this.OrigRect.Value.X - left,
                        this.OrigRect.Value.Y - top,
                        this.OrigRect.Value.Width,
                        this.OrigRect.Value.Height);

                    this.FromRect = new Rect(
                       this.FromRect.Value.X - left,
                       this.FromRect.Value.Y - top,
                       this.FromRect.Value.Width,
                       this.FromRect.Value.Height);

                    this.ToRect = new Rect(
                       this.ToRect.Value.X - left,
                       this.ToRect.Value.Y - top,
                       this.ToRect.Value.Width,
                       this.ToRect.Value.Height);
                }
            }
            // The base receives the status only after the rectangles are in local coordinates.
            base.SetStatus(status);
        }

        private string Txt(Rect rect)
        {
            // Rounds each value to a whole number, separated by spaces.
            return (rect.X.ToString("####0") + " " +
                rect.Y.ToString("####0") + " " +
                rect.Width.ToString("####0") + " " +
                rect.Height.ToString("####0"));
        }

        DataPoint dataPoint;
        FrameworkElement bar;
        bool rectsTransformed;
    }
}
