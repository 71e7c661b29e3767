namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// <para>Represents a treemap tree level.</para>
    /// </summary>
    public class TreeMapLevel : FrameworkElement
    {
        /// <summary>
        /// GroupPath Property.
        /// </summary>
        public static readonly DependencyProperty GroupPathProperty = DependencyProperty.Register(
            "GroupPath",
            typeof(string),
            typeof(TreeMapLevel),
            new PropertyMetadata(new PropertyChangedCallback(OnGroupPathChanged)));

        /// <summary>
        /// Visible Property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible",
            typeof(bool),
            typeof(TreeMapLevel),
            new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>
        /// Template Property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register(
            "DataTemplate",
            typeof(DataTemplate),
            typeof(TreeMapLevel),
            new PropertyMetadata(new PropertyChangedCallback(OnTemplateChanged)));

        /// <summary>
        /// HeaderTemplate Property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            "HeaderTemplate",
            typeof(DataTemplate),
            typeof(TreeMapLevel),
            new PropertyMetadata(new PropertyChangedCallback(OnHeaderTemplateChanged)));

        /// <summary>
        /// NodeAnnotation Property.
        /// </summary>
        public static readonly DependencyProperty NodeAnnotationProperty = DependencyProperty.Register(
            "NodeAnnotation",
            typeof(TreeMapNodeAnnotation),
            typeof(TreeMapLevel),
            new PropertyMetadata(new TreeMapNodeAnnotation { }, new PropertyChangedCallback(OnNodeAnnotationChanged)));

        /// <summary>
        /// Gap Property.
        /// </summary>
        public static readonly DependencyProperty GapProperty = DependencyProperty.Register(
            "Gap",
            typeof(int),
            typeof(TreeMapLevel),
            new PropertyMetadata(new PropertyChangedCallback(OnGapChanged)));

        /// <summary>
        /// Show Annotation Property.
        /// </summary>
        public static readonly DependencyProperty ShowAnnotationProperty = DependencyProperty.Register(
            "ShowAnnotation",
            typeof(bool),
            typeof(TreeMapLevel),
            new PropertyMetadata(new PropertyChangedCallback(OnShowAnnotationChanged)));

        /// <summary>
        /// Header Height Property.
        /// </summary>
        public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register(
            "HeaderHeight",
            typeof(double),
            typeof(TreeMapLevel),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnHeaderHeightChanged)));

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeMapLevel"/> class.
        /// </summary>
        public TreeMapLevel()
        {
            // Every level owns its own mapping, created here, so a level always has one to read,
            // even when the data leave it empty.
            this.ValueToBackgroundColorMapping = new ValueToColorMappings();
            // Linear mode blends colors between mapping entries rather than stepping from one
            // entry to the next.
            this.ValueToBackgroundColorMapping.InterpolationMode = ValueToColorInterpolationMode.Linear;
            this.NodeAnnotation = new TreeMapNodeAnnotation { };
        }

        /// <summary>
        /// Gets or set the group path.
        /// </summary>
        public string GroupPath
        {
            get { return (string)GetValue(GroupPathProperty); }
            set { SetValue(GroupPathProperty, value); }
        }

        /// <summary>
        /// On Group Path Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnGroupPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Any change of grouping changes how the tree is built, so it needs a full reprocess
            // of the data, not just a redraw.
            TreeMapLevel level = (TreeMapLevel)o;
            if (level.TreeMap != null)
            {
                // When the level is attached, the whole data source is processed again, since
                // nodes are grouped by this path.
                level.TreeMap.ProcessDataSource();
            }
            else
            {
                // With no tree map attached this call does nothing, because UpdateTreeStructure
                // checks TreeMap for null.
                level.UpdateTreeStructure();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the level is visible.
        /// </summary>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// On Visible Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapLevel level = (TreeMapLevel)o;
            // Visibility changes which nodes are displayed, so the tree structure is invalidated
            // rather than only the visual.
            level.UpdateTreeStructure();
        }

        /// <summary>
        /// Gets or sets the data template for the tree map node.
        /// </summary>
        public DataTemplate DataTemplate
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        /// <summary>
        /// On DataTemplate Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapLevel level = (TreeMapLevel)o;
            // Template, header, annotation, gap and header height changes only affect drawing, so
            // they raise the visual refresh alone.
            level.UpdateVusual();
        }

        /// <summary>
        /// Gets or sets a data template for the header.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// On HeaderTemplate Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnHeaderTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapLevel level = (TreeMapLevel)o;
            level.UpdateVusual();
        }

        /// <summary>
        /// Gets or sets the node annotation.
        /// </summary>
        public TreeMapNodeAnnotation NodeAnnotation
        {
            get { return (TreeMapNodeAnnotation)GetValue(NodeAnnotationProperty); }
            set { SetValue(NodeAnnotationProperty, value); }
        }

        /// <summary>
        /// On Node Annotation Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnNodeAnnotationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapLevel level = (TreeMapLevel)o;
            level.UpdateVusual();
        }

        /// <summary>
        /// Gets or sets a gap in pixels between the nodes of this level.
        /// </summary>
        public int Gap
        {
            get { return (int)GetValue(GapProperty); }
            set { SetValue(GapProperty, value); }
        }

        /// <summary>
        /// On Gap Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnGapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapLevel level = (TreeMapLevel)o;
            level.UpdateVusual();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the annotation of this level.
        /// </summary>
        public bool ShowAnnotation
        {
            get
            {
                return (bool)GetValue(ShowAnnotationProperty);
            }

            set
            {
                SetValue(ShowAnnotationProperty, value);
            }
        }

        /// <summary>
        /// On Show Annotation Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnShowAnnotationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // No refresh is raised here, so a new ShowAnnotation value only shows on the next
            // redraw caused by something else.
            TreeMapLevel level = (TreeMapLevel)o;
        }

        /// <summary>
        /// Gets or sets the header height in pixels. Setting this value to zero hides the header in this level.
        /// </summary>
        public double HeaderHeight
        {
            get
            {
                return (double)GetValue(HeaderHeightProperty);
            }

            set
            {
                SetValue(HeaderHeightProperty, value);
            }
        }

        /// <summary>
        /// On Header Height Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnHeaderHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapLevel level = (TreeMapLevel)o;
            // Header height changes the space left for child nodes, which is applied when
            // rectangles are set again on redraw.
            level.UpdateVusual();
        }

        /// <summary>
        /// Gets or sets the value to background color mapping of this level.
        /// </summary>
        public ValueToColorMappings ValueToBackgroundColorMapping { get; set; }

        /// <summary>
        /// Gets or sets the path of the MemberInfo representing the category.
        /// </summary>
        internal PropertyInfo CategoryPropertyInfo { get; set; }

        /// <summary>
        /// Gets or sets a reference to the TreeMap.
        /// </summary>
        internal TreeMap TreeMap { get; set; }

        /// <summary>
        /// If the tree map is available, invalidate its tree structure.
        /// </summary>
        internal void UpdateTreeStructure()
        {
            if (this.TreeMap != null)
            {
                this.TreeMap.InvalidateTreeStructure();
            }
        }

        /// <summary>
        /// Call the update visual for tree map.
        /// </summary>
        private void UpdateVusual()
        {
            // Listeners are notified first, then the owning tree map, if any, is invalidated.
            if (this.UpdateControlVisual != null)
            {
                this.UpdateControlVisual(this, EventArgs.Empty);
            }

            if (this.TreeMap != null)
            {
                this.TreeMap.InvalidateTreeVisual();
            }
        }

        /// <summary>
        /// TreeMap Level Event.
        /// </summary>
        internal EventHandler UpdateControlVisual;
    }
}
