using System;
using System.Windows.Input;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The data point under the mouse, with the mouse event.
    /// </summary>
    public class SelectedDataPointEventArgs : EventArgs
    {
        public SelectedDataPointEventArgs(DataPoint dataPoint, MouseEventArgs mouseEventArgs)
        {
            DataPointContext = new DataPointContext(dataPoint);
            MouseEventArgs = mouseEventArgs;
        }

        public DataPointContext DataPointContext { get; private set; }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    /// <summary>
    /// The series under the mouse, with the mouse event.
    /// </summary>
    public class SelectedSeriesEventArgs : EventArgs
    {
        public SelectedSeriesEventArgs(SeriesBase series, MouseEventArgs mouseEventArgs)
        {
            Series = series;
            MouseEventArgs = mouseEventArgs;
        }

        public SeriesBase Series { get; private set; }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    /// <summary>
    /// What a data point's templates bind to: the point, its values and color. Other names
    /// read the point's properties, for expressions over the point.
    /// </summary>
    public class DataPointContext : CalcEngine.IPropertyProvider
    {
        public DataPointContext(DataPoint dataPoint)
        {
            DataPoint = dataPoint;
        }

        public DataPoint DataPoint { get; private set; }

        public object X
        {
            get { return DataPoint == null ? null : DataPoint.X; }
        }

        public object Y
        {
            get { return DataPoint == null ? null : DataPoint.Y; }
        }

        public string Label
        {
            get { return DataPoint == null ? null : DataPoint.Label; }
        }

        public System.Windows.Media.Color Color
        {
            get { return DataPoint == null ? System.Windows.Media.Colors.Transparent : DataPoint.ActualColor; }
        }

        public object GetProperty(string name)
        {
            System.Reflection.PropertyInfo property = GetType().GetProperty(name);
            if (property != null)
                return property.GetValue(this, null);
            property = DataPoint == null ? null : DataPoint.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(DataPoint, null);
        }
    }
}
