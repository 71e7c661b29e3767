/*
 * Wraps a data point for templates and expressions. X, Y and Label read through to the point, and
 * Color returns its ActualColor. With no point they return null, or Transparent for Color.
 * GetProperty looks a name up first among this wrapper's own public properties and then among the
 * point's. A name defined on both therefore resolves to the wrapper's value.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// What a data point's templates bind to: the point, its values and color. Other names
    /// read the point's properties, for expressions over the point.
    /// </summary>
    public class DataPointContext : CalcEngine.IPropertyProvider
    {
        #region Constructor

        public DataPointContext(DataPoint dataPoint)
        {
            DataPoint = dataPoint;
        }

        #endregion

        #region Properties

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

        #endregion

        #region IPropertyProvider Members

        public object GetProperty(string name)
        {
            System.Reflection.PropertyInfo property = GetType().GetProperty(name);
            if (property != null)
                return property.GetValue(this, null);
            // With no point, or a name neither type has, the result is null, which a caller cannot
            // tell apart from a property whose value is null.
            property = DataPoint == null ? null : DataPoint.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(DataPoint, null);
        }

        #endregion
    }
}
