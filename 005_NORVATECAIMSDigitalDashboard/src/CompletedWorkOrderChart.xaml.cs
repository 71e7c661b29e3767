/*
 * Sets up the option lists for a completed-work-order chart's settings panel when it opens.
 * OnOpened first runs the base behaviour, then fills two filter pickers from one shared list of
 * ten names and the group-by picker from a separate list of nine. It hides the grouping section
 * when the view's chart type is Gauge. Each option uses the same text for its display name and its
 * code.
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
    public partial class CompletedWorkOrderChart : PredefinedChart
    {

        public CompletedWorkOrderChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the root grid declared in the XAML, so callers going through the PredefinedChart
        /// override get this chart's layout.
        /// </summary>
        public override Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }


        protected override void OnOpened()
        {
            base.OnOpened();

            // The filter names are fixed here, and each string becomes both Name and Code, so
            // whatever reads a selection sees exactly this text, such as "Work Order Type".
            List<string> availableFilters = new List<string>();
            availableFilters.Add("Cost Center");
            availableFilters.Add("Employee");
            availableFilters.Add("Equipment Type");
            availableFilters.Add("Failure");
            availableFilters.Add("Manager");
            availableFilters.Add("Manufacturer");
            availableFilters.Add("Priority");
            availableFilters.Add("Provider");
            availableFilters.Add("Service Department");
            availableFilters.Add("Work Order Type");

            ObservableCollection<CodeItem> availSelect2 = new ObservableCollection<CodeItem>();
            CodeItem tempCodeItem = new CodeItem();

            foreach (string row in availableFilters)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                availSelect2.Add(tempCodeItem);
            }

            // Filter1 and Filter2 are bound to the same collection instance, so any item added to
            // it or removed from it later shows up in both pickers.
            Filter1.ItemsSource = availSelect2;
            Filter2.ItemsSource = availSelect2;


            List<string> availableGroup = new List<string>();
            availableGroup.Add("Assigned To");
            availableGroup.Add("Manager");
            availableGroup.Add("Cost Center");
            availableGroup.Add("Equipment Type");
            availableGroup.Add("Manufacturer");
            availableGroup.Add("Priority");
            availableGroup.Add("Service Department");
            availableGroup.Add("Work Order Type");
            availableGroup.Add("Failure");


            // A new collection is made rather than clearing the old one, because clearing it would
            // also empty Filter1 and Filter2.
            availSelect2 = new ObservableCollection<CodeItem>();

            foreach (string row in availableGroup)
            {
                tempCodeItem = new CodeItem();
                tempCodeItem.Name = row;
                tempCodeItem.Code = row;
                availSelect2.Add(tempCodeItem);
            }

            GroupBy.ItemsSource = availSelect2;

            // The comparison is exact and case-sensitive, so any other value, including "gauge",
            // keeps the grouping section visible.
            if (this.View.ChartType == "Gauge")
            {
                Group.Visibility = System.Windows.Visibility.Collapsed;
            }
        }



    }
}
