/*
 * Exercises an XMLA client in two ways: by checking the MDX text that XmlaQueryBuilder builds from
 * an MdDataSource, and by pointing data sources at a LoopbackServer whose delegate turns each
 * request body into a SOAP answer. OrdersCube plays the service, building discover rowsets with
 * Rows and axis members with Tuple. Single tests wrap it to capture the statement, hold back an
 * answer or return a fault. The asynchronous tests block on wait handles set from the source's
 * state events, each for at most ten seconds, and count the server's requests to check how many
 * round trips a step takes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using ComponentArt.Silverlight.DataVisualization.Data.MD;
using ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client;
using ComponentArt.Silverlight.DataVisualization.Data.Soap;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class XmlaTests
    {
        /// <summary>
        /// A format string whose only placeholder takes the SOAP body.
        /// </summary>
        const string Envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

        /// <summary>
        /// Wraps each fragment in a row element of a rowset inside a DiscoverResponse, and with no
        /// arguments gives an empty rowset.
        /// </summary>
        static string Rows(params string[] rows)
        {
            return string.Format(Envelope, "<DiscoverResponse xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><return><root xmlns=\"urn:schemas-microsoft-com:xml-analysis:rowset\">"
                + string.Concat(rows.Select(row => "<row>" + row + "</row>")) + "</root></return></DiscoverResponse>");
        }

        /// <summary>
        /// Builds one axis member whose unique name is the hierarchy followed by .&amp;[name], with
        /// &amp; escaped because the text is XML. An empty parent marks a top-level member, and
        /// children becomes CHILDREN_CARDINALITY.
        /// </summary>
        static string Tuple(string hierarchy, string name, int children, string parent)
        {
            return "<Tuple><Member Hierarchy=\"" + hierarchy + "\"><UName>" + hierarchy + ".&amp;[" + name + "]</UName><Caption>" + name
                + "</Caption><CHILDREN_CARDINALITY>" + children + "</CHILDREN_CARDINALITY><PARENT_UNIQUE_NAME>" + parent + "</PARENT_UNIQUE_NAME></Member></Tuple>";
        }

        // Answers like an XMLA service for a cube Orders with a Date, a Product and a measure dimension.
        static string OrdersCube(string request)
        {
            // Execute requests get two years on axis 0 and three categories on axis 1, with Bikes
            // after its two children, plus six cells. A cell's ordinal is column plus two times
            // row, so Mountain (row 0) in 2024 (column 1) is cell 1, formatted $20.
            if (request.Contains("<Execute"))
            {
                string cells = string.Concat(new[] { 10, 20, 30, 40, 50, 60 }.Select((value, i) =>
                    "<Cell CellOrdinal=\"" + i + "\"><Value>" + value + "</Value><FmtValue>$" + value + "</FmtValue></Cell>"));
                return string.Format(Envelope, "<ExecuteResponse xmlns=\"urn:schemas-microsoft-com:xml-analysis\"><return><root xmlns=\"urn:schemas-microsoft-com:xml-analysis:mddataset\">"
                    + "<OlapInfo><CubeInfo><Cube><CubeName>Orders</CubeName></Cube></CubeInfo></OlapInfo><Axes>"
                    + "<Axis name=\"Axis0\"><Tuples>" + Tuple("[Date].[Year]", "2023", 0, "") + Tuple("[Date].[Year]", "2024", 0, "") + "</Tuples></Axis>"
                    + "<Axis name=\"Axis1\"><Tuples>" + Tuple("[Product].[Category]", "Mountain", 0, "[Product].[Category].&amp;[Bikes]")
                    + Tuple("[Product].[Category]", "Road", 0, "[Product].[Category].&amp;[Bikes]") + Tuple("[Product].[Category]", "Bikes", 2, "") + "</Tuples></Axis>"
                    + "<Axis name=\"SlicerAxis\"><Tuples/></Axis></Axes><CellData>" + cells + "</CellData></root></return></ExecuteResponse>");
            }
            // Discover requests are told apart by their RequestType, and any type not listed falls
            // through to an empty rowset.
            switch (Regex.Match(request, "<RequestType>(\\w+)</RequestType>").Groups[1].Value)
            {
                case "MDSCHEMA_DIMENSIONS":
                    return Rows("<DIMENSION_NAME>Measures</DIMENSION_NAME><DIMENSION_UNIQUE_NAME>[Measures]</DIMENSION_UNIQUE_NAME><DIMENSION_TYPE>2</DIMENSION_TYPE>",
                        "<DIMENSION_NAME>Product</DIMENSION_NAME><DIMENSION_UNIQUE_NAME>[Product]</DIMENSION_UNIQUE_NAME><DIMENSION_TYPE>3</DIMENSION_TYPE>");
                case "MDSCHEMA_HIERARCHIES":
                    return Rows("<HIERARCHY_NAME>Category</HIERARCHY_NAME><HIERARCHY_UNIQUE_NAME>[Product].[Category]</HIERARCHY_UNIQUE_NAME><DIMENSION_UNIQUE_NAME>[Product]</DIMENSION_UNIQUE_NAME>");
                case "MDSCHEMA_LEVELS":
                    return Rows("<LEVEL_NAME>Category</LEVEL_NAME><LEVEL_UNIQUE_NAME>[Product].[Category].[Category]</LEVEL_UNIQUE_NAME><LEVEL_NUMBER>1</LEVEL_NUMBER><HIERARCHY_UNIQUE_NAME>[Product].[Category]</HIERARCHY_UNIQUE_NAME>");
                case "MDSCHEMA_MEASUREGROUPS":
                    return Rows("<MEASUREGROUP_NAME>Sales</MEASUREGROUP_NAME>");
                case "MDSCHEMA_MEASURES":
                    return Rows("<MEASURE_NAME>Amount</MEASURE_NAME><MEASURE_UNIQUE_NAME>[Measures].[Amount]</MEASURE_UNIQUE_NAME><MEASUREGROUP_NAME>Sales</MEASUREGROUP_NAME>");
            }
            return Rows();
        }

        [Fact]
        public void QueryPutsHierarchiesOnAxesAndFilteredMembersAndMeasuresInTheSlicer()
        {
            MdDataSource source = new MdDataSource() { CatalogName = "Sales", CubeName = "Orders" };
            source.Axes[0].AxisHierarchies.Add(new Hierarchy() { UniqueName = "[Date].[Year]" });
            source.Axes[1].AxisHierarchies.Add(new Hierarchy() { UniqueName = "[Product].[Category]" });
            source.Measures.Add(new Measure() { UniqueName = "[Measures].[Amount]" });
            // Store.Region is on neither axis, so its filter goes into the WHERE clause.
            MemberFilter regions = new MemberFilter() { Hierarchy = new Hierarchy() { UniqueName = "[Store].[Region]" } };
            regions.Items.Add(new MemberFilterItem() { Member = new Member() { UniqueName = "[Store].[Region].&[West]" }, FilterType = MemberFilterType.Match });
            regions.Items.Add(new MemberFilterItem() { Member = new Member() { UniqueName = "[Store].[Region].&[East]" }, FilterType = MemberFilterType.NotMatch });
            source.Filters.Add(regions);

            // The Match item becomes the calculated member FilterSet0 aggregating West, the
            // NotMatch East item does not appear, and the measures are crossjoined with that
            // member in the slicer.
            Assert.Equal("WITH MEMBER [Store].[Region].[FilterSet0] AS AGGREGATE( { [Store].[Region].&[West] } ) "
                + "SELECT NON EMPTY { HIERARCHIZE( { [Date].[Year] }, POST ) } DIMENSION PROPERTIES CHILDREN_CARDINALITY, PARENT_UNIQUE_NAME ON 0, "
                + "NON EMPTY { HIERARCHIZE( { [Product].[Category] }, POST ) } DIMENSION PROPERTIES CHILDREN_CARDINALITY, PARENT_UNIQUE_NAME ON 1 "
                + "FROM [Orders] WHERE CROSSJOIN( [Store].[Region].[FilterSet0], { [Measures].[Amount] } )",
                XmlaQueryBuilder.ConstructQuery(source));

            // Two filters on a hierarchy that sits on an axis: the later one, which the header last
            // edited, applies.
            foreach (string excluded in new[] { "Road", "Mountain" })
            {
                // Each pass adds a separate filter on the hierarchy that axis 1 shows, excluding
                // Road first and then Mountain.
                MemberFilter categories = new MemberFilter() { Hierarchy = new Hierarchy() { UniqueName = "[Product].[Category]" } };
                categories.Items.Add(new MemberFilterItem() { Member = new Member() { UniqueName = "[Product].[Category].&[" + excluded + "]" }, FilterType = MemberFilterType.NotMatch });
                source.Filters.Add(categories);
            }
            // A filter on an axis hierarchy is expected to wrap the axis set in INTERSECT with
            // VISUALTOTALS of the hierarchy's descendants minus the excluded member's descendants.
            Assert.Contains("NON EMPTY { HIERARCHIZE( INTERSECT( { [Product].[Category] }, VISUALTOTALS( EXCEPT( DESCENDANTS( [Product].[Category],, SELF_AND_AFTER), { DESCENDANTS( [Product].[Category].&[Mountain],, SELF_AND_AFTER) } ) ) ), POST ) } DIMENSION PROPERTIES CHILDREN_CARDINALITY, PARENT_UNIQUE_NAME ON 1",
                XmlaQueryBuilder.ConstructQuery(source));
        }

        [Fact]
        public void ExpandingOrCollapsingAMemberDrillsTheNextQueryDownOrBackUp()
        {
            // With no synchronization context, the source's completions do not need the test
            // thread, which is blocked in WaitOne.
            SynchronizationContext.SetSynchronizationContext(null);
            string statement = null;
            using (AutoResetEvent answered = new AutoResetEvent(false))
            using (LoopbackServer server = new LoopbackServer(request =>
            {
                if (!request.Contains("<Execute"))
                    return OrdersCube(request);
                // Holds the MDX of the latest Execute, so each assertion below sees the statement
                // of the step just taken.
                statement = XDocument.Parse(request).Descendants().Single(element => element.Name.LocalName == "Statement").Value;
                // The service answers Bikes' children only when asked to drill down.
                string answer = OrdersCube(request);
                foreach (string child in new[] { "Mountain", "Road" })
                    if (!statement.Contains("DRILLDOWNMEMBER"))
                        answer = answer.Replace(Tuple("[Product].[Category]", child, 0, "[Product].[Category].&amp;[Bikes]"), "");
                return answer;
            }))
            {
                MdDataSource source = new MdDataSource() { CatalogName = "Sales", CubeName = "Orders" };
                source.Axes[1].AxisHierarchies.Add(new Hierarchy() { UniqueName = "[Product].[Category]" });
                // An AutoResetEvent clears itself on each successful wait, so one handle serves
                // the first query, the drill-down and the drill-up in turn.
                source.DataStateChanged += (sender, e) => { if (e.State == ReadyState.Initialized) answered.Set(); };
                source.ServiceUri = server.Uri;
                Assert.True(answered.WaitOne(10000), "the first query was not answered");

                // With the children stripped, Bikes is the only member, and expanding it is
                // expected to ask for DRILLDOWNMEMBER on Bikes, RECURSIVE.
                source.Axes[1].Members.Single().IsExpanded = true;
                Assert.True(answered.WaitOne(10000), "the drill-down was not answered");
                Assert.Contains("{ HIERARCHIZE( DRILLDOWNMEMBER( { [Product].[Category].&[Bikes] }, { [Product].[Category].&[Bikes] }, RECURSIVE ), POST ) } DIMENSION PROPERTIES CHILDREN_CARDINALITY, PARENT_UNIQUE_NAME ON 1", statement);

                // Collapsing is expected to send Bikes alone again, without DRILLDOWNMEMBER.
                source.Axes[1].Members.Single().IsExpanded = false;
                Assert.True(answered.WaitOne(10000), "the drill-up was not answered");
                Assert.Contains("{ HIERARCHIZE( { [Product].[Category].&[Bikes] }, POST ) } DIMENSION PROPERTIES CHILDREN_CARDINALITY, PARENT_UNIQUE_NAME ON 1", statement);
            }
        }

        /// <summary>
        /// A SOAP fault body, which the fault test expects to surface as a SoapFaultException
        /// carrying the faultstring as Message and the faultcode as FaultCode.
        /// </summary>
        const string Fault = "<soap:Fault><faultcode>XMLAnalysisError.0xc10a0004</faultcode><faultstring>The cube was not found.</faultstring></soap:Fault>";

        [Fact]
        public void DataSourceReadsTheCubeAndItsCellsFromTheService()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            // Serves OrdersCube unchanged, so the cube read and the first query both succeed.
            using (LoopbackServer server = new LoopbackServer(OrdersCube))
            using (ManualResetEvent loaded = new ManualResetEvent(false))
            {
                MdDataSource source = new MdDataSource() { CubeName = "Orders", CatalogName = "Sales" };
                source.DataStateChanged += (sender, e) => { if (e.State == ReadyState.Initialized) loaded.Set(); };
                source.ServiceUri = server.Uri;

                Assert.True(loaded.WaitOne(10000), "the cube was not read");
                Assert.Null(source.Error);
                Assert.True(source.IsInitialized);
                MeasureDimension measures = source.Cube.Dimensions.OfType<MeasureDimension>().Single();
                Assert.Equal("[Measures].[Amount]", measures.MeasureGroups.Single().Measures.Single().UniqueName);
                Hierarchy category = (Hierarchy)source.Cube.Dimensions.OfType<Dimension>().Single().Hierarchies.Single();
                Assert.Equal("[Product].[Category].[Category]", category.Levels.Single().UniqueName);

                MemberNode bikes = source.Axes[1].Members.Single();
                Assert.Equal("Bikes", bikes.Member.Caption);
                // Bikes comes back expanded because the answer already holds both of its children.
                Assert.True(bikes.IsExpanded);
                Assert.Equal(new[] { "Mountain", "Road" }, bikes.Children.Select(node => node.Member.Caption));
                MemberNode year2024 = source.Axes[0].Members[1];
                Assert.Equal("$20", source.GetCellData(bikes.Children[0].Ordinal, year2024.Ordinal).FormattedValue);
                // Six requests: five discover rowsets to read the cube and one Execute.
                Assert.Equal(6, server.Requests);
            }
        }

        [Fact]
        public void AnEarlierQuerysAnswerThatComesLastIsDropped()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            int executes = 0;
            using (ManualResetEvent firstAsked = new ManualResetEvent(false))
            using (ManualResetEvent releaseFirst = new ManualResetEvent(false))
            using (ManualResetEvent firstAnswered = new ManualResetEvent(false))
            using (ManualResetEvent loaded = new ManualResetEvent(false))
            using (ManualResetEvent loadedAgain = new ManualResetEvent(false))
            using (LoopbackServer server = new LoopbackServer(request =>
            {
                // Only the first Execute is held back: discover requests and later executes get
                // their answer at once.
                if (!request.Contains("<Execute") || Interlocked.Increment(ref executes) > 1)
                    return OrdersCube(request);
                firstAsked.Set();
                releaseFirst.WaitOne(10000);
                firstAnswered.Set();
                // The held answer renames Mountain to Stale, so taking it would show in the
                // caption checked at the end.
                return OrdersCube(request).Replace("Mountain", "Stale");
            }))
            {
                // Setting the service, catalog and cube is enough to start the cube read and the
                // first query, with no further call.
                MdDataSource source = new MdDataSource() { ServiceUri = server.Uri, CatalogName = "Sales", CubeName = "Orders" };
                Assert.True(firstAsked.WaitOne(10000), "the first query was not sent");
                int answers = 0;
                // The handler is attached after the first query has been sent. The first
                // Initialized sets loaded and any later one sets loadedAgain.
                source.DataStateChanged += (sender, e) => { if (e.State == ReadyState.Initialized) (Interlocked.Increment(ref answers) == 1 ? loaded : loadedAgain).Set(); };
                source.Refresh();
                Assert.True(loaded.WaitOne(10000), "the second query was not answered");

                // The stale answer is let through only after the refreshed one has been applied.
                // No second Initialized within two seconds, and a caption still reading Mountain,
                // show that it was dropped.
                releaseFirst.Set();
                Assert.True(firstAnswered.WaitOne(10000));
                Assert.False(loadedAgain.WaitOne(2000), "the first query's answer was taken");
                Assert.Equal("Mountain", source.Axes[1].Members.Single().Children[0].Member.Caption);
            }
        }

        [Fact]
        public void AFaultAnswerIsKeptAsTheErrorAndLeavesTheCubeOrItsDataUnread()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            string faulted = "MDSCHEMA_LEVELS";
            // The lambda reads faulted on every request, so reassigning it later moves the fault
            // from the level discovery to the Execute.
            using (LoopbackServer server = new LoopbackServer(request => request.Contains(faulted) ? string.Format(Envelope, Fault) : OrdersCube(request)))
            using (AutoResetEvent failed = new AutoResetEvent(false))
            using (ManualResetEvent catalogs = new ManualResetEvent(false))
            {
                MdDataSource source = new MdDataSource() { ServiceUri = server.Uri, CatalogName = "Sales" };
                source.CubeStateChanged += (sender, e) => { if (e.State == ReadyState.Uninitialized) failed.Set(); };
                source.DataStateChanged += (sender, e) => { if (e.State == ReadyState.Uninitialized) failed.Set(); };
                source.GetCatalogsCompleted += (sender, e) => catalogs.Set();
                // Setting the cube name last starts the read after every handler is attached.
                source.CubeName = "Orders";

                Assert.True(failed.WaitOne(10000), "reading the cube did not fail");
                Assert.Null(source.Cube);

                faulted = "<Execute";
                // Assigning the same cube name again starts a new read, as the request count below
                // shows.
                source.CubeName = "Orders";
                Assert.True(failed.WaitOne(10000), "the query did not fail");
                // The failed query leaves the cube read before it initialized.
                Assert.Equal(ReadyState.Initialized, source.CubeState);
                source.GetCatalogsAsync();
                Assert.True(catalogs.WaitOne(10000), "the catalogs were not read");
                // The catalogs read succeeds, yet Error still holds the query's fault.
                SoapFaultException error = Assert.IsType<SoapFaultException>(source.Error);
                Assert.Equal("The cube was not found.", error.Message);
                Assert.Equal("XMLAnalysisError.0xc10a0004", error.SoapFault.FaultCode);
                // Three requests up to the failed read of the cube, six to read it and query, one for the catalogs.
                Assert.Equal(10, server.Requests);
            }
        }

        [Fact]
        public void AnEnvelopeCarriesItsMethodAndReadsTheAnswerThroughParseResponse()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            string body = null;
            using (LoopbackServer server = new LoopbackServer(request =>
            {
                body = request;
                return string.Format(Envelope, "<GetSalesResponse xmlns=\"urn:sales\"><GetSalesResult>42</GetSalesResult></GetSalesResponse>");
            }))
            using (ManualResetEvent answered = new ManualResetEvent(false))
            {
                // Parameters are written as child elements of a method element named after
                // MethodName, in the method's namespace.
                SoapMethod method = new SoapMethod() { MethodName = "GetSales", MethodNamespace = "urn:sales" };
                method.MethodParameters.Add(new SoapMethodParameter() { Name = "Region", Value = "West" });
                SoapEnvelope envelope = new SoapEnvelope(method);
                SoapRequestCompletedEventArgs answer = null;
                envelope.RequestCompleted += (sender, e) => { answer = e; answered.Set(); };
                envelope.BeginRequest(new SoapClient(server.Uri), null);

                Assert.True(answered.WaitOne(10000), "no answer");
                Assert.Contains("<soap:Body><GetSales xmlns=\"urn:sales\"><Region>West</Region></GetSales></soap:Body>", body);
                // The answer is expected to be parsed into a SoapMethod named after the response
                // element, with one parameter per child element holding its text.
                SoapMethod response = Assert.IsType<SoapMethod>(((SoapEnvelope)answer.Result).Method);
                Assert.Equal("GetSalesResponse", response.MethodName);
                Assert.Equal("42", response.MethodParameters.Single(parameter => parameter.Name == "GetSalesResult").Value);
            }
        }
    }
}
