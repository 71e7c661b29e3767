using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Converts string values to <see cref="DataTemplate"/> instances naming predefined marker templates.
    /// </summary>
    public class MarkerTemplateNameConverter : TypeConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerTemplateNameConverter"/> class.
        /// </summary>
        public MarkerTemplateNameConverter()
        {
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type"/> that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted so a template can be named by an attribute value in XAML; other
            // source types fall back to the base converter.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="T:System.Object"/> to convert.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> that represents the converted value.
        /// </returns>
        /// <exception cref="System.ArgumentException">Value does not represent a template name or is not a string.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                ResourceDictionary d;
                // In design mode the cached templates are bypassed and reloaded from resources on
                // every call; outside it the cache is used once it has been filled.
                if (DesignMode.Active || Marker.predefinedTemplates == null)
                {
                    d = Marker.GetResourceTemplates();
                }
                else
                {
                    d = Marker.predefinedTemplates;
                }

                // Determine if value specifies valid template name
                DataTemplate res = d[(string)value] as DataTemplate;
                // A name missing from the dictionary, or one whose entry is not a DataTemplate,
                // yields null here and becomes an ArgumentException naming the requested template.
                if (res == null)
                {
                    throw new ArgumentException("Marker template '" + (string)value + "' doesn't exist.");
                }

                return res;
            }
            else
            {
                // Any non-string value is rejected here rather than passed to the base converter,
                // so a null value throws NullReferenceException on the GetType call above.
                throw new ArgumentException("Cannot convert to type 'DataTemplate' from type '" + value.GetType().Name + "'.");
            }
        }
    }
}
