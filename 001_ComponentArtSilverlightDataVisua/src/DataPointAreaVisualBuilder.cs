/*
 * Builds the hit-test region for one point of an area series: a polygon in target space that runs
 * from the point's own value span halfway toward each neighbouring point, then is projected to
 * device space on the series' front plane. It reads the neighbouring points from the series by the
 * point's index.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting {
	using System;
	using System.Collections.ObjectModel;
	using System.Windows;

	#pragma warning disable 1591

	/// <summary>
	/// Represents the visual builder for the Area chart type.
	/// </summary>
	internal class DataPointAreaVisualBuilder : DataPointBarVisualBuilder {
		public DataPointAreaVisualBuilder(DataPoint dataPoint) : base(dataPoint) {}

		internal override MultiPolygon HitTestPolygon() {

			SinglePolygon sp = new SinglePolygon();
			double z0 = Series.Z0;
			double z1 = Series.Z1;
			ChartCoordinatesMapping mapping = CoordinateSystem;
			int myIndex = DataPoint.Index;
			mapping.Target2Device(DataPoint.X0Target, DataPoint.Y0Target,z0);
			Collection<Point> points = new Collection<Point>();
			Point P0 = mapping.Logical2Target(DataPoint.XLogical, DataPoint.Y0Logical);
			Point P1 = mapping.Logical2Target(DataPoint.XLogical, DataPoint.Y1Logical);
			points.Add(P0);
			// The first point has no predecessor, so its region starts at its own X; e.g. with the
			// previous point at target X 0 and this one at 10, the left edge sits at X 5.
			if (myIndex > 0) {
				DataPoint prev = DataPoint.Series.DataPoints[myIndex-1];
				Point P = mapping.Logical2Target(prev.XLogical, prev.Y0Logical);
				points.Add(new Point((P.X+P0.X)*0.5,(P.Y+P0.Y)*0.5));
				P = mapping.Logical2Target(prev.XLogical, prev.Y1Logical);
				points.Add(new Point((P.X+P1.X)*0.5,(P.Y+P1.Y)*0.5));
			}
			points.Add(P1);
			if (myIndex < Series.DataPoints.Count-1) {
				DataPoint next = DataPoint.Series.DataPoints[myIndex+1];
				Point P = mapping.Logical2Target(next.XLogical, next.Y1Logical);
				points.Add(new Point((P.X+P1.X)*0.5,(P.Y+P1.Y)*0.5));
				P = mapping.Logical2Target(next.XLogical, next.Y0Logical);
				points.Add(new Point((P.X+P0.X)*0.5,(P.Y+P0.Y)*0.5));
			}

			for (int i = 0; i<  points.Count; i++)
				sp.Add(mapping.Target2Device(points[i], z0));

			return new MultiPolygon(sp);
		}
	}
}
