using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;
using ComponentArt.Silverlight.DataVisualization.CalcEngine;
using ComponentArt.Silverlight.DataVisualization;
using System.Windows.Markup;


namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// This class defines a series which gets its 
    /// plotting and rendering features from a collection of sub-series.
    /// </summary>
    [ContentProperty("SubSeries")]
    public class CompositeSeries : SeriesBase, IXYMainChartAreaMember, IPropertyProvider
    {
        /// <summary>
        /// Sub-series reordered for drawing and hit testing. It is built lazily by
        /// SeriesInRenderingOrder and set back to null by SubSeries_CollectionChanged on every
        /// collection change, so it never outlives a change to SubSeries.
        /// </summary>
        SeriesBase[] seriesInRenderingOrder;

        /// <summary>
        /// Written only by OnCompositionKindChanged, so it stays at the enum default until
        /// CompositionKind is first changed through the dependency property.
        /// </summary>
        internal CompositionKind ShadowCompositionKind { get; private set; }

        /// <summary>
        /// Returns the current cmpositions structure of the series - 
        /// whether the member series are clustered, stacked or stacked 100.
        /// </summary>
        public CompositionKind CompositionKind
        {
            get { return (CompositionKind)GetValue(CompositionKindProperty); }
            set { SetValue(CompositionKindProperty, value); }
        }

        /// <summary>
        /// Dependency property for the CompositionKind property.
        /// </summary>
        public static readonly DependencyProperty CompositionKindProperty =
            DependencyProperty.Register("CompositionKind", typeof(CompositionKind), typeof(CompositeSeries),
            new PropertyMetadata(OnCompositionKindChanged));

        /// <summary>
        /// Keeps both internal copies in step with the dependency property. The chart is
        /// invalidated only once the series has an owning chart; before that only the copies
        /// change.
        /// </summary>
        static void OnCompositionKindChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CompositeSeries series = (CompositeSeries)o;
            // InternalCompositionKind drives the point linking in ProcessSeriesComposition, while
            // ComputeYRangesAndAssignToAxisMappings reads the public CompositionKind property
            // directly.
            series.InternalCompositionKind = (CompositionKind)e.NewValue;
            series.ShadowCompositionKind = (CompositionKind)e.NewValue;
            if (series.OwningChart != null)
            {
                series.OwningChart.InvalidateSeriesAndChartVisual("OnCompositionKindChanged");
            }
        }

        /// <summary>
        /// Holds the name of the series. This is merely a convenience
        /// name and not used in any way to refer to a series.
        /// Use the Id property of the series if you need to 
        /// refer to it in XAML to identify it for the purposes of 
        /// animation etc.
        /// </summary>
        public string SeriesName { get; set; }

        /// <summary>
        /// A collection of sub-series forming 
        /// the composite series.
        /// </summary>        
        public SeriesCollection SubSeries { get; set; }

        /// <summary>
        /// Created once in the constructor and exposed without a setter, so callers always work on
        /// the same instance.
        /// </summary>
        ObservableCollection<AnimationTiming> subSeriesAnimationTimings;

        public ObservableCollection<AnimationTiming> SubSeriesAnimationTimings
        {
            get { return subSeriesAnimationTimings; }
        }

        /// <summary>
        /// The handler is attached before any sub-series exists, so every later addition, including
        /// children given as XAML content through the ContentProperty, passes through
        /// SubSeries_CollectionChanged and gets its owner and context.
        /// </summary>
        public CompositeSeries()
        {
            SubSeries = new SeriesCollection();
            SubSeries.CollectionChanged += new NotifyCollectionChangedEventHandler(SubSeries_CollectionChanged);
            RelativePointSpace = 0.05;
            subSeriesAnimationTimings = new ObservableCollection<AnimationTiming>();
            // The change callback does not fire for the registered default value, so the default
            // is copied into InternalCompositionKind here by hand.
            InternalCompositionKind = CompositionKind;
        }

        CompositeSeriesAnimator impliedAnimator;

        /// <summary>
        /// The returned animator is already bound to this series and populated, so the caller can
        /// use it without further setup.
        /// </summary>
        public override Animator DefaultAnimator()
        {
            CompositeSeriesAnimator animator = new CompositeSeriesAnimator() { Series = this };
            animator.PopulateCompositeAnimator();
            return animator;
        }

        /// <summary>
        /// Rebinds a CompositeSeriesAnimator to this instance before the base class runs it, so the
        /// animator acts on this series even if it was created or assigned elsewhere.
        /// </summary>
        public override void Animate(TimeSpan duration)
        {
            if (ActualAnimator is CompositeSeriesAnimator)
            {
                ((CompositeSeriesAnimator)ActualAnimator).Series = this;
            }
            base.Animate(duration);
        }

       
        public override IMainChartAreaMemberContext Context
        {
            get
            {
                return base.Context;
            }
            set
            {
                // Sets the base value first and then reads it back through the getter, so each
                // current sub-series receives exactly what base.Context returns. Sub-series added
                // later get the context in SubSeries_CollectionChanged instead.
                base.Context = value;
                foreach (SeriesBase sub in SubSeries)
                {
                    sub.Context = this.Context;
                }
            }
        }

        /// <summary>
        /// Sub-series are added as siblings of this series in the same container, not as its
        /// children. A hidden composite adds nothing, not even its visible sub-series, and each
        /// nested composite applies the same rule recursively.
        /// </summary>
        internal override void AddToVisualTree(Grid container)
        {
            if (this.Visible)
            {
                container.Children.Add(this);
                foreach (SeriesBase sub in SubSeries)
                {
                    if (sub.Visible)
                    {
                        sub.AddToVisualTree(container);
                    }
                }
            }
        }

        /// <summary>
        /// Removal ignores Visible, unlike AddToVisualTree, so a series hidden after it was added
        /// is still taken out together with all of its sub-series.
        /// </summary>
        internal override  void RemoveFromVisualTree(Grid container)
        {
            Utils.Detach(this);
            container.Children.Remove(this);
            foreach (SeriesBase sub in SubSeries)
            {
                sub.RemoveFromVisualTree(container);
            }
        }

        internal CompositionKind InternalCompositionKind { get; set; }

        /// <summary>
        /// Descends only through the first sub-series at each level. A composite on that path with
        /// no sub-series yields null, even if later siblings hold simple series.
        /// </summary>
        internal static Series GetFirstSeries(SeriesBase seriesBase)
        {
            Series s = seriesBase as Series;
            if (s != null)
            {
                return s;
            }
            CompositeSeries c = seriesBase as CompositeSeries;
            if (c.SubSeries.Count > 0)
            {
                return GetFirstSeries(c.SubSeries[0]);
            }
            return null;        
        }

        /// <summary>
        /// Detaches this series' own source first, then each direct sub-series, which recurse in
        /// turn if composite.
        /// </summary>
        internal void DetachDataSources()
        {
            base.DetachDataSources();
            foreach (SeriesBase sub in SubSeries)
            {
                sub.DetachDataSources();
            }
        }

        /// <summary>
        /// Returns true at the first sub-series that needs highlighting; an empty composite returns
        /// false.
        /// </summary>
        internal override bool NeedsDataPointHighlighting()
        {
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub.NeedsDataPointHighlighting())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For a simple Series, ActualIsCrossSectionMember replaces Visible as the test for taking
        /// part in the cross-section; nested composites are tested with Visible and then recurse.
        /// </summary>
        internal override void PopulateCrossSectionAtXCoordinate(SeriesCrossSectionContext dict, object xCoordinate)
        {
            foreach (SeriesBase sub in SubSeries)
            {
                bool visible = sub.Visible;
                if (sub is Series)
                {
                    visible = (sub as Series).ActualIsCrossSectionMember;
                }
                if(visible)
                {
                    sub.PopulateCrossSectionAtXCoordinate(dict, xCoordinate);
                }
            }
        }

        /// <summary>
        /// Goes through SubSeries, so the CollectionChanged handler registers the child, sets its
        /// owner and context and refreshes the palette.
        /// </summary>
        internal virtual void AddDynamicChild(Series child)
        {
            SubSeries.Add(child);
        }

        internal virtual void RemoveDynamicChild(Series child)
        {
            SubSeries.Remove(child);
        }
   
        internal Point PieCenter { get; set; }

        /// <summary>
        /// Registers this series' own independent axis before those of the sub-series, recursively,
        /// so the collection holds axes in tree order.
        /// </summary>
        internal override void AddIndependentYAxis(AxisCollection collection)
        {
            base.AddIndependentYAxis(collection);
            foreach (SeriesBase m in SubSeries)
            {
                m.AddIndependentYAxis(collection);
            }
        }

        /// <summary>
        /// Marks the whole subtree, not just this series, as needing its binding refreshed.
        /// </summary>
        internal override void InvalidateBinding()
        {
            BindingInvalid = true;
            foreach (SeriesBase m in SubSeries)
            {
                m.InvalidateBinding();
            }
        }

        /// <summary>
        /// Flattens the tree depth-first in SubSeries order, so simple series appear in the order
        /// they would be drawn when declared order is used.
        /// </summary>
        internal Collection<Series> GetSimpleSubSeries()
        {
            Collection<Series> collection = new Collection<Series>();
            PopulateSimpleSubSeriesCollection(collection);
            return collection;
        }

        void PopulateSimpleSubSeriesCollection(Collection<Series> collection)
        {
            foreach (SeriesBase sub in SubSeries)
            {
                CompositeSeries comp = sub as CompositeSeries;
                if (comp != null)
                {
                    comp.PopulateSimpleSubSeriesCollection(collection);
                }
                else
                {
                    collection.Add(sub as Series);
                }
            }
        }

        /// <summary>
        /// The three phases must run in this order, and OwningChart must be set because each phase
        /// is traced through it.
        /// </summary>
        internal void PreprocessDataSource()
        {
            OwningChart.Trace("Composite series " + Id + " begins ");
            InitializeDataSourcePreprocessing();
            OwningChart.Trace("   InitializeDataSourcePreprocessing completed");
            PreprocessDataSourceItems();
            OwningChart.Trace("   PreprocessDataSourceItems completed");
            FinishDataSourcePreprocessing();
            OwningChart.Trace("   FinishDataSourcePreprocessing completed");
        }
       
        /// <summary>
        /// Swaps each dynamic child found among the sub-series for its dynamic parent before the
        /// sub-series are initialized. Example: SubSeries [A, d1, d2], with d1 and d2 children of
        /// P, becomes [A, d1, d2, P], then [A, d2, P], then [A, P]. The parent is appended once at
        /// the end, so it may move away from where its children were.
        /// </summary>
        internal override void InitializeDataSourcePreprocessing()
        {
            base.InitializeDataSourcePreprocessing();

            // The loop below changes SubSeries, and changing a collection while enumerating it
            // throws, so the loop runs over this copy.
            SeriesCollection clone = new SeriesCollection();
            foreach (SeriesBase s in SubSeries)
            {
                clone.Add(s);
            }
            foreach (SeriesBase s in clone)
            {
                Series ss = s as Series;
                if (ss != null && ss.DynamicParent != null)
                {
                    if (!SubSeries.Contains(ss.DynamicParent))
                    {
                        SubSeries.Add(ss.DynamicParent);
                    }
                    SubSeries.Remove(ss);
                }
            }
            // Initializes the sub-series only after the replacement, so dynamic parents are
            // initialized and their removed children are not.
            foreach (SeriesBase s in SubSeries)
            {
                s.InitializeDataSourcePreprocessing();
            }
        }

        /// <summary>
        /// Base items are handled before the sub-series, matching the order used by the other
        /// phases.
        /// </summary>
        internal override void PreprocessDataSourceItems()
        {
            base.PreprocessDataSourceItems();
            foreach (SeriesBase s in SubSeries)
            {
                s.PreprocessDataSourceItems();
            }
        }

        /// <summary>
        /// Handles one input item from this composite's source. A hidden composite ignores it, and
        /// so does every hidden sub-series.
        /// </summary>
        internal override void PreprocessInputItem(object item)
        {
            if (!VisibleShadowProperty)
            {
                return;
            }

            // Takes a snapshot of the visible sub-series first, so the forwarding loop below works
            // on a fixed list.
            SeriesCollection visibleSubseries = new SeriesCollection();
            foreach (SeriesBase s in SubSeries)
            {
                if (s.VisibleShadowProperty)
                {
                    visibleSubseries.Add(s);
                }
            }

            foreach (SeriesBase s in visibleSubseries)
            {
                if (!s.HasDataSource)
                {
                    // Sub-series with their own data source are skipped, and so are dynamic
                    // children, so each of the latter is not also fed the composite's items
                    // directly.
                    if ((!(s is Series)) || ((s as Series).DynamicParent == null))
                    {
                        s.PreprocessInputItem(item);
                    }
                }
            }
        }
        
        /// <summary>
        /// Ends the scan of the cached source, if one exists, before any sub-series finishes.
        /// </summary>
        internal override void FinishDataSourcePreprocessing()
        {
            if (DataSourceCasche != null)
            {
                DataSourceCasche.FinishDataSourceScan();
            }
            // Finishing a sub-series may change SubSeries, so the loop runs over a snapshot to
            // avoid breaking the enumeration.
            SeriesCollection clone = new SeriesCollection();
            
            foreach (SeriesBase s in SubSeries)
            {
                clone.Add(s);
            }
            foreach (SeriesBase s in clone)
            {
                s.FinishDataSourcePreprocessing();
            }
        }

        /// <summary>
        /// Rebuilds SubSeries in its existing order, putting each dynamic parent where its first
        /// child stood, and recurses into nested composites first. Example: [A, d1, B, d2], with d1
        /// and d2 children of P, becomes [A, P, B]. Every non-composite entry is read as a Series.
        /// </summary>
        internal void RestoreDynamicParents()
        {
            Collection<SeriesBase> newChildren = new Collection<SeriesBase>();
            Collection<Series> dynamicChildrenToRemove = new Collection<Series>();

            for (int i = 0; i < SubSeries.Count; i++)
            {
                CompositeSeries cs = SubSeries[i] as CompositeSeries;
                if (cs != null)
                {
                    cs.RestoreDynamicParents();
                    newChildren.Add(cs);
                }
                else
                {
                    Series s = SubSeries[i] as Series;
                    Series p = s.DynamicParent;
                    if (p == null)
                    {
                        newChildren.Add(s);
                    }
                    else
                    {
                        if (!newChildren.Contains(p))
                        {
                            newChildren.Add(p);
                        }
                        dynamicChildrenToRemove.Add(s);
                    }
                }
            }

            // Removes the dynamic children through RemoveDynamicChild before clearing, so each
            // removal goes through the virtual hook and raises its own CollectionChanged.
            foreach (Series s in dynamicChildrenToRemove)
            {
                RemoveDynamicChild(s);
            }

            // Clear raises a Reset change, and every re-add below raises an Add, so owner and
            // context are set again for each child.
            SubSeries.Clear();

            int n = newChildren.Count;
            for (int i = 0; i < n ; i++)
            {
                if (newChildren[i] is Series)
                {
                    (newChildren[i] as Series).DataPoints.Clear();
                }
                SubSeries.Add(newChildren[i]);
            }
        }
        
        /// <summary>
        /// All four outputs start null and stay null when the series is hidden or its X mapping has
        /// no dimension. The visible X window is the chart's actual X range in logical units; on a
        /// chart that is not an XYChart the window is unbounded.
        /// </summary>
        internal override void ComputeYRangesAndAssignToAxisMappings(out object minY, out object maxY, out object minYVisible, out object maxYVisible)
        {
            minY = null;
            maxY = null;
            minYVisible = null;
            maxYVisible = null;
            if (Visible && XAxisMapping.Dimension != null)
            {
                XYChart chart = Chart as XYChart;
                double rangeStart = chart == null ? Double.MinValue : XAxisMapping.Data2Logical(chart.ActualXRangeStart, 0);
                double rangeEnd = chart == null ? Double.MaxValue : XAxisMapping.Data2Logical(chart.ActualXRangeEnd, 0);
                double yMin = Double.MaxValue;
                double yMax = Double.MinValue;
                double yVisibleMin = Double.MaxValue;
                double yVisibleMax = Double.MinValue;

                // Each visible sub-series is always asked first, which also assigns its own axis
                // mappings, even when stacking then overwrites the merged values.
                foreach (SeriesBase sub in SubSeries)
                {
                    if (sub.Visible)
                    {
                        object m1, m2, m3, m4;
                        sub.ComputeYRangesAndAssignToAxisMappings(out m1, out m2, out m3, out m4);
                        if (m1 != null)
                        {
                            yMin = Math.Min(yMin, Convert.ToDouble(m1));
                        }
                        if (m2 != null)
                        {
                            yMax = Math.Max(yMax, Convert.ToDouble(m2));
                        }
                        if (m3 != null)
                        {
                            yVisibleMin = Math.Min(yVisibleMin, Convert.ToDouble(m3));
                        }
                        if (m4 != null)
                        {
                            yVisibleMax = Math.Max(yVisibleMax, Convert.ToDouble(m4));
                        }
                    }
                }
                // Stacked100 always spans 0 to 100 for both the full and the visible range,
                // whatever the data.
                if (CompositionKind == ComponentArt.Silverlight.DataVisualization.Charting.CompositionKind.Stacked100)
                {
                    yMin = 0;
                    yMax = 100;
                    yVisibleMin = 0;
                    yVisibleMax = 100;
                }
                else if (CompositionKind == ComponentArt.Silverlight.DataVisualization.Charting.CompositionKind.Stacked)
                {
                    // Stacked ranges start at 0, so the axis always includes zero. For each input
                    // index i, positive and negative values of the visible sub-series are summed
                    // apart. Example: values 3, -2 and 5 at one index give posStack 8 and negStack
                    // -2, so yMax becomes at least 8 and yMin at most -2.
                    yMin = 0;
                    yMax = 0;
                    yVisibleMin = 0;
                    yVisibleMax = 0;
                    if (SubSeries.Count > 0)
                    {
                        // The first sub-series is the reference for point count and X values even
                        // when hidden. A composite in first place, or any visible composite, makes
                        // stacking throw.
                        Series s0 = SubSeries[0] as Series;
                        if (s0 == null)
                        {
                            throw new Exception("Composite series '" + SubSeries[0].Id + "' cannot be stacked.");
                        }
                        int npoints = s0.NumberOfInputItems;
                        for (int i = 0; i < npoints; i++)
                        {
                            double posStack = 0, negStack = 0;
                            foreach (SeriesBase sub in SubSeries)
                            {
                                if (sub.Visible)
                                {
                                    Series s = sub as Series;
                                    if (s == null)
                                    {
                                        throw new Exception("Composite series '" + sub.Id + "' cannot be stacked.");
                                    }
                                    // Sub-series whose input count differs from the reference are
                                    // left out of the sums rather than rejected.
                                    if (s.NumberOfInputItems == s0.NumberOfInputItems)
                                    {
                                        // it may happen that there are multiple overlapping x ranges
                                        // in that case the result is not precisely defined
                                        object y1, y2;
                                        s.GetYRangeAtInputIndex(i, out y1, out y2);
                                        if (y1 != null)
                                        {
                                            double val = Convert.ToDouble(y1);
                                            if (val < 0)
                                            {
                                                negStack += val;
                                            }
                                            else
                                            {
                                                posStack += val;
                                            }
                                        }
                                    }
                                }
                            }
                            yMin = Math.Min(yMin, negStack);
                            yMax = Math.Max(yMax, posStack);

                            // The visible-window test uses the reference series' X at index i for
                            // the whole stack at that index.
                            object xi = s0.XValuesOfInputItems[i];
                            double logicalXi = XAxisMapping.Data2Logical(xi);
                            if (rangeStart <= logicalXi && logicalXi <= rangeEnd)
                            {
                                yVisibleMin = Math.Min(yVisibleMin, negStack);
                                yVisibleMax = Math.Max(yVisibleMax, posStack);
                            }
                        }
                    }
                }
                // Outputs stay null when no sub-series contributed, because yMin then remains
                // Double.MaxValue, which is above yMax. The visible pair is gated on its own
                // yVisibleMin <= yVisibleMax test.
                if (!TryToSetCurrentYRanges(yMin, yMax, yVisibleMin, yVisibleMax))
                {
                    // These outputs are filled only when TryToSetCurrentYRanges returns false;
                    // when it returns true, all four stay null.
                    if (yMin <= yMax)
                    {
                        minY = yMin;
                        maxY = yMax;
                    }
                    if (yVisibleMin <= yVisibleMax)
                    {
                        minYVisible = yVisibleMin;
                        maxYVisible = yVisibleMax;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all stacking links, lets nested composites link their own points, and then links
        /// the visible direct simple sub-series. Nested composites are not stacked at this level,
        /// and the clustered kind stops after the reset.
        /// </summary>
        internal void ProcessSeriesComposition()
        {            
            ResetStackingData();

            foreach (SeriesBase sub in SubSeries)
            {
                if (sub is CompositeSeries)
                {
                    (sub as CompositeSeries).ProcessSeriesComposition();
                }
            }

            Collection<Series> visibleChildren = new Collection<Series>();
            for (int j = 0; j < SubSeries.Count; j++)
            {
                Series child = SubSeries[j] as Series;
                if (child != null && child.Visible)
                {
                    visibleChildren.Add(child);
                }
            }

            // With no visible simple child there is nothing to link, and the links cleared above
            // stay null.
            if (visibleChildren.Count == 0)
            {
                return;
            }

            if (InternalCompositionKind == ComponentArt.Silverlight.DataVisualization.Charting.CompositionKind.Stacked
                || InternalCompositionKind == ComponentArt.Silverlight.DataVisualization.Charting.CompositionKind.Stacked100)
            {
                // for each index, we need an array of points in the sequence as
                // defined by 'visibleChildren'; the array corresponds to all the
                // points with a given x value; for those x values where a point is
                // not present, we just insert a 'null'

                DataPoint[] prevPosPoint = null, prevNegPoint = null;

                // prevPosPoint and prevNegPoint hold, slot by slot, the current top point of the
                // positive and negative stacks. The first visible child sets their length, and
                // every later child must have the same point count or stacking throws. Points with
                // null Y join neither stack.
                foreach (Series series in visibleChildren)
                {
                    int n = series.DataPoints.Count;
                    if (prevPosPoint == null)
                    {
                        prevPosPoint = new DataPoint[n];
                        prevNegPoint = new DataPoint[n];
                    }
                    else if (n != prevNegPoint.Length)
                    {
                        throw new Exception("Cannot stack series '" + series.Name + "'(number of points = " + series.DataPoints.Count
                            + ") on top of series '" + visibleChildren[0].Name + "'(number of points = " + visibleChildren[0].DataPoints.Count
                            + ") due to different number of points.");
                    }

                    for (int j = 0; j < n; j++)
                    {
                        DataPoint dp = series.DataPoints[j];
                        if (dp.Y != null)
                        {
                            double y = Convert.ToDouble(dp.Y);
                            if (y < 0)
                            {
                                // it may happen that there are multiple x ranges overlapping;
                                // in this case the stacking result is undefined

                                int jj = FindPreviousStackedDataPoint(prevNegPoint, dp, j);

                                // When a slot matches, dp sits on that slot's top and becomes the
                                // new top. When none matches, FindPreviousStackedDataPoint has
                                // already stored dp as a new base, so dp keeps no
                                // StackingDataPoint.
                                if (jj >= 0)
                                {
                                    dp.StackingDataPoint = prevNegPoint[jj];
                                    prevNegPoint[jj] = dp;
                                    // For a negative Stacked100 point, only dp and the point
                                    // directly below get dp as their top; the positive branch
                                    // below walks the whole chain.
                                    if (InternalCompositionKind == ComponentArt.Silverlight.DataVisualization.Charting.CompositionKind.Stacked100)
                                    {
                                        dp.StackingDataPoint.TopOfDataPointStack = dp;
                                        dp.TopOfDataPointStack = dp;
                                    }
                                }
                            }
                            else
                            {
                                int jj = FindPreviousStackedDataPoint(prevPosPoint, dp, j);

                                if (jj >= 0)
                                {
                                    dp.StackingDataPoint = prevPosPoint[jj];
                                    prevPosPoint[jj] = dp;
                                    if (InternalCompositionKind == ComponentArt.Silverlight.DataVisualization.Charting.CompositionKind.Stacked100)
                                    {
                                        // Marks dp as the top for itself and for every point
                                        // beneath it in its positive stack.
                                        PoropagateTopOfTheStackPoint(dp);
                                    }
                                }
                            }
                        }
                    }
                }
 
            }

        }

        /// <summary>
        /// Finds the slot whose top point shares this point's X, either by equal value or by
        /// overlapping logical X range. The slot at the point's own index is tried first, then all
        /// slots in order, and the first match is returned. With no match, the point is stored in
        /// its own slot if that is empty, or else in the first empty slot, and -1 is returned.
        /// Example: for the first series all slots are null, so each point lands at its own index
        /// as a stack base.
        /// </summary>
        private int FindPreviousStackedDataPoint(DataPoint[] points, DataPoint thisPoint, int luckyGuessIndex)
        {
            double[] range = XRange(thisPoint.X);
            if (points[luckyGuessIndex] != null)
            { 
                if (Object.Equals(points[luckyGuessIndex].X, thisPoint.X) ||
                    Overlapping(range, XRange(points[luckyGuessIndex].X)))
                    return luckyGuessIndex;
            }
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] != null)
                {
                    if (Object.Equals(points[i].X, thisPoint.X) ||
                        Overlapping(range, XRange(points[i].X)))
                        return i;
                }
            }

            if (points[luckyGuessIndex] == null)
            {
                points[luckyGuessIndex] = thisPoint;
            }
            else
            {
                for (int i = 0; i < points.Length; i++)
                {
                    if (points[i] == null)
                    {
                        points[i] = thisPoint;
                        break;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Logical start and end of x from the X dimension, which gives a value that covers a span,
        /// such as a category, a width for overlap tests.
        /// </summary>
        private double[] XRange(object x)
        {
            return new double[] {XAxisMapping.Dimension.LogicalMin(x), 
                                 XAxisMapping.Dimension.LogicalMax(x)};
        }

        /// <summary>
        /// The overlap test is strict, so ranges that only touch do not overlap: for [0, 1] and [1,
        /// 2], Max(0, 1) = 1 is not below Min(1, 2) = 1.
        /// </summary>
        private bool Overlapping(double[] range1, double[] range2)
        {
            return Math.Max(range1[0], range2[0]) < Math.Min(range1[1], range2[1]);
        }

        /// <summary>
        /// Walks down from the new top through every StackingDataPoint until null, so all points in
        /// the chain share one top.
        /// </summary>
        private void PoropagateTopOfTheStackPoint(DataPoint dataPoint)
        {
            for (DataPoint q = dataPoint; q != null; q = q.StackingDataPoint)
                q.TopOfDataPointStack = dataPoint;
        }

        /// <summary>
        /// Clears the links on every point of the direct simple sub-series. A nested composite is
        /// recursed into only when it holds more than one sub-series, and every non-composite entry
        /// is read as a Series.
        /// </summary>
        internal void ResetStackingData()
        {
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub is CompositeSeries)
                {
                    CompositeSeries cs = sub as CompositeSeries;
                    if (cs.SubSeries.Count > 1)
                    {
                        cs.ResetStackingData();
                    }
                }
                else
                {
                    Series s = sub as Series;
                    int n = s.DataPoints.Count;
                    for (int i = 0; i < n; i++)
                    {
                        DataPoint dp = s.DataPoints[i];
                        dp.StackingDataPoint = null;
                        dp.TopOfDataPointStack = null;
                    }
                }
            }
        }

        /// <summary>
        /// Missing-point handling is left entirely to each sub-series.
        /// </summary>
        internal override void ProcessMissingPoints()
        {
            foreach (SeriesBase sub in SubSeries)
            {
                sub.ProcessMissingPoints();
            }
        }

        /// <summary>
        /// The four annotation bounds are the union of the sub-series bounds. Example: left edges
        /// 10 and 25 give 10. An empty composite returns Double.MaxValue here and Double.MinValue
        /// for X1, so X0 is greater than X1.
        /// </summary>
        internal override double DataPointAnnotationsX0
        {
            get
            {
                double x = Double.MaxValue;
                foreach (SeriesBase sub in SubSeries)
                {
                    x = Math.Min(x, sub.DataPointAnnotationsX0);
                }
                return x;
            }
            set
            {
            }
            // must be empty, because we don't want the base class to affect the annotatations rect
        }
        internal override double DataPointAnnotationsX1
        {
            get
            {
                double x = Double.MinValue;
                foreach (SeriesBase sub in SubSeries)
                {
                    x = Math.Max(x, sub.DataPointAnnotationsX1);
                }
                return x;
            }
            set
            {
            }
            // must be empty, because we don't want the base class to affect the annotatations rect
        }
        /// <summary>
        /// As for X0, an empty composite returns Double.MaxValue, above the Double.MinValue from
        /// Y1, and assigned values are ignored.
        /// </summary>
        internal override double DataPointAnnotationsY0
        {
            get
            {
                double y = Double.MaxValue;
                foreach (SeriesBase sub in SubSeries)
                {
                    y = Math.Min(y, sub.DataPointAnnotationsY0);
                }
                return y;
            }
            set
            {
            }
        }
        internal override double DataPointAnnotationsY1
        {
            get
            {
                double y = Double.MinValue;
                foreach (SeriesBase sub in SubSeries)
                {
                    y = Math.Max(y, sub.DataPointAnnotationsY1);
                }
                return y;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each sub-series computes its own ranges before they are merged, and hidden sub-series
        /// are included. An empty composite keeps MaxValue as its minimums and MinValue as its
        /// maximums.
        /// </summary>
        internal override void ComputeLogicalYRanges()
        {
            LogicalYMinValue = Double.MaxValue;
            LogicalYMaxValue = Double.MinValue;
            LogicalYVisibleMinValue = Double.MaxValue;
            LogicalYVisibleMaxValue = Double.MinValue;

            foreach (SeriesBase sub in SubSeries)
            {
                sub.ComputeLogicalYRanges();
                LogicalYMinValue = Math.Min(LogicalYMinValue, sub.LogicalYMinValue);
                LogicalYMaxValue = Math.Max(LogicalYMaxValue, sub.LogicalYMaxValue);
                LogicalYVisibleMinValue = Math.Min(LogicalYVisibleMinValue, sub.LogicalYVisibleMinValue);
                LogicalYVisibleMaxValue = Math.Max(LogicalYVisibleMaxValue, sub.LogicalYVisibleMaxValue);
            }
        }

        /// <summary>
        /// Data points belong only to simple series, so creation is passed down the tree.
        /// </summary>
        internal override void CreateDataPoints()
        {
            foreach (SeriesBase sub in SubSeries)
            {
                sub.CreateDataPoints();
            }
        }

        /// <summary>
        /// Asks CompositeSeriesVisualBuilder.GetBuilder for a builder on every access rather than
        /// keeping one in a field.
        /// </summary>
        internal CompositeSeriesVisualBuilder Builder
        {
            get { return CompositeSeriesVisualBuilder.GetBuilder(this); }
        }

        /// <summary>
        /// With no sub-series, the existing visual is left unchanged.
        /// </summary>
        internal override void BuildChartVisual() 
        {
            if (SubSeries.Count > 0)
            {
                ObjectModelNode.Visual = Builder.BuildVisual();
            }
        }

        /// <summary>
        /// While HoldVisualUpdate is set, the call only records in holdingVisualUpdate that an
        /// update is pending. ReplaceElements needs the visual built by BuildChartVisual to exist
        /// already.
        /// </summary>
        internal override void UpdateChartVisual()
        {
            if (HoldVisualUpdate)
            {
                holdingVisualUpdate = true;
                return;
            }
            holdingVisualUpdate = false;
            if ((SubSeries != null) && (SubSeries.Count > 0))
            {
                ObjectModelNode.Visual.ReplaceElements(Builder.BuildVisual());
            }
        }

        /// <summary>
        /// True when this series or any descendant has an assigned source; an empty composite
        /// without its own source returns false.
        /// </summary>
        internal override bool AssignedDataSource
        {
            get 
            {
                if (AssignedOwnDataSource)
                {
                    return true;
                }
                foreach (SeriesBase sub in SubSeries)
                {
                    if (sub.AssignedDataSource)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Contains the layout tree (hierarchy of Panels) for rendering 
        /// the graphical elements that create the series.
        /// </summary>
        internal FrameworkElement MainVisual
        {
            get
            {
                return mainCanvas;
            }
        }


        /// <summary>
        /// Contains the layout tree (hierarchy of Panels) for rendering 
        /// the shadow visuals (shadows of the graphical elements that create the series.)
        /// </summary>
          internal FrameworkElement ShadowVisual
        {
            get
            {
                return shadowCanvas;
            }
        }


        /// <summary>
        /// Contains the layout tree (hierarchy of Panels) for rendering 
        /// the annotations visuals (textual annotation placed near each data point of the series.)
        /// </summary>
        internal FrameworkElement AnnotationVisual
        {
            get
            {
                return annotationCanvas;
            }
        }

        Canvas mainCanvas;

        Canvas shadowCanvas;

        Canvas annotationCanvas;

        /// <summary>
        /// Computed on first use after any SubSeries change, since the change handler sets the
        /// field back to null.
        /// </summary>
        SeriesBase[] SeriesInRenderingOrder
        {
            get
            {
                if (seriesInRenderingOrder == null)
                {
                    ComputeRenderingOrder();
                }
                return seriesInRenderingOrder;
            }
        }

        /// <summary>
        /// Reorders each run of consecutive simple series by RenderingOrder, while composites stay
        /// in place and end each run. Example: [Line, Bar, Area] becomes [Bar, Line, Area], then
        /// [Area, Line, Bar], then [Area, Bar, Line]. The composite checks read SubSeries, which
        /// agrees with the array because composites never move.
        /// </summary>
        void ComputeRenderingOrder()
        {
            int n = SubSeries.Count;
            seriesInRenderingOrder = new SeriesBase[n];
            for (int i = 0; i < n; i++)
            {
                seriesInRenderingOrder[i] = SubSeries[i];
            }

            for (int i = 0; i < n - 1; i++)
            {
                if (!(SubSeries[i] is CompositeSeries))
                {
                    for (int j = i + 1; j < n; j++)
                    {
                        if (SubSeries[j] is CompositeSeries)
                        {
                            break;
                        }
                        if (RenderingOrder(seriesInRenderingOrder[i] as Series)
                            > RenderingOrder(seriesInRenderingOrder[j] as Series))
                        {
                            SeriesBase tmp = seriesInRenderingOrder[i];
                            seriesInRenderingOrder[i] = seriesInRenderingOrder[j];
                            seriesInRenderingOrder[j] = tmp;
                        }
                    }
                }
            }
        }

        int RenderingOrder(Series s)
        {
            if (s.IsAreaKind)
            {
                return 1;
            }
            if (s.IsBarKind)
            {
                return 2;
            }
            if (s.IsLineKind)
            {
                return 3;
            }
            return 4;
        }
        /// <summary>
        /// A hidden composite adds nothing. Pie charts use the composite's own "Main" visual when
        /// one was built, and otherwise each sub-series adds its non-bar visuals. XY charts either
        /// keep declared order or use the layered order of PopulateXYSeriesVisualSmart.
        /// </summary>
        internal void PopulateMainVisual(Canvas mainCanvas)
        {
            if (!Visible)
            {
                return;
            }
            if (OwningChart is PieChart)
            {
                FrameworkElement v = ObjectModelNode.Visual["Main"] as FrameworkElement;
                if (v != null)
                {
                    mainCanvas.Children.Add(v);
                    return;
                }
                PopulateMainVisualNonBars(mainCanvas);
                return;
            }
            if (ToRenderSeriesInSpecifiedOrder)
            {
                PopulateXYSeriesVisualInSpecifiedOrder(mainCanvas);
                return;
            }

            PopulateXYSeriesVisualSmart(mainCanvas);
        }

        /// <summary>
        /// False when there is no chart or the chart is not an XYChart.
        /// </summary>
        internal bool ToRenderSeriesInSpecifiedOrder
        {
            get
            {
                return Chart != null && Chart is XYChart && (Chart as XYChart).RenderSeriesInSpecifiedOrder;
            }
        }

        /// <summary>
        /// Adds walls of direct Area series first, so they sit under everything. Then it adds each
        /// series' visuals in declared order, recursing into composites. Area2D series have no wall
        /// pass, and a nested composite runs its own wall pass during the second loop.
        /// </summary>
        void PopulateXYSeriesVisualInSpecifiedOrder(Canvas mainCanvas)
        {
            for (int i = 0; i < SubSeries.Count; i++)
            {
                if (SubSeries[i].Visible)
                {
                    Series s = SubSeries[i] as Series;
                    if (s != null && s.ActualChartKind == ChartKind.Area)
                    {
                        FrameworkElement v = s.ObjectModelNode.Visual["AreaWall"] as FrameworkElement;
                        if (v != null)
                        {
                            mainCanvas.Children.Add(v);
                        }
                    }
                }
            }

            for (int i = 0; i < SubSeries.Count; i++)
            {
                if (SubSeries[i].Visible)
                {
                    Series s = SubSeries[i] as Series;
                    if (s != null)
                    {
                        if (s.ActualChartKind == ChartKind.Area || s.ActualChartKind == ChartKind.Area2D)
                        {
                            FrameworkElement v = s.ObjectModelNode.Visual["Main"] as FrameworkElement;
                            if (v != null)
                            {
                                mainCanvas.Children.Add(v);
                            }
                        }
                        else
                        {
                            s.PopulateMainVisualInSpecifiedOrder(mainCanvas);
                        }
                    }
                    else
                    {
                        (SubSeries[i] as CompositeSeries).PopulateXYSeriesVisualInSpecifiedOrder(mainCanvas);
                    }
                }
            }
        }

        /// <summary>
        /// Lays the visuals out so all area walls go under all area bodies, then all bars across
        /// the whole tree, then every other visual, whatever the declared order.
        /// </summary>
        void PopulateXYSeriesVisualSmart(Canvas mainCanvas)
        {
            PopulateAreas(mainCanvas, true);
            PopulateAreas(mainCanvas, false);

           
            Collection<DataPoint> barPoints = new Collection<DataPoint>();
            PopulateBarDataPointCollection(barPoints);
            SortBarsAndPopulateMainVisual(mainCanvas, barPoints);
            PopulateMainVisualNonBars(mainCanvas);
        }

        /// <summary>
        /// The flag picks "AreaWall" or "Main". Hidden series and hidden nested composites are
        /// skipped along with their whole subtree.
        /// </summary>
        internal void PopulateAreas(Canvas mainCanvas, bool addingWals)
        {
            for (int i = 0; i < SubSeries.Count; i++)
            {
                if (SubSeries[i].Visible)
                {
                    Series s = SubSeries[i] as Series;
                    if (s != null)
                    {
                        if (s.ActualChartKind == ChartKind.Area || s.ActualChartKind == ChartKind.Area2D)
                        {
                            FrameworkElement v = s.ObjectModelNode.Visual[addingWals ? "AreaWall" : "Main"] as FrameworkElement;
                            if (v != null)
                            {
                                mainCanvas.Children.Add(v);
                            }
                        }
                    }
                    else
                    {
                        (SubSeries[i] as CompositeSeries).PopulateAreas(mainCanvas, addingWals);
                    }
                }
            }
        }

        internal override bool HasDataPoints()
        {
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub.HasDataPoints())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void PopulateBarDataPointCollection(Collection<DataPoint> collection)
        {
            if (Visible)
            {
                foreach (SeriesBase sub in SubSeries)
                {
                    sub.PopulateBarDataPointCollection(collection);
                }
            }
        }

        internal override void PopulateMainVisualNonBars(Canvas canvas)
        {
            if (Visible)
            {
                foreach (SeriesBase sub in SubSeries)
                {
                    sub.PopulateMainVisualNonBars(canvas);
                }
            }
        }

        /// <summary>
        /// In 3D the bars are sorted by ascending distance from the viewpoint. The nearest gets
        /// ZIndex 0 and each farther one a lower value, so nearer bars draw on top. Example:
        /// distances [5, 2, 9] give the order 1, 0, 2 with ZIndex 0, -1, -2. Bars without a visual
        /// are skipped but still use up a ZIndex step. In 2D, the collection order is kept.
        /// </summary>
        void SortBarsAndPopulateMainVisual(Canvas barCanvas, Collection<DataPoint> barPoints)
        {
            int n = barPoints.Count;
            if (n == 0)
            {
                return;
            }

            if (CoordinateSystem.Is3D)
            {
                int[] barWithDistance = new int[n];
                double[] distances = new double[n];
                for (int i = 0; i < n; i++)
                {
                    barWithDistance[i] = i;
                    distances[i] = barPoints[i].DistanceFromViewPoint();
                }
                Array.Sort<double, Int32>(distances, barWithDistance, null);
                for (int i = 0; i < n; i++)
                {
                    int bar = barWithDistance[i];
                    if (barPoints[bar].MainVisual != null)
                    {
                        barPoints[bar].MainVisual.SetValue(Canvas.ZIndexProperty, -i);
                        barCanvas.Children.Add(barPoints[bar].MainVisual);
                    }
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    if (barPoints[i].MainVisual != null)
                    {
                        barCanvas.Children.Add(barPoints[i].MainVisual);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the element named visualName from each data point in the inclusive visible index
        /// range Ix0Visible to Ix1Visible. It then adds the series-level element stored under the
        /// sub-series Id in this composite's visual, only if that element has no parent yet, and
        /// recurses into visible nested composites.
        /// </summary>
        internal void PopulateCanvasByVisualName(string visualName, Canvas canvas)
        {
            if (canvas == null)
            {
                return;
            }
            Chart.TraceEnter("PopulateCanvasByVisualName()");
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub.Visible)
                {
                    if (sub is CompositeSeries)
                    {
                        (sub as CompositeSeries).PopulateCanvasByVisualName(visualName, canvas);
                        continue;
                    }

                    Series s = (sub as Series);
                    if (s.ActualDataSourceCasche == null)
                    {
                        // Returns from the whole method, so later sub-series are not visited.
                        return;
                    }
                   
                    // only collect points corresponding to visible x range 
                    for (int i = s.Ix0Visible; i <= s.Ix1Visible; i++)
                    {
                        ChartVisual v = s.DataPoints[i].ObjectModelNode.Visual;
                        if (v != null)
                        {
                            FrameworkElement f = v[visualName] as FrameworkElement;
                            if (f != null)
                            {
                                canvas.Children.Add(f);
                            }
                        }
                    }

                    ChartVisual v0 = ObjectModelNode.Visual[sub.Id] as ChartVisual;
                    if (v0 != null)
                    {
                        FrameworkElement u = v0[visualName] as FrameworkElement;
                        if (u != null && u.Parent == null)
                        {
                            canvas.Children.Add(u);
                        }
                    }
                }
            }
            Chart.TraceExit("PopulateCanvasByVisualName()");
        }

        /// <summary>
        /// Counts visible sub-series that report at least one sharing series, so a nested composite
        /// counts as one however many it holds.
        /// </summary>
        internal override int NumberOfSeriesSharingXRange()
        {
            int n = 0;
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub.Visible)
                {
                    n += sub.NumberOfSeriesSharingXRange() > 0 ? 1 : 0;
                }
            }
            return n;
        }

        /// <summary>
        /// The owning chart's type decides when it is an XYChart or RadarChart. Otherwise Unknown
        /// sub-categories are ignored, the first known one is taken, and a different known one or
        /// any Conflicting result gives Conflicting.
        /// </summary>
        internal override ChartCategory GetChartCategory()
        {
            ChartBase c = OwningChart;

            if (c is XYChart)
            {
                return ChartCategory.XYChart;
            }
            if (c is RadarChart)
            {
                return ChartCategory.Radar;
            }

            ChartCategory cc = ChartCategory.Unknown;

            foreach (SeriesBase sub in SubSeries)
            {
                ChartCategory c2 = sub.GetChartCategory();
                if (c2 == ChartCategory.Conflicting)
                {
                    return ChartCategory.Conflicting;
                }
                if (c2 != ChartCategory.Unknown)
                {
                    if (cc == ChartCategory.Unknown)
                    {
                        cc = c2;
                    }
                    else if (cc != c2)
                    {
                        return ChartCategory.Conflicting;
                    }
                }
            }
            return cc;
        }

        /// <summary>
        /// Stops at the first sub-series that marks the event handled, so earlier sub-series take
        /// priority.
        /// </summary>
        internal override void HandleMouseLeftButtonDown(UIElement sender, MouseButtonEventArgs e)
        {
            foreach (SeriesBase sub in this.SubSeries)
            {
                sub.HandleMouseLeftButtonDown(sender, e);
                if (e.Handled)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Scans from the last series in rendering order to the first, so series drawn on top
        /// (lines before bars before areas) are hit first. The scan stops once a sub-series sets
        /// activeSeries.
        /// </summary>
        internal override void GetActiveObjects(Point position, ref Series activeSeries, ref DataPoint activePoint)
        {
            ChartCategory cc = GetChartCategory();
            for (int i = SeriesInRenderingOrder.Length - 1; i >= 0; i--)
            {
                SeriesBase sub = SeriesInRenderingOrder[i];
                if (sub.Visible)
                {
                    sub.GetActiveObjects(position, ref activeSeries, ref activePoint);
                    if (activeSeries != null)
                        {
                            return;
                        }
                    }
            }
        }

        /// <summary>
        /// False when this composite has its own Y axis. Otherwise true when any simple sub-series
        /// lacks one, or when a nested composite itself needs the global axis.
        /// </summary>
        internal bool NeedsGlobalYAxis()
        {
            if (OwnYAxis != null)
            {
                return false;
            }
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub is Series)
                {
                    if (sub.OwnYAxis == null)
                        return true;
                }
                else
                {
                    if ((sub as CompositeSeries).NeedsGlobalYAxis())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the depth-first position of s among simple series, with offset shared by ref
        /// across the recursion. Example: [A, C[B, D], E] searched for D with offset 0 gives A to
        /// 1, B to 2, then returns 2. When s is absent, the result is -1 and offset has grown by
        /// the number of simple series.
        /// </summary>
        internal int SeriesIndex(ref int offset, Series s)
        {
            for (int i = 0; i < SubSeries.Count; i++)
            {
                Series ss = SubSeries[i] as Series;
                if (ss != null)
                {
                    if (s == ss)
                        return offset;

                    offset = offset + 1;
                    continue;
                }

                CompositeSeries cs = SubSeries[i] as CompositeSeries;
                int index = cs.SeriesIndex(ref offset, s);
                if (index >= 0)
                {
                    return index;
                }
            }
            return -1;
        }

        

        /// <summary>
        /// Hidden sub-series and their subtrees contribute no legend items.
        /// </summary>
        internal override void PopulateLegendItemCollection(LegendItemCollection itemCollection, Legend legend)
        {
            foreach (SeriesBase sub in SubSeries)
            {
                if (sub.Visible)
                {
                    sub.PopulateLegendItemCollection(itemCollection, legend);
                }
            }
        }

        /// <summary>
        /// A hidden composite changes nothing, and hidden sub-series keep their point selection.
        /// </summary>
        public override void SelectAllPoints(bool select)
        {
            if (Visible)
            {
                foreach (SeriesBase sub in this.SubSeries)
                {
                    if (sub.Visible)
                    {
                        sub.SelectAllPoints(select);
                    }
                }
            }
        }

        /// <summary>
        /// Selects or deselects whole visible simple series at any depth; hidden series and hidden
        /// nested composites are left as they are.
        /// </summary>
        public void SelectAllSeries(bool select)
        {
            if (Visible)
            {
                foreach (SeriesBase sub in SubSeries)
                {
                    if (sub.Visible)
                    {
                        if (sub is CompositeSeries)
                        {
                            (sub as CompositeSeries).SelectAllSeries(select);
                        }
                        else
                        {
                            (sub as Series).Selected = select;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks each sub-series' Id before descending into it, so the first match in depth-first
        /// order wins; no match returns null.
        /// </summary>
        public SeriesBase GetSeries(string seriesBaseId)
        {
            foreach (SeriesBase sub in this.SubSeries)
            {
                if (sub.Id == seriesBaseId)
                {
                    return sub;
                }
               
                if (sub is CompositeSeries)
                {
                    SeriesBase s1 = (sub as CompositeSeries).GetSeries(seriesBaseId);
                    if (s1 != null)
                    {
                        return s1;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Property lookup by name resolves to a series Id anywhere in the subtree, and returns
        /// null when none matches.
        /// </summary>
        public object GetProperty(string name)
        {
            return GetSeries(name);
        }

        /// <summary>
        /// Any change drops the cached rendering order. Each added series is registered as a
        /// "SubSeries" child node, gets this composite as owner and, when one is set, this
        /// composite's context.
        /// </summary>
        void SubSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            seriesInRenderingOrder = null;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                IEnumerator items = e.NewItems.GetEnumerator();
                while (items.MoveNext())
                {
                    SeriesBase s = items.Current as SeriesBase;
                    if (s != null)
                    {
                        ObjectModelNode.AddCollectionPropertyChild(s.ObjectModelNode, "SubSeries");
                        s.Owner = this;
                        if (this.Context != null)
                        {
                            s.Context = this.Context;
                        }
                    }
                }
            }
            if (OwningChart != null)
            {
                // The palette is refreshed on every kind of change while attached, even when the
                // chart is not invalidated.
                OwningChart.UpdateDefaultPalette();
                // Series added, removed or cleared by the chart's user are preprocessed anew; the
                // background worker's own changes schedule nothing, nor does a dynamic series,
                // which the worker has the UI thread add while it runs.
                Series added = e.NewItems == null ? null : e.NewItems[0] as Series;
                // Only the first new item decides. Remove and Reset changes carry no new items, so
                // they invalidate whenever the call is on the UI thread.
                if (OwningChart.Dispatcher.CheckAccess() && (added == null || added.DynamicParent == null))
                    OwningChart.InvalidateSeriesAndChartVisual("SubSeries changed");
            }
        }

    }
}
