/*
 * Pairs a column name to group by with an SQL string as plain settable properties.
 */
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class DrilldownData
    {
        public string GroupColumn { get; set; }
        public string SQL { get; set; }
    }
}
