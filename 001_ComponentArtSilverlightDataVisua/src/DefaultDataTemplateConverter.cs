using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Converter class for use in ComponentArt.Silverlight.DataVisualization.Charting.Primitives.LegendItem.DefaultData property
    /// </summary>
    public class DefaultDataTemplateConverter : TypeConverter
    {
        private static ResourceDictionary dict;

        static DefaultDataTemplateConverter()
        {
            // The stock templates are loaded once for all converter instances.
            dict = ChartBase.GetDefaultDataTemplates();
        }

        /// <summary>
        /// Determines whether the converter can convert a specified object to an instance of another type.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the specified object into an instance of DataTemplate.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only strings are looked up by key in the stock template dictionary. A null value
            // throws NullReferenceException here, and an unknown key raises ArgumentException.
            if (value.GetType() == typeof(string))
            {
                DataTemplate dt = null;
                if (dict != null)
                {
                    dt = dict[(string)value] as DataTemplate;
                }
                if (dt == null)
                {
                    throw new ArgumentException("Data template '" + (string)value + "' doesn't exist.");
                }
                return dt;
            }
            throw new ArgumentException("Cannot convert to type 'DataTemplate' from type '" + value.GetType().Name + "'.");
        }
    }
}
