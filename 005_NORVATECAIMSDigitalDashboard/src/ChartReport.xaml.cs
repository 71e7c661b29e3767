/*
 * Shows a chart's underlying report rows in a resizable child window, lets a user jump from a row
 * to its work order or equipment record, and exports the report to Excel. Setting ReportDrilldown
 * and then View picks the SQL text, or asks the server for a macro's SQL; OnOpened or
 * GetMacroSqlCompleted then sends it as an ExecuteDrilldown request while an overlay shows
 * progress. ExecuteMacroSync turns a returned record string into grid columns and ResultRow
 * objects whose A0, A1, ... properties hold each cell. Row selection sends a count query and Goto
 * acts on the count, while the two Error methods show timeouts in the overlay.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.Generic;
using System.Reflection;
using ComponentArt.Silverlight.DataVisualization.Charting;
using ComponentArt.Silverlight.DataVisualization.Gauges;
using System.Windows.Browser;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class ChartReport : ChildWindow
    {
        #region Members

        /// <summary>
        /// Read by the View setter, so it must be set before View is assigned; true takes the SQL
        /// directly from the view's report fields.
        /// </summary>
        private bool m_bReportDrilldown = false;
        private ChartView m_oView = new ChartView();
        /// <summary>
        /// SQL sent for the drilldown and reused by OnExport; it stays empty until the View setter
        /// or GetMacroSqlCompleted fills it.
        /// </summary>
        private string m_sSql = string.Empty;

        /// <summary>
        /// Kept as a field because ExportSqlCompleted later opens the file the user chose in
        /// OnExport.
        /// </summary>
        private SaveFileDialog m_oSaveFileDialog = new SaveFileDialog();
        private string m_sReportFilename = string.Empty;

        /// <summary>
        /// Values from the selected row, held between the count query in OnSelectionChanged and the
        /// later Goto call that builds the page script.
        /// </summary>
        private string m_sWorkOrderNumber = string.Empty;
        private string m_sWorkOrderFacility = string.Empty;
        
        private string m_sEquipmentTagNumber = string.Empty;
        private string m_sEquipmentFacility = string.Empty;

        #endregion

        #region Contructors

        public ChartReport()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only an exception whose exact type is TimeoutException gets the timeout message; derived
        /// types and all other errors go to App.ReportError.
        /// </summary>
        public void ExecuteDrilldownError(Exception e)
        {
            if (e.GetType() == typeof(TimeoutException))
            {
                // Processing is switched off so the overlay shows a static message over the grid
                // in place of the loading state.
                Overlay.IsProcessing(false);
                Overlay.SetMessage("Data retrieval timed out.");
                Overlay.Show(Grid);
            }
            else
                App.ReportError(e);
        }

        /// <summary>
        /// Re-enables the whole application first because OnExport disabled it before sending the
        /// export request; timeouts are shown in the overlay and other errors go to
        /// App.ReportError.
        /// </summary>
        public void ExportSqlError(Exception e)
        {
            ToggleUI(true);
            if (e.GetType() == typeof(TimeoutException))
            {
                Overlay.IsProcessing(false);
                Overlay.SetMessage("Export timed out.");
                Overlay.Show(Grid);
            }
            else
                App.ReportError(e);
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            // Sizes the window 75 pixels smaller than the application's root visual in each
            // direction, for example 1205 by 725 inside a 1280 by 800 root.
            Width = ((FrameworkElement)Application.Current.RootVisual).ActualWidth - 75;
            Height = ((FrameworkElement)Application.Current.RootVisual).ActualHeight - 75; 

            // With a macro-based view the SQL may still be empty here; GetMacroSqlCompleted then
            // sends the request itself once the SQL arrives.
            if (m_sSql != string.Empty)
            {
                if (m_sSql != string.Empty)
                {
                    Overlay.SetMessage("Loading...");
                    Overlay.IsProcessing(true);
                    Overlay.Show(Grid);

                    Dictionary<string, object> oSendData = new Dictionary<string, object>();
                    // The request carries both the chart model built from the current View and the
                    // SQL to run.
                    oSendData.Add("Model", App.GetWorkOrderChartModel(this.View));
                    oSendData.Add("Sql", m_sSql);

                    App.GetMainPage().Client.Process("ExecuteDrilldown", oSendData);
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The grid starts fully transparent behind the opaque overlay; LoadGrid calls
            // Overlay.Hide(Grid) once rows arrive.
            Grid.Opacity = 0;
            Overlay.Opacity = 1;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is used; a selection change that only removes items does
            // nothing.
            if (e.AddedItems.Count > 0)
            {
                // Hides any earlier not-found message that Goto showed.
                Error.Opacity = 0;

                // Columns are located by header text; an index stays -1 when no header matches,
                // and the name "A-1" then matches no property, so that value stays empty.
                int iIndexWorkOrderNumber = -1;
                for (int a = 0; a < Grid.Columns.Count; a++)
                {
                    DataGridTextColumn oColumn = Grid.Columns[a] as DataGridTextColumn;
                    // Headers come from the first record in ExecuteMacroSync, so these texts must
                    // match the query's column names exactly.
                    if ((string)oColumn.Header == "Work Order Number")
                    {
                        iIndexWorkOrderNumber = a;
                        break;
                    }
                }

                int iIndexFacility = -1;
                for (int a = 0; a < Grid.Columns.Count; a++)
                {
                    DataGridTextColumn oColumn = Grid.Columns[a] as DataGridTextColumn;
                    if ((string)oColumn.Header == "Facility Code")
                    {
                        iIndexFacility = a;
                        break;
                    }
                }

                int iIndexEquipmentTagNumber = -1;
                for (int a = 0; a < Grid.Columns.Count; a++)
                {
                    DataGridTextColumn oColumn = Grid.Columns[a] as DataGridTextColumn;
                    if ((string)oColumn.Header == "Tag Number")
                    {
                        iIndexEquipmentTagNumber = a;
                        break;
                    }
                }

                int iIndexEquipmentFacility = -1;
                for (int a = 0; a < Grid.Columns.Count; a++)
                {
                    DataGridTextColumn oColumn = Grid.Columns[a] as DataGridTextColumn;
                    if ((string)oColumn.Header == "Facility Code")
                    {
                        iIndexEquipmentFacility = a;
                        break;
                    }
                }


                // Cells are read by reflection: grid column n is bound to property "An" of
                // ResultRow, as LoadHeaders sets up, so index 3 reads property A3.
                ResultRow oResultRow = (ResultRow)e.AddedItems[0];
                string sWorkOrderNumber = string.Empty;
                string sFacility = string.Empty;

                PropertyInfo[] oPropertyInfo = typeof(ResultRow).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo oProperty = oPropertyInfo.SingleOrDefault(row => row.Name == "A" + iIndexWorkOrderNumber);
                if (oProperty != null)
                {
                    ResultData oData = (ResultData)oProperty.GetValue(oResultRow, null);

                    // Save for goto button.
                    sWorkOrderNumber = oData.Value;
                }

                oProperty = oPropertyInfo.SingleOrDefault(row => row.Name == "A" + iIndexFacility);
                if (oProperty != null)
                {
                    ResultData oData = (ResultData)oProperty.GetValue(oResultRow, null);

                    // Save for goto button.
                    sFacility = oData.Value;
                }


                string sEquipmentTagNumber = string.Empty;
                string sEquipmentFacility = string.Empty;

                oProperty = oPropertyInfo.SingleOrDefault(row => row.Name == "A" + iIndexEquipmentTagNumber);
                if (oProperty != null)
                {
                    ResultData oData = (ResultData)oProperty.GetValue(oResultRow, null);

                    // Save for goto button.
                    sEquipmentTagNumber = oData.Value;
                }

                oProperty = oPropertyInfo.SingleOrDefault(row => row.Name == "A" + iIndexEquipmentFacility);
                if (oProperty != null)
                {
                    ResultData oData = (ResultData)oProperty.GetValue(oResultRow, null);

                    // Save for goto button.
                    sEquipmentFacility = oData.Value;
                }


                // The work order branch wins when a row has both a work order number and a tag
                // number.
                if (sWorkOrderNumber != string.Empty)
                {
                    double dWorkOrderNumber = 0;
                    // The number is placed into the SQL unquoted, so it must parse as a number; a
                    // value such as "WO-12" ends the handler with no query.
                    if (!double.TryParse(sWorkOrderNumber, out dWorkOrderNumber))
                        return;

                    m_sWorkOrderNumber = sWorkOrderNumber;
                    
                    // Falls back to the application's current facility when the row has no
                    // Facility Code value.
                    m_sWorkOrderFacility = App.CurrentFacility;
                    if (sFacility != string.Empty)
                        m_sWorkOrderFacility = sFacility;

                    // Apostrophes in the facility are doubled by EscapeSql, so O'Neil becomes
                    // O''Neil inside the quoted literal.
                    string sSql = string.Format("select count(*) from wko where wo_number = {0} and facility = '{1}'", m_sWorkOrderNumber, EscapeSql(m_sWorkOrderFacility));

                    Dictionary<string, object> oSendData = new Dictionary<string, object>();
                    oSendData.Add("Sql", sSql);
                    oSendData.Add("Component", "Work Order");

                    // The Component value names which record kind is being checked; Goto compares
                    // the same two strings, "Work Order" and "Equipment".
                    App.GetMainPage().Client.Process("ExecuteSQLInteger", oSendData);
                }
                else if (sEquipmentTagNumber != string.Empty && sEquipmentFacility != string.Empty)
                {
                    m_sEquipmentTagNumber = sEquipmentTagNumber;

                    m_sEquipmentFacility = App.CurrentFacility;
                    if (sEquipmentFacility != string.Empty)
                        m_sEquipmentFacility = sEquipmentFacility;

                    string sSql = string.Format("select count(*) from equ where tag_number = '{0}' and facility = '{1}'", EscapeSql(m_sEquipmentTagNumber), EscapeSql(m_sEquipmentFacility));

                    Dictionary<string, object> oSendData = new Dictionary<string, object>();
                    oSendData.Add("Sql", sSql);
                    oSendData.Add("Component", "Equipment");

                    App.GetMainPage().Client.Process("ExecuteSQLInteger", oSendData);
                }
            }
        }

        /// <summary>
        /// A positive count means the record exists, and the hosting page's OnGotoWorkOrder or
        /// OnGotoEquipment function is called only if the page defines it; a count of zero or less
        /// shows the Error text instead, and any other component name does nothing.
        /// </summary>
        public void Goto(int iCount, string sComponent)
        {
            if (iCount > 0)
            {
                // For work order 1234 at facility A'B the script becomes OnGotoWorkOrder(1234,
                // 'A\'B'); the number goes in unquoted, as validated in OnSelectionChanged.
                if (sComponent == "Work Order")
                    HtmlPage.Window.Eval(string.Format("if(typeof OnGotoWorkOrder != 'undefined'){{ OnGotoWorkOrder({0}, '{1}'); }}", m_sWorkOrderNumber, EscapeScript(m_sWorkOrderFacility)));
                else if (sComponent == "Equipment")
                    HtmlPage.Window.Eval(string.Format("if(typeof OnGotoEquipment != 'undefined'){{ OnGotoEquipment('{0}', '{1}'); }}", EscapeScript(m_sEquipmentTagNumber), EscapeScript(m_sEquipmentFacility)));
            }
            else
                Error.Opacity = 1;
        }

        #endregion

        #region Get DataGrid Request Completed

        /// <summary>
        /// An empty SQL string is ignored; otherwise it is stored for export and sent for execution
        /// at once, since OnOpened may already have run with no SQL.
        /// </summary>
        public void GetMacroSqlCompleted(string sSql)
        {
            if (sSql != string.Empty)
            {
                m_sSql = sSql;

                Dictionary<string, object> oSendData = new Dictionary<string, object>();
                oSendData.Add("Model", App.GetWorkOrderChartModel(this.View));
                oSendData.Add("Sql", m_sSql);

                App.GetMainPage().Client.Process("ExecuteDrilldown", oSendData);
            }
        }

        public void ExecuteMacroSync(string sData)
        {
            // The first record holds the column headers and every later record is one data row.
            string[][] sSqlRecords = App.GetSqlRecords(sData);

            Dictionary<int, string> oHeaders = new Dictionary<int, string>();
            for (int iColumn = 0; iColumn < sSqlRecords[0].Length; iColumn++)
            {
                string sHeader = sSqlRecords[0][iColumn];
                oHeaders.Add(iColumn, sHeader);
            }
            LoadHeaders(oHeaders);

            List<ResultRow> oRows = new List<ResultRow>();
            PropertyInfo[] oPropertyInfo = typeof(ResultRow).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            for (int iRow = 1; iRow < sSqlRecords.Length; iRow++)
            {
                ResultRow oResultRow = new ResultRow();

                // Every row is read with the header row's width, so each data record must have at
                // least as many fields as the header.
                for (int iColumn = 0; iColumn < sSqlRecords[0].Length; iColumn++)
                {
                    // A column with no matching An property on ResultRow is left unset in every
                    // row.
                    PropertyInfo oProperty = oPropertyInfo.SingleOrDefault(row => row.Name == "A" + iColumn);
                    if (oProperty != null)
                    {
                        ResultData oData = new ResultData();

                        string sValue = sSqlRecords[iRow][iColumn];
                        double dValue = 0;
                        DateTime dDateValue = DateTime.Now;

                        // Numbers are normalised through double, so "5.50" shows as "5.5"; the
                        // Facility Code column skips this branch so a code like 007 is not
                        // rewritten as 7 here.
                        if (Double.TryParse(sValue, out dValue) && sSqlRecords[0][iColumn] != "Facility Code")
                        {
                            oData.Value = dValue.ToString();

                            oProperty.SetValue(oResultRow, oData, null);
                        }
                        else if (DateTime.TryParse(sValue, out dDateValue))
                        {
                            // Dates are converted from UTC to local time; a year of 1900 or
                            // earlier leaves Value unassigned, so no date text is shown.
                            dDateValue = DateTimeSubs.UTCToLocal(dDateValue);

                            if (dDateValue.Year > 1900)
                                oData.Value = dDateValue.ToString("MM/dd/yyyy hh:mm tt");

                            oProperty.SetValue(oResultRow, oData, null);
                        }
                        else
                        {
                            oData.Value = sSqlRecords[iRow][iColumn];
                            // Line breaks are flattened so each cell stays on one line:
                            // Environment.NewLine sequences are removed, then any remaining LF or
                            // CR becomes a space.
                            oData.Value = oData.Value.Replace(Environment.NewLine, String.Empty);
                            oData.Value = oData.Value.Replace("\n", " ");
                            oData.Value = oData.Value.Replace("\r", " ");

                            int iValue = 0;
                            // IntegerValue is set only here, and LoadHeaders makes the "Time to
                            // Response" column sort by it.
                            if (int.TryParse(oData.Value, out iValue) && sSqlRecords[0][iColumn] != "Facility Code")
                            {
                                oData.Value = iValue.ToString();
                                oData.IntegerValue = iValue;
                            }

                            oProperty.SetValue(oResultRow, oData, null);
                        }
                    }
                }

                oRows.Add(oResultRow);
            }

            LoadGrid(oRows);
        }

        public void ExportSqlCompleted(byte[] oData)
        {
            ToggleUI(true);
            // Writes to the file chosen in OnExport, so this must follow a confirmed save dialog;
            // the UI is re-enabled before writing.
            using (BinaryWriter bw = new BinaryWriter(m_oSaveFileDialog.OpenFile()))
            {
                bw.Write(oData, 0, oData.Length);
                bw.Flush();
            }
        }

        #endregion

        #region Events

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #endregion

        #region Export
        
        private void OnExport(object sender, RoutedEventArgs e)
        {
            m_oSaveFileDialog.Filter = "Excel (*.xls, *.xlsx)|*.xls;*.xlsx";
            m_oSaveFileDialog.DefaultFileName = "Report.xlsx";
            // ShowDialog returns true only when the user confirms a file; cancelling leaves the UI
            // enabled and sends nothing.
            if ((bool)m_oSaveFileDialog.ShowDialog())
            {
                ToggleUI(false);

                Dictionary<string, object> oSendData = new Dictionary<string, object>();
                // Exports with the same SQL the grid was loaded from.
                oSendData.Add("Sql", m_sSql);

                App.GetMainPage().Client.Process("ExportSql", oSendData);
            }
        }

        #endregion

        #region Private Control Methods

        private void ToggleUI(bool bEnable)
        {
            // Disables or enables the application's whole root visual, not only this window, while
            // an export is pending.
            Application.Current.RootVisual.SetValue(Control.IsEnabledProperty, bEnable);
        }

        /// <summary>
        /// Doubles each apostrophe for use inside a quoted SQL literal; null passes through as
        /// null.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            if (sValue == null)
                return null;

            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Backslashes are doubled before apostrophes are escaped, so a\b'c becomes a\\b\'c; the
        /// reverse order would also double the backslash added for each apostrophe.
        /// </summary>
        private static string EscapeScript(string sValue)
        {
            if (sValue == null)
                return null;

            return sValue.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion

        /// <summary>
        /// Rebuilds all columns, each bound to "A{key}.Value", so header 2 binds A2.Value, matching
        /// the properties ExecuteMacroSync fills; "Time to Response" sorts on the integer so "10"
        /// does not come before "9".
        /// </summary>
        private void LoadHeaders(Dictionary<int, string> oHeaders)
        {
            Grid.Columns.Clear();

            foreach (KeyValuePair<int, string> oHeader in oHeaders)
            {
                DataGridTextColumn oColumn = new DataGridTextColumn();
                oColumn.Binding = new Binding(string.Format("A{0}.Value", oHeader.Key));

                // Handle "Time to Response" sort.
                if (oHeader.Value == "Time to Response")
                    oColumn.SortMemberPath = string.Format("A{0}.IntegerValue", oHeader.Key);

                oColumn.Header = oHeader.Value;

                Grid.Columns.Add(oColumn);
            }
        }

        private void LoadGrid(List<ResultRow> oRows)
        {
            Grid.ItemsSource = oRows;

            // Removes the loading overlay that OnLoaded and OnOpened put over the grid.
            Overlay.Hide(Grid);
        }

        #region Public Properties

        public ChartView View
        {
            get { return m_oView; }
            // In drilldown mode ReportDrilldownSql is preferred over ReportSql, and m_sSql is left
            // unchanged when both are empty.
            set
            {
                m_oView = value;

                if (this.ReportDrilldown)
                {
                    if (m_oView.ReportDrilldownSql != string.Empty)
                        m_sSql = m_oView.ReportDrilldownSql;
                    else if (m_oView.ReportSql != string.Empty)
                        m_sSql = m_oView.ReportSql;
                }
                else
                {
                    // With a macro name the SQL is fetched asynchronously through GetMacroSql and
                    // GetMacroSqlCompleted fills m_sSql; otherwise ReportSql is used as it is.
                    if (m_oView.WorkOrderChart.Name != string.Empty)
                    {
                        Dictionary<string, object> oSendData = new Dictionary<string, object>();
                        oSendData.Add("MacroName", m_oView.WorkOrderChart.Name);

                        App.GetMainPage().Client.Process("GetMacroSql", oSendData);
                    }
                    else
                        m_sSql = m_oView.ReportSql;
                }
            }
        }

        /// <summary>
        /// Changing this after View has been set has no effect until View is assigned again.
        /// </summary>
        public bool ReportDrilldown
        {
            get { return m_bReportDrilldown; }
            set { m_bReportDrilldown = value; }
        }

        #endregion

    }
}
