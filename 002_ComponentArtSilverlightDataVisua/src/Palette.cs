/*
 * Supplies color palettes to the data-visualization controls. A palette is loaded by name from a
 * XAML resource dictionary, either in code or through PaletteConverter when a XAML attribute holds
 * a string. Each Palette keeps its named ColorTables in a private dictionary, and GetColors reads
 * it by building key strings, so the property names and those keys must stay in step.
 * UpdateEffectivePalette sets a control's effective palette to its own palette, else that of the
 * nearest palettizable ancestor, else VibrantA. It then walks down the visual tree so that each
 * nested palettizable control recomputes its own effective palette.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows.Browser;

namespace ComponentArt.Silverlight.DataVisualization
{
    /// <summary>
    /// Provides the ability to convert an object to and from a string. 
    /// For use with the Palette declarative syntax.
    /// </summary>
    public class PaletteConverter : TypeConverter
    {
        /// <summary>
        /// Returns a value indicating whether values of a specified type can be converted to an instance of the Palette type.
        /// </summary>
        /// <param name="context">A context object (ITypeDescriptorContext) that provides a format context.</param>
        /// <param name="sourceType">The type from which to convert.</param>
        /// <returns>true if values of the given type are supported as the token 
        /// value; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepting strings is what lets a palette name be written directly as a XAML
            // attribute value.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts a given value object to an instance of an Palette.
        /// </summary>
        /// <param name="context">A context object (ITypeDescriptorContext) that provides a format context.</param>
        /// <param name="culture">The culture of the string (a CultureInfo object).</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>An instance of Palette type that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string str = value as string;
            if (str != null)
            {
                // Any string converts without error; a name with no matching resource yields an
                // empty Palette.
                return Palette.GetPalette(str);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Defines the color-scheme extensibility mechanism by which the Data Visualization controls retrieve the effective palettes
    /// </summary>
    [TypeConverter(typeof(PaletteConverter))]
    public class Palette
    {
        #region Public Properties

        /// <summary>
        /// GetPalette sets this only when the resource loads; the empty fallback palette leaves it
        /// null.
        /// </summary>
        public string PaletteName { get; set; }

        #region Charting Colors

        /// <summary>
        /// Each ChartingDataPointsN is the table GetColors uses when exactly N charting colors are
        /// requested. Its key must match the "ChartingDataPoints" + N string that GetColors builds.
        /// </summary>
        public ColorTable ChartingDataPoints1
        {
            get { return GetDictionaryValue("ChartingDataPoints1") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints1", value); }
        }

        public ColorTable ChartingDataPoints2
        {
            get { return GetDictionaryValue("ChartingDataPoints2") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints2", value); }
        }

        public ColorTable ChartingDataPoints3
        {
            get { return GetDictionaryValue("ChartingDataPoints3") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints3", value); }
        }

        public ColorTable ChartingDataPoints4
        {
            get { return GetDictionaryValue("ChartingDataPoints4") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints4", value); }
        }

        public ColorTable ChartingDataPoints5
        {
            get { return GetDictionaryValue("ChartingDataPoints5") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints5", value); }
        }

        public ColorTable ChartingDataPoints6
        {
            get { return GetDictionaryValue("ChartingDataPoints6") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints6", value); }
        }

        public ColorTable ChartingDataPoints7
        {
            get { return GetDictionaryValue("ChartingDataPoints7") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints7", value); }
        }

        public ColorTable ChartingDataPoints8
        {
            get { return GetDictionaryValue("ChartingDataPoints8") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints8", value); }
        }

        public ColorTable ChartingDataPoints9
        {
            get { return GetDictionaryValue("ChartingDataPoints9") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints9", value); }
        }

        public ColorTable ChartingDataPoints10
        {
            get { return GetDictionaryValue("ChartingDataPoints10") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints10", value); }
        }

        public ColorTable ChartingDataPoints11
        {
            get { return GetDictionaryValue("ChartingDataPoints11") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints11", value); }
        }

        public ColorTable ChartingDataPoints12
        {
            get { return GetDictionaryValue("ChartingDataPoints12") as ColorTable; }
            set { SetDictionaryValue("ChartingDataPoints12", value); }
        }

        #endregion

        #region Gauges Colors

        /// <summary>
        /// The gauges, mapping, grid view and chrome tables are used by GetColors only when their
        /// count equals the requested number of colors.
        /// </summary>
        public ColorTable GaugesStops
        {
            get { return GetDictionaryValue("GaugesStops") as ColorTable; }
            set { SetDictionaryValue("GaugesStops", value); }
        }

        #endregion

        #region Mapping Colors

        public ColorTable MappingStops
        {
            get { return GetDictionaryValue("MappingStops") as ColorTable; }
            set { SetDictionaryValue("MappingStops", value); }
        }

        #endregion

        #region GridView Colors

        public ColorTable GridViewAccent
        {
            get { return GetDictionaryValue("GridViewAccent") as ColorTable; }
            set { SetDictionaryValue("GridViewAccent", value); }
        }

        #endregion

        #region Chrome Colors

        public ColorTable ChromeAccent
        {
            get { return GetDictionaryValue("ChromeAccent") as ColorTable; }
            set { SetDictionaryValue("ChromeAccent", value); }
        }

        #endregion

        #endregion

        /// <summary>
        /// Backing store for every ColorTable property; a key that was never set reads back as
        /// null.
        /// </summary>
        private Dictionary<string, object> _paletteDictionary = new Dictionary<string, object>();

        private object GetDictionaryValue(string key)
        {
            if (!_paletteDictionary.ContainsKey(key))
                return null;
            return _paletteDictionary[key];
        }

        private void SetDictionaryValue(string key, object value)
        {
            if (_paletteDictionary.ContainsKey(key))
                _paletteDictionary[key] = value;
            else
                _paletteDictionary.Add(key, value);
        }

        /// <summary>
        /// Repeats the source cyclically to fill the target; for example, 12 source colors and 14
        /// targets give target[12] = source[0] and target[13] = source[1].
        /// </summary>
        private void CreateSimpleInterpolation(ColorTable source, Color[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                target[i] = source[i % source.Count];
            }
        }

        #region Public Methods

        /// <summary>
        /// A null or empty name falls back to VibrantA, and the name maps to
        /// Palettes/&lt;name&gt;.xaml in the Common assembly. If nothing loads, a new Palette is
        /// returned whose color tables are all null.
        /// </summary>
        public static Palette GetPalette(string paletteName)
        {
            if (string.IsNullOrEmpty(paletteName))
                paletteName = "VibrantA";
            string paletteXaml = paletteName + ".xaml";

            Uri uri = new Uri("/ComponentArt.Silverlight.DataVisualization.Common;component/Palettes/" + paletteXaml, UriKind.Relative);

            Palette result = GetPaletteFromResource(uri);
            if (result == null)
                result = new Palette();
            else
                result.PaletteName = paletteName;
            return result;
        }

        /// <summary>
        /// Loads the dictionary from the URI and returns the entry keyed "Palette" when it is a
        /// Palette. Any exception during loading is swallowed, and null is returned.
        /// </summary>
        public static Palette GetPaletteFromResource(Uri resourceUri)
        {
            try
            {
                ResourceDictionary resDic = new ResourceDictionary();
                resDic.Source = resourceUri;

                if ((resDic.Count > 0) && (resDic["Palette"] is Palette))
                    return resDic["Palette"] as Palette;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds a new array of 15 fixed names on each call, in the form GetPalette takes.
        /// </summary>
        public static string[] GetPaletteNames()
        {
            return new string[]
            {
            "Atlantic", 
            "Breeze", 
            "ComponentArt", 
            "Deep", 
            "Earth", 
            "Evergreen", 
            "Heatwave", 
            "Montreal", 
            "Pastel", 
            "Renaissance", 
            "SharePoint", 
            "Study", 
            "VibrantA", 
            "VibrantB",
            "VibrantC"
            };
        }

        /// <summary>
        /// Climbs the visual tree to the nearest IPalettizable ancestor with a non-null Palette
        /// when the control has none. The result is written to EffectivePalette before the
        /// descendants are updated, so children see the new value.
        /// </summary>
        public static void UpdateEffectivePalette(IPalettizable control)
        {
            Palette pal = control.Palette;
            if (pal == null)
            {
                for (DependencyObject p = GetParent(control as DependencyObject); p != null; p = GetParent(p))
                {
                    if ((p is IPalettizable) && ((p as IPalettizable).Palette != null))
                    {
                        pal = (p as IPalettizable).Palette;
                        break;
                    }
                }
            }

            if (pal == null)
                pal = Palette.GetPalette("VibrantA");

            control.EffectivePalette = pal;
            UpdatePaletteChildren(control as DependencyObject);
        }

        //tries as hard as possible to get the real children count 
        static bool try_extra_hard = false;
        /// <summary>
        /// Because try_extra_hard is false as initialized, these helpers only use VisualTreeHelper.
        /// The ContentControl and FrameworkElement.Parent branches apply only if the flag is set.
        /// </summary>
        static int GetChildrenCount(DependencyObject control)
        {
            if (try_extra_hard && control is ContentControl)
            {
                return (((control as ContentControl).Content) is DependencyObject) ? 1 : 0;
            }
            else
                return VisualTreeHelper.GetChildrenCount(control);
        }

        static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            if (reference == null) return null;
            if (try_extra_hard && reference is ContentControl)
            {
                return (childIndex == 0) ? (reference as ContentControl).Content as DependencyObject : null;
            }
            else
                return VisualTreeHelper.GetChild(reference, childIndex);
        }

        /// <summary>
        /// Returns null for a null input, which ends the ancestor loop in UpdateEffectivePalette.
        /// </summary>
        static DependencyObject GetParent(DependencyObject obj)
        {
            if (obj == null) return null;
            DependencyObject result = VisualTreeHelper.GetParent(obj);
            if (try_extra_hard && result == null && obj is FrameworkElement)
            {
                result = (obj as FrameworkElement).Parent;
            }
            return result;
        }

        /// <summary>
        /// Recursion stops at each IPalettizable child. That child's UpdateEffectivePalette
        /// resolves its own palette and then continues into its own subtree. Other children are
        /// searched deeper.
        /// </summary>
        static void UpdatePaletteChildren(DependencyObject control)
        {
            int n = GetChildrenCount(control);
            for (int i = 0; i < n; i++)
            {
                DependencyObject child = GetChild(control, i);
                if (child is IPalettizable)
                {
                    UpdateEffectivePalette(child as IPalettizable);
                }
                else UpdatePaletteChildren(child);
            }
        }

        /// <summary>
        /// Gets a collection of Colors based on a control category and a palette category
        /// </summary>
        /// <param name="controlCategory">The general name of a class of controls</param>
        /// <param name="paletteCategory">The category of a given control</param>
        /// <param name="numColors">The number of Colors to retrieve</param>
        /// <returns>A Color collection</returns>
        public Color[] GetColors(string controlCategory, string paletteCategory, int numColors)
        {
            // Slots that no table fills keep default(Color); this happens for unknown categories
            // and for tables whose count does not match numColors. A numColors of 0 returns an
            // empty array.
            Color[] sc = new Color[numColors];
            if (numColors > 0)
            {
                if (controlCategory == "Charting")
                {
                    // Charting requests of 1 to 12 colors use the table with exactly that count,
                    // or leave defaults if that table is missing or its size differs. Larger
                    // requests cycle through ChartingDataPoints12.
                    if (numColors <= 12 && numColors > 0)
                    {
                        ColorTable t = GetDictionaryValue("ChartingDataPoints" + numColors) as ColorTable;
                        if (t != null && t.Count == numColors)
                            t.CopyTo(sc, 0);
                    }
                    else CreateSimpleInterpolation(ChartingDataPoints12, sc);
                }

                else if (controlCategory == "Mapping")
                {
                    // A mismatch between the table's count and numColors leaves the whole array at
                    // default colors rather than copying part of the table.
                    if (MappingStops.Count == numColors)
                        MappingStops.CopyTo(sc, 0);
                }

                else if (controlCategory == "GridView")
                {
                    if (GridViewAccent.Count == numColors)
                        GridViewAccent.CopyTo(sc, 0);
                }

                else if (controlCategory == "Chrome")
                {
                    if (ChromeAccent.Count == numColors)
                        ChromeAccent.CopyTo(sc, 0);
                }

                else if (controlCategory == "Gauges")
                {
                    if (GaugesStops.Count == numColors)
                        GaugesStops.CopyTo(sc, 0);
                }
            }

            return sc;
        }
        #endregion
    }
}
