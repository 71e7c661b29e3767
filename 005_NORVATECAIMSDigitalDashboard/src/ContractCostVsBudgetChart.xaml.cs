/*
 * Fills a contract cost versus budget chart's dropdowns with fixed choices when it opens. OnOpened
 * builds CodeItem objects whose Name and Code are the same text, binds one collection to the four
 * filter controls and a second to GroupBy, and collapses Group when the view's ChartType is
 * "Gauge".
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public partial class ContractCostVsBudgetChart : PredefinedCharts.PredefinedChart
    {
		public ContractCostVsBudgetChart()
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

            // Filter1 to Filter4 share this one collection, so they list the same four fields and
            // any change to it would appear in all four.
            ObservableCollection<CodeItem> ListDataItems = new ObservableCollection<CodeItem>();
            CodeItem oCodeItem = new CodeItem();

            List<string> listFilter1 = new List<string>();
            listFilter1.Add("Service Department");
            listFilter1.Add("Requesting Department");
            listFilter1.Add("Supplier");
            
            listFilter1.Add("Control ID");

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
            listGroupBy.Add("Service Department");
            listGroupBy.Add("Facility");
            listGroupBy.Add("Supplier");
            listGroupBy.Add("Requesting Department");
            listGroupBy.Add("Control ID"); 
            
            // A fresh collection keeps the filters' items apart from the grouping choices, which
            // add Facility to the filter fields.
            ListDataItems = new ObservableCollection<CodeItem>();
            foreach (var sName in listGroupBy)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                // No method here changes IsEnabled afterwards, so all five grouping choices stay
                // selectable.
                oCodeItem.IsEnabled = true;
                ListDataItems.Add(oCodeItem);
            }
            
            this.GroupBy.ItemsSource = ListDataItems;

            if (View.ChartType == "Gauge")
            {
                Group.Visibility = Visibility.Collapsed;
            }
        }
        
	}

   
    
}
