/*
 * Holds one axis's annotation settings as dependency properties: label, grid-line and stripe
 * coordinates, a format string, a value converter and a list of levels. The Actual* properties
 * work out the values in effect by falling back to the owning Axis. Label coordinates whose
 * logarithmic kind does not match the axis mapping are discarded. Major grid lines fall back to
 * the label coordinates, and minor grid lines fall back to a built or logarithmic-minor set. The
 * label and grid-line getters write the owning Axis onto the stored Coordinates on every read, so
 * Axis must be assigned before they are used. AxisAnnotationScheme adds an id, a dimension kind
 * and an orientation, plus a Clone that copies the effective coordinates and the levels into a new
 * scheme.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Describes how an <see cref="Axis"/> is annotated.
    /// </summary>
    public class AxisAnnotation : DependencyObject
    {
        public AxisAnnotation()
        {
            // Only this constructor creates the object model node; the Axis constructor below does
            // not chain to it, so instances built that way have a null ObjectModelNode.
            this.objectModelNode = new ObjectModelNode(this);
        }

        /// <summary>
        /// Sets only Axis, leaving objectModelNode null, which is why OnLabelCoordinatesChanged
        /// checks the node before using it.
        /// </summary>
        internal AxisAnnotation(Axis axis)
        {
            Axis = axis;
        }

        internal Axis Axis
        {
            get;
            set;
        }

        /// <summary>
        /// Dereferences Axis without a check, so it may only be read once Axis has been assigned.
        /// </summary>
        internal AxisCoordinatesMapping AxisMapping
        {
            get { return this.Axis.AxisMapping; }
        }

        internal ObjectModelNode ObjectModelNode
        {
            get
            {
                return this.objectModelNode;
            }
        }

        /// <summary>
        /// When null or empty, ActualFormattingString uses the axis's AnnotationFormattingString
        /// instead.
        /// </summary>
        public string FormattingString
        {
            get
            {
                return (string)this.GetValue(FormattingStringProperty);
            }

            set
            {
                this.SetValue(FormattingStringProperty, value);
            }
        }

        public static readonly DependencyProperty FormattingStringProperty =
            DependencyProperty.Register(
                "FormattingString",
                typeof(string),
                typeof(AxisAnnotation),
                new PropertyMetadata(OnFormattingStringChanged));

        private static void OnFormattingStringChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisAnnotation axis = o as AxisAnnotation;

        }

        /// <summary>
        /// When null, ActualAnnotationValueConverter uses the axis's converter instead.
        /// </summary>
        public IValueConverter AnnotationValueConverter
        {
            get
            {
                return (IValueConverter)this.GetValue(AnnotationValueConverterProperty);
            }

            set
            {
                this.SetValue(AnnotationValueConverterProperty, value);
            }
        }

        public static readonly DependencyProperty AnnotationValueConverterProperty =
            DependencyProperty.Register(
                "AnnotationValueConverter",
                typeof(IValueConverter),
                typeof(AxisAnnotation),
                new PropertyMetadata(OnAnnotationValueConverterChanged));

        private static void OnAnnotationValueConverterChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisAnnotation axis = o as AxisAnnotation;
        }

        public Coordinates LabelCoordinates
        {
            get
            {
                // Each read writes the current Axis into the stored Coordinates object, so whoever
                // reads it last fixes which axis it refers to.
                Coordinates result = (Coordinates)this.GetValue(LabelCoordinatesProperty);
                if ((result != null) && (this.Axis != null))
                {
                    result.Axis = this.Axis;
                }
                return result;
            }
            set
            {
                this.SetValue(LabelCoordinatesProperty, value);
            }
        }

        public static readonly DependencyProperty LabelCoordinatesProperty =
            DependencyProperty.Register(
                "LabelCoordinates",
                typeof(Coordinates),
                typeof(AxisAnnotation),
                new PropertyMetadata(OnLabelCoordinatesChanged));

        private static void OnLabelCoordinatesChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisAnnotation axisAnnotation = o as AxisAnnotation;

            // Clearing the value to null registers nothing with the object model node.
            if (e.NewValue != null)
            {
                if (axisAnnotation.ObjectModelNode != null)
                {
                    // Registers ActualLabelCoordinates rather than e.NewValue, so if the new value
                    // mismatches the axis's logarithmic mode, a freshly built set is registered
                    // under "LabelCoordinates" instead.
                    axisAnnotation.ObjectModelNode.AddPropertyChild(axisAnnotation.ActualLabelCoordinates.ObjectModelNode, "LabelCoordinates");
                }
            }
        }

        public Coordinates MajorGridLineCoordinates
        {
            get
            {
                Coordinates result = (Coordinates)this.GetValue(MajorGridLineCoordinatesProperty);
                // Unlike LabelCoordinates, the grid-line getters also require a non-null
                // AxisMapping before assigning Axis.
                if ((result != null) && (this.Axis != null) && (this.Axis.AxisMapping != null))
                {
                    result.Axis = this.Axis;
                }
                return result;
            }
            set
            {
                this.SetValue(MajorGridLineCoordinatesProperty, value);
            }
        }

        public static readonly DependencyProperty MajorGridLineCoordinatesProperty =
            DependencyProperty.Register(
                "MajorGridLineCoordinates",
                typeof(Coordinates),
                typeof(AxisAnnotation),
                new PropertyMetadata(OnMajorGridLineCoordinatesChanged));

        private static void OnMajorGridLineCoordinatesChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisAnnotation axis = o as AxisAnnotation;
        }


        public Coordinates MinorGridLineCoordinates
        {
            get
            {
                Coordinates result = (Coordinates)this.GetValue(MinorGridLineCoordinatesProperty);
                if ((result != null) && (this.Axis != null) && (this.Axis.AxisMapping != null))
                {
                    result.Axis = this.Axis;
                }
                return result;
            }
            set
            {
                this.SetValue(MinorGridLineCoordinatesProperty, value);
            }
        }

        public static readonly DependencyProperty MinorGridLineCoordinatesProperty =
            DependencyProperty.Register(
                "MinorGridLineCoordinates",
                typeof(Coordinates),
                typeof(AxisAnnotation),
                new PropertyMetadata(OnMinorGridLineCoordinatesChanged));

        private static void OnMinorGridLineCoordinatesChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisAnnotation axis = o as AxisAnnotation;
        }

        /// <summary>
        /// Unlike the other coordinate getters, this one does not write Axis into the stored value.
        /// </summary>
        public Coordinates StripeCoordinates
        {
            get
            {
                return (Coordinates)this.GetValue(StripeCoordinatesProperty);
            }
            set
            {
                this.SetValue(StripeCoordinatesProperty, value);
            }
        }

        public static readonly DependencyProperty StripeCoordinatesProperty =
            DependencyProperty.Register(
                "StripeCoordinates",
                typeof(Coordinates),
                typeof(AxisAnnotation),
                new PropertyMetadata(OnStripeCoordinatesChanged));

        private static void OnStripeCoordinatesChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AxisAnnotation axis = o as AxisAnnotation;
        }

        /// <summary>
        /// Get the maximum level, the tick labels can be splitted on...
        /// </summary>
        internal int MaximumAnnotationLevel
        {
            get
            {
                // With no axis, a high limit of 100 is returned so that levels are not restricted.
                if (this.Axis == null)
                    //the axis is not yet assigned
                    return 100;

                // Clamps to at least 1; for example, an axis reporting 0 yields 1.
                return Math.Max(1, this.Axis.MaximumAnnotationLevel);
            }
        }

        /// <summary>
        /// Read-only reference to the per-instance collection; callers add or clear levels on it
        /// directly.
        /// </summary>
        public Collection<AxisAnnotationLevel> Levels
        {
            get
            {
                return this.levelCollection;
            }
        }

        /// <summary>
        /// Returns non null value
        /// </summary>
        internal Coordinates ActualLabelCoordinates
        {
            get
            {
                Coordinates coordinates = this.LabelCoordinates;
                if (coordinates != null && this.Axis != null)
                {
                    // The logarithmic check applies only to numeric dimensions; string and other
                    // dimensions keep whatever was set.
                    if (this.AxisMapping.Dimension is DataDimensionNumeric)
                    {
                        // Discards the value when exactly one side is logarithmic; for example, a
                        // logarithmic mapping with plain NumericCoordinates, or a linear mapping
                        // with NumericLogarithmicCoordinates.
                        if (((!(this.AxisMapping.Logarithmic)) &&
                           (coordinates is NumericLogarithmicCoordinates)) ||
                              ((this.AxisMapping.Logarithmic) &&
                           (!(coordinates is NumericLogarithmicCoordinates))))
                            //a mismatch occured
                            coordinates = null;
                    }
                }
                if (coordinates == null)
                {
                    // Covers both an unset value and a discarded mismatch, building defaults from
                    // Axis, which may itself be null here.
                    coordinates = Coordinates.Build(this.Axis);
                }

                return coordinates;
            }
        }

        /// <summary>
        /// Can be null
        /// </summary>
        internal Coordinates ActualMinorGridLineCoordinates
        {
            get
            {
                // A value that was set explicitly is returned as is, with no logarithmic mismatch
                // check.
                Coordinates coordinates = this.MinorGridLineCoordinates;
                if (coordinates != null)
                    return coordinates;
                // Returns null only when nothing was set and no axis is assigned.
                if (this.Axis != null)
                {
                    // Decides by Axis.Logarithmic, whereas ActualLabelCoordinates tests
                    // AxisMapping.Logarithmic.
                    if (this.Axis.Logarithmic)
                        return new NumericLogarithmicCoordinatesMinor() { Axis = this.Axis };
                    return Coordinates.Build(this.Axis);
                }
                return null;
            }
        }

        internal Coordinates ActualMajorGridLineCoordinates
        {
            get
            {
                Coordinates coordinates = this.MajorGridLineCoordinates;
                if (coordinates != null)
                    return coordinates;
                // With no explicit major grid-line coordinates, major grid lines follow the label
                // positions, including their mismatch fallback.
                return ActualLabelCoordinates;
            }
        }

        internal string ActualFormattingString
        {
            get
            {
                // The fallback dereferences Axis, so an empty format string requires an assigned
                // axis.
                if (!string.IsNullOrEmpty(this.FormattingString))
                    return this.FormattingString;
                else
                    return this.Axis.AnnotationFormattingString;
            }
        }

        internal IValueConverter ActualAnnotationValueConverter
        {
            get
            {
                // As with the format string, the fallback needs Axis to be set.
                if (this.AnnotationValueConverter != null)
                    return this.AnnotationValueConverter;
                else
                    return this.Axis.AnnotationValueConverter;
            }
        }

        /// <summary>
        /// Internal and writable so that Clone can give each copy its own node.
        /// </summary>
        internal ObjectModelNode objectModelNode;

        /// <summary>
        /// Created once per instance and never replaced; Levels exposes it without a setter.
        /// </summary>
        private Collection<AxisAnnotationLevel> levelCollection = new Collection<AxisAnnotationLevel>();
    }

    /// <summary>
    /// Kind of a copy of a Scheme, with an id...
    /// </summary>
    public class AxisAnnotationScheme : AxisAnnotation, INamedObject
    {
        /// <summary>
        /// The object initializer runs the public constructor, so this scheme gets an object model
        /// node, and all three coordinate sets are set explicitly rather than derived.
        /// </summary>
        internal static AxisAnnotationScheme CreateLogarithmicScheme(Axis axis)
        {
            return new AxisAnnotationScheme()
            {
                Axis = axis,
                LabelCoordinates = new NumericCoordinates(),
                MajorGridLineCoordinates = new NumericLogarithmicCoordinates(),
                MinorGridLineCoordinates = new NumericLogarithmicCoordinatesMinor()
            };
        }

        public string Id
        {
            get;
            set;
        }

        public DataDimensionKind DimensionKind
        {
            get;
            set;
        }

        public Orientation Orientation
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a copy whose coordinates are the effective (Actual*) values of this scheme, so
        /// defaults derived from this scheme's Axis become explicit settings in the copy.
        /// </summary>
        internal AxisAnnotationScheme Clone()
        {
            AxisAnnotationScheme result = Utils.Clone(this) as AxisAnnotationScheme;
            //clone doesn't clone the object model node...
            result.objectModelNode = new ObjectModelNode(result);

            // Each coordinate set is cloned separately, and TimeFormattingSchema is then assigned
            // from the source afterwards, so the DateTime hierarchy schema is not left to
            // Utils.Clone.
            if (this.ActualLabelCoordinates != null)
            {
                result.LabelCoordinates = Utils.Clone(this.ActualLabelCoordinates) as Coordinates;

                if (result.LabelCoordinates is DateTimeHierarchyCoordinates)
                {
                    (result.LabelCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema = (this.ActualLabelCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema;
                }
            }
            // Stripes use the stored value rather than a derived one, so an unset stripe stays
            // null in the copy.
            if (this.StripeCoordinates != null)
            {
                result.StripeCoordinates = Utils.Clone(this.StripeCoordinates) as Coordinates;

                if (result.StripeCoordinates is DateTimeHierarchyCoordinates)
                {
                    (result.StripeCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema = (this.StripeCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema;
                }
            }
            if (this.ActualMajorGridLineCoordinates != null)
            {
                result.MajorGridLineCoordinates = Utils.Clone(this.ActualMajorGridLineCoordinates) as Coordinates;

                if (result.MajorGridLineCoordinates is DateTimeHierarchyCoordinates)
                {
                    (result.MajorGridLineCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema = (this.ActualMajorGridLineCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema;
                }
            }

            if (this.ActualMinorGridLineCoordinates != null)
            {
                result.MinorGridLineCoordinates = Utils.Clone(this.ActualMinorGridLineCoordinates) as Coordinates;

                if (result.MinorGridLineCoordinates is DateTimeHierarchyCoordinates)
                {
                    (result.MinorGridLineCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema = (this.ActualMinorGridLineCoordinates as DateTimeHierarchyCoordinates).TimeFormattingSchema;
                }
            }

            // Emptied first so that the copy holds only freshly cloned levels, each pointed back
            // at the new scheme as its AxisAnnotation.
            result.Levels.Clear();
            for (int i = 0; i < this.Levels.Count; i++)
            {
                AxisAnnotationLevel annot = this.Levels[i].Clone();
                annot.AxisAnnotation = result;
                result.Levels.Add(annot);
            }

            return result;
        }
    }
}
