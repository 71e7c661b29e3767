/*
 * Sizes its content to the largest box of a fixed width-to-height ratio that fits the space
 * offered, anchored at the top-left corner. Measure and arrange run the same fit calculation, and
 * arrange places every child in that one rectangle. Changing AspectRatio invalidates measure, so
 * both passes run again with the new ratio. If the ratio is NaN or either dimension is infinite,
 * the panel uses the base Panel sizing instead.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
  public class AspectPanel : Panel
  {
    /// <summary>
    /// The default of NaN means no ratio is set, so the panel uses base Panel sizing until a value
    /// is assigned.
    /// </summary>
    public static readonly DependencyProperty AspectRatioProperty = DependencyProperty.Register("AspectRatio", typeof(double), typeof(AspectPanel), new PropertyMetadata(double.NaN, OnAspectRatioChanged));

    public AspectPanel()
    {
      // Stretching makes the parent offer the full slot, which gives the fit calculation the whole
      // space to work in.
      this.HorizontalAlignment = HorizontalAlignment.Stretch;
      this.VerticalAlignment = VerticalAlignment.Stretch;
    }

    [TypeConverter(typeof(AspectRatioConverter))]
    public double AspectRatio
    {
      get { return (double)GetValue(AspectRatioProperty); }
      set { SetValue(AspectRatioProperty, value); }
    }


    static void OnAspectRatioChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var aspectPanel = (AspectPanel)o;
      aspectPanel.OnAspectRatioChanged((double)e.OldValue, (double)e.NewValue);
    }


    void OnAspectRatioChanged(double oldValue, double newValue)
    {
      // Invalidating measure also triggers a new arrange, so the children are resized to the new
      // ratio.
      InvalidateMeasure();
    }


    protected override Size MeasureOverride(Size availableSize)
    {
      foreach (UIElement child in Children)
      {
        // Children are measured with the full available size before the ratio box is worked out.
        child.Measure(availableSize);
      }

      var aspectRatio = this.AspectRatio;

      // An unbounded dimension leaves no box to fit into, so the base result is returned.
      if (double.IsNaN(aspectRatio) || double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
      {
        return base.MeasureOverride(availableSize);
      }

      // A zero height is replaced by 1 to avoid dividing by zero, so 300x0 gives an available
      // ratio of 300.
      var availableAspectRatio = availableSize.Width / (availableSize.Height == 0 ? 1.0 : (double)availableSize.Height);

      double width, height;

      // With 400x300 available (ratio about 1.33), a ratio of 2 gives 400x200, and a ratio of 1
      // takes the else branch and gives 300x300.
      if (availableAspectRatio < aspectRatio)
      {
        width = availableSize.Width;
        height = aspectRatio == 0 ? 0 : width / aspectRatio;
      }
      else
      {
        height = availableSize.Height;
        width = height * aspectRatio;
      }

      return new Size(width, height);
    }


    protected override Size ArrangeOverride(Size finalSize)
    {
      var aspectRatio = this.AspectRatio;

      // This repeats the measure rules, so the arranged box matches the measured one.
      if (double.IsNaN(aspectRatio) || double.IsInfinity(finalSize.Width) || double.IsInfinity(finalSize.Height))
      {
        return base.ArrangeOverride(finalSize);
      }

      var availableAspectRatio = finalSize.Width / (finalSize.Height == 0 ? 1.0 : (double)finalSize.Height);

      double width, height;

      if (availableAspectRatio < aspectRatio)
      {
        width = finalSize.Width;
        height = aspectRatio == 0 ? 0 : width / aspectRatio;
      }
      else
      {
        height = finalSize.Height;
        width = height * aspectRatio;
      }

      foreach (UIElement child in Children)
      {
        // Each child gets the same origin-anchored rectangle and is not centred in any space left
        // over.
        child.Arrange(new Rect { X = 0, Y = 0, Width = width, Height = height });
      }

      return base.ArrangeOverride(new Size(width, height));
    }
  }
}
