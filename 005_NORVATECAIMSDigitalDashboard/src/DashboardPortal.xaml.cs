/*
 * Declares delegate types for an export event carrying a chart Guid and a chart-data-updated event
 * using the sender-and-args pattern.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Charting;
using NORVATEC.AIMS.DigitalDashboard;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public delegate void ExportedEventHandler(Guid oChartID);

    public delegate void ChartDataUpdatedEventHandler(object sender, ChartDataUpdatedEventArgs e);
}
