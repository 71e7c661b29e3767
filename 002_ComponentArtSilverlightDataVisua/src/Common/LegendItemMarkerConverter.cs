/*
 * Lets a legend item's Marker be given as a string in markup. The string is passed to the Marker
 * constructor as a name, and any failure there is rethrown as an ArgumentException naming the
 * marker.
 */
using System;
using System.Linq;
using Microsoft.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class LegendItemMarkerConverter : TypeConverter
    {
        public LegendItemMarkerConverter() : base() { }

        /// <summary>
        /// Only strings are accepted directly; every other source type is left to the base
        /// TypeConverter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(System.String))
                return true;
            else return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(System.String))
            {
                // Any exception from the Marker constructor, whatever its cause, is replaced by an
                // ArgumentException that carries the requested name.
                try
                {
                    Marker markerFromName =
                        new Marker((string)value)
                        {
                            Tag = "Created from name",
                        };
                    return markerFromName;
                }
                catch
                {
                    throw new ArgumentException("Cannot create legend item: marker '" + (string)value + "' doesn't exist.");
                }
            }
            else return base.ConvertFrom(context, culture, value);
        }
    }
}
