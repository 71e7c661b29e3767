/*
 * Chart control that fills the two combo boxes of its settings panel each time it opens: Provider
 * gets an "<All>" entry followed by two provider names, and GroupBy gets three grouping fields.
 * Every entry is an enabled CodeItem whose Name and Code are the same string. When the view's
 * chart type is "Gauge", the grouping section is collapsed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard.PredefinedCharts
{
  public partial class SYTETOContractsChart : PredefinedChart
  {
    public SYTETOContractsChart()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Overrides the base hook by handing back the Grid named LayoutRoot from this control's XAML.
    /// </summary>
    public override Grid GetLayoutRoot()
    {
      return LayoutRoot;
    }

    /// <summary>
    /// Calls the base first, then assigns new ItemsSource collections, so every opening rebuilds
    /// both lists.
    /// </summary>
    protected override void OnOpened()
    {
      base.OnOpened();

      // Populate the comboboxes
      ObservableCollection<CodeItem> oCodeItems = new ObservableCollection<CodeItem>();
      CodeItem oCodeItem = new CodeItem();
      List<string> sProviderList = new List<string> { "<All>", "GE Medical Systems", "Siemens" };
      oCodeItems = new ObservableCollection<CodeItem>();
      // Creates a new CodeItem for each string, so no two entries share an instance.
      foreach (String s in sProviderList)
      {
        oCodeItem = new CodeItem();
        oCodeItem.Name = s;
        oCodeItem.Code = s;
        oCodeItem.IsEnabled = true;
        oCodeItems.Add(oCodeItem);
      }
      Provider.ItemsSource = oCodeItems;

      List<string> sGroupByList = new List<string> { "Supplier", "Facility", "Cost Center" };
      oCodeItems = new ObservableCollection<CodeItem>();
      foreach (String s in sGroupByList)
      {
        oCodeItem = new CodeItem();
        oCodeItem.Name = s;
        oCodeItem.Code = s;
        oCodeItem.IsEnabled = true;
        oCodeItems.Add(oCodeItem);
      }
      GroupBy.ItemsSource = oCodeItems;

      // Only the "Gauge" case changes visibility; for any other chart type, Group keeps whatever
      // visibility it already has.
      if (View.ChartType == "Gauge")
        Group.Visibility = Visibility.Collapsed;
    }
  }
}
