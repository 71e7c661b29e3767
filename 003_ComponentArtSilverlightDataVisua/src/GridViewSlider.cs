using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  /// <summary>
  /// The pager's slider, which tells when its thumb is taken and let go, so that the page is
  /// changed only once the drag ends.
  /// </summary>
  public class GridViewSlider : Slider
  {
    public event EventHandler<EventArgs> ThumbDragStarted;
    public event EventHandler<EventArgs> ThumbDragCompleted;

    protected override void OnThumbDragStarted(DragStartedEventArgs e)
    {
      base.OnThumbDragStarted(e);
      if (ThumbDragStarted != null)
        ThumbDragStarted(this, EventArgs.Empty);
    }

    protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
    {
      base.OnThumbDragCompleted(e);
      if (ThumbDragCompleted != null)
        ThumbDragCompleted(this, EventArgs.Empty);
    }
  }
}
