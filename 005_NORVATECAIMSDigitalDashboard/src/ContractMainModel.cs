/*
 * Stores the options of the main contract chart as a data contract. Besides the shared facility,
 * filter, period and grouping fields, it adds a date type, a cost or count switch and a cost type.
 * The model only holds values: it has no methods, and callers read and write its public fields
 * directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data05_ContractMainModel"
    [DataContract()]
    public class ContractMainModel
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
        /// IsPeriodFixed and IsPeriodCustom both start false, and nothing here keeps exactly one of
        /// them true, so a reader has to handle neither being set.
        /// </summary>
        [DataMember()]
        public bool IsPeriodFixed = false;
        [DataMember()]
        public bool IsPeriodCustom = false;

        [DataMember()]
        public string Period = string.Empty;

        [DataMember()]
        public DateTime PeriodBegin = DateTime.Today;
        [DataMember()]
        public DateTime PeriodEnd = DateTime.Today;

        [DataMember()]
        public string GroupBy = string.Empty;
        [DataMember()]
        public string GroupByOption = string.Empty;
        [DataMember()]
        public string GroupByOptionAmount = string.Empty;

        [DataMember()]
        public string DateType = string.Empty;

        /// <summary>
        /// IsCost and IsCount are two independent flags, not one choice. CostType is a free string
        /// with no list of allowed values in this class.
        /// </summary>
        [DataMember()]
        public bool IsCost = false;
        [DataMember()]
        public bool IsCount = false;

        [DataMember()]
        public string CostType = string.Empty;

    }
    #endregion
}
