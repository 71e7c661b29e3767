using System;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Base class describing some type of data dimension for an Axis instance;
    /// for example a DateTime or a numerical dimension.
    /// </summary>
    internal abstract class DataDimension
    {
        #region Static factory

        /// <summary>
        /// DataDimension factory.
        /// </summary>
        /// <param name="valueSample">
        ///	Sample of data that is to be probed for determining the factory to use.
        ///	</param>
        /// <param name="isXAxis">
        ///	True if the type is for an Xaxis.
        /// </param>
        internal static DataDimension CreateDimension(object valueSample, bool isXAxis)
        {
            DataDimension dataDimension = null;

            if (valueSample is string)
            {
                dataDimension = new DataDimensionString();
            }
            else if (valueSample is DateTime)
            {
                dataDimension = new DataDimensionDateTime();
            }
            else if (valueSample is DataHierarchyNode &&
                (valueSample as DataHierarchyNode).Label is TimeNode)
            {
                dataDimension = new DataDimensionTimeHierarchy(); 
            }
            else
            {
                // Assume numeric data in a broad sense, including Numerics,
                // bool, etc. Check that the type can convert to a double.
                try
                {
                    // The result is discarded; the conversion only serves to probe whether the
                    // sample is numeric.
                    double y1 = Convert.ToDouble(valueSample);
                    dataDimension = new DataDimensionNumeric();
                }
                catch
                {
                }
            }

            if (dataDimension != null)
            {
                dataDimension.IsXAxis = isXAxis;
            }
            else
            {
                // Build system exception, giving information about the context where
                // this exception occurs and the nature of the problem (including cycle phase
                // information whenever possible).
                Utils.ExceptionHandler(
                    new Exception("Cannot handle data type '" +
                        valueSample.GetType().Name + "'."));
            }

            return dataDimension;
        }

        #endregion // Static factory


        /// <summary>
        /// Initializes the conters and registers that keeps track of the values
        /// that are assigned to a data dimension.
        /// </summary>
        internal abstract void InitializeValuesRegistration();

        /// <summary>
        /// Completes all computed properties after all values have been registered.
        /// </summary>
        internal abstract void InitializeComputedMinMaxValues();

        /// <summary>
        /// Registers one value from a data source to a data dimension and updates
        /// internal copies of minimum and maximum range, and elementary data as
        /// well; i.e., elementary increments or same-format group of labels.
        /// </summary>
        /// <param name="value">Value to register</param>
        internal abstract void RegisterValue(object value);


        /// <summary>
        /// Gets the dimension kind.
        /// </summary>
        internal abstract DataDimensionKind Kind { get; }


        /// <summary>
        /// Converts the given value to a formatted string.
        /// </summary>
        internal abstract string Format(object val, string formatString);


        /// <summary>
        /// Converts a value to the format used by the dimension
        /// (e.g. a numeric, a DateTime value).
        /// </summary>
        /// <remarks>
        /// Value field of an annotation is converted to the
        /// underlying type.
        /// </remarks>
        internal abstract object ConvertValue(object source);


        /// <summary>
        /// Converts a canvas coordinate (logical coordinate as opposed to
        /// device coordinate) into a data value coordinate (#VALUE).
        /// </summary>
        /// <param name="logicalCoordinate">
        /// Logical coordinate for which the data coordinate is sought.
        /// </param>
        internal abstract object Logical2Data(double logicalCoordinate);


        /// <summary>
        /// For the specified coordinate value, returns the corresponding logical
        /// coordinate for its minimum range.
        /// </summary>
        internal abstract double LogicalMin(object coordinate);


        /// <summary>
        /// For the specified coordinate value, returns the corresponding logical
        /// coordinate for its maximum range.
        /// </summary>
        internal abstract double LogicalMax(object coordinate);


        /// <summary>
        /// Gets the list of annotations for this 'XValue' type. Take into account
        /// the fact that some parent axes may not have such a detailed resolution
        /// as the axis computed by this method. Thus we start with annotations that
        /// are compatible with their parent axis.
        /// </summary>
        internal virtual AxisAnnotationSchemeCollection
            GetAnnotationList(
            AxisAnnotationSchemeCollection predefinedSchemes,
            Axis axis,
            int maxNumberOfLevels)
        {
            int minDistance = 0;

            // Here 'AxisAnnotationSchemeCollection' only serves as an ordered set
            AxisAnnotationSchemeCollection aasc = new AxisAnnotationSchemeCollection();
            AxisCoordinatesMapping axisMapping = axis.AxisMapping;

            // Transformation from target distance (usually pixels) to logical coordinates distance 
            double targetDistance =
                predefinedSchemes.MinLabelPxlDistance *
                axisMapping.Target2LogicalScale();

            for (int i = 0; i < predefinedSchemes.Count; i++)
            {
                AxisAnnotationScheme aas = predefinedSchemes[i];

                // Only schemes matching this axis dimension kind are considered.
                if (aas.DimensionKind != axis.AxisMapping.Dimension.Kind)
                {
                    continue;
                }

                // Cloned so that setting the axis and trimming levels never changes the predefined
                // scheme shared by other axes.
                aas = aas.Clone();
                aas.Axis = axis;
                if (aas.LabelCoordinates == null)
                {
                    aas.LabelCoordinates = Coordinates.Build(axis);
                }

                Collection<Coordinate> labelCoordinateValues = 
                    aas.ActualLabelCoordinates.GetCoordinateValuesWithDistanceControl(
                        targetDistance,
                        minDistance);

                // Schemes that produce no label coordinates at this spacing are skipped.
                if (labelCoordinateValues == null || labelCoordinateValues.Count <= 0)
                {
                    continue;
                }

                // Remove levels as needed to respect the axis maximum number
                // of annotation levels.
                while (aas.Levels.Count > maxNumberOfLevels)
                {
                    // Removing at maxNumberOfLevels trims from the end; for example 4 levels with
                    // a maximum of 2 removes levels 3 and 4.
                    aas.Levels.RemoveAt(maxNumberOfLevels);
                }

                // Add to list if useful (there are dates for this scheme depth)
                aasc.Add(aas);
            }

            return aasc;
        }


        /// <summary>
        /// Gets the default label coordinates for the given axis.
        /// </summary>
        /// <param name="axis">
        /// Axis for which the label coordinates are built
        /// </param>
        internal virtual Coordinates GetDefaultAxisLabelCoordinates(Axis axis)
        {
            return Coordinates.Build(axis);
        }


        /// <summary>
        /// Gives the minimum logical abscissa of the XValue range of the value. Most of the
        /// time it is zero, except for DateTime-typed dimensions, as this value
        /// makes sense only with this range.
        /// </summary>
        internal virtual double GetRadarLogicalMin(object minValue)
        {
            return 0;
        }


        /// <summary>
        /// Flags wether the axis text has to be set in the middle of the values range
        /// or next to (before) the first index. Normally in the middle. But with pseudo
        /// value axis, where the major decomposition is a label, more often than not,
        /// it is set next to the first value.
        /// </summary>
        internal virtual bool IsReferenceInTheMiddleOfCoordinateRange(AxisAnnotationLevel aaLevel)
        {
            return true;
        }


        /// <summary>
        /// Initializes the axis with the first data value obtained from the data source.
        /// This lets the axis determine which kind of value is given and thus
        /// which XValue type must be instantiated.
        /// </summary>
        internal virtual void Initialize(System.Collections.IList inputData, string xPath)
        {
            // Only the first item is registered, so the input list must be non-empty.
            PropertyBinding pb = new PropertyBinding(xPath, inputData[0]);
            RegisterValue(pb.Value);
        }


        /// <summary>
        /// Compares the generic XValue objects for equality. This is redefined by
        /// XValue types, so that their equality can be verified in a hierarchy-specific,
        /// ad hoc way.
        /// </summary>
        internal virtual bool Equal(object x1, object x2)
        {
            return object.Equals(x1, x2);
        }


        /// <summary>
        /// Process some data items; e.g., by changing properties of objects.
        /// </summary>
        internal virtual void ProcessInputItem(object dataSourceItem)
        {
        }


        /// <summary>
        /// Converts a value to the format used by the all series and axis 
        /// data points, for mathematical calculations or axis registration, 
        /// e.g. a numeric converting DataDimension converts a DateTime type 
        /// into double, whereas the DataDimensionDateTime converts it to the
        /// DateTime type.
        /// </summary>
        /// <remarks>
        /// Value field of an annotation is converted to the
        /// underlying type.
        /// </remarks>
        internal virtual object ConvertValueToUnderlyingDimension(object source)
        {
            return ConvertValue(source); 
        }


        /// <summary>
        /// Gets a value indicating whether the axis quantities are continuous.
        /// This is mostly used for axis grid lines and minor annotations.
        /// </summary>
        internal virtual bool IsContinuous
        {
            // Most of the dimensions are discrete,
            // meaning that grid lines and minor annotation
            // are not rendered by default.
            get { return false; }
        }


        /// <summary>
        /// Gets a value indicating whether this is an Xaxis.
        /// IsXAxis is initialized within the static factory
        /// (after the XValue is instantiated).
        /// </summary>
        internal bool IsXAxis { get; set; }


        /// <summary>
        /// Gets the minimum value that members of the axis can have.
        /// </summary>
        internal object MinValue { get; set; }


        /// <summary>
        /// Gets the maximum value that members of the axis can have.
        /// </summary>
        internal object MaxValue { get; set; }


        /// <summary>
        /// Gets a (logical) abscissa (X-coordinate) that represents the center
        /// of mass of any abscissa belonging to the same group as
        /// <paramref name="coordinate"/>. A group is
        /// defined as a coordinate range that separates the underlying
        /// coordinate space from any range of the parent axis. For example a date
        /// range of a month might be mapped to its middle day, which is considered
        /// the center of mass of all days belonging to this month group.
        /// </summary>
        /// <param name="coordinate">
        /// X-value - can be a CLR type or an XValue.
        /// </param>
        /// <returns>
        /// X-value center of mass
        /// </returns>
        internal virtual double Logical(object coordinate)
        {
            // The midpoint of the value's range; for example a range from 10 to 20 gives 15.
            return (LogicalMin(coordinate) + LogicalMax(coordinate)) * 0.5;
        }


        /// <summary>
        /// Converts a canvas coordinate (logical axis coordinate) into an underlying data
        /// dimension coordinate.
        /// </summary>
        /// <param name="logicalCoordinate">Logical coordinate</param>
        internal virtual object Logical2UnderlyingDimension(double logicalCoordinate)
        {
            return Logical2Data(logicalCoordinate);
        }


        /// <summary>
        /// Sets the minimum distance between two data points #BaseValue#, i.e. the elementary
        /// increment of the data in logical coordinates.
        /// </summary>
        /// <param name="logDistance">Logical distance</param>
        internal virtual void SetMinimumLogicalDataPointDistance(double logDistance)
        {
        }


        /// <summary>
        /// Gets a (logical) abcissa (X-coordinate) that represents the fractional abscissa
        /// of any abscissa belonging to the same group as
        /// <paramref name="coordinate"/>. A group is
        /// defined as for the Logical(object coordinate) method.
        /// <paramref name="widthFraction"/> is a real number between 0 and 1.
        /// </summary>
        /// <param name="coordinate">
        /// X-value - can be a CLR type or an XValue.
        /// </param>
        /// <param name="widthFraction">
        /// Fraction along the logical extent of the value.
        /// </param>
        /// <returns>
        /// Logical value corresponding to the given fraction along the value.
        /// </returns>
        internal double Logical(object coordinate, double widthFraction)
        {
            // A fraction of 0 gives LogicalMin, 1 gives LogicalMax and 0.5 gives the midpoint; for
            // example min 10, max 20 and 0.25 give 12.5.
            return widthFraction * LogicalMax(coordinate) +
                        (1 - widthFraction) * LogicalMin(coordinate);
        }


        /// <summary>
        /// If it exists (e.g., for a ValueAxis instance, it is equal to
        /// RegisteredValueMax unless this datum exceeds the flower chart bounds),
        /// gets the value axis maximum computed for the 'Flower' chart
        /// based on a predefined maximum radius.
        /// </summary>
        /// <param name="refValue">Value Axis Maximum</param>
        /// <param name="useRefValue">
        /// Value indicating whether to use the reference value.
        /// </param>
        internal virtual object SafeMaxValue(object refValue, bool useRefValue)
        {
            return MaxValue;
        }

        internal virtual double LogicalMin(object coordinate, AxisAnnotationLevel aaLevel)
        {
            return LogicalMin(coordinate);
        }

        internal virtual double LogicalMax(object coordinate, AxisAnnotationLevel aaLevel)
        {
            return LogicalMax(coordinate);
        }


        /// <summary>
        /// An abscissa equal or lower to both values
        /// </summary>
        internal object Min(object value1, object value2)
        {
            // On equal logical positions value2 is returned.
            return ((this.Logical(value1) >= this.Logical(value2)) ? value2 : value1);
        }


        /// <summary>
        /// An abscissa equal or greater than both values
        /// </summary>
        internal object Max(object value1, object value2)
        {
            // On equal logical positions value2 is returned.
            return ((this.Logical(value1) <= this.Logical(value2)) ? value2 : value1);
        }


        /// <summary>
        /// Computes the minimum value to use if the maximum value is scaled by
        /// a given factor. In general, this correpsonds to the same maximum
        /// value, in which case the amplitude of the range is adjusted by
        /// dividing by the scaling factor.
        /// </summary>
        internal virtual object
            AdjustMinimumWithPaddingPercent(
            object minValue, object maxValue, double paddingPercent)
        {
            return minValue;
        }


        /// <summary>
        /// Computes the maximum value to use if the maximum value is scaled by
        /// a given factor. In general, this correpsonds to the same maximum
        /// value, in which case the amplitude of the range is adjusted by
        /// dividing by the scaling factor.
        /// </summary>
        internal virtual object
            AdjustMaximumWithPaddingPercent(
            object minValue, object maxValue, double paddingPercent)
        {
            return maxValue;
        }


        /// <summary>
        /// Based on the range of this value, gives a logical span of a generic
        /// length. It may be zero if there is no range (if Min==Max) or if the
        /// range is arbitrarily defined (possibly zero).
        /// </summary>
        internal virtual double LogicalSpan(object span)
        {
            return 0;
        }
    }

}
