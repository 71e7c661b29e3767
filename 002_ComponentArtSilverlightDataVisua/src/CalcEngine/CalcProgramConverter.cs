/*
 * Lets XAML and other type-converter users turn a string into a CalcProgram by assigning the
 * string as its Source, which parses it immediately; conversion in the other direction is not
 * offered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
	public class CalcProgramConverter : System.ComponentModel.TypeConverter
	{

		#region TypeConverter

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string)) return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Only string input is handled here; every other type goes to the base converter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value.GetType() == typeof(string))
			{
				return new CalcProgram() { Source = (string)value };
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Reports that conversion to any type is unsupported.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <summary>
		/// Returns the boolean false instead of a converted value.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return false;
		}

		#endregion
	}

}
