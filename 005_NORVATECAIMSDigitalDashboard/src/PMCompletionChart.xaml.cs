/*
 * A predefined chart that, when opened, fills its filter, group-by and data-format item lists with
 * fixed option names. It then hides whichever control does not apply to the current chart type.
 * Each option becomes a CodeItem whose Name and Code hold the same string. OnDataFormatChecked
 * keeps the three data-format radio buttons mutually exclusive by clearing the other two whenever
 * one becomes checked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.IO.IsolatedStorage;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class PMCompletionChart : PredefinedChart
    {
        public PMCompletionChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overrides the base member to hand back this chart's LayoutRoot grid from the XAML.
        /// </summary>
        public override Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }

        /// <summary>
        /// Runs the base open logic first, then builds one collection per group of controls.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();

            List<string> data1 = new List<string>();
            data1.Add("Cost Center");
            data1.Add("Employee");
            data1.Add("Equipment Function");
            data1.Add("Equipment Type");
            data1.Add("Manager");
            data1.Add("Manufacturer");
            data1.Add("Priority");
            data1.Add("Provider");
            data1.Add("Service Department");
            data1.Add("Work Order Type");
            data1.Add("Work Order Status");

            ObservableCollection<CodeItem> list = new ObservableCollection<CodeItem>();
            CodeItem item = new CodeItem();
            // Name and Code both get the display text, so picking "Priority" yields Code
            // "Priority" as well.
            foreach (string dataItem in data1)
            {
                item = new CodeItem();
                item.Name = dataItem;
                item.Code = dataItem;
                list.Add(item);
            }

            // Filter1 and Filter2 are given the same collection instance, so any change made to it
            // would show in both lists.
            Filter1.ItemsSource = list;
            Filter2.ItemsSource = list;

            List<string> data2 = new List<string>();
            data2.Add("Assigned To");
            data2.Add("Manager");
            data2.Add("Cost Center");
            data2.Add("Equipment Type");
            data2.Add("Manufacturer");
            data2.Add("Priority");
            data2.Add("Service Department");
            data2.Add("Work Order Type");
            data2.Add("Work Order Status");

            // A new collection is created for each group so that later groups never add items to
            // the filter list.
            list = new ObservableCollection<CodeItem>();
            foreach (string dataItem in data2)
            {
                item = new CodeItem();
                item.Name = dataItem;
                item.Code = dataItem;
                list.Add(item);
            }

            GroupBy.ItemsSource = list;

            List<string> data3 = new List<string>();
            data3.Add("Closed");
            data3.Add("Completed");
            data3.Add("Open");

            list = new ObservableCollection<CodeItem>();
            foreach (string dataItem in data3)
            {
                item = new CodeItem();
                item.Name = dataItem;
                item.Code = dataItem;
                list.Add(item);
            }

            // The Number and Average options share one collection of Closed, Completed and Open.
            DataFormatNumberOption.ItemsSource = list;
            DataFormatAverageOption.ItemsSource = list;

            List<string> data4 = new List<string>();
            data4.Add("Day");
            data4.Add("Month");
            data4.Add("Week");
            data4.Add("Year");

            list = new ObservableCollection<CodeItem>();
            foreach (string dataItem in data4)
            {
                item = new CodeItem();
                item.Name = dataItem;
                item.Code = dataItem;
                list.Add(item);
            }

            // The period options appear in the order added: Day, Month, Week, Year.
            DataFormatAverageOptionPer.ItemsSource = list;

            List<string> data5 = new List<string>();
            data5.Add("Closed vs. Completed");
            data5.Add("Open vs. Closed");
            data5.Add("Open vs. Completed");

            list = new ObservableCollection<CodeItem>();
            foreach (string dataItem in data5)
            {
                item = new CodeItem();
                item.Name = dataItem;
                item.Code = dataItem;
                list.Add(item);
            }

            DataFormatPercentageOption.ItemsSource = list;

            // For a Gauge chart the Group control is collapsed. For any other value, including
            // null, IsShowOdometer is collapsed instead, since string == with null is false.
            if (View.ChartType == "Gauge")
                Group.Visibility = Visibility.Collapsed;
            else
                IsShowOdometer.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Shared by the three data-format radio buttons; the sender's Name decides which two
        /// siblings to clear.
        /// </summary>
        private void OnDataFormatChecked(object sender, RoutedEventArgs e)
        {
            RadioButton currentButton = sender as RadioButton;
            // Acts only when the sender is now checked; an unchecked sender leaves the other
            // buttons as they are.
            if (currentButton.IsChecked.Value == true)
            {
                // Example: checking IsDataFormatAverage sets IsDataFormatNumber and
                // IsDataFormatPercentage to false, while a name matching none of the three changes
                // nothing.
                if (currentButton.Name == "IsDataFormatNumber")
                {
                    IsDataFormatAverage.IsChecked = false;
                    IsDataFormatPercentage.IsChecked = false;
                }
                else if (currentButton.Name == "IsDataFormatAverage")
                {
                    IsDataFormatNumber.IsChecked = false;
                    IsDataFormatPercentage.IsChecked = false;
                }
                else if (currentButton.Name == "IsDataFormatPercentage")
                {
                    IsDataFormatNumber.IsChecked = false;
                    IsDataFormatAverage.IsChecked = false;
                }
            }
        }
    }
}
