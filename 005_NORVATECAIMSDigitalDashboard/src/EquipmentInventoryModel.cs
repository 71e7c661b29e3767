/*
 * Captures the equipment inventory chart's settings as a data contract. It has three filters
 * instead of four, category and inclusion-factor switches, a period, inventory flags, a grouping,
 * and cost or count options. The DataMember attributes give no explicit Order, so the serializer
 * writes members alphabetically rather than in declaration order. Moving fields around here
 * therefore does not change the stored form, but renaming them does.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    [DataContract()]
    public class EquipmentInventoryModel
    {
        [DataMember()]
        public string Facility = string.Empty;
        [DataMember()]
        public string Filter1 = string.Empty;
        /// <summary>
        /// Each filter list is created per instance. Deserialization does not run this initializer,
        /// so a list absent from stored data is null rather than empty.
        /// </summary>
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
        public bool IsPeriodFixed = false;
        [DataMember()]
        public bool IsPeriodCustom = false;

        [DataMember()]
        public string Period = string.Empty;

        [DataMember()]
        public DateTime PeriodBegin = DateTime.Today;
        [DataMember()]
        public DateTime PeriodEnd = DateTime.Today;

        /// <summary>
        /// IsNonInventoried and IsUnderContract start false and are set independently; the class
        /// ties neither to the other.
        /// </summary>
        [DataMember()]
        public bool IsNonInventoried = false;
        [DataMember()]
        public bool IsUnderContract= false;

        [DataMember()]
        public string GroupBy = string.Empty;
        [DataMember()]
        public string GroupByOption = string.Empty;
        [DataMember()]
        public string GroupByOptionAmount = string.Empty;

        [DataMember()]
        public string DateType = string.Empty;

        [DataMember()]
        public bool IsCost = false;
        [DataMember()]
        public bool IsCount = false;

        [DataMember()]
        public string CostType = string.Empty;
    }
}
