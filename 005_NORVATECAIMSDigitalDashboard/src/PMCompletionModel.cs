/*
 * Holds the PM completion chart's settings as a data contract. It covers two filters and a period,
 * and three data formats each with its own option strings. It also covers employee and provider
 * inclusion, category switches, an inclusion factor, a target and a grouping. Finally, it has a
 * zero-results switch and a choice of the date the results are based on. All members are public
 * fields on a class, so every holder of a reference sees the same values.
 */
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data01_PMCompletionModel"
    [DataContract()]
    public class PMCompletionModel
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
        public string Period = string.Empty;

        /// <summary>
        /// Each format flag pairs with its own option strings, and the average format has two of
        /// them. The three flags are independent and all start false. The option strings only mean
        /// something when their flag is set, and this class does not check that.
        /// </summary>
        [DataMember()]
        public bool IsDataFormatNumber = false;
        [DataMember()]
        public string DataFormatNumberOption = string.Empty;

        [DataMember()]
        public bool IsDataFormatAverage = false;
        [DataMember()]
        public string DataFormatAverageOption = string.Empty;
        [DataMember()]
        public string DataFormatAverageOptionPer = string.Empty;

        [DataMember()]
        public bool IsDataFormatPercentage = false;
        [DataMember()]
        public string DataFormatPercentageOption = string.Empty;

        [DataMember()]
        public bool IsIncludeEmployees = false;
        [DataMember()]
        public bool IsIncludeProviders = false;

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
        public string TargetField = string.Empty;
        [DataMember()]
        public string TargetCode = string.Empty; 

        [DataMember()]
        public string GroupBy = string.Empty;
        [DataMember()]
        public string GroupByOption = string.Empty;
        [DataMember()]
        public string GroupByOptionAmount = string.Empty;

        [DataMember()]
        public bool IsIncludeResultsZero = false;

        /// <summary>
        /// IsBasedOnCloseDate and IsBasedOnRequestDate both start false and are not made exclusive
        /// here, so a reader must decide what neither or both being set means.
        /// </summary>
        [DataMember()]
        public bool IsBasedOnCloseDate = false;
        [DataMember()]
        public bool IsBasedOnRequestDate = false;
    }
    #endregion
}
