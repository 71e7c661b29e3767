/*
 * Adjusts colours by hue, saturation, brightness and alpha amounts held in four dependency
 * properties, which XAML can set from a string such as "H25 B-10" through ColorShiftConverter.
 * ApplyOn and the static helpers convert a Color into the nested ColorNorm, with channels as
 * doubles in 0..1, run shift methods on it and convert back to bytes. Each shift returns a new
 * ColorNorm, and ApplyOn chains hue, saturation, brightness, then alpha, each acting on the
 * previous result. In its hue handling, saturation is the max minus min channel and lightness the
 * channel average.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
  [TypeConverter(typeof(ColorShiftConverter))]
  public class ColorShift : DependencyObject
  {
    public static readonly DependencyProperty BrightnessShiftProperty =
          DependencyProperty.Register("BrightnessShift", typeof(double), typeof(ColorShift),
          new PropertyMetadata(new PropertyChangedCallback(ColorShift.OnBrightnessShiftChanged))
    );

    public double BrightnessShift {
      get { return (double)GetValue(ColorShift.BrightnessShiftProperty); }
      set { SetValue(ColorShift.BrightnessShiftProperty, value); }
    }

    private static void OnBrightnessShiftChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      ColorShift initializer = (ColorShift)o;
    }


    public static readonly DependencyProperty SaturationShiftProperty =
          DependencyProperty.Register("SaturationShift", typeof(double), typeof(ColorShift),
          new PropertyMetadata(new PropertyChangedCallback(ColorShift.OnSaturationShiftChanged))
    );

    public double SaturationShift {
      get { return (double)GetValue(ColorShift.SaturationShiftProperty); }
      set { SetValue(ColorShift.SaturationShiftProperty, value); }
    }

    private static void OnSaturationShiftChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      ColorShift initializer = (ColorShift)o;
    }


    public static readonly DependencyProperty HueShiftProperty =
          DependencyProperty.Register("HueShift", typeof(double), typeof(ColorShift),
          new PropertyMetadata(new PropertyChangedCallback(ColorShift.OnHueShiftChanged))
    );

    public double HueShift {
      get { return (double)GetValue(ColorShift.HueShiftProperty); }
      set { SetValue(ColorShift.HueShiftProperty, value); }
    }

    private static void OnHueShiftChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      ColorShift initializer = (ColorShift)o;
    }


    
    public static readonly DependencyProperty AlphaShiftProperty =
          DependencyProperty.Register("AlphaShift", typeof(double), typeof(ColorShift),
          new PropertyMetadata(new PropertyChangedCallback(ColorShift.OnAlphaShiftChanged))
    );

    public double AlphaShift {
      get { return (double)GetValue(ColorShift.AlphaShiftProperty); }
      set { SetValue(ColorShift.AlphaShiftProperty, value); }
    }

    private static void OnAlphaShiftChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      ColorShift initializer = (ColorShift)o;
    }


    /// <summary>
    /// Order matters: saturation is changed before brightness, so brightening works on the already
    /// saturated channels. With every amount at 0, the colour comes back unchanged apart from
    /// rounding.
    /// </summary>
    public Color ApplyOn(Color color) {
      ColorNorm cn = new ColorNorm(color);
      return cn
        .ShiftHue(HueShift)
        .ShiftSaturation(SaturationShift)
        .ShiftBrightness(BrightnessShift)
        .ShiftAlpha(AlphaShift)
        .RGB;
    }

    /// <summary>
    /// Colour with each channel as a double in 0..1, equal to byte / 255. The shift methods build
    /// new instances rather than changing this one.
    /// </summary>
    private class ColorNorm {

      public ColorNorm(Color colorRGB) {
        ANorm = ToNorm(colorRGB.A);
        RNorm = ToNorm(colorRGB.R);
        GNorm = ToNorm(colorRGB.G);
        BNorm = ToNorm(colorRGB.B);
      }

      /// <summary>
      /// Starts as opaque black: colour channels default to 0 and alpha is 1.
      /// </summary>
      public ColorNorm() {
        ANorm = 1;
      }

      public double RNorm { get; set; }
      public double GNorm { get; set; }
      public double BNorm { get; set; }
      public double ANorm { get; set; }

      /// <summary>
      /// Scales back to 0..255 with clamping. Math.Round sends .5 to the even neighbour, so 0.5 →
      /// 127.5 → 128.
      /// </summary>
      private byte ToByte(double x) {
        return (byte)Math.Round(Math.Max(0, Math.Min(255, x * 255)));
      }

      private double ToNorm(byte b) {
        return (double)b / 255;
      }


      private double Round(double x) {
        return Math.Round(x, 4);
      }

      public Color RGB {
        get {
          byte a = ToByte(ANorm);
          byte r = ToByte(RNorm);
          byte g = ToByte(GNorm);
          byte b = ToByte(BNorm);
          return Color.FromArgb(a, r, g, b);
        }
      }

      /// <summary>
      /// Clamps each channel to 0..1. Alpha comes from the parameterless constructor and is always
      /// 1, so an input alpha is not carried over.
      /// </summary>
      public static ColorNorm FromRGBNorm(double rNorm, double gNorm, double bNorm) {
        ColorNorm result = new ColorNorm();
        result.RNorm = Math.Max(0, Math.Min(1, rNorm));
        result.GNorm = Math.Max(0, Math.Min(1, gNorm));
        result.BNorm = Math.Max(0, Math.Min(1, bNorm));
        return result;
      }

      public static ColorNorm FromARGBNorm(double aNorm, double rNorm, double gNorm, double bNorm) {
        ColorNorm result = new ColorNorm();
        result.ANorm = Math.Max(0, Math.Min(1, aNorm));
        result.RNorm = Math.Max(0, Math.Min(1, rNorm));
        result.GNorm = Math.Max(0, Math.Min(1, gNorm));
        result.BNorm = Math.Max(0, Math.Min(1, bNorm));
        return result;
      }

      /// <summary>
      /// Stretches the channels so the smallest becomes 0 and the largest 1, keeping alpha and
      /// rounding to 4 decimals. For example, (0.6, 0.4, 0.2) gives min 0.2 and c 0.4, so the
      /// result is (1, 0.5, 0).
      /// </summary>
      public ColorNorm Saturated {
        get {
          double max = Math.Max(Math.Max(RNorm, GNorm), BNorm);
          double min = Math.Min(Math.Min(RNorm, GNorm), BNorm);
          double c = max - min;
          // A grey colour has no saturated form, so the grey itself is returned with its alpha.
          if (c == 0) return new ColorNorm { ANorm = ANorm, RNorm = RNorm, GNorm = GNorm, BNorm = BNorm };
          double R = Round((RNorm - min) / c);
          double G = Round((GNorm - min) / c);
          double B = Round((BNorm - min) / c);
          ColorNorm result = new ColorNorm();
          result.ANorm = ANorm;
          result.RNorm = R;
          result.GNorm = G;
          result.BNorm = B;
          return result;
        }
      }

      /// <summary>
      /// Hue is the HueFromSaturated value divided by 6, so it lies in 0..1. Saturation is the
      /// chroma max - min, and Lightness is the channel average. A grey gets hue and saturation 0.
      /// </summary>
      private HSL HSL {
        get {
          double max = Math.Max(Math.Max(RNorm, GNorm), BNorm);
          double min = Math.Min(Math.Min(RNorm, GNorm), BNorm);
          double c = max - min;
          if (c == 0) return new HSL { Hue = 0, Saturation = 0, Lightness = Lightness};
          double R = Round((RNorm - min) / c);
          double G = Round((GNorm - min) / c);
          double B = Round((BNorm - min) / c);
          double hue=HueFromSaturated(R, G, B)/6;
          return new HSL { Hue = hue, Saturation =c, Lightness=Lightness};
        }
      }

      /// <summary>
      /// Expects a stretched colour with one channel at 1 and one at 0 and returns its position
      /// 0..6 through red, yellow, green, cyan, blue and magenta. (1, 0.5, 0) gives 0.5, and (0,
      /// 0.5, 1) gives 4 - 0.5 = 3.5.
      /// </summary>
      private double HueFromSaturated(double R, double G, double B) {
        if (R == 1 && B == 0) return G;
        if (G == 1 && B == 0) return 2 - R;
        if (R == 0 && G == 1) return 2 + B;
        if (R == 0 && B == 1) return 4 - G;
        if (G == 0 && B == 1) return 4 + R;
        return 6 - B;
      }

      /// <summary>
      /// Inverse of HueFromSaturated: hue*6 is wrapped into [0, 6) and its integer part picks the
      /// sector. Hue 0.25 gives h = 1.5, which is case 1, (0.5, 1, 0). Alpha is copied.
      /// </summary>
      private ColorNorm SaturatedFromHue(double hue) {
        double h = hue * 6;
        while (h < 0) h += 6;
        while (h >= 6) h -= 6;
        switch((int)h) {
          case 0:
            return new ColorNorm { ANorm=ANorm, RNorm = 1, GNorm = h, BNorm = 0 };
          case 1:
            return new ColorNorm { ANorm=ANorm, RNorm = 2 - h, GNorm = 1, BNorm = 0 };
          case 2:
            return new ColorNorm { ANorm=ANorm, RNorm = 0, GNorm = 1, BNorm = h - 2 };
          case 3:
            return new ColorNorm {ANorm=ANorm, RNorm = 0, GNorm = 4 - h, BNorm = 1, };
          case 4:
            return new ColorNorm { ANorm=ANorm, RNorm = h - 4, GNorm = 0, BNorm = 1 };
          default:
            return new ColorNorm { ANorm=ANorm, RNorm = 1, GNorm = 0, BNorm = 6 - h };
        }
      }

      public double Lightness {
        get { return (RNorm + GNorm + BNorm) / 3; }
      }

      /// <summary>
      /// Adds the same amount to every channel and clamps the result. Alpha becomes 1 through
      /// FromRGBNorm.
      /// </summary>
      public ColorNorm ApplyShadow(double shadow) {
        return FromRGBNorm(RNorm + shadow, GNorm + shadow, BNorm + shadow);
      }

      /// <summary>
      /// The shift is clamped to -1..1. A negative shift blends toward the grey of the channel
      /// average: red (1, 0, 0) at -0.5 has average 1/3, giving about (0.667, 0.167, 0.167), while
      /// -1 gives a full grey.
      /// </summary>
      public ColorNorm ShiftSaturation(double shift) {
        shift = Math.Max(-1, Math.Min(1, shift));
        if (shift >= 0) {
          // A positive shift moves toward the fully saturated colour. A shift of 1 gives
          // Saturated, which for a grey is the grey itself.
          return Interpolate(this, Saturated, shift);
        }
        double averageLightness = (RNorm + GNorm + BNorm) / 3;
        double p = -shift;
        return new ColorNorm {
          ANorm = ANorm,
          RNorm = averageLightness * p + RNorm * (1 - p),
          GNorm = averageLightness * p + GNorm * (1 - p),
          BNorm = averageLightness * p + BNorm * (1 - p),
        };
      }

      /// <summary>
      /// A negative shift scales toward black, so -0.25 multiplies every channel by 0.75. A
      /// positive shift moves toward white, so 0.5 turns a channel of 0.2 into 0.5 + 0.5 * 0.2 =
      /// 0.6. Alpha is kept.
      /// </summary>
      public ColorNorm ShiftBrightness(double shift) {
        shift = Math.Max(-1, Math.Min(1, shift));
        if (shift < 0) {
          double q = 1 + shift;
          return FromARGBNorm(ANorm, RNorm * q, GNorm * q, BNorm * q);
        }
        return FromARGBNorm(ANorm, 
          shift + (1 - shift) * RNorm,
          shift + (1 - shift) * GNorm,
          shift + (1 - shift) * BNorm
        );
      }

      /// <summary>
      /// A negative shift scales alpha down and a positive one moves it toward 1: alpha 0.5 with
      /// shift 0.5 gives 0.75. The result is clamped by FromARGBNorm.
      /// </summary>
      public ColorNorm ShiftAlpha(double alphaShift) {
        double jump;
        if (alphaShift < 0)
          jump = (ANorm)*(1+alphaShift); else
          jump = ANorm+(1-ANorm)*alphaShift;
        return FromARGBNorm(jump, RNorm, GNorm, BNorm);
      }

      /// <summary>
      /// Scales the channels so their average equals the target, then passes any excess above 1 in
      /// equal halves to the other two channels until none exceeds 1. (0.8, 0.4, 0.3) with target
      /// 0.75 has factor 1.5, giving (1.2, 0.6, 0.45), then (1, 0.7, 0.55), whose average is 0.75.
      /// </summary>
      public ColorNorm ApplyLightness(double lightness) {
        lightness = Math.Min(1, Math.Max(0, lightness));
        double factor = lightness / Lightness;
        double R = RNorm * factor;
        double G = GNorm * factor;
        double B = BNorm * factor;
        while (R>1 || G>1 || B>1) {
          if (R>1) {
            G += (R - 1) / 2;
            B += (R - 1) / 2;
            R = 1;
          }
          if (G>1) {
            B += (G - 1) / 2;
            R += (G - 1) / 2;
            G = 1;
          }
          if (B>1) {
            R += (B - 1) / 2;
            G += (B - 1) / 2;
            B = 1;
          }
        }
        return new ColorNorm { ANorm = ANorm, RNorm = R, GNorm = G, BNorm = B };

      }

      /// <summary>
      /// Keeps the minimum channel and the chroma and only rotates the hue. The shift is a fraction
      /// of a full turn, so red (1, 0, 0) with shift 1/3 becomes green (0, 1, 0). A grey has chroma
      /// 0 and stays unchanged.
      /// </summary>
      public ColorNorm ShiftHue(double shift) {
        double shadow = Math.Min(RNorm, Math.Min(GNorm, BNorm));
        HSL hsl = this.HSL;
        ColorNorm result = SaturatedFromHue(hsl.Hue + shift);
        result.ANorm = ANorm;
        result.RNorm = result.RNorm * hsl.Saturation + shadow;
        result.GNorm = result.GNorm * hsl.Saturation + shadow;
        result.BNorm = result.BNorm * hsl.Saturation + shadow;
        return result;
      }

      /// <summary>
      /// Blends all four channels linearly, with the weight clamped to 0..1: a = 0 returns cn1's
      /// values and a = 1 returns cn2's.
      /// </summary>
      public static ColorNorm Interpolate(ColorNorm cn1, ColorNorm cn2, double a) {
        a = Math.Min(1, Math.Max(0, a));
        return new ColorNorm {
          ANorm = cn2.ANorm * a + cn1.ANorm * (1 - a),
          RNorm = cn2.RNorm * a + cn1.RNorm * (1 - a),
          GNorm = cn2.GNorm * a + cn1.GNorm * (1 - a),
          BNorm = cn2.BNorm * a + cn1.BNorm * (1 - a),
        };
      }

      /// <summary>
      /// Changes saturation, then adds the shadow. Because ApplyShadow goes through FromRGBNorm,
      /// alpha ends up as 1.
      /// </summary>
      public ColorNorm Transform(double lightFactor, double saturationFactor) {
        return ShiftSaturation(saturationFactor).ApplyShadow(lightFactor);
      }
    }

    private struct HSL {
      public double Hue;
      public double Saturation;
      public double Lightness;
    }
    /// <summary>
    /// Each static helper applies a single shift directly to a Color without a ColorShift instance.
    /// </summary>
    public static Color ShiftHue(Color baseColor, double hueShift) {
      return new ColorNorm(baseColor).ShiftHue(hueShift).RGB;
    }

    public static Color ShiftBrightness(Color baseColor, double brightnessShift) {
      return new ColorNorm(baseColor).ShiftBrightness(brightnessShift).RGB;
    }

    public static Color ShiftSaturation(Color baseColor, double saturationShift) {
      return new ColorNorm(baseColor).ShiftSaturation(saturationShift).RGB;
    }

    public static Color ShiftAlpha(Color baseColor, double alphaShift) {
      return new ColorNorm(baseColor).ShiftAlpha(alphaShift).RGB;
    }

    internal void FromString(string str) {
      // Tokens are split on whitespace and matched case-insensitively by their first letter, with
      // the remainder read as a percentage. "H50 b-20" sets HueShift 0.5 and BrightnessShift -0.2.
      // Unknown letters and unparsable numbers are skipped, and a repeated letter overwrites the
      // earlier value.
      string[] parts = str.Split(new char[] { ' ', '\n', '\r', '\t' });
      for (int i = 0; i < parts.Length; ++i) {
        try {
          string part = parts[i].Trim().ToUpper();
          if (part == "") continue;
          if (part.StartsWith("B"))
            BrightnessShift = double.Parse(part.Substring(1)) * .01; else
          if (part.StartsWith("S"))
            SaturationShift = double.Parse(part.Substring(1)) * .01; else
          if (part.StartsWith("H"))
            HueShift = double.Parse(part.Substring(1)) * .01; else
          if (part.StartsWith("A"))
            AlphaShift = double.Parse(part.Substring(1)) * .01;
          }
        catch {

          }
      }

    }
  }

  /// <summary>
  /// Lets XAML attribute text become a ColorShift by handing strings to ColorShift.FromString.
  /// </summary>
  public class ColorShiftConverter : TypeConverter
  {
    public ColorShiftConverter() {

    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
      return sourceType == typeof(string) ||
        base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context,
        CultureInfo culture, object value) {
      // Only strings are converted here, and any other source type is passed to the base
      // converter.
      if (value.GetType() == typeof(string)) {
        ColorShift s = new ColorShift();
        s.FromString((string)value);
        return s;
      }
      return base.ConvertFrom(context, culture, value);
    }

  }
}
