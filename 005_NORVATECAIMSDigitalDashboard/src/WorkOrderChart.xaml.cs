/*
 * Drives a dialog that configures a dashboard chart or gauge against a saved macro, and keeps the
 * edited model in the View property. Picking a data source category fixes the allowed aggregate
 * columns and asks the server for the matching macro names. Picking a macro asks the server for
 * its columns. The completion handlers then fill the Y-axis, group, needle, odometer and order-by
 * lists, and restore any saved selections. Each server request disables the window, and only a
 * completion handler enables it again. "View SQL" sends a copy of the model with IncludeSQL set
 * and shows the returned SQL text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace NORVATEC.AIMS.DigitalDashboard {
    public partial class WorkOrderChart : ChildWindow {
        /// <summary>
        /// Backing store for View; the setter also points DataContext at its WorkOrderChart. It
        /// starts as an empty ChartView, so the getter returns a ChartView even before a caller
        /// assigns one.
        /// </summary>
        private ChartView m_oView = new ChartView();
        /// <summary>
        /// Numeric columns that the current category may aggregate.
        /// SelectionChangedDataSourceCategory refills this list, and LoadMacroCompleted reads it.
        /// If a macro loads while the list is empty, only [Rows] reaches the Y-axis and needle
        /// lists.
        /// </summary>
        private List<string> m_oAllowedAggregates = new List<string>();
        /// <summary>
        /// Category choices, built once in the constructor. Code equals Name, so SelectedValue can
        /// be compared with plain category strings.
        /// </summary>
        private ObservableCollection<CodeItem> m_oDataSourceCategoryItems = new ObservableCollection<CodeItem>();
        /// <summary>
        /// Group By choices. The instance is kept and refilled on every macro load, so the combo
        /// box stays bound to the same collection. It holds the same CodeItem objects as
        /// m_oSubGroupByItems.
        /// </summary>
        private ObservableCollection<CodeItem> m_oGroupByItems = new ObservableCollection<CodeItem>();
        /// <summary>
        /// Sub-Group By choices: the same group items as m_oGroupByItems, with a blank entry at
        /// index 0 meaning no sub-grouping.
        /// </summary>
        private ObservableCollection<CodeItem> m_oSubGroupByItems = new ObservableCollection<CodeItem>();
        /// <summary>
        /// Needle 1 choices: [Rows] followed by the allowed aggregate columns. It holds no blank
        /// entry, because Validate requires Needle 1 for gauges.
        /// </summary>
        private ObservableCollection<CodeItem> m_oNeedle1Items = new ObservableCollection<CodeItem>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public WorkOrderChart() {
            // The Loaded handler is attached here, but it reads View.ChartType. A caller must
            // therefore assign View before the dialog is shown.
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.OnLoaded);

            CodeItem oItem = new CodeItem();
            oItem.Code = "Contracts";
            oItem.Name = "Contracts";
            m_oDataSourceCategoryItems.Add(oItem);
            oItem = new CodeItem();
            oItem.Code = "Equipment";
            oItem.Name = "Equipment";
            m_oDataSourceCategoryItems.Add(oItem);
            oItem = new CodeItem();
            oItem.Code = "Work Order";
            oItem.Name = "Work Order";
            m_oDataSourceCategoryItems.Add(oItem);
            // The Budget category is offered only when App.IsSYTETO is true. Without it, neither
            // the TEXPBUD report code nor the budget aggregates can be reached.
            if (App.IsSYTETO) {
                oItem = new CodeItem();
                oItem.Code = "Budget";
                oItem.Name = "Budget";
                m_oDataSourceCategoryItems.Add(oItem);
            }
            DataSourceCategory.ItemsSource = m_oDataSourceCategoryItems;
        }

        /// <summary>
        /// Called when the control is loaded and ready to be displayed.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            // The chart panel is the default. The gauge branch below swaps it for the gauge panel
            // and also collapses both special gauge sub-panels.
            ChartConfiguration.Visibility = Visibility.Visible;
            GaugeConfiguration.Visibility = Visibility.Collapsed;
            if (View.ChartType == "Gauge") {
                ChartConfiguration.Visibility = Visibility.Collapsed;
                GaugeWorkOrderAgingConfiguration.Visibility = Visibility.Collapsed;
                GaugeLaborAvailableVsPredictedConfiguration.Visibility = Visibility.Collapsed;
                GaugeConfiguration.Visibility = Visibility.Visible;
            }

            // When a saved chart is being edited, the macro load is started directly with empty
            // event args. The column lists then fill without the user re-picking the data source.
            // If DataSource has no selected value at this point, the handler sends nothing.
            if (View.WorkOrderChart.Name != string.Empty) {
                SelectionChangedEventArgs oEventArgs = new SelectionChangedEventArgs(ComboBox.SelectionChangedEvent, new List<string>(), new List<string>());
                this.SelectionChangedDataSource(this, oEventArgs);
            }
        }

        /// <summary>
        /// Called when the user clicks the "Ok" button.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void OnOk(object sender, RoutedEventArgs e) {
            // DialogResult is set only on valid input. Validate has already shown its message box
            // when it returns false, so the dialog stays open for correction.
            if (this.Validate() == true) {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Called when the client clicks the "Cancel" button.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void OnCancel(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }

        /// <summary>
        /// Triggers when the user selects a Data Source Category value.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedDataSourceCategory(object sender, SelectionChangedEventArgs e) {
            // Clearing the category (null or empty) empties the aggregate list, sends no query,
            // and leaves the UI enabled.
            string strDataSourceCategory = this.DataSourceCategory.SelectedValue as string;

            // The list is rebuilt from scratch each time, so switching from Equipment to Budget
            // leaves only the four budget columns.
            m_oAllowedAggregates.Clear();
            if (strDataSourceCategory == "Contracts") {
                m_oAllowedAggregates.Add("TOTAL_COST");
                m_oAllowedAggregates.Add("LAST_CST");
            } else if (strDataSourceCategory == "Equipment") {
                m_oAllowedAggregates.Add("PURCH_COST");
                m_oAllowedAggregates.Add("REPLACEMENT_COST");
                m_oAllowedAggregates.Add("SALVAGE_VALUE");
            } else if (strDataSourceCategory == "Work Order") {
                m_oAllowedAggregates.Add("EST_TIME");
                m_oAllowedAggregates.Add("EQU_DOWNTIME");
                m_oAllowedAggregates.Add("METER_READING");
                m_oAllowedAggregates.Add("HOURS");
                m_oAllowedAggregates.Add("CHG_RATE");
            } else if (strDataSourceCategory == "Budget") {
                m_oAllowedAggregates.Add("BUDGET");
                m_oAllowedAggregates.Add("ACTUAL");
                m_oAllowedAggregates.Add("YEARTODATE_BUDGET");
                m_oAllowedAggregates.Add("YEARTODATE_ACTUAL");
            }

            if (!string.IsNullOrEmpty(strDataSourceCategory)) {
                // The window stays disabled until ExecuteSQLRecordsCompleted fills the Data Source
                // list and re-enables it.
                this.EnableUI(false);

                // Determine report code for selected data source category.
                string strReportCode = "";
                if (strDataSourceCategory == "Work Order") {
                    strReportCode = "TEXPWKO";
                } else if (strDataSourceCategory == "Equipment") {
                    strReportCode = "TEXPEQU";
                } else if (strDataSourceCategory == "Contracts") {
                    strReportCode = "TEXPCNT";
                } else if (strDataSourceCategory == "Budget") {
                    strReportCode = "TEXPBUD";
                }

                // Single quotes in the logon are doubled before it is spliced into the SQL
                // literal. For example, ab'c becomes ab''c. A null user becomes an empty string.
                string strUser = (Convert.ToString(App.CurrentUser) ?? string.Empty).Replace("'", "''");
                // Lists macro names for the category's report code with component EXP. A macro
                // qualifies when the current user owns it, or when its state_macro row is flagged
                // facility-wide. The left join keeps macros that have no state row, but those need
                // the user match. Results are sorted by name.
                string strSql = string.Format("select rmacro.macro_name from rmacro left join state_macro on state_macro.name = rmacro.macro_name and state_macro.facility = rmacro.facility and state_macro.pcode = rmacro.report where rmacro.report = '{0}' and rmacro.component = 'EXP' and  (rmacro.user_logon = '{1}' or state_macro.facility_wide = 'Y') order by rmacro.macro_name", strReportCode, strUser);

                Dictionary<string, object> oData = new Dictionary<string, object>();
                // The view ID travels with the request. ExecuteSQLRecordsCompleted parses it back
                // from the reply.
                oData.Add("ID", this.View.ID);
                oData.Add("Sql", strSql);
                App.GetMainPage().Client.Process("ExecuteSQLRecords", oData, this, null);
            }
        }

        /// <summary>
        /// Triggers when the user selects a Data Source value.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedDataSource(object sender, SelectionChangedEventArgs e) {
            string strName = this.DataSource.SelectedValue as string;

            if (!string.IsNullOrEmpty(strName)) {
                // The window stays disabled until LoadMacroCompleted rebuilds every column list
                // and calls EnableUI(true).
                this.EnableUI(false);

                Dictionary<string, object> oData = new Dictionary<string, object>();
                oData.Add("Name", strName);
                App.GetMainPage().Client.Process("LoadMacro", oData, this, null);
            }
        }

        /// <summary>
        /// Triggers when the user selects a Sub-Group By value.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedSubGroupBy(object sender, SelectionChangedEventArgs e) {
            // The casts assume both combo boxes hold CodeItem objects. Either one may be null
            // before a macro has loaded, and then nothing is checked.
            CodeItem oSubGroupByCodeItem = (CodeItem)this.SubGroupBy.SelectedItem;
            CodeItem oOrderByCodeItem = (CodeItem)this.OrderBy.SelectedItem;
            if (oSubGroupByCodeItem != null && oOrderByCodeItem != null) {
                // A blank Code is the "no sub-grouping" entry at index 0, so only a real sub-group
                // column triggers the rule below.
                if (oSubGroupByCodeItem.Code.Length > 0) {
                    // Ordering by the aggregate is not allowed together with a sub-group. The
                    // order is moved to [Group By] and the user is told why.
                    // SelectionChangedOrderBy enforces the same rule from the other side.
                    if (oOrderByCodeItem.Code == "[Y-Axis]") {
                        this.OrderBy.SelectedValue = "[Group By]";
                        MessageBox.Show("Cannot sort on Y-axis if sub-grouping is used.", "Notice", MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Triggers when the user checks the "Count" radio button.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void CheckedCount(object sender, RoutedEventArgs e) {
            // All aggregate radio buttons and the Y-Axis and Group By selections funnel into
            // UpdateOrderBy. The order-by labels therefore track the current choices.
            this.UpdateOrderBy();
        }

        /// <summary>
        /// Triggers when the user checks the "Sum" radio button.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void CheckedSum(object sender, RoutedEventArgs e) {
            this.UpdateOrderBy();
        }

        /// <summary>
        /// Triggers when the user checks the "Average" radio button.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void CheckedAverage(object sender, RoutedEventArgs e) {
            this.UpdateOrderBy();
        }

        /// <summary>
        /// Triggers when the user selects a Y-Axis value.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedYAxis(object sender, SelectionChangedEventArgs e) {
            this.UpdateOrderBy();
        }

        /// <summary>
        /// Triggers when the user selects a Group By value.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedGroupBy(object sender, SelectionChangedEventArgs e) {
            this.UpdateOrderBy();
        }

        /// <summary>
        /// Triggers when the user selects a Order By value.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedOrderBy(object sender, SelectionChangedEventArgs e) {
            // Mirrors SelectionChangedSubGroupBy. Choosing [Y-Axis] while a sub-group is selected
            // is immediately reverted to [Group By].
            CodeItem oSubGroupByCodeItem = (CodeItem)this.SubGroupBy.SelectedItem;
            CodeItem oOrderByCodeItem = (CodeItem)this.OrderBy.SelectedItem;
            if (oSubGroupByCodeItem != null && oOrderByCodeItem != null) {
                if (oSubGroupByCodeItem.Code.Length > 0) {
                    if (oOrderByCodeItem.Code == "[Y-Axis]") {
                        this.OrderBy.SelectedValue = "[Group By]";
                        MessageBox.Show("Cannot sort on Y-axis if sub-grouping is used.", "Notice", MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Triggers when the user selects a report type.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void SelectionChangedReportType(object sender, SelectionChangedEventArgs e) {
            // The sub-group panel is shown for every report type. For gauges, the two special
            // gauge sub-panels stay collapsed.
            this.SubGroupConfiguration.Visibility = Visibility.Visible;
            if (this.View.ChartType == "Gauge") {
                this.GaugeWorkOrderAgingConfiguration.Visibility = Visibility.Collapsed;
                this.GaugeLaborAvailableVsPredictedConfiguration.Visibility = Visibility.Collapsed;
            }
            // Pie charts cannot be sub-grouped, so the control is disabled for them. Every other
            // chart type re-enables it.
            if (this.View.ChartType == "Pie") {
                this.SubGroupBy.IsEnabled = false;
            } else {
                this.SubGroupBy.IsEnabled = true;
            }
        }

        /// <summary>
        /// Updates the sorting column to contain all of the aggregate columns.
        /// </summary>
        private void UpdateOrderBy() {
            // Determine the aggregate function chosen for the y-axis, and remember
            // the selected y-axis column, which will be the aggregate column to be
            // included in the order by.
            string strYAxisAggregate = string.Empty;
            // The first checked button wins, in the order Count, Sum, Average. If none is checked,
            // the prefix stays empty, and the label starts with a space followed by the Y-axis
            // name.
            if (this.YAxisAggregateCount.IsChecked.Value == true) {
                strYAxisAggregate = "Count";
            } else if (this.YAxisAggregateSum.IsChecked.Value == true) {
                strYAxisAggregate = "Sum";
            } else if (this.YAxisAggregateAverage.IsChecked.Value == true) {
                strYAxisAggregate = "Average";
            }
            CodeItem oOrderSelectedCodeItem = (CodeItem)this.OrderBy.SelectedItem;
            CodeItem oYAxisSelectedCodeItem = (CodeItem)this.YAxis.SelectedItem;
            if (oYAxisSelectedCodeItem != null) {
                // OrderBy.ItemsSource is set to a List<CodeItem> in LoadMacroCompleted. Before any
                // macro load it is null, and this block is skipped.
                List<CodeItem> oOrderByItems = this.OrderBy.ItemsSource as List<CodeItem>;
                if (this.OrderBy.ItemsSource != null) {
                    foreach (CodeItem oCodeItem in oOrderByItems) {
                        if (oCodeItem.Code == "[Y-Axis]") {
                            // Example: with Sum checked and a Y-axis item named Hours, the
                            // [Y-Axis] entry is relabelled "Sum Hours".
                            string strName = strYAxisAggregate + " " + oYAxisSelectedCodeItem.Name;
                            // The selected item is renamed too when it is the [Y-Axis] entry. The
                            // visible selection then shows the new label even if it is a different
                            // object from the list entry.
                            if (oOrderSelectedCodeItem != null) {
                                if (oOrderSelectedCodeItem.Code == "[Y-Axis]") {
                                    oOrderSelectedCodeItem.Name = strName;
                                }
                            }
                            oCodeItem.Name = strName;
                            break;
                        }
                    }
                    // Setting ItemsSource to null and back forces the combo box to rebuild its
                    // items, so the renamed Name appears. Because this drops the selection, the
                    // remembered item is reselected straight after.
                    this.OrderBy.ItemsSource = null;
                    this.OrderBy.ItemsSource = oOrderByItems;
                    this.OrderBy.SelectedItem = oOrderSelectedCodeItem;
                }
            }

            // Same relabelling for the [Group By] entry, using the selected Group By column's
            // display name with no aggregate prefix.
            CodeItem oStandardSelectedCodeItem = (CodeItem)this.GroupBy.SelectedItem;
            if (oStandardSelectedCodeItem != null) {
                List<CodeItem> oOrderByItems = this.OrderBy.ItemsSource as List<CodeItem>;
                if (this.OrderBy.ItemsSource != null) {
                    foreach (CodeItem oCodeItem in oOrderByItems) {
                        if (oCodeItem.Code == "[Group By]" ) {
                            string strName = oStandardSelectedCodeItem.Name;
                            if (oOrderSelectedCodeItem != null) {
                                if (oOrderSelectedCodeItem.Code == "[Group By]") {
                                    oOrderSelectedCodeItem.Name = strName;
                                }
                            }
                            oCodeItem.Name = strName;
                            break;
                        }
                    }
                    this.OrderBy.ItemsSource = null;
                    this.OrderBy.ItemsSource = oOrderByItems;
                    this.OrderBy.SelectedItem = oOrderSelectedCodeItem;
                }
            }
        }

        /// <summary>
        /// Called when the user click on the "View SQL" button.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event data.</param>
        private void OnViewSql(object sender, RoutedEventArgs e) {
            // The same checks as OK apply, because the server needs a complete model to generate
            // the SQL.
            if (this.Validate() == true) {
                this.EnableUI(false);

                // Copy chart data from configuration dialog box.
                WorkOrderChartModel oWorkOrderChart = new WorkOrderChartModel();
                // View and m_oView are the same object, so every field here comes from the one
                // edited model. Only the chart, needle and odometer fields are copied; the aging
                // and labor-period settings are not.
                oWorkOrderChart.Category = this.View.WorkOrderChart.Category;
                oWorkOrderChart.Name = this.m_oView.WorkOrderChart.Name;
                oWorkOrderChart.ReportType = this.m_oView.WorkOrderChart.ReportType;
                oWorkOrderChart.ChartType = this.m_oView.ChartType;

                // IncludeSQL asks the server to return the generated SQL. ExecuteMacroCompleted
                // reads it from ChartData.SQL and displays it.
                oWorkOrderChart.IncludeSQL = true;
                oWorkOrderChart.DrilldownSQL = string.Empty;

                oWorkOrderChart.IsCount = this.m_oView.WorkOrderChart.IsCount;
                oWorkOrderChart.IsSum = this.m_oView.WorkOrderChart.IsSum;
                oWorkOrderChart.IsAverage = this.m_oView.WorkOrderChart.IsAverage;
                oWorkOrderChart.Select = this.m_oView.WorkOrderChart.Select;
                oWorkOrderChart.Group = this.m_oView.WorkOrderChart.Group;
                oWorkOrderChart.GroupSub = this.m_oView.WorkOrderChart.GroupSub;
                oWorkOrderChart.Order = this.m_oView.WorkOrderChart.Order;
                oWorkOrderChart.OrderDirection = this.m_oView.WorkOrderChart.OrderDirection;

                oWorkOrderChart.IsNeedle1Count = this.m_oView.WorkOrderChart.IsNeedle1Count;
                oWorkOrderChart.IsNeedle1Sum = this.m_oView.WorkOrderChart.IsNeedle1Sum;
                oWorkOrderChart.IsNeedle1Average = this.m_oView.WorkOrderChart.IsNeedle1Average;
                oWorkOrderChart.Needle1 = this.m_oView.WorkOrderChart.Needle1;

                oWorkOrderChart.IsNeedle2Count = this.m_oView.WorkOrderChart.IsNeedle2Count;
                oWorkOrderChart.IsNeedle2Sum = this.m_oView.WorkOrderChart.IsNeedle2Sum;
                oWorkOrderChart.IsNeedle2Average = this.m_oView.WorkOrderChart.IsNeedle2Average;
                oWorkOrderChart.Needle2 = this.m_oView.WorkOrderChart.Needle2;

                oWorkOrderChart.IsOdometerCount = this.m_oView.WorkOrderChart.IsOdometerCount;
                oWorkOrderChart.IsOdometerSum = this.m_oView.WorkOrderChart.IsOdometerSum;
                oWorkOrderChart.IsOdometerAverage = this.m_oView.WorkOrderChart.IsOdometerAverage;
                oWorkOrderChart.Odometer = this.m_oView.WorkOrderChart.Odometer;

                Dictionary<string, object> oData = new Dictionary<string, object>();
                oData.Add("ID", this.View.ID);
                oData.Add("Model", oWorkOrderChart);
                // The window stays disabled until ExecuteMacroCompleted opens the SQL viewer and
                // re-enables it.
                App.GetMainPage().Client.Process("ExecuteMacro", oData, this, null);
            }
        }

        /// <summary>
        /// Enable or disable the UI.
        /// </summary>
        /// <param name="bEnable">True to enable the UI; false to disable it.</param>
        private void EnableUI(bool bEnable) {
            // Disabling the whole ChildWindow blocks all input while a server request is
            // outstanding. Each request path pairs EnableUI(false) with EnableUI(true) in its
            // completion handler.
            this.IsEnabled = bEnable;
        }

        /// <summary>
        /// Validates the user input.
        /// </summary>
        /// <returns>Returns true if valid; otherwise, returns false.</returns>
        private bool Validate() {
            // Every missing field adds one line, and all problems are shown together in a single
            // message box. Example: a gauge with nothing chosen reports four lines: category, data
            // source, report type and Needle 1.
            string strMessage = string.Empty;

            if (string.IsNullOrEmpty((string)this.DataSourceCategory.SelectedValue)) {
                strMessage += "Please select Data Source Category." + Environment.NewLine;
            }
            if (string.IsNullOrEmpty((string)this.DataSource.SelectedValue)) {
                strMessage += "Please select Data Source." + Environment.NewLine;
            }
            if (string.IsNullOrEmpty((string)this.ReportType.SelectedValue)) {
                strMessage += "Please select Report Type." + Environment.NewLine;
            }
            // Gauges check only Needle 1 among the column fields. Y-Axis, Group By, Order By and
            // direction are required only for the other chart types.
            if (View.ChartType == "Gauge") {
                if (string.IsNullOrEmpty((string)this.Needle1.SelectedValue)) {
                    strMessage += "Please select Needle 1 column." + Environment.NewLine;
                }
            } else {
                if (string.IsNullOrEmpty((string)this.YAxis.SelectedValue)) {
                    strMessage += "Please select Y-Axis column." + Environment.NewLine;
                }
                if (string.IsNullOrEmpty((string)this.GroupBy.SelectedValue)) {
                    strMessage += "Please select Group By column." + Environment.NewLine;
                }
                if (string.IsNullOrEmpty((string)this.OrderBy.SelectedValue)) {
                    strMessage += "Please select Order By column." + Environment.NewLine;
                }
                if (string.IsNullOrEmpty((string)this.OrderByDirection.SelectedValue)) {
                    strMessage += "Please select Order direction." + Environment.NewLine;
                }
            }

            if (strMessage == string.Empty) {
                return true;
            } else {
                MessageBox.Show(strMessage, "Validation Error(s)", MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Called after the "Execute SQL" Q&D command for the list of reports has completed.
        /// </summary>
        /// <param name="oResponse">An instance of the ApiResponse class that contains
        /// the response information from the server. This parameter cannot be null.</param>
        public void ExecuteSQLRecordsCompleted(ApiResponse oResponse) {
            // The reply JSON is a dictionary whose Data entry is a string. App.GetSqlRecords turns
            // that string into rows of columns.
            Dictionary<string, object> oDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);
            Guid oViewID = Guid.Parse((string)oDictionary["ID"]);
            string strData = (string)oDictionary["Data"];
            string[][] arrData = App.GetSqlRecords(strData);
            CodeItem oCodeItem = new CodeItem();
            ObservableCollection<CodeItem> oCodeItems = new ObservableCollection<CodeItem>();
            // Row 0 is skipped, and column 0 of each later row becomes both Code and Name.
            // Example: three returned rows yield two macro choices.
            for (int i = 1; i < arrData.Count(); i++) {
                oCodeItem = new CodeItem();
                oCodeItem.Code = arrData[i][0];
                oCodeItem.Name = arrData[i][0];
                oCodeItems.Add(oCodeItem);
            }
            // The saved name and direction are read before ItemsSource is replaced, then written
            // back. This reselects the chart's macro and direction when they appear in the new
            // lists.
            string strSavedName = this.m_oView.WorkOrderChart.Name;
            string strSavedDirection = this.m_oView.WorkOrderChart.OrderDirection;
            this.DataSource.ItemsSource = oCodeItems;
            this.DataSource.SelectedValue = strSavedName;

            // The direction list is rebuilt on every category change. Its codes asc and desc are
            // what the model stores as OrderDirection.
            oCodeItems = new ObservableCollection<CodeItem>();
            oCodeItem = new CodeItem();
            oCodeItem.Code = "asc";
            oCodeItem.Name = "Ascending";
            oCodeItems.Add(oCodeItem);
            oCodeItem = new CodeItem();
            oCodeItem.Code = "desc";
            oCodeItem.Name = "Descending";
            oCodeItems.Add(oCodeItem);
            this.OrderByDirection.ItemsSource = oCodeItems;
            this.OrderByDirection.SelectedValue = strSavedDirection;
            this.EnableUI(true);
        }

        /// <summary>
        /// Called after the "Load Macro" Q&D command has completed.
        /// </summary>
        /// <param name="oResponse">An instance of the ApiResponse class that contains
        /// the response information from the server. This parameter cannot be null.</param>
        public void LoadMacroCompleted(ApiResponse oResponse) {
            // The reply JSON deserializes straight into a Macro. Its Columns drive every list
            // built below.
            Macro oMacro = JsonConvert.DeserializeObject<Macro>(oResponse.Json);

            // Make a copy of chart model's current values so we can restore them later.
            object strSavedCategory = this.View.WorkOrderChart.Category;
            object strSavedName = this.View.WorkOrderChart.Name;
            object strSavedReportType = this.View.WorkOrderChart.ReportType;

            // Rebuilding the ItemsSources below can reset the combo box selections. Every saved
            // setting is therefore captured first and restored in the else branch when an existing
            // chart is being edited.
            bool bSavedIsCount = this.View.WorkOrderChart.IsCount;
            bool bSavedIsSum = this.View.WorkOrderChart.IsSum;
            bool bSavedIsAverage = this.View.WorkOrderChart.IsAverage;
            object strSavedSelect = this.View.WorkOrderChart.Select;
            object strSavedGroup = this.View.WorkOrderChart.Group;
            object strSavedGroupSub = this.View.WorkOrderChart.GroupSub;
            int intSavedWorkOrderAging1st = this.View.WorkOrderChart.WorkOrderAging1st;
            int intSavedWorkOrderAging2nd = this.View.WorkOrderChart.WorkOrderAging2nd;
            int intSavedWorkOrderAging3rd = this.View.WorkOrderChart.WorkOrderAging3rd;
            int intSavedWorkOrderAgingOver = this.View.WorkOrderChart.WorkOrderAgingOver;
            bool bSavedIsWorkOrderAgingRequestDate = this.View.WorkOrderChart.IsWorkOrderAgingRequestDate;
            bool bSavedIsWorkOrderAgingDueDate = this.View.WorkOrderChart.IsWorkOrderAgingDueDate;
            object strSavedOrder = this.View.WorkOrderChart.Order;
            object strSavedOrderDirection = this.View.WorkOrderChart.OrderDirection;

            bool bSavedGaugeIsWorkOrderAgingRequestDate = this.View.WorkOrderChart.IsWorkOrderAgingRequestDate;
            bool bSavedGaugeIsWorkOrderAgingDueDate = this.View.WorkOrderChart.IsWorkOrderAgingDueDate;
            bool bSavedNeedle1IsCount = this.View.WorkOrderChart.IsNeedle1Count;
            bool bSavedNeedle1IsSum = this.View.WorkOrderChart.IsNeedle1Sum;
            bool bSavedNeedle1IsAverage = this.View.WorkOrderChart.IsNeedle1Average;
            object strSavedNeedle1 = this.View.WorkOrderChart.Needle1;
            bool bSavedNeedle2IsCount = this.View.WorkOrderChart.IsNeedle2Count;
            bool bSavedNeedle2IsSum = this.View.WorkOrderChart.IsNeedle2Sum;
            bool bSavedNeedle2IsAverage = this.View.WorkOrderChart.IsNeedle2Average;
            object strSavedNeedle2 = this.View.WorkOrderChart.Needle2;
            bool bSavedOdometerIsCount = this.View.WorkOrderChart.IsOdometerCount;
            bool bSavedOdometerIsSum = this.View.WorkOrderChart.IsOdometerSum;
            bool bSavedOdometerIsAverage = this.View.WorkOrderChart.IsOdometerAverage;
            object strSavedOdometer = this.View.WorkOrderChart.Odometer;
            object strSavedLaborAvailableVsPredictedPeriod = this.View.WorkOrderChart.LaborAvailableVsPredictedPeriod;

            // Reset the ItemsSources of the controls.
            this.m_oNeedle1Items.Clear();
            // These collections are cleared rather than replaced, so the controls bound to them
            // stay attached.
            this.m_oGroupByItems.Clear();
            this.m_oSubGroupByItems.Clear();

            // Add the Item property to the list of expression available.
            List<CodeItem> oYAxisItems = new List<CodeItem>();
            List<CodeItem> oNeedleDialItems = new List<CodeItem>();
            CodeItem oItem = new CodeItem();
            // Each macro column can land in two groups of lists. Allowed aggregates go into
            // Y-axis, Needle 1 and the Needle 2/Odometer list. Columns in App.AllowedGrouping go
            // into Group By and Sub-Group By. One CodeItem instance is shared by the lists within
            // each group.
            foreach (string strItem in oMacro.Columns) {
                if (this.m_oAllowedAggregates.Contains(strItem)) {
                    oItem = new CodeItem();
                    oItem.Code = strItem;
                    oItem.Name = App.GetColumnName(strItem);
                    oYAxisItems.Add(oItem);
                    this.m_oNeedle1Items.Add(oItem);
                    oNeedleDialItems.Add(oItem);
                }
                if (App.AllowedGrouping.Contains(strItem)) {
                    oItem = new CodeItem();
                    oItem.Code = strItem;
                    oItem.Name = App.GetColumnName(strItem);
                    this.m_oGroupByItems.Add(oItem);
                    this.m_oSubGroupByItems.Add(oItem);
                }
            }

            // [Rows] goes first in all three value lists. For Work Order with only EST_TIME
            // allowed, the Y-axis list is [Rows] then EST_TIME.
            oItem = new CodeItem();
            oItem.Code = "[Rows]";
            oItem.Name = "[Rows]";
            oYAxisItems.Insert(0, oItem);
            this.m_oNeedle1Items.Insert(0, oItem);
            oNeedleDialItems.Insert(0, oItem);
            this.YAxis.ItemsSource = oYAxisItems;
            this.Needle1.ItemsSource = this.m_oNeedle1Items;

            // Needle 2 and Odometer share one list, and it also gets a blank entry at index 0.
            // Example: blank, [Rows], EST_TIME. A blank value there means the needle or odometer
            // is unused.
            oItem = new CodeItem();
            oItem.Code = "";
            oItem.Name = "";
            oNeedleDialItems.Insert(0, oItem);
            this.Needle2.ItemsSource = oNeedleDialItems;
            this.Odometer.ItemsSource = oNeedleDialItems;

            this.GroupBy.ItemsSource = this.m_oGroupByItems;


            oItem = new CodeItem();
            oItem.Code = "";
            oItem.Name = "";
            // The blank sub-group entry goes first, so a new chart defaults to no sub-grouping.
            this.m_oSubGroupByItems.Insert(0, oItem);
            this.SubGroupBy.ItemsSource = this.m_oSubGroupByItems;

            // Add the Item property to the list of orderby available.
            List<CodeItem> oOrderByItems = new List<CodeItem>();
            foreach (string strItem in oMacro.Columns) {
                oItem = new CodeItem();
                oItem.Code = strItem;
                oItem.Name = App.GetColumnName(strItem);
                oOrderByItems.Add(oItem);
            }
            // The order-by list holds only two pseudo entries. Both are inserted at index 0, so
            // [Y-Axis] ends up before [Group By]. UpdateOrderBy relabels them later.
            List<CodeItem> oColumnItems = new List<CodeItem>();
            CodeItem oStandardColumnItem = new CodeItem();
            oStandardColumnItem.Code = "[Group By]";
            // The [Group By] label is the display name of the saved group column, even when a
            // different macro is now loaded.
            oStandardColumnItem.Name = App.GetColumnName((string)strSavedGroup);
            oColumnItems.Insert(0, oStandardColumnItem);
            string strAggregate = string.Empty;
            if (bSavedIsCount == true) {
                strAggregate = "Count";
            } else if (bSavedIsSum == true) {
                strAggregate = "Sum";
            } else if (bSavedIsAverage == true) {
                strAggregate = "Average";
            }
            // Example: saved IsSum with Select HOURS gives the label "Sum HOURS". This uses the
            // raw saved column code, while UpdateOrderBy later uses the Y-axis display name.
            string strItemName = strAggregate + " " + (string)strSavedSelect;
            oStandardColumnItem = new CodeItem();
            oStandardColumnItem.Code = "[Y-Axis]";
            oStandardColumnItem.Name = strItemName;
            oColumnItems.Insert(0, oStandardColumnItem);
            this.OrderBy.ItemsSource = oColumnItems;

            // Create list of report types.
            List<CodeItem> oReportTypes = new List<CodeItem>();
            CodeItem oReportType = new CodeItem();
            oReportType.Code = "Standard";
            oReportType.Name = "Standard";
            oReportType.Tooltip = "Standard Digital Dashboard report type";
            oReportType.IsEnabled = true;
            oReportTypes.Insert(0, oReportType);
            this.ReportType.ItemsSource = oReportTypes;

            // An empty Name means a new chart, so every list takes its first entry. With the
            // orders above, that gives Standard, [Rows], the first group column, no sub-group,
            // [Y-Axis], Ascending, and a blank Needle 2 and Odometer.
            if (this.View.WorkOrderChart.Name == string.Empty) {
                this.ReportType.SelectedIndex = 0;
                this.YAxis.SelectedIndex = 0;
                this.GroupBy.SelectedIndex = 0;
                this.SubGroupBy.SelectedIndex = 0;
                this.OrderBy.SelectedIndex = 0;
                this.OrderByDirection.SelectedIndex = 0;
                this.Needle1.SelectedIndex = 0;
                this.Needle2.SelectedIndex = 0;
                this.Odometer.SelectedIndex = 0;
            } else {
                // For an existing chart, the values captured before the rebuild are written back.
                // A saved column missing from the new macro has nothing to match, so its combo box
                // is left without that selection.
                this.DataSourceCategory.SelectedValue = strSavedCategory;
                this.DataSource.SelectedValue = strSavedName;

                this.ReportType.SelectedValue = strSavedReportType;

                // The radio states are restored before the column selections, so any label refresh
                // they trigger sees the saved aggregate.
                this.YAxisAggregateCount.IsChecked = bSavedIsCount;
                this.YAxisAggregateSum.IsChecked = bSavedIsSum;
                this.YAxisAggregateAverage.IsChecked = bSavedIsAverage;
                this.YAxis.SelectedValue = strSavedSelect;
                this.GroupBy.SelectedValue = strSavedGroup;
                this.SubGroupBy.SelectedValue = strSavedGroupSub;
                this.OrderBy.SelectedValue = strSavedOrder;
                this.OrderByDirection.SelectedValue = strSavedOrderDirection;

                this.GaugeIsWorkOrderAgingRequestDate.IsChecked = bSavedGaugeIsWorkOrderAgingRequestDate;
                this.GaugeIsWorkOrderAgingDueDate.IsChecked = bSavedGaugeIsWorkOrderAgingDueDate;

                this.Needle1AggregateCount.IsChecked = bSavedNeedle1IsCount;
                this.Needle1AggregateSum.IsChecked = bSavedNeedle1IsSum;
                this.Needle1AggregateAverage.IsChecked = bSavedNeedle1IsAverage;
                this.Needle1.SelectedValue = strSavedNeedle1;

                this.Needle2AggregateCount.IsChecked = bSavedNeedle2IsCount;
                this.Needle2AggregateSum.IsChecked = bSavedNeedle2IsSum;
                this.Needle2AggregateAverage.IsChecked = bSavedNeedle2IsAverage;
                this.Needle2.SelectedValue = strSavedNeedle2;

                this.OdometerAggregateCount.IsChecked = bSavedOdometerIsCount;
                this.OdometerAggregateSum.IsChecked = bSavedOdometerIsSum;
                this.OdometerAggregateAverage.IsChecked = bSavedOdometerIsAverage;
                this.Odometer.SelectedValue = strSavedOdometer;
            }

            // Give the user an indication of why the chart may be showing..."no data"
            if(this.YAxis.Items.Count == 0) 
               MessageBox.Show("The selected macro doesn't contain any valid y-axis columns.", "No Y-Axis Columns", MessageBoxButton.OK);

            // Group By stays empty when no macro column is in App.AllowedGrouping. The user is
            // warned, because the chart then has nothing to group on.
            if(this.GroupBy.Items.Count == 0) 
                MessageBox.Show("The selected macro doesn't contain any valid group columns.", "No Group Columns", MessageBoxButton.OK);

            this.EnableUI(true);
        }

        /// <summary>
        /// Called after the "Execute Macro" Q&D command has completed.
        /// </summary>
        /// <param name="oResponse">An instance of the ApiResponse class that contains
        /// the response information from the server. This parameter cannot be null.</param>
        public void ExecuteMacroCompleted(ApiResponse oResponse) {
            // ChartData arrives as a JSON string inside the outer JSON dictionary, so it is
            // deserialized a second time.
            Dictionary<string, object> oDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);
            Guid oViewID = Guid.Parse((string)oDictionary["ID"]);
            ChartData oChartData = JsonConvert.DeserializeObject<ChartData>((string)oDictionary["ChartData"]);

            SqlViewer sqlViewer = new SqlViewer();
            // Each statement is followed by a blank line so multiple statements stay visually
            // separate in the viewer.
            foreach (string strSQL in oChartData.SQL) {
                sqlViewer.SQL.Text += strSQL + Environment.NewLine + Environment.NewLine;
            }

            sqlViewer.Show();
            this.EnableUI(true);
        }

        #region Properties

        /// <summary>
        /// Gets or sets a ChartView instance containing the current configuration of a chart
        /// along with pie settings.
        /// </summary>
        public ChartView View {
            get { return m_oView; }
            // Assigning View also rebinds the dialog's controls to the new WorkOrderChart model
            // through DataContext. The getter returns the same object that OnViewSql copies and
            // LoadMacroCompleted restores from.
            set { m_oView = value; this.DataContext = m_oView.WorkOrderChart; }
        }

        #endregion


    }
}
