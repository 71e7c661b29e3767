using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{

    /// <summary>
    /// Encapsulates dimension-specific information for an axis 
    /// representing a 'DateTime' hierarchy.
    /// </summary>
    internal partial class DataDimensionTimeHierarchy : DataDimension
    {
        /// <summary>
        /// Contains an ordered collection of time hierarchy nodes. The collection
        /// is empty until the cooordinates are built at the end of the axis
        /// initialization (for multi-threaded loading issues).
        /// </summary>
        internal Collection<DataHierarchyNode> XCoordinates =
            new Collection<DataHierarchyNode>();


        /// <summary>
        /// Tracks the derived lowest limit for the axis Max base value.
        /// This limit is the most detailed resolution the axis must comply
        /// with. Axis labelling must be detailed at least up to this level in
        /// all options.
        /// </summary>
        private TimeUnit maxTimeUnit;


        /// <summary>
        /// Tracks the derived highest limit for the axis Min base value.
        /// </summary>
        private TimeUnit minTimeUnit = TimeUnit.Millennium;


        /// <summary>
        /// Indicates whether XCoordinates are ordered by increasing logical minimum.
        /// </summary>
        private bool coordinatesAreOrdered;


        /// <summary>
        /// Sets a default starting date from which numeric axis computations
        /// are performed. Note: another option would be just to
        /// work with dates and convert corresponding distances with
        /// (x1.Date-x2.Date).TotalDays. This allows 
        /// x1.Date to be DateTime.Min and x2.Date to be DateTime.Max
        /// </summary>
        private DateTime date0 = DateTime.MinValue;


        /// <summary>
        /// Initializes a new instance of the DataDimensionTimeHierarchy class.
        /// </summary>
        internal DataDimensionTimeHierarchy(): base()
        {
            // Starts with an inverted range so that the first registered node sets both bounds.
            MinValue = DateTime.MaxValue;
            MaxValue = DateTime.MinValue;
        }


        /// <summary>
        /// Gets a value indicating the dimension is continuous.
        /// </summary>
        internal override bool IsContinuous { get { return true; } }


        /// <summary>
        /// Compares the generic XValue objects for equality. This is redefined by
        /// hierarchy-specific, ad hoc XValue types. 
        /// </summary>
        internal override bool Equal(object x1, object x2)
        {
            if (object.Equals(x1, x2))
            {
                return true;
            }
            DataHierarchyNode hnx1 = x1 as DataHierarchyNode;
            DataHierarchyNode hnx2 = x2 as DataHierarchyNode;

            // Reached only after object.Equals failed, so this reference test only adds something
            // when Equals is overridden to be stricter.
            if (hnx1 != null && hnx1 == hnx2)
            {
                // Tree nodes are compared by references since several series
                // might hold different instances.
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds the collection of the axis annotations for this data dimension. 
        /// </summary>
        /// <param name="parentOrder">
        ///	Hierarchy rank of the parent node from which the generated 
        ///	annotations are extracted
        ///	</param>
        /// <remarks>
        /// The time hierarchy generates its annotation depending on the
        /// state (dynamic nature) of its underlying data.
        /// </remarks>
        internal AxisAnnotationSchemeCollection
            GetAnnotationList(Axis axis, int parentOrder, bool isLastLevel)
        {
            AxisAnnotationSchemeCollection aaSchemas = new AxisAnnotationSchemeCollection();

            // Available derived axis resolutions; i.e., time units that are
            // represented on this axis.
            TimeContext timeContext = this.XCoordinates[0].Hierarchy.TimeContext;
            TimeUnit maxUnit = maxTimeUnit;
            TimeNode timeNode0 = this.XCoordinates[0].Label as TimeNode;
            Dictionary<TimeUnit, TimeLevel> availableLevelMap = timeContext.LevelMap;  
            Collection<TimeUnit> availableUnits = new Collection<TimeUnit>();
            foreach (TimeUnit unit in availableLevelMap.Keys)
            {
                if ((unit & timeContext.Levels) != TimeUnit.None)
                {
                    availableUnits.Add(unit);
                    // Collection stops at the first node's unit, so units listed after it in the
                    // level map are never offered.
                    if (unit == timeNode0.TimeUnit)
                    {
                        // No need to go above timeNode0.TimeUnit, since this
                        // node is the first to have a label displayed for, 
                        // for this axis. 
                        break;
                    }
                }
            }            

            int ix = availableUnits.Count - 1 - parentOrder;
            if (ix >= 0)
            {
                maxUnit = availableUnits[ix];
            }

            // This overrides the unit chosen from availableUnits above; the result depends only on
            // walking up from the first node.
            maxUnit = maxTimeUnit;
            // Walks parentOrder + 1 levels up from the first node, so parentOrder 0 yields that
            // node's own unit and 1 yields its parent's unit.
            while (parentOrder-- >= 0 && timeNode0 != null)
            {
                maxUnit = timeNode0.TimeUnit;
                timeNode0 = timeNode0.GetParentNode();
            }

            TimeFormattingSchemaCollection tfsc =
                TimeNodeFormatter.GetSchemas(maxUnit, isLastLevel);
            for (int i = 0; i < tfsc.Count; i++)
            {
                AxisAnnotationScheme aas = new AxisAnnotationScheme()
                    { Id = "DynamicTimeHierarchySchema." + i.ToString("00") };

                aas.LabelCoordinates = new DateTimeHierarchyCoordinates()
                    { TimeFormattingSchema = tfsc[i] };

                aas.Levels.Add(
                    new AxisAnnotationLevel() { MergeCellsOnEqualProperty = "Text" });
                aaSchemas.Add(aas);
            }

            return aaSchemas;
        }


        /// <summary>
        /// Gets the ordered but distinct set of coordinates on this axis.
        /// </summary>
        /// <returns>
        /// Ordered set of coordinates
        /// </returns>
        internal Collection<DataHierarchyNode> GetDinstictIncreasingCoordinates()
        {
            this.OrderCoordinates(); 
            Collection<DataHierarchyNode> increasingCoordinates =
                new Collection<DataHierarchyNode>();

            double priorMinValue = Double.MinValue; 
            for (int i = 0; i < XCoordinates.Count; i++)
            {
                double minValue = LogicalMin(XCoordinates[i]);
                // Keeps only strictly increasing starts, so nodes that share a start with an
                // earlier node are dropped.
                if (minValue > priorMinValue)
                {
                    increasingCoordinates.Add(XCoordinates[i]); 
                    priorMinValue = minValue;
                }
            }

            return increasingCoordinates;
        }


        /// <summary>
        /// Re-orders the XCoordinates time hierarchy nodes by increasing logical
        /// minimum.
        /// </summary>
        private void OrderCoordinates()
        {
            // Sorting is done once per registration cycle; InitializeValuesRegistration clears the
            // collection and this flag.
            if (coordinatesAreOrdered || XCoordinates.Count <= 1)
            {
                return; 
            }

            int count = XCoordinates.Count;
            double[] values = new double[count];
            DataHierarchyNode[] nodes = new DataHierarchyNode[count];
            for (int i = 0; i < count; i++)
            {
                nodes[i] = XCoordinates[i];
                values[i] = this.Logical(nodes[i].XMinimum);
            }

            // Order the nodes by increasing minimum value (i.e., values are keys)
            Array.Sort<double, DataHierarchyNode>(values, nodes);
            // A new collection replaces the old one, so references held to the previous
            // XCoordinates collection are not reordered.
            XCoordinates = new Collection<DataHierarchyNode>(nodes); 

            coordinatesAreOrdered = true; 
        }


        /// <summary>
        /// Gets this dimension kind.
        /// </summary>
        internal override DataDimensionKind Kind
        {
            get { return DataDimensionKind.HierarchyNode; }
        }


        #region Methods


        /// <summary>
        /// For the specified coordinate value, returns the corresponding logical
        /// coordinate in this data dimension.
        /// </summary>
        internal override double Logical(object coordinate)
        {
            DataHierarchyNode hierarchyNode;

            if (coordinate is DateTime)
            {
                TimeSpan ts1 = (DateTime)coordinate - date0;
                // Logical units are days from date0; for example 36 hours after date0 is 1.5.
                return ts1.TotalDays;
            }
            else if (coordinate is DataHierarchyNode)
            {
                hierarchyNode = (DataHierarchyNode)coordinate;
                TimeSpan tsMin = (DateTime)hierarchyNode.XMinimum - date0;
                TimeSpan tsMax = (DateTime)hierarchyNode.XMaximum - date0;
                // A node maps to the midpoint of its range; for example days 10 to 12 give 11.
                double xm = (0.5) * (tsMin.TotalDays + tsMax.TotalDays);

                return xm;
            }
            else
            {
                Utils.ExceptionHandler(
                    this,
                    new Exception(
                        "Cannot use coordinate '" +
                        coordinate.ToString() + "' type '" +
                        coordinate.GetType().Name +
                        "' on a DateTime type axis"));

                return 0;
            }
        }


        /// <summary>
        /// For the specified coordinate value, returns the corresponding logical value
        /// coordinate for its maximum range.
        /// </summary>
        internal override double LogicalMax(object coordinate)
        {
            DateTime dtMax = new DateTime();
            bool success = false;

            if (coordinate is DataHierarchyNode)
            {
                dtMax = ((coordinate as DataHierarchyNode).Label as TimeNode).End;
                success = true;
            }
            else if (coordinate is DateTime)
            {
                // A DateTime is first mapped to its containing node so that the node's End is
                // used; the bare date is used only when no node is returned.
                DataHierarchyNode hn = (DataHierarchyNode)this.ConvertValue(coordinate);
                if (hn != null)
                {
                    dtMax = (hn.Label as TimeNode).End;
                }
                else
                {
                    dtMax = (DateTime)coordinate;
                }
                success = true;
            }
            else if (coordinate != null)
            {
                try
                {
                    dtMax = Convert.ToDateTime(coordinate);
                    success = true;
                }
                catch { }
            }

            if (success)
            {
                return ((dtMax - date0).TotalDays);
            }

            // Thrown for null or anything not convertible to DateTime.
            throw new ArgumentException(
                "Wrong arg type or value for 'LogMax'",
                "coordinate");
        }


        /// <summary>
        /// For the specified coordinate value, returns the corresponding logical
        /// coordinate for its minimum range.
        /// </summary>
        internal override double LogicalMin(object coordinate)
        {
            DateTime dtMin = new DateTime();
            bool success = false;

            if (coordinate is DataHierarchyNode)
            {
                dtMin = ((coordinate as DataHierarchyNode).Label as TimeNode).Start;
                success = true;
            }
            else if (coordinate is DateTime)
            {
                // Mirrors LogicalMax: the containing node's Start is used when one is returned.
                DataHierarchyNode hn = (DataHierarchyNode)this.ConvertValue(coordinate);
                if (hn != null)
                {
                    dtMin = (hn.Label as TimeNode).Start;
                }
                else
                {
                    dtMin = (DateTime)coordinate;
                }
                success = true;
            }
            else if (coordinate != null)
            {
                try
                {
                    dtMin = Convert.ToDateTime(coordinate);
                    success = true;
                }
                catch { }
            }

            if (success)
            {
                return ((dtMin - date0).TotalDays);
            }

            throw new ArgumentException(
                "Wrong arg type or value for 'LogMin'",
                "coordinate");
        }


        /// <summary>
        /// Gets the time hierarchy node whose logical range contains the
        /// given logical coordinate.
        /// </summary>
        internal override object Logical2Data(double logical)
        {
            //Binary search in horizontal coordinates
            this.OrderCoordinates();
            return this.BinaryLogical2Data(logical, 0, this.XCoordinates.Count - 1);
        }


        /// <summary>
        /// Recursive binary search inside the indices [ix0..ix1] of XCoordinates.
        /// </summary>
        private object BinaryLogical2Data(double logical, int ix0, int ix1)
        {
            // Ranges of fewer than 5 entries are scanned linearly, which also ends the recursion,
            // because the midpoint stays in both halves.
            if (ix1 - ix0 < 5)
            {
                for (int ix = ix0; ix <= ix1; ix++)
                {
                    if (LogicalMin(XCoordinates[ix]) <= logical &&
                        logical <= LogicalMax(XCoordinates[ix]))
                    {
                        return XCoordinates[ix];
                    }
                }

                // Reached when no node's range contains the coordinate, such as a value before the
                // first node or in a gap between nodes.
                return null;
            }

            int ixm = (ix0 + ix1) / 2;
            // Relies on XCoordinates being ordered by start, as Logical2Data ensures.
            if (LogicalMin(XCoordinates[ixm]) <= logical)
            {
                return this.BinaryLogical2Data(logical, ixm, ix1);
            }
            else
            {
                return this.BinaryLogical2Data(logical, ix0, ixm);
            }
        }


        /// <summary>
        /// Converts a logical coordinate into the corresponding DateTime value.
        /// </summary>
        internal override object Logical2UnderlyingDimension(double logicalCoordinate)
        {
            // The inverse of the DateTime mapping: 1.5 becomes date0 plus 36 hours.
            return date0.AddDays(logicalCoordinate);
        }


        /// <summary>
        /// Converts a value to the format used by the dimension
        /// (DateTime or the XValue type itself). TimeValue elements
        /// are converted into the equivalent time node when found in
        /// the node collection.
        /// </summary>
        internal override object ConvertValue(object source)
        {
            if (source is DataHierarchyNode)
            {
                return source as DataHierarchyNode;
            }
            else if (source is DateTime)
            {
                return this.Logical2Data(((DateTime)source - date0).TotalDays);
            }
            else if (source is string)
            {
                // Strings are parsed as dates with Convert.ToDateTime and then resolved to their
                // containing node.
                return this.Logical2Data((Convert.ToDateTime(source) - date0).TotalDays);
            }

            // Unknown type
            return null;
        }


        /// <summary>
        /// Used for internal axis computations, coordinate bounds and math operations.
        /// </summary>
        internal override object ConvertValueToUnderlyingDimension(object source)
        {
            return Convert.ToDateTime(source);
        }


        /// <summary>
        /// Converts the given value to a formatted string.
        /// 
        /// In the case of a 'DateTime' dimension, which is the general context of this
        /// method, only 'y' (for YearMonthPattern) and 'm' (for MonthDayPattern)
        /// are handled as predefined DateTime formats.
        /// </summary>
        internal override string Format(object val, string formatString)
        {
            DateTime dt = DateTime.MinValue;

            if (val is DateTime)
            {
                dt = (DateTime)val;
            }
            else if (val is DataHierarchyNode)
            {
                // A node is formatted by its end time, not its start.
                dt = (DateTime)(val as DataHierarchyNode).XMaximum;
            }
            else
            {
                return "";
            }

            if (formatString == "")
            {
                // the .ToString() method treats "" as the general format string ("G").
                return dt.ToString(formatString);
            }

            System.Globalization.DateTimeFormatInfo dtfi =
                this.CultureInfo.DateTimeFormat;
            if (formatString == "y")
            {
                formatString =
                   dtfi.YearMonthPattern.Replace("MMMM", "MMM").Replace(",", "");
            }
            else if (formatString == "m")
            {
                formatString =
                    dtfi.MonthDayPattern.Replace("MMMM", "MMM");
            }

            return dt.ToString(formatString);
        }


        /// <summary>
        /// Keeps track of the axis minimum, maximum, and desintct values,
        /// at least the granularity of the most detailed hierarchy node used
        /// for this axis.
        /// </summary>
        internal override void RegisterValue(object value)
        {
            DataHierarchyNode hierarchyNode = value as DataHierarchyNode;
            if (hierarchyNode == null)
            {
                return;
            }
            if (hierarchyNode.Label is TimeNode)
            {
                // A time node's own range overrides any preset XMinimum and XMaximum on the node.
                hierarchyNode.XMinimum = (hierarchyNode.Label as TimeNode).Start;
                hierarchyNode.XMaximum = (hierarchyNode.Label as TimeNode).End;
            }

            if ((DateTime)MinValue > (DateTime)hierarchyNode.XMinimum)
            {
                MinValue = hierarchyNode.XMinimum;
            }

            if ((DateTime)MaxValue < (DateTime)hierarchyNode.XMaximum)
            {
                MaxValue = hierarchyNode.XMaximum;
            }

            // The first registered node fixes the origin; later nodes may lie before it and then
            // give negative logical values.
            if (date0 == DateTime.MinValue)
            {
                date0 = (DateTime)hierarchyNode.XMinimum;
            }

            TimeNode timeNode = hierarchyNode.Label as TimeNode;
            if (timeNode != null)
            {
                // Units are compared by their integer values, so the ordering depends on how
                // TimeUnit is numbered.
                maxTimeUnit = (TimeUnit)Math.Max((int)timeNode.TimeUnit, (int)maxTimeUnit);
                minTimeUnit = (TimeUnit)Math.Min((int)timeNode.TimeUnit, (int)minTimeUnit);

                // Not much more to track if below the 'Millisecond' limit.
                if(minTimeUnit == TimeUnit.None)
                {
                    return; 
                }
            }

            if (XCoordinates.Count == 0 ||
                XCoordinates[XCoordinates.Count - 1] != hierarchyNode)
            {
                XCoordinates.Add(hierarchyNode);
            }
        }


        /// <summary>
        /// Completes all computed properties after all values have been registered.
        /// </summary>
        internal override void InitializeComputedMinMaxValues()
        {
            return;
        }


        /// <summary>
        /// Initializes the internal minimum and maximum data values.
        /// </summary>
        internal override void InitializeValuesRegistration()
        {
            MinValue = DateTime.MaxValue;
            MaxValue = DateTime.MinValue;

            // maxTimeUnit starts at None and minTimeUnit at Millennium, so the first time node
            // sets both.
            maxTimeUnit = TimeUnit.None;
            minTimeUnit = TimeUnit.Millennium;

            // Clearing also resets coordinatesAreOrdered, so a second cycle sorts again
            // in OrderCoordinates.
            XCoordinates.Clear();
            coordinatesAreOrdered = false;
        }
        #endregion
    }
}
