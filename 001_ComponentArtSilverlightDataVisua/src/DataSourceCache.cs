using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Caches the items of a data source with their logical x-values. Each value is computed lazily
    /// on first use, and NaN marks a slot not yet computed. Lookups assume the items are in
    /// ascending x order, so the scan sorts them when the sampled values show they are not.
    /// </summary>
    internal class DataSourceCache
    {
        System.Collections.IList items;
        string xPath;
        double[] logical;
        PropertyBinding BP;
        // total number of accessed data points
        long _totalNumberOfPoints = 0;
        // number of already calculated data points that have been reused 
        long _numberOfReusedPoints = 0;
        // percentage of already calculated data points that have been reused 
        double _reusedPercentage = 0;

        /// <summary>
        /// With subsampling the working set is capped at 500 points; without it, it equals the item
        /// count (0 for a null list). A null list gives an empty, unpopulated cache that AddItem
        /// fills before FinishDataSourceScan runs. Without a dimension, one is created from the
        /// first item's x-value.
        /// </summary>
        public DataSourceCache(DataDimension dimension, System.Collections.IList items, string xPath, bool subsamplingEnabled)
        {
            XDimension = dimension;
            this.xPath = xPath;
            this.SubsamplingEnabled = subsamplingEnabled;
            if (subsamplingEnabled)
            {
                WorkingSetSize = 500;
            }
            else
            {
                WorkingSetSize = items == null ? 0 : items.Count;
            }

            if (items == null)
            {
                this.items = new System.Collections.ObjectModel.Collection<object>();
                IsPopulated = false;
            }
            else
            {
                if (dimension == null && items.Count > 0)
                {
                    CreateXDimension(items[0]);
                }
                this.items = items;
                FinishDataSourceScan();
            } 
        }

        //Note: data source cache handles its XDimension property on its own; no reference to ChartBase used here
        internal DataDimension XDimension { get; private set; }

        //Note: data source cache handles its XPath property on its own; no reference to ChartBase used here
        internal string XPath { get; set; }

        internal bool SubsamplingEnabled { get; private set; }

        public System.Collections.IList Items { get { return items; } }

        /// <summary>
        /// The first item added creates the x dimension when none exists. Adding is refused once
        /// the scan has finished.
        /// </summary>
        internal void AddItem(object item)
        {
            if (this.XDimension == null)
            {
                CreateXDimension(item);
            }
            if (IsPopulated)
            {
                throw new Exception("Implementation: Items cannot be added to a finished data source casche."); 
            }
            items.Add(item);
            if (!this.SubsamplingEnabled)
            {
                WorkingSetSize = items.Count;
            }
        }

        /// <summary>
        /// Computes both end values, then bisects down to depth 14 to check the order. If any
        /// sampled interval has its left value above its right one, all items are sorted and every
        /// value is computed. Otherwise only every (N / 10000)-th value and the last one are kept,
        /// e.g. N = 25000 gives a step of 2.
        /// </summary>
        internal void FinishDataSourceScan()
        {
            if (IsPopulated)
                return;

            // create the items array
            logical = new double[Math.Max(0, items.Count)];
            // The simplest case: no items
            if (items == null || items.Count == 0)
            {
                return;
            }

            // Calculate X-Coordinates in a Binary way. Sort if needed
            IsPopulated = true;            
            // Both ends must be known before the bisection compares them.
            logical[0] = LogicalX(0);
            int N = logical.Length;
            logical[N - 1] = LogicalX(N - 1);
            if (!PopulateLogicalXBinary(0, N - 1, 14))
            {
                SortInputItems();
                return;
            }
            // calculate every subsampleSize-th value now, the values between
            // are calculated when they are needed
            int subsampleSize = N / 10000;
            // Below 10000 items the quotient is 0; clamping to 1 computes every value and keeps
            // the modulo from dividing by zero.
            subsampleSize = Math.Max(1, subsampleSize);
            for (int i = 0; i < N; i++)
            {
                if (i % subsampleSize == 0 || i == N-1)
                {
                    logical[i] = LogicalX(i);
                }
                else
                {
                    // Logical() fills this slot on first access.
                    logical[i] = double.NaN; // will be populated when needed
                }
            }
        }

        internal bool IsPopulated { get; private set; }

        /// <summary>
        /// Returns the logical x of an item, computing and storing it on first access.
        /// </summary>
        internal double Logical(int ix)
        {
            if (double.IsNaN(logical[ix]))
            {
                logical[ix] = LogicalX(ix);
            }
            return logical[ix];
        }

        /// <summary>
        /// <para>Number of points that need to be populated from the data source at any time. </para>
        /// </summary>
        /// <remarks>
        /// <para>
        /// If subsampling is not enabled, the this is set to the number of data
        /// points to be displayed.  
        /// </para>
        /// <para>
        /// If subsampling is enabled, the working set size is the maximum
        /// a series can populate at a given time. 
        /// </para>
        /// </remarks>
        public int WorkingSetSize { get; set; }

        /// <summary>
        /// Item count between two logical values, found by binary search on both bounds.
        /// </summary>
        public int NumberOfPointsInNonReducedSubset(double log0, double log1)
        {
            return IndexAtLogical(log1) - IndexAtLogical(log0);
        }

        /// <summary>
        /// Fills series.DataPoints for the logical range log0..log1 with at most WorkingSetSize
        /// points, reusing existing points where they land on a slot. Returns at once when the
        /// series already holds one point per item.
        /// </summary>
        public void GetDataPoints(Series series, double log0, double log1, double minimalLogDistance)
        {
            var points = series.DataPoints;
            BP = null;
            var items = this.Items;
            if (points != null && (points.Count == items.Count))
            {
                return;
            }

            series.OwningChart.TraceEnter(series.Id + ".GetDataPoints(...) Log Range = " + string.Format("{0:N1} -- {1:N1}", log0, log1));
            int nPts;
            if (minimalLogDistance <= 0 || !this.SubsamplingEnabled)
            {
                nPts = items.Count;  // no instance to enforce working size 
            }
            else
            {
                // One point per minimal distance, e.g. range 0..100 with distance 0.5 gives 201
                // points.
                nPts = (int)((log1 - log0) / minimalLogDistance) + 1; 
            }
            // The step below divides by nPts - 1, so at least 2 points are asked for.
            nPts = Math.Min(this.WorkingSetSize, Math.Max(nPts, 2));
            // Every item fits, so every item becomes a point and nothing is thinned.
            if (items.Count <= nPts)
            {
                if (points == null)
                {
                    points = new DataPointCollection();
                    series.DataPoints = points;
                }
                else
                {
                    points.Clear();
                }
                for (int i = 0; i < items.Count; i++)
                {
                    points.Add(this.CreateDataPoint(i, series));
                }

                return;
            }
            double step = (log1 - log0) / (nPts - 1);  // logical step - the distance between points on the chart 
            // indices  of items for the beginning of each chart point. Indices are 
            // shifted by 1. This is done to distinguish between a zero value in the 
            // array (not yet set) and the first item index.
            // Note: NEVER write into this array directy, only use FillIndicesBinary  
            var x = new int[nPts];
            int q;
            int n;        

            // Calculate indices 
            if (points != null && points.Count > 0)
            {   
                for (q = 0; q < points.Count; q++)
                {
                    // Slot of an existing point, e.g. log0 = 0, step = 2 and logical 5 gives slot
                    // 2. A negative entry -(q + 1) marks reused point q, a positive one an item
                    // index + 1, and zero an unset slot.
                    n = (int)((Logical(points[q].DataSourceIndex) - log0) / step);
                    if (0 <= n && n < nPts)
                    {
                        x[n] = -(q + 1);
                    }
                }
            }
         
            if (x[0] == 0)
            {
                x[0] = IndexAtLogical(log0) + 1;
            }
            if (x[nPts - 1] == 0)
            {
                // The end index is clamped to the last item.
                int e = IndexAtLogical(log1) + 1;
                x[nPts - 1] = Math.Min(this.Items.Count - 1, e) + 1;
            }
            // Depends on the end slots being set; the fill compares them.
            this.FillIndicesBinary(x, 0, nPts - 1, log0, step);
            series.OwningChart.Trace(series.Id + ".GetDataPoints(...) Indices Range = " + (x[0] - 1) + " -- " + (x[nPts - 1] - 1) + " nPts=" + nPts);

            // Now we know how the data should be devided
            // Time to create or reuse data points 
            DataPointCollection newData = new DataPointCollection();
            for (int i = 0; i < nPts; i++)
            {
                if (i > 0)
                {
                    // Reused entries are turned into item index + 1, so they compare with new
                    // entries on the same scale.
                    var i0 = x[i - 1];
                    if (i0 < 0)
                    {
                        i0 = points[-i0 - 1].DataSourceIndex + 1;
                    }
                    var iNew = x[i];
                    if (iNew < 0)
                    {
                        iNew = points[-iNew - 1].DataSourceIndex + 1;
                    }
                    // Neighbouring slots on the same item would give a duplicate point.
                    if (i0 == iNew)
                    {
                        // Both points are the same.
                        continue;
                    }
                }
                _totalNumberOfPoints++;
                if (x[i] < 0)
                {   // point has been calculated.
                    _numberOfReusedPoints++;
                    newData.Add(points[-x[i] - 1]);
                }
                else
                {   // create new point
                    newData.Add(this.CreateDataPoint(x[i] - 1, series));
                }
            }
            // The counters are fields, so this percentage is cumulative over all calls; it only
            // feeds the trace.
            _reusedPercentage = (100.0 * _numberOfReusedPoints) / _totalNumberOfPoints;
            series.DataPoints = newData;
            series.OwningChart.Trace(series.Id + ".GetDataPoints - Selected points x-range = " + newData[0].X +
            " -- " + newData[newData.Count - 1].X);
            series.OwningChart.Trace(series.Id + ".GetDataPoints(...) Selected points log-range = "
                + string.Format("{0:N1} -- {1:N1}", XDimension.Logical(newData[0].X)
                , XDimension.Logical(newData[newData.Count - 1].X)));
            series.OwningChart.TraceExit(series.Id + ".GetDataPoints - reusage = " + string.Format("{0:N1}", _reusedPercentage) + " Number of points = " + newData.Count);
        }

        /// <summary>
        /// Fills the slots between i0 and i1 by bisection. When both ends hold the same entry,
        /// every slot between takes it without a search; this relies on ascending logical values.
        /// </summary>
        private void FillIndicesBinary(int[] indices, int i0, int i1, double log0, double logStep)
        {
            if (indices[i0] == indices[i1])
            {   // no need for binary scan
                for (int j = i0 + 1; j < i1; j++)
                {
                    indices[j] = indices[i0];
                }
                return;
            }
            int i = (i0 + i1) / 2;
            // Set slots, including reused points, are kept.
            if (indices[i] == 0)
            {
                var log = log0 + i * logStep;
                indices[i] = IndexAtLogical(log) + 1;
            }
            if (i > i0 + 1)
            {
                FillIndicesBinary(indices, i0, i, log0, logStep);
            }
            if (i1 > i + 1)
            {
                FillIndicesBinary(indices, i, i1, log0, logStep);
            }
        }

        /// <summary>
        /// Binds a new point to item xItem. It is marked Missing when any configured path (Y,
        /// From/To or Open/Close/Low/High) yields null.
        /// </summary>
        internal DataPoint CreateDataPoint(int xItem, Series series)
        {
            bool withY = !string.IsNullOrEmpty(series.YPathInternal);
            bool withFrom = !string.IsNullOrEmpty(series.FromPathInternal);
            bool withHigh = !string.IsNullOrEmpty(series.HighPathInternal);
            var dp = new DataPoint();
            dp.Series = series;
            dp.BindToData(this.items[xItem]);
            if ((withY && dp.Y == null) ||
                (withFrom && (dp.From == null || dp.To == null)) ||
                (withHigh && (dp.Open == null || dp.Close == null || dp.Low == null || dp.High == null)))
            {
                dp.State = DataPointState.Missing;
            }

            dp.DataSourceIndex = xItem;
            return dp;
        }

        public object this[int ix] { get { return this.items[ix]; } }

        public int IndexAtLogical(double logValue)
        {
            return IndexAtLogical(logValue, 0, logical.Length - 1);
        }

        /// <summary>
        /// Returns false at the first sampled interval that is out of order. Depth 0 and adjacent
        /// indices stop with true, so the order is sampled, not proven.
        /// </summary>
        internal bool PopulateLogicalXBinary(int x0, int x1, int depth)
        {
            if (logical[x0] > logical[x1])
            {
                // sort algorithm should be applied
                return false;
            }
            if (depth == 0)
            {
                return true;
            }
            if (x1 == x0 + 1)
            {
                return true;
            }
            int i = (x1 + x0) / 2;
            logical[i] = LogicalX(i);
            return PopulateLogicalXBinary(x0, i, depth - 1) && PopulateLogicalXBinary(i, x1, depth - 1);
        }

        /// <summary>
        /// Find index in data source values that correspond to logValue in x-log-space.
        /// Return the highest index of a value not smaller than logValue
        /// or the lowest index of a value greater than logValue.
        /// </summary>
        /// <param name="logValue">
        /// Find this log value.
        /// </param>
        /// <param name="x0">
        /// First index in binary search.
        /// </param>
        /// <param name="x1">
        /// Last index in binary search.
        /// </param>
        /// <returns>Index of the Highest item that is smaller than or equal to logValue</returns>
        internal int IndexAtLogical(double logValue, int x0, int x1)
        {
            // Ranges over 4 items are halved. Logical() computes only the values on the search
            // path.
            if (x1 - x0 > 4)
            {
                int x = (x1 + x0) / 2;
                if (Logical(x) >= logValue)
                {   // search in the lower half
                    return IndexAtLogical(logValue, x0, x);
                }
                else
                {   // search in the upper half
                    return IndexAtLogical(logValue, x, x1);
                }
            }
            // very small subset
            for (int i = x0 + 1; i <= x1; i++)
            {
                // Returns x0 when logValue is below every later value, and x1 when none exceeds
                // it.
                if (Logical(i) > logValue)
                {
                    return i - 1;
                }
            }
            return x1;
        }

        /// <summary>
        /// One binding is reused by moving its DataContext. GetDataPoints resets BP to null, so the
        /// next call builds a new one.
        /// </summary>
        internal double LogicalX(int i)
        {
            if (BP == null)
            {
                BP = new PropertyBinding(this.xPath, items[i]);
            }
            else
            {
                BP.DataContext = items[i];
            }
            return XDimension.Logical(BP.Value);
        }

        private void CreateXDimension(object item)
        {
            if (XDimension == null)
            {
                if (BP == null)
                {
                    BP = new PropertyBinding(xPath, item);
                }
                else
                {
                    BP.DataContext = item;
                }
                XDimension = DataDimension.CreateDimension(BP.Value, true);
            }
        }

        /// <summary>
        /// Computes every logical value and sorts it, carrying the original indices along, e.g.
        /// logical [3, 1, 2] gives isOld [1, 2, 0]. The items are rebuilt in that order into a new
        /// collection; the list passed in is left as it was.
        /// </summary>
        private void SortInputItems()
        {   // sorted index values for every point, the i-th one contain the old 
            // index of the i-th point in the sorted Collection of Items
            int[] isOld = new int[this.logical.Length];
            int i;
            for (i = 0; i < this.logical.Length; i++)
            {
                this.logical[i] = LogicalX(i);
                isOld[i] = i;
            }
            Array.Sort<double, int>(this.logical, isOld);
            var sortedItems = new System.Collections.ObjectModel.Collection<object>();
            for (int i1 = 0; i1 < this.logical.Length; i1++)
            {
                sortedItems.Add(Items[isOld[i1]]);
            }
            items = sortedItems;
        }
    }

}
