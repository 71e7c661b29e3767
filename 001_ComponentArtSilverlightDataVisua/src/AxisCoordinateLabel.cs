/*
 * Builds one axis label visual from a coordinate and the axis label settings, then lets callers
 * rotate it and pin one of its rotated extreme points to a canvas location. The constructor picks
 * the text from the converter, then the formatting string, then the coordinate itself. It shows
 * the text in a TextBlock unless a template is set, and assigns an annotation context as
 * DataContext. Rotate must run before GetEnclosingRect or any Move method, because those read
 * mainPointsRotated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
	class AxisCoordinateLabel
	{
		private Coordinate coordinate;

		// Points describing the label's AABB. It is computed before rotation
		// and is used in rotation, so that the same version of the points is always available and we can
		// resort to the pre-rotated version whenever necessary.
		private Point[] mainPoints;
		/// <summary>
		/// Filled only by Rotate; until then every entry is the default (0,0) point.
		/// </summary>
		private Point[] mainPointsRotated;
		/// <summary>
		/// Kept from the last Rotate call for OccupiedAxisWidth; zero before any rotation.
		/// </summary>
		private double angleDegrees;

		public AxisCoordinateLabel(Coordinate coordinate, AxisCoordinates labels)
			: this(coordinate, labels, null)
		{ 
		}

        public AxisCoordinateLabel(Coordinate coordinate, AxisCoordinates labels, Canvas canvas)
        {
			this.coordinate = coordinate;
            Visual = null;
			if (Utils.IsSet(AxisCoordinates.ScaleProperty, labels))
			{
				coordinate.Scale = labels.Scale;
			}
			string text = coordinate.Text;
			string valueFormattingString = labels.FormattingString;
			// A "g" format in any letter case counts as no format, so the coordinate's own text is
			// kept.
			if (valueFormattingString.ToLower() == "g")
			{
				valueFormattingString = "";
			}
            if (labels.LabelValueConverter != null)
            {
                // The converter receives the raw FormattingString, so it still sees "g" when that
                // was given.
                text = (string)labels.LabelValueConverter.Convert(coordinate.Value, typeof(string), (object)labels.FormattingString, CultureInfo.CurrentCulture);
            }
            else if (!string.IsNullOrEmpty(valueFormattingString))
			{
				text = coordinate.GetText(valueFormattingString);
			}
			// With a template the computed text is not placed directly; the template gets its data
			// only through the DataContext set below.
			if (labels.Template != null)
			{
				Visual = labels.Template.LoadContent() as FrameworkElement;
			}
			else
			{
				TextBlock t = new TextBlock();
				t.Text = text;
                t.Foreground = labels.ActualFontBrush;
                t.FontFamily = labels.FontFamily;
                t.FontSize = labels.FontSize;
                t.FontWeight = labels.FontWeight;
                t.FontStyle = labels.FontStyle;

				Visual = t;
			}
			AxisAnnotationContext context = AxisAnnotationContext.CreateContext(coordinate, labels, labels.LabelValueConverter);
			context.SetFormattingString(valueFormattingString);

            Visual.DataContext = context;
            // With a canvas the visual is attached and laid out before measuring; without one it
            // is measured detached. Both measure within a 1000 x 1000 bound.
            if (canvas != null)
            {
                canvas.Children.Add(Visual);
                Visual.UpdateLayout();
                Visual.Measure(new Size(1000, 1000));
                NativeSize = Utils.MeaningFulSize(Visual);
            }
            else
            {
                Visual.Measure(new Size(1000, 1000));
                NativeSize = Utils.MeaningFulSize(Visual);
            }
			double w = NativeSize.Width, h = NativeSize.Height;
			// These are the midpoints of the four sides followed by the corners, so the rotated
			// enclosing rectangle covers the whole label. For a 40 x 10 label rotated by 90, the points
			// span 10 wide and 40 high.
			mainPoints = new Point[]
			{ new Point(w / 2, 0), new Point(w, h / 2), new Point(w / 2, h), new Point(0, h / 2),
			  new Point(0, 0), new Point(w, 0), new Point(w, h), new Point(0, h) };

			mainPointsRotated = new Point[mainPoints.Length];
        }

		public double OccupiedAxisWidth(bool axisIsHorizontal)
		{
			// Length along the axis occupied by the w x h label rotated by the label angle.

			double angle, w, h, cos, sin;
			w = NativeSize.Width;
			h = NativeSize.Height;
			if (axisIsHorizontal)
				angle = angleDegrees * Math.PI / 180;
			else
				angle = (angleDegrees + 90) * Math.PI / 180;
			cos = Math.Abs(Math.Cos(angle));
			sin = Math.Abs(Math.Sin(angle));
			// Example: a 40 x 10 label on a horizontal axis at 30 degrees has cos 0.866 and sin
			// 0.5, so h / sin = 20 and w / cos = 46.2, giving 20. Vertical axes add 90 degrees,
			// which swaps the roles of sin and cos.
			if (sin == 0)
				return w;
			else if (cos == 0)
				return h;
			else
				return Math.Min(h / sin, w / cos);
		}

        public FrameworkElement Visual { get; private set; }
        public Size NativeSize { get; private set; }

		public void Rotate(double angleDegrees)
		{
			this.angleDegrees = angleDegrees;
			// The transform rotates about the element's top-left corner, the same origin
			// mainPoints use.
			var rotation = new RotateTransform { Angle = angleDegrees };
			Visual.RenderTransform = rotation;

			// Compute the updated extreme points, as rotated.

			for (int i = 0; i < mainPoints.Length; i++)
			{
				mainPointsRotated[i] = rotation.Transform(mainPoints[i]);
			}
		}

		public Rect GetEnclosingRect()
		{
			double minx = double.MaxValue, maxx = double.MinValue;
			double miny = double.MaxValue, maxy = double.MinValue;
			foreach (var p in mainPointsRotated)
			{
				minx = Math.Min(minx, p.X);
				maxx = Math.Max(maxx, p.X);
				miny = Math.Min(miny, p.Y);
				maxy = Math.Max(maxy, p.Y);
			}
			Rect r = new Rect { X = minx, Y = miny, Width = maxx - minx, Height = maxy - miny };
			return r;
		}

		// Move the label so that its rightmost rotated point lands on the point p.
		public void MoveToTheLeftOf(Point p)
		{
			Point m = mainPointsRotated[0];
			for (int i = 1; i < mainPoints.Length; i++)
			{
				if (mainPointsRotated[i].X > m.X)
					m = mainPointsRotated[i];
			}
			// Subtracting the rotated point's offset makes that point, not the element corner,
			// land on p; the render transform does not change Canvas.Left or Canvas.Top.
			double dx = p.X - m.X;
			double dy = p.Y - m.Y;
			// If either offset is NaN or infinite, the label keeps its previous position.
			if (!double.IsNaN(dx) && !double.IsInfinity(dx) && !double.IsNaN(dy) && !double.IsInfinity(dy))
			{
				Visual.SetValue(Canvas.LeftProperty, dx);
				Visual.SetValue(Canvas.TopProperty, dy);
			}
		}

		/// <summary>
		/// Moves the label so that its leftmost rotated point lands on p.
		/// </summary>
		public void MoveToTheRightOf(Point p)
		{
			Point m = mainPointsRotated[0];
			for (int i = 1; i < mainPoints.Length; i++)
			{
				if (mainPointsRotated[i].X < m.X)
					m = mainPointsRotated[i];
			}
			Visual.SetValue(Canvas.LeftProperty, p.X - m.X);
			Visual.SetValue(Canvas.TopProperty, p.Y - m.Y);
		}

		/// <summary>
		/// Moves the label so that its topmost rotated point lands on p, placing it below p.
		/// </summary>
		public void MoveBelow(Point p)
		{
			Point m = mainPointsRotated[0];
			for (int i = 1; i < mainPoints.Length; i++)
			{
				if (mainPointsRotated[i].Y < m.Y)
					m = mainPointsRotated[i];
			}
			Visual.SetValue(Canvas.LeftProperty, p.X - m.X);
			Visual.SetValue(Canvas.TopProperty, p.Y - m.Y);
		}

		/// <summary>
		/// Moves the label so that its lowest rotated point lands on p, placing it above p.
		/// </summary>
		public void MoveAbove(Point p)
		{
			Point m = mainPointsRotated[0];
			for (int i = 1; i < mainPoints.Length; i++)
			{
				if (mainPointsRotated[i].Y > m.Y)
					m = mainPointsRotated[i];
			}
			Visual.SetValue(Canvas.LeftProperty, p.X - m.X);
			Visual.SetValue(Canvas.TopProperty, p.Y - m.Y);
		}
	}
}
