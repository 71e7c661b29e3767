/*
 * When the chart opens, fills its four filter drop-downs with one shared list of seven field names
 * and its target field drop-down with a second list of seven. Each CodeItem uses the same text for
 * Name and Code, so the shown text is also the stored value. GetLayoutRoot returns the LayoutRoot
 * grid built by InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class EquipmentUptimeChart : PredefinedChart
    {
        #region constructors
        public EquipmentUptimeChart()
        {
            InitializeComponent();
        }
        #endregion

        #region overrides -----------------------------------------------------------
        public override Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }
        #endregion

        #region events --------------------------------------------------------------
        protected override void OnOpened()
        {
            // The base opening logic runs before any drop-down gets its items.
            base.OnOpened();

            List<string> lFilter = new List<string>();
            lFilter.Add("Equipment Type");
            lFilter.Add("Equipment Class");
            lFilter.Add("Service Department");
            lFilter.Add("Work Order Type");
            lFilter.Add("Manager");
            lFilter.Add("Building");
            lFilter.Add("Cost Center");

            CodeItem oCode;
            ObservableCollection<CodeItem> oCodes = new ObservableCollection<CodeItem>();
            foreach (string sCode in lFilter)
            {
                oCode = new CodeItem();
                oCode.Name = sCode;
                // Name and Code are identical, so whichever one a drop-down binds to, the field
                // name is what it shows and what is read back.
                oCode.Code = sCode;
                oCodes.Add(oCode);

            }
            
            // All four filters are bound to the same collection instance, so an item added to or
            // removed from it would appear in or vanish from every filter at once. Each control
            // still keeps its own selection.
            Filter1.ItemsSource = oCodes;
            Filter2.ItemsSource = oCodes;
            Filter3.ItemsSource = oCodes;
            Filter4.ItemsSource = oCodes;

            List<string> lTargetFilter = new List<string>();
            lTargetFilter.Add("Group");
            lTargetFilter.Add("Facility");
            lTargetFilter.Add("Equipment Class");
            lTargetFilter.Add("Service Department");
            lTargetFilter.Add("Manager");
            lTargetFilter.Add("Building");
            lTargetFilter.Add("Cost Center");

            // The target choices get a collection of their own.
            oCodes = new ObservableCollection<CodeItem>();
            // The target list has "Group" and "Facility", which the filters lack, and it leaves
            // out "Equipment Type" and "Work Order Type", which the filters have.
            foreach (string sCode in lTargetFilter)
            {
                oCode = new CodeItem();
                oCode.Name = sCode;
                oCode.Code = sCode;
                oCodes.Add(oCode);
            }
            // TargetField is the only control bound to this second collection.
            TargetField.ItemsSource = oCodes;
        }
        #endregion
    }
}
