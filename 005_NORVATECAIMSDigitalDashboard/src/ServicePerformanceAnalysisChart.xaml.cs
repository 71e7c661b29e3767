/*
 * Prepares the service performance chart's editor when it opens. After the base opening logic,
 * seven column names become CodeItems with matching Name and Code. That one collection is shared
 * by the three filters and the GroupBy selector. A second list of six names is then built into a
 * fresh collection of the same kind.
 */
using System;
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
    public partial class ServicePerformanceAnalysisChart : PredefinedCharts.PredefinedChart
    {
        public ServicePerformanceAnalysisChart()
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
            base.OnOpened();

            List<string> cols = new List<string>();
            cols.Add("Cost Center");
            cols.Add("Employee");
            cols.Add("Equipment Type");
            cols.Add("Manager");
            cols.Add("Priority");
            cols.Add("Service Department");
            cols.Add("Work Order Type");

            ObservableCollection<CodeItem> fields = new ObservableCollection<CodeItem>();

            CodeItem oItem = new CodeItem();
            foreach (string s in cols)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                fields.Add(oItem);
            }
            // Sharing one collection instance means these four selectors offer the same items in
            // the same order, from Cost Center first to Work Order Type last.
            this.Filter1.ItemsSource = fields;
            this.Filter2.ItemsSource = fields;
            this.Filter3.ItemsSource = fields;
            this.GroupBy.ItemsSource = fields;

            List<string> codes = new List<string>();
            codes.Add("Service Department");
            codes.Add("Employee");
            codes.Add("Manager");
            codes.Add("Priority");
            codes.Add("Cost Center");
            codes.Add("Equipment Type");

            fields = new ObservableCollection<CodeItem>();
            foreach (string s in codes)
            {
                oItem = new CodeItem();
                oItem.Name = s;
                oItem.Code = s;
                fields.Add(oItem);
            }
        }
    }
}
