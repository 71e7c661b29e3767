/*
 * Turns hex strings into WPF Color and SolidColorBrush values, and offers a fixed palette of named
 * colors as static read-only properties. GetBrush wraps GetColor, which reads four two-digit hex
 * pairs after a leading character as alpha, red, green and blue. Each palette getter builds a new
 * Color value on every read, with alpha 255 for every entry except Transparent, which has alpha 0.
 * No state is kept, so the members can be called in any order and from any place.
 */
using System;
using System.Windows.Media;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class ColorConstants
    {
        /// <summary>
        /// Builds a new SolidColorBrush on every call from GetColor's result, so it has the same
        /// input rules and exceptions as GetColor. The brush is not frozen, so it stays changeable
        /// and belongs to the thread that created it.
        /// </summary>
        public static SolidColorBrush GetBrush(string sHex)
        {
            return new SolidColorBrush(GetColor(sHex));
        }

        /// <summary>
        /// Expects at least nine characters: one leading character, usually '#', then pairs for
        /// alpha, red, green and blue. For example, "#80FF0000" gives alpha 0x80 = 128, red 255,
        /// green 0 and blue 0, which is a half-transparent red. The leading character is never
        /// checked, and anything after the ninth character is ignored.
        /// </summary>
        public static Color GetColor(string sHex)
        {
            // Substring throws ArgumentOutOfRangeException when the string is shorter than nine
            // characters, so a seven-character "#RRGGBB" fails at its fourth pair instead of
            // getting a default alpha. Convert.ToByte with base 16 accepts upper- or lower-case
            // digits and throws FormatException on a pair that is not hex. A null string throws
            // NullReferenceException at the first Substring.
            return Color.FromArgb(Convert.ToByte(sHex.Substring(1, 2), 16),
                Convert.ToByte(sHex.Substring(3, 2), 16),
                      Convert.ToByte(sHex.Substring(5, 2), 16),
                      Convert.ToByte(sHex.Substring(7, 2), 16));
        }

        /// <summary>
        /// Alpha 0 makes this color fully clear, but its channels are white, so it equals
        /// GetColor("#00FFFFFF") and does not equal a transparent black such as
        /// GetColor("#00000000").
        /// </summary>
        public static Color Transparent
        {
            get { return Color.FromArgb(0, 255, 255, 255); ; }
        }

        /// <summary>
        /// From here on every entry has alpha FF. This one is GetColor("#FFF0F8FF"), since 240 = F0
        /// and 248 = F8.
        /// </summary>
        public static Color AliceBlue
        {
            get { return Color.FromArgb(255, 240, 248, 255); }
        }

        public static Color AntiqueWhite
        {
            get { return Color.FromArgb(255, 250, 235, 215); }
        }

        public static Color Aquamarine
        {
            get { return Color.FromArgb(255, 127, 255, 212); }
        }

        public static Color Azure
        {
            get { return Color.FromArgb(255, 240, 255, 255); }
        }

        public static Color Beige
        {
            get { return Color.FromArgb(255, 245, 245, 220); }
        }

        public static Color Bisque
        {
            get { return Color.FromArgb(255, 255, 228, 196); }
        }

        /// <summary>
        /// All three channels are 0, which GetColor writes as "#FF000000".
        /// </summary>
        public static Color Black
        {
            get { return Color.FromArgb(255, 0, 0, 0); }
        }

        public static Color BlanchedAlmond
        {
            get { return Color.FromArgb(255, 255, 235, 205); }
        }

        /// <summary>
        /// Only blue is at full strength, which GetColor writes as "#FF0000FF".
        /// </summary>
        public static Color Blue
        {
            get { return Color.FromArgb(255, 0, 0, 255); }
        }

        public static Color BlueViolet
        {
            get { return Color.FromArgb(255, 138, 43, 226); }
        }

        public static Color Brown
        {
            get { return Color.FromArgb(255, 165, 42, 42); }
        }

        public static Color BurlyWood
        {
            get { return Color.FromArgb(255, 222, 184, 135); }
        }

        public static Color CadetBlue
        {
            get { return Color.FromArgb(255, 95, 158, 160); }
        }

        /// <summary>
        /// Here 127 = 7F, so the hex form is "#FF7FFF00".
        /// </summary>
        public static Color Chartreuse
        {
            get { return Color.FromArgb(255, 127, 255, 0); }
        }

        public static Color Chocolate
        {
            get { return Color.FromArgb(255, 210, 105, 30); }
        }

        /// <summary>
        /// Green 127 = 7F and blue 80 = 50, which gives "#FFFF7F50".
        /// </summary>
        public static Color Coral
        {
            get { return Color.FromArgb(255, 255, 127, 80); }
        }

        /// <summary>
        /// Here 100 = 64, 149 = 95 and 237 = ED, which gives "#FF6495ED".
        /// </summary>
        public static Color CornflowerBlue
        {
            get { return Color.FromArgb(255, 100, 149, 237); }
        }

        public static Color Cornsilk
        {
            get { return Color.FromArgb(255, 255, 248, 220); }
        }

        /// <summary>
        /// Here 220 = DC, 20 = 14 and 60 = 3C, which gives "#FFDC143C".
        /// </summary>
        public static Color Crimson
        {
            get { return Color.FromArgb(255, 220, 20, 60); }
        }

        /// <summary>
        /// Green and blue are both at full strength, which gives "#FF00FFFF".
        /// </summary>
        public static Color Cyan
        {
            get { return Color.FromArgb(255, 0, 255, 255); }
        }

        /// <summary>
        /// Blue 139 = 8B, which gives "#FF00008B".
        /// </summary>
        public static Color DarkBlue
        {
            get { return Color.FromArgb(255, 0, 0, 139); }
        }

        public static Color DarkCyan
        {
            get { return Color.FromArgb(255, 0, 139, 139); }
        }

        public static Color DarkGoldenrod
        {
            get { return Color.FromArgb(255, 184, 134, 11); }
        }

        /// <summary>
        /// Each channel is 169 (A9), so this color is lighter than Gray at 128. The names with
        /// "Dark" and the plain gray names are not in order of brightness.
        /// </summary>
        public static Color DarkGray
        {
            get { return Color.FromArgb(255, 169, 169, 169); }
        }

        public static Color DarkGreen
        {
            // Green 100 = 64, which gives "#FF006400".
            get { return Color.FromArgb(255, 0, 100, 0); }
        }

        public static Color DarkKhaki
        {
            get { return Color.FromArgb(255, 189, 183, 107); }
        }

        public static Color DarkMagenta
        {
            get { return Color.FromArgb(255, 139, 0, 139); }
        }

        public static Color DarkOliveGreen
        {
            get { return Color.FromArgb(255, 85, 107, 47); }
        }

        public static Color DarkOrange
        {
            get { return Color.FromArgb(255, 255, 140, 0); }
        }

        public static Color DarkOrchid
        {
            get { return Color.FromArgb(255, 153, 50, 204); }
        }

        /// <summary>
        /// Red 139 = 8B, which gives "#FF8B0000".
        /// </summary>
        public static Color DarkRed
        {
            get { return Color.FromArgb(255, 139, 0, 0); }
        }

        public static Color DarkSalmon
        {
            get { return Color.FromArgb(255, 233, 150, 122); }
        }

        public static Color DarkSeaGreen
        {
            get { return Color.FromArgb(255, 143, 188, 139); }
        }

        public static Color DarkSlateBlue
        {
            get { return Color.FromArgb(255, 72, 61, 139); }
        }

        /// <summary>
        /// Here 47 = 2F and 79 = 4F, which gives "#FF2F4F4F".
        /// </summary>
        public static Color DarkSlateGray
        {
            get { return Color.FromArgb(255, 47, 79, 79); }
        }

        public static Color DarkTurquoise
        {
            get { return Color.FromArgb(255, 0, 206, 209); }
        }

        public static Color DarkViolet
        {
            get { return Color.FromArgb(255, 148, 0, 211); }
        }

        public static Color DeepPink
        {
            get { return Color.FromArgb(255, 255, 20, 147); }
        }

        public static Color DeepSkyBlue
        {
            get { return Color.FromArgb(255, 0, 191, 255); }
        }

        /// <summary>
        /// Each channel is 105 (69), which makes it darker than both Gray and DarkGray.
        /// </summary>
        public static Color DimGray
        {
            get { return Color.FromArgb(255, 105, 105, 105); }
        }

        /// <summary>
        /// Here 30 = 1E and 144 = 90, which gives "#FF1E90FF".
        /// </summary>
        public static Color DodgerBlue
        {
            get { return Color.FromArgb(255, 30, 144, 255); }
        }

        public static Color Firebrick
        {
            get { return Color.FromArgb(255, 178, 34, 34); }
        }

        public static Color FloralWhite
        {
            get { return Color.FromArgb(255, 255, 250, 240); }
        }

        public static Color ForestGreen
        {
            get { return Color.FromArgb(255, 34, 139, 34); }
        }

        /// <summary>
        /// Each channel is 220 (DC), which gives "#FFDCDCDC".
        /// </summary>
        public static Color Gainsboro
        {
            get { return Color.FromArgb(255, 220, 220, 220); }
        }

        public static Color GhostWhite
        {
            get { return Color.FromArgb(255, 248, 248, 255); }
        }

        /// <summary>
        /// Green 215 = D7, which gives "#FFFFD700".
        /// </summary>
        public static Color Gold
        {
            get { return Color.FromArgb(255, 255, 215, 0); }
        }

        public static Color Goldenrod
        {
            get { return Color.FromArgb(255, 218, 165, 32); }
        }

        /// <summary>
        /// Each channel is 128 (80), which gives "#FF808080". The channels are equal, so it is a
        /// neutral gray, like the other gray entries.
        /// </summary>
        public static Color Gray
        {
            get { return Color.FromArgb(255, 128, 128, 128); }
        }

        /// <summary>
        /// The green channel is 128, half of Lime's 255, which gives "#FF008000".
        /// </summary>
        public static Color Green
        {
            get { return Color.FromArgb(255, 0, 128, 0); }
        }

        public static Color GreenYellow
        {
            get { return Color.FromArgb(255, 173, 255, 47); }
        }

        public static Color Honeydew
        {
            get { return Color.FromArgb(255, 240, 255, 240); }
        }

        public static Color HotPink
        {
            get { return Color.FromArgb(255, 255, 105, 180); }
        }

        public static Color IndianRed
        {
            get { return Color.FromArgb(255, 205, 92, 92); }
        }

        /// <summary>
        /// Here 75 = 4B and 130 = 82, which gives "#FF4B0082".
        /// </summary>
        public static Color Indigo
        {
            get { return Color.FromArgb(255, 75, 0, 130); }
        }

        public static Color Ivory
        {
            get { return Color.FromArgb(255, 255, 255, 240); }
        }

        public static Color Khaki
        {
            get { return Color.FromArgb(255, 240, 230, 140); }
        }

        public static Color Lavender
        {
            get { return Color.FromArgb(255, 230, 230, 250); }
        }

        public static Color LavenderBlush
        {
            get { return Color.FromArgb(255, 255, 240, 245); }
        }

        public static Color LawnGreen
        {
            get { return Color.FromArgb(255, 124, 252, 0); }
        }

        public static Color LemonChiffon
        {
            get { return Color.FromArgb(255, 255, 250, 205); }
        }

        public static Color LightBlue
        {
            get { return Color.FromArgb(255, 173, 216, 230); }
        }

        public static Color LightCoral
        {
            get { return Color.FromArgb(255, 240, 128, 128); }
        }

        public static Color LightCyan
        {
            get { return Color.FromArgb(255, 224, 255, 255); }
        }

        public static Color LightGoldenrodYellow
        {
            get { return Color.FromArgb(255, 250, 250, 210); }
        }

        public static Color LightGreen
        {
            get { return Color.FromArgb(255, 144, 238, 144); }
        }

        /// <summary>
        /// Each channel is 211 (D3), which gives "#FFD3D3D3".
        /// </summary>
        public static Color LightGray
        {
            get { return Color.FromArgb(255, 211, 211, 211); }
        }

        public static Color LightPink
        {
            get { return Color.FromArgb(255, 255, 182, 193); }
        }

        public static Color LightSalmon
        {
            get { return Color.FromArgb(255, 255, 160, 122); }
        }

        public static Color LightSeaGreen
        {
            get { return Color.FromArgb(255, 32, 178, 170); }
        }

        public static Color LightSkyBlue
        {
            get { return Color.FromArgb(255, 135, 206, 250); }
        }

        /// <summary>
        /// Here 119 = 77, 136 = 88 and 153 = 99, which gives "#FF778899".
        /// </summary>
        public static Color LightSlateGray
        {
            get { return Color.FromArgb(255, 119, 136, 153); }
        }

        public static Color LightSteelBlue
        {
            get { return Color.FromArgb(255, 176, 196, 222); }
        }

        public static Color LightYellow
        {
            get { return Color.FromArgb(255, 255, 255, 224); }
        }

        /// <summary>
        /// Green is at full strength, which gives "#FF00FF00".
        /// </summary>
        public static Color Lime
        {
            get { return Color.FromArgb(255, 0, 255, 0); }
        }

        public static Color LimeGreen
        {
            get { return Color.FromArgb(255, 50, 205, 50); }
        }

        public static Color Linen
        {
            get { return Color.FromArgb(255, 250, 240, 230); }
        }

        /// <summary>
        /// Red and blue are at full strength, which gives "#FFFF00FF".
        /// </summary>
        public static Color Magenta
        {
            get { return Color.FromArgb(255, 255, 0, 255); }
        }

        /// <summary>
        /// Red 128 = 80, which gives "#FF800000".
        /// </summary>
        public static Color Maroon
        {
            get { return Color.FromArgb(255, 128, 0, 0); }
        }

        public static Color MediumAquamarine
        {
            get { return Color.FromArgb(255, 102, 205, 170); }
        }

        /// <summary>
        /// Blue 205 = CD, which gives "#FF0000CD".
        /// </summary>
        public static Color MediumBlue
        {
            get { return Color.FromArgb(255, 0, 0, 205); }
        }

        public static Color MediumOrchid
        {
            get { return Color.FromArgb(255, 186, 85, 211); }
        }

        public static Color MediumPurple
        {
            get { return Color.FromArgb(255, 147, 112, 219); }
        }

        public static Color MediumSeaGreen
        {
            get { return Color.FromArgb(255, 60, 179, 113); }
        }

        public static Color MediumSlateBlue
        {
            get { return Color.FromArgb(255, 123, 104, 238); }
        }

        public static Color MediumSpringGreen
        {
            get { return Color.FromArgb(255, 0, 250, 154); }
        }

        public static Color MediumTurquoise
        {
            get { return Color.FromArgb(255, 72, 209, 204); }
        }

        public static Color MediumVioletRed
        {
            get { return Color.FromArgb(255, 199, 21, 133); }
        }

        public static Color MidnightBlue
        {
            get { return Color.FromArgb(255, 25, 25, 112); }
        }

        public static Color MintCream
        {
            get { return Color.FromArgb(255, 245, 255, 250); }
        }

        public static Color MistyRose
        {
            get { return Color.FromArgb(255, 255, 228, 225); }
        }

        public static Color Moccasin
        {
            get { return Color.FromArgb(255, 255, 228, 181); }
        }

        public static Color NavajoWhite
        {
            get { return Color.FromArgb(255, 255, 222, 173); }
        }

        /// <summary>
        /// Blue 128 = 80, which gives "#FF000080".
        /// </summary>
        public static Color Navy
        {
            get { return Color.FromArgb(255, 0, 0, 128); }
        }

        public static Color OldLace
        {
            get { return Color.FromArgb(255, 253, 245, 230); }
        }

        /// <summary>
        /// Red and green are 128 (80), which gives "#FF808000".
        /// </summary>
        public static Color Olive
        {
            get { return Color.FromArgb(255, 128, 128, 0); }
        }

        public static Color OliveDrab
        {
            get { return Color.FromArgb(255, 107, 142, 35); }
        }

        /// <summary>
        /// Green 165 = A5, which gives "#FFFFA500".
        /// </summary>
        public static Color Orange
        {
            get { return Color.FromArgb(255, 255, 165, 0); }
        }

        public static Color OrangeRed
        {
            get { return Color.FromArgb(255, 255, 69, 0); }
        }

        public static Color Orchid
        {
            get { return Color.FromArgb(255, 218, 112, 214); }
        }

        public static Color PaleGoldenrod
        {
            get { return Color.FromArgb(255, 238, 232, 170); }
        }

        public static Color PaleGreen
        {
            get { return Color.FromArgb(255, 152, 251, 152); }
        }

        public static Color PaleTurquoise
        {
            get { return Color.FromArgb(255, 175, 238, 238); }
        }

        public static Color PaleVioletRed
        {
            get { return Color.FromArgb(255, 219, 112, 147); }
        }

        public static Color PapayaWhip
        {
            get { return Color.FromArgb(255, 255, 239, 213); }
        }

        public static Color PeachPuff
        {
            get { return Color.FromArgb(255, 255, 218, 185); }
        }

        public static Color Peru
        {
            get { return Color.FromArgb(255, 205, 133, 63); }
        }

        public static Color Pink
        {
            get { return Color.FromArgb(255, 255, 192, 203); }
        }

        public static Color Plum
        {
            get { return Color.FromArgb(255, 221, 160, 221); }
        }

        public static Color PowderBlue
        {
            get { return Color.FromArgb(255, 176, 224, 230); }
        }

        /// <summary>
        /// Red and blue are 128 (80), which gives "#FF800080".
        /// </summary>
        public static Color Purple
        {
            get { return Color.FromArgb(255, 128, 0, 128); }
        }

        /// <summary>
        /// Only red is at full strength, which gives "#FFFF0000".
        /// </summary>
        public static Color Red
        {
            get { return Color.FromArgb(255, 255, 0, 0); }
        }

        public static Color RosyBrown
        {
            get { return Color.FromArgb(255, 188, 143, 143); }
        }

        public static Color RoyalBlue
        {
            get { return Color.FromArgb(255, 65, 105, 225); }
        }

        public static Color SaddleBrown
        {
            get { return Color.FromArgb(255, 139, 69, 19); }
        }

        public static Color Salmon
        {
            get { return Color.FromArgb(255, 250, 128, 114); }
        }

        public static Color SandyBrown
        {
            get { return Color.FromArgb(255, 244, 164, 96); }
        }

        public static Color SeaGreen
        {
            get { return Color.FromArgb(255, 46, 139, 87); }
        }

        public static Color SeaShell
        {
            get { return Color.FromArgb(255, 255, 245, 238); }
        }

        public static Color Sienna
        {
            get { return Color.FromArgb(255, 160, 82, 45); }
        }

        /// <summary>
        /// Each channel is 192 (C0), which gives "#FFC0C0C0".
        /// </summary>
        public static Color Silver
        {
            get { return Color.FromArgb(255, 192, 192, 192); }
        }

        public static Color SkyBlue
        {
            get { return Color.FromArgb(255, 135, 206, 235); }
        }

        public static Color SlateBlue
        {
            get { return Color.FromArgb(255, 106, 90, 205); }
        }

        /// <summary>
        /// Here 112 = 70, 128 = 80 and 144 = 90, which gives "#FF708090".
        /// </summary>
        public static Color SlateGray
        {
            get { return Color.FromArgb(255, 112, 128, 144); }
        }

        public static Color Snow
        {
            get { return Color.FromArgb(255, 255, 250, 250); }
        }

        public static Color SpringGreen
        {
            get { return Color.FromArgb(255, 0, 255, 127); }
        }

        /// <summary>
        /// Here 70 = 46, 130 = 82 and 180 = B4, which gives "#FF4682B4".
        /// </summary>
        public static Color SteelBlue
        {
            get { return Color.FromArgb(255, 70, 130, 180); }
        }

        public static Color Tan
        {
            get { return Color.FromArgb(255, 210, 180, 140); }
        }

        /// <summary>
        /// Green and blue are 128 (80), which gives "#FF008080".
        /// </summary>
        public static Color Teal
        {
            get { return Color.FromArgb(255, 0, 128, 128); }
        }

        public static Color Thistle
        {
            get { return Color.FromArgb(255, 216, 191, 216); }
        }

        /// <summary>
        /// Here 99 = 63 and 71 = 47, which gives "#FFFF6347".
        /// </summary>
        public static Color Tomato
        {
            get { return Color.FromArgb(255, 255, 99, 71); }
        }

        public static Color Turquoise
        {
            get { return Color.FromArgb(255, 64, 224, 208); }
        }

        public static Color Violet
        {
            get { return Color.FromArgb(255, 238, 130, 238); }
        }

        public static Color Wheat
        {
            get { return Color.FromArgb(255, 245, 222, 179); }
        }

        /// <summary>
        /// This color has the same channels as Transparent but is opaque, which gives "#FFFFFFFF".
        /// </summary>
        public static Color White
        {
            get { return Color.FromArgb(255, 255, 255, 255); }
        }

        /// <summary>
        /// Each channel is 245 (F5), which gives "#FFF5F5F5".
        /// </summary>
        public static Color WhiteSmoke
        {
            get { return Color.FromArgb(255, 245, 245, 245); }
        }

        /// <summary>
        /// Red and green are at full strength, which gives "#FFFFFF00".
        /// </summary>
        public static Color Yellow
        {
            get { return Color.FromArgb(255, 255, 255, 0); }
        }

        public static Color YellowGreen
        {
            get { return Color.FromArgb(255, 154, 205, 50); }
        }
    }
}
