/*
 * Keeps the dispatch center chart's settings as a serializable data contract: a facility, four
 * filters with option lists, a period, three category switches, an inclusion factor, a target and
 * a grouping. Each new instance starts with empty strings, false flags and its own empty filter
 * lists, so no two models share a list.
 */
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data03_DispatchCenterModel"
    [DataContract()]
    public class DispatchCenterModel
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

        [DataMember()]
        public string Period = string.Empty;

        /// <summary>
        /// The three category flags can be set in any combination, and the class requires none of
        /// them.
        /// </summary>
        [DataMember()]
        public bool MedicalEquipment = false;
        [DataMember()]
        public bool UtilitiesManagement = false;
        [DataMember()]
        public bool LifeSafety = false;

        /// <summary>
        /// The inclusion factor range bounds are strings, not numbers, and are not parsed or
        /// compared here. They matter only when IsInclusionFactorRange is set, and that flag, like
        /// IsInclusionFactorAll, starts false.
        /// </summary>
        [DataMember()]
        public bool IsInclusionFactorAll = false;
        [DataMember()]
        public bool IsInclusionFactorRange = false;
        [DataMember()]
        public string InclusionFactorRangeStart = string.Empty;
        [DataMember()]
        public string InclusionFactorRangeEnd = string.Empty;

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
