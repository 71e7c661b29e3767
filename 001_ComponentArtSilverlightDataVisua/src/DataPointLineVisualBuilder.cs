/*
 * Gives a line-series point a square hit area in device space, centred on its value end at the
 * middle of its X range.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting {
	using System;
	using System.Windows;

	#pragma warning disable 1591

	/// <summary>
	/// Represents the visual builder for the Line chart type.
	/// </summary>
	internal class DataPointLineVisualBuilder : DataPointBarVisualBuilder {

		public DataPointLineVisualBuilder(DataPoint dataPoint) : base(dataPoint) {}

		internal override MultiPolygon HitTestPolygon() {
			SinglePolygon sp = new SinglePolygon();
			double z0 = Series.Z0;
			double z1 = Series.Z1;
			ChartCoordinatesMapping mapping = CoordinateSystem;
			Point P0 = mapping.Logical2Device((DataPoint.X0Logical+DataPoint.X1Logical)*0.5,DataPoint.Y1Logical, z0);
			// The half-size is capped at 5; e.g. a target width of 30 gives min(5, 15) = 5, a
			// 10-by-10 square.
			double dx = Math.Min(5, Math.Abs(DataPoint.X1Target - DataPoint.X0Target) * 0.5);

			sp.Add(new Point(P0.X-dx, P0.Y-dx));
			sp.Add(new Point(P0.X-dx, P0.Y+dx));
			sp.Add(new Point(P0.X+dx, P0.Y+dx));
			sp.Add(new Point(P0.X+dx, P0.Y-dx));
			return new MultiPolygon(sp);
		}
	}
}
