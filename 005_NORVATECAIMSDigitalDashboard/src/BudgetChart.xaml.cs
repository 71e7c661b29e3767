/*
 * Fills a chart's filter and grouping dropdowns with fixed choices when it opens, and lets the
 * yearly, quarterly and monthly groupings be chosen only for a whole-year period. OnOpened builds
 * CodeItem objects whose Name and Code are the same text. It binds one collection to the four
 * filter controls and another to GroupBy, collapses Group for gauge views, then calls UpdateUI.
 * The selection-changed handler runs UpdateUI again, which reads Period and GroupBy and enables or
 * disables the three time-based GroupBy items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public partial class BudgetChart : PredefinedCharts.PredefinedChart
    {
		public BudgetChart()
		{
			this.InitializeComponent();
            
		}

        /// 
        /// Get the root object for the populating controls
        /// 
        /// LayoutRoot 
        public override Grid GetLayoutRoot()
        {
          return this.LayoutRoot;
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            
            // One collection instance feeds all four filter controls; the variable is pointed at a
            // new collection, not cleared, before the group-by list is built, so the filters keep
            // their items.
            ObservableCollection<CodeItem> ListDataItems = new ObservableCollection<CodeItem>();
            CodeItem oCodeItem = new CodeItem();

            List<string> listFilter1 = new List<string>();
            listFilter1.Add("Employee");
            listFilter1.Add("Service Department");
            listFilter1.Add("Equipment Type");
            listFilter1.Add("Cost Center");
            listFilter1.Add("Facility");

            foreach (var sName in listFilter1)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                ListDataItems.Add(oCodeItem);
            }

            this.Filter1.ItemsSource = ListDataItems;
            this.Filter2.ItemsSource = ListDataItems;
            this.Filter3.ItemsSource = ListDataItems;
            this.Filter4.ItemsSource = ListDataItems;


            List<string> listGroupBy = new List<string>();
            listGroupBy.Add("Equipment Type");
            listGroupBy.Add("Cost Center");
            listGroupBy.Add("Yearly");
            listGroupBy.Add("Quarterly");
            listGroupBy.Add("Monthly"); 
            




            ListDataItems = new ObservableCollection<CodeItem>();
            foreach (var sName in listGroupBy)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                oCodeItem.IsEnabled = true;
                ListDataItems.Add(oCodeItem);
            }
            
            this.GroupBy.ItemsSource = ListDataItems;

            if (View.ChartType == "Gauge")
            {
                Group.Visibility = Visibility.Collapsed;
            }

            // Called only after GroupBy.ItemsSource is set, so the loop in UpdateUI finds the
            // items to enable or disable.
            UpdateUI();
        }

       

        private void OnPeriodChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            var sPeriod = (string)Period.SelectedValue;
            var sGroupBy = (string)GroupBy.SelectedValue;
            bool bValue = false;

            // Only "Current Year" and "Prior Year" allow the time-based groupings; any other
            // period, including no selection (null), turns them off.
            if (sPeriod == "Current Year" || sPeriod == "Prior Year")
                bValue = true;
            else
            {
                bValue = false;
                if (sGroupBy == "Yearly" || sGroupBy == "Quarterly" || sGroupBy == "Monthly")
                {
                    // The selection moves off a time-based choice before that item is disabled, so
                    // GroupBy is not left on a disabled item: a non-year period with "Monthly"
                    // selected ends on "Equipment Type".
                    GroupBy.SelectedValue = "Equipment Type";
                }
            }

            // Items are matched by Name; every item in GroupBy must be a CodeItem or the loop's
            // cast throws.
            foreach (CodeItem oItem in GroupBy.Items)
            {             


                if (oItem.Name == "Yearly" || oItem.Name == "Quarterly" || oItem.Name == "Monthly")
                {
                    oItem.IsEnabled = bValue;                    
                }
            }   
        }
	}

   
    
}
