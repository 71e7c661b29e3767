/*
 * Sets up a dispatch status chart when it opens. After the base OnOpened step, it builds one
 * collection of five code items, each using the same text as its name and code, and binds that
 * collection to the four filters and the group-by list. For gauge charts the grouping section is
 * collapsed. No section is hidden by chart name here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class DispatchStatusChart : PredefinedChart
    {
        public DispatchStatusChart()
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
            ObservableCollection<CodeItem> codeItems = new ObservableCollection<CodeItem>();
            CodeItem codeItem = new CodeItem();
            List<string> items = new List<string>();
            items.Add("Dispatch Region");
            items.Add("Facility");
            items.Add("Cost Center");
            items.Add("Employee");
            items.Add("Priority");

            foreach (string item in items)
            {
                codeItem = new CodeItem();
                codeItem.Name = item;
                codeItem.Code = item;

                codeItems.Add(codeItem);
            }

            // One shared collection backs all five lists, so they offer the same choices in the
            // same order.
            Filter1.ItemsSource = codeItems;
            Filter2.ItemsSource = codeItems;
            Filter3.ItemsSource = codeItems;
            Filter4.ItemsSource = codeItems;
            GroupBy.ItemsSource = codeItems;

            if (View.ChartType == "Gauge")
            {
                Group.Visibility = Visibility.Collapsed;
            }
        }
    }
}
