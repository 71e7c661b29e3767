/*
 * Holds the settings of a chart view as bindable properties: facility, three filters with their
 * option lists, three category flags, an inclusion factor range, a reporting period, grouping,
 * date type, and a cost or count measure. Each setter stores a value only when it differs from the
 * old one, then calls NotifyPropertyChanged, which raises PropertyChanged with the property name
 * and then ViewChanged. The default constructor fills in starting values. The copy constructor
 * duplicates another view, copying list contents into this instance's own collections. Both
 * constructors write fields directly, so neither raises events.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace NORVATEC.AIMS.DigitalDashboard
{
    #region Internal Classes

    public class EquipmentInventoryChartView : INotifyPropertyChanged
    {
        /// <summary>
        /// Starting values are facility from App.CurrentFacility, all three categories on, all
        /// inclusion factors, a fixed current-year period, grouping by cost center with option All
        /// and amount 10, and counts rather than costs. Fields not set here keep their
        /// initializers, such as false for the range, custom period, non-inventoried and contract
        /// flags.
        /// </summary>
        public EquipmentInventoryChartView() :
            base()
        {
        
            // Read once here; a later change to App.CurrentFacility does not reach this instance.
            m_sFacility = App.CurrentFacility;
            m_sFilter1 = "Building";
            m_sFilter2 = "Cost Center";
            m_sFilter3 = "Equipment Type";
            
            m_bMedicalEquipment = true;
            m_bUtilitiesManagement = true;
            m_bLifeSafety = true;
            
            m_bIsInclusionFactorAll = true;

            m_bIsPeriodFixed = true;
            m_sPeriod = "Current Year";

            m_sGroupBy = "Cost Center";
            m_sGroupByOption = "All";
            m_sGroupByOptionAmount = "10";

            m_sDateType = "Inventory Date";
            
            m_bIsCost = false;
            m_bIsCount = true;
            m_sCostType = "Purchase Cost";
        }

        /// <summary>
        /// Makes an independent copy of oView, which must not be null. Scalars are copied by value
        /// and strings are shared, since they are immutable. The three lists get new contents in
        /// this object's own collections, so adding to or removing from one view's list leaves the
        /// other unchanged.
        /// </summary>
        public EquipmentInventoryChartView(EquipmentInventoryChartView oView) :
            base()
        {

            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sFilter3 = oView.Filter3;

            m_bMedicalEquipment = oView.MedicalEquipment;
            m_bUtilitiesManagement = oView.UtilitiesManagement;
            m_bLifeSafety = oView.LifeSafety;

            m_bIsInclusionFactorAll = oView.IsInclusionFactorAll;
            m_bIsInclusionFactorRange = oView.IsInclusionFactorRange;
            m_sInclusionFactorRangeStart = oView.InclusionFactorRangeStart;
            m_sInclusionFactorRangeEnd = oView.InclusionFactorRangeEnd;

            m_bIsPeriodFixed = oView.IsPeriodFixed;
            m_bIsPeriodCustom = oView.IsPeriodCustom;
            m_sPeriod = oView.Period;
            m_oPeriodBegin = oView.PeriodBegin;
            m_oPeriodEnd = oView.PeriodEnd;

            m_bIsNonInventoried = oView.IsNonInventoried;
            m_bIsUnderContract = oView.IsUnderContract;

            m_sGroupBy = oView.GroupBy;
            m_sGroupByOption = oView.GroupByOption;
            m_sGroupByOptionAmount = oView.GroupByOptionAmount;

            m_sDateType = oView.DateType;
            
            m_bIsCost = oView.IsCost;
            m_bIsCount = oView.IsCount;
            m_sCostType = oView.CostType;

            // Each list keeps its own collection instance from the field initializer, and only the
            // items are copied from oView.
            this.Filter1List.Clear();
            this.Filter2List.Clear();
            this.Filter3List.Clear();

            foreach (var sFilter1 in oView.Filter1List)
            {
                this.Filter1List.Add(sFilter1);
            }

            foreach (var sFilter2 in oView.Filter2List)
            {
                this.Filter2List.Add(sFilter2);
            }

            foreach (var sFilter3 in oView.Filter3List)
            {
                this.Filter3List.Add(sFilter3);
            }
        }

        /// <summary>
        /// Every setter calls this after storing a value. PropertyChanged handlers run before
        /// ViewChanged handlers. ViewChanged carries no property name, so a listener that only
        /// needs to know that something changed can subscribe to it alone. The null checks cover
        /// the case of no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (this.PropertyChanged != null)
            {
                // The name passed by each setter must match the property name for bindings on that
                // property to refresh.
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }

            if (this.ViewChanged != null)
            {
                ViewChanged(this, new EventArgs());
            }

        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after PropertyChanged for any property of this view, with empty event data.
        /// </summary>
        public event EventHandler ViewChanged;

        #region Member Variables
        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty;
        private string m_sFilter2 = string.Empty;
        private string m_sFilter3 = string.Empty;
        /// <summary>
        /// Option lists behind the three filters. Adding or removing items raises the collection's
        /// own events, not PropertyChanged or ViewChanged on this object.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();

        private bool m_bMedicalEquipment = false;
        private bool m_bUtilitiesManagement = false;
        private bool m_bLifeSafety = false;

        /// <summary>
        /// All and Range are independent flags; nothing here clears one when the other is set.
        /// </summary>
        private bool m_bIsInclusionFactorAll = false;
        private bool m_bIsInclusionFactorRange = false;
        /// <summary>
        /// Range bounds are kept as text and are not parsed or checked against each other.
        /// </summary>
        private string m_sInclusionFactorRangeStart = string.Empty;
        private string m_sInclusionFactorRangeEnd = string.Empty;

        private bool m_bIsPeriodFixed = false;
        private bool m_bIsPeriodCustom = false;
        private string m_sPeriod = string.Empty;
        /// <summary>
        /// Evaluated when the object is created, so unless copied or set, both bounds are that day.
        /// </summary>
        private DateTime m_oPeriodBegin = DateTime.Today;
        private DateTime m_oPeriodEnd = DateTime.Today;

        private bool m_bIsNonInventoried = false;
        private bool m_bIsUnderContract = false;
        
        private string m_sGroupBy = string.Empty;
        private string m_sGroupByOption = string.Empty;
        private string m_sGroupByOptionAmount = string.Empty;

        private string m_sDateType = string.Empty;

        private bool m_bIsCost = false;
        private bool m_bIsCount = false;
        private string m_sCostType = string.Empty;
        #endregion

        #region Public Methods

        /// <summary>
        /// Setters compare with ordinal string equality, so assigning the same text raises nothing,
        /// while a change in letter case counts as a change.
        /// </summary>
        public string Facility
        {
            get { return m_sFacility; }

            set
            {
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    // Notification follows the assignment, so handlers reading Facility see the
                    // new value.
                    this.NotifyPropertyChanged("Facility");
                }
            }
        }

        /// <summary>
        /// Defaults to Building in the default constructor; Filter2 and Filter3 default to Cost
        /// Center and Equipment Type.
        /// </summary>
        public string Filter1
        {
            get { return m_sFilter1; }

            set
            {
                if (m_sFilter1 != value)
                {
                    m_sFilter1 = value;
                    this.NotifyPropertyChanged("Filter1");
                }
            }
        }

        public string Filter2
        {
            get { return m_sFilter2; }

            set
            {
                if (m_sFilter2 != value)
                {
                    m_sFilter2 = value;
                    this.NotifyPropertyChanged("Filter2");
                }
            }
        }

        public string Filter3
        {
            get { return m_sFilter3; }

            set
            {
                if (m_sFilter3 != value)
                {
                    m_sFilter3 = value;
                    this.NotifyPropertyChanged("Filter3");
                }
            }
        }

        /// <summary>
        /// The setter compares references: assigning a different collection with the same items
        /// still notifies, while assigning the current instance does not.
        /// </summary>
        public ObservableCollection<string> Filter1List
        {
            get { return m_sFilter1List; }

            set
            {
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    this.NotifyPropertyChanged("Filter1List");
                }
            }
        }

        public ObservableCollection<string> Filter2List
        {
            get { return m_sFilter2List; }

            set
            {
                if (m_sFilter2List != value)
                {
                    m_sFilter2List = value;
                    this.NotifyPropertyChanged("Filter2List");
                }
            }
        }

        public ObservableCollection<string> Filter3List
        {
            get { return m_sFilter3List; }

            set
            {
                if (m_sFilter3List != value)
                {
                    m_sFilter3List = value;
                    this.NotifyPropertyChanged("Filter3List");
                }
            }
        }

        /// <summary>
        /// On by default, like UtilitiesManagement and LifeSafety; each of the three toggles on its
        /// own.
        /// </summary>
        public bool MedicalEquipment
        {
            get { return m_bMedicalEquipment; }

            set
            {
                if (m_bMedicalEquipment != value)
                {
                    m_bMedicalEquipment = value;
                    this.NotifyPropertyChanged("MedicalEquipment");
                }
            }
        }

        public bool UtilitiesManagement
        {
            get { return m_bUtilitiesManagement; }

            set
            {
                if (m_bUtilitiesManagement != value)
                {
                    m_bUtilitiesManagement = value;
                    this.NotifyPropertyChanged("UtilitiesManagement");
                }
            }
        }

        public bool LifeSafety
        {
            get { return m_bLifeSafety; }

            set
            {
                if (m_bLifeSafety != value)
                {
                    m_bLifeSafety = value;
                    this.NotifyPropertyChanged("LifeSafety");
                }
            }
        }

        /// <summary>
        /// The default constructor turns this on and leaves IsInclusionFactorRange off.
        /// </summary>
        public bool IsInclusionFactorAll
        {
            get { return m_bIsInclusionFactorAll; }

            set
            {
                if (m_bIsInclusionFactorAll != value)
                {
                    m_bIsInclusionFactorAll = value;
                    this.NotifyPropertyChanged("IsInclusionFactorAll");
                }
            }
        }

        public bool IsInclusionFactorRange
        {
            get { return m_bIsInclusionFactorRange; }

            set
            {
                if (m_bIsInclusionFactorRange != value)
                {
                    m_bIsInclusionFactorRange = value;
                    this.NotifyPropertyChanged("IsInclusionFactorRange");
                }
            }
        }

        /// <summary>
        /// Stored whatever IsInclusionFactorRange holds; setting it does not switch the range flag
        /// on.
        /// </summary>
        public string InclusionFactorRangeStart
        {
            get { return m_sInclusionFactorRangeStart; }

            set
            {
                if (m_sInclusionFactorRangeStart != value)
                {
                    m_sInclusionFactorRangeStart = value;
                    this.NotifyPropertyChanged("InclusionFactorRangeStart");
                }
            }
        }

        public string InclusionFactorRangeEnd
        {
            get { return m_sInclusionFactorRangeEnd; }

            set
            {
                if (m_sInclusionFactorRangeEnd != value)
                {
                    m_sInclusionFactorRangeEnd = value;
                    this.NotifyPropertyChanged("InclusionFactorRangeEnd");
                }
            }
        }

        /// <summary>
        /// On by default, with Period set to Current Year. IsPeriodCustom is a separate flag that
        /// the setters do not keep opposite to this one.
        /// </summary>
        public bool IsPeriodFixed
        {
            get { return m_bIsPeriodFixed; }

            set
            {
                if (m_bIsPeriodFixed != value)
                {
                    m_bIsPeriodFixed = value;
                    this.NotifyPropertyChanged("IsPeriodFixed");
                }
            }
        }

        public bool IsPeriodCustom
        {
            get { return m_bIsPeriodCustom; }

            set
            {
                if (m_bIsPeriodCustom != value)
                {
                    m_bIsPeriodCustom = value;
                    this.NotifyPropertyChanged("IsPeriodCustom");
                }
            }
        }

        /// <summary>
        /// The period text is stored as given; no date range is derived from it here.
        /// </summary>
        public string Period
        {
            get { return m_sPeriod; }

            set
            {
                if (m_sPeriod != value)
                {
                    m_sPeriod = value;
                    this.NotifyPropertyChanged("Period");
                }
            }
        }

        /// <summary>
        /// DateTime inequality compares ticks only, so a value with the same ticks but a different
        /// Kind raises no notification.
        /// </summary>
        public DateTime PeriodBegin
        {
            get { return m_oPeriodBegin; }

            set
            {
                if (m_oPeriodBegin != value)
                {
                    m_oPeriodBegin = value;
                    this.NotifyPropertyChanged("PeriodBegin");
                }
            }
        }

        public DateTime PeriodEnd
        {
            get { return m_oPeriodEnd; }

            set
            {
                if (m_oPeriodEnd != value)
                {
                    m_oPeriodEnd = value;
                    this.NotifyPropertyChanged("PeriodEnd");
                }
            }
        }

        /// <summary>
        /// The default constructor leaves this at its false initializer, while the copy constructor
        /// takes it from oView; the same holds for IsUnderContract.
        /// </summary>
        public bool IsNonInventoried
        {
            get { return m_bIsNonInventoried; }

            set
            {
                if (m_bIsNonInventoried != value)
                {
                    m_bIsNonInventoried = value;
                    this.NotifyPropertyChanged("IsNonInventoried");
                }
            }
        }

        public bool IsUnderContract
        {
            get { return m_bIsUnderContract; }

            set
            {
                if (m_bIsUnderContract != value)
                {
                    m_bIsUnderContract = value;
                    this.NotifyPropertyChanged("IsUnderContract");
                }
            }
        }

        /// <summary>
        /// Defaults to Cost Center, the same text as the Filter2 default.
        /// </summary>
        public string GroupBy
        {
            get { return m_sGroupBy; }

            set
            {
                if (m_sGroupBy != value)
                {
                    m_sGroupBy = value;
                    this.NotifyPropertyChanged("GroupBy");

                }
            }
        }

        public string GroupByOption
        {
            get { return m_sGroupByOption; }

            set
            {
                if (m_sGroupByOption != value)
                {
                    m_sGroupByOption = value;
                    this.NotifyPropertyChanged("GroupByOption");

                }
            }
        }

        /// <summary>
        /// Kept as text with a default of 10; nothing here parses it, so non-numeric input is
        /// stored as is.
        /// </summary>
        public string GroupByOptionAmount
        {
            get { return m_sGroupByOptionAmount; }

            set
            {
                if (m_sGroupByOptionAmount != value)
                {
                    m_sGroupByOptionAmount = value;
                    this.NotifyPropertyChanged("GroupByOptionAmount");

                }
            }
        }

        /// <summary>
        /// Defaults to Inventory Date.
        /// </summary>
        public string DateType
        {
            get { return m_sDateType; }

            set
            {
                if (m_sDateType != value)
                {
                    m_sDateType = value;
                    this.NotifyPropertyChanged("DateType");

                }
            }
        }
        
        /// <summary>
        /// IsCost and IsCount are separate flags. The default picks count with IsCost false, and
        /// setting one does not clear the other.
        /// </summary>
        public bool IsCost
        {
            get { return m_bIsCost; }

            set
            {
                if (m_bIsCost != value)
                {
                    m_bIsCost = value;
                    this.NotifyPropertyChanged("IsCost");

                }
            }
        }

        public bool IsCount
        {
            get { return m_bIsCount; }

            set
            {
                if (m_bIsCount != value)
                {
                    m_bIsCount = value;
                    this.NotifyPropertyChanged("IsCount");

                }
            }
        }

        /// <summary>
        /// Defaults to Purchase Cost and is stored whether or not IsCost is on.
        /// </summary>
        public string CostType
        {
            get { return m_sCostType; }

            set
            {
                if (m_sCostType != value)
                {
                    m_sCostType = value;
                    this.NotifyPropertyChanged("CostType");

                }
            }
        }
        #endregion
        
    }

    #endregion
}
