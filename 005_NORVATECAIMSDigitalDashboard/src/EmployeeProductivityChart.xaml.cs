/*
 * Sets up the option lists for an employee productivity chart's editor when it opens. OnOpened
 * first runs the base PredefinedChart opening logic. It then turns two fixed lists of names into
 * CodeItem collections, where each item's Name and Code hold the same text. The first list has
 * seven columns and feeds the four filter selectors. The second has six grouping levels and feeds
 * the target field selector. Both gauge explanation panels are then collapsed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class EmployeeProductivityChart : PredefinedCharts.PredefinedChart
    {
        public EmployeeProductivityChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the LayoutRoot grid declared in this control's XAML as the layout root the base
        /// class asks for.
        /// </summary>
        public override Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }

        protected override void OnOpened()
        {
            // The base class's opening logic runs before any of these selectors has its
            // ItemsSource assigned.
            base.OnOpened();

            List<string> cols = new List<string>();
            cols.Add("Equipment Type");
            cols.Add("Equipment Class");
            cols.Add("Service Department");
            cols.Add("Work Order Type");
            cols.Add("Manager");
            cols.Add("Employee");
            cols.Add("Response");

            ObservableCollection<CodeItem> fields = new ObservableCollection<CodeItem>();

            CodeItem oItem = new CodeItem();
            foreach (string s in cols)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                fields.Add(oItem);
            }
            // All four filters are bound to one shared collection instance, so each offers the
            // same seven items in the same order, from Equipment Type to Response.
            this.Filter1.ItemsSource = fields;
            this.Filter2.ItemsSource = fields;
            this.Filter3.ItemsSource = fields;
            this.Filter4.ItemsSource = fields;

            List<string> codes = new List<string>();
            codes.Add("Group");
            codes.Add("Facility");
            codes.Add("Equipment Class");
            codes.Add("Service Department");
            codes.Add("Employee");
            codes.Add("Manager");

            fields = new ObservableCollection<CodeItem>();
            foreach (string s in codes)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                fields.Add(oItem);
            }
            this.TargetField.ItemsSource = fields;

            this.GaugeExplanation.Visibility = Visibility.Collapsed;
            this.GaugeExplanationPMCM.Visibility = Visibility.Collapsed;
        }

    }
}
