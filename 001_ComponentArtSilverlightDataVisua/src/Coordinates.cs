using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The calibrations of an axis: the coordinates where its labels, grid lines and stripes go.
    /// The derived classes compute them for numeric, date-time, string and time hierarchy axes.
    /// </summary>
    public abstract class Coordinates : DependencyObject, INotifyPropertyChanged
    {
        #region Fields

        private Axis axis;

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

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

        #endregion

        #region ObjectModelNode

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

        #endregion

        #region Abstract members

        /// <summary>
        /// The logical position that a label of the coordinate refers to.
        /// </summary>
        internal abstract double LogicalLabelReferenceValue(Coordinate coordinate);

        /// <summary>
        /// Fills the collection with the coordinates of the given annotation level, leaving at
        /// least the given logical distance between neighbours where the coordinates can.
        /// </summary>
        internal abstract void PopulateCoordinates(IList collection, double minLogicalDistance, int levelIndex);

        #endregion

        #region Methods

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

        #endregion

        #region Static factory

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

        #endregion
    }
}
