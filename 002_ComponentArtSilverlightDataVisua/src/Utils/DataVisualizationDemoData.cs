/*
 * Defines a demo data record with a date, a label, x/y/z values, range bounds, price fields and a
 * volume, plus DemoDataValues, a plain collection of such records. The Date property carries a
 * type converter that turns strings in month/day/year form into DateTime values. Any other
 * conversion is handed to the base TypeConverter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    public class DemoDataValue
    {
        /// <summary>
        /// Strings set through type conversion go through TestDTimeConverter, which reads
        /// month/day/year.
        /// </summary>
        [TypeConverter (typeof (TestDTimeConverter))]
        public DateTime Date
        {
            get;
            set;
        }

        public string Label { get; set; }
        public string X { get; set; }
        public double Y { get; set; }
        public double Y2 { get; set; }
        public double Z { get; set; }
        public double From { get; set; }
        public double To { get; set; }        
        
        public double Open { get; set; }
        public double Close { get; set; }        
        public double High { get; set; }        
        public double Low { get; set; }

        public int Volume { get; set; }

        /// <summary>
        /// Shows the record as "X = Y", using Y's default double formatting.
        /// </summary>
        public override String ToString () { return X + " = " + Y.ToString (); }
    }
    public class TestDTimeConverter : TypeConverter
    {
        /// <summary>
        /// Adds strings to whatever source types the base converter already accepts.
        /// </summary>
        public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof (string))
                return true;
            return base.CanConvertFrom (context, sourceType);
        }

        /// <summary>
        /// Outgoing conversions are passed to the base converter unchanged.
        /// </summary>
        public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo (context, culture, value, destinationType);
        }

        public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Non-string input skips the parsing and falls through to the base converter at the
            // end.
            if (value.GetType () == typeof (String))
            {
                // Parts are read strictly in the order month, day, year; any parts after the third
                // are ignored.
                var vals = ((String)value).Split ('/');
                try
                {
                    var Month = Int32.Parse (vals[0]);
                    var Day = Int32.Parse (vals[1]);
                    var Year = Int32.Parse (vals[2]);

                    return new DateTime (Year, Month, Day);
                }
                catch
                {
                    // Too few parts, a non-numeric part or an impossible date all land here and
                    // yield null instead of throwing.
                    return null;
                }
            }

            return base.ConvertFrom (context, culture, value);
        }
    }

    /// <summary>
    /// An empty subclass that gives a collection of demo records a concrete, nameable type.
    /// </summary>
    public class DemoDataValues : Collection<DemoDataValue>
    {
    }

}
