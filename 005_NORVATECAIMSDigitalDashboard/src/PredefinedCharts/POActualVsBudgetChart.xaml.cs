/*
 * Sets up a predefined purchase order actual-versus-budget chart by filling its option lists when
 * it opens and showing the controls that fit its chart type. Four filter boxes share one list of
 * five codes, target field and grouping share a second list of four fields, and each item uses the
 * same text for Name and Code. Non-gauge charts reveal the grouping panel; gauges reveal the
 * report, target code and gauge explanation controls instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.DataVisualization.Charting;
using ComponentArt.Silverlight.DataVisualization.Gauges;

namespace NORVATEC.AIMS.DigitalDashboard.PredefinedCharts
{
    public partial class POActualVsBudgetChart : PredefinedChart
    {
        public POActualVsBudgetChart()
        {
            InitializeComponent();
        }

        #region Public Methods

        /// <summary>
        /// Gives the base PredefinedChart this chart's root grid from the XAML.
        /// </summary>
        public override System.Windows.Controls.Grid GetLayoutRoot()
        {
            return LayoutRoot;
        }

        #endregion

        protected override void OnOpened()
        {
            base.OnOpened();

            // Populate the filter combo boxes with default codes.
            ObservableCollection<CodeItem> codes = new ObservableCollection<CodeItem>();
            CodeItem oItem = new CodeItem();

            List<string> sCodes = new List<string>();
            sCodes.Add("Account");
            sCodes.Add("Classification");
            sCodes.Add("Cost Center");
            sCodes.Add("Equipment Type");
            sCodes.Add("Budget Facility");

            foreach (string sCode in sCodes)
            {
                oItem = new CodeItem();
                oItem.Name = sCode;
                oItem.Code = sCode;

                codes.Add(oItem);
            }

            // All four filters receive the same collection instance, so adding or removing an item
            // there would show in every filter.
            Filter1.ItemsSource = codes;
            Filter2.ItemsSource = codes;
            Filter3.ItemsSource = codes;
            Filter4.ItemsSource = codes;

            List<string> sFields = new List<string>();
            sFields.Add("Cost Center");
            sFields.Add("Account");
            sFields.Add("Equipment Type");
            sFields.Add("Classification");

            // Setup fields.
            codes = new ObservableCollection<CodeItem>();
            // A new collection was created above rather than clearing the old one, so the filters
            // keep their five codes.
            foreach (string sField in sFields)
            {
                oItem = new CodeItem();
                oItem.Name = sField;
                oItem.Code = sField;

                codes.Add(oItem);
            }

            TargetField.ItemsSource = codes;
            GroupBy.ItemsSource = codes;

            // Any chart type other than exactly "Gauge" gets the grouping panel.
            if (View.ChartType != "Gauge")
            {
                Group.Visibility = Visibility.Visible;
            }
            else
            {
                Report.Visibility = Visibility.Visible;
                GetTargetCode().Visibility = Visibility.Visible;
                GaugeExplanation.Visibility = Visibility.Visible;
            }
        }
    }
}
