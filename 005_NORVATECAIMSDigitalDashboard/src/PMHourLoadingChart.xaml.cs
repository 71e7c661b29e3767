/*
 * Predefined chart that hands its LayoutRoot grid to the PredefinedChart base through
 * GetLayoutRoot. When opened, it fills four filter drop-downs with the same five grouping choices.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public partial class PMHourLoadingChart : PredefinedChart
	{
		public PMHourLoadingChart()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		public override Grid GetLayoutRoot()
		{
			return LayoutRoot;
		}

		protected override void OnOpened()
		{
			// The base opening logic runs before the filters are populated.
			base.OnOpened();

			List<string> list = new List<string>();
			list.Add("Employee");
			list.Add("Service Department");
			list.Add("Equipment Type");
            list.Add("Facility");
            list.Add("Cost Center");

            ObservableCollection<CodeItem> groupItems = new ObservableCollection<CodeItem>();
            CodeItem ci = new CodeItem();
			foreach (string str in list)
			{
				// Each label gets a fresh CodeItem whose Name and Code are identical, so the shown
				// text and the selected code match, e.g. "Cost Center" for both.
				ci = new CodeItem();
				ci.Name = str;
				ci.Code = str;
				groupItems.Add(ci);
			}

			// All four filters share one collection instance, so items added to it appear in every
			// drop-down.
			Filter1.ItemsSource = groupItems;
			Filter2.ItemsSource = groupItems;
			Filter3.ItemsSource = groupItems;
			Filter4.ItemsSource = groupItems;
		}
	}
}
