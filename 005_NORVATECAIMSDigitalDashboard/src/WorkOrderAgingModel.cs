/*
 * Holds the work order aging chart's settings as a serializable data contract. It has a facility,
 * four filters with lists, a request or due date flag, a days or hours flag, four aging strings, a
 * target and a grouping. The class has no methods, so every value is set and read straight through
 * its public fields.
 */
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data20_WorkOrderAgingModel"
    [DataContract()]
    public class WorkOrderAgingModel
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
        /// IsRequestDate and IsDueDate, like IsDays and IsHours, are independent flags that start
        /// false.
        /// </summary>
        [DataMember()]
        public bool IsRequestDate = false;
        [DataMember()]
        public bool IsDueDate = false;

        [DataMember()]
        public bool IsDays = false;
        [DataMember()]
        public bool IsHours = false;

        /// <summary>
        /// The aging values are strings that are neither parsed nor ordered here. Nothing ensures
        /// that Aging1st is below Aging2nd or Aging3rd, or that AgingOver comes after them.
        /// </summary>
        [DataMember()]
        public string Aging1st = string.Empty;
        [DataMember()]
        public string Aging2nd = string.Empty;
        [DataMember()]
        public string Aging3rd = string.Empty;
        [DataMember()]
        public string AgingOver = string.Empty;

        [DataMember()]
        public string TargetField = string.Empty;
        [DataMember()]
        public string TargetCode = string.Empty;

        [DataMember()]
        public string GroupBy = string.Empty;
        [DataMember()]
        public string GroupByOption = string.Empty;
        [DataMember()]
        public string GroupByOptionAmount = string.Empty; 
    }
    #endregion
}
