/*
 * Fills the option pickers of a contract chart's settings panel when it opens. After the base
 * OnOpened runs, four filter pickers share one list of five names. Separate new collections then
 * feed the date-type, cost-type and group-by pickers, and the grouping section is hidden when the
 * chart type is Gauge. Option text doubles as the code, so the strings here are exactly what a
 * selection carries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class ContractMainChart : PredefinedChart
    {

        public ContractMainChart()
        {
            InitializeComponent();
        }

        public override Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            ObservableCollection<CodeItem> availSelect2 = new ObservableCollection<CodeItem>();
            CodeItem tempCodeItem = new CodeItem();

            List<string> availableFilters = new List<string>();
            availableFilters.Add("Building");
            availableFilters.Add("Cost Center");
            availableFilters.Add("Equipment Type");
            availableFilters.Add("Provider");
            availableFilters.Add("Control ID");

            foreach (string row in availableFilters)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                availSelect2.Add(tempCodeItem);
            }
            
            // All four filter pickers share this single instance, so they always offer the same
            // five options and all see any later change to it.
            Filter1.ItemsSource = availSelect2;
            Filter2.ItemsSource = availSelect2;
            Filter3.ItemsSource = availSelect2;
            Filter4.ItemsSource = availSelect2;

            //Date Type:
            List<string> availableDateType = new List<string>();
            // Date-type and group-by items set IsEnabled to true explicitly, while cost-type items
            // keep whatever CodeItem sets by default.
            availableDateType.Add("Contract Start Date");

            availableDateType.Add("Contract Review Date");
            availableDateType.Add("Contract Termination Date");
            availableDateType.Add("Equipment Status Date");

            // Reassigning to a fresh collection leaves the filter pickers bound to the previous
            // one untouched; clearing it instead would wipe out their options.
            availSelect2 = new ObservableCollection<CodeItem>();

            foreach (string row in availableDateType)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                tempCodeItem.IsEnabled = true;
                availSelect2.Add(tempCodeItem);

            }
            
            DateType.ItemsSource = availSelect2;

            //Cost Type:
            List<string> availableCostType = new List<string>();
            // There are three cost measures, and the chosen string, for example "Total Applied
            // Cost", is also the value passed on as Code.
            availableCostType.Add("Parts Cost");
            availableCostType.Add("Labor Cost");
            availableCostType.Add("Total Applied Cost");

            availSelect2 = new ObservableCollection<CodeItem>();

            foreach (string row in availableCostType)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                availSelect2.Add(tempCodeItem);

            }

            CostType.ItemsSource = availSelect2;

            // The group-by list holds the same five names as the filters, but in its own
            // collection, so changing the items of one picker's list does not touch the other's.
            List<string> availableGroup = new List<string>();
            availableGroup.Add("Building");
            availableGroup.Add("Cost Center");
            availableGroup.Add("Equipment Type");
            availableGroup.Add("Provider");
            availableGroup.Add("Control ID");


            availSelect2 = new ObservableCollection<CodeItem>();

            foreach (string row in availableGroup)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                tempCodeItem.IsEnabled = true;
                availSelect2.Add(tempCodeItem);
            
            }

            GroupBy.ItemsSource = availSelect2;

            // Only an exact, case-sensitive "Gauge" match collapses the grouping section.
            if (this.View.ChartType == "Gauge")
            {
                Group.Visibility = System.Windows.Visibility.Collapsed;
            }
        }



    }
}
