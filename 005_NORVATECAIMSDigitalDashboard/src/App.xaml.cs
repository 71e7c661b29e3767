/*
 * Runs a Silverlight dashboard application. It also acts as a static store that the rest of the
 * program reads: host page init parameters, feature flags, display labels, colour palettes and
 * lists of deleted dashboard, page and chart IDs. At startup it copies the init parameters into
 * application resources, shows MainPage and starts a 100 ms timer. The timer drains a queue of
 * chart views, refreshing one view at a time. The remaining helpers are stateless: they copy chart
 * settings into request models, split delimited SQL result text into a jagged array, and map
 * column codes to display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Browser;
using Newtonsoft.Json;
using System.ComponentModel;
using ComponentArt.Silverlight.DataVisualization;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class App : Application
    {
        /// <summary>
        /// Named palette definitions. GetPalette and GetPalettes read this list, CreatePalette and
        /// DeletePalette change it, and the Palettes setter can replace it wholesale. Names are
        /// expected to be unique, because every lookup uses SingleOrDefault, which throws when two
        /// entries share a name.
        /// </summary>
        private static List<PaletteView> m_oPalettes = new List<PaletteView>();
        /// <summary>
        /// Stays null until Application_Startup creates it. LoadDataSync restarts it without a null
        /// check, so charts must only be refreshed through the queue after startup has run.
        /// </summary>
        private static DispatcherTimer m_oLoadChartTimer = null;
        /// <summary>
        /// Chart views waiting to be refreshed. QueueChart keeps at most one entry per ID, and only
        /// OnLoadChartTimerTick removes entries, one per refresh.
        /// </summary>
        private static Queue<ChartView> m_oChartQueue = new Queue<ChartView>();
        /// <summary>
        /// IDs of deleted dashboards, pages and charts. The DeletedDashboards, DeletedPages and
        /// DeletedCharts properties hand out these same list instances, so callers add to and clear
        /// them directly, and they last for the application's lifetime.
        /// </summary>
        private static List<Guid> m_oDeleteDashboards = new List<Guid>();
        private static List<Guid> m_oDeletePages = new List<Guid>();
        private static List<Guid> m_oDeleteCharts = new List<Guid>();

        /// <summary>
        /// Feature switches that start false. They change only through the public static properties
        /// below, which are plain get/set wrappers with no validation.
        /// </summary>
        private static bool m_bIsSYTETO = false;
        private static bool m_bIsPhoenix = false;
        private static bool m_bIsElvevan = false;
        private static bool m_bIsViewOnly = false;
        private static bool m_bHasLaborAvailability = false;
        private static bool m_bHasDispatchCenter = false;
        private static bool m_bHasNumericDashboard = false;
        private static bool m_bHasContracts = false;
        private static bool m_bAreContractsGlobal = false;
        private static bool m_bAreVendorsGlobal = false;
        /// <summary>
        /// Display labels that start as empty strings until other code assigns them through the
        /// Label properties.
        /// </summary>
        private static String m_sLabelMedicalEquipment = string.Empty;
        private static String m_sLabelUtilitiesManagement = string.Empty;
        private static String m_sLabelLifeSafety = string.Empty;

        public App()
        {
            // Event handlers are attached before InitializeComponent so they are in place before
            // any XAML-created resource can raise an error.
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            // SmartDispatcher receives the deployment's UI dispatcher. OnLoadChartTimerTick posts
            // refresh work through it, so this call must come before the chart timer first ticks.
            SmartDispatcher.Initialize(Deployment.Current.Dispatcher);

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Sends every WebRequest for http and https URLs through Silverlight's client HTTP
            // stack instead of the browser stack, for the whole application. It must run before
            // any request object is created.
            System.Net.WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);
            System.Net.WebRequest.RegisterPrefix("https://", System.Net.Browser.WebRequestCreator.ClientHttp);

            // The host page's init parameters are copied into application resources, where
            // GetParameter reads them. Resources.Add throws if a key is already present, and
            // App.xaml declares only the styles MainPage names.
            if (e.InitParams != null)
            {
                foreach (var kvp in e.InitParams)
                    this.Resources.Add(kvp.Key, kvp.Value);
            }

            // GetMainPage and IsDesignMode read RootVisual, so they only return meaningful results
            // after this assignment.
            this.RootVisual = new MainPage();

            // The timer polls the chart queue every 100 ms. Work is taken only while the timer is
            // running, so a stopped timer means a refresh is in flight.
            m_oLoadChartTimer = new DispatcherTimer();
            m_oLoadChartTimer.Tick += OnLoadChartTimerTick;
            m_oLoadChartTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            m_oLoadChartTimer.Start();
        }
        /// <summary>
        /// Takes at most one chart per tick. With an empty queue the tick does nothing, and the
        /// timer keeps polling.
        /// </summary>
        private void OnLoadChartTimerTick(object sender, EventArgs e)
        {
            if (m_oChartQueue.Count > 0)
            {
                // Stopping the timer before dequeuing means no further tick can start a second
                // refresh while this one waits on the dispatcher. Charts are therefore refreshed
                // strictly one after another, in queue order. For example, three queued views take
                // at least three ticks plus three refreshes.
                m_oLoadChartTimer.Stop();
                var oView = m_oChartQueue.Dequeue();
                // The lambda captures this particular view, so the queued work refers to the chart
                // dequeued on this tick even after the queue moves on.
                Action oAction = () => LoadDataSync(oView);
                SmartDispatcher.BeginInvoke(oAction);
            }
        }
        /// <summary>
        /// Runs the view's Refresh on the dispatcher and then re-arms the polling timer that
        /// OnLoadChartTimerTick stopped.
        /// </summary>
        private static void LoadDataSync(ChartView oView)
        {
            try
            {
                oView.Refresh();
            }
            finally
            {
                // This sits in finally so the timer restarts even when Refresh throws. Without it,
                // one failing chart would leave the timer stopped and no later chart in the queue
                // would ever load.
                m_oLoadChartTimer.Start();
            }
        }
        /// <summary>
        /// Last-chance handler for exceptions that nothing else caught.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the Silverlight plug-in running instead of
            // tearing the application down. The user then sees the error in an ErrorWindow.
            e.Handled = true;

            ChildWindow oWindow = new ErrorWindow(e.ExceptionObject);
            oWindow.Show();
        }
        /// <summary>
        /// Raises the exception as a JavaScript Error in the host page, putting the message
        /// followed by the stack trace into one string. Any failure while doing this is swallowed
        /// by the empty catch, so the method never throws.
        /// </summary>
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes and CRLF pairs become the two characters
                // backslash and n. This lets the text sit inside the double-quoted JavaScript
                // string literal built below without ending it early.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                // Eval runs the throw statement in the browser window, so the error appears in the
                // page's script error reporting.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }

        private void Application_Exit(object sender, EventArgs e) { }

        /// <summary>
        /// Writes a timestamped line to an attached debugger at level 1 under the category "Debug".
        /// For example, "Loaded" logged at 14:05:09.123 is written as "14:05:09.123 Loaded"
        /// followed by a newline.
        /// </summary>
        public static void Debug(string sMessage)
        {
            System.Diagnostics.Debugger.Log(1, "Debug",
                String.Format("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now, sMessage, Environment.NewLine));
        }
        /// <summary>
        /// Returns null instead of throwing when RootVisual is not a MainPage, which includes the
        /// time before Application_Startup assigns it.
        /// </summary>
        public static MainPage GetMainPage()
        {
            return Application.Current.RootVisual as MainPage;
        }
        /// <summary>
        /// Public entry point for showing an exception to the user. ChildWindow.Show returns at
        /// once, so the caller continues while the window is open.
        /// </summary>
        public static void ReportError(Exception e)
        {
            ReportErrorSafely(e);
        }
        /// <summary>
        /// Shows a titled message in a MessageWindow. Like ReportError, it does not wait for the
        /// user to close the window.
        /// </summary>
        public static void ReportMessage(string sTitle, string sMessage)
        {
            ReportMessageSafely(sTitle, sMessage);
        }

        /// <summary>
        /// Parsed anew on each read. Guid.Parse throws FormatException when the init parameter is
        /// missing (read as an empty string) or is not a valid GUID.
        /// </summary>
        public static Guid ClientID
        {
            get { return Guid.Parse(GetParameter("DigitalDashboardClientID")); }
        }
        /// <summary>
        /// Auto-properties that stay null until other code sets them.
        /// </summary>
        public static string CurrentUser { get; set; }
        public static string CurrentFacility { get; set; }
        /// <summary>
        /// Reads the service address from the init parameters on every access, and returns an empty
        /// string when the host page did not supply it.
        /// </summary>
        public static string ServiceUrl
        {
            get { return GetParameter("DigitalDashboardServiceURL"); }
        }
        /// <summary>
        /// Only the exact, case-sensitive value "Y" turns debug mode on. "y", "Yes", "1" or a
        /// missing parameter all give false.
        /// </summary>
        public static bool IsDebug
        {
            get
            {
                string sValue = GetParameter("IsDebug");

                if (sValue == "Y")
                    return true;

                return false;
            }
        }
        public static bool IsPhoenix
        {
            get { return m_bIsPhoenix; }
            set { m_bIsPhoenix = value; }
        }
        public static bool IsSYTETO
        {
            get { return m_bIsSYTETO; }
            set { m_bIsSYTETO = value; }
        }
        public static bool IsElvevan
        {
            get { return m_bIsElvevan; }
            set { m_bIsElvevan = value; }
        }
        public static bool IsViewOnly
        {
            get { return m_bIsViewOnly; }
            set { m_bIsViewOnly = value; }
        }
        public static bool HasDispatchCenter
        {
            get { return m_bHasDispatchCenter; }
            set { m_bHasDispatchCenter = value; }
        }
        public static bool HasLaborAvailability
        {
            get { return m_bHasLaborAvailability; }
            set { m_bHasLaborAvailability = value; }
        }
        public static bool HasNumericDashboard
        {
            get { return m_bHasNumericDashboard; }
            set { m_bHasNumericDashboard = value; }
        }
        /// <summary>
        /// Display labels set at run time. They read as empty strings until assigned.
        /// </summary>
        public static string LabelUtilitiesManagement
        {
            get { return m_sLabelUtilitiesManagement; }
            set { m_sLabelUtilitiesManagement = value; }
        }
        public static string LabelLifeSafety
        {
            get { return m_sLabelLifeSafety; }
            set { m_sLabelLifeSafety = value; }
        }
        public static string LabelMedicalEquipment
        {
            get { return m_sLabelMedicalEquipment; }
            set { m_sLabelMedicalEquipment = value; }
        }

        /// <summary>
        /// Contract and vendor switches. Like the other flags, they default to false and are plain
        /// static storage.
        /// </summary>
        public static bool HasContracts
        {
            get { return m_bHasContracts; }
            set { m_bHasContracts = value; }
        }
        public static bool AreContractsGlobal
        {
            get { return m_bAreContractsGlobal; }
            set { m_bAreContractsGlobal = value; }
        }
        public static bool AreVendorsGlobal
        {
            get { return m_bAreVendorsGlobal; }
            set { m_bAreVendorsGlobal = value; }
        }

        /// <summary>
        /// Opens an ErrorWindow for the exception. Both ReportError and
        /// Application_UnhandledException end up showing this same ErrorWindow type.
        /// </summary>
        private static void ReportErrorSafely(Exception e)
        {
            ChildWindow oWindow = new ErrorWindow(e);
            oWindow.Show();
        }
        private static void ReportMessageSafely(string sTitle, string sMessage)
        {
            ChildWindow oWindow = new MessageWindow(sTitle, sMessage);
            oWindow.Show();
        }
        /// <summary>
        /// Looks up an init parameter that Application_Startup copied into application resources.
        /// It returns the value's ToString(), or an empty string when the key is absent, so callers
        /// never receive null.
        /// </summary>
        private static string GetParameter(string sParameter)
        {
            if (Application.Current.Resources[sParameter] != null)
            {
                return Application.Current.Resources[sParameter].ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Never throws. TryParse leaves iValue at 0 on failure, so "42" gives 42, while "abc", "",
        /// null and an overflowing value such as "99999999999" all give 0.
        /// </summary>
        public static int ValidateInteger(string sValue)
        {
            int iValue = 0;

            int.TryParse(sValue, out iValue);

            return iValue;
        }
        /// <summary>
        /// Delegates to the design-mode check against the current root visual, so its answer
        /// depends on RootVisual having been assigned.
        /// </summary>
        public static bool IsDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(Application.Current.RootVisual); }
        }
        /// <summary>
        /// Adds a view to the refresh queue unless a view with the same ID is already waiting. Once
        /// the timer dequeues a view, the same ID can be queued again, so repeated requests while a
        /// chart is queued collapse into a single refresh.
        /// </summary>
        public static void QueueChart(ChartView oView)
        {
            // SingleOrDefault is only sound because this method is the sole place that enqueues
            // and it never adds a duplicate ID. Enqueuing elsewhere could create two matches and
            // make this line throw.
            var oExists = m_oChartQueue.SingleOrDefault(row => row.ID == oView.ID);

            if (oExists == null)
                m_oChartQueue.Enqueue(oView);
        }
        /// <summary>
        /// Builds a new list on every read, so callers may change the result freely. Every entry is
        /// also a case label in GetColumnName, so each grouping column has a display name. Renaming
        /// an entry here requires renaming it there too, because both compare exact strings.
        /// </summary>
        public static List<string> AllowedGrouping
        {
            get
            {
                return new List<string>()
                {
                    "DESCRIPTION",
                    "REQST_DATETIME(UTCDATETIME)",
                    "WO_TYPE_DESC",
                    "WO_STATUS_DESC",
                    "WO_REQUESTOR",
                    "PROC_JOBTY_DESC",
                    "SRVC_DEPT_DESC",
                    "TRADE_EMP_DESC",
                    "PRIORITY_DESC",
                    "DUE_DATETIME(UTCDATETIME)",
                    "STAT_DATETIME(UTCDATETIME)",
                    "FACILITY_DESC",
                    "TYPE_DESC",
                    "MANUFACTURER_DESC",
                    "MODEL_NUM",
                    "EQU_MODEL_NAME",
                    "BUILDING_DESC",
                    "CHG_CTR_DESC",
                    "EQU_STATUS_DESC",
                    "POSTED_DATETIME(UTCDATETIME)",
                    "EMPLOYEE_DESC",
                    "RESPONSE_DESC",
                    "DONE_DATETIME(UTCDATETIME)",
                    "ORIG_MANUFACTURER_DESC",
                    "INSVC_DATE(UTCDATE)",
                    "LOC_DATE(UTCDATE)",
                    "STAT_DATE(UTCDATE)",
                    "INC_FACTOR",
                    "LOCATION_DESC",
                    "EQUIPMENT_FUNCTION_DESC",
                    "COST_CTR_DESC",
                    "RESP_CTR_DESC",
                    "SUPPLIER_DESC",
                    "PURCHASE_DATE(UTCDATE)",
                    "PRIM_TRADE_DESC",
                    "SEC_TRADE_DESC",
                    "TECH_COMM_DESC",
                    "CONDITION_DESC",
                    "OWNERSHIP_DESC",
                    "Warranty Warranty Date(UTCDATE)",
                    "EQU_CLASS_DESC",
                    "MANAGER_DESC",
                    "FAILURE_DESC",
                    "CNT_STATUS",
                    "PROVIDER_DESC",
                    "CNT_TYPE",
                    "EFF_DATE(UTCDATE)",
                    "TERM_DATE(UTCDATE)",
                    "REV_DATE(UTCDATE)",
                    "PO_DATE(UTCDATE)",
                    "DEPT_DESC",
                    "VENDOR_TY",
                    "ACCOUNT_DESC",
                    "BUDGET_FAC_INFO"
                };
            }
        }

        /// <summary>
        /// Property names grouped apart from those returned by GetPropertiesThatDoRefreshChart; the
        /// two lists share no entry. A new list is built on every call.
        /// </summary>
        public static List<string> GetPropertiesThatDoNotRefreshChart()
        {
            return new List<string>()
            {
                "Title",            
                "SubTitle",
                "XAxisLabel",
                "Description",
                "RefreshRate",
                "IsRefreshVisible",
                "ReportDrilldownSql",
                "ZIndex"
            };
        }
        /// <summary>
        /// Names grouped as causing a chart refresh. Besides real property names it holds the
        /// marker strings "-Update-" and "-ALL-". A fresh list is built on every call.
        /// </summary>
        public static List<string> GetPropertiesThatDoRefreshChart()
        {
            return new List<string>()
            {
                "-Update-",
                "-ALL-",
                "ChartSql",
                "ChartSql2",
                "ChartSql3",
                "ChartSqlMaxValue",
                "ChartType",
                "WorkOrderChart",
                "NumericChart",
                "LaborAvailableVsPredictedChart",
                "IsPiePercentage"
            };
        }
        /// <summary>
        /// Copies a chart view's work-order settings into a WorkOrderChartModel. It throws
        /// NullReferenceException when oView or its WorkOrderChart is null.
        /// </summary>
        public static WorkOrderChartModel GetWorkOrderChartModel(ChartView oView)
        {
            // IncludeSQL is always false and DrilldownSQL always empty, whatever the view holds.
            // ChartType and IsPiePercentage come from the view itself, while every other value
            // comes from its WorkOrderChart.
            return new WorkOrderChartModel()
            {
                Category = oView.WorkOrderChart.Category,
                Name = oView.WorkOrderChart.Name,
                ChartType = oView.ChartType,
                IncludeSQL = false,
                DrilldownSQL = String.Empty,
                ReportType = oView.WorkOrderChart.ReportType,

                IsCount = oView.WorkOrderChart.IsCount,
                IsSum = oView.WorkOrderChart.IsSum,
                IsAverage = oView.WorkOrderChart.IsAverage,

                Select = oView.WorkOrderChart.Select,
                Group = oView.WorkOrderChart.Group,
                GroupSub = oView.WorkOrderChart.GroupSub,
                Order = oView.WorkOrderChart.Order,
                OrderDirection = oView.WorkOrderChart.OrderDirection,

                IsNeedle1Count = oView.WorkOrderChart.IsNeedle1Count,
                IsNeedle1Sum = oView.WorkOrderChart.IsNeedle1Sum,
                IsNeedle1Average = oView.WorkOrderChart.IsNeedle1Average,
                Needle1 = oView.WorkOrderChart.Needle1,

                IsNeedle2Count = oView.WorkOrderChart.IsNeedle2Count,
                IsNeedle2Sum = oView.WorkOrderChart.IsNeedle2Sum,
                IsNeedle2Average = oView.WorkOrderChart.IsNeedle2Average,
                Needle2 = oView.WorkOrderChart.Needle2,

                IsOdometerCount = oView.WorkOrderChart.IsOdometerCount,
                IsOdometerSum = oView.WorkOrderChart.IsOdometerSum,
                IsOdometerAverage = oView.WorkOrderChart.IsOdometerAverage,
                Odometer = oView.WorkOrderChart.Odometer,

                IsPiePercentage = oView.IsPiePercentage
            };
        }
        /// <summary>
        /// Copies the view's numeric chart settings into a NumericChartModel, including the period,
        /// sort, columns and six filter values with their lists. It requires a non-null
        /// NumericChart.
        /// </summary>
        public static NumericChartModel GetNumericChartModel(ChartView oView)
        {
            return new NumericChartModel()
            {
                Period = oView.NumericChart.Period,
                Sort = oView.NumericChart.Sort,
                Columns = oView.NumericChart.Columns,

                Filter1 = oView.NumericChart.Filter1,
                Filter2 = oView.NumericChart.Filter2,
                Filter3 = oView.NumericChart.Filter3,
                Filter4 = oView.NumericChart.Filter4,
                Filter5 = oView.NumericChart.Filter5,
                Filter6 = oView.NumericChart.Filter6,

                Filter1List = oView.NumericChart.Filter1List,
                Filter2List = oView.NumericChart.Filter2List,
                Filter3List = oView.NumericChart.Filter3List,
                Filter4List = oView.NumericChart.Filter4List,
                Filter5List = oView.NumericChart.Filter5List,
                Filter6List = oView.NumericChart.Filter6List
            };
        }
        /// <summary>
        /// These properties have no setters, so the underlying lists can never be replaced, only
        /// changed in place.
        /// </summary>
        public static List<Guid> DeletedDashboards
        {
            get { return m_oDeleteDashboards; }
        }
        public static List<Guid> DeletedPages
        {
            get { return m_oDeletePages; }
        }
        public static List<Guid> DeletedCharts
        {
            get { return m_oDeleteCharts; }
        }

        /// <summary>
        /// This method takes the split SQL Record and creates an proper string[] to be inserted into a 2D string Array.
        /// </summary>
        /// <param name="sConcatenatedResults">This is the concatenated Results of the SQL Execute.</param>
        public static string[][] GetSqlRecords(string sConcatenatedResults)
        {
            // Character code 247 separates records, and code 248 separates the fields within a
            // record. An empty string yields one record holding one empty field, and null input
            // throws. For example, "WO_NUMBER<248>TYPE<247>123<248>X" (with the delimiter
            // characters written as their codes) splits into the records "WO_NUMBER<248>TYPE" and
            // "123<248>X".
            string[] rstRecordSet = sConcatenatedResults.Split(Convert.ToChar(247).ToString().ToCharArray());
            // The first record's field count fixes the length of every row array allocated below.
            // Later records are expected to have no more fields than the first; any row with fewer
            // leaves its trailing slots null.
            string[] rstRecords = rstRecordSet[0].Split(Convert.ToChar(248).ToString().ToCharArray());


            // The result is a jagged array: one inner array per record, each holding that record's
            // fields in order.
            string[][] Results = new string[rstRecordSet.Length][];

            for (int j = 0; j < rstRecordSet.Length; j++)
            {
                Results[j] = new string[rstRecords.Length];
            }

            for (int i = 0; i < rstRecordSet.Length; i++)
            {
                // Each record is split again here, overwriting the first-record split used for
                // sizing.
                rstRecords = rstRecordSet[i].Split(Convert.ToChar(248).ToString().ToCharArray());

                for (int j = 0; j < rstRecords.Length; j++)
                {
                    Results[i][j] = rstRecords[j];
                    // Every cell is passed through GetColumnName, not only those in the first
                    // record. Any data value that exactly equals a known code is therefore
                    // replaced as well. In the example above the result is [["Work Order
                    // Number","Equipment Type Code"],["123","X"]].
                    Results[i][j] = GetColumnName(Results[i][j]);
                }
            }

            // The caller receives the renamed values in their original record and field positions.
            return Results;
        }
        /// <summary>
        /// This method will replace the column header by the proper name.
        /// </summary>
        /// <param name="sColumn">This is the column name that is obtained from the SQL Statement.</param>
        /// <returns>A formatted string that will replace what is currently displayed on the Column Header.</returns>
        public static string GetColumnName(string sColumn)
        {
            // The lookup is an exact, case-sensitive match, and an unknown code is returned
            // unchanged. For example, "PRIORITY_DESC" gives "Priority", "priority_desc" gives
            // "priority_desc", and "" gives "".
            string sResult = string.Empty;

            // Several display names are shared. "Primary Employee" comes from both PRIM_TRADE_DESC
            // and TRADE_EMP_DESC, "Status Date" from both STAT_DATE(UTCDATE) and
            // STAT_DATETIME(UTCDATETIME), and "Cost Center" from both COST_CTR_DESC and
            // CHG_CTR_DESC.
            switch (sColumn)
            {
                case "LAST_CST":
                    sResult = "Last Period Cost";
                    break;
                case "TOTAL_COST":
                    sResult = "Total Cost";
                    break;
                case "CONTROL_ID":
                    sResult = "Control ID";
                    break;
                case "VENDOR_TY":
                    sResult = "Provider Type";
                    break;
                case "DEPT_DESC":
                    sResult = "Originating Dept.";
                    break;
                case "PO_DATE(UTCDATE)":
                    sResult = "PO Date";
                    break;
                case "REV_DATE(UTCDATE)":
                    sResult = "Review Date";
                    break;
                case "TERM_DATE(UTCDATE)":
                    sResult = "Termination Date";
                    break;
                case "EFF_DATE(UTCDATE)":
                    sResult = "Effective Date";
                    break;
                case "CNT_TYPE":
                    sResult = "Contract Type";
                    break;
                case "PROVIDER_DESC":
                    sResult = "Provider";
                    break;
                case "CNT_STATUS":
                    sResult = "Contract Status";
                    break;
                case "Warranty Warranty Date(UTCDATE)":
                    sResult = "Coverage Expiration";
                    break;
                case "SALVAGE_VALUE":
                    sResult = "Salvage Value";
                    break;
                case "REPLACEMENT_COST":
                    sResult = "Replacement Cost";
                    break;
                case "PURCH_COST":
                    sResult = "Purchase Cost";
                    break;
                case "OWNERSHIP_DESC":
                    sResult = "Ownership";
                    break;
                case "CONDITION_DESC":
                    sResult = "Condition";
                    break;
                case "TECH_COMM_DESC":
                    sResult = "Tech. Commit.";
                    break;
                case "SEC_TRADE_DESC":
                    sResult = "Secondary Employee";
                    break;
                case "PRIM_TRADE_DESC":
                    sResult = "Primary Employee";
                    break;
                case "PURCHASE_DATE(UTCDATE)":
                    sResult = "Purchase Date";
                    break;
                case "SUPPLIER_DESC":
                    sResult = "Supplier";
                    break;
                case "RESP_CTR_DESC":
                    sResult = "Responsible Center";
                    break;
                case "COST_CTR_DESC":
                    sResult = "Cost Center";
                    break;
                // Stacked case labels map several codes to one name, so TAG_NUMBER and TAG_NUM
                // both display as "Tag".
                case "TAG_NUMBER":
                case "TAG_NUM":
                    sResult = "Tag";
                    break;
                case "DESCRIPTION":
                    sResult = "Description";
                    break;
                case "EQU_MODEL_NAME":
                    sResult = "Model Name";
                    break;
                case "EQUIPMENT_FUNCTION_DESC":
                    sResult = "Equipment Function";
                    break;
                case "INSVC_DATE(UTCDATE)":
                    sResult = "In Service Date";
                    break;
                case "LOC_DATE(UTCDATE)":
                    sResult = "Location Date";
                    break;
                case "STAT_DATE(UTCDATE)":
                    sResult = "Status Date";
                    break;
                case "INC_FACTOR":
                    sResult = "Inclusion Factor";
                    break;
                case "LOCATION_DESC":
                    sResult = "Location";
                    break;
                case "ORIG_MANUFACTURER_DESC":
                    sResult = "Orig. Manufacturer";
                    break;
                case "WO_NUMBER":
                    sResult = "Work Order Number";
                    break;
                case "WO_TYPE":
                    sResult = "Work Order Type Code";
                    break;
                case "WO_TYPE_DESC":
                    sResult = "Work Order Type";
                    break;
                case "WO_STATUS":
                    sResult = "Work Order Status Code";
                    break;
                case "WO_STATUS_DESC":
                    sResult = "Work Order Status";
                    break;
                case "WO_REQUESTOR":
                case "REQUESTOR":
                    sResult = "Requestor";
                    break;
                case "FAILURE_DESC":
                    sResult = "Failure";
                    break;
                case "CONTACT":
                    sResult = "Contact";
                    break;
                case "WO_PROBLEM":
                    sResult = "Problem";
                    break;
                case "PROC_JOBTY":
                    sResult = "Job Type Code";
                    break;
                case "PROC_JOBTY_DESC":
                    sResult = "Job Type";
                    break;
                case "SRVC_DEPT":
                    sResult = "Service Department Code";
                    break;
                case "SRVC_DEPT_DESC":
                    sResult = "Service Department";
                    break;
                case "PRIORITY":
                    sResult = "Priority Code";
                    break;
                case "PRIORITY_DESC":
                    sResult = "Priority";
                    break;
                // Each datetime column is accepted in two spellings: with parentheses, and with
                // the parentheses replaced by underscores. Both map to the same display name, for
                // example "Due Date".
                case "DUE_DATETIME(UTCDATETIME)":
                case "DUE_DATETIME_UTCDATETIME_":
                    sResult = "Due Date";
                    break;
                case "STAT_DATETIME(UTCDATETIME)":
                case "STAT_DATETIME_UTCDATETIME_":
                    sResult = "Status Date";
                    break;
                case "REQST_DATETIME(UTCDATETIME)":
                case "REQST_DATETIME_UTCDATETIME_":
                    sResult = "Request Date";
                    break;
                case "POSTED_DATETIME(UTCDATETIME)":
                case "POSTED_DATETIME_UTCDATETIME_":
                    sResult = "Posted Date";
                    break;
                case "DONE_DATETIME(UTCDATETIME)":
                case "DONE_DATETIME_UTCDATETIME_":
                    sResult = "Done Date";
                    break;
                case "TRADE_EMP_DESC":
                    sResult = "Primary Employee";
                    break;
                case "TRADE_EMP_CODE":
                    sResult = "Primary Employee Code";
                    break;
                case "TRADE_EMP_TYPE":
                    sResult = "Primary Employee Type";
                    break;
                case "FACILITY":
                    sResult = "Facility Code";
                    break;
                case "FACILITY_DESC":
                    sResult = "Facility";
                    break;
                case "TYPE_DESC":
                    sResult = "Equipment Type";
                    break;
                case "TYPE":
                    sResult = "Equipment Type Code";
                    break;
                case "EST_TIME":
                    sResult = "Estimated Time";
                    break;
                case "EQU_DOWNTIME":
                    sResult = "Equipment Downtime";
                    break;
                case "METER_READING":
                    sResult = "Meter Reading";
                    break;
                case "HOURS":
                    sResult = "Hours";
                    break;
                case "CHG_RATE":
                    sResult = "Charge Rate";
                    break;
                case "MANUFACTURER":
                    sResult = "Manufacturer Code";
                    break;
                case "MANUFACTURER_DESC":
                    sResult = "Manufacturer";
                    break;
                case "MODEL_NUM":
                    sResult = "Model Number";
                    break;
                case "BUILDING":
                    sResult = "Building Code";
                    break;
                case "BUILDING_DESC":
                    sResult = "Building";
                    break;
                case "CHG_CTR":
                    sResult = "Cost Center Code";
                    break;
                case "CHG_CTR_DESC":
                    sResult = "Cost Center";
                    break;
                case "EQU_STATUS":
                    sResult = "Equipment Status Code";
                    break;
                case "EQU_STATUS_DESC":
                    sResult = "Equipment Status";
                    break;
                case "EMPLOYEE_DESC":
                    sResult = "Employee";
                    break;
                case "RESPONSE":
                    sResult = "Response Code";
                    break;
                case "RESPONSE_DESC":
                    sResult = "Response";
                    break;
                case "EQU_CLASS_DESC":
                    sResult = "Equipment Class";
                    break;
                case "MANAGER_DESC":
                    sResult = "Manager";
                    break;
                case "BUDGET_AMOUNT":
                    sResult = "Budget Amount";
                    break;
                case "ACTUAL_AMOUNT":
                    sResult = "Actual Amount";
                    break;
                case "ACCOUNT_DESC":
                    sResult = "Account Description";
                    break;
                case "BUDGET_FAC_INFO":
                    sResult = "Budget Facility Information";
                    break;
                // The fallback returns the input unchanged, so no code ever maps to an empty
                // string unless the input itself was empty.
                default:
                    sResult = sColumn;
                    break;
            }

            return sResult;
        }
        /// <summary>
        /// The setter replaces the whole list. Later calls to GetPalette, CreatePalette and
        /// DeletePalette then work on the new list.
        /// </summary>
        public static List<PaletteView> Palettes
        {
            get { return m_oPalettes; }
            set { m_oPalettes = value; }
        }
        /// <summary>
        /// Builds a charting Palette from a stored PaletteView. When the name is not found it falls
        /// back to the first stored palette, and it throws only when no palettes are stored at all.
        /// </summary>
        public static Palette GetPalette(string sName)
        {
            // Throws InvalidOperationException if two stored palettes share the requested name.
            PaletteView oPalette = m_oPalettes.SingleOrDefault(row => row.Name == sName);

            // Fallback case: with stored palettes ["Blue","Red"], a request for "Missing" returns
            // the palette built from "Blue", and its PaletteName is "Blue", not the name that was
            // asked for.
            if (oPalette == null && m_oPalettes.Count > 0)
                oPalette = m_oPalettes[0];

            if (oPalette != null)
            {
                // The result has twelve colour tables. ChartingDataPointsN holds Color1 through
                // ColorN in order, so for example ChartingDataPoints3 holds Color1, Color2 and
                // Color3, and ChartingDataPoints12 holds all twelve.
                Palette oResult = new Palette();
                oResult.PaletteName = oPalette.Name;

                // Each table is a new ColorTable, so the palettes returned by different calls
                // share no table instances.
                oResult.ChartingDataPoints1 = new ColorTable();
                oResult.ChartingDataPoints1.Add(ColorConstants.GetColor(oPalette.Color1));

                oResult.ChartingDataPoints2 = new ColorTable();
                oResult.ChartingDataPoints2.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints2.Add(ColorConstants.GetColor(oPalette.Color2));

                oResult.ChartingDataPoints3 = new ColorTable();
                oResult.ChartingDataPoints3.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints3.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints3.Add(ColorConstants.GetColor(oPalette.Color3));

                oResult.ChartingDataPoints4 = new ColorTable();
                oResult.ChartingDataPoints4.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints4.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints4.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints4.Add(ColorConstants.GetColor(oPalette.Color4));

                oResult.ChartingDataPoints5 = new ColorTable();
                oResult.ChartingDataPoints5.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints5.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints5.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints5.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints5.Add(ColorConstants.GetColor(oPalette.Color5));

                oResult.ChartingDataPoints6 = new ColorTable();
                oResult.ChartingDataPoints6.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints6.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints6.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints6.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints6.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints6.Add(ColorConstants.GetColor(oPalette.Color6));

                oResult.ChartingDataPoints7 = new ColorTable();
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color6));
                oResult.ChartingDataPoints7.Add(ColorConstants.GetColor(oPalette.Color7));

                oResult.ChartingDataPoints8 = new ColorTable();
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color6));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color7));
                oResult.ChartingDataPoints8.Add(ColorConstants.GetColor(oPalette.Color8));

                oResult.ChartingDataPoints9 = new ColorTable();
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color6));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color7));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color8));
                oResult.ChartingDataPoints9.Add(ColorConstants.GetColor(oPalette.Color9));

                oResult.ChartingDataPoints10 = new ColorTable();
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color6));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color7));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color8));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color9));
                oResult.ChartingDataPoints10.Add(ColorConstants.GetColor(oPalette.Color10));

                oResult.ChartingDataPoints11 = new ColorTable();
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color6));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color7));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color8));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color9));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color10));
                oResult.ChartingDataPoints11.Add(ColorConstants.GetColor(oPalette.Color11));

                oResult.ChartingDataPoints12 = new ColorTable();
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color1));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color2));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color3));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color4));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color5));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color6));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color7));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color8));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color9));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color10));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color11));
                oResult.ChartingDataPoints12.Add(ColorConstants.GetColor(oPalette.Color12));

                return oResult;
            }
            else
            {
                // Reached only when the palette list is empty, since any stored palette would have
                // been used as the fallback.
                throw new System.Exception("No palettes exist!");
            }
        }
        /// <summary>
        /// Builds one charting Palette per stored palette, in list order. Each name goes back
        /// through GetPalette, so a duplicated name makes this throw. An empty list gives an empty
        /// collection without throwing, because GetPalette is never reached.
        /// </summary>
        public static ObservableCollection<Palette> GetPalettes()
        {
            var oPalettes = new ObservableCollection<Palette>();

            // The foreach iterates m_oPalettes directly, so a palette added or removed during the
            // loop would throw.
            foreach (var oPalette in m_oPalettes)
            {
                Palette oTempPalette = GetPalette(oPalette.Name);
                oPalettes.Add(oTempPalette);
            }

            return oPalettes;
        }
        /// <summary>
        /// Adds a palette with twelve black colours and returns its generated name, which the
        /// caller uses to find and edit it.
        /// </summary>
        public static string CreatePalette()
        {
            var oPalette = new PaletteView();
            // A new GUID string as the name keeps each created palette's name distinct from the
            // others, so the SingleOrDefault lookups find exactly one match.
            oPalette.Name = Guid.NewGuid().ToString();

            // Every one of the twelve slots starts as the string form of ColorConstants.Black.
            // GetPalette converts these strings back through ColorConstants.GetColor.
            oPalette.Color1 = ColorConstants.Black.ToString();
            oPalette.Color2 = ColorConstants.Black.ToString();
            oPalette.Color3 = ColorConstants.Black.ToString();
            oPalette.Color4 = ColorConstants.Black.ToString();
            oPalette.Color5 = ColorConstants.Black.ToString();
            oPalette.Color6 = ColorConstants.Black.ToString();
            oPalette.Color7 = ColorConstants.Black.ToString();
            oPalette.Color8 = ColorConstants.Black.ToString();
            oPalette.Color9 = ColorConstants.Black.ToString();
            oPalette.Color10 = ColorConstants.Black.ToString();
            oPalette.Color11 = ColorConstants.Black.ToString();
            oPalette.Color12 = ColorConstants.Black.ToString();
            
            // The palette goes to the end of the list, so it becomes the fallback palette in
            // GetPalette only if the list was empty before.
            m_oPalettes.Add(oPalette);

            return oPalette.Name;
        }
        /// <summary>
        /// Removes the named palette and does nothing when the name is absent. Deleting the last
        /// stored palette makes any later GetPalette call throw.
        /// </summary>
        public static void DeletePalette(string sName)
        {
            // Like the other lookups, this throws if two stored palettes share the name.
            PaletteView oPalette = m_oPalettes.SingleOrDefault(row => row.Name == sName);

            if (oPalette != null)
                m_oPalettes.Remove(oPalette);
        }
    }
}
