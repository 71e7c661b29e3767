/*
 * Edits the chart settings held in View.NumericChart. The constructor fills the fixed choice
 * lists, OnLoaded copies the saved columns and filters into the controls, and OKButton_Click
 * writes them back and closes the dialog. Each of six filter combos picks a category.
 * AreFiltersValid checks a change for duplicates, LoadFilterList sends a query through the main
 * page client, and ExecuteSQLRecordsCompleted fills the matching FilterNList list box and then
 * restores or selects its items. The first selection of a combo counts as loading, so saved codes
 * come back, while later changes select every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class NumericChart : ChildWindow
    {
        /// <summary>
        /// Defaults to a new ChartView, but DataContext is set only when the View setter runs, so
        /// View has to be assigned for the bindings to reach the chart settings.
        /// </summary>
        ChartView m_oView = new ChartView();

        public NumericChart()
        {
            InitializeComponent();

            var oPeriods = new List<string>();
            oPeriods.Add("Today");
            oPeriods.Add("Yesterday");
            oPeriods.Add("Tommorrow");
            oPeriods.Add("Current Week");
            oPeriods.Add("Prior Week");
            oPeriods.Add("Next Week");
            oPeriods.Add("Current Month");
            oPeriods.Add("Prior Month");
            oPeriods.Add("Next Month");
            oPeriods.Add("Current Quarter");
            oPeriods.Add("Prior Quarter");
            oPeriods.Add("Next Quarter");
            oPeriods.Add("Current Year");
            oPeriods.Add("Prior Year");
            oPeriods.Add("Next Year");
            // Code and Name carry the same text for these fixed lists, so it does not matter which
            // of the two a combo's SelectedValue reads.
            var oItemsSource = new System.Collections.ObjectModel.ObservableCollection<CodeItem>();
            foreach (var sItem in oPeriods)
            {
                var oItem = new CodeItem();
                oItem.Code = sItem;
                oItem.Name = sItem;
                oItemsSource.Add(oItem);
            }
            Period.ItemsSource = oItemsSource;

            var oSortBys = new List<string>();
            oSortBys.Add("Facility");
            oSortBys.Add("Employee");
            oSortBys.Add("Equipment Type");
            oSortBys.Add("Manufacturer");
            oSortBys.Add("Cost Center");
            oItemsSource = new System.Collections.ObjectModel.ObservableCollection<CodeItem>();
            foreach (var sItem in oSortBys)
            {
                var oItem = new CodeItem();
                oItem.Code = sItem;
                oItem.Name = sItem;
                oItemsSource.Add(oItem);
            }
            SortBy.ItemsSource = oItemsSource;

            var oColumns = new List<string>();
            oColumns.Add("PM WO Opened");
            oColumns.Add("PM WO Completed on Time");
            oColumns.Add("% Completed on Time");
            oColumns.Add("PM WO Completed Late (Prior Period)");
            oColumns.Add("Avg Days After Due Date");
            oColumns.Add("PM WO 0-30 Days Over Due");
            oColumns.Add("PM WO 31-60 Days Over Due");
            oColumns.Add("PM WO 61-90 Days Over Due");
            oColumns.Add("PM WO >90 Days Over Due");
            oColumns.Add("Hrs to Complete PM on Time");
            oColumns.Add("Hrs to Complete PM Late");
            oColumns.Add("Avg Hrs per PM WO");
            oColumns.Add("Cannot Locate");
            oColumns.Add("In Use");
            oColumns.Add("% PM WO CNL & INU");
            oItemsSource = new System.Collections.ObjectModel.ObservableCollection<CodeItem>();
            foreach (var sItem in oColumns)
            {
                var oItem = new CodeItem();
                oItem.Code = sItem;
                oItem.Name = sItem;
                oItemsSource.Add(oItem);
            }
            Column.ItemsSource = oItemsSource;

            var oFilters = new List<string>();
            oFilters.Add("Facility");
            oFilters.Add("Cost Center");
            oFilters.Add("Employee");
            oFilters.Add("Equipment Type");
            oFilters.Add("Work Order Type");
            oFilters.Add("Service Department");
            oFilters.Add("Failure");
            oFilters.Add("Priority");
            oItemsSource = new System.Collections.ObjectModel.ObservableCollection<CodeItem>();
            foreach (var sItem in oFilters)
            {
                var oItem = new CodeItem();
                oItem.Code = sItem;
                oItem.Name = sItem;
                oItemsSource.Add(oItem);
            }
            // All six filter combos share one collection instance, so each offers every category.
            // Choosing the same category twice is blocked in AreFiltersValid, not by removing
            // options.
            Filter1.ItemsSource = oItemsSource;
            Filter2.ItemsSource = oItemsSource;
            Filter3.ItemsSource = oItemsSource;
            Filter4.ItemsSource = oItemsSource;
            Filter5.ItemsSource = oItemsSource;
            Filter6.ItemsSource = oItemsSource;

            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Selecting the first column gives OnAdd a value before the user picks one.
            Column.SelectedIndex = 0;
            SortBy.SelectedValue = this.View.NumericChart.Sort;
            // Clearing first keeps the list equal to the saved columns even if Loaded runs more
            // than once.
            ColumnList.Items.Clear();
            foreach (var sColumn in View.NumericChart.Columns)
            {
                var oItem = new CodeItem();
                oItem.Code = sColumn;
                oItem.Name = sColumn;
                ColumnList.Items.Add(oItem);
            }
            // Empty filter slots get six distinct default categories, so the duplicate check
            // passes when they are applied below.
            if (string.IsNullOrEmpty(View.NumericChart.Filter1)) View.NumericChart.Filter1 = "Equipment Type";
            if (string.IsNullOrEmpty(View.NumericChart.Filter2)) View.NumericChart.Filter2 = "Cost Center";
            if (string.IsNullOrEmpty(View.NumericChart.Filter3)) View.NumericChart.Filter3 = "Facility";
            if (string.IsNullOrEmpty(View.NumericChart.Filter4)) View.NumericChart.Filter4 = "Work Order Type";
            if (string.IsNullOrEmpty(View.NumericChart.Filter5)) View.NumericChart.Filter5 = "Employee";
            if (string.IsNullOrEmpty(View.NumericChart.Filter6)) View.NumericChart.Filter6 = "Service Department";
            // When OnSelectionChangedFilter handles these first assignments, the empty
            // RemovedItems marks them as loading, so each list's saved codes are restored.
            Filter1.SelectedValue = View.NumericChart.Filter1;
            Filter2.SelectedValue = View.NumericChart.Filter2;
            Filter3.SelectedValue = View.NumericChart.Filter3;
            Filter4.SelectedValue = View.NumericChart.Filter4;
            Filter5.SelectedValue = View.NumericChart.Filter5;
            Filter6.SelectedValue = View.NumericChart.Filter6;
            // Period and Sort default only when unset, and both defaults are entries of the lists
            // built in the constructor.
            if (string.IsNullOrEmpty(View.NumericChart.Period))
            {
                View.NumericChart.Period = "Current Year";
            }
            if (string.IsNullOrEmpty(View.NumericChart.Sort))
            {
                View.NumericChart.Sort = "Employee";
            }
        }

        private void OnAdd(object sender, RoutedEventArgs e)
        {
            if (Column.SelectedValue != null)
            {
                // The limit is checked before duplicates, so with 25 entries the limit message is
                // shown even for a column that is already listed.
                if (ColumnList.Items.Count < 25)
                {
                    var oItem = new CodeItem();
                    oItem.Code = Column.SelectedValue as string;
                    oItem.Name = Column.SelectedValue as string;
                    // Duplicates are matched on Name against the listed items. For example, adding
                    // "In Use" twice leaves one entry and shows the message.
                    if (ColumnList.Items.Count(row => ((CodeItem)row).Name == (string)Column.SelectedValue) == 0)
                    {
                        ColumnList.Items.Add(oItem);
                    }
                    else
                    {
                        MessageBox.Show("This column has already been added.", "Duplicate Column", MessageBoxButton.OK);
                    }
                }
                else
                {
                    MessageBox.Show("Cannot add more than 25 columns.", "Column Limit Reached", MessageBoxButton.OK);
                }
            }
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            // Walks SelectedItems backward because each removal from Items also drops that item
            // from SelectedItems and shrinks it. Going from the end keeps the remaining indexes
            // valid.
            for (int i = ColumnList.SelectedItems.Count - 1; i >= 0; i--)
            {
                ColumnList.Items.Remove(ColumnList.SelectedItems[i]);
            }
            if (ColumnList.Items.Count > 0)
            {
                // Reselecting the first remaining item gives Up, Down and Remove a target. An
                // emptied list keeps no selection.
                ColumnList.SelectedIndex = 0;
            }
        }

        private void OnUp(object sender, RoutedEventArgs e)
        {
            if (ColumnList.SelectedIndex >= 0)
            {
                int iIndex = ColumnList.SelectedIndex;
                var oItem = ColumnList.Items[iIndex] as CodeItem;
                if (iIndex - 1 >= 0)
                {
                    // Removes the item and inserts it one place earlier, e.g. from index 3 to 2,
                    // then reselects it so repeated clicks keep moving the same item. Index 0
                    // stays put.
                    ColumnList.Items.RemoveAt(iIndex);
                    ColumnList.Items.Insert(iIndex - 1, oItem);
                    ColumnList.SelectedIndex = iIndex - 1;
                }
            }
        }

        private void OnDown(object sender, RoutedEventArgs e)
        {
            int iIndex = ColumnList.SelectedIndex;
            // The last item cannot move down: with 5 items only indexes 0 to 3 pass.
            if (iIndex >= 0 && iIndex < ColumnList.Items.Count - 1)
            {
                var oItem = ColumnList.Items[iIndex] as CodeItem;
                ColumnList.Items.RemoveAt(iIndex);
                ColumnList.Items.Insert(iIndex + 1, oItem);
                ColumnList.SelectedIndex = iIndex + 1;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // columns

            View.NumericChart.Columns.Clear();
            // Columns are cleared just before this check, so after a successful OK they hold
            // exactly the list box entries in display order.
            if (ColumnList.Items.Count() > 0)
            {
                foreach (var oItem in ColumnList.Items)
                {
                    View.NumericChart.Columns.Add(((CodeItem)oItem).Name);
                }

                // filters

                View.NumericChart.Filter1List = new System.Collections.ObjectModel.ObservableCollection<string>();
                // Each FilterNList is replaced by a new collection and filled only when some but
                // not all items are selected. With 12 items and 12 selected, or with none
                // selected, it stays empty, and ExecuteSQLRecordsCompleted reads an empty list
                // back as select all on the next load.
                if (Filter1List.SelectedItems.Count != Filter1List.Items.Count())
                {
                    foreach (var oItem in Filter1List.SelectedItems)
                    {
                        View.NumericChart.Filter1List.Add(((CodeItem)oItem).Code);
                    }
                }
                View.NumericChart.Filter2List = new System.Collections.ObjectModel.ObservableCollection<string>();
                if (Filter2List.SelectedItems.Count != Filter2List.Items.Count())
                {
                    foreach (var oItem in Filter2List.SelectedItems)
                    {
                        View.NumericChart.Filter2List.Add(((CodeItem)oItem).Code);
                    }
                }
                View.NumericChart.Filter3List = new System.Collections.ObjectModel.ObservableCollection<string>();
                if (Filter3List.SelectedItems.Count != Filter3List.Items.Count())
                {
                    foreach (var oItem in Filter3List.SelectedItems)
                    {
                        View.NumericChart.Filter3List.Add(((CodeItem)oItem).Code);
                    }
                }
                View.NumericChart.Filter4List = new System.Collections.ObjectModel.ObservableCollection<string>();
                if (Filter4List.SelectedItems.Count != Filter4List.Items.Count())
                {
                    foreach (var oItem in Filter4List.SelectedItems)
                    {
                        View.NumericChart.Filter4List.Add(((CodeItem)oItem).Code);
                    }
                }
                View.NumericChart.Filter5List = new System.Collections.ObjectModel.ObservableCollection<string>();
                if (Filter5List.SelectedItems.Count != Filter5List.Items.Count())
                {
                    foreach (var oItem in Filter5List.SelectedItems)
                    {
                        View.NumericChart.Filter5List.Add(((CodeItem)oItem).Code);
                    }
                }
                View.NumericChart.Filter6List = new System.Collections.ObjectModel.ObservableCollection<string>();
                if (Filter6List.SelectedItems.Count != Filter6List.Items.Count())
                {
                    foreach (var oItem in Filter6List.SelectedItems)
                    {
                        View.NumericChart.Filter6List.Add(((CodeItem)oItem).Code);
                    }
                }

                // Setting DialogResult closes the child window. This is reached only when at least
                // one column is listed.
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("At least one column must be selected.", "No Columns Selected", MessageBoxButton.OK);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnSelectionChangedFilter(object sender, SelectionChangedEventArgs e)
        {
            var oFilter = sender as ComboBox;
            // oLastItem holds the code that was selected before this change so that
            // AreFiltersValid can revert to it. With no removed item its Code is never assigned.
            CodeItem oLastItem = new CodeItem();
            if (e.RemovedItems.Count > 0)
            {
                oLastItem.Code = ((CodeItem)e.RemovedItems[0]).Code;
            }
            if (AreFiltersValid(oFilter, oLastItem))
            {
                var bIsLoading = false;
                // No removed items means the combo had no prior selection, as when OnLoaded first
                // sets it. The list then restores saved codes instead of selecting all.
                if (e.RemovedItems.Count == 0)
                {
                    bIsLoading = true;
                }
                // The combo name plus "List" names the target list box, e.g. Filter3 gives
                // Filter3List, which FindName resolves when the results arrive.
                LoadFilterList(oFilter.Name + "List", (string)oFilter.SelectedValue, bIsLoading);
            }
        }

        private void OnSelectionChangedSortBy(object sender, SelectionChangedEventArgs e)
        {

        }

        private void OnSelectAll(object sender, RoutedEventArgs e)
        {
            var oButton = sender as Button;
            var oList = new ListBox();
            // Tag names the filter whose list is affected, e.g. Tag Filter4 targets Filter4List.
            // An unmatched Tag leaves the new unattached ListBox, so nothing on screen changes.
            if ((string)oButton.Tag == "Filter1")
            {
                oList = Filter1List;
            }
            else if ((string)oButton.Tag == "Filter2")
            {
                oList = Filter2List;
            }
            else if ((string)oButton.Tag == "Filter3")
            {
                oList = Filter3List;
            }
            else if ((string)oButton.Tag == "Filter4")
            {
                oList = Filter4List;
            }
            else if ((string)oButton.Tag == "Filter5")
            {
                oList = Filter5List;
            }
            else if ((string)oButton.Tag == "Filter6")
            {
                oList = Filter6List;
            }
            oList.SelectAll();
        }

        private void OnUnselectAll(object sender, RoutedEventArgs e)
        {
            var oButton = sender as Button;
            var oList = new ListBox();
            // Uses the same Tag-to-list mapping as OnSelectAll.
            if ((string)oButton.Tag == "Filter1")
            {
                oList = Filter1List;
            }
            else if ((string)oButton.Tag == "Filter2")
            {
                oList = Filter2List;
            }
            else if ((string)oButton.Tag == "Filter3")
            {
                oList = Filter3List;
            }
            else if ((string)oButton.Tag == "Filter4")
            {
                oList = Filter4List;
            }
            else if ((string)oButton.Tag == "Filter5")
            {
                oList = Filter5List;
            }
            else if ((string)oButton.Tag == "Filter6")
            {
                oList = Filter6List;
            }
            oList.SelectedItem = null;
        }

        private bool AreFiltersValid(ComboBox oFilter, CodeItem oLastItem)
        {
            // Gathers all six current values, including the one just chosen, so a count above one
            // means another combo already holds it. For example, switching Filter2 to Facility
            // while Filter3 is Facility counts 2, so Filter2 is set back and no list is loaded.
            // Null or empty selections are never reported.
            var sSelectedValue = oFilter.SelectedValue as string;
            List<string> oFilters = new List<string>();
            oFilters.Add((string)Filter1.SelectedValue);
            oFilters.Add((string)Filter2.SelectedValue);
            oFilters.Add((string)Filter3.SelectedValue);
            oFilters.Add((string)Filter4.SelectedValue);
            oFilters.Add((string)Filter5.SelectedValue);
            oFilters.Add((string)Filter6.SelectedValue);
            if (!String.IsNullOrEmpty(sSelectedValue))
            {
                if (oFilters.Count(row => row == sSelectedValue) > 1)
                {
                    MessageBox.Show("Filter already chosen.", "Duplicate Filter", MessageBoxButton.OK);
                    // Setting SelectedValue back changes the selection again, so the handler runs
                    // once more with the restored value. This time it has a removed item, so that
                    // list reloads with all items selected.
                    oFilter.SelectedValue = oLastItem.Code;
                    return false;
                }
            }
            return true;
        }

        private void LoadFilterList(string sName, string sQuery, bool bIsLoading)
        {
            // ExecuteSQLRecordsCompleted casts its user data back to a ListFilter to learn which
            // list box to fill and whether this is a load.
            var oParms = new ListFilter();
            oParms.Name = sName;
            oParms.Facility = App.CurrentFacility;
            oParms.Query = sQuery;
            oParms.IsLoading = bIsLoading;

            string sSql = string.Empty;
            // Each category reads active cod rows for one type letter, and only Cost Center and
            // Employee are narrowed to App.CurrentFacility. A category outside the switch, or a
            // null query, leaves sSql empty and no request is sent.
            switch (oParms.Query)
            {
                case "Cost Center":
                    // Quotes in the facility are doubled before it is embedded, e.g. A'B becomes
                    // A''B. A null facility is formatted as empty text.
                    sSql = string.Format("select code, name from cod where type ='a' and status = 'Y' and facility = '{0}' order by name", EscapeSqlValue(oParms.Facility));
                    break;
                case "Employee":
                    sSql = string.Format("select code, name from cod where type ='e' and status = 'Y' and facility = '{0}' order by name", EscapeSqlValue(oParms.Facility));
                    break;
                case "Equipment Type":
                    sSql = "select code, name from cod where type ='g' and status = 'Y' order by name";
                    break;
                case "Priority":
                    sSql = "select code, name from cod where type ='q' and status = 'Y' order by name";
                    break;
                case "Service Department":
                    sSql = "select code, name from cod where type ='v' and status = 'Y' order by name";
                    break;
                case "Work Order Type":
                    sSql = "select code, name from cod where type ='t' and status = 'Y' order by name";
                    break;
                case "Failure":
                    sSql = "select code, name from cod where type ='f' and status = 'Y' order by name";
                    break;
                case "Facility":
                    sSql = "select code, name from cod where type ='y' and status = 'Y' order by name";
                    break;
            }
            if (sSql != string.Empty)
            {
                var oParameters = new Dictionary<string, object>();
                // View.ID goes with the query, and the reply's ID is parsed in
                // ExecuteSQLRecordsCompleted.
                oParameters.Add("ID", View.ID);
                oParameters.Add("Sql", sSql);
                App.GetMainPage().Client.Process("ExecuteSQLRecords", oParameters, this, oParms);
            }
        }

        private static string EscapeSqlValue(string sValue)
        {
            // Null passes through unchanged, and string.Format renders it as an empty string.
            if (sValue == null)
            {
                return null;
            }
            return sValue.Replace("'", "''");
        }

        public void ExecuteSQLRecordsCompleted(ApiResponse oResponse, object oUserData)
        {
            var oParms = oUserData as ListFilter;
            // The reply must be a JSON object whose ID parses as a Guid and whose Data is a
            // string. Otherwise the cast or Guid.Parse throws.
            var oCollection = JsonConvert.DeserializeObject<Dictionary<string, object>>(oResponse.Json);
            Guid oID = Guid.Parse((string)oCollection["ID"]);

            var sData = (string)oCollection["Data"];
            string[][] aCodes = App.GetSqlRecords(sData);

            var oItemsSource = new System.Collections.ObjectModel.ObservableCollection<CodeItem>();
            // Row 0 of the parsed records is skipped, and each later row supplies the code in
            // column 0 and the name in column 1. For example, 4 rows yield 3 items.
            for (int i = 1; i < aCodes.Count(); i++)
            {
                CodeItem oCodeItem = new CodeItem();
                oCodeItem.Code = aCodes[i][0];
                oCodeItem.Name = aCodes[i][1];
                oItemsSource.Add(oCodeItem);
            }

            // The list box named in the request gets its ItemsSource replaced before any
            // selection, so SelectedItems refers to the new items.
            var oFilter = FindName(oParms.Name) as ListBox;
            oFilter.ItemsSource = oItemsSource;
            var oList = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Picks the saved codes that belong to this list box. A name that matches none of the
            // six keeps an empty collection, which leads to select all.
            if (oParms.Name == "Filter1List")
            {
                oList = View.NumericChart.Filter1List;
            }
            else if (oParms.Name == "Filter2List")
            {
                oList = View.NumericChart.Filter2List;
            }
            else if (oParms.Name == "Filter3List")
            {
                oList = View.NumericChart.Filter3List;
            }
            else if (oParms.Name == "Filter4List")
            {
                oList = View.NumericChart.Filter4List;
            }
            else if (oParms.Name == "Filter5List")
            {
                oList = View.NumericChart.Filter5List;
            }
            else if (oParms.Name == "Filter6List")
            {
                oList = View.NumericChart.Filter6List;
            }
            // On a load with saved codes, the selection is cleared and only codes found among the
            // new items are reselected. Saved codes that are no longer returned are dropped
            // without notice.
            if (oParms.IsLoading)
            {
                if (oList.Count > 0)
                {
                    oFilter.SelectedItems.Clear();
                    foreach (var sCode in oList) 
                    {
                        // Matching is on Code, the value OKButton_Click stores, not on Name.
                        var oItem = oFilter.Items.FirstOrDefault(row => ((CodeItem)row).Code == sCode) as CodeItem;
                        if (oItem != null)
                        {
                            oFilter.SelectedItems.Add(oItem);
                        }
                    }
                }
                else
                {
                    oFilter.SelectAll();
                }
            }
            else
            {
                // A category change made by the user starts with every item of the new list
                // selected.
                oFilter.SelectAll();
            }
        }

        public ChartView View
        {
            get { return m_oView; }
            set
            {
                m_oView = value;
                // Assigning View also points DataContext at its NumericChart, so XAML bindings
                // edit that object directly.
                DataContext = m_oView.NumericChart;
            }
        }
    }
}
