/*
 * Static helpers for the charting code, grouped by task. One group turns strings into colors:
 * palette references such as "p3of5", and hex codes. Others format numbers, set properties by
 * reflection with type conversion, and load XAML resource dictionaries. There are also size and
 * layout checks and generators of evenly spaced values at rounded steps. The rest are a
 * convex-polygon hit test, a reflection-based clone and color tweaks. The class holds no state,
 * and several helpers report problems through ExceptionHandler(Exception), which returns to the
 * caller without throwing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Reflection;



namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class Utils
    {
        /// <summary>
        /// A palette reference is a "p" followed by a material number, "of" and an index. For
        /// example, "P3of5" lowercases to "p3of5", and "3of5" splits into material 3 and index 5.
        /// "p2" gives material 2 and index 0, and any part that fails to parse stays 0. A string
        /// without the "p" prefix, or a null chart, gets the fixed color ARGB(0,0,0,1) instead of a
        /// palette lookup.
        /// </summary>
        internal static Color PaletteColorFromString(string sColor, ChartBase chart)
        {
            string lower = sColor.ToString().Trim().ToLower();
            if (lower.StartsWith("p") && chart != null)
            {
                int iMaterial = 0;
                int iIndex = 0;
                string[] strs = lower.Substring(1).Split(new string[] { "of" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (strs.Length > 1)
                {
                    int.TryParse(strs[1], out iIndex);
                }
                if (strs.Length > 0)
                {
                    int.TryParse(strs[0], out iMaterial);
                }
                return chart.ChartPalette.GetColor(iMaterial, iIndex);
            }
            return Color.FromArgb(0, 0, 0, 1);
        }

        /// <summary>
        /// A magnitude of 1000 or more uses "N0", which adds group separators and no decimals, so
        /// 1234.5 shows as "1,235" in an English culture. Smaller values use general "G"
        /// formatting.
        /// </summary>
        internal static string GetNumericFormatString(object val)
        {
            double num = System.Convert.ToDouble(val);
            if (System.Math.Abs(num) >= 1000)
            {
                return "N0";
            }
            return "G";
        }

        internal static string FormatNumeric(object val, string formatString)
        {
            double num = System.Convert.ToDouble(val);
            if (string.IsNullOrEmpty(formatString))
            {
                formatString = GetNumericFormatString(val);
            }
            return num.ToString(formatString);
        }

        internal static string NowString()
        {
            System.DateTime now = System.DateTime.Now;
            // The ':' in "00:" is copied as a literal, so 7 minutes, 5 seconds and 250 ms produce
            // "07:05.250". Hours are not included.
            return now.Minute.ToString("00:") + (now.Second + ((double) now.Millisecond) * 0.001).ToString("00.000");
        }

        internal static void ExceptionHandler(object sender, System.Exception ex)
        {
            System.Exception innerException = ex.InnerException;
            // The check compares the exact runtime type, so a sender of a derived type never
            // rethrows. A DependencyObject sender rethrows only outside design mode.
            if ((sender.GetType() == typeof(System.Windows.DependencyObject)) && !System.ComponentModel.DesignerProperties.GetIsInDesignMode((System.Windows.DependencyObject)sender))
            {
                throw ex;
            }
        }

        /// <summary>
        /// This overload only reads the inner exception and never throws, so callers continue past
        /// the reported error.
        /// </summary>
        internal static void ExceptionHandler(System.Exception ex)
        {
            System.Exception innerException = ex.InnerException;
        }

        internal static void AssignValueToProperty(object targetObject, PropertyInfo targetProperty, object valueObject)
        {
            if (targetObject == null)
            {
                ExceptionHandler(new System.Exception("Cannot assign value to the property '" + targetProperty + "' of a null object."));
            }
            System.Type propertyType = targetProperty.PropertyType;
            // A value is assigned directly in two cases: null going to a reference-type property,
            // or a value that is already an instance of the property type.
            if (((valueObject == null) && !propertyType.IsValueType) || propertyType.IsInstanceOfType(valueObject))
            {
                targetProperty.SetValue(targetObject, valueObject, null);
            }
            else if (valueObject == null)
            {
                ExceptionHandler(new System.Exception("Cannot assign null value to '" + targetObject.GetType().Name + "." + targetProperty + "'."));
            }
            else
            {
                try
                {
                    // Other values go through Convert.ChangeType, so the string "12" becomes 12
                    // for an int property. If the conversion fails, the catch reports it and the
                    // property is left unchanged.
                    object obj2 = System.Convert.ChangeType(valueObject, propertyType, null);
                    targetProperty.SetValue(targetObject, obj2, null);
                }
                catch
                {
                    ExceptionHandler(new System.Exception("Cannot assign null value '" + valueObject + "'to '" + targetObject.GetType().Name + "." + targetProperty + "': incompatible types."));
                }
            }
        }

        internal static object LoadFromEmbededResources(string resourceName)
        {
            return LoadFromEmbededResources(typeof(ChartBase), resourceName);
        }

        internal static object LoadFromEmbededResources(System.Type assemblySelectionType, string resourceName)
        {
            // The check ignores case, so "Bars" becomes "Bars.xaml" and "Bars.XAML" is left as is.
            if (!resourceName.ToLower().EndsWith("xaml"))
            {
                resourceName = resourceName + ".xaml";
            }
            try
            {
                // The path always points at the DataTemplates folder of the charting assembly. A
                // load failure is rethrown with the resource name added to the message.
                var uri = new System.Uri("/ComponentArt.Silverlight.DataVisualization.Charting;component/DataTemplates/" + resourceName, System.UriKind.Relative);
                return new ResourceDictionary() { Source = uri };
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Resource dictionary '" + resourceName + "' cannot be loaded: " + ex.Message);
            }
        }

        internal static System.Windows.Point Transform(FrameworkElement fromElement, FrameworkElement toElement, System.Windows.Point p)
        {
            // TransformToVisual maps the point from fromElement's coordinate space into
            // toElement's.
            var transform = fromElement.TransformToVisual(toElement);
            return transform.Transform(p);
        }

        internal static void Detach(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }
            // Only a Panel parent is handled, so an element hosted by any other kind of parent
            // stays attached.
            Panel parent = element.Parent as Panel;
            if (parent != null)
            {
                parent.Children.Remove(element);
            }
        }

        internal static bool IsSet(DependencyProperty property, DependencyObject targetObject)
        {
            // This is true only when the property has a local value; a value that comes from a
            // style or from the property default does not count.
            return (targetObject.ReadLocalValue(property) != DependencyProperty.UnsetValue);
        }

        public static int NumberOfApproximationPoints(double radius, double alphaDeg)
        {
            if ((alphaDeg <= 0.0) || (radius <= 0.0))
            {
                return 0;
            }

            // The allowed deviation between arc and chords is 0.2 units, or 20% of the radius for
            // small radii.
            double errorDistance = 0.2;
            errorDistance = System.Math.Min(errorDistance, 0.2 * radius);

            // For a chord spanning angle θ, the gap to the arc is about r·θ²/8, so θ = sqrt(8e/r).
            // For example, r=100 gives θ≈0.1265 rad, and a 90° arc (1.5708 rad) needs 12 segments
            // plus 2, which is 14 points.
            double rad = System.Math.Sqrt(8 * errorDistance / radius);
            int Nr = (int)(alphaDeg * System.Math.PI / 180F / rad) + 2;
            return Nr;
        }

        internal static bool IsValidSize(System.Windows.Size size)
        {
            // Positive infinity passes this check; only NaN, zero and negative sizes are rejected.
            return !(System.Double.IsNaN(size.Width) || System.Double.IsNaN(size.Height) || (size.Width <= 0.0) || (size.Height <= 0.0));
        }

        internal static bool IsValidSize(double w, double h)
        {
            return !(System.Double.IsNaN(w) || System.Double.IsNaN(h) || (w <= 0.0) || (h <= 0.0));
        }

        internal static bool IsValidActualSize(FrameworkElement e)
        {
            return IsValidSize(e.ActualWidth, e.ActualHeight);
        }

        internal static System.Windows.Size GetSize(FrameworkElement fe)
        {
            return new System.Windows.Size(fe.ActualWidth, fe.ActualHeight);
        }

        internal static System.Windows.Size MeaningFulSize(FrameworkElement e)
        {
            System.Windows.Size desiredSize = e.DesiredSize;
            // Each dimension takes the first usable value in the order actual, explicit, desired.
            // A control not yet laid out, with ActualWidth 0 and Width NaN, falls back to
            // DesiredSize.Width.
            double v0 = ChooseFrom(e.ActualWidth, e.Width, desiredSize.Width);
            double v1 = ChooseFrom(e.ActualHeight, e.Height, desiredSize.Height);
            return new System.Windows.Size(v0, v1);
        }

        private static double ChooseFrom(double v0, double v1, double v2)
        {
            // A value is usable only if it is finite and strictly positive, and the third value is
            // returned unchecked.
            if (!double.IsNaN(v0) && !double.IsInfinity(v0) && v0 > 0)
            {
                return v0;
            }
            if (!double.IsNaN(v1) && !double.IsInfinity(v1) && v1 > 0)
            {
                return v1;
            }
            return v2;
        }

        internal static Collection<double> GetEquidistantListExactLength(double minValue, double maxValue, int n)
        {
            var resList = new Collection<double>();
            // A zero range is widened so the step search below has something to measure. A
            // positive value spans 0..min and a negative value spans min..0.
            if (minValue == maxValue)
            {
                // Aa a fallback: special cases
                if (minValue > 0)
                {
                    minValue = 0;
                }
                else if (minValue < 0)
                {
                    maxValue = 0;
                }
                else
                {
                    // For all-zero input, the result is n consecutive integers starting at n/2, so
                    // n=4 gives 2, 3, 4, 5.
                    int p = n / 2;
                    for (int i = 0; i < n; i++)
                    {
                        resList.Add(p + i);
                    }
                    return resList;
                }
            }

            double range = maxValue - minValue;
            // The first step is a power of ten above the range. For range 7, log10(7)+1≈1.85
            // rounds to 2, which gives a step of 100.
            double h = System.Math.Pow(10, System.Math.Round(System.Math.Log10(range) + 1));

            // Dividing by 2, 2.5 and 2 in turn walks the steps through 5, 2 and 1 times each power
            // of ten.
            double[] sr = new double[] { 2, 2.5, 2 };
            int ri = 0;

            int fl, hr;
            double lastH = h;
            while (true)
            {
                fl = (int)(System.Math.Floor(minValue / h));
                hr = (int)(System.Math.Ceiling(maxValue / h));

                // hr - fl counts how many steps are needed to cover the range at the current step
                // size.
                if (hr - fl >= n)
                {
                    break;
                }

                lastH = h;
                h = h / sr[ri];
                ri = (ri + 1) % 3;
            }
            // The result falls back to the step just before the first one that reaches n
            // intervals. For 0..7 with n=5, step 1 is the first to reach n, so the step becomes 2.
            h = lastH;

            fl = (int)(System.Math.Floor(minValue / h));
            hr = (int)(System.Math.Ceiling(maxValue / h));


            // Exactly n multiples of the step are produced, starting at the one at or below
            // minValue. For 0..7 with n=5, this gives 0, 2, 4, 6, 8.
            for (int j = fl; j < fl + n; j++)
            {
                resList.Add(j * h);
            }
            return resList;
        }

        internal static Collection<double> GetEquidistantList(double minValue, double maxValue, int minNumberOfValues)
        {
            var resList = new Collection<double>();
            double[] sr = new double[] { 2, 2.5, 2 };
            int ri = 0;

            double h, h1 = 1;
            int fl, hr;

            fl = (int)System.Math.Floor(minValue / h1);
            hr = (int)System.Math.Ceiling(maxValue / h1);

            // An empty range gives two values one unit apart, starting at floor(minValue).
            if (minValue == maxValue)
            {
                resList.Add(fl * h1);
                resList.Add((fl + 1) * h1);
                return resList;
            }

            h = h1;
            double lastH = 0;

            // With step 1, count = hr - fl + 1. If the count is above the minimum, the step grows
            // through 2, 5, 10, 20, and so on. Otherwise it shrinks through 0.5, 0.2, 0.1, and so
            // on.
            bool up = (hr - fl + 1) > minNumberOfValues;

            // Growing stops at the first step that gives too few values, and shrinking stops at
            // the first that gives enough. For example, 0..100 with a minimum of 5 passes steps 2,
            // 5, 10 and 20, and stops at 50, which gives only 3 values.
            while ((up && hr - fl + 1 >= minNumberOfValues) || (!up && hr - fl + 1 < minNumberOfValues))
            {
                lastH = h;
                h = (up) ? (h * sr[ri]) : (h / sr[ri]);
                ri = (ri + 1) % 3;

                fl = (int)(System.Math.Floor(minValue / h));
                hr = (int)(System.Math.Ceiling(maxValue / h));
            }

            if (up)
            {
                // When growing, the previous step is used, since it was the last one that met the
                // minimum. In the example, step 20 gives 0, 20, …, 100, which is 6 values.
                fl = (int)System.Math.Floor(minValue / lastH);
                hr = (int)System.Math.Ceiling(maxValue / lastH);
                h1 = lastH;
            }
            else
            {
                h1 = h;
            }

            // Both ends are included, so the values always cover minValue and maxValue.
            for (int i = fl; i <= hr; i++)
            {
                resList.Add(i * h1);
            }

            return resList;
        }

        internal static Collection<double> GetEquidistantSecondaryList(double minValue, double maxValue, int minNumberOfPrimaryValues, int numberOfSecondarySubvalues)
        {
            var l = GetEquidistantList(minValue, maxValue, minNumberOfPrimaryValues);
            var l2 = new Collection<double>();
            for (int i = 1; i < l.Count; i++)
            {
                // Each gap between neighbouring primary values is divided on its own. For 0..20
                // with a minimum of 5, step 5 gives 0, 5, 10, 15, 20.
                var subvalues = GetEquidistantList(l[i - 1], l[i], numberOfSecondarySubvalues);
                for (int j = 0; j < subvalues.Count; j++)
                {
                    // Only strictly interior values are kept, so primary values never appear in
                    // the secondary list. In the example, only 5, 10 and 15 remain.
                    if (l[i - 1] < subvalues[j] && subvalues[j] < l[i])
                        l2.Add(subvalues[j]);
                }
            }
            return l2;
        }

        /// <summary>
        /// Uses vector cross product to determine whether point p in inside polygon pol
        /// </summary>
        /// <param name="p">Point</param>
        /// <param name="pol">Polygon</param>
        internal static bool PointInConvexPolygon(System.Windows.Point p, System.Windows.Point[] pol)
        {
            // (-dy, dx) is a perpendicular to each edge. A positive dot product with the vector
            // from the edge start to the point rejects the point. Points on an edge count as
            // inside, and an empty array returns true.
            for (int i = 0; i < pol.Length; i++)
            {
                // The modulo closes the polygon by pairing the last vertex with the first.
                int j = (i + 1) % pol.Length;

                double v1X = pol[j].X - pol[i].X;
                double v1Y = pol[j].Y - pol[i].Y;

                double v2X = -v1Y;
                double v2Y = v1X;

                double v3X = p.X - pol[i].X;
                double v3Y = p.Y - pol[i].Y;

                double dotP = v2X * v3X + v2Y * v3Y;

                // The test depends on vertex order. For the unit square listed as
                // (0,0),(0,1),(1,1),(1,0), the centre is accepted, but in the reverse order it is
                // rejected at the first edge.
                if (dotP > 0)
                {
                    return false;
                }
            }
            return true;
        }

        internal static Color ColorFromString(string s)
        {
            //"#FF007F32"
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                try
                {
                    byte a = 0, r = 0, g = 0, b = 0;
                    // With nine characters, the alpha channel comes first, so "#80FF0000" gives
                    // A=128 and R=255.
                    if (s.Length == 9)
                    {
                        a = System.Convert.ToByte(s.Substring(1, 2), 16);
                        r = System.Convert.ToByte(s.Substring(3, 2), 16);
                        g = System.Convert.ToByte(s.Substring(5, 2), 16);
                        b = System.Convert.ToByte(s.Substring(7, 2), 16);
                    }
                    else
                        if (s.Length == 7)
                        {
                            // Six hex digits get full opacity.
                            a = 255;
                            r = System.Convert.ToByte(s.Substring(1, 2), 16);
                            g = System.Convert.ToByte(s.Substring(3, 2), 16);
                            b = System.Convert.ToByte(s.Substring(5, 2), 16);
                        }
                    // A string that starts with '#' but has another length returns ARGB(0,0,0,0)
                    // here without a report.
                    return Color.FromArgb(a, r, g, b);
                }
                catch { }
            }
            // This point is reached for strings without '#' and for bad hex digits, whose
            // exception is caught above. The report does not throw, so the caller gets transparent
            // black.
            ExceptionHandler(new System.Exception("Cannot convert '" + s + "' to Color. Only formats #AARRGGBB and #RRGGBB are supported."));
            return Color.FromArgb(0, 0, 0, 0);

        }

        internal static object Clone(object obj)
        {
            System.Reflection.PropertyInfo[] properties = obj.GetType().GetProperties();
            // The first constructor is invoked with no arguments, so it must take no parameters.
            object newObj = obj.GetType().GetConstructors()[0].Invoke(null);

            // Null property values are skipped and keep whatever the new object's constructor set.
            foreach (System.Reflection.PropertyInfo pi in properties)
            {
                var pValue = pi.GetValue(obj, null);
                if (pValue != null)
                {
                    // Collections are not assigned. Instead, each item is cloned recursively and
                    // added to the collection that the new object's own getter returns, so
                    // read-only collection properties still get filled.
                    if (IsPresentationFrameworkCollection(pValue.GetType()))
                    {
                        object c = pi.GetValue(obj, null);
                        int totalItems = (int)c.GetType().GetProperty("Count").GetValue(c, null);
                        for (int i = 0; i < totalItems; i++)
                        {
                            object sourceItem = c.GetType().GetProperty("Item").GetValue(c, new object[] { i });
                            object clonedItem = Clone(sourceItem);
                            object x = pi.GetValue(newObj, null);
                            c.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, x, new object[] { clonedItem });
                        }
                    }
                    else if (pValue is UIElement)
                    {
                        // UIElement values are cloned deeply. Any other writable property is
                        // copied by reference, so both objects share those values.
                        object clonedElement = Clone(pValue);
                        pi.SetValue(newObj, clonedElement, null);
                    }
                    else
                        if (pi.CanWrite)
                        {
                            pi.SetValue(newObj, pValue, null);
                        }
                }
            }
            return newObj;
        }

        internal static bool IsPresentationFrameworkCollection(System.Type type)
        {
            if (type == typeof(object))
            {
                return false;
            }
            // Matching by name prefix also catches generic forms such as
            // "PresentationFrameworkCollection`1". The walk up the base types ends at object.
            if (type.Name.StartsWith("PresentationFrameworkCollection"))
            {
                return true;
            }
            return IsPresentationFrameworkCollection(type.BaseType);
        }

        public static Color Highlight(Color color)
        {
            double factor = 1.2;
            double shift = 25;
            return Highlight(color, factor, shift);
        }

        public static Color Highlight(Color color, double factor, double shift)
        {
            // Each channel is scaled and then shifted, with the result capped at 255. With the
            // defaults, 100 becomes 145, and 200 would become 265, which is capped to 255. Alpha
            // is kept.
            byte newR = (byte)System.Math.Min(255, (int)(color.R * factor + shift));
            byte newG = (byte)System.Math.Min(255, (int)(color.G * factor + shift));
            byte newB = (byte)System.Math.Min(255, (int)(color.B * factor + shift));
            return Color.FromArgb(color.A, newR, newG, newB);
        }

        internal static Color Invert(Color color)
        {
            // Each color channel is mirrored around the middle, so 30 becomes 225, and alpha is
            // left unchanged.
            byte newR = (byte)(255 - color.R);
            byte newG = (byte)(255 - color.G);
            byte newB = (byte)(255 - color.B);
            return Color.FromArgb(color.A, newR, newG, newB);
        }
    }
}
