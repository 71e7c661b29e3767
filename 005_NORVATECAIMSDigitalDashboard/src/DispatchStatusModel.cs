/*
 * Holds the dispatch status chart's options as a data contract. It has the same set of fields as
 * the dispatch center model, plus a fixed or custom period with begin and end dates. The fields
 * are plain public fields rather than properties, so changing one raises no notification. Only the
 * filter lists, being ObservableCollection, report adds and removals through CollectionChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region "ViewModel_Data02_DispatchStatusModel"
    [DataContract()]
    public class DispatchStatusModel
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
        /// Both dates default to today at midnight, so an untouched custom period covers a single
        /// day. Nothing checks that PeriodBegin is not after PeriodEnd.
        /// </summary>
        [DataMember()]
        public DateTime PeriodBegin = DateTime.Today;
        [DataMember()]
        public DateTime PeriodEnd = DateTime.Today;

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
        /// <summary>
        /// The range bounds are kept as text, so a value such as "5" is stored exactly as entered.
        /// Any conversion or validation is left to whoever reads the model.
        /// </summary>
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
