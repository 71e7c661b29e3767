/*
 * Builds an MDX query string from an MdDataSource and appends every clause, in order, to one
 * shared StringBuilder. ConstructQuery first collects the unique names of all hierarchies on the
 * axes. It then writes a WITH clause of aggregated calculated members for inclusive filters on
 * hierarchies that are not on any axis, and after that the SELECT axes, FROM and WHERE clauses.
 * Each axis's member tree is flattened into a DimensionSet (axis position → depth → member names),
 * which is rendered as a CROSSJOIN of HIERARCHIZE expressions. The filterSets list carries the
 * calculated member names from ConstructFilterSets to ConstructWhereClause, so the filter step
 * must run before the other clauses are written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ComponentArt.Silverlight.DataVisualization.Data.MD;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    /// <summary>
    /// Provides logic to construct an MDX query from an <see cref="MdDataSource"/>
    /// and to construct hierarchical member sets per axis. The axis member sets
    /// are a compacted form of the MDX query format.
    /// </summary>
    public class XmlaQueryBuilder
    {
        #region Query constructor methods

        /// <summary>
        /// Constructs an MDX query from an <see cref="MdDataSource"/>
        /// object. If the measure dimension of the cube is placed on an axis,
        /// the measure specifications on the <paramref name="mdDataSource"/>
        /// object replace the measures on that axis; otherwise they are placed
        /// in the WHERE clause.
        /// </summary>
        /// <param name="mdDataSource">The definition of the MD data to represent
        /// on the chart.</param>
        /// <returns>A fully formed MDX query representation of the
        /// <paramref name="mdDataSource"/> object.</returns>
        public static string ConstructQuery(MdDataSource mdDataSource)
        {
            StringBuilder query = new StringBuilder();
            List<string> filterSets = new List<string>();
            // Starts empty so the axis builders get a usable, empty filter map when the data
            // source has no filters.
            HierarchyFilterSet hierarchyFilters = new HierarchyFilterSet();

            // Construct a hierarchy set from axes
            AxisHierarchySet axisHierarchies = CreateAxisHierarchySet(mdDataSource.Axes);

            // Construct a hierarchy filter set
            if (mdDataSource.Filters.Count > 0)
            {
                // Keeps only member filters whose hierarchy sits on an axis. ConstructFilterSets
                // skips those hierarchies, so each filter is applied either inside its axis
                // (exclusive items) or as a WHERE slicer member (inclusive items).
                hierarchyFilters = CreateHierarchyFilterSet(mdDataSource.Filters, axisHierarchies);
                // Runs before any SELECT text is appended because the WITH clause it may write has
                // to come first in the query.
                ConstructFilterSets(query, mdDataSource.Filters, filterSets, hierarchyFilters);
            }

            // Determine if an explicit set of measures was requested or if the complete set 
            // of measures should be returned. MSAS allows for measures to return on an
            // axis (usually on rows or columns), so when this is the case the equivalent
            // of an "all measures" query cannot be returned if the measures are already
            // one of the axes hierarchies.
            string measureDimension = GetMeasureDimensionUniqueName(mdDataSource.Cube);
            // False when the cube is null or has no MeasureDimension, because
            // GetMeasureDimensionUniqueName then returns null.
            bool measureDimensionIsOnAxis = measureDimension != null && axisHierarchies.Contains(measureDimension);
            MeasureCollection measures = mdDataSource.Measures;

            // If the measure hierarchy is already on an axis, then the requested
            // measures replace the measures on that axis.
            if (measureDimensionIsOnAxis)
            {
                // Passing the measures lets the axis that carries the measure hierarchy list the
                // requested measures instead of its own members.
                ConstructSelectClause(query, mdDataSource.Axes, measures, measureDimension, hierarchyFilters);
            }
            // If the measure hierarchy is not already on an axis, then default 
            // to one of two other behaviors: display all measures or explictly
            // set query measures. Query measures are already set as a WHERE clause.
            else
            {
                ConstructSelectClause(query, mdDataSource.Axes, null, null, hierarchyFilters);
            }

            ConstructFromClause(query, mdDataSource.CubeName);
            // Measures go into the WHERE clause only when no axis already carries them; passing
            // null otherwise keeps them from appearing twice.
            ConstructWhereClause(query, filterSets, measureDimensionIsOnAxis ? null : measures);

            return query.ToString();
        }

        /// <summary>
        /// Axes are separated by commas, and each axis's index becomes its ON ordinal, so the first
        /// axis is written ON 0, the second ON 1, and so on.
        /// </summary>
        private static void ConstructSelectClause(StringBuilder query, AxisCollection axes, MeasureCollection measures, string measureDimension, HierarchyFilterSet hierarchyFilters)
        {
            query.Append("SELECT ");

            for (int i = 0; i < axes.Count; i++)
            {
                if (i > 0)
                {
                    query.Append(", ");
                }

                ConstructAxis(query, i, axes[i], measures, measureDimension, hierarchyFilters);
            }
        }

        private static void ConstructFromClause(StringBuilder query, string cubeName)
        {
            query.Append(" FROM [");
            // Doubling "]" escapes it inside a bracketed identifier, so "A]B" becomes [A]]B]. A
            // null cube name writes "[]".
            query.Append(cubeName != null ? cubeName.Replace("]", "]]") : null);
            query.Append("]");
        }

        /// <summary>
        /// Writes nothing when there are no filter sets and no measures. Otherwise it slices by
        /// every filter calculated member and by one set holding all the measures.
        /// </summary>
        private static void ConstructWhereClause(StringBuilder query, List<string> filterSets, MeasureCollection measures)
        {
            bool hasMeasures = measures != null && measures.Count > 0;

            if (filterSets.Count == 0 && !hasMeasures)
            {
                return;
            }

            query.Append(" WHERE ");

            // Counts the slicer items. Two filter sets plus measures give three items, which
            // produce "CROSSJOIN( f0, f1, { m1, m2 } )". A single filter set alone is written
            // bare.
            bool needCrossjoin = (filterSets.Count + (hasMeasures ? 1 : 0)) > 1;

            if (needCrossjoin)
            {
                query.Append("CROSSJOIN( ");
            }

            bool initItem = true;

            foreach (string filterSet in filterSets)
            {
                // initItem stays true until the first item is written, so a comma comes only
                // between items. It is also checked before the measure set is added.
                if (!initItem) query.Append(", ");
                initItem = false;

                query.Append(filterSet);
            }

            if (hasMeasures)
            {
                if (!initItem) query.Append(", ");

                query.Append("{ ");

                bool initMeasure = true;

                foreach (Measure measure in measures)
                {
                    if (!initMeasure) query.Append(", ");
                    initMeasure = false;

                    query.Append(measure.UniqueName);
                }

                query.Append(" }");
            }

            if (needCrossjoin)
            {
                query.Append(" )");
            }
        }

        /// <summary>
        /// Indexing by hierarchy name means that, when several member filters target the same axis
        /// hierarchy, the last one in the collection wins.
        /// </summary>
        private static HierarchyFilterSet CreateHierarchyFilterSet(FilterCollection filters, AxisHierarchySet axisHierarchies)
        {
            HierarchyFilterSet hfs = new HierarchyFilterSet();

            foreach (Filter filter in filters)
            {
                if (filter is MemberFilter)
                {
                    MemberFilter rowFilter = filter as MemberFilter;

                    if (axisHierarchies.Contains(rowFilter.Hierarchy.UniqueName))
                    {
                        hfs[rowFilter.Hierarchy.UniqueName] = rowFilter;
                    }
                }
            }

            return hfs;
        }

        /// <summary>
        /// Collects the unique name of every hierarchy on every axis. A hierarchy used on two axes
        /// is stored once.
        /// </summary>
        private static AxisHierarchySet CreateAxisHierarchySet(AxisCollection axes)
        {
            AxisHierarchySet hierarchySet = new AxisHierarchySet();

            foreach (Axis axis in axes)
            {
                foreach (IUniqueMember hierarchy in axis.AxisHierarchies)
                {
                    hierarchySet.Add(hierarchy.UniqueName);
                }
            }

            return hierarchySet;
        }
       
        /// <summary>
        /// Produces text such as "WITH MEMBER h.[FilterSet0] AS AGGREGATE( { a, b } ) MEMBER ...".
        /// needWith writes the WITH keyword once, and sequence is shared by all filters, so the
        /// generated names are unique within the query. Exclusive items are ignored here, and a
        /// filter with no inclusive item writes nothing and adds no filter set.
        /// </summary>
        private static void ConstructFilterSets(StringBuilder query, FilterCollection filters, List<string> filterSets, HierarchyFilterSet hierarchyFilters)
        {
            bool needWith = true;
            int sequence = 0;

            foreach (Filter filter in filters)
            {
                if (filter is MemberFilter)
                {
                    MemberFilter memberFilter = filter as MemberFilter;

                    if (!hierarchyFilters.ContainsKey(memberFilter.Hierarchy.UniqueName) && memberFilter.Items.Count != 0)
                    {
                        bool beginAggregation = true;

                        foreach (MemberFilterItem item in memberFilter.Items)
                        {
                            if (item.FilterType == MemberFilterType.Inclusive)
                            {
                                if (needWith)
                                {
                                    needWith = false;
                                    query.Append("WITH ");
                                }

                                if (beginAggregation)
                                {
                                    beginAggregation = false;

                                    query.Append("MEMBER ");

                                    // For a hierarchy [H] at sequence 0 this gives
                                    // "[H].[FilterSet0]". The name is also recorded so the WHERE
                                    // clause can slice by it.
                                    string filterSet = string.Format("{0}.[FilterSet{1}]", memberFilter.Hierarchy.UniqueName, sequence++);
                                    filterSets.Add(filterSet);

                                    query.Append(filterSet);
                                    query.Append(" AS AGGREGATE( { ");
                                }
                                else
                                {
                                    query.Append(", ");
                                }

                                query.Append(item.Member.UniqueName);
                            }
                        }

                        // Closes the AGGREGATE only when this filter actually opened a MEMBER
                        // definition.
                        if (!beginAggregation)
                        {
                            query.Append(" } ) ");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the axis in "NON EMPTY { ... } DIMENSION PROPERTIES ... ON n". A raw Expression is
        /// inserted verbatim only when the axis is an Olap.Xmla.MD.Axis with no members and no
        /// hierarchies. In every other case the member tree is flattened and rendered.
        /// </summary>
        private static void ConstructAxis(StringBuilder query, int axisOrdinal, Axis axis, MeasureCollection measures, string measuresUniqueName, HierarchyFilterSet hierarchyFilters)
        {
            query.Append("NON EMPTY { ");

            if (axis.Members.Count == 0 && axis.AxisHierarchies.Count == 0 && axis is Olap.Xmla.MD.Axis && (axis as Olap.Xmla.MD.Axis).Expression != null)
            {
                query.Append((axis as Olap.Xmla.MD.Axis).Expression);
            }
            else
            {
                // Generate a hierarchical dimension set on this axis (must be homogenous)
                MemberNodeCollection root = axis.Members;
                // The trigger is the first node flagged IsTrigger in a depth-first walk. If it is
                // collapsed, its descendants are left out and drill-down is cleared at its level.
                MemberNode triggerNode = GetTriggerNode(root);

                // Construct a dimension to ordinal mapping, so that the hierarchies hierarchy members
                // can be written to the query in the order that they are defined in the axis
                DimensionOrderSet dimensionOrders = CreateDimensionOrderSet(axis);
                
                // Construct a hierarchical dimension set for computing the degenerate axis
                // expression from the axis members property
                DimensionSet dimensions = CreateDimensionSet(root, triggerNode, dimensionOrders);

                // Construct the axis query from the dimension set
                ConstructAxis(query, axisOrdinal, dimensions, measures, measuresUniqueName, hierarchyFilters);
            }

            query.Append(" } DIMENSION PROPERTIES CHILDREN_CARDINALITY, PARENT_UNIQUE_NAME ON ");
            query.Append(axisOrdinal.ToString());
        }

        /// <summary>
        /// Maps each axis hierarchy's unique name to its position in AxisHierarchies. That position
        /// becomes the dimension ordinal that controls CROSSJOIN order.
        /// </summary>
        private static DimensionOrderSet CreateDimensionOrderSet(Axis axis)
        {
            DimensionOrderSet set = new DimensionOrderSet();
            
            for (int i = 0; i < axis.AxisHierarchies.Count; i++)
            { 
                set[axis.AxisHierarchies[i].UniqueName] = i; 
            }

            return set;
        }

        /// <summary>
        /// Emits one set per dimension ordinal, starting at 0, and joins them with CROSSJOIN when
        /// there is more than one key. The loop stops at the first missing ordinal.
        /// </summary>
        private static void ConstructAxis(StringBuilder query, int axisOrdinal, DimensionSet dimensionSet, MeasureCollection measures, string measuresUniqueName, HierarchyFilterSet hierarchyFilters)
        {
            bool needCrossjoin = dimensionSet.Keys.Count > 1;

            if (needCrossjoin)
            {
                query.Append("CROSSJOIN( ");
            }

            bool initCrossjoin = true;
            int dimensionOrdinal = -1;
            
            // Pre-incrementing from -1 makes the first ordinal checked 0.
            while (dimensionSet.ContainsKey(++dimensionOrdinal))
            {
                if (!initCrossjoin)
                {
                    query.Append(", ");
                }

                HierarchySet hierarchySet = dimensionSet[dimensionOrdinal];

                // Only the first depth-0 name is tested. If it starts with the measure dimension's
                // unique name, the whole hierarchy is replaced by the requested measures and the
                // HIERARCHIZE output is skipped through continue.
                if (measures != null && measures.Count > 0)
                {
                    bool usesMeasures = false;

                    // The loop body runs at most once, because both paths break. It acts as "take
                    // the first element if any".
                    foreach (string uniqieName in hierarchySet[0])
                    {
                        if (!uniqieName.StartsWith(measuresUniqueName)) break;

                        query.Append("{ ");

                        bool initMeasure = true;

                        foreach (Measure measure in measures)
                        {
                            if (!initMeasure) { query.Append(", "); }
                            initMeasure = false;

                            query.Append(measure.UniqueName);

                        }

                        query.Append(" }");

                        usesMeasures = true;
                        break;
                    }

                    if (usesMeasures)
                    {
                        initCrossjoin = false;
                        continue;
                    }
                }

                // Each remaining hierarchy becomes HIERARCHIZE( [INTERSECT(] [DRILLDOWNMEMBER( {
                // root }, ] { members } [, RECURSIVE )] [, VISUALTOTALS(...) )], POST ). Every
                // optional part is opened and closed by the matching checks below.
                query.Append("HIERARCHIZE( ");
                List<string> intersectFilter = new List<string>();
                
                // Looks only at the first depth-0 name. For each filtered hierarchy whose name is
                // a prefix of it, the exclusive items are collected so their subtrees can later be
                // removed from the axis.
                foreach (string uniqueName in hierarchySet[0])
                {
                    foreach (string hierarchyUniqueName in hierarchyFilters.Keys)
                    {
                        if (uniqueName.StartsWith(hierarchyUniqueName))
                        {
                            foreach (MemberFilterItem item in hierarchyFilters[hierarchyUniqueName].Items)
                            {
                                if (item.FilterType == MemberFilterType.Exclusive)
                                {
                                    intersectFilter.Add(item.Member.UniqueName);
                                }
                            }

                            if (intersectFilter.Count > 0)
                            {
                                query.Append("INTERSECT( ");
                            }
                        }
                    }

                    break;
                }

                string axisHierarchyUniqueName = null;

                bool isDrilldown = hierarchySet.IsDrilldown;

                // Records the first depth-0 name as the root for the DESCENDANTS used by the
                // exclusion filter. In drill-down mode the same member is the one drilled.
                foreach (string uniqueName in hierarchySet[0])
                {
                    axisHierarchyUniqueName = uniqueName;

                    if (!isDrilldown) 
                    {
                        break;
                    }

                    query.Append("DRILLDOWNMEMBER( { ");
                    query.Append(uniqueName);
                    query.Append(" }, ");

                    break;
                }

                query.Append("{ ");

                bool initUnion = true;

                // Members from every depth are joined into one comma-separated set. The enclosing
                // HIERARCHIZE with POST then orders them by hierarchy, placing children before
                // their parents.
                foreach (int memberOrdinal in hierarchySet.Keys)
                {
                    MemberSet memberSet = hierarchySet[memberOrdinal];

                    foreach (string item in memberSet)
                    {
                        if (!initUnion)
                        {
                            query.Append(", ");
                        }

                        query.Append(item);
                        initUnion = false;
                    }
                }

                query.Append(" }");

                // Closes the DRILLDOWNMEMBER opened above, asking for recursive drilling through
                // the listed members.
                if (isDrilldown)
                {
                    query.Append(", RECURSIVE )");
                }

                // With root [H].[A] and excluded [H].[B] this appends ", VISUALTOTALS( EXCEPT(
                // DESCENDANTS( [H].[A],, SELF_AND_AFTER), { DESCENDANTS( [H].[B],, SELF_AND_AFTER)
                // } ) ) )". The last parenthesis closes the INTERSECT, so the axis keeps only
                // members outside the excluded subtrees.
                if (intersectFilter.Count > 0)
                {
                    bool left = true;

                    foreach (string uniqueName in intersectFilter)
                    {
                        if (left)
                        {
                            left = false;
                            query.Append(", VISUALTOTALS( EXCEPT( DESCENDANTS( ");
                            query.Append(axisHierarchyUniqueName);
                            query.Append(",, SELF_AND_AFTER), { ");
                        }
                        else
                        {
                            query.Append(", ");
                        }

                        query.Append("DESCENDANTS( ");
                        query.Append(uniqueName);
                        query.Append(",, SELF_AND_AFTER)");

                    }

                    query.Append(" } ) ) )");
                }

                query.Append(", POST )");

                initCrossjoin = false;
            }

            if (needCrossjoin)
            {
                query.Append(" )");
            }
        }

        /// <summary>
        /// After the recursive walk, any axis hierarchy that received no member nodes gets a
        /// depth-0 set holding just the hierarchy's unique name, with drill-down off. That fills in
        /// those ordinals so ConstructAxis reaches the later hierarchies.
        /// </summary>
        private static DimensionSet CreateDimensionSet(MemberNodeCollection memberNodes, MemberNode triggerNode, DimensionOrderSet dimensionOrderSet)
        {
            DimensionSet dimensions = new DimensionSet();

            CreateDimensionSet(memberNodes, triggerNode, dimensionOrderSet, dimensions, 0, 0);

            foreach (string hierarchyName in dimensionOrderSet.Keys)
            {
                if (!dimensions.ContainsKey(dimensionOrderSet[hierarchyName]))
                {
                    MemberSet members = new MemberSet();
                    members.Add(hierarchyName);

                    HierarchySet hierarchies = new HierarchySet();
                    hierarchies.Add(0, members);
                    hierarchies.IsDrilldown = false;

                    dimensions[dimensionOrderSet[hierarchyName]] = hierarchies;
                }
            }

            return dimensions;
        }

        /// <summary>
        /// Walks nodes that match dimensionOrdinal and recurses into their children with
        /// hierarchyOrdinal + 1 as the depth. A node with a higher DimensionOrdinal restarts the
        /// walk over the same collection at the next ordinal and depth 0.
        /// </summary>
        private static void CreateDimensionSet(MemberNodeCollection memberNodes, MemberNode triggerNode, DimensionOrderSet dimensionOrderSet, DimensionSet dimensionSet, int dimensionOrdinal, int hierarchyOrdinal)
        {
            foreach (MemberNode item in memberNodes)
            {
                if (item.DimensionOrdinal == dimensionOrdinal)
                {
                    int newDimensionOrdinal = dimensionOrdinal;
                    bool isTriggerNode = false;
                    string hierarchyName = item.Member.HierarchyName;

                    if (dimensionOrderSet.ContainsKey(hierarchyName))
                    {
                        // The node is filed under its hierarchy's position on the axis, not under
                        // its own DimensionOrdinal. Nodes whose hierarchy is not on the axis are
                        // not recorded, but their children are still walked.
                        newDimensionOrdinal = dimensionOrderSet[hierarchyName]; ;

                        if (!dimensionSet.ContainsKey(newDimensionOrdinal)) 
                            dimensionSet[newDimensionOrdinal] = new HierarchySet();
                        
                        HierarchySet hierarchies = dimensionSet[newDimensionOrdinal];

                        if (!hierarchies.ContainsKey(hierarchyOrdinal))
                            hierarchies[hierarchyOrdinal] = new MemberSet();
                        
                        MemberSet memberSet = hierarchies[hierarchyOrdinal];

                        // A node counts as the trigger only when its unique name matches the
                        // trigger node and the trigger is not expanded.
                        isTriggerNode = triggerNode != null && !triggerNode.IsExpanded && item.Member.UniqueName == triggerNode.Member.UniqueName;
                        // Any depth below 0 turns drill-down on. At depth 0 it is set by an
                        // expanded node but reset by a collapsed trigger: an expanded root gives
                        // true, and a later depth-0 collapsed trigger gives false.
                        hierarchies.IsDrilldown = 
                            hierarchyOrdinal > 0 ||
                            ((hierarchies.IsDrilldown || item.IsExpanded) && !isTriggerNode);

                        if (!memberSet.Contains(item.Member.UniqueName))
                        {
                            // Depth-0 members are always added. Deeper members are added only when
                            // they are leaves or expanded and are not the trigger, and duplicate
                            // names are skipped.
                            if (hierarchyOrdinal == 0 || ((!item.IsExpandable || item.IsExpanded) && !isTriggerNode))
                            {
                                memberSet.Add(item.Member.UniqueName);
                            }
                        }
                    }

                    // Skipping the children of a collapsed trigger drops its whole subtree from
                    // the query.
                    if (!isTriggerNode)
                    { 
                        CreateDimensionSet(item.Children, triggerNode, dimensionOrderSet, dimensionSet, dimensionOrdinal, hierarchyOrdinal + 1);
                    }
                }
                else if(item.DimensionOrdinal > dimensionOrdinal)
                {
                    CreateDimensionSet(memberNodes, triggerNode, dimensionOrderSet, dimensionSet, dimensionOrdinal + 1, 0);
                }
            }
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first node flagged IsTrigger, or null if
        /// none is found.
        /// </summary>
        private static MemberNode GetTriggerNode(MemberNodeCollection memberNodes)
        {
            foreach (MemberNode item in memberNodes)
            {
                if (item.IsTrigger)
                {
                    return item;
                }

                MemberNode triggerNode = GetTriggerNode(item.Children);

                if (triggerNode != null)
                {
                    return triggerNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the unique name of the first MeasureDimension in the cube, or null when the cube
        /// is null or has no measure dimension.
        /// </summary>
        private static string GetMeasureDimensionUniqueName(Cube cube)
        {
            if (cube != null)
            {
                foreach (DimensionBase dimension in cube.Dimensions)
                {
                    if (dimension is MeasureDimension)
                    {
                        return (dimension as MeasureDimension).UniqueName;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Type definitions

        /// <summary>
        /// Unique names of all hierarchies placed on any axis.
        /// </summary>
        private class AxisHierarchySet : HashSet<string> { }

        /// <summary>
        /// Axis hierarchy unique name to the member filter applied to it.
        /// </summary>
        private class HierarchyFilterSet : Dictionary<string, MemberFilter> { }

        /// <summary>
        /// Unique member names at one depth, with duplicates dropped.
        /// </summary>
        private class MemberSet : HashSet<string> { }

        /// <summary>
        /// Depth within a hierarchy to the member names at that depth. IsDrilldown selects the
        /// DRILLDOWNMEMBER form when the set is rendered.
        /// </summary>
        private class HierarchySet : Dictionary<int, MemberSet>
        {
            public bool IsDrilldown { get; set; }
        }

        /// <summary>
        /// Dimension ordinal, meaning a hierarchy's position on the axis, to its members by depth.
        /// </summary>
        private class DimensionSet : Dictionary<int, HierarchySet> { }

        /// <summary>
        /// Hierarchy unique name to its position in the axis's AxisHierarchies.
        /// </summary>
        private class DimensionOrderSet : Dictionary<string, int> { }

        #endregion
    }
}
