/*
 * Turns a single base color into gradient brushes. Each ColorShiftStop holds an offset plus alpha,
 * hue, saturation and brightness shifts, and ColorShiftStopCollection applies those shifts to the
 * base color to produce GradientStops or an interpolated color at any offset. The abstract
 * ColorShiftGradient keeps the common brush settings as dependency properties. Its linear and
 * radial subclasses build the matching Silverlight brush in GetBrush, fill in their geometry, and
 * copy the shared settings through SetBaseProperties. The stop collection can also be read from a
 * compact text form, which XAML reaches through the attached type converter, and written back to
 * that form.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
	/// <summary>
	/// Gradient that shifts color from a given color.  Currently includes
	/// the GradientStop collection, plus GradientBrush base properties,
	/// but excludes the GradientStops (which are generated from 
	/// ColorShifts and the given color).
	/// 
	/// Alpha, Hue and Brightness shifts are relative to base 
	/// color and are in the range [-1..1].
	/// Saturation shifts are relative (to the base color) and add to base 
	/// Saturation (in [0..1]).
	/// </summary>
	public abstract class ColorShiftGradient : DependencyObject
	{
		public static readonly DependencyProperty OpacityProperty =
			DependencyProperty.Register("Opacity",
			typeof(double),
			typeof(ColorShiftGradient),
			new PropertyMetadata(1.0, new PropertyChangedCallback(OnOpacityChanged)));


		public static readonly DependencyProperty RelativeTransformProperty =
			DependencyProperty.Register("RelativeTransform",
			typeof(Transform),
			typeof(ColorShiftGradient),
			new PropertyMetadata(new PropertyChangedCallback(OnRelativeTransformChanged)));


		public static readonly DependencyProperty TransformProperty =
			DependencyProperty.Register("Transform",
			typeof(Transform),
			typeof(ColorShiftGradient),
			new PropertyMetadata(new PropertyChangedCallback(OnTransformChanged)));


		public static readonly DependencyProperty ColorInterpolationModeProperty =
			DependencyProperty.Register("ColorInterpolationMode",
			typeof(ColorInterpolationMode),
			typeof(ColorShiftGradient),
			new PropertyMetadata(ColorInterpolationMode.SRgbLinearInterpolation, new PropertyChangedCallback(OnColorInterpolationModeChanged)));

		public static readonly DependencyProperty MappingModeProperty =
			DependencyProperty.Register("MappingMode",
			typeof(BrushMappingMode),
			typeof(ColorShiftGradient),
			new PropertyMetadata(BrushMappingMode.RelativeToBoundingBox, new PropertyChangedCallback(OnMappingModeChanged)));

		public static readonly DependencyProperty SpreadMethodProperty =
			DependencyProperty.Register("SpreadMethod",
			typeof(GradientSpreadMethod),
			typeof(ColorShiftGradient),
			new PropertyMetadata(GradientSpreadMethod.Pad, new PropertyChangedCallback(OnSpreadMethodChanged)));

		public static readonly DependencyProperty ColorShiftStopsProperty =
			DependencyProperty.Register("ColorShiftStops",
			typeof(ColorShiftStopCollection),
			typeof(ColorShiftGradient),
			new PropertyMetadata(new PropertyChangedCallback(OnColorShiftStopsChanged)));


		public ColorShiftGradient()
			: base()
		{
			// The registered metadata for ColorShiftStops gives no default, so without this
			// assignment the property would be null and GetBrush would fail on ColorShiftStops;
			// each instance gets its own empty collection.
			ColorShiftStops = new ColorShiftStopCollection();
		}

		#region GradientBrush Properties

		public double Opacity
		{
			get { return (double)GetValue(OpacityProperty); }
			set { SetValue(OpacityProperty, value); }
		}

		private static void OnOpacityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}

		public Transform RelativeTransform
		{
			get { return (Transform)GetValue(RelativeTransformProperty); }
			set { SetValue(RelativeTransformProperty, value); }
		}

		private static void OnRelativeTransformChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}


		public Transform Transform
		{
			get { return (Transform)GetValue(TransformProperty); }
			set { SetValue(TransformProperty, value); }
		}

		private static void OnTransformChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}

		public ColorInterpolationMode ColorInterpolationMode
		{
			get { return (ColorInterpolationMode)GetValue(ColorInterpolationModeProperty); }
			set { SetValue(ColorInterpolationModeProperty, value); }
		}

		private static void OnColorInterpolationModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}


		public BrushMappingMode MappingMode
		{
			get { return (BrushMappingMode)GetValue(MappingModeProperty); }
			set { SetValue(MappingModeProperty, value); }
		}

		private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}

		public GradientSpreadMethod SpreadMethod
		{
			get { return (GradientSpreadMethod)GetValue(SpreadMethodProperty); }
			set { SetValue( SpreadMethodProperty, value); }
		}

		private static void OnSpreadMethodChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}

		#endregion

		public ColorShiftStopCollection ColorShiftStops
		{
			get { return (ColorShiftStopCollection)GetValue(ColorShiftStopsProperty); }
			set { SetValue(ColorShiftStopsProperty, value); }
		}

		private static void OnColorShiftStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ColorShiftGradient source = (ColorShiftGradient)o;
		}


		/// <summary>
		/// Generates a GradientBrush with the given base color and the ColorShiftStops
		/// </summary>
		public abstract Brush GetBrush(Color baseColor);



		/// <summary>
		/// Copies the six settings that every GradientBrush shares from this object onto the given
		/// brush; both GetBrush overrides call it after setting their own geometry, and the
		/// Transform objects themselves are assigned, not new ones.
		/// </summary>
		protected void SetBaseProperties(GradientBrush brush)
		{
			brush.Opacity = Opacity;
			brush.Transform = Transform;
			brush.RelativeTransform = RelativeTransform;
			brush.ColorInterpolationMode = ColorInterpolationMode;
			brush.MappingMode = MappingMode;
			brush.SpreadMethod = SpreadMethod;
		}


	}



	/// <summary>
	/// LinearGradientBrush generator with color shifts
	/// </summary>
	public class LinearColorShiftGradient : ColorShiftGradient
	{

		public static readonly DependencyProperty StartPointProperty =
			DependencyProperty.Register("StartPoint",
			typeof(Point),
			typeof(LinearColorShiftGradient),
			new PropertyMetadata(new Point(0, 0), new PropertyChangedCallback(OnStartPointChanged)));

		public static readonly DependencyProperty EndPointProperty =
			DependencyProperty.Register("EndPoint",
			typeof(Point),
			typeof(LinearColorShiftGradient),
			new PropertyMetadata(new Point(1, 1), new PropertyChangedCallback(OnEndPointChanged)));

		public Point StartPoint
		{
			get { return (Point)GetValue(StartPointProperty); }
			set { SetValue( StartPointProperty, value); }
		}

		private static void OnStartPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			LinearColorShiftGradient source = (LinearColorShiftGradient)o;
		}

		public Point EndPoint
		{
			get { return (Point)GetValue(EndPointProperty); }
			set { SetValue(EndPointProperty, value); }
		}

		private static void OnEndPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			LinearColorShiftGradient source = (LinearColorShiftGradient)o;
		}




		/// <summary>
		/// Produces a LinearGradientBrush even when there are no stops, in which case its
		/// GradientStops collection is empty.
		/// </summary>
		public override Brush GetBrush(Color baseColor)
		{
			LinearGradientBrush result = new LinearGradientBrush();
			// One GradientStop is made per ColorShiftStop, in collection order and with the offset
			// unchanged, so the stop order and offsets written in the collection are what the
			// brush receives.
			result.GradientStops = ColorShiftStops.GradientStopCollection(baseColor);

			result.StartPoint = StartPoint;
			result.EndPoint = EndPoint;

			SetBaseProperties(result);
			return result;
		}

	}


	/// <summary>
	/// RadialGradientBrush generator with color shift
	/// </summary>
	public class RadialColorShiftGradient : ColorShiftGradient
	{

		public static readonly DependencyProperty CenterProperty =
			DependencyProperty.Register("Center",
			typeof(Point),
			typeof(RadialColorShiftGradient),
			new PropertyMetadata(new Point(0.5, 0.5), new PropertyChangedCallback(OnCenterChanged)));

		public static readonly DependencyProperty GradientOriginProperty =
			DependencyProperty.Register("GradientOrigin",
			typeof(Point),
			typeof(RadialColorShiftGradient),
			new PropertyMetadata(new Point(0.5, 0.5), new PropertyChangedCallback(OnGradientOriginChanged)));

		public static readonly DependencyProperty RadiusXProperty =
			DependencyProperty.Register("RadiusX",
			typeof(double),
			typeof(RadialColorShiftGradient),
			new PropertyMetadata(0.5, new PropertyChangedCallback(OnRadiusXChanged)));

		public static readonly DependencyProperty RadiusYProperty =
			DependencyProperty.Register("RadiusY",
			typeof(double),
			typeof(RadialColorShiftGradient),
			new PropertyMetadata(0.5, new PropertyChangedCallback(OnRadiusYChanged)));



		public Point Center
		{
			get { return (Point)GetValue(CenterProperty); }
			set { SetValue(CenterProperty, value); }
		}

		private static void OnCenterChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialColorShiftGradient source = (RadialColorShiftGradient)o;
		}

		public Point GradientOrigin
		{
			get { return (Point)GetValue(GradientOriginProperty); }
			set { SetValue(GradientOriginProperty, value); }
		}

		private static void OnGradientOriginChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialColorShiftGradient source = (RadialColorShiftGradient)o;
		}

		public double RadiusX
		{
			get { return (double)GetValue(RadiusXProperty); }
			set { SetValue(RadiusXProperty, value); }
		}

		private static void OnRadiusXChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialColorShiftGradient source = (RadialColorShiftGradient)o;
		}


		public double RadiusY
		{
			get { return (double)GetValue(RadiusYProperty); }
			set { SetValue(RadiusYProperty, value); }
		}

		private static void OnRadiusYChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialColorShiftGradient source = (RadialColorShiftGradient)o;
		}




		public override Brush GetBrush(Color baseColor)
		{
			// With no stops there is nothing to shift, so the plain base color is returned as a
			// solid brush rather than a gradient.
			if (ColorShiftStops.Count == 0)
			{
				return new SolidColorBrush(baseColor);
			}

			RadialGradientBrush result = new RadialGradientBrush();
			result.GradientStops = ColorShiftStops.GradientStopCollection(baseColor);

			result.Center = Center;
			result.GradientOrigin = GradientOrigin;
			result.RadiusX = RadiusX;
			result.RadiusY = RadiusY;

			SetBaseProperties(result);

			return result;
		}
	}




	/// <summary>
	/// A gradient stop that specifies color shift (shift of H,S,B and alpha) from 
	/// a given color.  
	/// Offset, Alpha, Hue and Brightness shifts are in the range [0..1].
	/// Saturation shifts are applied relative to source color and add to  Saturation [0..1].
	/// </summary>
	public class ColorShiftStop
	{
		public ColorShiftStop()
			: base()
		{
			SaturationShift = 0;
			BrightnesShift = 0;
			HueShift = 0;
			AlphaShift = 0;
		}

		/// <summary>
		/// [0..1]
		/// </summary>
		public double Offset { get; set; }

		/// <summary>
		/// These shifts are fractions; the text form read by ReadFromString and written by
		/// WriteToString states them as percentages, so "B-20" becomes -0.2 here.
		/// </summary>
		public double SaturationShift { get; set; }
		public double BrightnesShift { get; set; }
		public double HueShift { get; set; }
		public double AlphaShift { get; set; }

	}


	/// <summary>
	/// The converter lets a XAML attribute string such as "0 B20 100 A-50" become a collection
	/// parsed by ReadFromString.
	/// </summary>
	[TypeConverter(typeof(ColorShiftStopCollectionConverter))]
	public class ColorShiftStopCollection : ObservableCollection<ColorShiftStop>
	{
		public ColorShiftStopCollection()
			: base()
		{
		}

		public ColorShiftStopCollection(string stringValues)
			: this()
		{
			ReadFromString(stringValues);
		}

		/// <summary>
		/// For each stop, builds a ColorShift from its four shifts, applies it to baseColor, and
		/// keeps the stop's offset, so stops at offsets 0 and 1 give a two-stop gradient running
		/// from the first shifted color to the second.
		/// </summary>
		public GradientStopCollection GradientStopCollection(Color baseColor)
		{
			GradientStopCollection result = new GradientStopCollection();
			foreach (ColorShiftStop s in this)
			{
				// The stop's BrightnesShift property feeds ColorShift's BrightnessShift.
				ColorShift c = new ColorShift { AlphaShift = s.AlphaShift, HueShift = s.HueShift, SaturationShift = s.SaturationShift, BrightnessShift = s.BrightnesShift };
				result.Add(new GradientStop { Offset = s.Offset, Color = (Color)c.ApplyOn(baseColor) });
			}
			return result;
		}

		/// <summary>
		/// Performs linear interpolation on alpha, hue, saturation and brightness shifts in ColorShifts
		/// in 0..1 offset range and uses it to apply color shift to the given color.  Offset MUST be given in 0..1 range.
		/// </summary>
		public Color Interpolate(Color baseColor, double offset)
		{
			if (Count == 0)
				return baseColor;

			double alphaShift, brightShift, saturationShift, hueShift;
			// A single stop applies the same shift at every offset, so no interpolation is needed.
			if (Count == 1)
			{
				alphaShift = this[0].AlphaShift;
				brightShift = this[0].BrightnesShift;
				saturationShift = this[0].SaturationShift;
				hueShift = this[0].HueShift;
			}
			else
			{
				int rightIndex;
				// Finds the first stop whose Offset is at or past the requested offset; if none
				// is, rightIndex ends equal to Count.
				for (rightIndex = 0; rightIndex < Count; rightIndex++)
				{
					if (this[rightIndex].Offset >= offset)
						break;
				}

				// Clamping keeps a valid neighbor pair: an offset before the second stop uses
				// stops 0 and 1, and one past the last stop uses the final two, where the ratio
				// exceeds 1. Example with offsets 0, 0.5, 1 and offset 0.75: the loop stops at 2,
				// left is 1, and the ratio is (0.75-0.5)/(1-0.5) = 0.5.
				rightIndex = Math.Max(1, Math.Min(Count - 1, rightIndex));
				int leftIndex = rightIndex - 1;


				double ratio = (offset - this[leftIndex].Offset) / (this[rightIndex].Offset - this[leftIndex].Offset);

				// Each shift is blended separately by the same ratio: with a ratio of 0.5,
				// AlphaShift values 0 and 0.4 give 0.2.
				alphaShift = (1 - ratio) * this[leftIndex].AlphaShift + ratio * this[rightIndex].AlphaShift;
				brightShift = (1 - ratio) * this[leftIndex].BrightnesShift + ratio * this[rightIndex].BrightnesShift;
				saturationShift = (1 - ratio) * this[leftIndex].SaturationShift + ratio * this[rightIndex].SaturationShift;
				hueShift = (1 - ratio) * this[leftIndex].HueShift + ratio * this[rightIndex].HueShift;
			}

			ColorShift shift = new ColorShift { AlphaShift = alphaShift, BrightnessShift = brightShift, HueShift = hueShift, SaturationShift = saturationShift };
			return (Color)shift.ApplyOn(baseColor);
		}

		/// <summary>
		/// Replaces the contents with stops parsed from whitespace-separated tokens. A bare number
		/// is an offset in percent and starts a new stop. Tokens beginning with H, B, S or A set
		/// that shift in percent on the most recently started stop. For example, "0 B-20 100 A50"
		/// gives offset 0 with brightness -0.2 and offset 1 with alpha 0.5.
		/// </summary>
		public void ReadFromString(string s)
		{
			Clear();

			// Runs of separators yield empty tokens, which the check below skips.
			string[] parts = s.Split(new char[] { ' ', '\n', '\t' });

			ColorShiftStop stop = new ColorShiftStop();
			for (int i = 0; i < parts.Length; i++)
			{
				// Upper-casing lets letters such as "b-20" be written in lower case.
				string part = parts[i].Trim().ToUpper();

				try
				{
					if (part != "")
					{
						if (part.StartsWith("H"))
						{
							stop.HueShift = NumberPart(part) * .01;
						}
						else if (part.StartsWith("B"))
						{
							stop.BrightnesShift = NumberPart(part) * .01;
						}
						else if (part.StartsWith("S"))
						{
							stop.SaturationShift = NumberPart(part) * .01;
						}
						else if (part.StartsWith("A"))
						{
							stop.AlphaShift = NumberPart(part) * .01;
						}
						else
						{
							// The new stop is added right away, so later shift tokens change it in
							// place inside the collection.
							stop = new ColorShiftStop();
							stop.Offset = double.Parse(part) * .01;
							Add(stop);
						}
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Strips the leading letter and an optional sign, then parses the rest: "B-20" gives -20
		/// and "H+5" gives 5. A token of one letter only throws on s[1], which the caller's catch
		/// absorbs.
		/// </summary>
		private double NumberPart(string s)
		{
			double sign = 1;
			int start = 1;
			if (s[1] == '-')
			{
				start = 2;
				sign = -1;
			}
			else if (s[1] == '+')
			{
				start = 2;
			}

			return double.Parse(s.Substring(start)) * sign;
		}


		/// <summary>
		/// Writes the text form ReadFromString reads: each offset and non-zero shift is multiplied
		/// by 100 and rounded, so offset 0.5 with brightness -0.2 becomes " 50 B-20". Zero shifts
		/// are left out, and the result starts with a space when there are stops and is empty when
		/// there are none.
		/// </summary>
		public string WriteToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Count; i++)
			{
				sb.Append(" " + Math.Round(this[i].Offset * 100));
				if (this[i].BrightnesShift != 0)
					sb.Append(" B" + Math.Round(this[i].BrightnesShift * 100));
				if (this[i].SaturationShift != 0)
					sb.Append(" S" + Math.Round(this[i].SaturationShift * 100));
				if (this[i].HueShift != 0)
					sb.Append(" H" + Math.Round(this[i].HueShift * 100));
				if (this[i].AlphaShift != 0)
					sb.Append(" A" + Math.Round(this[i].AlphaShift * 100));

			}
			return sb.ToString();
		}

		public override string ToString()
		{
			return "{ColorShiftStopCollection: " + WriteToString() + "}";
		}
	}

	public class ColorShiftStopCollectionConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Only string input is handled here; any other type goes to the base TypeConverter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value.GetType() == typeof(string))
			{
				string s = (string)value;
				ColorShiftStopCollection stops = new ColorShiftStopCollection();
				stops.ReadFromString(s);
				return stops;
			}

			return base.ConvertFrom(context, culture, value);
		}
	}

}
