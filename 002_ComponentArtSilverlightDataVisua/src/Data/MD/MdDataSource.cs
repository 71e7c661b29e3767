/*
 * Reads a cube's structure through a chain of discover requests, each started from the previous
 * one's callback: dimensions, hierarchies, levels, measure groups, then measures. After that the
 * finished Cube is published and the first query runs. Refresh sends an execute request built from
 * the axes, measures and filters, hands each result axis's member tree to Axes and keeps the cell
 * set for GetCellData. Changes to those collections, and expanding or collapsing a result member,
 * call Refresh again; CubeState gates it, and queryNumber lets only the newest answer through. The
 * Get...Async methods are separate discover requests that report through their own events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla;
using ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{

    /// <summary>
    /// A cube of an XML for Analysis service and a query on it: the hierarchies and members on
    /// its axes, the measures and the filters. It reads the cube's structure once ServiceUri,
    /// CatalogName and CubeName are all set, and runs the query again whenever the query changes.
    /// </summary>
    public class MdDataSource
    {
        private Uri serviceUri;
        private string catalogName;
        private string cubeName;
        /// <summary>
        /// Result of the last query that succeeded. It stays null until one does, so GetCellData
        /// returns null before then.
        /// </summary>
        private MdDataSet data;
        /// <summary>
        /// Number of tuples on the first result axis. It is the row stride used to index cells and
        /// is recomputed from each new result.
        /// </summary>
        private int columnCount;
        /// <summary>
        /// Counts Refresh runs. Each run keeps its own number, and its answer is used only if no
        /// later run has started.
        /// </summary>
        private int queryNumber;

        public MdDataSource()
        {
            // Two empty axes. Axis i of a result replaces the members of Axes[i], and axis 0
            // supplies the column count, so it holds the columns.
            Axes = new AxisCollection() { new Axis(), new Axis() };
            Measures = new MeasureCollection();
            Filters = new FilterCollection();
            // Only the AxisHierarchies of these two axes are watched. Refresh replaces their
            // Members but never the axes themselves, so these subscriptions stay attached.
            foreach (Axis axis in Axes)
                axis.AxisHierarchies.CollectionChanged += Query_Changed;
            // Every change to measures or filters reruns the query. Until the cube is read,
            // Refresh returns at once.
            Measures.CollectionChanged += Query_Changed;
            Filters.CollectionChanged += Query_Changed;
        }

        /// <summary>
        /// Gets or sets the address of the XML for Analysis service.
        /// </summary>
        public Uri ServiceUri
        {
            get { return serviceUri; }
            set
            {
                serviceUri = value;
                // Each setter calls LoadCube, which starts a fresh structure read once all three
                // values are set, so they may be set in any order.
                LoadCube();
            }
        }

        public string CatalogName
        {
            get { return catalogName; }
            set
            {
                catalogName = value;
                LoadCube();
            }
        }

        /// <summary>
        /// Gets or sets the cube queried; once the service and the catalog are known too, setting
        /// any of the three reads the cube's structure from the service.
        /// </summary>
        public string CubeName
        {
            get { return cubeName; }
            set
            {
                cubeName = value;
                LoadCube();
            }
        }

        public Cube Cube { get; private set; }

        public AxisCollection Axes { get; private set; }

        public MeasureCollection Measures { get; private set; }

        public FilterCollection Filters { get; private set; }

        public ReadyState CubeState { get; private set; }

        public ReadyState DataState { get; private set; }

        public bool IsInitialized
        {
            // True only when the structure is read and the newest query has answered. A failed
            // query leaves DataState Uninitialized.
            get { return CubeState == ReadyState.Initialized && DataState == ReadyState.Initialized; }
        }

        /// <summary>
        /// Gets the error of the last request that failed, or null.
        /// </summary>
        public Exception Error { get; private set; }

        public event EventHandler<ReadyStateChangedEventArgs> CubeStateChanged;
        public event EventHandler<ReadyStateChangedEventArgs> DataStateChanged;
        public event EventHandler<GetCatalogsCompletedEventArgs> GetCatalogsCompleted;
        public event EventHandler<GetCubesCompletedEventArgs> GetCubesCompleted;
        public event EventHandler<GetMeasureGroupsCompletedEventArgs> GetMeasureGroupsCompleted;
        public event EventHandler<GetMeasureGroupDimensionsCompletedEventArgs> GetMeasureGroupDimensionsCompleted;
        public event EventHandler<GetMembersCompletedEventArgs> GetMembersCompleted;
        public event EventHandler<GetChildMembersCompletedEventArgs> GetChildMembersCompleted;

        /// <summary>
        /// Returns the cell where the tuple of the given row ordinal meets the tuple of the given
        /// column ordinal, or null where the cell is empty.
        /// </summary>
        public Cell GetCellData(int rowOrdinal, int columnOrdinal)
        {
            if (data == null)
                return null;
            // Cells are stored row by row. With 4 columns, row 2, column 3 is cell 2*4+3 = 11.
            // With a single axis the row ordinal is ignored and the column ordinal is the index.
            return data.CellData.GetCell(Axes.Count > 1 ? rowOrdinal * columnCount + columnOrdinal : columnOrdinal);
        }

        public void GetCatalogsAsync()
        {
            // After a failure the rows are empty, so the handler gets an empty list together with
            // the error. No user state is passed.
            Discover(RequestType.DBSCHEMA_CATALOGS, null, (rows, error) =>
            {
                if (GetCatalogsCompleted != null)
                    GetCatalogsCompleted(this, new GetCatalogsCompletedEventArgs(rows.Select(row => new Catalog() { Name = row["CATALOG_NAME"], Description = row["DESCRIPTION"] }).ToList(), error, null));
            });
        }

        public void GetCubesAsync()
        {
            // Restricted to the current catalog; the trailing arguments are name/value pairs of
            // restrictions.
            Discover(RequestType.MDSCHEMA_CUBES, null, (rows, error) =>
            {
                // A cube row without a caption is shown by its name.
                if (GetCubesCompleted != null)
                    GetCubesCompleted(this, new GetCubesCompletedEventArgs(rows.Select(row => new Cube() { Name = row["CUBE_NAME"], Caption = row["CUBE_CAPTION"] ?? row["CUBE_NAME"], Description = row["DESCRIPTION"] }).ToList(), error, null));
            }, "CATALOG_NAME", CatalogName);
        }

        public void GetMeasureGroupsAsync()
        {
            // Restricted to the current catalog and cube. ReadMeasureGroup sets only names and
            // description, so these groups carry no measures.
            Discover(RequestType.MDSCHEMA_MEASUREGROUPS, null, (rows, error) =>
            {
                if (GetMeasureGroupsCompleted != null)
                    GetMeasureGroupsCompleted(this, new GetMeasureGroupsCompletedEventArgs(rows.Select(row => ReadMeasureGroup(row)).ToList(), error, null));
            }, "CATALOG_NAME", CatalogName, "CUBE_NAME", CubeName);
        }

        /// <summary>
        /// Lists the cube's dimensions that the measure group can be sliced by.
        /// </summary>
        public void GetMeasureGroupDimensionsAsync(MeasureGroup measureGroup)
        {
            Discover(RequestType.MDSCHEMA_MEASUREGROUP_DIMENSIONS, null, (rows, error) =>
            {
                // The listing gives unique names only. They are matched against the dimensions
                // already read into Cube: names [Date] and [Product] against a cube of [Date] and
                // [Store] yield just [Date].
                HashSet<string> names = new HashSet<string>(rows.Select(row => row["DIMENSION_UNIQUE_NAME"]));
                // Before the cube is read nothing matches, and OfType skips the measure dimension.
                List<Dimension> dimensions = Cube == null ? new List<Dimension>() : Cube.Dimensions.OfType<Dimension>().Where(dimension => names.Contains(dimension.UniqueName)).ToList();
                if (GetMeasureGroupDimensionsCompleted != null)
                    GetMeasureGroupDimensionsCompleted(this, new GetMeasureGroupDimensionsCompletedEventArgs(dimensions, error, null));
            }, "CATALOG_NAME", CatalogName, "CUBE_NAME", CubeName, "MEASUREGROUP_NAME", measureGroup == null ? null : measureGroup.Name);
        }

        /// <summary>
        /// Lists the members of a level.
        /// </summary>
        public void GetMembersAsync(Level level)
        {
            Discover(RequestType.MDSCHEMA_MEMBERS, null, (rows, error) =>
            {
                // Members are bound to the level, and the level's list is replaced before the
                // event fires; after a failure the list ends empty.
                List<Member> members = rows.Select(row => ReadMember(row, level)).ToList();
                level.Members.Clear();
                level.Members.AddRange(members);
                if (GetMembersCompleted != null)
                    GetMembersCompleted(this, new GetMembersCompletedEventArgs(members, error, null));
            }, "CATALOG_NAME", CatalogName, "CUBE_NAME", CubeName, "LEVEL_UNIQUE_NAME", level.UniqueName);
        }

        /// <summary>
        /// Lists the children of a member; the user state comes back with the answer.
        /// </summary>
        public void GetChildMembersAsync(Member member, object userState)
        {
            // TREE_OP 1 asks for the children of the member named.
            Discover(RequestType.MDSCHEMA_MEMBERS, userState, (rows, error) =>
            {
                // Child members get no level. The caller's user state goes both to the request and
                // to the event.
                if (GetChildMembersCompleted != null)
                    GetChildMembersCompleted(this, new GetChildMembersCompletedEventArgs(rows.Select(row => ReadMember(row, null)).ToList(), error, userState));
            }, "CATALOG_NAME", CatalogName, "CUBE_NAME", CubeName, "MEMBER_UNIQUE_NAME", member.UniqueName, "TREE_OP", "1");
        }

        /// <summary>
        /// Runs the query and publishes its result on the axes; the answer to an earlier run that
        /// comes after a later one was started is dropped.
        /// </summary>
        public void Refresh()
        {
            // Nothing is queried before the cube's structure is read; LoadMeasures calls Refresh
            // once it is.
            if (CubeState != ReadyState.Initialized)
                return;
            // Example: runs 1 and 2 start before either answers. When run 1's answer arrives
            // queryNumber is 2, so that answer is dropped and only run 2's result is used.
            int number = ++queryNumber;
            SetDataState(ReadyState.Initializing);
            // ConstructQuery runs here, before the request is sent, while a member flagged by
            // Watch still has IsTrigger set.
            Request(XmlaMethod.Execute(XmlaQueryBuilder.ConstructQuery(this), CatalogName), null, (result, error) =>
            {
                if (number != queryNumber)
                    return;
                if (error != null)
                {
                    // A failed query keeps the previous data and axis members; only the state
                    // drops.
                    SetDataState(ReadyState.Uninitialized);
                    return;
                }
                data = new XmlaExecuteResponse(result).ReturnValue;
                // Only axes present on both sides are copied. An extra result axis is ignored, and
                // an extra entry in Axes keeps its old members.
                for (int i = 0; i < Axes.Count && i < data.Axes.Count; i++)
                {
                    // The result's member trees are taken over by reference. Watch hooks their
                    // expansion so that drilling down reruns the query.
                    Axes[i].Members = data.Axes[i].Members;
                    Watch(Axes[i].Members);
                }
                // CountTuples gives one more than the highest tuple ordinal on axis 0, so ordinals
                // 0 to 5 give 6 columns. With no axes it is 0.
                columnCount = data.Axes.Count > 0 ? CountTuples(data.Axes[0].Members) : 0;
                SetDataState(ReadyState.Initialized);
            });
        }

        private void LoadCube()
        {
            if (serviceUri == null || string.IsNullOrEmpty(catalogName) || string.IsNullOrEmpty(cubeName))
                return;
            // The cube is built apart and assigned to Cube only at the end of LoadMeasures, so
            // Cube never shows a half-read structure. Its caption starts as its name.
            SetCubeState(ReadyState.Initializing);
            Cube cube = new Cube() { Name = cubeName, Caption = cubeName };
            // Hierarchies keyed by unique name, so level rows find theirs without scanning
            // dimensions. A later duplicate name replaces the earlier entry here.
            Dictionary<string, Hierarchy> hierarchies = new Dictionary<string, Hierarchy>();
            // Every structure request is restricted to this catalog and cube.
            string[] restrictions = { "CATALOG_NAME", CatalogName, "CUBE_NAME", cubeName };
            Discover(RequestType.MDSCHEMA_DIMENSIONS, null, (dimensionRows, error1) =>
            {
                // A failed step sets the cube state back and stops the chain, so no later step
                // runs and Cube keeps its previous value.
                if (CubeFailed(error1))
                    return;
                foreach (IRowset row in dimensionRows)
                {
                    // Dimension type 2 is the measure dimension.
                    DimensionBase dimension = row["DIMENSION_TYPE"] == "2" ? (DimensionBase)new MeasureDimension() : new Dimension();
                    dimension.Name = row["DIMENSION_NAME"];
                    dimension.UniqueName = row["DIMENSION_UNIQUE_NAME"];
                    // A missing caption falls back to the name, here and for hierarchies, levels,
                    // measure groups and measures.
                    dimension.Caption = row["DIMENSION_CAPTION"] ?? dimension.Name;
                    dimension.Description = row["DESCRIPTION"];
                    if (dimension is Dimension)
                        ((Dimension)dimension).DefaultHierarchy = row["DEFAULT_HIERARCHY"];
                    cube.Dimensions.Add(dimension);
                }
                // Hierarchies are requested only once the dimensions are in, since each row is
                // attached by its dimension's unique name.
                Discover(RequestType.MDSCHEMA_HIERARCHIES, null, (hierarchyRows, error2) =>
                {
                    if (CubeFailed(error2))
                        return;
                    foreach (IRowset row in hierarchyRows)
                    {
                        // A row whose dimension was not read as an ordinary Dimension is skipped;
                        // this includes any row of the measure dimension.
                        Dimension dimension = cube.Dimensions.OfType<Dimension>().FirstOrDefault(d => d.UniqueName == row["DIMENSION_UNIQUE_NAME"]);
                        if (dimension == null)
                            continue;
                        // Origin "2" gives an attribute hierarchy; any other value, or none, gives
                        // a user hierarchy. A missing display folder becomes an empty string.
                        Hierarchy hierarchy = new Hierarchy()
                        {
                            Name = row["HIERARCHY_NAME"],
                            UniqueName = row["HIERARCHY_UNIQUE_NAME"],
                            Caption = row["HIERARCHY_CAPTION"] ?? row["HIERARCHY_NAME"],
                            DisplayFolder = row["HIERARCHY_DISPLAY_FOLDER"] ?? "",
                            Description = row["DESCRIPTION"],
                            DefaultMember = row["DEFAULT_MEMBER"],
                            HierarchyOrigin = row["HIERARCHY_ORIGIN"] == "2" ? HierarchyOrigin.AttributeHierarchy : HierarchyOrigin.UserHierarchy,
                            ParentDimension = dimension
                        };
                        dimension.Hierarchies.Add(hierarchy);
                        hierarchies[hierarchy.UniqueName] = hierarchy;
                    }
                    Discover(RequestType.MDSCHEMA_LEVELS, null, (levelRows, error3) =>
                    {
                        if (CubeFailed(error3))
                            return;
                        foreach (IRowset row in levelRows)
                        {
                            Hierarchy hierarchy;
                            // Dictionary.TryGetValue throws on a null key, so a row without a
                            // hierarchy name looks up the empty string instead and is skipped.
                            if (hierarchies.TryGetValue(row["HIERARCHY_UNIQUE_NAME"] ?? "", out hierarchy))
                                hierarchy.Levels.Add(new Level() { Name = row["LEVEL_NAME"], UniqueName = row["LEVEL_UNIQUE_NAME"], Caption = row["LEVEL_CAPTION"] ?? row["LEVEL_NAME"], LevelNumber = ToInt(row["LEVEL_NUMBER"]), ParentHierarchy = hierarchy });
                        }
                        // Measures are read last. LoadMeasures publishes the cube and starts the
                        // first query.
                        LoadMeasures(cube, restrictions);
                    }, restrictions);
                }, restrictions);
            }, restrictions);
        }

        private void LoadMeasures(Cube cube, string[] restrictions)
        {
            // Null if the cube listed no measure dimension. Measures and groups are still read
            // then, but are not attached to it.
            MeasureDimension measureDimension = cube.Dimensions.OfType<MeasureDimension>().FirstOrDefault();
            Discover(RequestType.MDSCHEMA_MEASUREGROUPS, null, (groupRows, error1) =>
            {
                if (CubeFailed(error1))
                    return;
                // Groups are read before the measures so that each measure row can be matched to
                // its group.
                List<MeasureGroup> groups = groupRows.Select(row => ReadMeasureGroup(row)).ToList();
                Discover(RequestType.MDSCHEMA_MEASURES, null, (measureRows, error2) =>
                {
                    if (CubeFailed(error2))
                        return;
                    foreach (IRowset row in measureRows)
                    {
                        // A measure is matched to a group by name. With no match it has no group,
                        // but it still joins the measure dimension.
                        MeasureGroup group = groups.FirstOrDefault(g => g.Name == row["MEASUREGROUP_NAME"]);
                        Measure measure = new Measure()
                        {
                            Name = row["MEASURE_NAME"],
                            UniqueName = row["MEASURE_UNIQUE_NAME"],
                            Caption = row["MEASURE_CAPTION"] ?? row["MEASURE_NAME"],
                            Description = row["DESCRIPTION"],
                            Expression = row["EXPRESSION"],
                            Units = row["MEASURE_UNITS"],
                            NumericPrecision = ToInt(row["NUMERIC_PRECISION"]),
                            NumericScale = ToInt(row["NUMERIC_SCALE"]),
                            ParentMeasureGroup = group,
                            ParentDimension = measureDimension
                        };
                        if (group != null)
                            group.Measures.Add(measure);
                        if (measureDimension != null)
                            measureDimension.Measures.Add(measure);
                    }
                    if (measureDimension != null)
                    {
                        foreach (MeasureGroup group in groups)
                        {
                            group.ParentDimension = measureDimension;
                            measureDimension.MeasureGroups.Add(group);
                        }
                    }
                    // Only now is the structure visible and the state Initialized, which lets this
                    // Refresh run.
                    Cube = cube;
                    SetCubeState(ReadyState.Initialized);
                    Refresh();
                }, restrictions);
            }, restrictions);
        }

        private static MeasureGroup ReadMeasureGroup(IRowset row)
        {
            return new MeasureGroup() { Name = row["MEASUREGROUP_NAME"], Caption = row["MEASUREGROUP_CAPTION"] ?? row["MEASUREGROUP_NAME"], Description = row["DESCRIPTION"] };
        }

        private static Member ReadMember(IRowset row, Level level)
        {
            return new Member() { Caption = row["MEMBER_CAPTION"] ?? row["MEMBER_NAME"], UniqueName = row["MEMBER_UNIQUE_NAME"], HierarchyName = row["HIERARCHY_UNIQUE_NAME"], Description = row["DESCRIPTION"], ParentLevel = level };
        }

        private static int ToInt(string value)
        {
            int number;
            // Null, empty or unparseable text gives 0, as for a missing NUMERIC_SCALE or
            // LEVEL_NUMBER.
            return int.TryParse(value, out number) ? number : 0;
        }

        private static int CountTuples(MemberNodeCollection nodes)
        {
            int count = 0;
            foreach (MemberNode node in nodes)
                count = Math.Max(count, Math.Max(node.Ordinal + 1, CountTuples(node.Children)));
            return count;
        }

        // A member expanded or collapsed on an axis triggers the next query.
        private void Watch(MemberNodeCollection nodes)
        {
            foreach (MemberNode node in nodes)
            {
                // A handler is added to every node of the new tree, children included through the
                // recursion. IsTrigger is true only while this Refresh runs, then it is reset.
                node.ExpansionChanged += (sender, e) =>
                {
                    ((MemberNode)sender).IsTrigger = true;
                    Refresh();
                    ((MemberNode)sender).IsTrigger = false;
                };
                Watch(node.Children);
            }
        }

        private void Query_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        // A request of the cube's structure that failed leaves the cube unread.
        private bool CubeFailed(Exception error)
        {
            if (error != null)
                SetCubeState(ReadyState.Uninitialized);
            return error != null;
        }

        private void SetCubeState(ReadyState state)
        {
            CubeState = state;
            // Handlers run synchronously after the property is set, so they already read the new
            // state.
            if (CubeStateChanged != null)
                CubeStateChanged(this, new ReadyStateChangedEventArgs(state));
        }

        private void SetDataState(ReadyState state)
        {
            DataState = state;
            if (DataStateChanged != null)
                DataStateChanged(this, new ReadyStateChangedEventArgs(state));
        }

        private void Discover(RequestType requestType, object userState, Action<List<IRowset>, Exception> completed, params string[] restrictions)
        {
            Request(XmlaMethod.Discover(requestType, CatalogName, restrictions), userState, (result, error) =>
            {
                // An error, or a response whose value is not a row set, gives an empty list, so
                // callbacks never get null rows.
                RowsetCollection rows = error == null ? new XmlaDiscoverResponse(result, requestType).ReturnValue as RowsetCollection : null;
                completed(rows ?? new List<IRowset>(), error);
            });
        }

        private void Request(XmlaMethod method, object userState, Action<XElement, Exception> completed)
        {
            // Each request uses a new client at the current ServiceUri. A Result that is not an
            // XElement reaches the callback as null.
            new XmlaClient(ServiceUri).BeginRequest(method, (sender, e) =>
            {
                // Error keeps the latest failure; a later successful request leaves it unchanged.
                if (e.Error != null)
                    Error = e.Error;
                completed(e.Result as XElement, e.Error);
            }, userState);
        }
    }
}
