/*
 * Lets overlays be given by name in markup or code. CanConvertFrom accepts strings and TextureKind
 * values, and ConvertFrom passes an Overlay through unchanged or builds a new Overlay, with its
 * own brush, for the one known name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Converts an overlay's name, "Glare", into the overlay; TextureKind.None and unknown names
    /// give no overlay.
    /// </summary>
    public class OverlayTypeConverter : TypeConverter
    {
        #region TypeConverter

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(TextureKind) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is Overlay)
                return value;
            // The match is exact and case-sensitive, and the culture is ignored; a TextureKind
            // value matches only if its ToString gives that name.
            if (value != null && value.ToString() == "Glare")
            {
                // The gradient runs from the top edge of the shape to its bottom.
                LinearGradientBrush glare = new LinearGradientBrush() { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) };
                glare.GradientStops.Add(new GradientStop() { Color = Color.FromArgb(0x70, 0xFF, 0xFF, 0xFF), Offset = 0 });
                glare.GradientStops.Add(new GradientStop() { Color = Color.FromArgb(0x10, 0xFF, 0xFF, 0xFF), Offset = 0.5 });
                // A second stop at offset 0.5 makes a hard edge, so only the upper half shines and
                // the lower half stays clear.
                glare.GradientStops.Add(new GradientStop() { Color = Colors.Transparent, Offset = 0.5 });
                return new Overlay(glare);
            }
            return null;
        }

        #endregion
    }
}
