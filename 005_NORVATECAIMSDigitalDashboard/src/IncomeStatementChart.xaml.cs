/*
 * Prepares the income statement chart's editor when it opens, filling its selectors and hiding
 * controls that do not suit the chart type. After the base opening logic, the two filterable
 * columns become CodeItems for both filters, with Name and Code both set to the column text. Three
 * grouping choices, led by "All", are shared by GroupBy and TargetField. A gauge chart hides
 * Display and Group, and any other type hides Report and the control returned by GetTargetCode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class IncomeStatementChart : PredefinedCharts.PredefinedChart
    {
        public IncomeStatementChart()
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

            List<string> cols = new List<string>();
            cols.Add("Account Code");
            cols.Add("Facility/Cost Center Code");

            ObservableCollection<CodeItem> fields = new ObservableCollection<CodeItem>();

            CodeItem oItem = new CodeItem();
            foreach (string s in cols)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                fields.Add(oItem);
            }
            this.Filter1.ItemsSource = fields;
            this.Filter2.ItemsSource = fields;

            List<string> codes = new List<string>();
            codes.Add("All");
            codes.Add("Facility/Cost Center Code");
            codes.Add("Account Code/Description");

            fields = new ObservableCollection<CodeItem>();
            foreach (string s in codes)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                fields.Add(oItem);
            }
            this.GroupBy.ItemsSource = fields;
            this.TargetField.ItemsSource = fields;

            // The match is exact and case-sensitive, so only the string "Gauge" takes this branch;
            // every other value, null included, goes to the else branch.
            if (this.View.ChartType == "Gauge")
            {
                this.Display.Visibility = Visibility.Collapsed;
                this.Group.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Report.Visibility = Visibility.Collapsed;
                this.GetTargetCode().Visibility = Visibility.Collapsed;
            }
        }
    }
}
