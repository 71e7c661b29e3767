using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Names the coordinates class whose calibrations a coordinates declaration describes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CalibrationCollectionAttribute : Attribute
    {
        public CalibrationCollectionAttribute(Type coordinatesType)
        {
            CoordinatesType = coordinatesType;
        }

        public Type CoordinatesType { get; private set; }
    }

    /// <summary>
    /// Marks a property that sets where a coordinates declaration puts its calibrations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CalibrationsPropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// A value on an axis: where a label, a grid line or a stripe goes.
    /// </summary>
    public class Coordinate
    {
        internal Coordinate(object value, DataDimension dimension, string formattingString)
        {
            Value = value;
            Dimension = dimension;
            FormattingString = formattingString;
            LogicalValue = dimension == null ? double.NaN : dimension.Logical(value);
            LogicalMinValue = dimension == null ? double.NaN : dimension.LogicalMin(value);
            LogicalMaxValue = dimension == null ? double.NaN : dimension.LogicalMax(value);
            Scale = 1;
        }

        public object Value { get; private set; }

        internal DataDimension Dimension { get; private set; }

        public string FormattingString { get; set; }

        /// <summary>
        /// Gets or sets the date-time period the coordinate stands for, on a date-time axis.
        /// </summary>
        public DateTimeLevel Level { get; set; }

        internal double LogicalValue { get; set; }

        internal double LogicalMinValue { get; set; }

        internal double LogicalMaxValue { get; set; }

        /// <summary>
        /// Gets or sets the factor a numeric value is divided by before it is shown.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// The text the coordinate shows whatever the formatting, where its coordinates name it.
        /// </summary>
        internal string Label { get; set; }

        /// <summary>
        /// Gets the label text of the coordinate in its own formatting.
        /// </summary>
        public string Text
        {
            get { return GetText(FormattingString); }
        }

        /// <summary>
        /// Returns the label text of the coordinate in the given formatting.
        /// </summary>
        public string GetText(string formattingString)
        {
            if (Label != null)
                return Label;
            object value = Value;
            if (Scale != 1 && Scale != 0 && (value is double || value is int || value is float || value is decimal || value is long))
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture) / Scale;
            if (Dimension != null)
                return Dimension.Format(value, formattingString);
            return value == null ? "" : value.ToString();
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The calibrations of an axis: the coordinates where its labels, grid lines and stripes go.
    /// The derived classes compute them for numeric, date-time, string and time hierarchy axes.
    /// </summary>
    public abstract class Coordinates : DependencyObject, INotifyPropertyChanged
    {
        private Axis axis;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the format of the values, as .NET formats numbers and dates.
        /// </summary>
        public string FormattingString { get; set; }

        /// <summary>
        /// Gets or sets whether labels sit at the centre of the values' range rather than at its
        /// start; null leaves it to the coordinates.
        /// </summary>
        public bool? MapToCentralValue { get; set; }

        /// <summary>
        /// Gets or sets the smallest value the coordinates start from; null takes the axis's.
        /// </summary>
        public object MinValue { get; set; }

        /// <summary>
        /// Gets or sets the largest value the coordinates reach; null takes the axis's.
        /// </summary>
        public object MaxValue { get; set; }

        internal Axis Axis
        {
            get { return axis; }
            set { axis = value; }
        }

        internal DataDimension Dimension
        {
            get { return (axis == null || axis.AxisMapping == null) ? null : axis.AxisMapping.Dimension; }
        }

        internal object ActualMinValue
        {
            get
            {
                if (MinValue != null || axis == null || axis.AxisMapping == null)
                    return MinValue;
                return axis.AxisMapping.ActualMinValue;
            }
        }

        internal object ActualMaxValue
        {
            get
            {
                if (MaxValue != null || axis == null || axis.AxisMapping == null)
                    return MaxValue;
                return axis.AxisMapping.ActualMaxValue;
            }
        }

        private ObjectModelNode objectModelNode;

        internal ObjectModelNode ObjectModelNode
        {
            get
            {
                if (objectModelNode == null)
                    objectModelNode = new ObjectModelNode(this);
                return objectModelNode;
            }
        }

        /// <summary>
        /// The logical position that a label of the coordinate refers to.
        /// </summary>
        internal abstract double LogicalLabelReferenceValue(Coordinate coordinate);

        /// <summary>
        /// Fills the collection with the coordinates of the given annotation level, leaving at
        /// least the given logical distance between neighbours where the coordinates can.
        /// </summary>
        internal abstract void PopulateCoordinates(IList collection, double minLogicalDistance, int levelIndex);

        internal Collection<Coordinate> GetCoordinateValues(int levelIndex = 0)
        {
            Collection<Coordinate> coordinates = new Collection<Coordinate>();
            if (Dimension != null)
                PopulateCoordinates(coordinates, 0, levelIndex);
            return coordinates;
        }

        /// <summary>
        /// The coordinates of the top level, or null when they cannot be placed the given logical
        /// distance apart.
        /// </summary>
        internal Collection<Coordinate> GetCoordinateValuesWithDistanceControl(double minLogicalDistance, int levelIndex)
        {
            Collection<Coordinate> coordinates = new Collection<Coordinate>();
            if (Dimension == null)
                return null;
            PopulateCoordinates(coordinates, minLogicalDistance, levelIndex);
            return coordinates.Count > 0 ? coordinates : null;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The default coordinates for the kind of values the axis shows.
        /// </summary>
        internal static Coordinates Build(Axis axis)
        {
            Coordinates coordinates;
            DataDimension dimension = (axis == null || axis.AxisMapping == null) ? null : axis.AxisMapping.Dimension;
            switch (dimension == null ? DataDimensionKind.Numeric : dimension.Kind)
            {
                case DataDimensionKind.DateTime:
                    coordinates = new DateTimeCoordinates();
                    break;
                case DataDimensionKind.String:
                    coordinates = new StringCoordinates() { Step = 1 };
                    break;
                case DataDimensionKind.HierarchyNode:
                    coordinates = new DateTimeHierarchyCoordinates();
                    break;
                default:
                    coordinates = (axis != null && axis.Logarithmic) ? new NumericLogarithmicCoordinates() : new NumericCoordinates();
                    break;
            }
            coordinates.Axis = axis;
            return coordinates;
        }
    }

    /// <summary>
    /// Coordinates on a string axis: every Step-th value, from the From-th on.
    /// </summary>
    [CalibrationCollection(typeof(StringCoordinates))]
    public class StringCoordinates : Coordinates
    {
        public StringCoordinates()
        {
            Step = 1;
        }

        [CalibrationsProperty]
        public int From { get; set; }

        [CalibrationsProperty]
        public int Step { get; set; }

        internal override double LogicalLabelReferenceValue(Coordinate coordinate)
        {
            return Dimension.Logical(coordinate.Value);
        }

        internal override void PopulateCoordinates(IList collection, double minLogicalDistance, int levelIndex)
        {
            DataDimensionString dimension = Dimension as DataDimensionString;
            if (dimension == null)
                return;
            int step = Math.Max(1, Step);
            // The step grows until neighbouring labels are the distance apart; each string takes
            // one logical unit.
            if (minLogicalDistance > step)
                step = (int)Math.Ceiling(minLogicalDistance);
            for (int i = Math.Max(0, From); i < dimension.Values.Count; i += step)
            {
                collection.Add(new Coordinate(dimension.Values[i], dimension, FormattingString));
            }
        }
    }

    /// <summary>
    /// Coordinates on a time hierarchy axis: the periods the hierarchy shows, labelled by a time
    /// formatting schema.
    /// </summary>
    [CalibrationCollection(typeof(DateTimeHierarchyCoordinates))]
    public class DateTimeHierarchyCoordinates : Coordinates
    {
        public TimeFormattingSchema TimeFormattingSchema { get; set; }

        internal override double LogicalLabelReferenceValue(Coordinate coordinate)
        {
            return (coordinate.LogicalMinValue + coordinate.LogicalMaxValue) * 0.5;
        }

        internal override void PopulateCoordinates(IList collection, double minLogicalDistance, int levelIndex)
        {
            DataDimensionTimeHierarchy dimension = Dimension as DataDimensionTimeHierarchy;
            if (dimension == null)
                return;
            foreach (DataHierarchyNode node in dimension.GetDinstictIncreasingCoordinates())
            {
                TimeNode timeNode = node.Label as TimeNode;
                Coordinate coordinate = new Coordinate(node, dimension, FormattingString)
                {
                    LogicalMinValue = dimension.LogicalMin(node),
                    LogicalMaxValue = dimension.LogicalMax(node)
                };
                coordinate.LogicalValue = (coordinate.LogicalMinValue + coordinate.LogicalMaxValue) * 0.5;
                if (TimeFormattingSchema != null && timeNode != null)
                {
                    // A row of a coarser unit labels each node with the period of its unit that
                    // holds the node; equal labels are merged into one cell.
                    while (timeNode.TimeUnit > TimeFormattingSchema.TimeUnit && timeNode.GetParentNode() != null)
                        timeNode = timeNode.GetParentNode();
                    coordinate.Label = TimeNodeFormatter.Formatted(timeNode, TimeFormattingSchema);
                }
                collection.Add(coordinate);
            }
        }
    }
}
