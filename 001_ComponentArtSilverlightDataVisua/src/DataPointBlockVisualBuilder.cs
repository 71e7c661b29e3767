/*
 * Draws a block bar as flat shaded quadrilaterals on a canvas sized to the whole plot, and
 * supplies the front rectangle used for clipping. BuildMainVisual orders the point's Y range,
 * projects the eight box corners and passes five faces to DrawFace, which drops a face when its
 * projected winding has the wrong sign. The Y swap writes back into the data point, so later reads
 * of Y0Target and Y1Target see the ordered values.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Shapes;
	using System.Windows.Media;
	using ComponentArt.Silverlight.DataVisualization.Common;

	#pragma warning disable 1591

	/// <summary>
	/// Represents the visual builder for the Block chart type.
	/// </summary>
	internal class DataPointBlockVisualBuilder : DataPointBarVisualBuilder {
		internal DataPointBlockVisualBuilder(DataPoint dataPoint) : base(dataPoint) {}

		internal override void BuildMainVisual() {
			Canvas canvas = new Canvas();
			
			Color color = DataPoint.ActualColor;
			ChartCoordinatesMapping mapping = CoordinateSystem;
			canvas.Width = mapping.Width;
			canvas.Height = mapping.Height;
			double w = canvas.Width, h = canvas.Height;

			double t;
			if (DataPoint.Y0Target > DataPoint.Y1Target) {
				t = DataPoint.Y0Target; DataPoint.Y0Target = DataPoint.Y1Target; DataPoint.Y1Target=t;
			}

			double z0 = Series.Z0;
			double z1 = Series.Z1;

			Point P000 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y0Target, z0);
			Point P010 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y1Target, z0);
			Point P110 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y1Target, z0);
			Point P100 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y0Target, z0);
			Point P001 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y0Target, z1);
			Point P011 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y1Target, z1);
			Point P111 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y1Target, z1);
			Point P101 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y0Target, z1);
			// dx scales some of the brightness shifts, e.g. 0.3*dx gives 0.6; the face at z1 is
			// never passed, so at most five faces are drawn.
			const double dx = 2;
			// A negative mapping lists each face's corners in the reverse order, which flips the
			// sign of the winding test in DrawFace.
			if (CoordinateSystem.IsNegative) {
				DrawFace(canvas, P100, P110, P010, P000, color,0);
				DrawFace(canvas, P101, P111, P110, P100, color,0.2*dx);
				DrawFace(canvas, P000, P010, P011, P001, color,-0.2);
				DrawFace(canvas, P110, P111, P011, P010, color,-0.3);
				DrawFace(canvas, P001, P101, P100, P000, color,0.3*dx);
			}
			else {
				DrawFace(canvas, P000, P010, P110, P100, color,0);
				DrawFace(canvas, P100, P110, P111, P101, color,-0.2);
				DrawFace(canvas, P001, P011, P010, P000, color,0.2*dx);
				DrawFace(canvas, P010, P011, P111, P110, color,0.3*dx);
				DrawFace(canvas, P000, P100, P101, P001, color,-0.3);
			}
			SetMainVisual(canvas);
		}
		void DrawFace(Canvas canvas, Point P0, Point P1, Point P2, Point P3, Color color, double brightnessShift) {
			PointCollection points = new PointCollection();
			points.Add(P0); points.Add(P1); points.Add(P2); points.Add(P3);
			double sum = 0;
			// The sum of (x[i+1]-x[i])*(y[i+1]+y[i]) over the closed quad takes its sign from the
			// winding; e.g. (0,0),(0,1),(1,1),(1,0) gives 2 and is skipped, while the reverse
			// order gives -2 and is drawn. A degenerate face with sum 0 is drawn.
			for (int i =0; i < 4;i++) sum += (points[(i+1)%4].X-points[i].X)*(points[(i+1)%4].Y+points[i].Y);
			if (sum > 0) return;
			ColorShift cs = new ColorShift() { BrightnessShift = brightnessShift };
			SolidColorBrush brush = new SolidColorBrush(cs.ApplyOn(color));
			// The outline uses the fill brush, so each face grows by half a pixel on every side
			// without a visible border.
			Polygon face = new Polygon {	
				Points = points,
				Fill = brush,
				Stroke = brush,
				StrokeThickness = 1,
				StrokeLineJoin = PenLineJoin.Bevel
			};
			canvas.Children.Add(face);

		}
		internal override Geometry GetClipArea() {
			// Rendering preparation runs first so the target coordinates are current; pairing min
			// and max keeps width and height non-negative whichever way the axes run, and only the
			// front plane at Z0 is used.
			DataPoint.PrepareForRendering();
			ChartCoordinatesMapping mapping = CoordinateSystem;
			Point P0 = mapping.Target2Device(DataPoint.X0Target, DataPoint.Y0Target, Series.Z0);
			Point P1 = mapping.Target2Device(DataPoint.X1Target, DataPoint.Y1Target, Series.Z0);
			double x0 = Math.Min(P0.X, P1.X);
			double x1 = Math.Max(P0.X, P1.X);
			double y0 = Math.Min(P0.Y, P1.Y);
			double y1 = Math.Max(P0.Y, P1.Y);
			return new RectangleGeometry() { Rect = new Rect(x0, y0, x1-x0, y1-y0)};
		}
	}
}
