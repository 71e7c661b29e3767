/*
 * Extends ScaleLayout with an Orientation dependency property registered without metadata, so
 * setting it raises no change callback here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class LinearScaleLayout : ScaleLayout
    {
        public static DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LinearScaleLayout), null);
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
