using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// TypeConverter class for ScaleLayout types.
    /// </summary>
    /// <remarks>Scale layout strings allow in-line declaration of scale layout objects in XAML.</remarks>
    public class ScaleLayoutConverter : TypeConverter
    {
        /// <summary>
        /// A fixed culture, so numbers in layout strings always use '.' as the decimal point,
        /// whatever the culture argument of ConvertFrom.
        /// </summary>
        private static CultureInfo CULTURE = new CultureInfo("en-US");

        /// <summary>
        /// ScaleLayoutConverter constructor.
        /// </summary>
        public ScaleLayoutConverter()
        {
            // no initialization
        }

        /// <summary>
        /// TypeConverter override.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// TypeConverter override.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                // The prefix is case-sensitive: "R" gives a radial layout and "L" a linear one.
                // Any other string, or a non-string, goes to the base converter.
                string layoutString = (value as string).Trim();

                if (layoutString.StartsWith("R"))
                {
                    return ParseScaleLayout(new RadialScaleLayout(), layoutString.Substring(1));
                }
                else if (layoutString.StartsWith("L"))
                {
                    return ParseScaleLayout(new LinearScaleLayout(), layoutString.Substring(1));
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Parses a scale layout string into the specified scale layout type.
        /// </summary>
        /// <param name="scaleLayout">Scale layout into which to parse.</param>
        /// <param name="layoutString">Scale layout string to parse.</param>
        /// <returns>Scale layout of the appropriate type.</returns>
        private ScaleLayout ParseScaleLayout(ScaleLayout scaleLayout, string layoutString)
        {
            try
            {
                // split parameters
                string[] parameters = layoutString.Split(
                        new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // split properties
                foreach (string parameter in parameters)
                {
                    string[] property = parameter.Split('=');
                    string propertyName = property[0].Trim();
                    // A segment without '=' throws IndexOutOfRange, which is caught and wrapped
                    // below.
                    string propertyValue = property[1].Trim();

                    switch (propertyName)
                    {
                        case "CenterPoint":
                            // x and y may be separated by a space or a comma, for example
                            // "0.5,0.5". Empty tokens between adjacent separators are skipped.
                            string[] xy = propertyValue.Split(
                                    new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                            scaleLayout.CenterPoint = new Point(
                                Convert.ToDouble(xy[0].Trim(), CULTURE),
                                Convert.ToDouble(xy[1].Trim(), CULTURE));
                            break;

                        case "Size":
                            scaleLayout.Size = Convert.ToDouble(
                                propertyValue, CULTURE);
                            break;

                        case "StartAngle":
                            (scaleLayout as RadialScaleLayout).StartAngle =
                                Convert.ToDouble(propertyValue, CULTURE);
                            break;

                        case "RotationAngle":
                            (scaleLayout as RadialScaleLayout).RotationAngle =
                                Convert.ToDouble(propertyValue, CULTURE);
                            break;

                        case "SweepDirection":
                            (scaleLayout as RadialScaleLayout).SweepDirection =
                                (SweepDirection)Enum.Parse(
                                typeof(SweepDirection), propertyValue, false);
                            break;

                        case "Orientation":
                            (scaleLayout as LinearScaleLayout).Orientation =
                                (Orientation)Enum.Parse(
                                typeof(Orientation), propertyValue, false);
                            break;

                        default:
                            throw new Exception(string.Format(
                                "Unrecognized token '{0}' in scale layout string.",
                                propertyName));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every parse failure, including an unrecognised key, comes out as one generic
                // exception with the cause as InnerException.
                throw new Exception("Error converting scale layout string.", ex);
            }

            return scaleLayout;
        }
    }

    /// <summary>
    /// Base class for all the Gauge's scale layout types.
    /// </summary>
    [TypeConverter(typeof(ScaleLayoutConverter))]
    public abstract class ScaleLayout : DependencyObject
    {
        /// <summary>
        /// ScaleLayout constructor.
        /// </summary>
        public ScaleLayout()
        {
            // no initialization
        }

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static DependencyProperty SizeProperty =
                DependencyProperty.Register("Size", typeof(double), typeof(ScaleLayout), null);

        /// <summary>
        /// Gets or sets the size of the scale.
        /// </summary>
        public double Size
        {
            get
            {
                return (double)GetValue(SizeProperty);
            }

            set
            {
                this.SetValue(ScaleLayout.SizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the CenterPoint dependency property.
        /// </summary>
        public static DependencyProperty CenterPointProperty =
                DependencyProperty.Register("CenterPoint", typeof(Point), typeof(ScaleLayout), null);

        /// <summary>
        /// Gets or sets the center point.
        /// </summary>
        public Point CenterPoint
        {
            get
            {
                return (Point)GetValue(CenterPointProperty);
            }

            set
            {
                this.SetValue(ScaleLayout.CenterPointProperty, value);
            }
        }
    }
}
