/*
 * Turns a number into a color using value/color stops, scanned in the order they sit in the
 * collection. GetColorForValue can first scale the input so that the larger magnitude of
 * MaximumValue and MinimumValue becomes 1. In linear mode it then blends between the two stops
 * that enclose the value. In any other mode it takes the color of the last stop whose value is not
 * above the input. The neighbour search is meaningful when the stops are in ascending order of
 * value.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public class ValueToColorMapping
    {
        public Double Value { get; set; }
        public Color Color { get; set; }
    }

    public class ValueToColorMappings : Collection<ValueToColorMapping>
    {
        public ValueToColorMappings()
        {
            MaximumValue = double.NaN;
            MinimumValue = double.NaN;
            IsRelativeMapping = true;
        }

        public ValueToColorInterpolationMode InterpolationMode { get; set; }

        public double MaximumValue { get; set; }

        public double MinimumValue { get; set; }

        public bool IsRelativeMapping { get; set; }

        public Color GetColorForValue(double value)
        {
            var factor = 1.0;
            // With MaximumValue 50 and MinimumValue -200, factor is 200, so an input of 100
            // becomes 0.5. When both are NaN, factor stays 1.
            if (IsRelativeMapping)
            {   // maximal absolute value is 1
                if (!double.IsNaN(MaximumValue))
                {
                    factor = Math.Abs(MaximumValue);
                }
                if (!double.IsNaN(MinimumValue))
                {
                    factor = Math.Max(factor, Math.Abs(MinimumValue));
                }
                value = value / factor;
            }

            Color res = Colors.Transparent;
            // A single stop gives its color for every value, and an empty collection gives
            // Transparent.
            if ((this.Count == 1))
            {
                res = this[0].Color;
            }
            else if (this.Count > 1)
            {
                if (InterpolationMode == ValueToColorInterpolationMode.Linear)
                {
                    ValueToColorMapping colorBefore = null;
                    ValueToColorMapping colorAfter = null;
                    foreach (var v2C in this)
                    {
                        if (v2C.Value <= value)
                        {
                            colorBefore = v2C;
                        }
                        if (v2C.Value > value)
                        {
                            colorAfter = v2C;
                            break;
                        }
                    }
                    // A value below the first stop takes the first stop's color. So does NaN,
                    // which passes neither comparison. A value at or above the last stop takes the
                    // last stop's color.
                    if (colorBefore == null)
                    {
                        res = (colorAfter ?? this[0]).Color;
                    }
                    else if (colorAfter == null)
                    {
                        res = colorBefore.Color;
                    }
                    else
                    {
                        var cBf = colorBefore.Color;

                        // Each channel moves the same fraction of the way between the two stops,
                        // and the byte cast truncates. With red (255,0,0) at 0 and blue (0,0,255)
                        // at 1, an input of 0.25 gives R 191.25 → 191 and B 63.75 → 63.
                        res = Color.FromArgb((byte)(cBf.A + (colorAfter.Color.A - colorBefore.Color.A) * ((value - colorBefore.Value) / (colorAfter.Value - colorBefore.Value))),
                            (byte)(colorBefore.Color.R + (colorAfter.Color.R - colorBefore.Color.R) * ((value - colorBefore.Value) / (colorAfter.Value - colorBefore.Value))),
                            (byte)(colorBefore.Color.G + (colorAfter.Color.G - colorBefore.Color.G) * ((value - colorBefore.Value) / (colorAfter.Value - colorBefore.Value))),
                            (byte)(colorBefore.Color.B + (colorAfter.Color.B - colorBefore.Color.B) * ((value - colorBefore.Value) / (colorAfter.Value - colorBefore.Value))));
                    }
                }
                else
                {   // staggered interpolation mode
                    // With stops at 0, 0.5 and 1, an input of 0.7 gets the 0.5 color. An input
                    // below 0 keeps the first stop's color.
                    var col = this[0];
                    foreach (var v2C in this)
                    {
                        if (v2C.Value > value)
                        {
                            break;
                        }
                        col = v2C;
                    }
                    res = col.Color;
                }
            }
            return res;
        }
    }
}
