using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    /// <summary>
    /// Defines the "visual aspect" of axis coordinates. An AxisCoordinates instance does not inherit from UIElement.  The "Visual" property references a System.Windows.Controls.Panel instance.
    /// </summary>
    [System.Windows.Markup.ContentPropertyAttribute("Coordinates")]
    public class AxisCoordinates : AxisChartAreaMember {
        private StackPanel localStackPanel;
        private bool holdVisualBuild;

        /// <summary>
        /// Initializes a new instance of the AxisCoordinates class.
        /// </summary>
        public AxisCoordinates() {
            this.localStackPanel = new System.Windows.Controls.StackPanel();
        }

        /// <summary>
        /// Gets or sets the collection of coordinates associated with this AxisCoordinates. If the value of this property is null, then coordinates will
        /// be provided by the associated axis in auto-mode.
        /// </summary>
        public Coordinates Coordinates {
            get { return (Coordinates)GetValue(CoordinatesProperty); }
            set { SetValue(CoordinatesProperty, value); }
        }

        /// <summary>
        /// Identifies the Coordinates dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CoordinatesProperty =
                DependencyProperty.Register("Coordinates", typeof(Coordinates), typeof(AxisCoordinates), new PropertyMetadata(OnCoordinatesChanged));

        private static void OnCoordinatesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates axisCoords = (AxisCoordinates)o;
            axisCoords.BuildVisual();
        }

        /// <summary>
        /// Gets or sets the DataTemplate that is used to populate chart coordinates. The Content property of the template must be set to a TextBlock, Image or Path (or other System.Windows.UIElement that the coordinates logic knows how to resize). 
        /// </summary>
        public DataTemplate Template {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the Template dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(DataTemplate), typeof(AxisCoordinates), new PropertyMetadata(OnTemplateChanged));

        private static void OnTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets a formatting string that is used to generate text display for the associated coordinates dataset. The format of
        /// the string is specified by using apis found in the .NET Framework class library base classes.
        /// </summary>
        public string FormattingString {
            get { return (string)GetValue(FormattingStringProperty); }
            set { SetValue(FormattingStringProperty, value); }
        }

        /// <summary>
        /// Identifies the FormattingString dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FormattingStringProperty =
            DependencyProperty.Register("FormattingString", typeof(string), typeof(AxisCoordinates), new PropertyMetadata("g", OnFormattingStringChanged));

        private static void OnFormattingStringChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }







        /// <summary>
        /// Gets or sets a size scale factor to be applied to the text of the associated coordinates collection.
        /// </summary>
        public double Scale {
            // Scale is registered with a default of 1, so an unset value leaves label text at its
            // normal size; any change rebuilds the visual.
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>
        /// Identifies the Scale dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(AxisCoordinates), new PropertyMetadata((double)1, OnScaleChanged));

        private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets the font family of the axis coordinates. The default value is Tahoma.
        /// </summary>
        public FontFamily FontFamily {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Identifies the FontFamily dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(AxisCoordinates), new PropertyMetadata(new FontFamily("Tahoma"), OnFontFamilyChanged));

        private static void OnFontFamilyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets the font size of text in this axis coordinate set. The default value is 11.
        /// </summary>
        public double FontSize {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the FontSize dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(AxisCoordinates), new PropertyMetadata((double)11, OnFontSizeChanged));

        private static void OnFontSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets the normal, italic, or oblique system-defined FontStyle value for the text of this axis coordinate set.
        /// </summary>
        public FontStyle FontStyle {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the FontStyle dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(AxisCoordinates), new PropertyMetadata(FontStyles.Normal, OnFontStyleChanged));

        private static void OnFontStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets the FontWeight (such as normal, bold or semibold) that is applied to the text of this axis coordinate set.
        /// </summary>
        public FontWeight FontWeight {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        /// <summary>
        /// Identifies the FontWeight dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(AxisCoordinates), new PropertyMetadata(FontWeights.Normal, OnFontWeightChanged));

        private static void OnFontWeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets a System.Windows.Media.Brush used to render the text of this axis coordinate set.
        /// </summary>
        public Brush FontBrush {
            get { return (Brush)GetValue(FontBrushProperty); }
            set { SetValue(FontBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the FontBrush dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FontBrushProperty =
            DependencyProperty.Register("FontBrush", typeof(Brush), typeof(AxisCoordinates), new PropertyMetadata(OnFontBrushChanged));

        private static void OnFontBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;

            p.BuildVisual();
        }

        /// <summary>
        /// A value converter. This converter is only used with the default labeling mode, not with cell-label mode.
        /// </summary>
        public IValueConverter LabelValueConverter {
            get { return (IValueConverter)GetValue(LabelValueConverterProperty); }
            set { SetValue(LabelValueConverterProperty, value); }
        }

        /// <summary>
        /// Identifies the LabelValueConverter dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelValueConverterProperty =
            DependencyProperty.Register("LabelValueConverter", typeof(IValueConverter), typeof(AxisCoordinates), new PropertyMetadata(OnLabelValueConverterChanged));

        private static void OnLabelValueConverterChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
            p.BuildVisual();
        }

        /// <summary>
        /// The brush is picked in order: a FontBrush set explicitly on this object, then the chart
        /// appearance's annotation brush, then a fixed translucent black. Each call to the fallback
        /// creates a new brush.
        /// </summary>
        internal Brush ActualFontBrush {
            get {
                if (Utils.IsSet(AxisCoordinates.FontBrushProperty, this)) {
                    return this.FontBrush;
                }
                if (Axis != null && Axis.Chart != null && Axis.Chart.Appearance != null) {
                    return this.Axis.Chart.Appearance.AxisAnnotationFontBrush;
                }
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xC4, 0, 0, 0));
            }


        }

        /// <summary>
        /// Gets or sets the Angle.
        /// </summary>
        public double Angle {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        /// <summary>
        /// Identifies the Angle dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(AxisCoordinates), new PropertyMetadata(OnAngleChanged));

        private static void OnAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
            p.BuildVisual();
        }

        /// <summary>
        /// Gets or sets the LabelGap.
        /// </summary>
        public double LabelGap {
            // No handler runs when LabelGap changes, so a new value only takes effect at the next
            // rebuild started by something else.
            get { return (double)GetValue(LabelGapProperty); }
            set { SetValue(LabelGapProperty, value); }
        }

        /// <summary>
        /// Identifies the LabelGap dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelGapProperty =
            DependencyProperty.Register("LabelGap", typeof(double), typeof(AxisCoordinates), new PropertyMetadata((double)5, OnLabelGapChanged));

        private static void OnLabelGapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
        }

        /// <summary>
        /// Gets or sets the LabelMargin.
        /// </summary>
        public double LabelMargin {
            get { return (double)GetValue(LabelMarginProperty); }
            set { SetValue(LabelMarginProperty, value); }
        }

        /// <summary>
        /// Identifies the LabelMargin dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelMarginProperty =
            DependencyProperty.Register("LabelMargin", typeof(double), typeof(AxisCoordinates), new PropertyMetadata((double)2, OnLabelMarginChanged));

        private static void OnLabelMarginChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
        }

        /// <summary>
        /// Gets or sets the MaximumAnnotationLevel.
        /// </summary>
        public int MaximumAnnotationLevel {
            get { return (int)GetValue(MaximumAnnotationLevelProperty); }
            set { SetValue(MaximumAnnotationLevelProperty, value); }
        }

        /// <summary>
        /// Identifies the MaximumAnnotationLevel dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MaximumAnnotationLevelProperty =
            DependencyProperty.Register("MaximumAnnotationLevel", typeof(int), typeof(AxisCoordinates), new PropertyMetadata(int.MaxValue, OnMaximumAnnotationLevelChanged));

        private static void OnMaximumAnnotationLevelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
        }

        /// <summary>
        /// Gets or sets the MinimumAnnotationLevel.
        /// </summary>
        public int MinimumAnnotationLevel {
            get { return (int)GetValue(MinimumAnnotationLevelProperty); }
            set { SetValue(MinimumAnnotationLevelProperty, value); }
        }

        /// <summary>
        /// Identifies the MinimumAnnotationLevel dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MinimumAnnotationLevelProperty =
            DependencyProperty.Register("MinimumAnnotationLevel", typeof(int), typeof(AxisCoordinates), new PropertyMetadata(1, OnMinimumAnnotationLevelChanged));

        private static void OnMinimumAnnotationLevelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
        }

        /// <summary>
        /// Gets or sets the UseSeriesColor.
        /// </summary>
        public bool UseSeriesColor {
            get { return (bool)GetValue(UseSeriesColorProperty); }
            set { SetValue(UseSeriesColorProperty, value); }
        }

        /// <summary>
        /// Identifies the UseSeriesColor dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty UseSeriesColorProperty =
            DependencyProperty.Register("UseSeriesColor", typeof(bool), typeof(AxisCoordinates), new PropertyMetadata(OnUseSeriesColorChanged));

        private static void OnUseSeriesColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            AxisCoordinates p = (AxisCoordinates)o;
        }

        private bool visible = true;

        /// <summary>
        /// Gets or sets a value indicating whether the axis and/or coordinates should be visible. If set to false, the coordinates won't be displayed, and the axis won't be participating in data mapping.
        /// </summary>
        public bool Visible {
            // The setter does nothing when the value is unchanged, which keeps the chart from
            // being invalidated over and over.
            get { return this.visible; }
            set {
                if (this.visible != value) {
                    this.visible = value;

                    // Visual can be null before CreateVisual runs; in that case only the field
                    // changes and the chart is still invalidated.
                    if (this.Visual != null)
                    this.Visual.Visibility = this.visible ? Visibility.Visible : Visibility.Collapsed;

                    if (Axis != null && Axis.Chart
                    != null) {
                        // Series and chart have to be recomputed because a hidden axis drops out
                        // of data mapping as well as out of display.
                        Axis.Chart.InvalidateSeriesAndChartVisual("AxisCoordinates.Visible changed");

                    }
                }
            }
        }

        internal void Dump(string title) {
        }

        internal AxisAnnotation ActualAxisAnnotation {
            get;
            private set;
        }

        /// <summary>
        /// Whenever AxisCoordinates run the build-visual logic, they will first call the adjust/userLabelValueRange 
        /// logic.  This logic, if using explicit coordinates, MUST adjust the annotation range because it's not 
        /// clear whether the axis coordinates object is getting loaded before or after axis (at the time of non-usage 
        /// of series, there is no way to know axis coordinates is active), so to guarantee the correct result, 
        /// we are going to hand this logic to the axis coordinates instead.
        /// </summary>
        internal bool AdjustYAxisRangeUsingAnnotationValues() {
            // In scrolling mode the mapping range is left untouched and the method reports success
            // without reading any coordinates.
            if (Axis.InScrollingMode) {
                return true;
            }
            AxisCoordinatesMapping m = null;
            if (Axis != null && Axis.AxisMapping != null) {
                m = Axis.AxisMapping;
                // The mapping is adjusted by its reference value first, so that a non-empty label
                // set can then override the computed min and max.
                m.AdjustRangeWithReferenceValue();
                Coordinates c = this.Coordinates;
                // When no explicit coordinates are set, the labels of the annotation picked in the
                // last build are used to derive the range.
                if (c == null && ActualAxisAnnotation != null) {
                    c = ActualAxisAnnotation.ActualLabelCoordinates;
                }
                if (c != null) {
                    // The coordinates are bound to this axis before their values are taken,
                    // because the values depend on the axis.
                    c.Axis = this.Axis;
                    Collection<Coordinate> vals = c.GetCoordinateValues();
                    // An empty set leaves the computed range alone but still returns true.
                    // Otherwise the first and last labels become min and max; for labels 0, 25,
                    // 50, 75, 100 the range is 0 to 100.
                    if (vals.Count > 0) {
                        m.ComputedMaxValue = vals[vals.Count - 1].Value;
                        m.ComputedMinValue = vals[0].Value;
                    }
                    return true;
                }
            }
            return false;
        }

        // Not currently used, but reasonable. May be used in the future for layout discretion.
        internal bool InScrollingMode {
            get;
            set;
        }

        /// <summary>
        /// Creates a visual (Panel) that represents all the coordinates.  The context for a given 
        /// invocation of CreateVisual is an AxisContext.
        /// </summary>
        public override void CreateVisual(object context) {

            // The context is expected to be a CoordinateAxisStackPanel. Any other object gives
            // null here, and the AxisId and Position lines below then throw before the later null
            // check is reached.
            this.AxisStackPanel = context as CoordinateAxisStackPanel;
            this.localStackPanel.Children.Clear();

            if (string.IsNullOrEmpty(AxisId)) {
                AxisId = this.AxisStackPanel.DefaultAxis.Id;
            }
            if (this.AxisStackPanel.Position == AxisPosition.Top || this.AxisStackPanel.Position == AxisPosition.Bottom) {
                this.localStackPanel.Orientation = Orientation.Horizontal;
            } else { // Left or Right
                this.localStackPanel.Orientation = Orientation.Vertical;
            }

            if (this.AxisStackPanel != null) {
                this.Visual.Children.Clear();
                // CreateVisual can run many times, so the shared panel is re-parented only when it
                // is not already a child of Visual.
                if (this.localStackPanel.Parent != this.Visual) { // Only add this once as Build can be called muliple times
                    Utils.Detach(this.localStackPanel);  // We are re-using this.localStackPanel.  Detach to be safe.
                    this.Visual.Children.Add(this.localStackPanel);
                }
                BuildVisual();
            }
        }

        internal override void BuildVisual() {

            // This flag is set while UsePropertiesFromAxisIfNotDefinedHere copies values over from
            // the axis; without it each property change would start a nested rebuild.
            if (holdVisualBuild) {
                return;
            }
            // The panel is attached again here if something detached it, for example a Visual that
            // was cleared outside CreateVisual.
            if (this.localStackPanel.Parent == null) {
                this.Visual.Children.Add(this.localStackPanel);
            }
            // Until CreateVisual has supplied the axis panel, property-change rebuilds simply stop
            // here.
            if (AxisStackPanel == null) {
                return;
            }
            if (string.IsNullOrEmpty(AxisId)) {
                AxisId = AxisStackPanel.DefaultAxis.Id;
            }

            if (Axis != null) {
                Axis.Chart.Trace("AxisCoordinates.BuildVisual(): Axis(" + this.Axis.Id + ") Target length=" + this.AxisMapping.TargetLength);
            }

            this.localStackPanel.Children.Clear();

            // Axis-level defaults are copied in before labels are built, so the formatting string
            // and series colour apply to this build.
            UsePropertiesFromAxisIfNotDefinedHere();

            // Labels are chosen in this order: explicit coordinates, then a secondary Y axis
            // matching the primary axis's label count, then the axis's own annotation, and last
            // the automatic scheme search.
            if (this.Coordinates != null) {

                if (this.Coordinates.Axis == null) {
                    this.Coordinates.Axis = AxisStackPanel.DefaultAxis;
                }

                // Explicit coordinates are built without the overlap check, so this branch always
                // succeeds once the canvas is populated.
                if (this.BuildVisualFromCoordinates(this.Coordinates)) {
                    return;
                }

            } else if (this.Axis.IsSecondaryYAxis) {
                if (this.Axis.AxisMapping == null || this.Axis.AxisMapping.Dimension == null) {
                    return;
                }
                // A secondary Y axis uses the same number of evenly spaced numeric labels as the
                // primary axis, so gridlines line up across both axes.
                AxisCoordinates ac = GetPrimaryAxisCoordinates();
                if (ac != null) {
                    Coordinates labelCoords = null;
                    Coordinates coords = null;
                    int numberOfPoints = 0;
                    if (ac.ActualAxisAnnotation != null) {
                        labelCoords = ac.ActualAxisAnnotation.LabelCoordinates;
                    } else {
                        labelCoords = ac.Coordinates;
                    }
                    if (labelCoords != null) {
                        numberOfPoints = labelCoords.GetCoordinateValues().Count;
                    } else {
                        // If the primary axis has neither an annotation nor explicit coordinates,
                        // the count comes from that axis's default label coordinates.
                        numberOfPoints = ac.Axis.DefaultAxisLabelCoordinates().GetCoordinateValues().Count;
                    }

                    coords = new NumericCoordinates() { NumberOfPoints = numberOfPoints, Axis = this.Axis };
                    if (this.BuildVisualFromCoordinates(coords)) {
                        return;
                    }
                }
            }

            if (this.Axis.Annotation != null) {
                this.BuildVisualUsingScheme(Axis.Annotation);
            } else {
                this.BuildVisualFromAxisAnnotationSchemes();
            }
        }

        private AxisCoordinates GetPrimaryAxisCoordinates() {
            // Only XY charts that have a primary Y axis are searched, first in the Y axis area and
            // then in the Y2 area; the first match found wins.
            if (!(this.Axis.Chart is XYChart) || Axis.PrimaryYAxis == null) {
                return null;
            }
            AxisChartAreaMembers amembers = (Axis.Chart as XYChart).YAxisArea;
            for (int i = 0; i < amembers.Count; i++) {
                AxisCoordinates ac = amembers[i] as AxisCoordinates;
                if (ac != null && ac.Axis == Axis.PrimaryYAxis) {
                    return ac;
                }
            }
            amembers = (Axis.Chart as XYChart).Y2AxisArea;
            for (int i = 0; i < amembers.Count; i++) {
                AxisCoordinates ac = amembers[i] as AxisCoordinates;
                if (ac != null && ac.Axis == Axis.PrimaryYAxis) {
                    return ac;
                }
            }
            return null;
        }

        private void BuildVisualUsingScheme(AxisAnnotation scheme) {
            int actualMaximumAnnotationLevel = Math.Min(this.MaximumAnnotationLevel, Axis.MaximumAnnotationLevel);
            this.ActualAxisAnnotation = null;
            if (this.Axis.AxisMapping == null || this.Axis.AxisMapping.Dimension == null) {
                return;
            }

            this.localStackPanel.Children.Clear();
            // A scheme with no levels still counts as one level, at index 0.
            int numberOfLevels = (scheme.Levels == null || scheme.Levels.Count == 0) ? 1 : scheme.Levels.Count;
            // MinimumAnnotationLevel is one-based and clamped to at least 1, so a setting of 1
            // begins the loop at level index 0. A value above the level count builds nothing and
            // still marks the scheme as done.
            int minAnnotationLevel = Math.Max(1, this.MinimumAnnotationLevel); // one based
            bool done = true;
            for (int level = minAnnotationLevel - 1; level < numberOfLevels; level++) {
                scheme.Axis = Axis;
                // Overlap checking is turned on, so a level whose labels collide stops the loop
                // and the scheme is not recorded. Canvases from levels built before it stay in the
                // panel.
                if (!BuildVisualLevelFromAxisAnnotationScheme(scheme, level, true)) {
                    done = false;
                    break;
                }
            }
            if (done) {
                Axis.ActualAnnotation = scheme;
                this.ActualAxisAnnotation = scheme;
            }
        }


        private void BuildVisualFromAxisAnnotationSchemes() {
            int actualMaximumAnnotationLevel = Math.Min(this.MaximumAnnotationLevel, Axis.MaximumAnnotationLevel);
            this.ActualAxisAnnotation = null;
            if (this.Axis.AxisMapping == null || this.Axis.AxisMapping.Dimension == null) {
                return;
            }

            // Date hierarchies use their own two-level search and skip the general scheme list.
            if (this.Axis.AxisMapping.Dimension is DataDimensionTimeHierarchy) {
                BuildVisualForDateTimeHierarchy();
                return;
            }

            AxisAnnotationSchemeCollection schemes;

            // A logarithmic axis always uses the generated log scheme, even if its labels overlap,
            // because the result of the build call is not checked.
            if (this.Axis.Logarithmic ) {
                AxisAnnotationScheme logarithmicScheme = AxisAnnotationScheme.CreateLogarithmicScheme(this.Axis);

                this.BuildVisualLevelFromAxisAnnotationScheme(logarithmicScheme,0,true);

                Axis.ActualAnnotation = logarithmicScheme;
                this.ActualAxisAnnotation = logarithmicScheme;
                return;
            }

            AxisAnnotationSchemeCollection axisAnnotationList = null;
            if (!(this.Axis.AxisMapping.Dimension is DataDimensionTimeHierarchy)) {
                axisAnnotationList = this.Axis.Chart.GetAxisAnnotationList();
            }
            // The dimension returns candidate schemes, presumably in order of preference; the
            // first one whose every level fits without overlap is used.
            schemes = this.Axis.AxisMapping.Dimension.GetAnnotationList(axisAnnotationList, this.Axis, actualMaximumAnnotationLevel);

            for (int i = 0; i < schemes.Count; i++) {
                // Canvases left over from a scheme that failed are cleared before the next
                // candidate is tried.
                this.localStackPanel.Children.Clear();
                int numberOfLevels = (schemes[i].Levels == null || schemes[i].Levels.Count == 0) ? 1 : schemes[i].Levels.Count;
                bool done = true;
                AxisAnnotationScheme finalScheme = null;
                int minAnnotationLevel = Math.Max(1, this.MinimumAnnotationLevel); // one based
                for (int level = minAnnotationLevel - 1; level < numberOfLevels; level++) {
                    // Each level works on a fresh clone, so the shared scheme in the list is never
                    // changed. The clone from the last level is the one that gets recorded.
                    finalScheme = schemes[i].Clone();
                    finalScheme.Axis = Axis;
                    if (!BuildVisualLevelFromAxisAnnotationScheme(finalScheme, level, true)) {
                        done = false;
                        break;
                    }

                }
                // If no scheme fits, ActualAxisAnnotation stays null and the panel holds whatever
                // levels the last candidate managed to build.
                if (done) {
                    Axis.ActualAnnotation = finalScheme;
                    this.ActualAxisAnnotation = finalScheme;
                    return;
                }
            }
        }

        private void BuildVisualForDateTimeHierarchy() {
            int actualMaximumAnnotationLevel = Math.Min(this.MaximumAnnotationLevel, Axis.MaximumAnnotationLevel);
            this.ActualAxisAnnotation = null;

            if (this.Axis.AxisMapping == null || this.Axis.AxisMapping.Dimension == null) {
                return;
            }
            DataDimensionTimeHierarchy ddth = this.Axis.AxisMapping.Dimension as DataDimensionTimeHierarchy;
            AxisAnnotationSchemeCollection schemes;
            int minAnnotationLevel = Math.Max(1, this.MinimumAnnotationLevel); // one based
            // The hierarchy is limited to two label rows, at level indices 0 and 1; the last row
            // is requested with annotationIsDone set to true.
            int maxAnnotationLevel = 2;
            bool done = true;

            this.localStackPanel.Children.Clear();
            for (int level = minAnnotationLevel - 1; level < maxAnnotationLevel; level++) {
                bool annotationIsDone = level == maxAnnotationLevel - 1;
                schemes = (ddth).GetAnnotationList(this.Axis, level, annotationIsDone);
                AxisAnnotationScheme computedScheme = null;

                // The first candidate that fits on this level ends the search. If none fits, the
                // last one tried is kept as computedScheme, and its canvas has already been taken
                // off the panel.
                for (int i = 0; i < schemes.Count; i++) {
                    computedScheme = schemes[i].Clone();
                    computedScheme.Axis = Axis;
                    if (BuildVisualLevelFromAxisAnnotationScheme(computedScheme, 0, true)) {
                        break;
                    }
                }
                // Only the scheme found for the first level processed is recorded. Because done is
                // never cleared, the only guard is the null check on ActualAxisAnnotation.
                if (done && this.ActualAxisAnnotation == null) {
                    Axis.ActualAnnotation = computedScheme;
                    this.ActualAxisAnnotation = computedScheme;
                }
            }
        }

        private void UsePropertiesFromAxisIfNotDefinedHere() {

            this.holdVisualBuild = true;

            // The axis formatting string is copied only when it is set on the axis and not on this
            // object, so a local setting always takes precedence.
            if (!Utils.IsSet(AxisCoordinates.FormattingStringProperty, this)) {
                if (Utils.IsSet(Axis.AnnotationFormattingStringProperty, this.Axis)) {
                    this.FormattingString = Axis.AnnotationFormattingString;
                }
            }





            // The series colour is used only when exactly one simple series maps to this axis.
            // With zero or several such series the brush is left as it is.
            if (this.ActualUseSeriesColor()) {

                Collection<Series> simpleSeries = Axis.Chart.RootSeries.GetSimpleSubSeries();

                Series specificSeries = null;
                foreach (Series s in simpleSeries) {
                    if (s.ActualYAxis == Axis) {
                        if (specificSeries == null) {
                            specificSeries = s;
                        } else {
                            specificSeries = null;
                            break;
                        }
                    }
                }
                if (specificSeries != null) {
                    // This sets FontBrush locally, so later calls to ActualUseSeriesColor see it
                    // as set and return false unless UseSeriesColor itself was set explicitly.
                    FontBrush = new SolidColorBrush(specificSeries.ActualColor);
                }
            }
            this.holdVisualBuild = false;
        }

        private bool ActualUseSeriesColor() {
            // An explicit UseSeriesColor wins. Otherwise an explicit FontBrush turns the feature
            // off, and if neither is set it is on only for a secondary Y axis.
            if (Utils.IsSet(UseSeriesColorProperty, this)) {
                return this.UseSeriesColor;
            }
            if (Utils.IsSet(FontBrushProperty, this)) {
                return false;
            }
            return Axis.IsSecondaryYAxis;
        }

        private bool BuildVisualLevelFromAxisAnnotationScheme(AxisAnnotation axisAnnotation, int levelIndex, bool breakIfOverlapping) {
            // The Y range is fixed from the annotation values before labels are placed, so the
            // labels are positioned against the final range.
            if (this.AxisMapping.IsYAxis) {

                this.AdjustYAxisRangeUsingAnnotationValues();
            }

            Coordinates coordinates = axisAnnotation.ActualLabelCoordinates;
            string mergeOnEqualProperty = null;

            // The formatting string of a level is not applied to the first level of a date
            // hierarchy, because those coordinates supply their own formats.
            bool isDateTimeHierarchy = (levelIndex == 0 && coordinates is DateTimeHierarchyCoordinates);

            if (axisAnnotation.Levels != null && axisAnnotation.Levels.Count > levelIndex) {
                AxisAnnotationLevel annotationLevel = axisAnnotation.Levels[levelIndex];
                if (!isDateTimeHierarchy && !string.IsNullOrEmpty(annotationLevel.ActualFormattingString)) {
                    coordinates.FormattingString = annotationLevel.ActualFormattingString;
                }
                mergeOnEqualProperty = annotationLevel.MergeCellsOnEqualProperty;
            }

            AxisCoordinateLevel axisCoordinateLevel = new AxisCoordinateLevel() { LevelIndex = levelIndex };

            Canvas canvas = new Canvas();

            // Each new level goes on the side away from the plot area: appended for Bottom and
            // Right, inserted first for Top and Left.
            switch (this.AxisStackPanel.Position) {
                case AxisPosition.Bottom:
                    this.localStackPanel.Children.Add(canvas);
                    break;
                case AxisPosition.Top:
                    this.localStackPanel.Children.Insert(0, canvas);
                    break;
                case AxisPosition.Right:
                    this.localStackPanel.Children.Add(canvas);
                    break;
                case AxisPosition.Left:
                    this.localStackPanel.Children.Insert(0, canvas);
                    break;
            }

            bool success = axisCoordinateLevel.PopulateCanvas(canvas, this, coordinates, breakIfOverlapping, mergeOnEqualProperty);
            if (success) {
                return true;
            }
            // A failed level takes its canvas off the panel, so only levels that were built
            // successfully stay visible.
            this.localStackPanel.Children.Remove(canvas);
            return false;
        }

        private bool BuildVisualFromCoordinates(Coordinates coordinates, bool breakIfOverlapping) {
            AxisCoordinateLevel axisCoordinateLevel = new AxisCoordinateLevel();
            Canvas canvas = new Canvas();
            this.localStackPanel.Children.Add(canvas);

            bool success = axisCoordinateLevel.PopulateCanvas(canvas, this, coordinates, breakIfOverlapping, null);

            if (success) {
                // A successful build wraps the coordinates in an AxisAnnotation, so code that
                // reads ActualAnnotation works the same as for scheme-based labels.
                this.Axis.ActualAnnotation = new AxisAnnotation(Axis) {
                    LabelCoordinates = coordinates
                };
                this.ActualAxisAnnotation = this.Axis.ActualAnnotation;
                return true;
            }
            this.localStackPanel.Children.Remove(canvas);
            return false;
        }

        /// <summary>
        /// This overload does not check for overlap, so explicit or derived coordinates are always
        /// drawn.
        /// </summary>
        private bool BuildVisualFromCoordinates(Coordinates coordinates) {
            return BuildVisualFromCoordinates(coordinates, false);
        }

    }
}
