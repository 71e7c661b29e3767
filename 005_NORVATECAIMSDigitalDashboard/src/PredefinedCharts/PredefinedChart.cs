/*
 * Runs a child-window dialog where the user configures a predefined chart: a facility or facility
 * group, up to four filter categories with their code lists, a target field and code, a group-by
 * option and a period. The dialog then either writes those choices into the chart view or asks the
 * server for the SQL the chart would run. Every lookup goes through
 * App.GetMainPage().Client.Process, and its result arrives later in a matching ...Completed
 * callback, so the window stays disabled until a callback calls ProcessUI. Opening loads the
 * facility list. Choosing a facility resolves m_sFacilityFilter through a count query, and only
 * after that do the filter lists and target codes load, each reselecting the codes already stored
 * on the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Linq;
using Newtonsoft.Json;

namespace NORVATEC.AIMS.DigitalDashboard.PredefinedCharts
{
    /// <summary>
    /// Base dialog for predefined chart settings. It finds its controls by name under
    /// GetLayoutRoot, so a subclass must override GetLayoutRoot and SaveView-dependent lookups only
    /// work when the subclass's markup uses the names queried here (Facilities, FilterNList,
    /// TargetField and so on). View must be assigned before the window opens, because OnOpened
    /// reads View.PredefinedChart and View.PredefinedChartName straight away.
    /// </summary>
    public class PredefinedChart : ChildWindow
    {
        public PredefinedChart()
        {
        }

        /// <summary>
        /// Wires every handler, fills the static combo boxes, adjusts visibility for specific chart
        /// names and finally starts the asynchronous facility load. The window is disabled here and
        /// only re-enabled by ProcessUI once a server callback has filled a list.
        /// </summary>
        protected override void OnOpened()
        {
            // The base call runs first so the window is fully opened before its named controls are
            // looked up and their events attached.
            base.OnOpened();

            // Facility Filter
            GetFacility().SelectionChanged += new SelectionChangedEventHandler(OnSelectionChangedFacility);

            // View Sql
            GetButton("ViewSql").Click += new RoutedEventHandler(OnViewSql);

            // Cancel
            GetButton("CancelButton").Click += new RoutedEventHandler(OnCancel);

            // Ok
            GetButton("OKButton").Click += new RoutedEventHandler(OnOk);

            // Filter Select All
            GetButton("Filter1SelectAll").Click += new RoutedEventHandler(OnSelectAll);
            // All four Select All buttons share OnSelectAll, which tells them apart by button
            // Name. A button whose name matches no branch in that handler does nothing when
            // clicked.
            GetButton("Filter2SelectAll").Click += new RoutedEventHandler(OnSelectAll);
            GetButton("Filter3SelectAll").Click += new RoutedEventHandler(OnSelectAll);
            GetButton("Filter4SelectAll").Click += new RoutedEventHandler(OnSelectAll);

            // The Unselect All buttons likewise share one handler that dispatches on the sender's
            // Name.
            GetButton("Filter1UnselectAll").Click += new RoutedEventHandler(OnUnselectAll);
            GetButton("Filter2UnselectAll").Click += new RoutedEventHandler(OnUnselectAll);
            GetButton("Filter3UnselectAll").Click += new RoutedEventHandler(OnUnselectAll);
            GetButton("Filter4UnselectAll").Click += new RoutedEventHandler(OnUnselectAll);

            // Filter Selection Change
            GetComboBox("Filter1").SelectionChanged += new SelectionChangedEventHandler(OnSelectionChangedFilter);
            // All four filter combos share OnSelectionChangedFilter, which identifies the slot
            // from the combo's Name and refuses a category already chosen in another slot.
            GetComboBox("Filter2").SelectionChanged += new SelectionChangedEventHandler(OnSelectionChangedFilter);
            GetComboBox("Filter3").SelectionChanged += new SelectionChangedEventHandler(OnSelectionChangedFilter);
            GetComboBox("Filter4").SelectionChanged += new SelectionChangedEventHandler(OnSelectionChangedFilter);

            // Target Field Change
            GetComboBox("TargetField").SelectionChanged += new SelectionChangedEventHandler(OnSelectionChangedTargetField);

            // Disables the whole window until the first server callback arrives, so the user
            // cannot pick a filter or press OK before the facility list exists.
            EnableUI(false);

            // Group By Option
            ObservableCollection<CodeItem> oItems = new ObservableCollection<CodeItem>();
            // Group-by choices use the same string for Name and Code, so the combo's selected
            // value equals the displayed text.
            CodeItem oItem = new CodeItem();
            List<string> oList = new List<string>();
            oList.Add("All");
            oList.Add("Top");
            oList.Add("Bottom");
            // A fresh collection is built here even though oItems was just created, and another
            // fresh one is built again before the period list, so the group-by and period combos
            // never share one ItemsSource instance.
            oItems = new ObservableCollection<CodeItem>();
            foreach (string s in oList)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                oItems.Add(oItem);
            }
            GetGroupByOption().ItemsSource = oItems;

            // PeriodOption
            List<string> oPeriodList = new List<string>();
            // The period choices depend on the exact runtime type of the chart view. The
            // comparison uses GetType() equality, so a subclass of one of these views falls
            // through to the final, general list.
            if (View.PredefinedChart.GetType() == typeof(IncomeStatementChartView))
            {
                oPeriodList.Add("Monthly");
                oPeriodList.Add("Current Year");
            }
            else if (View.PredefinedChart.GetType() == typeof(BudgetChartView))
            {
                oPeriodList.Add("All");
                oPeriodList.Add("Current Month");
                oPeriodList.Add("Prior Month");
                oPeriodList.Add("Current Quarter");
                oPeriodList.Add("Prior Quarter");
                oPeriodList.Add("Current Year");
                oPeriodList.Add("Prior Year");
            }
            else if (View.PredefinedChart.GetType() == typeof(OpenVsCompletedChartView))
            {
                oPeriodList.Add("Current Day");
                oPeriodList.Add("Prior Day");
                oPeriodList.Add("Current Week");
                oPeriodList.Add("Prior Week");
                oPeriodList.Add("Current Month");
                oPeriodList.Add("Prior Month");
                oPeriodList.Add("Current Quarter");
                oPeriodList.Add("Prior Quarter");
                oPeriodList.Add("Current Year");
                oPeriodList.Add("Prior Year");
            }
            else
            {
                oPeriodList.Add("All");
                oPeriodList.Add("Today");
                oPeriodList.Add("Yesterday");
                oPeriodList.Add("Current Week");
                oPeriodList.Add("Prior Week");
                oPeriodList.Add("Next Week");
                oPeriodList.Add("Current Month");
                oPeriodList.Add("Prior Month");
                oPeriodList.Add("Next Month");
                oPeriodList.Add("Current Quarter");
                oPeriodList.Add("Prior Quarter");
                oPeriodList.Add("Current Year");
                oPeriodList.Add("Prior Year");
            }
            // A new collection is created so that filling the period list does not add entries to
            // the collection already bound to the group-by combo.
            oItems = new ObservableCollection<CodeItem>();
            foreach (string s in oPeriodList)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                oItems.Add(oItem);
            }
            GetPeriod().ItemsSource = oItems;


            // Show/Hide Options
            if (View.PredefinedChartName == "Labor Available Vs Predicted")
            {
                // Hiding the target code also takes it out of Validate, which only checks the
                // target code when it is visible.
                GetTargetCode().Visibility = Visibility.Collapsed;
            }
            // These two employee productivity charts hide the Report control. Both are also exempt
            // from the target checks in Validate.
            if (View.PredefinedChartName == "Productivity By Employee" || View.PredefinedChartName == "Standard Productivity By Employee") 
                GetReport().Visibility = Visibility.Collapsed;

            if (View.PredefinedChartName == "Reassignment Queue")
            {
                // The Reassignment Queue chart starts with facility "__ALL__". That matches the
                // "All" entry inserted at the top of the facility list in
                // ExecuteSQLRecordsCompleted and the "__ALL__" branch in
                // ExecuteSQLIntegerCompleted, which builds a filter covering every facility.
                DispatchCenterChartView oView = m_oView.PredefinedChart as DispatchCenterChartView;
                oView.Facility = "__ALL__";
            }

            // Checkbox captions come from App-level labels rather than the markup, so all dialogs
            // show the same wording for these three risk categories.
            GetRiskMedicalEquipment().Content = App.LabelMedicalEquipment;
            GetRiskUtilitiesManagement().Content = App.LabelUtilitiesManagement ;
            GetRiskLifeSafety().Content = App.LabelLifeSafety;
            
            // Setup list boxes
            LoadFacilities();
        }

        #region Methods

        /// <summary>
        /// Returns true when the selections are complete enough to save; otherwise it shows one
        /// message box and returns false. For the three exempt chart names nothing is checked and
        /// the result is true.
        /// </summary>
        protected bool Validate()
        {
            string sValidationError = string.Empty;
            // These three chart names skip the target checks entirely, whatever the state of the
            // target field and code controls.
            if (View.PredefinedChartName != "Productivity By Employee" && 
                View.PredefinedChartName != "Daily Running Total PM Percent" &&
                View.PredefinedChartName != "Standard Productivity By Employee")
            {
                // A target field is only required when the control exists and is visible. If it is
                // missing, GetTargetField would return a detached combo box, which HasTargetField
                // rules out first.
                if (HasTargetField() && GetTargetField().Visibility == Visibility.Visible)
                {
                    if (String.IsNullOrEmpty((string)GetTargetField().SelectedValue))
                    {
                        sValidationError = "Please select an item to report on.";
                    }
                }
                // Both checks write the same message, so an empty target field and an empty target
                // code together still produce one message. For example, a visible target code with
                // no selection yields "Please select an item to report on." and Validate returns
                // false.
                if (HasTargetCode() && GetTargetCode().Visibility == Visibility.Visible)
                {
                    if (String.IsNullOrEmpty((string)GetTargetCode().SelectedValue))
                    {
                        sValidationError = "Please select an item to report on.";
                    }
                }

            }
           
            // An empty error string is the only success signal; any check that set a message sends
            // control to the message box branch.
            if (sValidationError == string.Empty)
            {
                return true;
            }
            else
            {
                MessageBox.Show(sValidationError, "Validation Error(s)", MessageBoxButton.OK);
                return false;
            }

        }

        #endregion

        #region Handlers

        /// <summary>
        /// Validation runs before SaveView, so invalid selections are never written into the chart
        /// view.
        /// </summary>
        protected void OnOk(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                SaveView();
                // Setting DialogResult on a ChildWindow closes it and reports true to whoever
                // opened it.
                DialogResult = true;
            }
        }

        /// <summary>
        /// Cancelling only closes the window. Selections already written into the view by a View
        /// SQL click stay in place, because SaveView changes View.PredefinedChart directly.
        /// </summary>
        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Saves the current selections into the view first, so the server builds its SQL from what
        /// the user sees now and not from the values the dialog was opened with.
        /// </summary>
        protected void OnViewSql(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                SaveView();
                LoadSql();
            }
        }

        /// <summary>
        /// Builds the lookup query for the chosen target field and sends it to the server. The rows
        /// come back in ExecuteSQLRecordsCompleted under the "LoadTargetCodes" tag, where they fill
        /// the target code combo. Several queries embed m_sFacilityFilter, so this should only run
        /// once a facility has been resolved.
        /// </summary>
        protected void LoadTargetCodes(string sTargetField)
        {
            // Setup data params
            ListFilter oFilter = new ListFilter();
            oFilter.Name = sTargetField;
            // Only Query is read after this point. The filter object is not sent with the request,
            // so Name and Facility here play no part in the result.
            oFilter.Facility = (string)GetFacility().SelectedValue;
            oFilter.Query = sTargetField;


            string sSql = string.Empty;

            // The switch key is the target field's display label. Each case returns two columns,
            // code then name, because the callback reads column 0 as Code and column 1 as Name.
            switch (oFilter.Query)
            {
                case "Group":
                    sSql = "select distinct fac_group, fac_group from fac order by fac_group";
                    break;
                case "Facility":
                    sSql = "select distinct code, name from cod where type = 'y' order by name";
                    break;
                case "Equipment Class":
                    sSql = "select distinct code, name from cod where type ='c' order by name";
                    break;
                case "Response":
                    sSql = "select distinct code, name from cod where type = 'r' order by name";
                    break;
                case "Classification":
                case "Service Department":
                    sSql = "select distinct code, name from cod where type ='v' order by name";
                    break;
                case "Assigned To":
                case "Employee":
                    // The Employee and Assigned To lookups narrow employees by the current
                    // facility filter. They group by code with min(name), so a code present in
                    // several facilities yields one row.
                    sSql = String.Format("select distinct code,min(name) as name from cod where type='e' and status='y' and {0} group by code order by name", m_sFacilityFilter);
                    break;
                case "Manager":
                    sSql = String.Format("select distinct code, min(name) as name from manager join cod on manager.manager = cod.code and cod.type = 'e' where {0} group by code order by name", m_sFacilityFilter);
                    break;
                case "Equipment Type":
                    sSql = "select distinct code, name from cod where type = 'g' order by name";
                    break;
                case "Cost Center":
                    sSql = String.Format("select distinct code, name from cod where type = 'a' and {0} order by name", m_sFacilityFilter);
                    break;
                case "Manufacturer":
                    sSql = "select distinct code, name from cod where type = 'm' order by name";
                    break;
                case "Priority":
                    sSql = "select distinct code, name from cod where type = 'q' order by name";
                    break;
                case "Work Order Type":
                    sSql = "select distinct code, name from cod where type = 't' order by name";
                    break;
                case "Facility/Cost Center Code":
                    sSql = "select distinct fac_info as code, fac_info as name from syteto_budget order by name";
                    break;
                case "Account":
                case "Account Code/Description":
                    sSql = "select distinct act_code as code, act_desc as name from syteto_budget order by name";
                    break;
                case "Building":
                    sSql = String.Format("select distinct bld_code as code, bld_name as name from bld where {0} order by bld_name",m_sFacilityFilter);
                    break;
                case "All":
                    // "All" returns a single "__ALL__" row. The callback never adds a "__ALL__"
                    // code to the list, so this target field leaves the target code combo without
                    // entries.
                    sSql = "select '__ALL__', '__ALL__'";
                    break;
                default:
                    // Any target field label not listed here throws. A new entry in the target
                    // field combo needs a matching case.
                    throw new Exception(String.Format("Target Field '{0}' is undefined!",oFilter.Query));
            }

            if (sSql != string.Empty)
            {
                Dictionary<string, object> dctArgs = new Dictionary<string, object>();
                // The view ID travels with the SQL. The string "LoadTargetCodes" is the user state
                // that ExecuteSQLRecordsCompleted matches to route the rows back to the target
                // code combo.
                dctArgs.Add("ID", View.ID);
                dctArgs.Add("Sql", sSql);

                // Make the call
                App.GetMainPage().Client.Process("ExecuteSQLRecords", dctArgs, this, "LoadTargetCodes");
            }
        }

        /// <summary>
        /// Builds the lookup query for one filter slot and sends it with a ListFilter as user
        /// state. sName is the ListBox name to fill, sQuery is the category chosen in that slot's
        /// combo and oCodes are the codes stored on the view to reselect once the rows arrive.
        /// </summary>
        protected void LoadFilterList(string sName, string sQuery, ObservableCollection<string> oCodes)
        {
            // GetFilterList returns a new, unnamed ListBox when a slot's list is absent from the
            // layout, so its Name is empty and this guard skips slots the dialog does not have.
            if (!string.IsNullOrEmpty(sName))
            {

                // Setup data params
                ListFilter oFilter = new ListFilter();
                oFilter.Name = sName;
                oFilter.Facility = (string)GetFacility().SelectedValue;
                oFilter.Query = sQuery;
                // The saved codes ride along in the ListFilter so the callback can reselect them
                // after replacing the list's items.
                oFilter.Codes = oCodes;


                string sSql = string.Empty;

                // The key is the category label selected in the filter combo. A slot whose combo
                // has no selection passes null, which no case matches, so it reaches the default
                // branch and throws.
                switch (oFilter.Query)
                {
                    case "Facility":
                        sSql = "select code, name from cod where type ='y' order by name";
                        break;
                    case "Equipment Type":
                        sSql = "select code, name from cod where type ='g' order by name";
                        break;
                    case "Equipment Class":
                        sSql = "select code, name from cod where type ='c' order by name";
                        break;
                    case "Equipment Status":
                        sSql = "select code, name from cod where type ='s' order by name";
                        break;
                    case "Condition":
                        sSql = "select code, name from condition order by name";
                        break;
                    case "Classification":
                    case "Service Department":
                        sSql = "select code, name from cod where type ='v' order by name";
                        break;
                    case "Work Order Type":
                        sSql = "select code, name from cod where type ='t' order by name";
                        break;
                    case "Manager":
                        sSql = String.Format("select code, min(name) as name from manager join cod on manager.manager = cod.code and cod.type = 'e' where {0} group by code order by name", m_sFacilityFilter);
                        break;
                    case "Cost Center":
                    case "Requesting Department":
                        // Cost Center and Requesting Department share one query narrowed by the
                        // facility filter, with one row per code as in the employee lookup.
                        sSql = String.Format("select code,min(name) as name from cod where type='a' and {0} group by code order by name", m_sFacilityFilter);
                        break;
                    case "Employee":
                        sSql = String.Format("select code,min(name) as name from cod where type='e' and status='y' and {0} group by code order by name", m_sFacilityFilter);
                        break;
                    case "Priority":
                        sSql = "select code, name from cod where type ='q' order by name";
                        break;
                    case "Failure":
                        sSql = "select code, name from cod where type ='f' order by name";
                        break;
                    case "Manufacturer":
                        sSql = "select code, name from cod where type ='m' order by name";
                        break;
                    case "Provider":
                    case "Supplier":
                        // When App.AreVendorsGlobal is true, vendors are read for facility 'MAIN'
                        // only, whatever facility the user picked; otherwise the current facility
                        // filter applies.
                        sSql = string.Format("select code, name from cod where type ='d' and {0} order by name",App.AreVendorsGlobal?"facility = 'MAIN'":m_sFacilityFilter);
                        break;
                    case "Facility/Cost Center Code":
                        sSql = "select distinct fac_info, fac_info from syteto_budget";
                        break;
                    case "Account":
                    case "Account Code":
                        sSql = "select distinct act_code, act_desc + ' ' + act_code from syteto_budget order by act_desc + ' ' + act_code";
                        break;
                    case "Budget Facility":
                        sSql = "select distinct fac_info, fac_info from syteto_budget order by fac_info";
                        break;
                     case "Building":
                        sSql = "select distinct bld_code, bld_name from bld order by bld_name";
                        break;
                    case "Work Order Status":
                        sSql = "select distinct code, name from cod where type = 'w' order by name";
                        break;
                    case "Control ID":
                        // Contract control IDs follow the same rule as vendors, using
                        // App.AreContractsGlobal to choose between facility 'MAIN' and the current
                        // facility filter.
                        sSql = string.Format("select distinct control_id as 'Control_ID1', control_id as 'Control_ID2' from cnt where {0} order by control_id",App.AreContractsGlobal?"facility = 'MAIN'":m_sFacilityFilter);
                        break;
                    case "Dispatch Region":
                        sSql = "select distinct region_id, region_name from region order by region_name";
                        break;
                    case "Equipment Function":
                        sSql = " select risk, name from rsk where type = '1'";
                        break;
                    case "Response":
                        sSql = "select code, name from cod where type ='r' order by name";
                        break;
                    default:
                        // An unknown category label throws, so every label offered in a filter
                        // combo needs a case here.
                        throw new Exception(String.Format("Filter '{0}' is undefined!", oFilter.Query));
                }

                if (sSql != string.Empty)
                {
                    // The ListFilter object itself is passed as user state. Because it is not a
                    // string, ExecuteSQLRecordsCompleted handles the result in its filter list
                    // branch.
                    Dictionary<string, object> dctArgs = new Dictionary<string, object>();
                    dctArgs.Add("ID", View.ID);
                    dctArgs.Add("Sql", sSql);

                    // Make the call
                    App.GetMainPage().Client.Process("ExecuteSQLRecords", dctArgs, this, oFilter);
                }
            }
        }

        /// <summary>
        /// Requests the facility choices when the dialog opens. The result is handled in
        /// ExecuteSQLRecordsCompleted under the "LoadFacilities" tag, which fills the facility
        /// combo and re-enables the window.
        /// </summary>
        protected void LoadFacilities()
        {
            // The union puts single facility codes and facility group names in one list ordered by
            // name. Which kind the user picked is decided later by the count query in
            // OnSelectionChangedFacility.
            string sSql = "select code, name from cod where type = 'y' union select distinct fac_group, fac_group from fac order by name";

            if (sSql != string.Empty)
            {
                Dictionary<string, object> dctArgs = new Dictionary<string, object>();
                dctArgs.Add("ID", View.ID);
                dctArgs.Add("Sql", sSql);

                // Make the call
                App.GetMainPage().Client.Process("ExecuteSQLRecords", dctArgs, this, "LoadFacilities");
            }
        }

        /// <summary>
        /// Asks the server to run the predefined chart with the saved view. The result comes back
        /// in ExecutePredefinedChartCompleted, which shows the SQL that was produced.
        /// </summary>
        protected void LoadSql()
        {
            Dictionary<string, object> oArgs = new Dictionary<string, object>();
            oArgs.Add("ID", View.ID);
            oArgs.Add("Name", View.PredefinedChartName);
            // The model is derived from the whole view by App.GetWorkOrderChartModel, and the
            // chart object is sent alongside it, so SaveView must run first for both to reflect
            // the dialog.
            oArgs.Add("Model", App.GetWorkOrderChartModel(View));
            oArgs.Add("Chart", View.PredefinedChart);

            // No user state is needed because this request has a single callback of its own.
            App.GetMainPage().Client.Process("ExecutePredefinedChart", oArgs, this, null);
        }

        /// <summary>
        /// Selects every item in the list that belongs to the clicked button's slot. The sender is
        /// matched by exact Name, from Filter1SelectAll to Filter4SelectAll.
        /// </summary>
        protected void OnSelectAll(object sender, RoutedEventArgs e)
        {
            Button oButton = sender as Button;

            if (oButton.Name == "Filter1SelectAll")
            {
                GetFilterList(1).SelectAll();
            }
            else if (oButton.Name == "Filter2SelectAll")
            {
                GetFilterList(2).SelectAll();
            }
            else if (oButton.Name == "Filter3SelectAll")
            {
                GetFilterList(3).SelectAll();
            }
            else if (oButton.Name == "Filter4SelectAll")
            {
                GetFilterList(4).SelectAll();
            }
        }

        /// <summary>
        /// Drops the selection of the list for the clicked slot by setting its SelectedItem to
        /// null. With nothing selected, SaveView stores an empty code collection for that slot,
        /// unless the list itself has no items.
        /// </summary>
        protected void OnUnselectAll(object sender, RoutedEventArgs e)
        {
            Button oButton = sender as Button;

            if (oButton.Name == "Filter1UnselectAll")
            {
                GetFilterList(1).SelectedItem = null;
            }
            else if (oButton.Name == "Filter2UnselectAll")
            {
                GetFilterList(2).SelectedItem = null;
            }
            else if (oButton.Name == "Filter3UnselectAll")
            {
                GetFilterList(3).SelectedItem = null;
            }
            else if (oButton.Name == "Filter4UnselectAll")
            {
                GetFilterList(4).SelectedItem = null;
            }
        }

        /// <summary>
        /// Checks whether the chosen facility value is a single facility code by counting matching
        /// code rows. The answer and the value itself (passed as user state) go to
        /// ExecuteSQLIntegerCompleted, which builds m_sFacilityFilter and then loads the filters.
        /// </summary>
        protected void OnSelectionChangedFacility(object sender, SelectionChangedEventArgs e)
        {
            string sFacility = (string)GetFacility().SelectedValue;

            Dictionary<string, object> dctArgs = new Dictionary<string, object>();
            // Single quotes are doubled before the value is placed in the SQL, so a value like
            // O'Brien becomes O''Brien. A null selection becomes an empty string in the formatted
            // query.
            dctArgs.Add("Sql", String.Format("SELECT COUNT(*) FROM COD WHERE TYPE='y' AND CODE='{0}'", EscapeSqlValue(sFacility)));
            // The Component entry is sent empty and read back as "Component" in the callback.
            dctArgs.Add("Component", string.Empty);

            // Make the call
            App.GetMainPage().Client.Process("ExecuteSQLInteger", dctArgs, this,sFacility);


        }

        /// <summary>
        /// Reloads the code list for the filter slot whose category just changed, after rejecting a
        /// category already chosen in another slot. Nothing happens until m_sFacilityFilter is set,
        /// because several filter queries embed it.
        /// </summary>
        protected void OnSelectionChangedFilter(object sender, SelectionChangedEventArgs e)
        {
            // Before the first facility result arrives, category changes are ignored.
            // ExecuteSQLIntegerCompleted loads all four lists itself once the facility is known.
            if (m_sFacilityFilter != string.Empty)
            {                
                ComboBox oBox = sender as ComboBox;
                string sValue = oBox.SelectedValue as string;
                ObservableCollection<string> oCodes = new ObservableCollection<string>();
                ObservableCollection<string> oCodes2 = new ObservableCollection<string>();
                ObservableCollection<string> oCodes3 = new ObservableCollection<string>();   
                ObservableCollection<string> oCodes4 = new ObservableCollection<string>();
                string sMissing = string.Empty;

                if (oBox.Name == "Filter1")
                {
                    sMissing = "LoadList1";

                    string sValue2 = GetFilter(2).SelectedValue as string;
                    string sValue3 = GetFilter(3).SelectedValue as string;
                    string sValue4 = GetFilter(4).SelectedValue as string;
                    // Each slot compares its new value with the other three. A null value is equal
                    // to any other slot with no selection, so that case also shows the message and
                    // restores the combo.
                    if (sValue == sValue2 || sValue == sValue3 || sValue == sValue4)
                    {
                        MessageBox.Show("Filter already chosen.", "Error", MessageBoxButton.OK);
                        // RestoreFilter puts back the previous category and the handler returns
                        // without loading anything, so the list keeps showing the old category's
                        // codes.
                        RestoreFilter(oBox, e);
                        return;
                    }
                }
                else if (oBox.Name == "Filter2")
                {
                    sMissing = "LoadList2";

                    string sValue1 = GetFilter(1).SelectedValue as string;
                    string sValue3 = GetFilter(3).SelectedValue as string;
                    string sValue4 = GetFilter(4).SelectedValue as string;
                    if (sValue == sValue1 || sValue == sValue3 || sValue == sValue4)
                    {
                        MessageBox.Show("Filter already chosen.", "Error", MessageBoxButton.OK);
                        RestoreFilter(oBox, e);
                        return;
                    }
                }
                else if (oBox.Name == "Filter3")
                {
                    sMissing = "LoadList3";

                    string sValue1 = GetFilter(1).SelectedValue as string;
                    string sValue2 = GetFilter(2).SelectedValue as string;
                    string sValue4 = GetFilter(4).SelectedValue as string;
                    if (sValue == sValue1 || sValue == sValue2 || sValue == sValue4)
                    {
                        MessageBox.Show("Filter already chosen.", "Error", MessageBoxButton.OK);
                        RestoreFilter(oBox, e);
                        return;
                    }
                }
                else if (oBox.Name == "Filter4")
                {
                    sMissing = "LoadList4";

                    string sValue1 = GetFilter(1).SelectedValue as string;
                    string sValue2 = GetFilter(2).SelectedValue as string;
                    string sValue3 = GetFilter(3).SelectedValue as string;
                    if (sValue == sValue1 || sValue == sValue2 || sValue == sValue3)
                    {
                        MessageBox.Show("Filter already chosen.", "Error", MessageBoxButton.OK);
                        RestoreFilter(oBox, e);
                        return;
                    }

                }

                
                // Picks the view's saved code collections for all four slots by exact view type.
                // Views with fewer slots leave the remaining collections as the empty ones created
                // above, and a view type not listed throws.
                if (m_oView.PredefinedChart.GetType() == typeof(LaborChartView))
                {
                    LaborChartView oView = View.PredefinedChart as LaborChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(EmployeeProductivityChartView))
                {
                    EmployeeProductivityChartView oView = View.PredefinedChart as EmployeeProductivityChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(CompletedWorkOrderChartView))
                {
                    CompletedWorkOrderChartView oView = View.PredefinedChart as CompletedWorkOrderChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(IncomeStatementChartView))
                {
                    IncomeStatementChartView oView = View.PredefinedChart as IncomeStatementChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(POActualVsBudgetChartView))
                {
                    POActualVsBudgetChartView oView = View.PredefinedChart as POActualVsBudgetChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(ServicePerformanceAnalysisChartView))
                {
                    ServicePerformanceAnalysisChartView oView = View.PredefinedChart as ServicePerformanceAnalysisChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(PMCarryoverChartView))
                {
                    PMCarryoverChartView oView = View.PredefinedChart as PMCarryoverChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(PMCompletionChartView))
                {
                    PMCompletionChartView oView = View.PredefinedChart as PMCompletionChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(DispatchCenterChartView))
                {
                    DispatchCenterChartView oView = View.PredefinedChart as DispatchCenterChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(DispatchStatusChartView))
                {
                    DispatchStatusChartView oView = View.PredefinedChart as DispatchStatusChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(BudgetChartView))
                {
                    BudgetChartView oView = View.PredefinedChart as BudgetChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(ContractMainChartView))
                {
                    ContractMainChartView oView = View.PredefinedChart as ContractMainChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(ContractCostVsBudgetChartView))
                {
                    ContractCostVsBudgetChartView oView = View.PredefinedChart as ContractCostVsBudgetChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(SYTETOContractsChartView))
                {
                    // This view type contributes no saved lists, so every slot loads with empty
                    // saved codes and the callback selects all items.
                    SYTETOContractsChartView oView = View.PredefinedChart as SYTETOContractsChartView;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(OpenVsCompletedChartView))
                {
                    OpenVsCompletedChartView oView = View.PredefinedChart as OpenVsCompletedChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(WorkOrderAgingChartView))
                {
                    WorkOrderAgingChartView oView = View.PredefinedChart as WorkOrderAgingChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(PMHourLoadingChartView))
                {
                    PMHourLoadingChartView oView = View.PredefinedChart as PMHourLoadingChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(EquipmentInventoryChartView))
                {
                    EquipmentInventoryChartView oView = View.PredefinedChart as EquipmentInventoryChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                }
                else if (m_oView.PredefinedChart.GetType() == typeof(EquipmentUptimeChartView))
                {
                    EquipmentUptimeChartView oView = View.PredefinedChart as EquipmentUptimeChartView;
                    oCodes = oView.Filter1List;
                    oCodes2 = oView.Filter2List;
                    oCodes3 = oView.Filter3List;
                    oCodes4 = oView.Filter4List;
                }
                else
                {
                    throw new Exception(String.Format("View is undefined for chart '{0}'",m_oView.PredefinedChartName));
                }


                // Only the slot whose combo raised the event is reloaded, with that slot's saved
                // codes. The other three lists keep their current contents.
                if (oBox.Name == GetFilter(1).Name)
                {
                    LoadFilterList(GetFilterList(1).Name, (string)GetFilter(1).SelectedValue,oCodes);
                    
                }
                else if (oBox.Name == GetFilter(2).Name)
                {
                    LoadFilterList(GetFilterList(2).Name, (string)GetFilter(2).SelectedValue, oCodes2);
                }
                else if (oBox.Name == GetFilter(3).Name)
                {
                    LoadFilterList(GetFilterList(3).Name, (string)GetFilter(3).SelectedValue, oCodes3);
                }
                else if (oBox.Name == GetFilter(4).Name)
                {
                    LoadFilterList(GetFilterList(4).Name, (string)GetFilter(4).SelectedValue, oCodes4);
                }
            }

        }

        /// <summary>
        /// Reloads the target codes when the target field changes, but only if a target code
        /// control exists and the facility filter has been resolved.
        /// </summary>
        protected void OnSelectionChangedTargetField(object sender, SelectionChangedEventArgs e)
        {
            ComboBox oBox = sender as ComboBox;
            string sValue = oBox.SelectedValue as string;

            // As for the filters, the target codes wait for the facility
            if (HasTargetCode() && m_sFacilityFilter != string.Empty)
            {
                // The selected value is read again from the target field control rather than from
                // the sender, so it is the same combo when the event comes from TargetField.
                LoadTargetCodes((string)GetTargetField().SelectedValue);
            }

        }

        #endregion

        #region Utility

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
        /// "A'B" becomes "A''B". Null stays null.
        /// </summary>
        private static string EscapeSqlValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Re-enables the window after a callback has filled a list. The callbacks call it after
        /// their success paths, and the window was disabled in OnOpened.
        /// </summary>
        private void ProcessUI()
        {
            EnableUI(true);
        }

        /// <summary>
        /// Undoes a rejected filter choice. If the combo had a previous selection, that item's Code
        /// is set back as SelectedValue, which raises SelectionChanged again so the handler runs
        /// for the restored category. The removed item must be a CodeItem or the cast throws.
        /// </summary>
        private void RestoreFilter(ComboBox oBox, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                oBox.SelectedValue = ((CodeItem)e.RemovedItems[0]).Code;
                return;
            }
            // With no previous selection, the handler is detached while the selection is cleared
            // so clearing does not re-enter the duplicate check, and then it is attached again.
            oBox.SelectionChanged -= OnSelectionChangedFilter;
            oBox.SelectedItem = null;
            oBox.SelectionChanged += OnSelectionChangedFilter;
        }

        /// <summary>
        /// IsEnabled on the window itself turns the whole dialog on or off, including its OK and
        /// Cancel buttons.
        /// </summary>
        private void EnableUI(bool bEnable)
        {
            IsEnabled = bEnable;
        }

        /// <summary>
        /// Like every getter below, this returns a new, detached control when the name is absent,
        /// so callers can set properties or attach events without a null check. Such a control is
        /// never shown and its events never fire. A named element of a different type makes the as
        /// cast return null.
        /// </summary>
        private CheckBox GetRiskMedicalEquipment()
        {
            object oControl = GetLayoutRoot().FindName("RiskMedicalEquipment");
            if (oControl == null)
            {
                return new CheckBox();
            }
            return oControl as CheckBox;
        }
        private CheckBox GetRiskUtilitiesManagement()
        {
            object oControl = GetLayoutRoot().FindName("RiskUtilitiesManagement");
            if (oControl == null)
            {
                return new CheckBox();
            }
            return oControl as CheckBox;
        }
        private CheckBox GetRiskLifeSafety()
        {
            object oControl = GetLayoutRoot().FindName("RiskLifeSafety");
            if (oControl == null)
            {
                return new CheckBox();
            }
            return oControl as CheckBox;
        }

        /// <summary>
        /// The period combo is filled in OnOpened. If the layout lacks it, the items go into a
        /// detached combo and are never displayed.
        /// </summary>
        private ComboBox GetPeriod()
        {
            object oControl = GetLayoutRoot().FindName("Period");
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }

        /// <summary>
        /// The facility combo drives everything after opening. Its SelectedValue feeds the count
        /// query and SaveView, so a layout without "Facilities" never resolves a facility filter.
        /// </summary>
        private ComboBox GetFacility()
        {
            object oControl = GetLayoutRoot().FindName("Facilities");
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }

        public ComboBox GetGroupByOption()
        {
            object oControl = GetLayoutRoot().FindName("GroupByOption");
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }
         
        public ContentControl GetReport()
        {
            object oControl = GetLayoutRoot().FindName("Report");
            if (oControl == null)
            {
                return new ContentControl();
            }
            return oControl as ContentControl;
        }

        /// <summary>
        /// A detached combo returned here has a null SelectedValue. Validate avoids that by calling
        /// HasTargetField before reading it.
        /// </summary>
        public ComboBox GetTargetField()
        {
            object oControl = GetLayoutRoot().FindName("TargetField");
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }

        /// <summary>
        /// Separates a missing TargetField from a present one, which the getter alone cannot show
        /// because it never returns null.
        /// </summary>
        public bool HasTargetField()
        {
            object oControl = GetLayoutRoot().FindName("TargetField");
            if (oControl == null)
            {
                return false;
            }
            return true;
        }

        public ComboBox GetTargetCode()
        {
            object oControl = GetLayoutRoot().FindName("TargetCode");
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }

        /// <summary>
        /// Same test for TargetCode. It gates target code loading in both
        /// OnSelectionChangedTargetField and ExecuteSQLIntegerCompleted.
        /// </summary>
        public bool HasTargetCode()
        {
            object oControl = GetLayoutRoot().FindName("TargetCode");
            if (oControl == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up Filter1 to Filter4 by number. Any other number finds nothing and returns a
        /// detached combo with no selection.
        /// </summary>
        public ComboBox GetFilter(int iNumber)
        {
            object oControl = GetLayoutRoot().FindName(String.Format("Filter{0}", iNumber));
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }

        /// <summary>
        /// Looks up the code list for a slot, named Filter1List to Filter4List. The Name of the
        /// returned control is what LoadFilterList later uses to find the list again in the
        /// callback.
        /// </summary>
        public ListBox GetFilterList(int iNumber)
        {
            object oControl = GetLayoutRoot().FindName(String.Format("Filter{0}List", iNumber));
            if (oControl == null)
            {
                return new ListBox();
            }
            return oControl as ListBox;
        }

        /// <summary>
        /// A missing button yields a detached one, so OnOpened can attach its click handler without
        /// failing even if a layout omits that button.
        /// </summary>
        public Button GetButton(string sName)
        {
            object oControl = GetLayoutRoot().FindName(sName);
            if (oControl == null)
            {
                return new Button();
            }
            return oControl as Button;
        }

        public ComboBox GetComboBox(string sName)
        {
            object oControl = GetLayoutRoot().FindName(sName);
            if (oControl == null)
            {
                return new ComboBox();
            }
            return oControl as ComboBox;
        }

        #endregion

        #region Virtual

        /// <summary>
        /// Returns a new empty Grid on every call, so in this base class every FindName lookup
        /// finds nothing. Subclasses override it to return their real layout root.
        /// </summary>
        public virtual Grid GetLayoutRoot()
        {
            return new Grid();
        }

        /// <summary>
        /// Copies the dialog's selections into the chart view: the facility, the target code for
        /// views that have one, and one code collection per filter slot. It is virtual so a
        /// subclass can write more settings.
        /// </summary>
        public virtual void SaveView()
        {
            // Setup default filters
            ObservableCollection<string> oCodes = new ObservableCollection<string>();
            ObservableCollection<string> oCodes2 = new ObservableCollection<string>();
            ObservableCollection<string> oCodes3 = new ObservableCollection<string>();
            ObservableCollection<string> oCodes4 = new ObservableCollection<string>();

            #region Build Filters

            // A slot whose every item is selected stores the single marker "__ALL__" instead of
            // listing every code. For example, 5 items with 5 selected gives ["__ALL__"], 5 items
            // with 2 selected gives those 2 codes, and an empty list gives ["__ALL__"] because 0
            // equals 0. Items must be CodeItem or the loop cast throws.
            if (GetFilterList(1).SelectedItems.Count != GetFilterList(1).Items.Count)
            {
                foreach (CodeItem row in GetFilterList(1).SelectedItems)
                {
                    oCodes.Add(row.Code);
                }
            }
            else
            {
                oCodes.Add("__ALL__");
            }

            if (GetFilterList(2).SelectedItems.Count != GetFilterList(2).Items.Count)
            {
                foreach (CodeItem row in GetFilterList(2).SelectedItems)
                {
                    oCodes2.Add(row.Code);
                }
            }
            else
            {
                oCodes2.Add("__ALL__");
            }

            if (GetFilterList(3).SelectedItems.Count != GetFilterList(3).Items.Count)
            {
                foreach (CodeItem row in GetFilterList(3).SelectedItems)
                {
                    oCodes3.Add(row.Code);
                }
            }
            else
            {
                oCodes3.Add("__ALL__");
            }

            if (GetFilterList(4).SelectedItems.Count != GetFilterList(4).Items.Count)
            {
                foreach (CodeItem row in GetFilterList(4).SelectedItems)
                {
                    oCodes4.Add(row.Code);
                }
            }
            else
            {
                oCodes4.Add("__ALL__");
            }

            #endregion Build Filters

            // Writes back by exact view type. Each branch sets only the slots that view reads
            // here, so a view with two slots ignores oCodes3 and oCodes4. A view type not listed
            // is left unchanged without an error.
            if (View.PredefinedChart.GetType() == typeof(LaborChartView))
            {
                LaborChartView oView = View.PredefinedChart as LaborChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.TargetCode = (string)GetTargetCode().SelectedValue;
                // The view's current collections are cleared before the new ones are assigned, so
                // the view ends up holding only the codes built above.
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(EmployeeProductivityChartView))
            {
                EmployeeProductivityChartView oView = View.PredefinedChart as EmployeeProductivityChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.TargetCode = (string)GetTargetCode().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(CompletedWorkOrderChartView))
            {
                CompletedWorkOrderChartView oView = View.PredefinedChart as CompletedWorkOrderChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
            }
            else if (View.PredefinedChart.GetType() == typeof(IncomeStatementChartView))
            {
                IncomeStatementChartView oView = View.PredefinedChart as IncomeStatementChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.TargetCode = (string)GetTargetCode().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
            }
            else if (View.PredefinedChart.GetType() == typeof(POActualVsBudgetChartView))
            {
                POActualVsBudgetChartView oView = View.PredefinedChart as POActualVsBudgetChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.TargetCode = (string)GetTargetCode().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(ServicePerformanceAnalysisChartView))
            {
                ServicePerformanceAnalysisChartView oView = View.PredefinedChart as ServicePerformanceAnalysisChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
            }
            else if (View.PredefinedChart.GetType() == typeof(PMCarryoverChartView))
            {
                PMCarryoverChartView oView = View.PredefinedChart as PMCarryoverChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
            }
            else if (View.PredefinedChart.GetType() == typeof(PMCompletionChartView))
            {
                PMCompletionChartView oView = View.PredefinedChart as PMCompletionChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
            }
            else if (View.PredefinedChart.GetType() == typeof(DispatchCenterChartView))
            {
                DispatchCenterChartView oView = View.PredefinedChart as DispatchCenterChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(DispatchStatusChartView))
            {
                DispatchStatusChartView oView = View.PredefinedChart as DispatchStatusChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(BudgetChartView))
            {
                BudgetChartView oView = View.PredefinedChart as BudgetChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(ContractMainChartView))
            {
                ContractMainChartView oView = View.PredefinedChart as ContractMainChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(ContractCostVsBudgetChartView))
            {
                ContractCostVsBudgetChartView oView = View.PredefinedChart as ContractCostVsBudgetChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(SYTETOContractsChartView))
            {
                // This view type takes only the facility. No target code or filter lists are
                // written for it.
                SYTETOContractsChartView oView = View.PredefinedChart as SYTETOContractsChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
            }
            else if (View.PredefinedChart.GetType() == typeof(OpenVsCompletedChartView))
            {
                OpenVsCompletedChartView oView = View.PredefinedChart as OpenVsCompletedChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
            }
            else if (View.PredefinedChart.GetType() == typeof(WorkOrderAgingChartView))
            {
                WorkOrderAgingChartView oView = View.PredefinedChart as WorkOrderAgingChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(PMHourLoadingChartView))
            {
                PMHourLoadingChartView oView = View.PredefinedChart as PMHourLoadingChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
            else if (View.PredefinedChart.GetType() == typeof(EquipmentInventoryChartView))
            {
                EquipmentInventoryChartView oView = View.PredefinedChart as EquipmentInventoryChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
            }
            else if (View.PredefinedChart.GetType() == typeof(EquipmentUptimeChartView))
            {
                EquipmentUptimeChartView oView = View.PredefinedChart as EquipmentUptimeChartView;
                oView.Facility = (string)GetFacility().SelectedValue;
                oView.Filter1List.Clear();
                oView.Filter2List.Clear();
                oView.Filter3List.Clear();
                oView.Filter4List.Clear();
                oView.Filter1List = oCodes;
                oView.Filter2List = oCodes2;
                oView.Filter3List = oCodes3;
                oView.Filter4List = oCodes4;
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Handles every ExecuteSQLRecords result. The user state decides the branch: the string
        /// "LoadTargetCodes" fills the target code combo, "LoadFacilities" fills the facility
        /// combo, and any non-string is treated as a ListFilter for one filter list. A string with
        /// any other value is ignored and the window stays disabled.
        /// </summary>
        public void ExecuteSQLRecordsCompleted(ApiResponse oResponse, object oUserData)
        {
            if (oUserData.GetType() == typeof(string))
            {
                string sFunction = oUserData as string;
                if (sFunction == "LoadTargetCodes")
                {
                    Dictionary<string, object> dctResponse = new Dictionary<string, object>();
                    dctResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);

                    // Guid.Parse throws if the returned ID is not a valid GUID, so a malformed
                    // response fails here before any list is changed.
                    Guid sID = Guid.Parse((string)dctResponse["ID"]);
                    string sDataResponse = (string)dctResponse["Data"];

                    string[][] records = App.GetSqlRecords(sDataResponse);

                    ObservableCollection<CodeItem> oItems = new ObservableCollection<CodeItem>();
                    // The loop starts at index 1, so row 0 of the records from App.GetSqlRecords
                    // never becomes an item. Column 0 becomes Code and column 1 becomes Name.
                    for (int i = 1; i < records.Count();i++)
                    {
                        CodeItem item = new CodeItem();
                        item.Code = records[i][0];
                        item.Name = records[i][1];
                        // The "__ALL__" code is left out of the target code list, so the "All"
                        // target field produces no selectable codes.
                        if (item.Code != "__ALL__")
                        {
                            oItems.Add(item);
                        }

                    }
                    GetTargetCode().ItemsSource = oItems;
                    // Reselects the target code saved on the view once the items exist. Only these
                    // four view types are supported; any other view type reaching this branch
                    // throws before ProcessUI runs.
                    if (m_oView.PredefinedChart.GetType() == typeof(LaborChartView))
                    {
                        LaborChartView oView = m_oView.PredefinedChart as LaborChartView;
                        GetTargetCode().SelectedValue = oView.TargetCode;
                    }
                    else if (m_oView.PredefinedChart.GetType() == typeof(EmployeeProductivityChartView))
                    {
                        EmployeeProductivityChartView oView = m_oView.PredefinedChart as EmployeeProductivityChartView;
                        GetTargetCode().SelectedValue = oView.TargetCode;
                    }
                    else if (m_oView.PredefinedChart.GetType() == typeof(IncomeStatementChartView))
                    {
                        IncomeStatementChartView oView = m_oView.PredefinedChart as IncomeStatementChartView;
                        GetTargetCode().SelectedValue = oView.TargetCode;
                    }
                    else if (m_oView.PredefinedChart.GetType() == typeof(POActualVsBudgetChartView))
                    {
                        POActualVsBudgetChartView oView = m_oView.PredefinedChart as POActualVsBudgetChartView;
                        GetTargetCode().SelectedValue = oView.TargetCode;
                    }
                    else
                    {
                        throw new Exception(String.Format("View is undefined for chart '{0}'", m_oView.PredefinedChartName));
                    }

                    ProcessUI();
                }
                else if (sFunction == "LoadFacilities")
                {
                    Dictionary<string, object> dctResponse = new Dictionary<string, object>();
                    dctResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);

                    Guid sID = Guid.Parse((string)dctResponse["ID"]);
                    string sDataResponse = (string)dctResponse["Data"];

                    string[][] records = App.GetSqlRecords(sDataResponse);

                    ObservableCollection<CodeItem> oItems = new ObservableCollection<CodeItem>();
                    for (int i = 1; i < records.Count();i++)
                    {
                        CodeItem item = new CodeItem();
                        item.Code = records[i][0];
                        item.Name = records[i][1];
                        oItems.Add(item);
                    }
                    // For the Reassignment Queue chart, an "All" entry with code "__ALL__" is put
                    // first, which matches the facility that OnOpened assigns to that view.
                    if (m_oView.PredefinedChartName == "Reassignment Queue")
                    {
                        CodeItem oAll = new CodeItem();
                        oAll.Code = "__ALL__";
                        oAll.Name = "All";
                        oItems.Insert(0,oAll);
                    }

                    // Setting ItemsSource lets the combo select the value bound through
                    // DataContext. A resulting selection change starts the facility count query in
                    // OnSelectionChangedFacility.
                    GetFacility().ItemsSource = oItems;

                    ProcessUI();
                }
            }
            else
            {
                // Any non-string user state is cast to ListFilter. Its Name identifies the ListBox
                // to fill and its Codes hold the selection to restore.
                ListFilter oFilter = oUserData as ListFilter;

                Dictionary<string, object> dctResponse = new Dictionary<string, object>();
                dctResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);

                Guid sID = Guid.Parse((string)dctResponse["ID"]);
                string sDataResponse = (string)dctResponse["Data"];

                string[][] records = App.GetSqlRecords(sDataResponse);

                ObservableCollection<CodeItem> oItems = new ObservableCollection<CodeItem>();
                for (int i = 1; i < records.Count(); i++)
                {
                    CodeItem item = new CodeItem();
                    item.Code = records[i][0];
                    item.Name = records[i][1];

                    oItems.Add(item);
                }

                // The ListBox is found by the name stored when the request was made, so a reply
                // for one slot fills that slot even if another request finishes first.
                ListBox oFilterList = GetLayoutRoot().FindName(oFilter.Name) as ListBox;
                oFilterList.ItemsSource = oItems;

                // When saved codes exist, each one that matches an item's Code is selected.
                // SingleOrDefault throws if two returned items share the same code.
                if (oFilter.Codes.Count > 0)
                {
                    foreach (string sCode in oFilter.Codes)
                    {
                        CodeItem sCodeItem = oFilterList.Items.SingleOrDefault(row => ((CodeItem)row).Code == sCode) as CodeItem;
                        if (sCodeItem != null)
                        {
                            oFilterList.SelectedItems.Add(sCodeItem);
                        }
                    }
                    // If none of the saved codes match, the whole list is selected. This is how
                    // the "__ALL__" marker written by SaveView is restored: it matches no real
                    // code, so every item ends up selected.
                    if (oFilterList.SelectedItems.Count == 0)
                    {
                        oFilterList.SelectAll();
                    }
                }
                else
                {
                    // With no saved codes at all, every item starts selected, which SaveView then
                    // stores as "__ALL__" unless the user changes it.
                    oFilterList.SelectAll();
                }

                ProcessUI();
            }
        }

        /// <summary>
        /// Shows the result of the View SQL request in a new SqlViewer window. The ChartData JSON
        /// is nested as a string inside the response dictionary and is deserialized on its own.
        /// </summary>
        public void ExecutePredefinedChartCompleted(ApiResponse oResponse)
        {
            Dictionary<string, object> dctResponse = new Dictionary<string, object>();
            dctResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);

            Guid sID = Guid.Parse((string)dctResponse["ID"]);
            ChartData oData = JsonConvert.DeserializeObject<ChartData>((string)dctResponse["ChartData"]);

            SqlViewer oForm = new SqlViewer();
            if (oData.Exception != null)
            {
                // A server-side exception is listed first, its message then its stack trace,
                // followed by a blank line, ahead of any SQL text.
                oForm.SQL.Text += oData.Exception.Message + System.Environment.NewLine + oData.Exception.StackTrace + System.Environment.NewLine + System.Environment.NewLine;
            }
            // Each SQL statement is followed by a blank line, so several statements appear as
            // separate blocks. oData.SQL must not be null for this loop.
            foreach (string sSql in oData.SQL)
            {
                oForm.SQL.Text += sSql + System.Environment.NewLine + System.Environment.NewLine;
            }
            oForm.Show();

        }

        /// <summary>
        /// Turns the chosen facility into the SQL condition stored in m_sFacilityFilter, then loads
        /// all four filter lists and the target codes, which waited for this condition. The
        /// facility value arrives as user state from OnSelectionChangedFacility.
        /// </summary>
        public void ExecuteSQLIntegerCompleted(ApiResponse oResponse, object oUserState)
        {
            string sFacility = oUserState as string;

            Dictionary<string, object> dctResponse = new Dictionary<string, object>();
            dctResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);

            // The count is itself JSON text inside the response dictionary, so it is deserialized
            // a second time into an integer.
            Int32 iResponse = JsonConvert.DeserializeObject<Int32>((string)dctResponse["Count"]);
            string sComponent = (string)dctResponse["Component"];

            // Three outcomes: "__ALL__" covers every facility in the fac table; "MAIN" or a value
            // found as a facility code gives FACILITY='value'; anything else is taken as a group
            // name. For example, a group "North" with count 0 gives FACILITY IN (SELECT FACILITY
            // FROM FAC WHERE FAC_GROUP='North').
            if (sFacility == "__ALL__")
            {
                m_sFacilityFilter = String.Format("FACILITY IN (SELECT FACILITY FROM FAC)", sFacility);
            }
            else
            {
                // "MAIN" is always treated as a single facility, even when the count query finds
                // no code row for it.
                if (sFacility == "MAIN" || iResponse > 0)
                {
                    m_sFacilityFilter = String.Format("FACILITY='{0}'", EscapeSqlValue(sFacility));
                }
                else
                {
                    m_sFacilityFilter = String.Format("FACILITY IN (SELECT FACILITY FROM FAC WHERE FAC_GROUP='{0}')", EscapeSqlValue(sFacility));
                }
            }


            // Setup default filters
            ObservableCollection<string> oCodes = new ObservableCollection<string>();
            ObservableCollection<string> oCodes2 = new ObservableCollection<string>();
            ObservableCollection<string> oCodes3 = new ObservableCollection<string>();
            ObservableCollection<string> oCodes4 = new ObservableCollection<string>();
            // Collects the view's saved code collections by exact view type, as in
            // OnSelectionChangedFilter. Slots a view lacks stay empty, and an unknown view type
            // throws before any list is loaded.
            if (m_oView.PredefinedChart.GetType() == typeof(LaborChartView))
            {
                LaborChartView oView = View.PredefinedChart as LaborChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(EmployeeProductivityChartView))
            {
                EmployeeProductivityChartView oView = View.PredefinedChart as EmployeeProductivityChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(CompletedWorkOrderChartView))
            {
                CompletedWorkOrderChartView oView = View.PredefinedChart as CompletedWorkOrderChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(IncomeStatementChartView))
            {
                IncomeStatementChartView oView = View.PredefinedChart as IncomeStatementChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(POActualVsBudgetChartView))
            {
                POActualVsBudgetChartView oView = View.PredefinedChart as POActualVsBudgetChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(ServicePerformanceAnalysisChartView))
            {
                ServicePerformanceAnalysisChartView oView = View.PredefinedChart as ServicePerformanceAnalysisChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(PMCarryoverChartView))
            {
                PMCarryoverChartView oView = View.PredefinedChart as PMCarryoverChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(PMCompletionChartView))
            {
                PMCompletionChartView oView = View.PredefinedChart as PMCompletionChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(DispatchCenterChartView))
            {
                DispatchCenterChartView oView = View.PredefinedChart as DispatchCenterChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(DispatchStatusChartView))
            {
                DispatchStatusChartView oView = View.PredefinedChart as DispatchStatusChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(BudgetChartView))
            {
                BudgetChartView oView = View.PredefinedChart as BudgetChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(ContractMainChartView))
            {
                ContractMainChartView oView = View.PredefinedChart as ContractMainChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(ContractCostVsBudgetChartView))
            {
                ContractCostVsBudgetChartView oView = View.PredefinedChart as ContractCostVsBudgetChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(SYTETOContractsChartView))
            {
                SYTETOContractsChartView oView = View.PredefinedChart as SYTETOContractsChartView;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(OpenVsCompletedChartView))
            {
                OpenVsCompletedChartView oView = View.PredefinedChart as OpenVsCompletedChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(WorkOrderAgingChartView))
            {
                WorkOrderAgingChartView oView = View.PredefinedChart as WorkOrderAgingChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(PMHourLoadingChartView))
            {
                PMHourLoadingChartView oView = View.PredefinedChart as PMHourLoadingChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(EquipmentInventoryChartView))
            {
                EquipmentInventoryChartView oView = View.PredefinedChart as EquipmentInventoryChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
            }
            else if (m_oView.PredefinedChart.GetType() == typeof(EquipmentUptimeChartView))
            {
                EquipmentUptimeChartView oView = View.PredefinedChart as EquipmentUptimeChartView;
                oCodes = oView.Filter1List;
                oCodes2 = oView.Filter2List;
                oCodes3 = oView.Filter3List;
                oCodes4 = oView.Filter4List;
            }
            else
            {
                throw new Exception(String.Format("View is undefined for chart '{0}'", m_oView.PredefinedChartName));
            }


            // All four slots are requested at once, each with its saved codes. Slots without a
            // list are skipped inside LoadFilterList, and each reply fills its own list by name.
            LoadFilterList(GetFilterList(1).Name, (string)GetFilter(1).SelectedValue, oCodes);
            LoadFilterList(GetFilterList(2).Name, (string)GetFilter(2).SelectedValue, oCodes2);
            LoadFilterList(GetFilterList(3).Name, (string)GetFilter(3).SelectedValue, oCodes3);
            LoadFilterList(GetFilterList(4).Name, (string)GetFilter(4).SelectedValue, oCodes4);

            // Setup default target code, now that the facility is known
            if (HasTargetCode())
            {
                // Target codes load with the currently selected target field. A null field reaches
                // the default branch of LoadTargetCodes and throws.
                LoadTargetCodes((string)GetTargetField().SelectedValue);
            }

        }

        #endregion

        #region Properties

        /// <summary>
        /// The chart view being edited. Assigning it also makes its PredefinedChart the window's
        /// DataContext, so bindings in the markup read and write that chart object.
        /// </summary>
        public ChartView View
        {
            get
            {
                return m_oView;
            }
            set
            {
                m_oView = value;
                // The setter reads value.PredefinedChart directly, so null cannot be assigned.
                DataContext = m_oView.PredefinedChart;
            }
        }

        #endregion

        #region Class Data

        /// <summary>
        /// Holds the SQL condition for the chosen facility. It stays empty until
        /// ExecuteSQLIntegerCompleted sets it, and that emptiness is what makes the filter and
        /// target field handlers wait.
        /// </summary>
        private string m_sFacilityFilter = string.Empty;
        private Grid m_oLayoutRoot = new Grid();

        #endregion
        /// <summary>
        /// Starts as an empty ChartView. The View setter replaces it, and every view-type check in
        /// this class reads its PredefinedChart.
        /// </summary>
        private ChartView m_oView = new ChartView();
    }
}
