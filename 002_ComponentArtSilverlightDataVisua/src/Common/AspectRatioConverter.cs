/*
 * Converts between a double ratio and the "width:height" text used in markup for
 * AspectPanel.AspectRatio. ConvertFrom splits the text on the colon and returns the first number
 * divided by the second, and ConvertTo writes the value back over 1.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
  public class AspectRatioConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string)) return true;
      return base.CanConvertFrom(context, sourceType);
    }


    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value.GetType() == typeof(string))
      {
        var str = value as string;
        if (str == null) throw new ArgumentNullException("value");
        // "16:9" gives 16/9, about 1.778. Anything that is not exactly two parts, or that does not
        // parse, throws a FormatException. TryParse here uses the current culture, not the culture
        // argument.
        var strs = str.Split(':');
        double x, y;
        // A second number of 0 gives infinity, or NaN for "0:0", which AspectPanel treats as
        // having no ratio.
        if ((strs.Length == 2) && double.TryParse(strs[0], out x) && double.TryParse(strs[1], out y))
          return (x / y);
        throw new FormatException("value");
      }
      return base.ConvertFrom(context, culture, value);
    }


    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string)) return true;
      return base.CanConvertTo(context, destinationType);
    }


    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // 1.5 becomes "1.5:1", which ConvertFrom reads back as 1.5.
      if (destinationType == typeof(string))
        return String.Format("{0}:1", (double)value);
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
