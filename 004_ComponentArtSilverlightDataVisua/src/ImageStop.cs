using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    /// <summary>
    /// ImageStops supply palette information for the appearance of
    /// an Image control based on a numeric value that the pointer takes.
    /// The ActualValue property determines how image stop  information is 
    /// applied. Specifically color or Image URI will be output.
    /// </summary>
    /// 
    [ContentProperty("ImageSource")]
    public sealed class ImageStop : DependencyObject
    {
        public ImageStop()
        {
        }

        /// <summary>
        /// No default metadata, so the source is null until set.
        /// </summary>
        public static DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(
                "ImageSource",
                typeof(string),
                typeof(ImageStop),
                null
            );

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public static DependencyProperty OffsetProperty =
            DependencyProperty.Register(
                "Offset",
                typeof(double),
                typeof(ImageStop),
                new PropertyMetadata(0.0)
            );

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
    }
}
