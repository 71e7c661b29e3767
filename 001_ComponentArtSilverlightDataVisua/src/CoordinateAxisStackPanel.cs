/*
 * Builds one side of the chart's axis area as a StackPanel whose children are the visuals of its
 * Members. PopulateAndTakePosition fills Members from a given list, with an order that depends on
 * the side, and attaches the panel to a parent. Any change to Members marks the contents and the
 * visual stale. The next SizeChanged with both dimensions above 1, or an explicit CreateVisual or
 * UpdateVisual call, rebuilds the children. Before creation, each member's axis target ranges are
 * set through the chart's coordinates mapping, and each visual is translated by MembersXOffset and
 * MembersYOffset. CreateVisual needs both AvailableSize and DefaultAxis; without them it returns
 * false and builds nothing.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Coordinate axis base class, stacks axis members (grids, ticks, etc.)into a single entity.
    /// </summary>
    [ContentProperty("Members")]
    public class CoordinateAxisStackPanel : StackPanel, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinateAxisStackPanel"/> class.
        /// </summary>
        /// <param name="chart"></param>
        public CoordinateAxisStackPanel(ChartBase chart)
            : base()
        {
            // An empty AvailableSize keeps CreateVisual from building until a size is assigned.
            // The handlers subscribed here are removed in Dispose.
            Chart = chart;
            AvailableSize = Size.Empty;
            Members = new AxisChartAreaMembers(chart);
            SizeChanged += new SizeChangedEventHandler(CoordinateAxis_SizeChanged);
            Members.CollectionChanged += new NotifyCollectionChangedEventHandler(Members_CollectionChanged);
        }

        internal ChartBase Chart
        {
            get;
            private set;
        }

        /// <summary>
        /// Horizontal offset to be applied to each coordinate axis for a secondary y-axis
        /// </summary>
        internal double MembersXOffset
        {
            get { return membersXOffset; }
            // Reapplies the offset to every current child immediately.
            set { membersXOffset = value; UpdateOffsets(); }
        }
        double membersXOffset;

        /// <summary>
        /// Vertical offset to be applied to each coordinate axis for a secondary y-axis
        /// </summary>
        internal double MembersYOffset
        {
            get { return membersYOffset; }
            set { membersYOffset = value; UpdateOffsets(); }
        }
        double membersYOffset;

        // Updates offsets for existing members
        void UpdateOffsets()
        {
            // Replaces each child's RenderTransform with a new translation, discarding any other
            // transform set on it.
            foreach (UIElement element in Children)
            {
                element.RenderTransform = new TranslateTransform() { X = membersXOffset, Y = membersYOffset };
            }
        }

        #region Disposing

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Removing a freshly built delegate works because delegates compare equal by target
            // and method.
            SizeChanged -= new SizeChangedEventHandler(CoordinateAxis_SizeChanged);
            Members.CollectionChanged -= new NotifyCollectionChangedEventHandler(Members_CollectionChanged);
        }
        #endregion Disposing

        public AxisAnnotation AxisAnnotation { get; set; }

        /// <summary>
        /// Without data points the panel is detached and emptied, and the contents are flagged
        /// stale so a later call with data repopulates it. Otherwise nothing changes while
        /// contentsValid holds; Members_CollectionChanged clears that flag.
        /// </summary>
        internal void PopulateAndTakePosition(StackPanel parentPanel, AxisPosition position,
            AxisChartAreaMembers members)
        {
            if (!Chart.RootSeries.HasDataPoints())
            {
                Utils.Detach (this);
                Children.Clear();
                contentsValid = false;
                return;
            }

            if (contentsValid)
                return;
            contentsValid = true;

            // Detaching first matters because a Silverlight element cannot be added to a second
            // parent.
            Utils.Detach(this);
            Children.Clear();

            Position = position;
            // Left and Top copy members in reverse order, and they append the panel to the parent.
            // Right and Bottom keep the order and insert the panel at the parent's front.
            bool insertAtFront = true;
            switch (Position)
            {
                case AxisPosition.Left:
                    Orientation = Orientation.Vertical;
                    insertAtFront = true;
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Top;
                    if(parentPanel != null)
                        parentPanel.Children.Add(this);
                    break;
                case AxisPosition.Right:
                    Orientation = Orientation.Vertical;
                    insertAtFront = false;
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Top;
                    if (parentPanel != null)
                        parentPanel.Children.Insert(0, this);
                    break;
                case AxisPosition.Top:
                    Orientation = Orientation.Horizontal;
                    insertAtFront = true;
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Bottom;
                    if (parentPanel != null)
                        parentPanel.Children.Add(this);
                    break;
                case AxisPosition.Bottom:
                    Orientation = Orientation.Horizontal;
                    insertAtFront = false;
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Top;
                    if (parentPanel != null)
                        parentPanel.Children.Insert(0, this);
                    break;
            }

            Members.Clear();
            for (int i = 0; i < members.Count; i++)
            {
                // For example, members [A, B, C] become [C, B, A] on Left or Top and stay [A, B,
                // C] on Right or Bottom. Invisible members are skipped.
                int j = insertAtFront ? members.Count - 1 - i : i;
                if (members[j].Visible)
                    Members.Add(members[j]);
            }   
        }

        internal Size AvailableSize { get; set; }
        internal Size ActualSize { get; private set; }

        /// <summary>
        /// Any change invalidates both contents and visual. Added members get a back-reference to
        /// this panel.
        /// </summary>
        void Members_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            contentsValid = false;
            VisualCreated = false;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (AxisChartAreaMember item in e.NewItems)
                {
                    item.AxisStackPanel = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum displayed axis coordinate value.
        /// </summary>
        /// <value>The minimum.</value>
        public object MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum displayed axis coordinate value.
        /// </summary>
        /// <value>The maximum.</value>
        public object MaxValue { get; set; }

        internal Axis DefaultAxis
        {
            get;
            set;
        }

        internal bool VisualCreated
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the axis members collection.
        /// </summary>
        /// <value>The members.</value>
        public AxisChartAreaMembers Members
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public AxisPosition Position
        {
            get { return (AxisPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Identifies the Position dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(AxisPosition), typeof(CoordinateAxisStackPanel),
            new PropertyMetadata(AxisPosition.Bottom, new PropertyChangedCallback(OnPositionChanged)));

        static void OnPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CoordinateAxisStackPanel axis = (CoordinateAxisStackPanel)o;
        }

        /// <summary>
        /// Builds only once both dimensions exceed 1. CreateVisual returns at once if the visual
        /// already exists.
        /// </summary>
        void CoordinateAxis_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 1 && e.NewSize.Height > 1)
            {
                CreateVisual();
            }
        }

        internal AxisCoordinatesMapping DefaultAxisMapping
        {
            get
            {
                if (DefaultAxis != null)
                    return DefaultAxis.AxisMapping;
                return null;
            }
        }

        /// <summary>
        /// Checks visible AxisCoordinates members only. Each axis whose range was adjusted is
        /// appended to the caller's list, which must be non-null and is not checked for duplicates.
        /// </summary>
        internal void AdjustYAxisRangeUsingAnnotationValues(Collection<Axis> axesCorrected)
        {
            foreach (AxisChartAreaMember member in Members)
            {
                if (member.Visible)
                {
                    AxisCoordinates axisCoordinates = member as AxisCoordinates;
                    if (axisCoordinates != null)
                    {
                        if (axisCoordinates.AdjustYAxisRangeUsingAnnotationValues())
                        {
                            axesCorrected.Add(axisCoordinates.Axis);
                        }
                    }
                }
            }
        }

        bool contentsValid;

        /// <summary>
        /// Returns true if the visual already exists. It returns false for an empty AvailableSize
        /// or a missing DefaultAxis, leaving VisualCreated false so a later call retries.
        /// VisualCreated is set before building, and an empty Members still counts as created.
        /// Visible members without an AxisMapping get no visual and are traced as null.
        /// </summary>
        internal bool CreateVisual()
        {
            if (VisualCreated)
                return true;
            if (AvailableSize.IsEmpty)
                return false;

            // String limits are converted before the DefaultAxis check, so conversion happens even
            // when building stops there.
            TryToConvertMinMax();

            if(DefaultAxis == null)
                return false;

            VisualCreated = true;
            Orientation = Position == AxisPosition.Top || Position == AxisPosition.Bottom ?
                Orientation.Horizontal : Orientation.Vertical;
            Children.Clear();

            if (Members.Count == 0)
                return true;

            if (Chart != null)
            {
                Chart.TraceEnter("CoordinateAxisStackPanel[" + Position + "].CreateVisual()");
            }

            for (int i = 0; i < Members.Count; i++)
            {
                if (Members[i].Visible)
                {
                    AxisCoordinatesMapping axisMapping = Members[i].AxisMapping;

                    FrameworkElement visual = null;
                    if (axisMapping != null)
                    {
                        // Axis length is set before the member builds its visual, so the visual
                        // uses the current target ranges.
                        Chart.CoordinatesMapping.AdjustAxisLenght(Members[i].AxisMapping);
                        Members[i].InternalySetChart = Chart;
                        {
                            Members[i].CreateVisual(this);
                            visual = Members[i].Visual;
                            // The member's visual may still sit in another panel, so it is
                            // detached before being added here.
                            Utils.Detach(visual);
                            Children.Add(visual);
                            visual.HorizontalAlignment = HorizontalAlignment;
                            visual.VerticalAlignment = VerticalAlignment;
                            visual.RenderTransform = new TranslateTransform() { X = membersXOffset, Y = membersYOffset};
                        }
                    }

                    Chart.Trace("   Member[" + i + "] Type '" + Members[i].GetType().Name + "' - Created visual '" + (visual == null ? "null" : visual.GetType().Name) + "'");
                }
            }

            if (Chart != null)
            {
                Chart.TraceExit("CoordinateAxisStackPanel[" + Position + "].CreateVisual(): Children.Count = " + Children.Count);
            }
            // Forces layout so ActualSize reflects the new children.
            GetActualSize();
            return true;
        }

        /// <summary>
        /// If no visual exists yet, this builds one. Otherwise the first pass removes every
        /// non-scroll-bar member visual and records the last scroll bar's index. The second pass
        /// re-adds visible members that have a mapping. For example, [Coordinates, ScrollBar,
        /// Ticks] leaves [ScrollBar], then Coordinates is inserted at 0 and Ticks appended. Scroll
        /// bars keep their place and are only updated.
        /// </summary>
        internal void UpdateVisual()
        {
            if (Chart != null)
            {
                Chart.TraceEnter("CoordinateAxisStackPanel[" + Position + "].UpdateVisual() Count=" + Members.Count);
            }

            if (!VisualCreated)
            {
                CreateVisual();
            }
            else
            {
                int indexOfScrollBar = -1;
                for (int i = 0; i < Members.Count; i++)
                {
                    if (Members[i] is AxisScrollBar)
                    {
                        indexOfScrollBar = i;
                        continue;
                    }
                    FrameworkElement visualMember = Members[i].Visual;
                    if (visualMember != null)
                    {
                        Children.Remove(visualMember);
                    }
                }
                for (int i = 0; i < Members.Count; i++)
                {
                    if (Members[i].Visible)
                    {
                        AxisCoordinatesMapping axisMapping = Members[i].AxisMapping;
                        if (axisMapping != null)
                        {
                            Chart.CoordinatesMapping.AdjustAxisLenght(axisMapping);
                            if (!(Members[i] is AxisScrollBar))
                            {
                                // Members reaching here must already have a Visual from an earlier
                                // CreateVisual, since it is used without a null check.
                                FrameworkElement visualMember = Members[i].Visual;
                                {
                                    // A visual that is already a child stays where it is; only
                                    // visuals parented elsewhere or nowhere are moved in.
                                    if (!object.Equals(visualMember.Parent, this))
                                    {
                                        if (visualMember.Parent != null)
                                            Utils.Detach(visualMember);
                                        if (i < indexOfScrollBar)
                                            Children.Insert(i, visualMember);
                                        else
                                            Children.Add(visualMember);
                                    }
                                    Members[i].UpdateVisual();
                                    // The first AxisCoordinates member supplies the default axis's
                                    // annotation when none is set yet.
                                    if (Members[i] is AxisCoordinates && DefaultAxis != null && DefaultAxis.ActualAnnotation == null)
                                    {
                                        DefaultAxis.ActualAnnotation = (Members[i] as AxisCoordinates).ActualAxisAnnotation;
                                    }
                                }
                            }
                            else
                            {
                                Members[i].UpdateVisual();
                            }
                        }
                        Chart.Trace("   Member[" + i + "] Type '" + Members[i].GetType().Name + "'");
                    }
                }
                GetActualSize();
            }
            if (Chart != null)
            {
                Chart.TraceExit("CoordinateAxisStackPanel[" + Position + "].UpdateVisual(): Children.Count = " + Children.Count);
            }
        }

        /// <summary>
        /// UpdateLayout measures and arranges synchronously so ActualWidth and ActualHeight are
        /// current. Chart is dereferenced without a null check.
        /// </summary>
        void GetActualSize()
        {
            UpdateLayout();
            ActualSize = new Size(ActualWidth, ActualHeight);
            Chart.Trace("CoordinateAxisStackPanel Actual Size [" + Position + "] = " + ActualSize);
        }

        /// <summary>
        /// String limits are parsed as a double first, then as a DateTime. A string that fits
        /// neither stays a string, and non-string values are left untouched.
        /// </summary>
        void TryToConvertMinMax()
        {
            if (MinValue != null)
            {
                if (!(MinValue is string))
                    return;
                try
                {
                    double mv = Convert.ToDouble(MinValue);
                    MinValue = mv;
                }
                catch
                {
                    try
                    {
                        DateTime mdt = Convert.ToDateTime(MinValue);
                        MinValue = mdt;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
            if (MaxValue != null)
            {
                if (MaxValue is string)
                {
                    try
                    {
                        double mv = Convert.ToDouble(MaxValue);
                        MaxValue = mv;
                    }
                    catch
                    {
                        try
                        {
                            DateTime mdt = Convert.ToDateTime(MaxValue);
                            MaxValue = mdt;
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// The first axis assigned wins; later calls are ignored.
        /// </summary>
        internal void SetDefaultAxis(Axis axis)
        {
            if (DefaultAxis == null)
                DefaultAxis = axis;
        }

        /// <summary>
        /// Top and Bottom panels take the main area's width and leave Height as NaN so it sizes to
        /// content. Left and Right panels take the height and leave Width as NaN.
        /// </summary>
        internal void SetLength(double mainAreaWidth, double mainAreaHeight)
        {
            if (Position == AxisPosition.Bottom || Position == AxisPosition.Top)
            {
                Width = mainAreaWidth;
                Height = double.NaN;
            }
            else
            {
                Height = mainAreaHeight;
                Width = double.NaN;
            }
        }

    }
}
