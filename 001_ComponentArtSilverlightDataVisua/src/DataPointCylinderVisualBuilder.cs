/*
 * Draws a cylinder bar by sampling a circle around the point's X centre in the X-Z plane, at the
 * bottom and the top of its Y range, and joining the outline into a gradient-filled side polygon.
 * The silhouette is cut from the projected rings between their extreme points along X, or along Y
 * for horizontal charts. In 3D the top or bottom ring is also drawn as a cap, chosen by its
 * projected winding. The Y swap writes the ordered values back into the data point.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting {
	using System;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using ComponentArt.Silverlight.DataVisualization.Common;

	#pragma warning disable 1591

	/// <summary>
	/// Represents the visual builder for the Cylinder chart type.
	/// </summary>
	internal class DataPointCylinderVisualBuilder : DataPointBarVisualBuilder {
		public DataPointCylinderVisualBuilder(DataPoint dataPoint) : base(dataPoint) {}

		internal override void BuildMainVisual() {
			ChartCoordinatesMapping mapping = CoordinateSystem;
			Canvas canvas = new Canvas();
			double depth = mapping.Depth;
			Color color = DataPoint.ActualColor;
			double r = Math.Abs(DataPoint.X1Target-DataPoint.X0Target)*0.5;
			// The ring's depth semi-axis a is capped at a quarter of the plot depth, so a ring
			// centred at depth/2 stays inside it; e.g. r 30 and depth 40 give a 10 and z from 10
			// to 30.
			double a = Math.Min(r, depth*0.25);
			int n = Utils.NumberOfApproximationPoints(r, 360);
			double alpha = 0;
			double d = Math.PI * 2 / n;
			// The step's sign is flipped once for a non-negative mapping and once for each
			// reversed axis, so only the parity of these flips sets the direction in which the
			// rings are traversed.
			if (!mapping.IsNegative) d = -d;
			double x0Target = (DataPoint.X0Target+DataPoint.X1Target)*0.5;
			if (DataPoint.Y0Target > DataPoint.Y1Target) {
				double t;
				t = DataPoint.Y0Target; DataPoint.Y0Target = DataPoint.Y1Target; DataPoint.Y1Target=t;
			}

			Point P0;
			Point P1;
			Collection<Point> boundingPolygonFirstPart = new Collection<Point>();
			Collection<Point> boundingPolygonLastPart = new Collection<Point>();

			if (mapping.XAxisMapping.Reversed) d = -d;
			if (mapping.YAxisMapping.Reversed) d = -d;

			for (int i = 0; i < n; i++) {
				double x = Math.Cos(alpha), y = Math.Sin(alpha);
				double z = depth * 0.5 - y * a;
				P0 = mapping.Target2Device(x0Target + r * x, DataPoint.Y0Target, z);
				P1 = mapping.Target2Device(x0Target + r * x, DataPoint.Y1Target, z);
				boundingPolygonLastPart.Add(P0);
				boundingPolygonFirstPart.Add(P1);
				alpha += d;
			}
			int i0 = 0;
			int i2 = 0;
			// i0 ends up at a local minimum and i2 at a local maximum of the projected coordinate;
			// on ties the last matching index wins.
			for (int i = 0; i < boundingPolygonFirstPart.Count; i++) {
				int iprev = (i+boundingPolygonFirstPart.Count-1)%boundingPolygonFirstPart.Count;
				int inext = (i+1)%boundingPolygonFirstPart.Count;
				double xi = (!mapping.IsHorizontal ? boundingPolygonFirstPart[i].X : boundingPolygonFirstPart[i].Y);
				double xprev = (!mapping.IsHorizontal ? boundingPolygonFirstPart[iprev].X : boundingPolygonFirstPart[iprev].Y);
				double xnext = (!mapping.IsHorizontal ? boundingPolygonFirstPart[inext].X : boundingPolygonFirstPart[inext].Y);
				if (xprev >= xi && xnext >= xi) i0 = i;
				if (xprev <= xi && xnext <= xi) i2 = i;
			}
			// Unwrapping i2 lets the loops run across the end of the ring; e.g. n 8, i0 6, i2 2
			// becomes 10, taking top indices 6,7,0,1,2 and then bottom indices 2,1,0,7,6, which
			// closes the side outline.
			if (i2 < i0) i2 += boundingPolygonFirstPart.Count;
			PointCollection points = new PointCollection();
			for (int i = i0; i <= i2; i++) points.Add(boundingPolygonFirstPart[i%boundingPolygonFirstPart.Count]);
			for (int i = i2; i >= i0; i--) points.Add(boundingPolygonLastPart[i%boundingPolygonFirstPart.Count]);
			
			ColorShiftStopCollection scf
				= new ColorShiftStopCollection("0 25 B+80 50 100 B-50");

			GradientStopCollection gs = scf.GradientStopCollection(color);
			
			LinearGradientBrush brush  = new LinearGradientBrush {
				GradientStops = gs,
				MappingMode = BrushMappingMode.Absolute
			};
			// The absolute gradient runs between the two silhouette extremes, so the shading spans
			// the cylinder's projected width.
			if (mapping.IsHorizontal) {
				brush.StartPoint = new Point(0,boundingPolygonFirstPart[i0%boundingPolygonFirstPart.Count].Y);
				brush.EndPoint = new Point(0,boundingPolygonFirstPart[i2%boundingPolygonFirstPart.Count].Y);
			}
			else {
				brush.StartPoint = new Point(boundingPolygonFirstPart[i0%boundingPolygonFirstPart.Count].X,0);
				brush.EndPoint = new Point(boundingPolygonFirstPart[i2%boundingPolygonFirstPart.Count].X,0);
			}

			canvas.Children.Add(new Polygon {
				Points = points,
				Fill = brush,
				Stroke = brush,
				StrokeThickness = 1,
				StrokeLineJoin=PenLineJoin.Bevel
			});
			if (mapping.Is3D) {
				// ClockWise uses the same winding sum as the block faces; the top ring is drawn
				// brightened when the sum is positive and the bottom ring darkened when it is not,
				// so the two caps are tested with opposite signs.
				if (ClockWise(boundingPolygonFirstPart)) RenderContour(canvas, boundingPolygonFirstPart, color, 0.3);
				if (!ClockWise(boundingPolygonLastPart)) RenderContour(canvas, boundingPolygonLastPart, color, -0.3);
			}
			SetMainVisual(canvas);
		}

		bool ClockWise(Collection<Point> points) {
			double sum = 0;
			for (int i = 0; i < points.Count; i++) {
				int iN = (i+1)%points.Count;
				sum += (points[iN].X-points[i].X)*(points[iN].Y+points[i].Y);
			}
			return sum > 0;
		}


		void RenderContour(Canvas canvas, Collection<Point> points, Color color, double brightnessShift) {
			PointCollection pc = new PointCollection();
			foreach (Point point in points) pc.Add(point);
			Brush brush = new SolidColorBrush(new ColorShift { BrightnessShift = brightnessShift
			}.ApplyOn(color));
			canvas.Children.Add(new Polygon {
				Points = pc,
				Fill = brush,
				Stroke = brush,
				StrokeThickness = 0.0
			});
		}
	}
}
