/*
 * Keeps only the equipment uptime chart's facility, four filter values with their lists, and a
 * period string, as a data contract with no methods. All strings start empty, and each list starts
 * empty and belongs to this instance alone, so filling one model's list does not touch another's.
 */
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data07_EquipmentUptimeModel"
    [DataContract()]
    public class EquipmentUptimeModel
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
        /// Period is free text, and this class defines no set of allowed values for it.
        /// </summary>
        [DataMember()]
        public string Period = string.Empty;
    }
    #endregion
}
