using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a color at a given offset within a ColorStopCollection.
    /// </summary>
    [ContentProperty("Color")]
    public sealed class ColorStop : DependencyObject, INotifyPropertyChanged
    {
        #region Animatable Dependency Properties

        /// <summary>
        /// Identifies the Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(Color?),
            typeof(ColorStop),
            new PropertyMetadata(OnColorChanged));

        /// <summary>
        /// Gets or sets the color that denotes the corresponding region in the gauge.
        /// </summary>
        public Color? Color
        {
            // A null Color means the owning collection supplies the color from its palette, by the
            // stop's sorted position.
            get { return (Color?)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// ColorProperty property changed handler.
        /// </summary>
        /// <param name="o">ColorStop that changed its Color.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ColorStop source = (ColorStop)o;
            source.OnColorChanged((Color?)e.OldValue, (Color?)e.NewValue);
        }

        /// <summary>
        /// ColorProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnColorChanged(Color? oldValue, Color? newValue)
        {
            // The owning ColorStopCollection listens for this event to invalidate its sorted
            // cache, so a color edit is picked up on the next lookup.
            RaisePropertyChanged("Color");
        }

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(ColorStop),
            new PropertyMetadata(OnOffsetChanged));

        /// <summary>
        /// Gets or sets the float point describing where this color begins and ends. Depending on the color mapping mode, the location and scale can be relative to the scale's start / end, or linear based on the Start / End values.
        /// </summary>
        public double Offset
        {
            // Compared as is with the values passed to GetColor: 0..1 in relative mode, scale
            // units in linear mode.
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// OffsetProperty property changed handler.
        /// </summary>
        /// <param name="o">ColorStop that changed its Offset.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ColorStop source = (ColorStop)o;
            source.OnOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// OffsetProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnOffsetChanged(double oldValue, double newValue)
        {
            // An offset change can reorder the stops, so the collection must rebuild its sorted
            // cache. This event triggers that.
            RaisePropertyChanged("Offset");
        }

        #endregion Animatable Dependency Properties

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by the RaisePropertyChanged method whenever a property value is updated.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        private void RaisePropertyChanged(string propertyName)
        {
            // Copied to a local so a handler removed between the check and the call cannot cause a
            // null invocation.
            PropertyChangedEventHandler e = PropertyChanged;
            if (e != null)
            {
                e(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
