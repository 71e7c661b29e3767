/*
 * Stores the PM hour loading settings as a data contract: a facility, four filters with lists, a
 * forecast start date, the Y-axis measure, and whether loading is by week or by month. It holds
 * values only, with no defaults beyond empty text, false flags and today's date.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace NORVATEC.AIMS.DigitalDashboard
{
    [DataContract()]
    public class PMHourLoadingModel
    {
        [DataMember()]
        public string Facility = string.Empty;

        [DataMember()]
        public string Filter1 = string.Empty;
        [DataMember()]
        public ObservableCollection<string> Filter1List = new ObservableCollection<string>();
        [DataMember()]
        public string Filter2 = string.Empty;
        [DataMember()]
        public ObservableCollection<string> Filter2List = new ObservableCollection<string>();
        [DataMember()]
        public string Filter3 = string.Empty;
        [DataMember()]
        public ObservableCollection<string> Filter3List = new ObservableCollection<string>();
        [DataMember()]
        public string Filter4 = string.Empty;
        [DataMember()]
        public ObservableCollection<string> Filter4List = new ObservableCollection<string>();

        /// <summary>
        /// BeginningForecastDate is set from DateTime.Today at construction, so it carries no time
        /// of day. A deserialized instance does not run this initializer.
        /// </summary>
        [DataMember()]
        public DateTime BeginningForecastDate = DateTime.Today;
        [DataMember()]
        public bool IsYAxisWorkOrderCount = false;
        [DataMember()]
        public bool IsYAxisWorkOrderHours = false;
        [DataMember()]
        public bool IsLoadingPeriodWeek = false;
        [DataMember()]
        public bool IsLoadingPeriodMonth = false;
    }
}
