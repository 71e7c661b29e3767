/*
 * Stores a method parameter's Name as a Silverlight dependency property, so the value takes part
 * in the property system and can be set through bindings. Every change to Name passes from the
 * registered static callback to an instance OnNameChanged that receives the old and new values.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    public class SoapMethodParameter : MethodParameter
    {
        #region Dependency properties

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name",
            typeof(string),
            typeof(SoapMethodParameter),
            new PropertyMetadata(new PropertyChangedCallback(OnNameChanged)));

        #endregion Dependency properties

        #region Constructors

        public SoapMethodParameter() { }

        #endregion Constructors

        #region Properties

        public string Name
        {
            get { return (string)this.GetValue(NameProperty); }
            set { this.SetValue(NameProperty, value); }
        }

        #endregion Properties

        #region Private methods

        /// <summary>
        /// The cast holds because the property is registered with SoapMethodParameter as owner; the
        /// instance overload below has an empty body.
        /// </summary>
        private static void OnNameChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SoapMethodParameter parameter = (SoapMethodParameter)o;
            parameter.OnNameChanged((string)e.OldValue, (string)e.NewValue);
        }

        private void OnNameChanged(string oldValue, string newValue)
        {
        }

        #endregion Private methods
    }
}
