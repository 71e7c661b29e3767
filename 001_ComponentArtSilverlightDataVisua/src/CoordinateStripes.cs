/*
 * Fills alternating bands between consecutive coordinates of one chart axis behind the plot.
 * PrepareCoordinates picks the values from Coordinates or from the axis annotation, and
 * BuildVisual hands them to CreateXYVisualStripes, which draws rectangles or StripeTemplate
 * content, or to CreateRadarVisualStripes, which draws rings for the Y axis and wedges for the X
 * axis. Odd selects whether bands start at the first or second coordinate and which palette brush
 * is used. Changing Odd, AxisId, Coordinates or Brush calls UpdateVisual; the finished canvas is
 * stored under "MainVisual" in visuals and added to Visual by CreateVisual.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
	/// <summary>
	/// Data context given to each element made from a StripeTemplate: the stripe's brush, device
	/// rectangle, bounding data values and Odd flag. Setters are internal, so only this assembly
	/// fills it.
	/// </summary>
	public class CoordinateStripeContext
	{
		public Brush Brush { get; internal set; }

		public Rect Rect { get; internal set; }

		public object MinValue { get; internal set; }

		public object MaxValue { get; internal set; }

		public bool Odd { get; internal set; }

		internal AxisCoordinatesMapping AxisMapping { get; set; }
	}
	public class CoordinateStripes : MainChartAreaMember, IXYMainChartAreaMember, IRadarMainChartAreaMember
	{
		private Canvas visual;
		private Coordinates computedCoordinates;
		private Size size = new Size(0, 0);

		public CoordinateStripes()
		{
		}

		/// <summary>
		/// Registered under the name "Odd" and exposed through the Odd property.
		/// </summary>
		public static readonly DependencyProperty MajorProperty =
			DependencyProperty.Register(("Odd"), typeof(bool), typeof(CoordinateStripes),
										new PropertyMetadata(((object)(true)), new PropertyChangedCallback(OnMajorChanged)));

		/// <summary>
		/// Chooses which coordinate pairs become stripes: with values 0,10,20,30,40, true fills
		/// [0,10] and [20,30], false fills [10,20] and [30,40]. It also picks the primary or
		/// secondary palette brush.
		/// </summary>
		public bool Odd
		{
			get
			{
				return (bool)GetValue(MajorProperty);
			}
			set
			{
				SetValue(MajorProperty, value);
			}
		}

		private static void OnMajorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateStripes that = (CoordinateStripes) o;
			that.UpdateVisual();
		}

		public static readonly DependencyProperty AxisIdProperty =
			DependencyProperty.Register(("AxisId"), typeof(string), typeof(CoordinateStripes),
										new PropertyMetadata(((object)(null)), new
											PropertyChangedCallback(OnAxisIdChanged)));

		public string AxisId
		{
			get
			{
				return (string)GetValue(AxisIdProperty);
			}
			set
			{
				SetValue(AxisIdProperty, value);
			}
		}

		private static void OnAxisIdChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateStripes that = (CoordinateStripes) o;
			that.UpdateVisual();
		}

		public static readonly DependencyProperty CoordinatesProperty =
			DependencyProperty.Register(("Coordinates"), typeof(Coordinates), typeof(CoordinateStripes),
										new PropertyMetadata(((object)(null)), new PropertyChangedCallback(OnCoordinatesChanged)));

		public Coordinates Coordinates
		{
			get
			{
				return (Coordinates)GetValue(CoordinatesProperty);
			}
			set
			{
				SetValue(CoordinatesProperty, value);
			}
		}

		private static void OnCoordinatesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateStripes that = (CoordinateStripes) o;
			that.UpdateVisual();
		}

		public static readonly DependencyProperty BrushProperty =
			DependencyProperty.Register(("Brush"), typeof(Brush), typeof(CoordinateStripes),
										new PropertyMetadata(((object)(null)), new PropertyChangedCallback(OnBrushChanged)));

		public Brush Brush
		{
			get
			{
				return (Brush)GetValue(BrushProperty);
			}
			set
			{
				SetValue(BrushProperty, value);
			}
		}

		private static void OnBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateStripes that = (CoordinateStripes) o;
			that.UpdateVisual();
		}

		public static readonly DependencyProperty StripeTemplateProperty =
			DependencyProperty.Register(("StripeTemplate"), typeof(DataTemplate), typeof(CoordinateStripes),
										new PropertyMetadata(((object)(null)), new
											PropertyChangedCallback(OnStripeTemplateChanged)));

		public DataTemplate StripeTemplate
		{
			get
			{
				return (DataTemplate)GetValue(StripeTemplateProperty);
			}
			set
			{
				SetValue(StripeTemplateProperty, value);
			}
		}

		private static void OnStripeTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateStripes that = (CoordinateStripes) o;
		}

		DataTemplate ActualStripeTemplate
		{
			get
			{
				return StripeTemplate;
			}
		}

		private Brush ActualBrush
		{
			get
			{
				// A Brush set on this member wins; otherwise X-axis stripes use the vertical
				// palette brushes and all others the horizontal ones, primary when Odd.
				if (Utils.IsSet(BrushProperty, this))
				{
					return Brush;
				}
				else if (AxisMapping.IsXAxis)
				{
					return Odd
							   ? Context.Chart.ChartPalette.PrimaryVerticalStripeBrush
							   : Context.Chart.ChartPalette.SecondaryVerticalStripeBrush;
				}
				else
				{
					return Odd
							   ? Context.Chart.ChartPalette.PrimaryHorizontalStripeBrush
							   : Context.Chart.ChartPalette.SecondaryHorizontalStripeBrush;
				}
			}
		}

		protected Coordinates ActualCoordinates
		{
			get
			{
				if (Coordinates != null)
				{
					return Coordinates;
				}
				return computedCoordinates;
			}
			set
			{
				computedCoordinates = value;
			}
		}

		public override void CreateVisual(object context)
		{
			// Context must be set before BuildVisual, which returns at once without it.
			Context = context as IMainChartAreaMemberContext;
			PrepareYAxis();
			Visual.Children.Clear();
			BuildVisual();
			if (visual != null)
			{
				Visual.Children.Add(visual);
			}
		}

		internal Axis ActualAxis
		{
			get
			{
				return Chart.ChartAreasManager.AllAxes[AxisId];
			}
		}

		private bool PrepareCoordinates()
		{
			Axis axis = ActualAxis;
			// Annotation coordinates are fetched only while none are known; once computed they are
			// reused on later builds and only get the current axis assigned.
			if (ActualCoordinates == null)
			{
				AxisAnnotation annotation = axis.ActualAnnotation;
				if (annotation == null)
				{
					// Create default one
					annotation = axis.GetDefaultAxisAnnotation();
				}
				if (annotation == null)
				{
					return false;
				}
				ActualCoordinates = annotation.ActualMajorGridLineCoordinates;
				// Empty or missing major grid coordinates fall back to label coordinates.
				if (ActualCoordinates == null || ActualCoordinates.GetCoordinateValues().Count == 0)
				{
					ActualCoordinates = annotation.ActualLabelCoordinates;
				}
			}
			else
			{
				ActualCoordinates.Axis = axis;
			}
			return (ActualCoordinates != null && ActualCoordinates.GetCoordinateValues().Count > 0);
		}

		private bool PrepareStyle()
		{
			return true;
		}

		AxisCoordinatesMapping AxisMapping
		{
			get
			{
				// The mapping is chosen by the id alone: "XAxis" gives the X mapping, any other id
				// the Y mapping.
				return (AxisId == "XAxis") ? CoordinatesMapping.XAxisMapping : CoordinatesMapping.YAxisMapping;
			}
		}

		AxisCoordinatesMapping OtherAxisMapping
		{
			get
			{
				return (AxisId == "XAxis") ? CoordinatesMapping.YAxisMapping : CoordinatesMapping.XAxisMapping;
			}
		}

		internal override void BuildVisual()
		{
			// Each early return happens before a new canvas is made, so visual keeps whatever the
			// previous build left in it.
			if (Context == null)
			{
				return;
			}
			if (!PrepareCoordinates())
			{
				return;
			}
			if (!PrepareStyle())
			{
				return;
			}

			visual = new Canvas();
			visual.Children.Clear();
			visual.Width = CoordinatesMapping.Width;
			visual.Height = CoordinatesMapping.Height;

			if (ActualCoordinates != null)
			{
				Collection<Coordinate> annotationValues = ActualCoordinates.GetCoordinateValues();
				Chart.Trace("Stripes coordinates [" + ActualCoordinates.GetHashCode() + "] = " + ActualCoordinates);
				// Radar charts get rings and wedges; all other charts get rectangles.
				if (Chart is RadarChart)
				{
					CreateRadarVisualStripes(annotationValues);
				}
				else
				{
					CreateXYVisualStripes(annotationValues);
				}
			}

			// The canvas becomes the only entry in visuals, under "MainVisual".
			visuals.Clear();
			visuals.Add("MainVisual", visual);
		}

		internal void CreateRadarVisualStripes(Collection<Coordinate> annotationValues)
		{
			// Nothing is drawn without values or without a brush.
			if (annotationValues == null || annotationValues.Count == 0 || ActualBrush == null)
			{
				return;
			}

			ChartCoordinatesMapping map = CoordinatesMapping;
			AxisCoordinatesMapping otherMapping = AxisMapping.IsXAxis ? map.YAxisMapping : map.XAxisMapping;
			double logicalStart = otherMapping.ActualLogicalMinValue;
			double logicalEnd = otherMapping.ActualLogicalMaxValue;

			Canvas canvas = new Canvas();
			PathGeometry geometry = new PathGeometry();

			// Stripes pair value i with i+1, stepping by two; the loop stops before the last
			// value, which has no partner.
			int origin = Odd ? 0 : 1;
			for (int i = origin; i < annotationValues.Count - 1; i += 2)
			{
				double start = annotationValues[i].LogicalValue;
				double end = annotationValues[i + 1].LogicalValue;
				Point center = map.Target2Device(CoordinatesMapping.RadarCenterX, CoordinatesMapping.RadarCenterY, 0);
				Shape shape;
				// For the Y axis each stripe is a ring between the radii of start and end: 201
				// points around the inner circle one way, then 201 around the outer circle back
				// the other way, so the filled polygon leaves the inner disc empty. Each step is
				// 2π/200 radians.
				if (!AxisMapping.IsXAxis)
				{
					int n = 200;
					double r = CoordinatesMapping.LogicalY2Radius(start);
					double R = CoordinatesMapping.LogicalY2Radius(end);
					Polygon p = new Polygon();
					double alpha = 2 * Math.PI / n;
					for (int j = 0; j <= n; j++)
					{
						p.Points.Add(new Point(center.X + r * Math.Cos(j * alpha), center.Y + r * Math.Sin(j * alpha)));
					}
					for (int j = 0; j <= n; j++)
					{
						p.Points.Add(new Point(center.X + R * Math.Cos(2 * Math.PI - j * alpha), center.Y + R * Math.Sin(2 * Math.PI - j * alpha)));
					}
					shape = p;
				}
				else
				{
					// For the X axis each stripe is a wedge from the center between the angles of
					// start and end, out to the radius of the far end of the other axis.
					double a1 = CoordinatesMapping.LogicalX2Angle(start);
					double a2 = CoordinatesMapping.LogicalX2Angle(end);
					double R = CoordinatesMapping.LogicalY2Radius(logicalEnd);
					// Arc points scale with the angle: a quarter turn (π/2) gives 50 + 2 = 52
					// steps, so 53 arc points plus the center.
					int density = (int)(((a2 - a1) / Math.PI) * 100 + 2);
					Polygon p = new Polygon();
					p.Points.Add(new Point(center.X, center.Y));
					double incr = (a2 - a1) / density;
					for(int n=0; n <= density; n++)
					{
						p.Points.Add(new Point(center.X + R * Math.Cos(a1 + n * incr), center.Y + R * Math.Sin(a1 + n * incr)));
					}
					shape = p;
				}
				shape.Fill = ActualBrush;
				canvas.Children.Add(shape);
			}
			visual.Children.Add(canvas);
		}
		internal void CreateXYVisualStripes(Collection<Coordinate> annotationValues)
		{
			if (annotationValues == null || annotationValues.Count == 0 || ActualBrush == null)
			{
				return;
			}
			ChartCoordinatesMapping map = CoordinatesMapping;
			// For any axis other than "XAxis" the chart's shared Y mapping is replaced by this
			// axis's mapping, so the conversions below, and anything later using
			// CoordinatesMapping, see this axis.
			if (AxisId != "XAxis") // Mixed charts
			{
				CoordinatesMapping.YAxisMapping = ActualAxis.AxisMapping;
			}

			AxisCoordinatesMapping otherMapping = AxisMapping.IsXAxis ? map.YAxisMapping : map.XAxisMapping;
			double logicalStart = otherMapping.ActualLogicalMinValue;
			double logicalEnd = otherMapping.ActualLogicalMaxValue;

			double start = AxisMapping.ActualLogicalMinValue;
			double end = AxisMapping.ActualLogicalMaxValue;

			// String (category) dimensions make one stripe per chosen category, from its logical
			// start (offset 0) to its end (offset 1); numeric dimensions make one stripe between
			// each chosen value and the next.
			bool dataDim = AxisMapping.Dimension is DataDimensionString;

			Canvas canvas = new Canvas();
			PathGeometry geometry = new PathGeometry();

			int origin = Odd ? 0 : 1;
			// Category stripes need no partner value, so indices up to Count - 1 are used; numeric
			// ones stop before the last value.
			int n = dataDim ? annotationValues.Count : annotationValues.Count - 1;
 			for (int i = origin; i < n; i += 2)
			{
				double start2, end2;
				if (dataDim)
				{
					start2 = AxisMapping.Data2Logical(annotationValues[i].Value, 0);
					end2 = AxisMapping.Data2Logical(annotationValues[i].Value, 1);
				}
				else
				{
					start2 = annotationValues[i].LogicalValue;
					end2 = annotationValues[i + 1].LogicalValue;
					// Numeric stripes are clipped to the visible range and skipped if nothing
					// remains; with the axis showing 5..35, the pair 0,10 becomes [5,10] and the
					// pair 40,50 is skipped.
					start2 = Math.Max(start, start2);
					end2 = Math.Min(end, end2);
					if (start2 >= end2)
						continue;
				}
				Point topLeft, bottomRight;
				// The stripe spans the other axis's whole visible range at the chart depth; its
				// two opposite corners are mapped to device space.
				if (AxisMapping.IsXAxis)
				{
					topLeft = map.Logical2Device(start2, logicalStart, map.Depth);
					bottomRight = map.Logical2Device(end2, logicalEnd, map.Depth);
				}
				else
				{
					topLeft = map.Logical2Device(logicalStart, start2, map.Depth);
					bottomRight = map.Logical2Device(logicalEnd, end2, map.Depth);
				}
				// A corner that maps to NaN or infinity ends the method before the canvas is
				// added, so no stripe from this call is shown.
				if (!ValidPoint(topLeft) || !ValidPoint(bottomRight))
				{
					return;
				}
				FrameworkElement element;
				// Min and Abs give a proper rectangle whichever way the device axes run relative
				// to the logical ones.
				Rect datacontext = new Rect
									   {
										   X = Math.Min(topLeft.X, bottomRight.X),
										   Y = Math.Min(topLeft.Y, bottomRight.Y),
										   Width = Math.Max(0, Math.Abs(bottomRight.X - topLeft.X)),
										   Height = Math.Max(0, Math.Abs(bottomRight.Y - topLeft.Y)),
									   };
				if (ActualStripeTemplate != null)
				{
					// Template content gets a CoordinateStripeContext; for category stripes
					// MinValue and MaxValue are both the category's value.
					element = ActualStripeTemplate.LoadContent() as FrameworkElement;
					element.DataContext = new CoordinateStripeContext
											  {
												  AxisMapping = AxisMapping,
												  Brush = ActualBrush,
												  MinValue = annotationValues[i].Value,
												  MaxValue = (dataDim) ? annotationValues[i].Value : annotationValues[i + 1].Value,
												  Odd = Odd,
												  Rect = datacontext
											  };
				}
				else
				{
					var rect = new Rectangle();
					rect.Fill = ActualBrush;
					element = rect;
				}

				// Template elements and plain rectangles alike are sized and placed on the canvas
				// from the same rectangle.
				element.Width = Math.Max(0, datacontext.Width);
				element.Height = Math.Max(0, datacontext.Height);
				element.SetValue(Canvas.LeftProperty, datacontext.X);
				element.SetValue(Canvas.TopProperty, datacontext.Y);
				canvas.Children.Add(element);
			}
			visual.Children.Add(canvas);
		}

		private bool ValidPoint(Point p)
		{
			return !double.IsInfinity(p.X) && !double.IsNaN(p.X) && !double.IsInfinity(p.Y) && !double.IsNaN(p.Y);
		}
	}
}
