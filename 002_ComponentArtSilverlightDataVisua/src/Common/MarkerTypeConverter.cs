using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Utils;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Converts string values into <see cref="Marker"/> instances.
    /// </summary>
    public class MarkerTypeConverter : TypeConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerTypeConverter"/> class.
        /// </summary>
        public MarkerTypeConverter()
        {
        }

        /// <summary>
        /// Determines whether this converter can convert an object of the specified source type to the native type of the converter.
        /// </summary>
        /// <param name="context">The object or call stack representing the source type.</param>
        /// <param name="sourceType">The source type.</param>
        /// <returns><b>True</b> if this converter can perform the conversion; otherwise, <b>false</b></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the specified value object to the native type of the converter.
        /// </summary>
        /// <param name="context">The object or call stack representing the source type.</param>
        /// <param name="culture">The system globalization details for the culture.</param>
        /// <param name="value">The actual value.</param>
        /// <returns>A Marker instance representing the specified value. </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object ret;
            // A null value throws NullReferenceException here before any conversion is tried.
            if (value.GetType() == typeof(string))
            {
                try
                {
                    // The tag marks markers built from a name so they can be told apart from
                    // markers built in code.
                    ret = new Marker((string)value) { Tag = "Created from name" };
                }
                catch
                {
                    ret = new Marker();
                }
            }
            else
            {
                // Non-string values go to the base TypeConverter, which throws when it cannot
                // convert them.
                return base.ConvertFrom(context, culture, value);
            }

            return ret;
        }
    }
}
