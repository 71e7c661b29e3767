/*
 * Populates the option pickers of a work-order aging chart's settings panel when it opens. After
 * the base OnOpened runs, four filter pickers share one collection of eight names and the group-by
 * picker gets its own collection of four. The grouping section is collapsed for Gauge charts. Each
 * option's display name and code are the same string.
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
    public partial class WorkOrderAgingChart : PredefinedChart
    {

        public WorkOrderAgingChart()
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
            availableFilters.Add("Employee");
            availableFilters.Add("Service Department");
            availableFilters.Add("Work Order Type");
            availableFilters.Add("Work Order Status");
            availableFilters.Add("Cost Center");
            availableFilters.Add("Facility");
            availableFilters.Add("Priority");
            availableFilters.Add("Building");

            foreach (string row in availableFilters)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                availSelect2.Add(tempCodeItem);
            }

            // Sharing one instance across Filter1 through Filter4 means they always list the same
            // eight options in the same order.
            Filter1.ItemsSource = availSelect2;
            Filter2.ItemsSource = availSelect2;
            Filter3.ItemsSource = availSelect2;
            Filter4.ItemsSource = availSelect2;

            List<string> availableGroup = new List<string>();
            availableGroup.Add("Building");
            availableGroup.Add("Cost Center");
            availableGroup.Add("Service Department");
            availableGroup.Add("Employee");


            // A new collection is used rather than clearing the old one, so the four filter
            // pickers keep their eight entries.
            availSelect2 = new ObservableCollection<CodeItem>();

            foreach (string row in availableGroup)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                availSelect2.Add(tempCodeItem);
            }

            GroupBy.ItemsSource = availSelect2;

            // The match is exact: a chart type of "Gauge" hides grouping, and any other value
            // leaves it shown.
            if (this.View.ChartType == "Gauge")
            {
                Group.Visibility = System.Windows.Visibility.Collapsed;
            }
        }



    }
}
