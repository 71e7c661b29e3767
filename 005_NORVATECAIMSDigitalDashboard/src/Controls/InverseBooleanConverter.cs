/*
 * Negates a bool for WPF bindings. Convert throws InvalidOperationException unless the target type
 * is bool, then returns the inverse. ConvertBack always throws NotSupportedException, so it only
 * supports one-way bindings.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool)) throw new InvalidOperationException("The target must be a boolean"); return !(bool)value; 
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }
}
