/*
 * Draws grid lines for one chart axis into a canvas that CreateVisual places in the member's
 * Visual. PrepareCoordinates picks the values, either an explicit Coordinates object or grid-line
 * or label coordinates from the axis annotation. PrepareStyle picks a palette stroke if none is
 * set, and CreateVisualGridSet turns each value into a shape through CreateFullLine and Line. On
 * XY charts each line spans the other axis at the chart depth; on radar charts X values become
 * spokes and Y values become circles around the radar center. When the annotation's label
 * coordinates change, the canvas is rebuilt later on the dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
	public class CoordinateLines : MainChartAreaMember, IXYMainChartAreaMember, IRadarMainChartAreaMember
	{
		/// <summary>
		/// Canvas made by the last BuildVisual; CreateVisual and the label-change handler add it to
		/// Visual.
		/// </summary>
		private Canvas visual;
		/// <summary>
		/// Coordinates taken from the axis annotation, used by ActualCoordinates only while
		/// Coordinates is null.
		/// </summary>
		private Coordinates computedCoordinates;
		private Size size = new Size(0, 0);

		public CoordinateLines()
		{
		}

		public static readonly DependencyProperty MajorProperty =
			DependencyProperty.Register(("Major"), typeof(bool), typeof(CoordinateLines),
										new PropertyMetadata(((object)(true)), new PropertyChangedCallback(OnMajorChanged)));

		public bool Major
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
			CoordinateLines that = (CoordinateLines) o;
		}

		public static readonly DependencyProperty CoordinatesProperty =
			DependencyProperty.Register(("Coordinates"), typeof(Coordinates), typeof(CoordinateLines),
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
			CoordinateLines that = (CoordinateLines) o;
		}

		public static readonly DependencyProperty StrokeProperty =
			DependencyProperty.Register(("Stroke"), typeof(Brush), typeof(CoordinateLines),
										new PropertyMetadata(((object)(null)), new PropertyChangedCallback(OnStrokeChanged)));

		public Brush Stroke
		{
			get
			{
				return (Brush)GetValue(StrokeProperty);
			}
			set
			{
				SetValue(StrokeProperty, value);
			}
		}

		private static void OnStrokeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateLines that = (CoordinateLines) o;
		}

		public static readonly DependencyProperty StrokeDashArrayProperty =
			DependencyProperty.Register(("StrokeDashArray"), typeof(DoubleCollection), typeof(CoordinateLines),
										new PropertyMetadata(((object)(null)), new PropertyChangedCallback(OnStrokeDashArrayChanged)));

		public DoubleCollection StrokeDashArray
		{
			get
			{
				return (DoubleCollection)GetValue(StrokeDashArrayProperty);
			}
			set
			{
				SetValue(StrokeDashArrayProperty, value);
			}
		}

		private static void OnStrokeDashArrayChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateLines that = (CoordinateLines) o;
		}

		public static readonly DependencyProperty StrokeThicknessProperty =
			DependencyProperty.Register(("StrokeThickness"), typeof(double), typeof(CoordinateLines),
										new PropertyMetadata(((object)(1.0)), new PropertyChangedCallback(OnStrokeThicknessChanged)));

		public double StrokeThickness
		{
			get
			{
				return (double)GetValue(StrokeThicknessProperty);
			}
			set
			{
				SetValue(StrokeThicknessProperty, value);
			}
		}

		private static void OnStrokeThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			CoordinateLines that = (CoordinateLines) o;
		}

		public static readonly DependencyProperty AxisIdProperty =
			DependencyProperty.Register(("AxisId"), typeof(string), typeof(CoordinateLines),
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
			CoordinateLines that = (CoordinateLines) o;
		}

		/// <summary>
		/// An explicit Coordinates value always wins; writing this property only changes the
		/// computed fallback, never Coordinates itself.
		/// </summary>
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

		/// <summary>
		/// Looks the axis up by AxisId among all axes known to the chart's area manager, so AxisId
		/// must name an existing axis.
		/// </summary>
		internal Axis ActualAxis
		{
			get
			{
				return Chart.ChartAreasManager.AllAxes[AxisId];
			}
		}

		public override void CreateVisual(object context)
		{
			// Context is stored before building because PrepareStyle reads the palette through
			// Context.Chart.
			Context = context as IMainChartAreaMemberContext;
			PrepareYAxis();
			// Old children are cleared first so repeated calls leave only the newest canvas in
			// Visual.
			Visual.Children.Clear();
			BuildVisual();
			if (visual != null)
			{
				Visual.Children.Add(visual);
			}
		}

		private bool PrepareCoordinates()
		{
			Axis axis = ActualAxis;
			AxisCoordinatesMapping axisMapping = axis.AxisMapping;
			
			if (Coordinates != null)
			{
				Coordinates.Axis = axis;
			}
			else
			{
				AxisAnnotation annotation = axis.ActualAnnotation;
				if (annotation == null)
				{
					// Create default one
					annotation = axis.GetDefaultAxisAnnotation();
				}
				else
				{
					// Label coordinate changes trigger a rebuild. Any earlier subscription is
					// removed first, so repeated builds attach the handler only once.
					if (annotation.ActualLabelCoordinates != null)
					{
						annotation.ActualLabelCoordinates.PropertyChanged -= LabelCoordinates_PropertyChanged;
						annotation.ActualLabelCoordinates.PropertyChanged += LabelCoordinates_PropertyChanged;
					}
				}
				if (annotation == null)
				{
					return false;
				}

				// When Major is not set, linear axes use major grid coordinates and logarithmic
				// axes use minor ones.
				bool major = Utils.IsSet(MajorProperty, this) ? Major : !axis.Logarithmic && true;
				ActualCoordinates = major
										? annotation.ActualMajorGridLineCoordinates
										: annotation.ActualMinorGridLineCoordinates;
				// If the chosen grid coordinates are missing or empty, label positions are used
				// instead, so lines still appear at each label.
				if (ActualCoordinates == null || ActualCoordinates.GetCoordinateValues().Count == 0)
				{
					ActualCoordinates = annotation.ActualLabelCoordinates;
				}
			}
			// True only when there is at least one value to draw; an explicit Coordinates object
			// with no values also yields false.
			return (ActualCoordinates != null && ActualCoordinates.GetCoordinateValues().Count > 0);
		}

		void LabelCoordinates_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The rebuild is queued on the dispatcher rather than run inside the change
			// notification; it repeats CreateVisual's clear, build and add steps without resetting
			// Context or the Y axis.
			Dispatcher.BeginInvoke(delegate
			{
				Visual.Children.Clear();
				BuildVisual();
				if (visual != null)
				{
					Visual.Children.Add(visual);
				}
			});
		}

		/// <summary>
		/// Joins each coordinate value with a leading space, so values 0, 5 and 10 give " 0 5 10";
		/// without an axis a notice replaces the values.
		/// </summary>
		private string CoordinatesToStr()
		{
			string values = "";
			if (ActualCoordinates.Axis != null)
			{
				Collection<Coordinate> vals = ActualCoordinates.GetCoordinateValues();
				for (int i = 0; i < vals.Count; i++)
				{
					values += " " + vals[i].Value;
				}
			}
			else
			{
				values = "(Axis not set!)";
			}
			return "{" + YAxisId + " Coordinates: " + values + "}";
		}

		private bool PrepareStyle()
		{
			// Stroke is filled only when null, and through the dependency property, so the palette
			// brush chosen here stays for later builds. A horizontal axis gets the vertical-line
			// brush because its grid lines run vertically; major or minor brush follows the Major
			// property's value.
			if (Stroke == null)
			{
				if (AxisMapping.IsHorizontal)
				{
					Stroke = Major
								 ? Context.Chart.ChartPalette.VerticalCoordinateLineBrush
								 : Context.Chart.ChartPalette.VerticalMinorCoordinateLineBrush;
				}
				else
				{
					Stroke = Major
								 ? Context.Chart.ChartPalette.HorizontalCoordinateLineBrush
								 : Context.Chart.ChartPalette.HorizontalMinorCoordinateLineBrush;
				}
			}
			return true;
		}
		AxisCoordinatesMapping AxisMapping
		{
			get
			{
				return ActualAxis.AxisMapping;
			}
		}
		AxisCoordinatesMapping OtherAxisMapping
		{
			get
			{
				// An axis with id "XAxis" spans its lines along the Y mapping; any other id spans
				// them along the X mapping.
				return (AxisId == "XAxis") ? CoordinatesMapping.YAxisMapping : CoordinatesMapping.XAxisMapping;
			}
		}

		internal override void BuildVisual()
		{
			// The canvas is created and sized before the checks, so even with nothing to draw an
			// empty canvas of the plot size is added to Visual.
			visual = new Canvas();
			visual.Width = CoordinatesMapping.Width;
			visual.Height = CoordinatesMapping.Height;

			if (!PrepareCoordinates())
			{
				return;
			}
			if (!PrepareStyle())
			{
				return;
			}
			if (ActualCoordinates != null)
			{
				// All values of the chosen set are drawn with the single Stroke brush.
				CreateVisualGridSet(visual, ActualCoordinates.GetCoordinateValues(), true);
			}
			
		}

		internal void CreateVisualGridSet(Canvas canvas, Collection<Coordinate> annotationValues, bool majorLines)
		{
			if (annotationValues == null || annotationValues.Count == 0)
			{
				return;
			}

			int nLines = annotationValues.Count;

			double lastLine = double.MinValue; // Prevent multiple consecutive identical line for compound str dim
			for (int i = 0; i < nLines; i++)
			{
				// For string (category) dimensions each value covers a logical range, and lines go
				// on its edges; categories spanning [0,1] and [1,2] give lines at 0, 1 and 2, with
				// 1 drawn once because it equals lastLine.
				if (AxisMapping.Dimension is DataDimensionString)
				{
					double start = AxisMapping.Dimension.LogicalMin(annotationValues[i].Value);
					double end = AxisMapping.Dimension.LogicalMax(annotationValues[i].Value);
					if (Chart is RadarChart && AxisMapping.IsXAxis)
					{
						// On radar X axes a single spoke goes through the middle of each category,
						// e.g. range [2,3] gives a spoke at 2.5.
						CreateFullLine(canvas, (start + end) / 2, true, majorLines);
					}
					else
					{
						if (start != lastLine)
						{
							CreateFullLine(canvas, start, true, majorLines);
						}
						CreateFullLine(canvas, end, true, majorLines);
						lastLine = end;
					}
				}
				else
				{
					CreateFullLine(canvas, annotationValues[i].LogicalValue, true, majorLines);
				}
			}
		}
		internal void CreateFullLine(Canvas canvas, double logicalValue, bool onXYPlane, bool majorLines)
		{
			// Values outside the axis's visible logical range draw nothing.
			if (logicalValue < AxisMapping.ActualLogicalMinValue || logicalValue > AxisMapping.ActualLogicalMaxValue)
			{
				return;
			}
			// The line runs across the whole visible range of the other axis at the chart's depth.
			double start = OtherAxisMapping.ActualLogicalMinValue;
			double end = OtherAxisMapping.ActualLogicalMaxValue;
			double depth = CoordinatesMapping.ActualDepth;

			double x, y, z;
			double x2, y2, z2;
			// For the X axis the line keeps x fixed and varies y; for the Y axis it keeps y fixed
			// and varies x.
			if (AxisMapping.IsXAxis)
			{
				x = logicalValue;
				z = depth;
				y = start;
				x2 = x;
				y2 = end;
				z2 = depth;
			}
			else
			{
				x = start;
				z = depth;
				y = logicalValue;
				x2 = end;
				y2 = y;
				z2 = depth;
			}
			Shape result = Line(x, y, z, x2, y2, z2, Stroke);
			canvas.Children.Add(result);
		}

		internal Shape Line(double x1, double y1, double z1, double x2, double y2, double z2, Brush actualBrush)
		{
			Shape result = null;
			if (CoordinatesMapping.IsRadar)
			{
				// Radar shapes are placed relative to the radar center converted to device space.
				Point center = CoordinatesMapping.Target2Device(new Point(CoordinatesMapping.RadarCenterX, CoordinatesMapping.RadarCenterY), 0);
				if (AxisMapping.IsXAxis)
				{
					// X values become spokes from the center to the point at the far end of the Y
					// range.
					Point to = CoordinatesMapping.Logical2Radar(x2, y2);
					to = CoordinatesMapping.Target2Device(to, 0);
					result = new Line {X1 = center.X, Y1 = center.Y, X2 = to.X, Y2 = to.Y};
				}
				else
				{
					// Y values become circles whose radius is that Y value's radar radius,
					// positioned by their top-left corner.
					double r = CoordinatesMapping.LogicalY2Radius(y1);
					Ellipse ellipse = new Ellipse {Width = 2 * r, Height = 2 * r};
					ellipse.SetValue(Canvas.TopProperty, center.Y - r);
					ellipse.SetValue(Canvas.LeftProperty, center.X - r);
					result = ellipse;
				}
			}
			else
			{
				Point p1 = CoordinatesMapping.Logical2Device(x1, y1, z1);
				Point p2 = CoordinatesMapping.Logical2Device(x2, y2, z2);
				// Straight lines are snapped to half-pixel positions so a one-pixel stroke falls
				// on a single pixel row or column instead of blurring across two; Y 37.8 becomes
				// 37.5. The horizontal case first clamps to Height - 0.5, so a line at Y 200 on a
				// 200-high canvas lands at 199.5, inside it.
				if (p1.Y == p2.Y)  // Horizontal line
				{
					p1.Y = Math.Floor(Math.Min(CoordinatesMapping.Height - 0.5, p1.Y)) + 0.5;
					p2.Y = p1.Y;
				}
				else if (p1.X == p2.X) // Vertical line
				{
					p1.X = Math.Floor(p1.X) + 0.5;
					p2.X = p1.X;
				}
				result = new Line {X1 = p1.X, Y1 = p1.Y, X2 = p2.X, Y2 = p2.Y};
			}
			result.Stroke = actualBrush;
			result.StrokeThickness = StrokeThickness;
			DoubleCollection dashArray = StrokeDashArray;
			if (dashArray != null)
			{
				// Each shape gets its own copy of the dash values rather than the StrokeDashArray
				// collection itself.
				DoubleCollection newDashArray = new DoubleCollection();
				for (int i = 0; i < dashArray.Count; i++)
				{
					newDashArray.Add(dashArray[i]);
				}
				result.StrokeDashArray = newDashArray;
			}
			return result;
		}
	}
}
