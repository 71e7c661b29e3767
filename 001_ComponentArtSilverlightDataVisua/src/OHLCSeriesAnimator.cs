/*
 * Gives OHLC series the bar animation unchanged, except that creating one from a name, directly or
 * through the converter, yields an OHLCSeriesAnimator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using C1 = ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    //> NODOC

    [TypeConverter("OHLCSeriesAnimatorTypeConverter")]
    public class OHLCSeriesAnimator : BarSeriesAnimator
    {
        /// <summary>
        /// `new` hides BarSeriesAnimator.Create so the result has the derived type. Parsing, the
        /// Growing fallback, BeginTime 0 and Duration 1000 all match the bar version.
        /// </summary>
        public static new OHLCSeriesAnimator Create(string animatorType)
        {
            DataPointAnimationKind dataPointAnimation;

            try
            {
                dataPointAnimation = (DataPointAnimationKind)Enum.Parse(typeof(DataPointAnimationKind), animatorType, true);
            }
            catch
            {
                dataPointAnimation = DataPointAnimationKind.Growing;
            }

            return new OHLCSeriesAnimator() { Duration = 1000, BeginTime = 0, DataPointAnimation = dataPointAnimation };
        }

        //< NODOC

        public OHLCSeriesAnimator()
        {
        }
        
        //< END NODOC
    }

    public class OHLCSeriesAnimatorTypeConverter : BarSeriesAnimatorTypeConverter
    {
        public OHLCSeriesAnimatorTypeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Strings are handled here, so the base converter's Create, which would build a
            // BarSeriesAnimator, is never reached for them. Other types pass through the base
            // converter to TypeConverter.
            if (value.GetType() == typeof(string))
            {
                return OHLCSeriesAnimator.Create((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
    //< END NODOC
}
