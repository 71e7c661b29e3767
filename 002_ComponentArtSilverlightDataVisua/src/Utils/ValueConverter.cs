/*
 * Binding converters that turn strings into layout, color, font and visibility values, format
 * numbers with thousand-step suffixes, and detach elements from their visual tree. The Thickness
 * and CornerRadius converters strip all whitespace and accept one, two or four comma-separated
 * numbers; two values repeat as first, second, first, second. StringToColor resolves a named
 * Colors property or a #AARRGGBB or #RRGGBB string, and falls back to black. KMGTValueConverter
 * divides by 1000 until the magnitude is below 1000 or the T suffix is reached, then trims
 * trailing zeros and fills a pattern.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    public class ConvertToThickness : IValueConverter
    {
        private static readonly Regex quadValueRegex = new Regex(@"^(-?\d*\.*\d*),(-?\d*\.*\d*),(-?\d*\.*\d*),(-?\d*\.*\d*)$", RegexOptions.Singleline);
        private static readonly Regex doubleValueRegex = new Regex(@"^(-?\d*\.*\d*),(-?\d*\.*\d*)$", RegexOptions.Singleline);
        private static readonly Regex singleValueRegex = new Regex(@"^(-?\d*\.*\d*)$", RegexOptions.Singleline);
        /// <summary>
        /// Matches runs of whitespace, including empty ones, so Replace with "" removes every
        /// space, tab and newline.
        /// </summary>
        private static readonly Regex whitespaceRegex = new Regex(@"\s*", RegexOptions.Singleline);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness t = new System.Windows.Thickness();
            
            MatchCollection matches;
            string laxValue = value.ToString();

            laxValue = whitespaceRegex.Replace(laxValue, "");

            // Tries one value, then four, then two; the patterns are anchored, so at most one of
            // them can match a given string.
            if (singleValueRegex.IsMatch(laxValue))
            {                
                matches = singleValueRegex.Matches(laxValue); 
                // One number sets all four sides, e.g. "5" gives 5,5,5,5.
                t = new Thickness(System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture));
            }
            else if (quadValueRegex.IsMatch(laxValue))
            {
                matches = quadValueRegex.Matches(laxValue);
                // Four numbers map in order to Left, Top, Right, Bottom; " 1, 2 ,3,4" becomes
                // 1,2,3,4 after whitespace removal.
                t = new Thickness(System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture),                    
                                  System.Convert.ToDouble(matches[0].Groups[2].Captures[0].Value, culture),
                                  System.Convert.ToDouble(matches[0].Groups[3].Captures[0].Value, culture),
                                  System.Convert.ToDouble(matches[0].Groups[4].Captures[0].Value, culture));
            }
            else if (doubleValueRegex.IsMatch(laxValue))
            {
                matches = doubleValueRegex.Matches(laxValue);
                // Two numbers act as horizontal and vertical: "4,8" gives Left 4, Top 8, Right 4,
                // Bottom 8.
                t = new Thickness(System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture),
                                  System.Convert.ToDouble(matches[0].Groups[2].Captures[0].Value, culture),
                                  System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture),
                                  System.Convert.ToDouble(matches[0].Groups[2].Captures[0].Value, culture));
            }
            else
            {
                throw new NotSupportedException("Cannot convert \"" + value.ToString() + "\" to Thickness");
            }                

            return t;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            // Returns the value's ToString text, not the comma form that Convert accepts.
            return value.ToString();
        }        
    }

    public class ConvertToCornerRadius : IValueConverter
    {
        private static readonly Regex quadValueRegex = new Regex(@"^(-?\d*\.*\d*),(-?\d*\.*\d*),(-?\d*\.*\d*),(-?\d*\.*\d*)$", RegexOptions.Singleline);
        private static readonly Regex doubleValueRegex = new Regex(@"^(-?\d*\.*\d*),(-?\d*\.*\d*)$", RegexOptions.Singleline);
        private static readonly Regex singleValueRegex = new Regex(@"^(-?\d*\.*\d*)$", RegexOptions.Singleline);
        private static readonly Regex whitespaceRegex = new Regex(@"\s*", RegexOptions.Singleline);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CornerRadius c = new CornerRadius();

            MatchCollection matches;
            string laxValue = value.ToString();

            laxValue = whitespaceRegex.Replace(laxValue, "");

            if (singleValueRegex.IsMatch(laxValue))
            {
                matches = singleValueRegex.Matches(laxValue);
                // One number gives the same radius at every corner.
                c = new CornerRadius(System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture));
            }
            else if (quadValueRegex.IsMatch(laxValue))
            {
                matches = quadValueRegex.Matches(laxValue);
                // Four numbers map in order to TopLeft, TopRight, BottomRight, BottomLeft.
                c = new CornerRadius(System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture),
                                     System.Convert.ToDouble(matches[0].Groups[2].Captures[0].Value, culture),
                                     System.Convert.ToDouble(matches[0].Groups[3].Captures[0].Value, culture),
                                     System.Convert.ToDouble(matches[0].Groups[4].Captures[0].Value, culture));
            }
            else if (doubleValueRegex.IsMatch(laxValue))
            {
                matches = doubleValueRegex.Matches(laxValue);
                // Two numbers alternate: "2,6" gives TopLeft 2, TopRight 6, BottomRight 2,
                // BottomLeft 6.
                c = new CornerRadius(System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture),
                                     System.Convert.ToDouble(matches[0].Groups[2].Captures[0].Value, culture),
                                     System.Convert.ToDouble(matches[0].Groups[1].Captures[0].Value, culture),
                                     System.Convert.ToDouble(matches[0].Groups[2].Captures[0].Value, culture));
            }
            else
            {
                throw new NotSupportedException("Cannot convert \"" + value.ToString() + "\" to CornerRadius");
            }

            return c;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }
    }

    public class ColorToSolidColorBrush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a Color value is accepted; any other value throws NotSupportedException.
            if (value is Color)
            {
                return new SolidColorBrush((Color)value);
            }
            throw new NotSupportedException("Cannot convert \"" + value.ToString() + " to SolidColorBrush because it is not a color.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a SolidColorBrush; any other value makes the cast throw.
            return ((SolidColorBrush)value).Color;
        }
    }

    public class StringToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                // Any string ends in a Color, with black for text that GetColor does not
                // recognize.
                Color c = GetColor((string)value);
                return c;                
            }
            throw new NotSupportedException("Cannot convert \"" + value.ToString() + " to SolidColorBrush because it is not a color.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the brush's Color rather than a string, so the back conversion does not give
            // the original text.
            return ((SolidColorBrush)value).Color;
        }

        public Color GetColor(string value)
        {
            Type t = typeof(Colors);

            // The named lookup is case-sensitive reflection on the static properties of Colors:
            // "Red" resolves, but "red" falls through to the hex branch and then to black.
            if (t.GetProperty(value) != null)
            {
                object o = t.InvokeMember(value, System.Reflection.BindingFlags.GetProperty, null, null, null);
                if (o != null)
                {
                    return (Color)o;
                }
            }

            if (value.StartsWith("#"))
            {
                byte a, r, g, b;

                // Drops the leading '#'; the rest must be exactly 8 or 6 hex digits.
                string _value = value.Substring(1);

                // A non-hex pair makes byte.Parse throw; the catch drops the exception, so the
                // method falls through to black, as it does for other lengths.
                try 
                {
                    if (_value.Length == 8)
                    {
                        // Eight digits are read as alpha, red, green and blue pairs.
                        a = byte.Parse(_value.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        r = byte.Parse(_value.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        g = byte.Parse(_value.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        b = byte.Parse(_value.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        return Color.FromArgb(a, r, g, b);
                    }
                    else
                        if (_value.Length == 6)
                        {
                            // Six digits give an opaque color: alpha is fixed at 255, so "#FF8000"
                            // gives A=255, R=255, G=128, B=0.
                            a = 255;
                            r = byte.Parse(_value.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                            g = byte.Parse(_value.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                            b = byte.Parse(_value.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                            return Color.FromArgb(a, r, g, b);
                        }
                }
                catch { ;}
            }

            // Fallback for unknown names, unparsable hex and lengths other than 6 or 8.
            return Colors.Black;
        }
    }


    /// <summary>
    /// Shortens numbers with one suffix letter per factor of 1000 and wraps the result in a
    /// sign-dependent pattern; it converts one way only.
    /// </summary>
    public class KMGTValueConverter : IValueConverter
    {
        public KMGTValueConverter()
        {
            // In the patterns, n is the number, - becomes the culture's negative sign and $ its
            // currency symbol; Suffix lists one character per power of 1000.
            this.PositivePattern = "n";
            this.NegativePattern = "-n";
            this.Suffix = "KMGTP";
        }

        public string PositivePattern { get; set; }

        public string NegativePattern { get; set; }

        /// <summary>
        /// Culture name that overrides the binding culture when set; an unknown name makes the
        /// CultureInfo constructor throw.
        /// </summary>
        public string Culture { get; set; }

        public string Suffix { get; set; }



        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only string targets are supported; any other target type throws
            // NotImplementedException.
            if (targetType != typeof(string))
            {
                throw new NotImplementedException();
            }

            // Works in decimal, so the value must be convertible by Convert.ToDecimal; null
            // becomes 0.
            decimal toConvert = System.Convert.ToDecimal(value);

            string pattern = this.PositivePattern;

            // The number is formatted as a magnitude, and the sign comes only from
            // NegativePattern.
            if (toConvert < 0)
            {
                toConvert = -toConvert;
                pattern = this.NegativePattern;
            }

            CultureInfo c = string.IsNullOrEmpty(this.Culture) ? culture : new CultureInfo(this.Culture);

            string decimalSeparator = c.NumberFormat.NumberDecimalSeparator;
            // Index 0 is the empty suffix for values under 1000, followed by one entry per Suffix
            // character; "KMGTP" gives "", K, M, G, T, P.
            string[] suffixArray = new string[this.Suffix.Length + 1];
            suffixArray[0] = "";
            for (int i = 0; i < this.Suffix.Length; i++)
            {
                suffixArray[i + 1] = this.Suffix.Substring(i, 1);
            }

            string converted = "";

            for (int i = 0; i < suffixArray.Length; i++)
            {
                // Stops at the first step below 1000, or at the T entry whatever the size, so with
                // the default suffixes P is never reached. For example, 1234567 is divided twice
                // to 1.234567 and gets M. If Suffix has no T and the value stays at 1000 or more
                // past the last entry, converted stays empty.
                if (toConvert < 1000 || suffixArray[i] == "T")
                {
                    // N3 rounds to three decimals with the culture's group separators, so 1.234567
                    // becomes "1.235" in en-US.
                    converted = toConvert.ToString("N3", c);

                    // remove trailing 0 decimals
                    for (int j = 0; j < 3; j++)
                    {
                        // For example "12.500" becomes "12.5", and "7.000" becomes "7." and then
                        // "7" once the separator is removed below.
                        if (converted.EndsWith("0"))
                        {
                            converted = converted.Substring(0, converted.Length - 1);
                        }
                    }

                    // remove trailing decimal point
                    if (converted.EndsWith(decimalSeparator))
                    {
                        converted = converted.Substring(0, converted.Length - decimalSeparator.Length);
                    }

                    converted += suffixArray[i];
                    break;
                }
                else
                {
                    toConvert /= 1000;
                }
            }

            // For example, -1500 with NegativePattern "-n" in en-US has magnitude 1500, which
            // becomes 1.5, then "1.500", then "1.5" plus K, and the pattern gives "-1.5K".
            pattern = pattern.Replace("$", c.NumberFormat.CurrencySymbol);
            pattern = pattern.Replace("-", c.NumberFormat.NegativeSign);
            pattern = pattern.Replace("n", converted);

            return pattern;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps strings, bools and nullable bools to Visibility; any other type throws
    /// NotSupportedException.
    /// </summary>
    public class ConvertToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                // Only the exact text "Collapsed" hides; any other string, including "collapsed",
                // shows.
                if (value.ToString() == "Collapsed")
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
            if (value is bool)
            {
                if ((bool)value)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            if (value is bool?)
            {
                bool? nullableBool = (bool?)value;
                if (nullableBool == true)
                {
                    return Visibility.Visible;

                }
                return Visibility.Collapsed;
            }
            throw new NotSupportedException("Cannot convert \"" + value.ToString() + " to Visibility because it is not a string.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the enum name, so Collapsed converts back to "Collapsed".
            return ((Visibility)value).ToString();
        }
    }

    public class ConvertToFontFamily : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                return new FontFamily((string)value);
            }
            throw new NotSupportedException("Cannot convert \"" + value.ToString() + " to FontFamily because it is not a string.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the family name string the FontFamily was built from.
            return ((FontFamily)value).Source.ToString();
        }
    }

    public class DetachFromVisualTree : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Passes the same instance on after detaching it; a value that is not a
            // FrameworkElement reaches the helper as null.
            ComponentArt.Silverlight.DataVisualization.Utils.Visual.DetachFromVisualTree(value as FrameworkElement);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
