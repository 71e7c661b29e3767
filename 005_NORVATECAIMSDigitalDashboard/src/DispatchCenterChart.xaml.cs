/*
 * Sets up the option lists and visible sections of a dispatch center chart when it opens. OnOpened
 * first runs the base step, then builds five code items whose name and code are the same text. It
 * gives that one collection to the four filter lists and the group-by list. Finally it hides the
 * facility section for the chart named "Reassignment Queue" and the grouping section for gauge
 * charts.
 */
using System;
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
    public partial class DispatchCenterChart : PredefinedChart
    {
        public DispatchCenterChart()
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
            items.Add("Employee");
            items.Add("Service Department");
            items.Add("Equipment Type");
            items.Add("Cost Center");
            items.Add("Facility");

            foreach (string item in items)
            {
                codeItem = new CodeItem();
                codeItem.Name = item;
                codeItem.Code = item;

                codeItems.Add(codeItem);
            }

            // All five controls share one collection instance, so any item added to it or removed
            // from it later would show in every list at once.
            Filter1.ItemsSource = codeItems;
            Filter2.ItemsSource = codeItems;
            Filter3.ItemsSource = codeItems;
            Filter4.ItemsSource = codeItems;
            GroupBy.ItemsSource = codeItems;

            // View is read only after base.OnOpened has run, and both checks are exact,
            // case-sensitive string matches.
            if(View.PredefinedChartName == "Reassignment Queue")
            {
                FacilitySection.Visibility = Visibility.Collapsed;
            }

            if (View.ChartType == "Gauge")
            {
                Group.Visibility = Visibility.Collapsed;
            }
        }
    }
}
