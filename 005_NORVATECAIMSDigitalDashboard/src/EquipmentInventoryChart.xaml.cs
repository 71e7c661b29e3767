/*
 * Fills an equipment inventory chart's dropdowns with fixed choices when it opens. OnOpened builds
 * CodeItem objects whose Name and Code are the same text, in four separate collections: one shared
 * by the three filter controls, then date types, cost types and grouping fields. Each list gets a
 * fresh collection, so reusing the local variable leaves earlier controls bound to their own
 * items. The Group element is collapsed when the view's ChartType is "Gauge".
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
	public partial class EquipmentInventoryChart : PredefinedCharts.PredefinedChart
    {
		public EquipmentInventoryChart()
		{
			// Creates the XAML's named elements, so it must run before OnOpened uses Filter1,
			// DateType, CostType, GroupBy or Group.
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

            // Six filter fields; Filter1 to Filter3 share the one collection built from them, so
            // all three show the same choices.
            List<string> listFilter = new List<string>();
            listFilter.Add("Facility");
            listFilter.Add("Building");
            listFilter.Add("Cost Center");
            listFilter.Add("Equipment Type");
            listFilter.Add("Equipment Status");
            listFilter.Add("Condition");

            ObservableCollection<CodeItem> ListDataItems = new ObservableCollection<CodeItem>();
            CodeItem oCodeItem = new CodeItem();

            foreach (var sName in listFilter)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                ListDataItems.Add(oCodeItem);
            }

            this.Filter1.ItemsSource = ListDataItems;
            this.Filter2.ItemsSource = ListDataItems;
            this.Filter3.ItemsSource = ListDataItems;


            List<string> listDateType = new List<string>();
            listDateType.Add("Status Date");            
            listDateType.Add("Condition Date");
            listDateType.Add("In Service Date");
            listDateType.Add("Purchase Date");
            listDateType.Add("Location Date");
            listDateType.Add("Inventory Date");

            // A new collection each time: clearing the old one instead would also empty the
            // filters still bound to it.
            ListDataItems = new ObservableCollection<CodeItem>();
            foreach (var sName in listDateType)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                // IsEnabled is not set on any item in this method, so each keeps whatever value
                // CodeItem starts with.
                ListDataItems.Add(oCodeItem);
            }

            this.DateType.ItemsSource = ListDataItems;

            List<string> listCostType = new List<string>();
            listCostType.Add("Replacement Cost");
            listCostType.Add("Salvage Value");
            listCostType.Add("Purchase Cost");


            ListDataItems = new ObservableCollection<CodeItem>();
            foreach (var sName in listCostType)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                ListDataItems.Add(oCodeItem);
            }

            this.CostType.ItemsSource = ListDataItems;

           

            // Compared with the filter fields, the grouping choices add Manufacturer and omit
            // Equipment Status and Condition.
            List<string> listGroupBy = new List<string>();
            listGroupBy.Add("Facility");
            listGroupBy.Add("Building");
            listGroupBy.Add("Cost Center");
            listGroupBy.Add("Equipment Type");
            listGroupBy.Add("Manufacturer");
            


            ListDataItems = new ObservableCollection<CodeItem>();
            foreach (var sName in listGroupBy)
            {
                oCodeItem = new CodeItem();
                oCodeItem.Name = sName;
                oCodeItem.Code = sName;
                ListDataItems.Add(oCodeItem);
            }
            
            this.GroupBy.ItemsSource = ListDataItems;

            // The check is exact, case-sensitive text, so any other ChartType value leaves Group
            // visible.
            if (View.ChartType == "Gauge")
            {
                Group.Visibility = Visibility.Collapsed;
            }
           

        }

	}

   
    
}
