/*
 * Lets the user pick a dashboard chart from a tree, opens the editor window for that chart, and
 * copies the editor's accepted settings into one shared ChartView. The constructor builds the
 * tree, and some branches are added only when App flags allow them. The ChartView setter then
 * selects the item for the view's stored chart name or SqlType. On load, items are enabled or
 * disabled by chart category and type, and OnOk is called straight away. OnOk gives each editor
 * its own copy of m_oChartView, and the editor's Closing handler writes the results back into
 * m_oChartView and sets this window's DialogResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class BuildPredefinedChart : ChildWindow
    {
        /// <summary>
        /// The view this dialog reads and writes. It starts as an empty ChartView, so OnLoaded and
        /// OnOk have an object to read even if the ChartView setter never runs. Once the setter
        /// runs, the field holds the assigned object, and every accepted editor close writes into
        /// it.
        /// </summary>
        private ChartView m_oChartView = new ChartView();
        /// <summary>
        /// Re-entry guard for OnItemExpanded. It is true at all times except while OnItemExpanded
        /// itself sets IsExpanded. During that moment the Expanded event raised by the handler's
        /// own change is ignored instead of collapsing the tree a second time.
        /// </summary>
        private bool m_bIsHandlingExpanded = true;
        /// <summary>
        /// Builds the whole chart tree in code. Each item's Tag matches its Header because
        /// FindItem lookups elsewhere use the header text, the stored PredefinedChartName or
        /// SqlType. So a Tag must stay equal to the text those values hold.
        /// </summary>
        public BuildPredefinedChart()
        {
            // This must run before any item is built, because Charts, the TreeView the root is
            // added to, and Description, the text the Selected handler writes, come from the XAML
            // that it loads.
            InitializeComponent();

            // Create the predefined charts
            TreeViewItem oItem = new TreeViewItem();
            // The root node has no Expanded handler, so opening it, as OnItemExpanded and OnLoaded
            // do, never collapses the branches below it.
            oItem.Tag = "Dashboard Charts";
            oItem.Header = "Dashboard Charts";
            oItem.Selected += new RoutedEventHandler(OnItemSelected);

            // Each category node gets an Expanded handler, which makes the categories act as an
            // accordion: opening one closes the others through OnItemExpanded.
            TreeViewItem oEquipment = new TreeViewItem();
            oEquipment.Tag = "Equipment";
            oEquipment.Header = "Equipment";
            oEquipment.Selected += new RoutedEventHandler(OnItemSelected);
            oEquipment.Expanded += new RoutedEventHandler(OnItemExpanded);
            oItem.Items.Add(oEquipment);

            TreeViewItem oWorkOrders = new TreeViewItem();
            oWorkOrders.Tag = "Work Orders";
            oWorkOrders.Header = "Work Orders";
            oWorkOrders.Selected += new RoutedEventHandler(OnItemSelected);
            oWorkOrders.Expanded += new RoutedEventHandler(OnItemExpanded);
            oItem.Items.Add(oWorkOrders);
            TreeViewItem oLabor = new TreeViewItem();
            oLabor.Tag = "Labor";
            oLabor.Header = "Labor";
            oLabor.Selected += new RoutedEventHandler(OnItemSelected);
            oLabor.Expanded += new RoutedEventHandler(OnItemExpanded);
            oItem.Items.Add(oLabor);

            TreeViewItem oAccounting = new TreeViewItem();
            oAccounting.Tag = "Accounting";
            oAccounting.Header = "Accounting";
            oAccounting.Selected += new RoutedEventHandler(OnItemSelected);
            oAccounting.Expanded += new RoutedEventHandler(OnItemExpanded);
            oItem.Items.Add(oAccounting);

            TreeViewItem oDispatch = new TreeViewItem();
            oDispatch.Tag = "Dispatch";
            oDispatch.Header = "Dispatch";
            oDispatch.Selected += new RoutedEventHandler(OnItemSelected);
            oDispatch.Expanded += new RoutedEventHandler(OnItemExpanded);
            // The Dispatch node is built and wired even when it is not added, but FindItem can
            // only find nodes that are in the tree. When App.HasDispatchCenter is false, OnLoaded
            // gets null for it, and its children further down are never created.
            if( App.HasDispatchCenter )
            {
                oItem.Items.Add(oDispatch);
            }

            TreeViewItem oContracts = new TreeViewItem();
            oContracts.Tag = "Contracts";
            oContracts.Header = "Contracts";
            oContracts.Selected += new RoutedEventHandler(OnItemSelected);
            oContracts.Expanded += new RoutedEventHandler(OnItemExpanded);
            // Gated on App.HasContracts in the same way. With both flags false the root holds six
            // children: Equipment, Work Orders, Labor, Accounting, Macro and Sql. With both true
            // it holds eight, with Dispatch and Contracts placed before Macro.
            if (App.HasContracts)
            {
                oItem.Items.Add(oContracts);
            }
            
            // Macro and Sql have no Expanded handler because they have no children. Their Tags
            // "Macro" and "Sql" are also the SqlType values stored by the closing handlers, which
            // lets a saved custom chart find its node.
            TreeViewItem oItemMacro = new TreeViewItem();
            oItemMacro.Tag = "Macro";
            oItemMacro.Header = "Macro";
            oItemMacro.Selected += new RoutedEventHandler(OnItemSelected);
            oItem.Items.Add(oItemMacro);


            TreeViewItem oItemSql = new TreeViewItem();
            oItemSql.Tag = "Sql";
            oItemSql.Header = "Sql";
            oItemSql.Selected += new RoutedEventHandler(OnItemSelected);
            oItem.Items.Add(oItemSql);

            // Leaf items have only a Selected handler. Their Tag is the chart name that OnOk's
            // branches, the closing handlers and FindItem all compare against, so a leaf's text
            // must match the string used in OnOk.
            TreeViewItem oEquipmentInventory = new TreeViewItem();
            oEquipmentInventory.Tag = "Equipment Inventory";
            oEquipmentInventory.Header = "Equipment Inventory";
            oEquipmentInventory.Selected += new RoutedEventHandler(OnItemSelected);
            oEquipment.Items.Add(oEquipmentInventory);
           
            TreeViewItem oEquipmentUptime = new TreeViewItem();
            oEquipmentUptime.Tag = "Equipment Uptime";
            oEquipmentUptime.Header = "Equipment Uptime";
            oEquipmentUptime.Selected += new RoutedEventHandler(OnItemSelected);
            oEquipment.Items.Add(oEquipmentUptime);
            
            TreeViewItem oOpenVsCompleted = new TreeViewItem();
            oOpenVsCompleted.Tag = "Open Vs Completed";
            oOpenVsCompleted.Header = "Open Vs Completed";
            oOpenVsCompleted.Selected += new RoutedEventHandler(OnItemSelected);
            oWorkOrders.Items.Add(oOpenVsCompleted);
           
            TreeViewItem oCompletedWorkOrders = new TreeViewItem();
            oCompletedWorkOrders.Tag = "Completed Work Order";
            oCompletedWorkOrders.Header = "Completed Work Order";
            oCompletedWorkOrders.Selected += new RoutedEventHandler(OnItemSelected);
            oWorkOrders.Items.Add(oCompletedWorkOrders);
          
            TreeViewItem oPMCompletion = new TreeViewItem();
            oPMCompletion.Tag = "PM Completion";
            oPMCompletion.Header = "PM Completion";
            oPMCompletion.Selected += new RoutedEventHandler(OnItemSelected);
            oWorkOrders.Items.Add(oPMCompletion);
           
            TreeViewItem oPMCarryover = new TreeViewItem();
            oPMCarryover.Tag = "PM Carryover";
            oPMCarryover.Header = "PM Carryover";
            oPMCarryover.Selected += new RoutedEventHandler(OnItemSelected);
            oWorkOrders.Items.Add(oPMCarryover);
            
            TreeViewItem oAging = new TreeViewItem();
            oAging.Tag = "Work Order Aging";
            oAging.Header = "Work Order Aging";
            oAging.Selected += new RoutedEventHandler(OnItemSelected);
            oWorkOrders.Items.Add(oAging);

            // The contents of the Labor branch depend on the flags. With App.HasLaborAvailability
            // and App.IsSYTETO both true, Labor holds these four items plus Service Performance
            // Analysis and PM Hour Loading, six in all. With both false it holds Standard
            // Productivity By Employee, Service Performance Analysis and PM Hour Loading, three in
            // all.
            if (App.HasLaborAvailability)
            {
                TreeViewItem oLaborAvailable = new TreeViewItem();
                oLaborAvailable.Tag = "Labor Available Vs Predicted";
                oLaborAvailable.Header = "Labor Available Vs Predicted";
                oLaborAvailable.Selected += new RoutedEventHandler(OnItemSelected);
                oLabor.Items.Add(oLaborAvailable);

                TreeViewItem oPMActual = new TreeViewItem();
                oPMActual.Tag = "PM/CM Actual Vs Predicted";
                oPMActual.Header = "PM/CM Actual Vs Predicted";
                oPMActual.Selected += new RoutedEventHandler(OnItemSelected);
                oLabor.Items.Add(oPMActual);
               
                TreeViewItem oRunningTotal = new TreeViewItem();
                oRunningTotal.Tag = "Daily Running Total PM Percent";
                oRunningTotal.Header = "Daily Running Total PM Percent";
                oRunningTotal.Selected += new RoutedEventHandler(OnItemSelected);
                oLabor.Items.Add(oRunningTotal);

                TreeViewItem oEmployeeProductivity = new TreeViewItem();
                oEmployeeProductivity.Tag = "Productivity By Employee";
                oEmployeeProductivity.Header = "Productivity By Employee";
                oEmployeeProductivity.Selected += new RoutedEventHandler(OnItemSelected);
                oLabor.Items.Add(oEmployeeProductivity);
            }

            // The standard productivity chart is offered only when App.IsSYTETO is false, and
            // the income statement and PO charts below only when it is true.
            if (!App.IsSYTETO)
            {
                TreeViewItem oStandardEmployeeProductivity = new TreeViewItem();
                oStandardEmployeeProductivity.Tag = "Standard Productivity By Employee";
                oStandardEmployeeProductivity.Header = "Standard Productivity By Employee";
                oStandardEmployeeProductivity.Selected += new RoutedEventHandler(OnItemSelected);
                oLabor.Items.Add(oStandardEmployeeProductivity);
            }
            
            TreeViewItem oSPA = new TreeViewItem();
            oSPA.Tag = "Service Performance Analysis";
            oSPA.Header = "Service Performance Analysis";
            oSPA.Selected += new RoutedEventHandler(OnItemSelected);
            oLabor.Items.Add(oSPA);
           
            TreeViewItem oHour = new TreeViewItem();
            oHour.Tag = "PM Hour Loading";
            oHour.Header = "PM Hour Loading";
            oHour.Selected += new RoutedEventHandler(OnItemSelected);
            oLabor.Items.Add(oHour);
           
            TreeViewItem oItemBudget = new TreeViewItem();
            oItemBudget.Tag = "Budget";
            oItemBudget.Header = "Budget";
            oItemBudget.Selected += new RoutedEventHandler(OnItemSelected);
            oAccounting.Items.Add(oItemBudget);

            if (App.IsSYTETO)
            {
                TreeViewItem oItemIncomeStatement = new TreeViewItem();
                oItemIncomeStatement.Tag = "Income Statement";
                oItemIncomeStatement.Header = "Income Statement";
                oItemIncomeStatement.Selected += new RoutedEventHandler(OnItemSelected);
                oAccounting.Items.Add(oItemIncomeStatement);

                TreeViewItem oItemPO = new TreeViewItem();
                oItemPO.Tag = "PO Actual Vs Budget";
                oItemPO.Header = "PO Actual Vs Budget";
                oItemPO.Selected += new RoutedEventHandler(OnItemSelected);
                oAccounting.Items.Add(oItemPO);
            }

            // The Dispatch children are created under the same flag that adds the Dispatch node,
            // so a Dispatch node in the tree always has these three items.
            if( App.HasDispatchCenter )
            {
                TreeViewItem oNeedsAcceptance = new TreeViewItem();
                oNeedsAcceptance.Tag = "Unacknowledged Work Orders";
                oNeedsAcceptance.Header = "Unacknowledged Work Orders";
                oNeedsAcceptance.Selected += new RoutedEventHandler(OnItemSelected);
                oDispatch.Items.Add(oNeedsAcceptance);

                TreeViewItem oReassignmentQueue = new TreeViewItem();
                oReassignmentQueue.Tag = "Reassignment Queue";
                oReassignmentQueue.Header = "Reassignment Queue";
                oReassignmentQueue.Selected += new RoutedEventHandler(OnItemSelected);
                oDispatch.Items.Add(oReassignmentQueue);

                TreeViewItem oStatusChart = new TreeViewItem();
                oStatusChart.Tag = "Dispatch Status";
                oStatusChart.Header = "Dispatch Status";
                oStatusChart.Selected += new RoutedEventHandler(OnItemSelected);
                oDispatch.Items.Add(oStatusChart);
            }

            if (App.HasContracts)
            {
                TreeViewItem oContractMain = new TreeViewItem();
                oContractMain.Tag = "Contract Main";
                oContractMain.Header = "Contract Main";
                oContractMain.Selected += new RoutedEventHandler(OnItemSelected);
                oContracts.Items.Add(oContractMain);

                TreeViewItem oContractCostVsBudget = new TreeViewItem();
                oContractCostVsBudget.Tag = "Contract Cost Vs Budget";
                oContractCostVsBudget.Header = "Contract Cost Vs Budget";
                oContractCostVsBudget.Selected += new RoutedEventHandler(OnItemSelected);
                oContracts.Items.Add(oContractCostVsBudget);

                // This item needs both contracts enabled and App.IsSYTETO true.
                if (App.IsSYTETO)
                {
                    TreeViewItem oContractSYTETO = new TreeViewItem();
                    oContractSYTETO.Tag = "SYTETO Contracts";
                    oContractSYTETO.Header = "SYTETO Contracts";
                    oContractSYTETO.Selected += new RoutedEventHandler(OnItemSelected);
                    oContracts.Items.Add(oContractSYTETO);
                }
            }
        
            // Add the item to begin with
            Charts.Items.Add(oItem);
        }
        /// <summary>
        /// Runs when the window loads. It sets which items can be chosen for the current
        /// m_oChartView, opens the root, and calls OnOk so that the editor for the selected or
        /// stored chart opens at once. For example, if the setter selected Budget, OnOk reads
        /// Budget from the selection and shows a BudgetChart on top of this dialog. If the root was
        /// selected instead, OnOk finds no matching branch and nothing opens.
        /// </summary>
        void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // Items left out of the tree by the App flags come back null here. EnableNode and
            // DisableNode skip null, so no check is needed.
            TreeViewItem oEquipment = FindItem(Charts, "Equipment");
            TreeViewItem oWorkOrders = FindItem(Charts, "Work Orders");
            TreeViewItem oLabor = FindItem(Charts, "Labor");
            TreeViewItem oAccounting = FindItem(Charts, "Accounting");
            TreeViewItem oDispatch = FindItem(Charts, "Dispatch");
            TreeViewItem oContracts = FindItem(Charts, "Contracts");
            TreeViewItem oSql = FindItem(Charts, "Sql");
            // Every node is enabled first, so the result depends only on the current view and not
            // on the state left by an earlier pass.
            EnableNode(oEquipment);
            EnableNode(oWorkOrders);
            EnableNode(oLabor);
            EnableNode(oAccounting);
            EnableNode(oDispatch);
            EnableNode(oContracts);
            EnableNode(oSql);
            
            // With ChartCategory "Numeric", every root child except Macro is disabled, because
            // Macro is neither looked up nor touched here.
            if (m_oChartView.ChartCategory == "Numeric")
            {
                DisableNode(oEquipment);
                DisableNode(oWorkOrders);
                DisableNode(oLabor);
                DisableNode(oAccounting);
                DisableNode(oDispatch);
                DisableNode(oContracts);
                DisableNode(oSql);
            }
            TreeViewItem oEquipmentUptime = FindItem(Charts, "Equipment Uptime");
            // Equipment Uptime is shown only as a radial gauge, so it is enabled again, then
            // disabled for every other chart type.
            EnableNode(oEquipmentUptime);
            if (m_oChartView.ChartType != "Gauge")
            {
                DisableNode(oEquipmentUptime);
            }
            
            // "Dashboard Charts" is the root's Tag, so this search ends at the first item visited.
            // Opening the root leaves any branch the setter opened as it is, since the root has no
            // Expanded handler.
            TreeViewItem oDashboardCharts = FindItem(Charts, "Dashboard Charts");
            oDashboardCharts.IsExpanded=true;
            // This direct call is what opens the chart editor without a click. It passes this
            // window as the sender, which OnOk does not read.
            OnOk(this, new RoutedEventArgs());
        }
        /// <summary>
        /// Shows a description for the selected item, keyed on its header text. A header with no
        /// branch here shows the placeholder text. Selected bubbles up through the parents, which
        /// leave the description to the item that was selected.
        /// </summary>
        void OnItemSelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem oItem = sender as TreeViewItem;
            if (e.OriginalSource != oItem)
            {
                return;
            }
            string sHeader = oItem.Header as string;
            // The header text, not the Tag, chooses the description. The two are equal for every
            // item the constructor builds, so a header change must be made here as well as in
            // OnOk's branches.
            if (sHeader == "Dashboard Charts")
            {
                Description.Text = "All the charts in Digital Dashboard."; ;
            }
            else if (sHeader == "Equipment")
            {
                Description.Text = "Equipment charts.";
            }
            else if (sHeader == "Work Orders")
            {
                Description.Text = "Work order charts.";
            }
            else if (sHeader == "Labor")
            {
                Description.Text = "Labor charts."; ;
            }
            else if (sHeader == "Accounting")
            {
                Description.Text = "Accounting charts."; ;
            }
            else if (sHeader == "Dispatch")
            {
                Description.Text = "Dispatch charts."; ;
            }
            else if (sHeader == "Contracts")
            {
                Description.Text = "Contract charts."; ;
            }
            else if (sHeader == "Equipment Inventory")
            {
                Description.Text = "Shows radial gauge or bar chart of inventoried equipment."; ;
            }
            else if (sHeader == "Equipment Uptime")
            {
                Description.Text = "Shows radial gauge of equipment uptime."; ;
            }
            else if (sHeader == "Open Vs Completed")
            {
                Description.Text = "Shows a comparison of open work orders to completed work orders."; ;
            }
            else if (sHeader == "Completed Work Order")
            {
                Description.Text = "Shows radial gauge or bar chart of completed work orders."; ;
            }
            else if (sHeader == "PM Completion")
            {
                Description.Text = "Shows PM completions ratios and percentages."; ;
            }
            else if (sHeader == "PM Carryover")
            {
                Description.Text = "Shows PMs that originated prior to this month."; ;
            }
            else if (sHeader == "Work Order Aging")
            {
                Description.Text = "An analysis of the current workload based on the work orders' due date including when the work order was opened and when it was due. The user specifies the intervals in which the work orders will appear."; ;
            }
            else if (sHeader == "Labor Available Vs Predicted")
            {
                Description.Text = "Shows a comparison of time available in a time frame compared with the anticipated time required to complete that amount of work."; ;
            }
            else if (sHeader == "PM/CM Actual Vs Predicted")
            {
                Description.Text = "Actual time applied to work orders compared to the amount of time estimated on the same work orders.";
            }
            else if (sHeader == "Daily Running Total PM Percent")
            {
                Description.Text = "Percentage of PMs done to the the current day of the month, with a “odometer” type readout that tells the user how many hours (plus or minus) they are from where they need to be in order to complete all of their work in the given time frame."; ;
            }
            else if (sHeader == "Service Performance Analysis")
            {
                Description.Text = "Time to complete or respond to a work request."; ;
            }
            else if (sHeader == "Productivity By Employee" || sHeader== "Standard Productivity By Employee")
            {
                // The labor productivity item and the standard productivity item both show this
                // same text.
                Description.Text = "Bar chart showing time applied to Corrective Maintenance, Scheduled Maintenance, Non Work Order activity and Paid Time off."; ;
            }
            else if (sHeader == "PM Hour Loading")
            {
                Description.Text = "Predicted count and hours of PMs per employee, Service department, cost center, equipment type."; ;
            }
            else if (sHeader == "Budget")
            {
                Description.Text = "Readout of currently applied costs against the predicted budget for a department for a given time frame."; ;
            }
            else if (sHeader == "Income Statement")
            {
                Description.Text = "Actual costing spent vs. the budgeted amount.\u00A0\u00A0Values provided from accounting."; ;
            }
            else if (sHeader == "PO Actual Vs Budget")
            {
                Description.Text = "Comparison of PO costs vs. budgeted amount for purchase orders."; ;
            }
            else if (sHeader == "Unacknowledged Work Orders")
            {
                Description.Text = "Count of work orders per employee that have not yet been acknowledged."; ;
            }
            else if (sHeader == "Reassignment Queue")
            {
                Description.Text = "Display of count of work orders in the reassignment queue."; ;
            }
            else if (sHeader == "Dispatch Status")
            {
                Description.Text = "A chart of each employee with the status of their assigned work orders."; ;
            }
            else if (sHeader == "Contract Main")
            {
                Description.Text = "Main contracts chart."; ;
            }
            else if (sHeader == "Contract Cost Vs Budget")
            {
                Description.Text = "Contracts Cost Vs. Budget chart."; ;
            }
            else if (sHeader == "SYTETO Contracts")
            {
                Description.Text = "Displays GE and Siemens contract information."; ;
            }
                
            else if (sHeader == "Macro")
            {
                Description.Text = "Create a custom chart based on AIMS.NET 'Export' macro functionality."; ;
            }
            else if (sHeader == "Sql")
            {
                Description.Text = "Create a chart based on custom SQL.";
            }
            else
            {
                // Reached by any header not listed above, so a newly added tree item shows this
                // placeholder until it is given a branch here.
                Description.Text = "[No Description Defined]";
            }
        }
        /// <summary>
        /// Makes expanding a category close every other branch. CloseAllNodes also collapses the
        /// item that was just expanded, so that item is reopened afterwards, together with its
        /// parent, the root.
        /// </summary>
        void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            if (m_bIsHandlingExpanded)
            {
                TreeViewItem oItem = sender as TreeViewItem;
                CloseAllNodes();
                // Setting IsExpanded to true on the next line raises Expanded again for the same
                // item. With the flag false, that nested call does nothing. The flag is restored
                // only after both items are open.
                m_bIsHandlingExpanded = false;
                // Only category nodes carry this handler, and the parent of each one is the root
                // TreeViewItem, so the cast on Parent holds.
                oItem.IsExpanded = true;
                ((TreeViewItem)oItem.Parent).IsExpanded = true;
                m_bIsHandlingExpanded = true;
            }
        }
        /// <summary>
        /// Takes the chart name from the tree selection, or from the stored view, and opens that
        /// chart's editor with a copy of m_oChartView. This window stays open until the editor
        /// closes and its Closing handler sets DialogResult. A name that matches none of the
        /// branches below, such as a category header, opens nothing.
        /// </summary>
        void OnOk(object sender, RoutedEventArgs e)
        {
            // An empty value means no chart was identified, and the check after the lookup skips
            // all further work in that case.
            string sItem = string.Empty;
            // With nothing selected in the tree, the chart is looked up from the view instead. The
            // stored chart name is tried first, then SqlType. The lookup works because each item's
            // Tag equals its Header.
            if (Charts.SelectedItem == null)
            {
                TreeViewItem oItem = null;
                // None of the charts are selected. See if we can find one based on the properties of the Chart View.
                if (!string.IsNullOrEmpty(m_oChartView.PredefinedChartName))
                {
                    // Named chart.
                    oItem = FindItem(Charts, m_oChartView.PredefinedChartName);
                    if( oItem == null )
                    {
                        // If the chart name is stored but its item is not in the tree, SqlType is
                        // used instead. This covers items left out because App.HasDispatchCenter,
                        // App.HasContracts, App.HasLaborAvailability or App.IsSYTETO turned them
                        // off.
                        oItem = FindItem(Charts, m_oChartView.SqlType);
                    }
                }
                // With no stored name, SqlType alone is tried. A view saved by OnClosingSqlEditor
                // has SqlType "Sql" and finds the Sql item. A view saved by OnClosingChart has
                // SqlType "Predefined", which no Tag matches.
                if (oItem == null)
                {
                    if (!string.IsNullOrEmpty(m_oChartView.SqlType))
                    {
                        oItem = FindItem(Charts, m_oChartView.SqlType);
                    }
                }
                if (oItem != null)
                {
                    sItem = oItem.Header as string;
                }
            }
            else
            {
                // A selected item's header is read directly. Whether it names a chart or a
                // category is left to the branches below.
                sItem = (string)((TreeViewItem)Charts.SelectedItem).Header;
            }
            if (sItem != string.Empty)
            {
                // Choosing a chart other than the stored one discards the stored name and
                // settings. PredefinedChart becomes a bare object, which the branches below read
                // as a chart with no settings yet. Example: with "Budget" stored and "PM
                // Carryover" selected, the name is cleared and the PM Carryover branch puts in a
                // new PMCarryoverChartView. Selecting "Budget" again leaves both values untouched.
                // This step also runs for category headers, which then open nothing.
                if (sItem != m_oChartView.PredefinedChartName)
                {
                    m_oChartView.PredefinedChartName = string.Empty;
                    m_oChartView.PredefinedChart = new object();
                }
                ChartView oView;
                // These four labor charts share the LaborChart window and the LaborChartView type.
                // Their Title and PredefinedChartName tell them apart.
                if (sItem == "Daily Running Total PM Percent" || sItem == "PM/CM Actual Vs Predicted" || sItem == "Labor Available Vs Predicted" || sItem == "Productivity By Employee")
                {
                    // Every branch gives its editor a new ChartView built from m_oChartView, so
                    // the editor works on a view of its own. Apart from the clearing above,
                    // m_oChartView is changed only by a closing handler after the editor is
                    // accepted.
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    // A PredefinedChart whose exact type is object is the "no settings" marker set
                    // above. Only then is a fresh view of the chart's own type put in and a
                    // default chart type chosen. A view that already has settings keeps them and
                    // keeps its chart type.
                    if(oView.PredefinedChart.GetType()==typeof(object))
                    {
                        oView.PredefinedChart = new LaborChartView();
                        if (oView.PredefinedChartName == "Productivity By Employee")
                        {
                            // Only Productivity By Employee starts as stacked. The other three
                            // labor charts keep the chart type taken from m_oChartView.
                            oView.ChartType = "Stacked";
                        }
                    }
                    LaborChart oLaborAvailable = new LaborChart();
                    oLaborAvailable.Title = sItem;
                    // Closing is hooked before Show so the handler is in place when the editor
                    // closes; OnClosingChart removes the hook again.
                    oLaborAvailable.Closing += OnClosingChart;
                    oLaborAvailable.View = oView;
                    oLaborAvailable.Show();
                }
                else if (sItem == "Standard Productivity By Employee" )
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new EmployeeProductivityChartView();
                        oView.ChartType = "Stacked";
                    }
                    // The standard productivity chart has its own window and view type. Like the
                    // labor productivity chart, it starts as stacked when it has no settings.
                    EmployeeProductivityChart oEmployeeProductivity = new EmployeeProductivityChart();
                    oEmployeeProductivity.Title = sItem;
                    oEmployeeProductivity.Closing += OnClosingChart;
                    oEmployeeProductivity.View = oView;
                    oEmployeeProductivity.Show();
                }
                else if (sItem == "Service Performance Analysis")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new ServicePerformanceAnalysisChartView();
                    }
                    ServicePerformanceAnalysisChart oServicePerformanceAnalysis = new ServicePerformanceAnalysisChart();
                    oServicePerformanceAnalysis.Title = sItem;
                    oServicePerformanceAnalysis.Closing += OnClosingChart;
                    oServicePerformanceAnalysis.View = oView;
                    oServicePerformanceAnalysis.Show();
                }
                else if (sItem == "Completed Work Order")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new CompletedWorkOrderChartView();
                    }
                    CompletedWorkOrderChart oCompletedWorkOrders = new CompletedWorkOrderChart();
                    oCompletedWorkOrders.Title = sItem;
                    oCompletedWorkOrders.Closing += OnClosingChart;
                    oCompletedWorkOrders.View = oView;
                    oCompletedWorkOrders.Show();
                }
                else if (sItem == "Income Statement")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new IncomeStatementChartView();
                    }
                    IncomeStatementChart oIncomeStatement = new IncomeStatementChart();
                    oIncomeStatement.Title = sItem;
                    oIncomeStatement.Closing += OnClosingChart;
                    oIncomeStatement.View = oView;
                    oIncomeStatement.Show();
                }
                else if (sItem == "PO Actual Vs Budget")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new POActualVsBudgetChartView();
                    }
                    POActualVsBudgetChart oPOActualVsBudget = new POActualVsBudgetChart();
                    oPOActualVsBudget.Title = sItem;
                    oPOActualVsBudget.Closing += OnClosingChart;
                    oPOActualVsBudget.View = oView;
                    oPOActualVsBudget.Show();
                }
                else if ( sItem == "PM Carryover" )
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new PMCarryoverChartView();
                    }
                    PMCarryoverChart oPMCarryover = new PMCarryoverChart();
                    oPMCarryover.Title = sItem;
                    oPMCarryover.Closing += OnClosingChart;
                    oPMCarryover.View = oView;
                    oPMCarryover.Show();
                }
                else if (sItem == "PM Completion")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new PMCompletionChartView();
                    }
                    PMCompletionChart oPMCompletion = new PMCompletionChart();
                    oPMCompletion.Title = sItem;
                    oPMCompletion.Closing += OnClosingChart;
                    oPMCompletion.View = oView;
                    oPMCompletion.Show();
                }
                else if (sItem == "PM Hour Loading")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new PMHourLoadingChartView();
                    }
                    PMHourLoadingChart oPMHourLoading = new PMHourLoadingChart();
                    oPMHourLoading.Title = sItem;
                    oPMHourLoading.Closing += OnClosingChart;
                    oPMHourLoading.View = oView;
                    oPMHourLoading.Show();
                }
                else if (sItem == "Work Order Aging")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new WorkOrderAgingChartView();
                    }
                    WorkOrderAgingChart oAging = new WorkOrderAgingChart();
                    oAging.Title = sItem;
                    oAging.Closing += OnClosingChart;
                    oAging.View = oView;
                    oAging.Show();
                }
                else if (sItem == "Unacknowledged Work Orders" || sItem == "Reassignment Queue")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new DispatchCenterChartView();
                    }
                    DispatchCenterChart oDispatchCenterChart = new DispatchCenterChart();
                    oDispatchCenterChart.Title = sItem;
                    oDispatchCenterChart.Closing += OnClosingChart;
                    oDispatchCenterChart.View = oView;
                    oDispatchCenterChart.Show();
                }
                else if (sItem == "Dispatch Status")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new DispatchStatusChartView();
                    }
                    DispatchStatusChart oDispatchStatusChart = new DispatchStatusChart();
                    oDispatchStatusChart.Title = sItem;
                    oDispatchStatusChart.Closing += OnClosingChart;
                    oDispatchStatusChart.View = oView;
                    oDispatchStatusChart.Show();
                }
                else if (sItem == "Budget")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new BudgetChartView();
                    }
                    BudgetChart oBudgetChart = new BudgetChart();
                    oBudgetChart.Title = sItem;
                    oBudgetChart.Closing += OnClosingChart;
                    oBudgetChart.View = oView;
                    oBudgetChart.Show();
                }
                else if (sItem == "Contract Main")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new ContractMainChartView();
                    }
                    ContractMainChart oContractMainChart = new ContractMainChart();
                    oContractMainChart.Title = sItem;
                    oContractMainChart.Closing += OnClosingChart;
                    oContractMainChart.View = oView;
                    oContractMainChart.Show();
                }
                else if (sItem == "Contract Cost Vs Budget")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new ContractCostVsBudgetChartView();
                    }
                    ContractCostVsBudgetChart oContractCostVsBudgetChart = new ContractCostVsBudgetChart();
                    oContractCostVsBudgetChart.Title = sItem;
                    oContractCostVsBudgetChart.Closing += OnClosingChart;
                    oContractCostVsBudgetChart.View = oView;
                    oContractCostVsBudgetChart.Show();
                }
                else if (sItem == "SYTETO Contracts")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if( oView.PredefinedChart.GetType()== typeof(object) )
                    {
                        oView.PredefinedChart = new SYTETOContractsChartView();
                    }
                    SYTETOContractsChart oContractSYTETOChart = new SYTETOContractsChart();
                    oContractSYTETOChart.Title = sItem;
                    oContractSYTETOChart.Closing += OnClosingChart;
                    oContractSYTETOChart.View = oView;
                    oContractSYTETOChart.Show();
                }
                else if (sItem == "Open Vs Completed")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new OpenVsCompletedChartView();
                    }
                    OpenVsCompletedChart oOpenVsCompleted = new OpenVsCompletedChart();
                    oOpenVsCompleted.Title = sItem;
                    oOpenVsCompleted.Closing += OnClosingChart;
                    oOpenVsCompleted.View = oView;
                    oOpenVsCompleted.Show();
                }
                else if (sItem == "Equipment Inventory")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new EquipmentInventoryChartView();
                    }
                    EquipmentInventoryChart oEquipmentInventory = new EquipmentInventoryChart();
                    oEquipmentInventory.Title = sItem;
                    oEquipmentInventory.Closing += OnClosingChart;
                    oEquipmentInventory.View = oView;
                    oEquipmentInventory.Show();
                }
                else if (sItem == "Equipment Uptime")
                {
                    oView = new ChartView(m_oChartView);
                    oView.PredefinedChartName = sItem;
                    if (oView.PredefinedChart.GetType() == typeof(object))
                    {
                        oView.PredefinedChart = new EquipmentUptimeChartView();
                    }
                    EquipmentUptimeChart oEquipmentUptime = new EquipmentUptimeChart();
                    oEquipmentUptime.Title = sItem;
                    oEquipmentUptime.Closing += OnClosingChart;
                    oEquipmentUptime.View = oView;
                    oEquipmentUptime.Show();
                }
                else if (sItem == "Macro")
                {
                    // Macro picks its editor by ChartType. ChartView here is this class's
                    // property, which returns m_oChartView. "Numeric" opens a NumericChart, whose
                    // accepted close saves SqlType "Numeric". Any other type opens a
                    // WorkOrderChart, which saves "Macro". Neither path uses the PredefinedChart
                    // marker.
                    if (ChartView.ChartType == "Numeric")
                    {
                        NumericChart oUpdateChart = new NumericChart();
                        oUpdateChart = new NumericChart();
                        oUpdateChart.Closing += OnClosingNumericChart;
                        oUpdateChart.View = new ChartView(m_oChartView);
                        oUpdateChart.Show();
                    }
                    else
                    {
                        WorkOrderChart oUpdateChart = new WorkOrderChart();
                        oUpdateChart.Closing += OnClosingWorkOrderChart;
                        oUpdateChart.View = new ChartView(m_oChartView);
                        oUpdateChart.Show();
                    }
                }
                else if (sItem == "Sql")
                {
                    // A gauge SQL chart needs the gauge editor, which returns three queries and a
                    // maximum value. Any other chart type uses the plain editor, which returns one
                    // query.
                    if (ChartView.ChartType == "Gauge")
                    {
                        SqlEditorGauge oEditor = new SqlEditorGauge();
                        oEditor.Closing += OnClosingSqlEditorGauge;
                        oEditor.ChartView = new ChartView(m_oChartView);
                        oEditor.Show();
                    }
                    else
                    {
                        SqlEditor oEditor = new SqlEditor();
                        oEditor.ChartView = new ChartView(m_oChartView);
                        oEditor.Closing += OnClosingSqlEditor;
                        oEditor.Show();
                    }
                }
            }
        }
        /// <summary>
        /// Closes this dialog with false and leaves m_oChartView as it is, apart from any clearing
        /// that OnOk has already done for a changed selection.
        /// </summary>
        void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        /// <summary>
        /// Shared close handler for every predefined chart editor. The chart's name comes from the
        /// window title, which OnOk set to the tree header. So renaming a header changes the stored
        /// PredefinedChartName, and later lookups by FindItem must still match it.
        /// </summary>
        private void OnClosingChart(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cast means every window hooked to this handler must be a PredefinedChart.
            // Removing the handler first means the closed window keeps no reference back to this
            // dialog.
            PredefinedChart oChart = (PredefinedChart)sender;
            oChart.Closing -= OnClosingChart;
            // DialogResult is a nullable bool. Only an explicit true counts as accepted; both null
            // and false lead to this dialog closing with false.
            if (oChart.DialogResult.HasValue && oChart.DialogResult.Value)
            {
                // Save the chart attributes.
                m_oChartView.SqlType = "Predefined";
                // The chart type comes from the editor's view, so a default set in OnOk, such as
                // "Stacked" for a new productivity chart, is saved here.
                m_oChartView.ChartType = ((ChartView)oChart.View).ChartType;

                m_oChartView.PredefinedChartName = (string)oChart.Title;
                // A copy, so the closed editor's bindings, which WPF's radio button groups can
                // still move, reach nothing that the chart keeps.
                m_oChartView.PredefinedChart = new ChartView((ChartView)oChart.View).PredefinedChart;
                // Setting DialogResult closes this ChildWindow, and the caller then reads the
                // results through the ChartView property. Both outcomes close it, so closing the
                // editor also closes this dialog.
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }
        /// <summary>
        /// Saves a plain SQL chart. SqlType becomes "Sql", the Sql item's Tag, which lets the
        /// setter find the item later. Only ChartSql is copied; every other field of m_oChartView
        /// keeps its value.
        /// </summary>
        private void OnClosingSqlEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SqlEditor oSqlEditor = (SqlEditor)sender;
            oSqlEditor.Closing -= OnClosingSqlEditor;
            if (oSqlEditor.DialogResult.HasValue && oSqlEditor.DialogResult.Value)
            {
                // Save the chart attributes.
                m_oChartView.SqlType = "Sql";
                m_oChartView.ChartSql = oSqlEditor.ChartView.ChartSql;
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }
        /// <summary>
        /// The gauge variant, which also copies the two extra queries and the maximum value that
        /// the gauge editor fills in.
        /// </summary>
        private void OnClosingSqlEditorGauge(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SqlEditorGauge oSqlEditor = (SqlEditorGauge)sender;
            oSqlEditor.Closing -= OnClosingSqlEditorGauge;
            if (oSqlEditor.DialogResult.HasValue && oSqlEditor.DialogResult.Value)
            {
                // Save the chart attributes.
                m_oChartView.SqlType = "Sql";
                m_oChartView.ChartSql = oSqlEditor.ChartView.ChartSql;
                m_oChartView.ChartSql2 = oSqlEditor.ChartView.ChartSql2;
                m_oChartView.ChartSql3 = oSqlEditor.ChartView.ChartSql3;
                m_oChartView.ChartSqlMaxValue = oSqlEditor.ChartView.ChartSqlMaxValue;
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }
        /// <summary>
        /// An accepted macro chart stores SqlType "Macro", the Macro item's Tag, and a new
        /// WorkOrderChartView built from the editor's. m_oChartView therefore does not hold the
        /// closed window's object itself.
        /// </summary>
        private void OnClosingWorkOrderChart(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WorkOrderChart oUpdateChart = (WorkOrderChart)sender;
            oUpdateChart.Closing -= OnClosingWorkOrderChart;
            if (oUpdateChart.DialogResult.HasValue && oUpdateChart.DialogResult.Value)
            {
                // Save the chart attributes.
                m_oChartView.SqlType = "Macro";
                m_oChartView.WorkOrderChart = new WorkOrderChartView(oUpdateChart.View.WorkOrderChart);
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }
        /// <summary>
        /// An accepted numeric chart stores SqlType "Numeric". No tree item has this Tag, so when
        /// no chart name is stored, the setter's lookup finds nothing and leaves the tree without a
        /// selection.
        /// </summary>
        private void OnClosingNumericChart(object sender, System.ComponentModel.CancelEventArgs e)
        {
            NumericChart oUpdateChart = (NumericChart)sender;
            oUpdateChart.Closing -= OnClosingNumericChart;
            if (oUpdateChart.DialogResult.HasValue && oUpdateChart.DialogResult.Value)
            {
                // Save the chart attributes.
                m_oChartView.SqlType = "Numeric";
                m_oChartView.NumericChart = new NumericChartView(oUpdateChart.View.NumericChart);
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }
        /// <summary>
        /// Used by the caller to pass a view in and to read the results out. The setter searches
        /// the tree the constructor built. It collapses every branch, then opens the path to the
        /// item for the view's stored chart and selects that item.
        /// </summary>
        public ChartView ChartView
        {
            get
            {
                return m_oChartView;
            }
            set
            {
                // No copy is made here; the closing handlers write into the object that was
                // assigned.
                m_oChartView = value;
                CloseAllNodes();

                // Now find and highlight the selected item.
                if (!string.IsNullOrEmpty(m_oChartView.PredefinedChartName) || !string.IsNullOrEmpty(m_oChartView.SqlType))
                {
                    TreeViewItem oItem = null;
                    // The selected chart is either named or it is a SQL chart.
                    if (!string.IsNullOrEmpty(m_oChartView.PredefinedChartName))
                    {
                        // Named chart.
                        oItem = FindItem(Charts, m_oChartView.PredefinedChartName);
                        if( oItem == null )
                        {
                            oItem = FindItem(Charts, m_oChartView.SqlType);
                        }
                    }
                    if (oItem == null)
                    {
                        if (!string.IsNullOrEmpty(m_oChartView.SqlType))
                        {
                            oItem = FindItem(Charts, m_oChartView.SqlType);
                        }
                    }
                    if (oItem != null)
                    {
                        // Ancestors are opened from the nearest one upward. The loop stops at the
                        // root, whose Parent is the TreeView and so is not a TreeViewItem. Opening
                        // a category runs OnItemExpanded, which collapses the others. Since
                        // CloseAllNodes has already run, only this branch ends up open.
                        TreeViewItem oParent = oItem.Parent as TreeViewItem;
                        while (oParent != null)
                        {
                            oParent.IsExpanded = true;
                            oParent = oParent.Parent as TreeViewItem;
                        }
                        // Selected once its branch is open, as collapsing a node moves the
                        // selection under it to that node.
                        oItem.IsSelected = true;
                    }
                }
                else
                {
                    TreeViewItem oItem = FindItem(Charts, "Dashboard Charts");
                    if (oItem != null)
                    {
                        oItem.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Collapses every item at every depth, starting from the TreeView's top-level items, with
        /// CloseNode handling the levels below. The foreach casts require every item to be a
        /// TreeViewItem, which holds for the items the constructor builds. Collapsing raises no
        /// Expanded event, so OnItemExpanded does not run.
        /// </summary>
        private void CloseAllNodes()
        {
            foreach ( TreeViewItem oItem in Charts.Items)
            {
                oItem.IsExpanded = false;
                CloseNode(oItem);
            }
        }
        /// <summary>
        /// Depth-first: each child is collapsed, then its own children are. An item with no
        /// children ends the recursion.
        /// </summary>
        private void CloseNode(TreeViewItem oParent)
        {
            foreach (TreeViewItem oItem in oParent.Items)
            {
                oItem.IsExpanded = false;
                CloseNode(oItem);
            }
        }
        /// <summary>
        /// The item in the tree whose Tag is the given name, at any depth, or null. Items left out
        /// of the tree are not found.
        /// </summary>
        private TreeViewItem FindItem(ItemsControl oParent, string sName)
        {
            foreach (TreeViewItem oItem in oParent.Items)
            {
                // Walks depth-first in tree order, checking an item's Tag before its children, and
                // returns the first match. Example: "PM Carryover" visits Dashboard Charts,
                // Equipment, Equipment Inventory, Equipment Uptime, Work Orders, Open Vs
                // Completed, Completed Work Order, PM Completion and then PM Carryover. The
                // comparison is exact and case-sensitive. A null name matches nothing, because
                // every Tag holds text.
                TreeViewItem oFound = sName == (string)oItem.Tag ? oItem : FindItem(oItem, sName);
                if (oFound != null)
                {
                    return oFound;
                }
            }
            return null;
        }
        /// <summary>
        /// Null is ignored, so callers may pass items that FindItem did not return.
        /// </summary>
        private void EnableNode(TreeViewItem oParent)
        {
            if (oParent != null)
            {
                oParent.IsEnabled = true;
            }
        }
        /// <summary>
        /// Sets only this item's IsEnabled. As in EnableNode, a null item is skipped, so results
        /// from FindItem for items left out of the tree can be passed straight in.
        /// </summary>
        private void DisableNode(TreeViewItem oParent)
        {
            if (oParent != null)
            {
                oParent.IsEnabled = false;
            }
        }

    }

}
