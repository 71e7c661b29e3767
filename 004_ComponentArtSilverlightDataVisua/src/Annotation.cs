/*
 * Represents a templated gauge annotation with text, a text style and a numeric value, each stored
 * as a dependency property. Every property sends its change callback through a static handler to
 * an instance method. That method raises PropertyChanged with the property's name, so bindings and
 * listeners see changes whether they were made from XAML, styles or code.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Resources;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class Annotation : Control, INotifyPropertyChanged
    {
        public Annotation() {
			// Makes the default style lookup use this type, so the control picks up the template
			// defined for Annotation.
			DefaultStyleKey = typeof(Annotation);
        }

        /// <summary>
        /// The static callback casts the sender back to Annotation and forwards the typed old and
        /// new values; Text and Value repeat the same pattern.
        /// </summary>
        public static readonly DependencyProperty TextStyleProperty = 
            DependencyProperty.Register("TextStyle", typeof(Style), typeof(Annotation), new PropertyMetadata((PropertyChangedCallback)OnTextStyleChanged));
        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }
        private static void OnTextStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((Annotation)o).OnTextStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }
        private void OnTextStyleChanged(Style oldValue, Style newValue) { OnPropertyChanged("TextStyle"); }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(Annotation), new PropertyMetadata((PropertyChangedCallback)OnTextChanged));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        private static void OnTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((Annotation)o).OnTextChanged((string)e.OldValue, (string)e.NewValue);
        }
        private void OnTextChanged(string oldValue, string newValue) { OnPropertyChanged("Text"); }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Annotation), new PropertyMetadata((PropertyChangedCallback)OnValueChanged));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((Annotation)o).OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnValueChanged(double oldValue, double newValue) 
        {
            OnPropertyChanged("Value");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called from the three change handlers; the name passed must match the CLR property name
        /// for bindings on that property to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps the null check and the call on the same instance
            // even if a handler is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
