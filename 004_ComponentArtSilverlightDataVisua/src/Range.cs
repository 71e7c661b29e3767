namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using ComponentArt.Silverlight.DataVisualization;

    #region example
    /// <title>Showing Color Ranges</title>
    /// <description>
    /// This example shows how to specify and use color ranges.
    /// </description>
    /// <Example displaysize="200,200">
    /// <q>
    ///    <RadialGauge Width="200" Height="200">
    ///     <RadialGauge.Scales>
    ///         <RadialScale Minimum="0" Maximum="10">
    ///             <RadialScale.ColorStops>
    ///                 <ColorStop RangeStart="0" RangeStop="5" Color="Blue"/>
    ///                 <ColorStop RangeStart="5" RangeStop="8" Color="Red"/>
    ///                 <ColorStop RangeStart="8" RangeStop="10" Color="Blue"/>
    ///             </RadialScale.ColorStops>
    ///         </RadialScale>
    ///     </RadialGauge.Scales>
    ///     </RadialGauge>
    /// </q>
    /// </Example>
    #endregion
    #region category
    /// <summary>
    /// Range is the base class for radial ranges and linear ranges.
    /// </summary>
    public abstract class Range : Control, IPalettizable
    {
        #region Fields
        /// <summary>
        /// The custom annotations of the range.
        /// </summary>
        private AnnotationCollection customAnnotations;

        /// <summary>
        /// The scale context.
        /// </summary>
        private ScaleContext scaleContext;

        /// <summary>
        /// Indicates whether the template has been applied.
        /// </summary>
        private bool templateApplied;

        /// <summary>
        /// Indicates whether OnApplyTemplate has run once.
        /// </summary>
        private bool onApplyTemplateRunOnce;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> class.
        /// </summary>
        public Range()
        {
            this.customAnnotations = new AnnotationCollection();
            // Annotations added later get their PropertyChanged hooked by this handler; removed
            // ones get it unhooked.
            this.customAnnotations.CollectionChanged += new NotifyCollectionChangedEventHandler(this.customAnnotations_CollectionChanged);

            // Setting this runs OnColorStopsChanged, which hooks the collection's change event and
            // passes it the current effective palette.
            this.ColorStops = new ColorStopCollection();
            this.Loaded += new System.Windows.RoutedEventHandler(this.Range_Loaded);
        }
        #endregion



        #region Loaded
        /// <summary>
        /// Handles the Loaded event of the Range control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Range_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The handler is removed on its first call, so this setup runs only on the first load.
            this.Loaded -= new System.Windows.RoutedEventHandler(this.Range_Loaded);
            // An empty collection is cleared, so ColorStops goes back to its default value and no
            // longer holds the instance set in the constructor.
            if (this.ColorStops.Count == 0)
            {
                this.ClearValue(ColorStopsProperty);
            }

            // Makes sure ColorStops is never null after load, for drawing code that reads it.
            if (this.ColorStops == null)
            {
                this.SetValue(ColorStopsProperty, new ColorStopCollection());
            }

            // Runs OnApplyTemplate now so the effective palette is worked out once the control is
            // in the tree.
            this.ApplyTemplate();
        }
        #endregion Loaded

        

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public RangeContext Context
        {
            get
            {
                // A new context object is made on every read, so two reads never return the same
                // instance.
                return new RangeContext(this);
            }
        }

        /// <summary>
        /// Gets or sets the scale context.
        /// </summary>
        /// <value>The scale context.</value>
        internal ScaleContext ScaleContext
        {
            get { return this.scaleContext; }
            set { this.scaleContext = value; }
        }

        #region Size
        /// <summary>
        /// Gets or sets the size of the range.
        /// </summary>
        /// <value>The size of the range.</value>
        public double Size
        {
            get
            {
                return (double)GetValue(SizeProperty);
            }

            set
            {
                this.SetValue(SizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(
            "Size",
            typeof(double),
            typeof(Range),
            new PropertyMetadata(1.0, OnPropertyChanged));

        #endregion Size


                   

        #region Minimum
        /// <summary>
        /// Gets or sets the smallest value in the range.
        /// </summary>
        /// <value>The smallest value in the range.</value>
        public double Minimum
        {
            get
            {
                double value = (double)GetValue(MinimumProperty);

                // if minimum value is not set for range, use the scale minimum
                if (double.IsNaN(value))
                {
                    if (ScaleContext != null)
                    {
                        return ScaleContext.Scale.Minimum;
                    }
                    else
                    {
                        value = 0;
                    }
                }

                return value;
            }

            set
            {
                // Reading the old value here has no effect on what is stored.
                double oldValue = this.Minimum;
                this.SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
                                        typeof(double),
                                        typeof(Range),
                                        new PropertyMetadata(double.NaN, OnPropertyChanged));
        #endregion Minimum

        #region Maximum
        /// <summary>
        /// Gets or sets the largest value in the range.
        /// </summary>
        /// <value>The largest value in the range.</value>
        public double Maximum
        {
            get
            {
                double value = (double)GetValue(MaximumProperty);

                // if maximum value is not set for range, use the scale maximum
                if (double.IsNaN(value))
                {
                    if (ScaleContext != null)
                    {
                        return ScaleContext.Scale.Maximum;
                    }
                    else
                    {
                        value = 100;
                    }
                }

                return value;
            }

            set
            {
                double oldValue = this.Maximum;
                
                this.SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(double),
                typeof(Range),
                new PropertyMetadata(double.NaN, OnPropertyChanged));
        #endregion Maximum



        #region MajorTickMarkTemplate
        /// <summary>
        /// Gets or sets the template that is used to draw a major tick mark.
        /// </summary>
        /// <value>The template that is used to draw a major tick mark.</value>
        public ControlTemplate MajorTickMarkTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(MajorTickMarkTemplateProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkTemplateProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for MajorTickMarkTemplate.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Identifies the MajorTickMarkTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkTemplateProperty =
            DependencyProperty.Register("MajorTickMarkTemplate", typeof(ControlTemplate), typeof(Range), null);
        #endregion MajorTickMarkTemplate

        #region MajorTickMarkOffset
        /// <summary>
        /// Gets or sets the offset for major tickmarks.
        /// </summary>
        /// <value>The offset for major tickmarks.</value>
        public double MajorTickMarkOffset
        {
            get
            {
                return (double)GetValue(MajorTickMarkOffsetProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkOffsetProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkOffsetProperty =
            DependencyProperty.Register("MajorTickMarkOffset", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion MajorTickMarkOffset
        
        #region MajorTickMarkStep

        /// <summary>
        /// Gets or sets the step of the major tick marks.
        /// </summary>
        /// <value>The step of the major tick marks.</value>
        public double MajorTickMarkStep
        {
            get
            {
                return (double)GetValue(MajorTickMarkStepProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkStepProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkStep dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkStepProperty =
            DependencyProperty.Register("MajorTickMarkStep", typeof(double), typeof(Range), new PropertyMetadata(double.NaN, OnPropertyChanged));
        #endregion MajorTickMarkStep

        #region MajorTickMarkSize
        /// <summary>
        /// Gets or sets the size of the major tick marks.
        /// </summary>
        /// <value>The size of the major tick marks.</value>
        public double MajorTickMarkSize
        {
            get
            {
                return (double)GetValue(MajorTickMarkSizeProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkSizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkSize dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkSizeProperty =
            DependencyProperty.Register("MajorTickMarkSize", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion MajorTickMarkSize

        #region MajorTickMarkVisibility

        /// <summary>
        /// Gets or sets the visibility of the major tick marks.
        /// </summary>
        /// <value>The visibility of the major tick marks.</value>
        public Visibility MajorTickMarkVisibility
        {
            get
            {
                return (Visibility)GetValue(MajorTickMarkVisibilityProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkVisibilityProperty =
            DependencyProperty.Register("MajorTickMarkVisibility", typeof(Visibility), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion MajorTickMarkVisibility

        #region MajorTickMarkPosition
        /// <summary>
        /// Gets or sets the position of the major tick marks.
        /// </summary>
        /// <value>The position of the major tick marks.</value>
        public RangePosition MajorTickMarkPosition
        {
            get
            {
                return (RangePosition)GetValue(MajorTickMarkPositionProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkPositionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkPositionProperty =
            DependencyProperty.Register("MajorTickMarkPosition", typeof(RangePosition), typeof(Range), new PropertyMetadata(RangePosition.Middle, OnPropertyChanged));

        #endregion MajorTickMarkPosition

        #region MajorTickMarkStretch
        /// <summary>
        /// Gets or sets the stretch of the major tick marks.
        /// </summary>
        /// <value>The stretch of the major tick marks.</value>
        public TickMarkStretch MajorTickMarkStretch
        {
            get
            {
                return (TickMarkStretch)GetValue(MajorTickMarkStretchProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkStretchProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkStretch dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkStretchProperty =
            DependencyProperty.Register("MajorTickMarkStretch", typeof(TickMarkStretch), typeof(Range), new PropertyMetadata(TickMarkStretch.Uniform, OnPropertyChanged));

        #endregion MajorTickMarkStretch

        #region MajorTickMarkOrientation
        /// <summary>
        /// Gets or sets the orientation of the major tick marks.
        /// </summary>
        /// <value>The orientation of the major tick marks.</value>
        public TickMarkOrientation MajorTickMarkOrientation
        {
            get
            {
                return (TickMarkOrientation)GetValue(MajorTickMarkOrientationProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkOrientationProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkOrientation dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkOrientationProperty =
            DependencyProperty.Register("MajorTickMarkOrientation", typeof(TickMarkOrientation), typeof(Range), new PropertyMetadata(TickMarkOrientation.Normal, OnPropertyChanged));
        #endregion MajorTickMarkOrientation

        #region MajorTickMarkMappingMode
        /// <summary>
        /// Gets or sets the mapping mode for major tick marks.
        /// </summary>
        /// <value>The mapping mode for major tick marks.</value>
        public RangeMappingMode MajorTickMarkMappingMode
        {
            get
            {
                return (RangeMappingMode)GetValue(MajorTickMarkMappingModeProperty);
            }

            set
            {
                this.SetValue(MajorTickMarkMappingModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MajorTickMarkMappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty MajorTickMarkMappingModeProperty =
            DependencyProperty.Register("MajorTickMarkMappingMode", typeof(RangeMappingMode), typeof(Range), new PropertyMetadata(RangeMappingMode.Absolute, OnPropertyChanged));
        #endregion MajorTickMarkMappingMode

        #region MinorTickMarkTemplate
        /// <summary>
        /// Gets or sets the template that is used to draw a minor tick mark.
        /// </summary>
        /// <value>The template that is used to draw a minor tick mark.</value>
        public ControlTemplate MinorTickMarkTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(MinorTickMarkTemplateProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkTemplateProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkTemplateProperty =
            DependencyProperty.Register("MinorTickMarkTemplate", typeof(ControlTemplate), typeof(Range), null);
        #endregion MinorTickMarkTemplate

        #region MinorTickMarkOffset
        /// <summary>
        /// Gets or sets the offset of the minor tick marks.
        /// </summary>
        /// <value>The offset of the minor tick marks.</value>
        public double MinorTickMarkOffset
        {
            get
            {
                return (double)GetValue(MinorTickMarkOffsetProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkOffsetProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkOffsetProperty =
            DependencyProperty.Register("MinorTickMarkOffset", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion MinorTickMarkOffset

        #region MinorTickMarkStep
        /// <summary>
        /// Gets or sets the step of the minor tick marks.
        /// </summary>
        /// <value>The step of the minor tick marks.</value>
        public double MinorTickMarkStep
        {
            get
            {
                return (double)GetValue(MinorTickMarkStepProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkStepProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkStep dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkStepProperty =
            DependencyProperty.Register("MinorTickMarkStep", typeof(double), typeof(Range), new PropertyMetadata(double.NaN, OnPropertyChanged));
        #endregion MinorTickMarkStep

        #region MinorTickMarkSize
        /// <summary>
        /// Gets or sets the size of the minor tick marks.
        /// </summary>
        /// <value>The size of the minor tick marks.</value>
        public double MinorTickMarkSize
        {
            get
            {
                return (double)GetValue(MinorTickMarkSizeProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkSizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkSize dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkSizeProperty =
            DependencyProperty.Register("MinorTickMarkSize", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion MinorTickMarkSize

        #region MinorTickMarkVisibility

        /// <summary>
        /// Gets or sets the visibility of the minor tick marks.
        /// </summary>
        /// <value>The visibility of the minor tick marks.</value>
        public Visibility MinorTickMarkVisibility
        {
            get
            {
                return (Visibility)GetValue(MinorTickMarkVisibilityProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkVisibilityProperty =
            DependencyProperty.Register("MinorTickMarkVisibility", typeof(Visibility), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion MinorTickMarkVisibility

        #region MinorTickMarkPosition
        /// <summary>
        /// Gets or sets the position of the minor tick marks.
        /// </summary>
        /// <value>The position of the minor tick marks.</value>
        public RangePosition MinorTickMarkPosition
        {
            get
            {
                return (RangePosition)GetValue(MinorTickMarkPositionProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkPositionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkPositionProperty =
            DependencyProperty.Register("MinorTickMarkPosition", typeof(RangePosition), typeof(Range), new PropertyMetadata(RangePosition.Middle, OnPropertyChanged));
        #endregion MinorTickMarkPosition

        #region MinorTickMarkStretch
        /// <summary>
        /// Gets or sets the stretch of the minor tick marks.
        /// </summary>
        /// <value>The stretch of the minor tick marks.</value>
        public TickMarkStretch MinorTickMarkStretch
        {
            get
            {
                return (TickMarkStretch)GetValue(MinorTickMarkStretchProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkStretchProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkStretch dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkStretchProperty =
            DependencyProperty.Register("MinorTickMarkStretch", typeof(TickMarkStretch), typeof(Range), new PropertyMetadata(TickMarkStretch.Uniform, OnPropertyChanged));
        #endregion MinorTickMarkStretch

        #region MinorTickMarkOrientation
        /// <summary>
        /// Gets or sets the orientation of the minor tick marks.
        /// </summary>
        /// <value>The orientation of the minor tick marks.</value>
        public TickMarkOrientation MinorTickMarkOrientation
        {
            get
            {
                return (TickMarkOrientation)GetValue(MinorTickMarkOrientationProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkOrientationProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkOrientation dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkOrientationProperty =
            DependencyProperty.Register("MinorTickMarkOrientation", typeof(TickMarkOrientation), typeof(Range), new PropertyMetadata(TickMarkOrientation.Normal, OnPropertyChanged));
        #endregion MinorTickMarkOrientation

        #region MinorTickMarkMappingMode
        /// <summary>
        /// Gets or sets the mapping mode for the minor tick marks.
        /// </summary>
        /// <value>The mapping mode for the minor tick marks.</value>
        public RangeMappingMode MinorTickMarkMappingMode
        {
            get
            {
                return (RangeMappingMode)this.GetValue(MinorTickMarkMappingModeProperty);
            }

            set
            {
                this.SetValue(MinorTickMarkMappingModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MinorTickMarkMappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty MinorTickMarkMappingModeProperty =
            DependencyProperty.Register("MinorTickMarkMappingMode", typeof(RangeMappingMode), typeof(Range), new PropertyMetadata(RangeMappingMode.Absolute, OnPropertyChanged));
        #endregion MinorTickMarkMappingMode

        #region CustomAnnotations
        public AnnotationCollection CustomAnnotations
        {
            get { return this.customAnnotations; }
        }
        #endregion CustomAnnotations

        #region Annotations

        /// <summary>
        /// Gets or sets the template that is used to draw an annotation.
        /// </summary>
        /// <value>The template that is used to draw an annotation.</value>
        public ControlTemplate AnnotationTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(AnnotationTemplateProperty);
            }

            set
            {
                this.SetValue(AnnotationTemplateProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationTemplateProperty =
            DependencyProperty.Register("AnnotationTemplate", typeof(ControlTemplate), typeof(Range), null);

        /// <summary>
        /// Gets or sets the style of the annotation text.
        /// </summary>
        /// <value>The style of the annotation text.</value>
        public Style AnnotationTextStyle
        {
            get
            {
                return (Style)GetValue(AnnotationTextStyleProperty);
            }

            set
            {
                this.SetValue(AnnotationTextStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationTextStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationTextStyleProperty =
            DependencyProperty.Register("AnnotationTextStyle", typeof(Style), typeof(Range), new PropertyMetadata(OnPropertyChanged));

        /// <summary>
        /// Gets or sets the offset of the annotations.
        /// </summary>
        /// <value>The offsetof the annotations.</value>
        public double AnnotationOffset
        {
            get
            {
                return (double)GetValue(AnnotationOffsetProperty);
            }

            set
            {
                this.SetValue(AnnotationOffsetProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationOffsetProperty =
            DependencyProperty.Register("AnnotationOffset", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));

        /// <summary>
        /// Gets or sets the visibility of the annotations.
        /// </summary>
        /// <value>The visibility of the annotations.</value>
        public Visibility AnnotationVisibility
        {
            get
            {
                return (Visibility)GetValue(AnnotationVisibilityProperty);
            }

            set
            {
                this.SetValue(AnnotationVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationVisibilityProperty =
            DependencyProperty.Register("AnnotationVisibility", typeof(Visibility), typeof(Range), new PropertyMetadata(OnPropertyChanged));


        /// <summary>
        /// Gets or sets the step of the annotations.
        /// </summary>
        /// <value>The step of the annotations.</value>
        public double AnnotationStep
        {
            get
            {
                return (double)GetValue(AnnotationStepProperty);
            }

            set
            {
                this.SetValue(AnnotationStepProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationStep dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationStepProperty =
            DependencyProperty.Register("AnnotationStep", typeof(double), typeof(Range), new PropertyMetadata(double.NaN, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the placement of the annotations.
        /// </summary>
        /// <value>The placement of the annotations.</value>
        public AnnotationPlacement AnnotationPlacement
        {
            get
            {
                return (AnnotationPlacement)GetValue(AnnotationPlacementProperty);
            }

            set
            {
                this.SetValue(AnnotationPlacementProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationPlacement dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationPlacementProperty =
            DependencyProperty.Register("AnnotationPlacement", typeof(AnnotationPlacement), typeof(Range), new PropertyMetadata(AnnotationPlacement.AtMajorTickMarks, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the orientation of the annotations.
        /// </summary>
        /// <value>The orientation of the annotations.</value>
        public AnnotationOrientation AnnotationOrientation
        {
            get
            {
                return (AnnotationOrientation)GetValue(AnnotationOrientationProperty);
            }

            set
            {
                this.SetValue(AnnotationOrientationProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationOrientation dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationOrientationProperty =
            DependencyProperty.Register("AnnotationOrientation", typeof(AnnotationOrientation), typeof(Range), new PropertyMetadata(AnnotationOrientation.Horizontal, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the position of the annotations.
        /// </summary>
        /// <value>The position of the annotations.</value>
        public RangePosition AnnotationPosition
        {
            get
            {
                return (RangePosition)GetValue(AnnotationPositionProperty);
            }

            set
            {
                this.SetValue(AnnotationPositionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationPositionProperty =
            DependencyProperty.Register("AnnotationPosition", typeof(RangePosition), typeof(Range), new PropertyMetadata(RangePosition.Middle, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the mapping mode of the annotations.
        /// </summary>
        /// <value>The mapping mode of the annotations.</value>
        public RangeMappingMode AnnotationMappingMode
        {
            get
            {
                return (RangeMappingMode)GetValue(AnnotationMappingModeProperty);
            }

            set
            {
                this.SetValue(AnnotationMappingModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationMappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationMappingModeProperty =
            DependencyProperty.Register("AnnotationMappingMode", typeof(RangeMappingMode), typeof(Range), new PropertyMetadata(RangeMappingMode.Absolute, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the format string used to format annotation text. Any standard format string supported by String.Format is valid.
        /// </summary>
        /// <value>The annotation format string.</value>
        public string AnnotationFormatString
        {
            get
            {
                return (string)GetValue(AnnotationFormatStringProperty);
            }

            set
            {
                this.SetValue(AnnotationFormatStringProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AnnotationFormatString dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationFormatStringProperty =
            DependencyProperty.Register("AnnotationFormatString", typeof(string), typeof(Range), new PropertyMetadata("N0", OnAnnotationFormatStringChanged));

        /// <summary>
        /// Called when [annotation format string changed].
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnAnnotationFormatStringChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range target = (Range)o;
            target.OnAnnotationFormatStringChanged((string)e.OldValue, (string)e.NewValue);
            
            // Format changes also redraw, like any other drawing property.
            OnPropertyChanged(o, e);
        }

        /// <summary>
        /// Called when [annotation format string changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnAnnotationFormatStringChanged(string oldValue, string newValue)
        {
            
        }

        #endregion Annotations

        #region ColorStops

        /// <summary>
        /// The collection of ColorStop elements used to specify transitions from one color to another.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get
            {
                return (ColorStopCollection)this.GetValue(ColorStopsProperty);
            }

            set
            {
                this.SetValue(ColorStopsProperty, value);

            }
        }

        /// <summary>
        /// ColorStops DependentyProperty.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty =
            DependencyProperty.Register(
                "ColorStops",
                typeof(ColorStopCollection),
                typeof(Range),
                new PropertyMetadata(OnColorStopsChanged));

        /// <summary>
        /// Called when [color stops changed].
        /// </summary>
        /// <param name="o">DependencyObject</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range target = (Range)o;

            target.OnColorStopsChanged(
                (ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue);
        }

        /// <summary>
        /// Called when [color stops changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            if (oldValue != null)
            {
                // Unhooking the old collection stops edits to it from redrawing this range.
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(ColorStops_CollectionChanged);
            }

            if (newValue != null)
            {
                // A new collection takes the current effective palette, so its colours match the
                // range before the first draw.
                newValue.Palette = this.EffectivePalette;
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(ColorStops_CollectionChanged);
                // Nothing is drawn for a null collection, such as Range_Loaded leaves for a moment.
                this.Draw();
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the ColorStops control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ColorStops_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Draw();
        }

        #endregion ColorStops

        #region StripOffset
        /// <summary>
        /// Gets or sets the offset of the strip.
        /// </summary>
        /// <value>The offset of the strip.</value>
        public double StripOffset
        {
            get
            {
                return (double)GetValue(StripOffsetProperty);
            }

            set
            {
                this.SetValue(StripOffsetProperty, value);
            }
        }

        /// <summary>
        /// Identifies the StripOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty StripOffsetProperty =
            DependencyProperty.Register("StripOffset", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion StripOffset

        #region StripStartSize
        /// <summary>
        /// Gets or sets the size of the strip at the start.
        /// </summary>
        /// <value>The size of the strip at the start.</value>
        public double StripStartSize
        {
            get
            {
                return (double)GetValue(StripStartSizeProperty);
            }

            set
            {
                this.SetValue(StripStartSizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the StripStartSize dependency property.
        /// </summary>
        public static readonly DependencyProperty StripStartSizeProperty =
            DependencyProperty.Register("StripStartSize", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion StripStartSize

        #region StripEndSize
        /// <summary>
        /// Gets or sets the size of the strip at the end.
        /// </summary>
        /// <value>The size of the strip at the end.</value>
        public double StripEndSize
        {
            get
            {
                return (double)GetValue(StripEndSizeProperty);
            }

            set
            {
                this.SetValue(StripEndSizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the StripEndSize dependency property.
        /// </summary>
        public static readonly DependencyProperty StripEndSizeProperty =
            DependencyProperty.Register("StripEndSize", typeof(double), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion StripEndSize

        #region StripPosition
        /// <summary>
        /// Gets or sets the position of the strip.
        /// </summary>
        /// <value>The position of the strip.</value>
        public RangePosition StripPosition
        {
            get
            {
                return (RangePosition)GetValue(StripPositionProperty);
            }

            set
            {
                this.SetValue(StripPositionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the StripPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty StripPositionProperty =
            DependencyProperty.Register("StripPosition", typeof(RangePosition), typeof(Range), new PropertyMetadata(RangePosition.Middle, OnPropertyChanged));
        #endregion StripPosition

        #region StripVisibility
        /// <summary>
        /// Gets or sets the visibility of the strip.
        /// </summary>
        /// <value>The visibility of the strip.</value>
        public Visibility StripVisibility
        {
            get
            {
                return (Visibility)GetValue(StripVisibilityProperty);
            }

            set
            {
                this.SetValue(StripVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Identifies the StripVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty StripVisibilityProperty =
            DependencyProperty.Register("StripVisibility", typeof(Visibility), typeof(Range), new PropertyMetadata(OnPropertyChanged));
        #endregion StripVisibility

        #region StripMappingMode
        /// <summary>
        /// Gets or sets the mapping mode of the strip.
        /// </summary>
        /// <value>The mapping mode of the strip.</value>
        public RangeMappingMode StripMappingMode
        {
            get
            {
                return (RangeMappingMode)GetValue(StripMappingModeProperty);
            }

            set
            {
                this.SetValue(StripMappingModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the StripMappingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty StripMappingModeProperty =
            DependencyProperty.Register("StripMappingMode", typeof(RangeMappingMode), typeof(Range), new PropertyMetadata(RangeMappingMode.Absolute, OnPropertyChanged));
        #endregion StripMappingMode

        /// <summary>
        /// Draws this instance.
        /// </summary>
        internal virtual void Draw()
        {
        }      

        #region calculations
        /// <summary>
        /// Calculates the default step.
        /// </summary>
        /// <param name="nSteps">The n steps.</param>
        /// <returns></returns>
        internal double CalculateDefaultStep(int nSteps)
        {
            // The divisors cycle 2, 2.5, 2 so candidate steps run 10, 5, 2, 1, 0.5, 0.25... wait,
            // from a power of ten P they run P, P/2, P/5, P/10, P/20, P/50, P/100, giving the
            // familiar 1-2-5 series of "nice" step sizes.
            double[] mults = new double[] { 2.0, 2.5, 2.0 };

            // ScaleContext must be set before this is called; the step comes from the scale's
            // Minimum and Maximum, not from this range's own limits.
            Scale scale = this.ScaleContext.Scale;

            // get smallest and largest values for range
            double smallVal = scale.Minimum;
            double largeVal = scale.Maximum;
            double range = largeVal - smallVal;

            // check for zero range
            if (range == 0)
            {
                // A zero span would make Log10 return negative infinity, so zero is returned as
                // "no step"; CalculateValueRange treats a zero step as no values.
                return 0;
            }

            // round up to nearest power of 10
            range = Math.Pow(10, Math.Ceiling(Math.Log10(range)));

            int iMult = 0;

            // Terminates only while the scale span is positive and finite; a negative span
            // (Maximum below Minimum) makes Log10 return NaN, so nTotal never reaches nSteps and
            // the loop does not end.
            while (true)
            {
                // Multiples of the candidate step at or below each end of the scale; counting the
                // whole steps between them tells how many ticks this step would produce.
                double lowMult = Math.Floor(smallVal / range) * range;
                double highMult = Math.Floor(largeVal / range) * range;

                int nTotal = 0;

                // The lower end counts as a tick only when Minimum sits on a multiple of the step,
                // within a tolerance of one thousandth of a step, so tiny floating point error
                // does not drop it.
                if ((smallVal - lowMult) / range < 0.001)
                {
                    nTotal++;
                }
                nTotal += (int)((highMult - lowMult) / range);

                // Accept the first (largest) step that yields at least nSteps ticks. Example: 0 to
                // 73 with nSteps 5: step 100 gives 1, 50 gives 2, 20 gives 4, 10 gives 8, so 10 is
                // returned.
                if (nTotal >= nSteps)
                {
                    break;
                }

                range /= mults[iMult % 3];
                iMult++;
            }
            return range;
        }

        /// <summary>
        /// Calculates the value range.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns></returns>
        internal double[] CalculateValueRange(double step)
        {
            return CalculateValueRange(step, 0);
        }

        /// <summary>
        /// Calculates the value range.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="start">The start.</param>
        /// <returns></returns>
        internal double[] CalculateValueRange(double step, double start)
        {
            return CalculateValueRange(step, start, false);
        }

        /// <summary>
        /// Calculates the value range.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="start">The start.</param>
        /// <param name="minorLog">if set to <c>true</c> [minor log].</param>
        /// <returns></returns>
        internal double[] CalculateValueRange(double step, double start, bool minorLog)
        {
            // An empty array means no ticks or annotations; a zero step would otherwise divide by
            // zero below.
            if (step == 0 || start > this.Maximum)
            {
                return new double[] { };
            }

            double lowMult = Minimum;
            // When Minimum is not a whole multiple of the step, lowMult is moved to the first
            // multiple of the step at or above Minimum, so the first value never falls below the
            // range.
            double ratio = Minimum / step;

            if (ratio != Math.Floor(ratio))
            {
                if (lowMult > 0)
                {
                    // For a positive Minimum, add one step (rounded down to three decimals) before
                    // subtracting the remainder. Example: Minimum 3, step 2 gives 5 minus 1, so
                    // the first value is 4.
                    lowMult = Math.Floor(lowMult * 1000 + step * 1000) / 1000; 
                }

                // For a negative Minimum, % keeps the sign of Minimum, so subtracting it moves the
                // value up. Example: Minimum -3, step 2 gives -3 minus -1, so the first value is
                // -2.
                lowMult = lowMult - (Minimum % step);
                
            }

            double highMult = Maximum;
            ratio = Maximum / step;
            if (ratio != Math.Floor(ratio))
            {
                // Round Maximum down to the last multiple of the step at or below it. Example:
                // Maximum 73, step 10 gives 70.
                highMult = highMult - (Maximum % step);
            }

            int steps;
            // For steps below one, both ends are scaled by the reciprocal before subtracting, to
            // limit the error a small fractional divisor adds. Example: 0 to 1 with step 0.25
            // gives (4 - 0) + 1 = 5 values.
            if (step < 1)
            {
                // The +1 counts both end values; the (int) cast truncates, so a result just under
                // a whole number loses one value.
                steps = (int)((highMult * (1 / step)) - (lowMult * (1 / step))) + 1;
            }
            else
            {
                steps = (int)((highMult - lowMult) / step) + 1;
            }

            double[] values = new double[steps];
            // ScaleContext must be set here too, or this line throws. Unlike the step calculation,
            // the value limits above come from this range's Minimum and Maximum, which fall back
            // to the scale's.
            Scale scale = this.ScaleContext.Scale;

            // make sure low mult is not like 4.9999999999999999.
            if (Math.Abs(Math.Round(lowMult) - lowMult) < lowMult / 100)
            {
                lowMult = Math.Round(lowMult);
            }

            // On a logarithmic scale, the linear array sized above is discarded and values grow by
            // a factor of LogBase instead of by the step.
            if (scale.IsLogarithmic)
            {
                double logBase = scale.LogBase;
                // log scale, we must skip values
                double i = Math.Max(1, lowMult);
                List<double> ticks = new List<double>();
                for (; i <= Maximum; )
                {
                    ticks.Add(i);
                    if (minorLog)
                    {
                        // Minor ticks fall at i times 1, 2, ... up to floor(LogBase)-1. Example:
                        // base 10 from i = 1 gives 2, 3, ... 9, then 10 is the next major value.
                        double minor = 1 / logBase;

                        for (int j = 1; j < (int)Math.Floor(logBase); j++)
                        {
                            double minorTick = i * logBase * (minor * j);
                            // Minor ticks past Maximum are skipped, but the outer loop still stops
                            // on the next major value.
                            if (minorTick <= Maximum)
                            {
                                ticks.Add(minorTick);
                            }
                        }
                    }
                    // Requires LogBase above 1; with a base of 1 or less, i never grows past
                    // Maximum and the loop does not end.
                    i *= logBase;
                }

                values = ticks.ToArray();
            }
            else
            {
                // Values are lowMult plus whole steps, so every value is a multiple of the step
                // when lowMult is one.
                for (int i = 0; i < steps; i++)
                {
                    values[i] = lowMult + (i * step);
                }
            }

            return values;
        }
        #endregion calculations

        #region template part overriding
        
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The effective palette is worked out only on the first template application; later
            // changes arrive through OnPaletteChanged.
            if (!this.onApplyTemplateRunOnce)
            {
                this.onApplyTemplateRunOnce = true;

                Palette.UpdateEffectivePalette(this);
            }

            base.OnApplyTemplate();
            this.templateApplied = true;
        }

        /// <summary>
        /// Called when a property that affects drawing changes.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Range target = d as Range;
            if (target != null)
            {
                target.Draw();
            }
        }
        #endregion template part overriding

        #region event handlers
        /// <summary>
        /// Handles the CollectionChanged event of the Annotations control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void customAnnotations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Annotation anno in e.OldItems)
                {
                    anno.PropertyChanged -= new PropertyChangedEventHandler(this.annotation_PropertyChanged);
                }
            }

            if (e.NewItems != null)
            {
                foreach (Annotation anno in e.NewItems)
                {
                    anno.PropertyChanged += new PropertyChangedEventHandler(this.annotation_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the annotation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void annotation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                case "Text":
                case "TextStyle":
                    // Annotation edits lead to a redraw only with custom placement; other
                    // placements ignore the custom annotations list.
                    if (this.AnnotationPlacement == Gauges.AnnotationPlacement.Custom)
                    {
                        this.Draw();
                    }
                    break;
            }
        }
        #endregion event handlers

        #region Palette

        /// <summary>
        /// Identifies the <see cref="EffectivePalette"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register(
                "EffectivePalette",
                typeof(Palette),
                typeof(Range),
                new PropertyMetadata(OnEffectivePaletteChanged));

        /// <summary>
        /// Gets or sets the effective <see cref="Palette"/> to use for default visual styling.
        /// </summary>
        public Palette EffectivePalette
        {
            get
            {
                return (Palette)GetValue(EffectivePaletteProperty);
            }

            set
            {
                SetValue(EffectivePaletteProperty, value);
            }
        }

        /// <summary>
        /// Called when <see cref="EffectivePalette"/> changes.
        /// </summary>
        /// <param name="o">The object on which the change occurred.</param>
        /// <param name="e">Event data for the change event.</param>
        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range target = (Range)o;
            target.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Called when <see cref="EffectivePalette"/> changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            if (this.ColorStops != null)
            {
                // Keeps the colour stops in step with the palette so their colours can follow it.
                this.ColorStops.Palette = newValue;
            }

            this.Draw();
        }

        /// <summary>
        /// Identifies the <see cref="Palette"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register(
                "Palette",
                typeof(Palette),
                typeof(Range),
                new PropertyMetadata(OnPaletteChanged));

        /// <summary>
        /// Gets or sets the <see cref="Palette"/> for default visual styling.
        /// </summary>
        public Palette Palette
        {
            get
            {
                return (Palette)GetValue(PaletteProperty);
            }

            set
            {
                SetValue(PaletteProperty, value);
            }
        }

        /// <summary>
        /// Called when <see cref="Palette"/> changes.
        /// </summary>
        /// <param name="o">The object on which the change occurred.</param>
        /// <param name="e">Event data for the change event.</param>
        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Range target = (Range)o;
            target.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Called when <see cref="Palette"/> changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        private void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            // Palette is the user setting; EffectivePalette is what drawing reads, and it is
            // worked out again here whenever Palette changes.
            ComponentArt.Silverlight.DataVisualization.Palette.UpdateEffectivePalette(this);
        }
        #endregion Palette
    }
    #endregion
}
