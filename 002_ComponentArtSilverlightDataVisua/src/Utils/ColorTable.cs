/*
 * Holds an ordered list of colors and lets it be written as one comma-separated string, for
 * example in XAML. The converter splits the text on commas and turns each piece into a Color with
 * StringToColor.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Represents a collection of colors that can be converted
    /// from a comma-separated string.
    /// </summary>
    [TypeConverter(typeof(ColorTableConverter))]
    public class ColorTable : Collection<Color>
    {
        public ColorTable(): base()
        {

        }
    }

    public class ColorTableConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                // Pieces are not trimmed or filtered, so each one, including any surrounding
                // spaces or an empty piece, is passed to StringToColor as it stands.
                string[] s = ((string)value).Split(new char[] { ',' });

                ColorTable result = new ColorTable();
                for(int i=0;i<s.Length;i++)
                    result.Add((Color)new StringToColor().Convert(s[i], typeof(Color), null, culture));
                return result;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
