/*
 * Type converter base that turns a comma-separated string into a List of T, leaving the parsing of
 * each item to the subclass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Converts a comma-separated string into a list, each item converted by the derived class.
    /// </summary>
    public abstract class BaseCollectionTypeConverter<T> : TypeConverter
    {
        protected abstract T StringToValueConvertor(string s);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            // Non-string values, null included, go to the base converter, which decides whether it
            // can convert them.
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            List<T> result = new List<T>();
            // Items are trimmed but never filtered: "1, ,2" hands an empty string to
            // StringToValueConvertor, and an empty input yields one empty item.
            foreach (string item in s.Split(','))
            {
                result.Add(StringToValueConvertor(item.Trim()));
            }
            return result;
        }
    }
}
