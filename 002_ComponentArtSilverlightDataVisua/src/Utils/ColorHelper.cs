/*
 * Converts color descriptions into Silverlight Color values: raw byte channels, a name looked up
 * in a built-in table, or a "#"-prefixed hex code. The named colors sit in a static array that the
 * static constructor copies into a dictionary before any member of the class is first used, and
 * the name-based methods read that dictionary. FromString tries a name lookup first and falls back
 * to hex parsing only when the lookup misses and the text starts with "#". Nothing writes to the
 * dictionary after type initialization.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    // GENERIC HELPER TO GET COLOR BY STRING OR ARBG
    public static class ColorHelper
    {
        /// <summary>
        /// Creates a color object from Alpha, Red, Green and Blue values
        /// </summary>
        /// <param name="a">Alpha (transparency) value byte</param>
        /// <param name="r">Red color value byte</param>
        /// <param name="g">Green color value byte</param>
        /// <param name="b">Blue color value byte</param>
        /// <returns>Returns a Color object</returns>
        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            // The channels are copied straight into the struct, so FromArgb(128, 255, 0, 0) gives
            // a half-transparent red; every byte value from 0 to 255 is valid, so there is nothing
            // to check or clamp.
            return new Color { A = a, R = r, G = g, B = b };
        }

        /// <summary>
        /// Create a color from Red, Blue and Green
        /// </summary>
        /// <param name="r">Red value, byte.</param>
        /// <param name="g">Green value, byte.</param>
        /// <param name="b">Blue value, byte.</param>
        /// <returns>Returns a color object from rgb values</returns>
        public static Color FromRgb(byte r, byte g, byte b)
        {
            // Alpha is fixed at 255, so the result is fully opaque; FromRgb(0, 0, 255) equals
            // FromArgb(255, 0, 0, 255).
            return new Color { A = 255, R = r, G = g, B = b };
        }

        /// <summary>
        /// Get color by name
        /// </summary>
        /// <param name="name">string name of color</param>
        /// <returns></returns>
        public static Color FromName(string name)
        {
            // The lookup uses the dictionary's default comparer, which is case-sensitive, so "Red"
            // matches a table entry while "red" or "RED" does not.
            Color c = colorDictionary["Transparent"];
            // TryGetValue always assigns its out argument, so after this call c holds the table
            // color on a hit and default(Color) on a miss. A null name makes TryGetValue throw
            // ArgumentNullException.
            colorDictionary.TryGetValue(name, out c);

            // Only exact table names are recognized here; hex codes are handled by FromString, not
            // by this method.
            return c;
        }

        /// <summary>
        /// Get color from string
        /// </summary>
        /// <param name="str">any color name or arbgcolor code</param>
        /// <returns>Color object</returns>
        public static Color FromString(string str)
        {
            // TryGetValue on the next line always assigns c, so whatever is set here is replaced
            // before it can be returned.
            Color c = new Color { A = 0, R = 255, G = 255, B = 255 };

            // Names take priority over hex, so a string that is both a table key and starts with
            // "#" can never occur; every table name starts with a letter. A null str throws
            // ArgumentNullException here.
            if (!colorDictionary.TryGetValue(str, out c))
            {
                // Text that is neither a known name nor "#"-prefixed skips parsing, and the method
                // returns the value the failed lookup left in c.
                if (str.StartsWith("#"))
                {
                    // The "#" is dropped so that the length checks below count only hex digits.
                    str = str.Substring(1);
                    // These defaults are what gets parsed when the digit count is not 3, 4, 6 or
                    // 8; for example "#12345" (five digits) matches no branch and yields opaque
                    // black, A=255 and R=G=B=0.
                    string a = "FF";
                    string r = "00";
                    string g = "00";
                    string b = "00";

                    // Short form "#RGB": each digit is doubled, so "#F0A" becomes R="FF", G="00",
                    // B="AA", giving A=255, R=255, G=0, B=170.
                    if (str.Length == 3)
                    {
                        // Substring(0, 1) taken twice repeats one digit, so "F" becomes "FF",
                        // which is 255, not 15.
                        r = str.Substring(0, 1) + str.Substring(0, 1);
                        g = str.Substring(1, 1) + str.Substring(1, 1);
                        b = str.Substring(2, 1) + str.Substring(2, 1);
                    }
                    else if (str.Length == 4)
                    {
                        // Four digits put alpha first, "#ARGB": "#8F0A" gives A="88" (136),
                        // R="FF", G="00", B="AA".
                        a = str.Substring(0, 1) + str.Substring(0, 1);
                        r = str.Substring(1, 1) + str.Substring(1, 1);
                        g = str.Substring(2, 1) + str.Substring(2, 1);
                        b = str.Substring(3, 1) + str.Substring(3, 1);
                    }
                    else if (str.Length == 6)
                    {
                        // Six digits are "#RRGGBB" and alpha keeps the "FF" default, so "#FF8000"
                        // is opaque orange, A=255, R=255, G=128, B=0.
                        r = str.Substring(0, 2);
                        g = str.Substring(2, 2);
                        b = str.Substring(4, 2);
                    }
                    else if (str.Length == 8)
                    {
                        // Eight digits put alpha first, "#AARRGGBB", not last: "#80FF0000" gives
                        // A=128, R=255, G=0, B=0, a half-transparent red.
                        a = str.Substring(0, 2);
                        r = str.Substring(2, 2);
                        g = str.Substring(4, 2);
                        b = str.Substring(6, 2);
                    }

                    // The digit strings are not checked before parsing, so a character outside
                    // 0-9, a-f or A-F, such as in "#GG0000", makes byte.Parse throw
                    // FormatException.
                    try
                    {
                        // AllowHexSpecifier reads the text as hex digits of either case, with no
                        // "0x" prefix and no surrounding whitespace; two digits top out at FF,
                        // which is 255 and always fits in a byte.
                        c = new Color
                        {
                            A = byte.Parse(a, System.Globalization.NumberStyles.AllowHexSpecifier),
                            R = byte.Parse(r, System.Globalization.NumberStyles.AllowHexSpecifier),
                            G = byte.Parse(g, System.Globalization.NumberStyles.AllowHexSpecifier),
                            B = byte.Parse(b, System.Globalization.NumberStyles.AllowHexSpecifier),
                        };
                    }
                    catch { }
                }
            }

            // If parsing threw, the catch left c as it was after the failed lookup, because the
            // new Color is assigned to c only once all four Parse calls have succeeded.
            return c;
        }

        #region color utils
        /// <summary>
        /// Pairs a name with its color so the whole table can be written as one array initializer;
        /// it is used only to seed colorDictionary.
        /// </summary>
        private struct ColorItem
        {
            /// <summary>
            /// Becomes a dictionary key, so spelling and case must match exactly what callers pass
            /// to FromName or FromString.
            /// </summary>
            public string name;
            /// <summary>
            /// Every entry is fully opaque (A=255) except Transparent.
            /// </summary>
            public Color color;
        }

        /// <summary>
        /// Names must stay unique, because the static constructor adds each one with
        /// Dictionary.Add. Some colors appear under two names with the same channels, such as Aqua
        /// and Cyan, or Fuchsia and Magenta; that is allowed because only keys must differ. A new
        /// named color only needs a row here to become visible to both FromName and FromString.
        /// </summary>
        static ColorItem[] colorTable = new[] {
            new ColorItem{name="AliceBlue",color=new Color{A=255,R=240,G=248,B=255}},
            new ColorItem{name="AntiqueWhite",color=new Color{A=255,R=250,G=235,B=215}},
            new ColorItem{name="Aqua",color=new Color{A=255,R=0,G=255,B=255}},
            new ColorItem{name="Aquamarine",color=new Color{A=255,R=127,G=255,B=212}},
            new ColorItem{name="Azure",color=new Color{A=255,R=240,G=255,B=255}},
            new ColorItem{name="Beige",color=new Color{A=255,R=245,G=245,B=220}},
            new ColorItem{name="Bisque",color=new Color{A=255,R=255,G=228,B=196}},
            new ColorItem{name="Black",color=new Color{A=255,R=0,G=0,B=0}},
            new ColorItem{name="BlanchedAlmond",color=new Color{A=255,R=255,G=235,B=205}},
            new ColorItem{name="Blue",color=new Color{A=255,R=0,G=0,B=255}},
            new ColorItem{name="BlueViolet",color=new Color{A=255,R=138,G=43,B=226}},
            new ColorItem{name="Brown",color=new Color{A=255,R=165,G=42,B=42}},
            new ColorItem{name="BurlyWood",color=new Color{A=255,R=222,G=184,B=135}},
            new ColorItem{name="CadetBlue",color=new Color{A=255,R=95,G=158,B=160}},
            new ColorItem{name="Chartreuse",color=new Color{A=255,R=127,G=255,B=0}},
            new ColorItem{name="Chocolate",color=new Color{A=255,R=210,G=105,B=30}},
            new ColorItem{name="Coral",color=new Color{A=255,R=255,G=127,B=80}},
            new ColorItem{name="CornflowerBlue",color=new Color{A=255,R=100,G=149,B=237}},
            new ColorItem{name="Cornsilk",color=new Color{A=255,R=255,G=248,B=220}},
            new ColorItem{name="Crimson",color=new Color{A=255,R=220,G=20,B=60}},
            new ColorItem{name="Cyan",color=new Color{A=255,R=0,G=255,B=255}},
            new ColorItem{name="DarkBlue",color=new Color{A=255,R=0,G=0,B=139}},
            new ColorItem{name="DarkCyan",color=new Color{A=255,R=0,G=139,B=139}},
            new ColorItem{name="DarkGoldenrod",color=new Color{A=255,R=184,G=134,B=11}},
            new ColorItem{name="DarkGray",color=new Color{A=255,R=169,G=169,B=169}},
            new ColorItem{name="DarkGreen",color=new Color{A=255,R=0,G=100,B=0}},
            new ColorItem{name="DarkKhaki",color=new Color{A=255,R=189,G=183,B=107}},
            new ColorItem{name="DarkMagenta",color=new Color{A=255,R=139,G=0,B=139}},
            new ColorItem{name="DarkOliveGreen",color=new Color{A=255,R=85,G=107,B=47}},
            new ColorItem{name="DarkOrange",color=new Color{A=255,R=255,G=140,B=0}},
            new ColorItem{name="DarkOrchid",color=new Color{A=255,R=153,G=50,B=204}},
            new ColorItem{name="DarkRed",color=new Color{A=255,R=139,G=0,B=0}},
            new ColorItem{name="DarkSalmon",color=new Color{A=255,R=233,G=150,B=122}},
            new ColorItem{name="DarkSeaGreen",color=new Color{A=255,R=143,G=188,B=143}},
            new ColorItem{name="DarkSlateBlue",color=new Color{A=255,R=72,G=61,B=139}},
            new ColorItem{name="DarkSlateGray",color=new Color{A=255,R=47,G=79,B=79}},
            new ColorItem{name="DarkTurquoise",color=new Color{A=255,R=0,G=206,B=209}},
            new ColorItem{name="DarkViolet",color=new Color{A=255,R=148,G=0,B=211}},
            new ColorItem{name="DeepPink",color=new Color{A=255,R=255,G=20,B=147}},
            new ColorItem{name="DeepSkyBlue",color=new Color{A=255,R=0,G=191,B=255}},
            new ColorItem{name="DimGray",color=new Color{A=255,R=105,G=105,B=105}},
            new ColorItem{name="DodgerBlue",color=new Color{A=255,R=30,G=144,B=255}},
            new ColorItem{name="Firebrick",color=new Color{A=255,R=178,G=34,B=34}},
            new ColorItem{name="FloralWhite",color=new Color{A=255,R=255,G=250,B=240}},
            new ColorItem{name="ForestGreen",color=new Color{A=255,R=34,G=139,B=34}},
            new ColorItem{name="Fuchsia",color=new Color{A=255,R=255,G=0,B=255}},
            new ColorItem{name="Gainsboro",color=new Color{A=255,R=220,G=220,B=220}},
            new ColorItem{name="GhostWhite",color=new Color{A=255,R=248,G=248,B=255}},
            new ColorItem{name="Gold",color=new Color{A=255,R=255,G=215,B=0}},
            new ColorItem{name="Goldenrod",color=new Color{A=255,R=218,G=165,B=32}},
            new ColorItem{name="Gray",color=new Color{A=255,R=128,G=128,B=128}},
            new ColorItem{name="Green",color=new Color{A=255,R=0,G=128,B=0}},
            new ColorItem{name="GreenYellow",color=new Color{A=255,R=173,G=255,B=47}},
            new ColorItem{name="Honeydew",color=new Color{A=255,R=240,G=255,B=240}},
            new ColorItem{name="HotPink",color=new Color{A=255,R=255,G=105,B=180}},
            new ColorItem{name="IndianRed",color=new Color{A=255,R=205,G=92,B=92}},
            new ColorItem{name="Indigo",color=new Color{A=255,R=75,G=0,B=130}},
            new ColorItem{name="Ivory",color=new Color{A=255,R=255,G=255,B=240}},
            new ColorItem{name="Khaki",color=new Color{A=255,R=240,G=230,B=140}},
            new ColorItem{name="Lavender",color=new Color{A=255,R=230,G=230,B=250}},
            new ColorItem{name="LavenderBlush",color=new Color{A=255,R=255,G=240,B=245}},
            new ColorItem{name="LawnGreen",color=new Color{A=255,R=124,G=252,B=0}},
            new ColorItem{name="LemonChiffon",color=new Color{A=255,R=255,G=250,B=205}},
            new ColorItem{name="LightBlue",color=new Color{A=255,R=173,G=216,B=230}},
            new ColorItem{name="LightCoral",color=new Color{A=255,R=240,G=128,B=128}},
            new ColorItem{name="LightCyan",color=new Color{A=255,R=224,G=255,B=255}},
            new ColorItem{name="LightGoldenrodYellow",color=new Color{A=255,R=250,G=250,B=210}},
            new ColorItem{name="LightGray",color=new Color{A=255,R=211,G=211,B=211}},
            new ColorItem{name="LightGreen",color=new Color{A=255,R=144,G=238,B=144}},
            new ColorItem{name="LightPink",color=new Color{A=255,R=255,G=182,B=193}},
            new ColorItem{name="LightSalmon",color=new Color{A=255,R=255,G=160,B=122}},
            new ColorItem{name="LightSeaGreen",color=new Color{A=255,R=32,G=178,B=170}},
            new ColorItem{name="LightSkyBlue",color=new Color{A=255,R=135,G=206,B=250}},
            new ColorItem{name="LightSlateGray",color=new Color{A=255,R=119,G=136,B=153}},
            new ColorItem{name="LightSteelBlue",color=new Color{A=255,R=176,G=196,B=222}},
            new ColorItem{name="LightYellow",color=new Color{A=255,R=255,G=255,B=224}},
            new ColorItem{name="Lime",color=new Color{A=255,R=0,G=255,B=0}},
            new ColorItem{name="LimeGreen",color=new Color{A=255,R=50,G=205,B=50}},
            new ColorItem{name="Linen",color=new Color{A=255,R=250,G=240,B=230}},
            new ColorItem{name="Magenta",color=new Color{A=255,R=255,G=0,B=255}},
            new ColorItem{name="Maroon",color=new Color{A=255,R=128,G=0,B=0}},
            new ColorItem{name="MediumAquamarine",color=new Color{A=255,R=102,G=205,B=170}},
            new ColorItem{name="MediumBlue",color=new Color{A=255,R=0,G=0,B=205}},
            new ColorItem{name="MediumOrchid",color=new Color{A=255,R=186,G=85,B=211}},
            new ColorItem{name="MediumPurple",color=new Color{A=255,R=147,G=112,B=219}},
            new ColorItem{name="MediumSeaGreen",color=new Color{A=255,R=60,G=179,B=113}},
            new ColorItem{name="MediumSlateBlue",color=new Color{A=255,R=123,G=104,B=238}},
            new ColorItem{name="MediumSpringGreen",color=new Color{A=255,R=0,G=250,B=154}},
            new ColorItem{name="MediumTurquoise",color=new Color{A=255,R=72,G=209,B=204}},
            new ColorItem{name="MediumVioletRed",color=new Color{A=255,R=199,G=21,B=133}},
            new ColorItem{name="MidnightBlue",color=new Color{A=255,R=25,G=25,B=112}},
            new ColorItem{name="MintCream",color=new Color{A=255,R=245,G=255,B=250}},
            new ColorItem{name="MistyRose",color=new Color{A=255,R=255,G=228,B=225}},
            new ColorItem{name="Moccasin",color=new Color{A=255,R=255,G=228,B=181}},
            new ColorItem{name="NavajoWhite",color=new Color{A=255,R=255,G=222,B=173}},
            new ColorItem{name="Navy",color=new Color{A=255,R=0,G=0,B=128}},
            new ColorItem{name="OldLace",color=new Color{A=255,R=253,G=245,B=230}},
            new ColorItem{name="Olive",color=new Color{A=255,R=128,G=128,B=0}},
            new ColorItem{name="OliveDrab",color=new Color{A=255,R=107,G=142,B=35}},
            new ColorItem{name="Orange",color=new Color{A=255,R=255,G=165,B=0}},
            new ColorItem{name="OrangeRed",color=new Color{A=255,R=255,G=69,B=0}},
            new ColorItem{name="Orchid",color=new Color{A=255,R=218,G=112,B=214}},
            new ColorItem{name="PaleGoldenrod",color=new Color{A=255,R=238,G=232,B=170}},
            new ColorItem{name="PaleGreen",color=new Color{A=255,R=152,G=251,B=152}},
            new ColorItem{name="PaleTurquoise",color=new Color{A=255,R=175,G=238,B=238}},
            new ColorItem{name="PaleVioletRed",color=new Color{A=255,R=219,G=112,B=147}},
            new ColorItem{name="PapayaWhip",color=new Color{A=255,R=255,G=239,B=213}},
            new ColorItem{name="PeachPuff",color=new Color{A=255,R=255,G=218,B=185}},
            new ColorItem{name="Peru",color=new Color{A=255,R=205,G=133,B=63}},
            new ColorItem{name="Pink",color=new Color{A=255,R=255,G=192,B=203}},
            new ColorItem{name="Plum",color=new Color{A=255,R=221,G=160,B=221}},
            new ColorItem{name="PowderBlue",color=new Color{A=255,R=176,G=224,B=230}},
            new ColorItem{name="Purple",color=new Color{A=255,R=128,G=0,B=128}},
            new ColorItem{name="Red",color=new Color{A=255,R=255,G=0,B=0}},
            new ColorItem{name="RosyBrown",color=new Color{A=255,R=188,G=143,B=143}},
            new ColorItem{name="RoyalBlue",color=new Color{A=255,R=65,G=105,B=225}},
            new ColorItem{name="SaddleBrown",color=new Color{A=255,R=139,G=69,B=19}},
            new ColorItem{name="Salmon",color=new Color{A=255,R=250,G=128,B=114}},
            new ColorItem{name="SandyBrown",color=new Color{A=255,R=244,G=164,B=96}},
            new ColorItem{name="SeaGreen",color=new Color{A=255,R=46,G=139,B=87}},
            new ColorItem{name="SeaShell",color=new Color{A=255,R=255,G=245,B=238}},
            new ColorItem{name="Sienna",color=new Color{A=255,R=160,G=82,B=45}},
            new ColorItem{name="Silver",color=new Color{A=255,R=192,G=192,B=192}},
            new ColorItem{name="SkyBlue",color=new Color{A=255,R=135,G=206,B=235}},
            new ColorItem{name="SlateBlue",color=new Color{A=255,R=106,G=90,B=205}},
            new ColorItem{name="SlateGray",color=new Color{A=255,R=112,G=128,B=144}},
            new ColorItem{name="Snow",color=new Color{A=255,R=255,G=250,B=250}},
            new ColorItem{name="SpringGreen",color=new Color{A=255,R=0,G=255,B=127}},
            new ColorItem{name="SteelBlue",color=new Color{A=255,R=70,G=130,B=180}},
            new ColorItem{name="Tan",color=new Color{A=255,R=210,G=180,B=140}},
            new ColorItem{name="Teal",color=new Color{A=255,R=0,G=128,B=128}},
            new ColorItem{name="Thistle",color=new Color{A=255,R=216,G=191,B=216}},
            new ColorItem{name="Tomato",color=new Color{A=255,R=255,G=99,B=71}},
            new ColorItem{name="Transparent",color=new Color{A=0,R=255,G=255,B=255}},
            new ColorItem{name="Turquoise",color=new Color{A=255,R=64,G=224,B=208}},
            new ColorItem{name="Violet",color=new Color{A=255,R=238,G=130,B=238}},
            new ColorItem{name="Wheat",color=new Color{A=255,R=245,G=222,B=179}},
            new ColorItem{name="White",color=new Color{A=255,R=255,G=255,B=255}},
            new ColorItem{name="WhiteSmoke",color=new Color{A=255,R=245,G=245,B=245}},
            new ColorItem{name="Yellow",color=new Color{A=255,R=255,G=255,B=0}},
            new ColorItem{name="YellowGreen",color=new Color{A=255,R=154,G=205,B=50}}
        };

        /// <summary>
        /// Keyed by color name with the default string comparer, which is ordinal and
        /// case-sensitive; it is filled once by the static constructor and only read afterwards.
        /// </summary>
        static Dictionary<string, Color> colorDictionary = new Dictionary<string, Color>();

        /// <summary>
        /// Static field initializers run in textual order before this body, so colorTable and
        /// colorDictionary both exist when the loop runs. The runtime runs this once, before the
        /// first use of any member of the class.
        /// </summary>
        static ColorHelper()
        {
            // Copies the array into the dictionary so name lookups are hashed instead of scanning
            // all the entries on every call.
            foreach (var colorItem in colorTable)
            {
                // Add throws ArgumentException on a repeated key, so a duplicate name in
                // colorTable would make type initialization fail and every later use of
                // ColorHelper would throw TypeInitializationException.
                colorDictionary.Add(colorItem.name, colorItem.color);
            }
        }
        #endregion
    }
}
