/*
 * Fills the labor chart's drop-downs and shows or hides its gauge explanation panels when the
 * chart opens. OnOpened runs the base handling first. It then builds a list of group-by choices,
 * adding Employee only for two named predefined charts, and a separate list of target choices.
 * Each choice becomes a CodeItem whose Name and Code are the same text. Finally both explanation
 * panels are hidden, and at most one is shown again, only for a gauge whose chart name matches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class LaborChart : PredefinedChart
    {
        // LayoutRoot
        public override Grid GetLayoutRoot()
        {
            // Returns the Grid named LayoutRoot in the XAML, so the base chart can reach this
            // chart's root element.
            return LayoutRoot;
        }

        public LaborChart()
        {
            // Must run first, because it creates LayoutRoot, the filter boxes and the panels that
            // the other members use.
            InitializeComponent();
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            List<string> cBy = new List<string>();
            cBy.Add("Equipment Type");
            cBy.Add("Equipment Class");
            cBy.Add("Service Department");
            cBy.Add("Work Order Type");
            cBy.Add("Manager");
            // Employee becomes a sixth group-by choice only for these two chart names; every other
            // chart gets the five above.
            if (this.View.PredefinedChartName == "Productivity By Employee" ||
                this.View.PredefinedChartName == "PM/CM Actual Vs Predicted")
            {
                cBy.Add("Employee");
            }

            ObservableCollection<CodeItem> FirstColCollection = new ObservableCollection<CodeItem>();
            CodeItem item = new CodeItem();
            foreach (string sColName in cBy)
            {
                item = new CodeItem();
                item.Name = sColName;
                item.Code = sColName;
                FirstColCollection.Add(item);
            }
            // All four filter boxes get the same collection instance, so a change to its items
            // shows in all four at once.
            this.Filter1.ItemsSource = FirstColCollection;
            this.Filter2.ItemsSource = FirstColCollection;
            this.Filter3.ItemsSource = FirstColCollection;
            this.Filter4.ItemsSource = FirstColCollection;


            List<string> Targets = new List<string>();
            Targets.Add("Group");
            Targets.Add("Facility");
            Targets.Add("Equipment Class");
            Targets.Add("Service Department");
            Targets.Add("Employee");
            Targets.Add("Manager");

            // Assigning a fresh collection to the variable leaves the four filter boxes bound to
            // the first list, so the target box gets its own items.
            FirstColCollection = new ObservableCollection<CodeItem>();
            foreach (string target in Targets)
            {
                item = new CodeItem();
                item.Name = target;
                item.Code = target;
                FirstColCollection.Add(item);
            }
            this.TargetField.ItemsSource = FirstColCollection;


            // Both panels are collapsed before the check, so a chart that is not a gauge, or a
            // gauge with another name, shows neither.
            this.GaugeExplanation.Visibility = Visibility.Collapsed;
            this.GaugeExplanationPMCM.Visibility = Visibility.Collapsed;
            if (View.ChartType == "Gauge")
            {
                // Any gauge hides Report, even when its name matches neither branch and no
                // explanation panel appears.
                Report.Visibility = Visibility.Collapsed;
                if (View.PredefinedChartName == "Labor Available Vs Predicted")
                {
                    this.GaugeExplanation.Visibility = Visibility.Visible;
                }
                else if (View.PredefinedChartName == "PM/CM Actual Vs Predicted" || View.PredefinedChartName == "Daily Running Total PM Percent")
                {
                    this.GaugeExplanationPMCM.Visibility = Visibility.Visible;
                }
            }

        }
    }
}
