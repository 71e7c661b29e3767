/*
 * Holds the settings of one budget chart as a data contract: a facility, up to four filters with
 * their choice lists, a period, a comparison mode, a target and a grouping. Only fields marked
 * DataMember are serialized. No Name is given, so each field name is its serialized name, and
 * renaming a field stops older saved data from mapping to it.
 */
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data04_BudgetModel"
    [DataContract()]
    public class BudgetModel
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
        /// The three comparison flags are separate fields that all start false. The class does not
        /// make them exclusive, so code that sets one must clear the others.
        /// </summary>
        [DataMember()]
        public bool IsBudgetVsActual = false;
        [DataMember()]
        public bool IsActualVsActual = false;
        [DataMember()]
        public bool IsLastYearActualVsCurrentActual = false;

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
