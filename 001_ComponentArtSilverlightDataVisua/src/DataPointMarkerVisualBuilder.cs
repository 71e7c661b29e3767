/*
 * Builds the visual for a data point drawn as a single marker, along with the shapes used to
 * hit-test it and outline it. The marker comes from the data point's ActualMarker and takes its
 * size, fill, stroke and thickness from the data point's resolved values. GetDevicePoint places
 * the marker at the midpoint of the point's logical x range and its Y1 value, and switches to a
 * radar mapping when the series uses one. Hit-testing and the boundary shape both use the marker
 * size plus 4, so the selectable area is slightly larger than the drawn marker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class DataPointMarkerVisualBuilder : DataPointBarVisualBuilder
    {
        internal DataPointMarkerVisualBuilder(DataPoint dataPoint)
            : base(dataPoint)
        {
        }

        internal override void PrepareForBuilding()
        {
            base.PrepareForBuilding();
        }

        internal override void BuildMainVisual()
        {
            SetMainVisual(BuildMarker());
        }

        /// <summary>
        /// Canvas Left and Top are set to the device point itself, and UseHotSpot is turned on for
        /// the marker.
        /// </summary>
        internal Marker BuildMarker()
        {
            ChartCoordinatesMapping mapping = DataPoint.Chart.CoordinatesMapping;

            Point devicePoint = GetDevicePoint();

            Marker marker = DataPoint.ActualMarker;

            double actualMarkerSize = DataPoint.ActualMarkerSize;

            marker.Width = actualMarkerSize;
            marker.Height = actualMarkerSize;

            marker.UseHotSpot = true;

            marker.Fill = DataPoint.ActualMarkerFill;
            marker.Stroke = DataPoint.ActualMarkerStroke;
            marker.StrokeThickness = DataPoint.ActualMarkerStrokeThickness;

            marker.SetValue(Canvas.LeftProperty, devicePoint.X);
            marker.SetValue(Canvas.TopProperty, devicePoint.Y);
            // The marker is sized directly in device units, and stroke thickness is kept from
            // scaling with it.
            marker.ScaleStrokeThickness = false;

            // The DataPointContext lets bindings inside the marker template reach the data point.
            marker.DataContext = new DataPointContext(DataPoint);

            return marker;
        }

        internal override MultiPolygon HitTestPolygon()
        {
            Point point = GetDevicePoint();
            // Adding 4 to the marker size enlarges the hit area, so a marker of size 10 is tested
            // as an ellipse built with 14.
            double diameter = DataPoint.ActualMarkerSize + 4;
            MultiPolygon polygon = new MultiPolygon(SinglePolygon.CreateEllipse(point.X, point.Y, diameter, diameter));
            return polygon;
        }

        /// <summary>
        /// The square is centred on its own origin: size 10 gives a side of 14 with Left and Top at
        /// -7.
        /// </summary>
        internal override System.Windows.Shapes.Shape GetBoundaryShape()
        {
            GetDevicePoint();
            Rectangle shape = new Rectangle();
            double size = DataPoint.ActualMarkerSize + 4;
            shape.Width = size;
            shape.Height = size;
            shape.SetValue(Canvas.LeftProperty, -size / 2);
            shape.SetValue(Canvas.TopProperty, -size / 2);
            return shape;
        }

        private Point GetDevicePoint()
        {
            // In radar mode the y from Logical2Radar is subtracted from the mapping height to turn
            // it into top-down device y.
            if (this.Series.CoordinatesMapping.IsRadar)
            {
                Point originalPoint =  this.Series.CoordinatesMapping.Logical2Radar((DataPoint.X0Logical + DataPoint.X1Logical) * .5, DataPoint.Y1Logical);
                return new Point(originalPoint.X, Series.CoordinatesMapping.Height - originalPoint.Y);
            }

            // Taking x as the midpoint of X0Logical and X1Logical centres the marker in the slot a
            // bar would fill.
            return this.Series.CoordinatesMapping.Logical2Device((DataPoint.X0Logical + DataPoint.X1Logical) * .5, DataPoint.Y1Logical, this.Series.Z0);
        }

        internal override Point Relative2Device(double xRelative, double yRelative, double zTarget)
        {
            // The y argument is always replaced by 1, so only x and z from the caller affect the
            // result.
            return base.Relative2Device(xRelative,1, zTarget);
        }

    }
}
