/*
 * Fills the chart's selection lists when it opens and hides the grouping area for gauge charts.
 * One fixed list of field names is turned into name/code items and shared by the three filter
 * selectors. A second, different list feeds the group-by selector. After that, the view's chart
 * type decides whether the Group element stays visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;
using NORVATEC.AIMS.DigitalDashboard;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class PMCarryoverChart : PredefinedChart
    {
        public PMCarryoverChart()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the grid named LayoutRoot that the XAML declares.
        /// </summary>
        public override Grid GetLayoutRoot()
        {
            return this.LayoutRoot;  
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            List<string> items = new List<string>();
            items.Add("Cost Center");
            items.Add("Employee");
            items.Add("Equipment Type");
            items.Add("Manager");
            items.Add("Priority");
            items.Add("Service Department");
            items.Add("Work Order Status");

            // Each field name becomes a CodeItem whose Name and Code are the same string, so the
            // code stored for a selection equals its displayed text.
            ObservableCollection<CodeItem> itemlist = new ObservableCollection<CodeItem>();
            CodeItem tempitem = new CodeItem();
            foreach (string item in items)
            {
                tempitem = new CodeItem();
                tempitem.Name = item;
                tempitem.Code = item;
                itemlist.Add(tempitem);
            }
            // All three filters get the same collection instance, so any change made to this
            // collection later shows up in every filter at once.
            this.Filter1.ItemsSource = itemlist;
            this.Filter2.ItemsSource = itemlist;
            this.Filter3.ItemsSource = itemlist;

            items = new List<string>();
            items.Add("Equipment Type");
            items.Add("Service Department");
            items.Add("Employee");
            items.Add("Manager");
            items.Add("Priority");
            items.Add("Cost Center");
            items.Add("Facility");
            items.Add("Work Order Type");


            // A new collection is created instead of reusing the filter one, so the group-by list
            // stays separate. It adds Facility and Work Order Type and leaves out Work Order
            // Status.
            itemlist = new ObservableCollection<CodeItem>();
            foreach (string item in items)
            {
                tempitem = new CodeItem();
                tempitem.Name = item;
                tempitem.Code = item;
                itemlist.Add(tempitem);
            }
            this.GroupBy.ItemsSource = itemlist;


            // This is an exact, case-sensitive string comparison. Only a chart type of exactly
            // "Gauge" collapses the Group element; any other value leaves it as the XAML set it.
            if (View.ChartType == "Gauge")
            {
                Group.Visibility = Visibility.Collapsed;
            }
        }
    }
}
