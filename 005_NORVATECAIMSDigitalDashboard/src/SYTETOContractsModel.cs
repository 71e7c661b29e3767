/*
 * Keeps the SYTETO contracts chart options as a data contract. Besides the facility, it holds a
 * fixed or custom period with begin and end dates, a grouping, and the hours or budget versus
 * expended choice. Both dates start at today's midnight.
 */
using System;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data06_SYTETOContractsModel"
    /// <summary>
    /// Settings saved for the SYTETO contracts report. It takes a single Provider string instead
    /// of filter lists.
    /// </summary>
    [DataContract()]
    public class SYTETOContractsModel
    {
        [DataMember()]
        public string Facility = string.Empty;
        [DataMember()]
        public string Provider = string.Empty;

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

        /// <summary>
        /// IsHoursVsExpended and IsBudgetVsExpended start false, and nothing here makes them
        /// exclusive, so an untouched model selects neither comparison.
        /// </summary>
        [DataMember()]
        public bool IsHoursVsExpended = false;
        [DataMember()]
        public bool IsBudgetVsExpended = false;
    }
    #endregion
}
