/*
 * Code-behind for an open versus completed chart. Once the chart is opened, it fills the three
 * filter drop-downs and the group-by drop-down with fixed lists of CodeItem entries whose Name and
 * Code carry the same text. It hides the group-by panel when the view's chart type is a gauge.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Collections.ObjectModel;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class OpenVsCompletedChart : PredefinedChart
    {
        public OpenVsCompletedChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the base class the root Grid named in the XAML markup, which InitializeComponent
        /// connects in the constructor.
        /// </summary>
        public override Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }

        /// <summary>
        /// Runs the base class's opening steps first. Every call builds fresh collections, so
        /// opening again replaces the drop-down sources rather than adding to them.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();

            List<string> selectedFilter = new List<string>();
            selectedFilter.Add("Cost Center");
            selectedFilter.Add("Employee");
            selectedFilter.Add("Equipment Type");
            selectedFilter.Add("Manager");
            selectedFilter.Add("Priority");
            selectedFilter.Add("Service Department");
            selectedFilter.Add("Work Order Status");
            selectedFilter.Add("Work Order Type");

            ObservableCollection<CodeItem> codeitems = new ObservableCollection<CodeItem>();
            CodeItem codeitem = new CodeItem();
            
            foreach (string selectedItem in selectedFilter)
            {
                codeitem = new CodeItem();
                codeitem.Name = selectedItem;
                codeitem.Code = selectedItem;
                codeitems.Add(codeitem);
            }
            // All three filter boxes share one collection instance, so each offers the same eight
            // entries in the same order.
            Filter1.ItemsSource = codeitems;
            Filter2.ItemsSource = codeitems;
            Filter3.ItemsSource = codeitems;

            List<string> groupByOptions = new List<string>();
            groupByOptions.Add("Equipment Type");
            groupByOptions.Add("Service Department");
            groupByOptions.Add("Employee");
            groupByOptions.Add("Manager");
            groupByOptions.Add("Priority");
            groupByOptions.Add("Cost Center");
            groupByOptions.Add("Facility");
            groupByOptions.Add("Work Order Type");

            // A separate collection is made for grouping. It keeps the group-by list apart from
            // the filters' shared one, adds Facility, and leaves out Work Order Status.
            codeitems = new ObservableCollection<CodeItem>();
            foreach (string groupByOption in groupByOptions)
            {
                codeitem = new CodeItem();
                codeitem.Name = groupByOption;
                codeitem.Code = groupByOption;
                codeitems.Add(codeitem);
            }
            GroupBy.ItemsSource = codeitems;

            //If Chart type is Gauge, hide Group by option..
            //Gauge should not contain Group by option..
            if (View.ChartType == "Gauge")
                Group.Visibility = Visibility.Collapsed;
        }
    }
}
