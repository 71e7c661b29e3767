/*
 * Converts between a Color and a new SolidColorBrush for bindings, returning null for any other
 * input in either direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using System.Globalization;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
	/// <summary>
	/// Converts a Color to a SolidColorBrush.
	/// </summary>
	public class ColorToBrush : IValueConverter
	{
		/// <summary>
		/// Each call builds a new brush, so two conversions of one color give distinct brush
		/// objects; targetType, parameter and culture are ignored.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Color)
			{
				return new SolidColorBrush((Color)value);
			}
			else
			{
				return null;
			}
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is SolidColorBrush)
			{
				return ((SolidColorBrush)value).Color;
			}
			else
			{
				return null;
			}
		}
	}
}
