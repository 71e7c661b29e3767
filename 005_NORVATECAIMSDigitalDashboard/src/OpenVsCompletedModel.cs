/*
 * Records the open versus completed chart's settings as a serializable data contract: a facility,
 * three filters with lists, category switches, an inclusion factor, a period, the Y-axis measure,
 * a target and a grouping. It is a plain holder, so every rule about which options go together
 * lives in the code that fills or reads it.
 */
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data19_OpenVsCompletedModel"
    [DataContract()]
    public class OpenVsCompletedModel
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
        public bool MedicalEquipment = false;
        [DataMember()]
        public bool UtilitiesManagement = false;
        [DataMember()]
        public bool LifeSafety = false;

        [DataMember()]
        public bool IsInclusionFactorAll = false;
        [DataMember()]
        public bool IsInclusionFactorRange = false;
        [DataMember()]
        public string InclusionFactorRangeStart = string.Empty;
        [DataMember()]
        public string InclusionFactorRangeEnd = string.Empty;

        [DataMember()]
        public string Period = string.Empty;

        /// <summary>
        /// The two Y-axis flags are separate booleans that both start false, so a model nobody has
        /// set selects neither measure.
        /// </summary>
        [DataMember()]
        public bool IsYAxisWorkOrderCount = false;
        [DataMember()]
        public bool IsYAxisWorkOrderHours = false;

        /// <summary>
        /// TargetField and TargetCode both start empty and are neither validated nor linked to each
        /// other in this class.
        /// </summary>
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
