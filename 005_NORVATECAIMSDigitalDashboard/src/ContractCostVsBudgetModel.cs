/*
 * Carries the chosen settings for a contract cost versus budget chart as a serializable data
 * contract: a facility, four filter values each with its own list, a fixed or custom period, a
 * grouping, and which measure to compare. Every field is public and set directly. There is no
 * logic here, so any check on the values happens wherever the model is filled or read.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data18_ContractCostVsBudgetModel"
    [DataContract()]
    public class ContractCostVsBudgetModel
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
        public bool IsPeriodFixed = false;
        [DataMember()]
        public bool IsPeriodCustom = false;

        [DataMember()]
        public string Period = string.Empty;

        /// <summary>
        /// DateTime.Today is read when the instance is built, so both bounds start at midnight of
        /// that day and the custom range is one day wide until set. DataContractSerializer does not
        /// run field initializers, so a member missing from stored data comes back as
        /// DateTime.MinValue.
        /// </summary>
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
        public bool IsHoursVsExpended = false;
        [DataMember()]
        public bool IsBudgetVsExpended = false;
    }
    #endregion
}
