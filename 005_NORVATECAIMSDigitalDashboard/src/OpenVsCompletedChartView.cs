/*
 * Holds the settings for the open-versus-completed chart as bindable properties: facility, three
 * filters with their value lists, three category flags, inclusion options, period, y-axis choice
 * and grouping. Each setter stores a changed value and calls NotifyPropertyChanged. That raises
 * PropertyChanged with the property name, then the general ViewChanged event, so a listener can
 * track single fields or simply redraw on any change. The parameterless constructor fills in
 * default choices. The copy constructor clones another view and gives the clone its own list
 * collections, so later edits to one view's lists do not appear in the other.
 */
using System.Collections.ObjectModel;

using System.ComponentModel;

using System;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class OpenVsCompletedChartView : INotifyPropertyChanged
    {
        #region Class Implementations for INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after PropertyChanged for every changed property and carries no property name.
        /// Code that sets several properties in turn fires it once per property that actually
        /// changed.
        /// </summary>
        public event EventHandler ViewChanged;

        /// <summary>
        /// Called only after a setter has stored the new value, so listeners that read the property
        /// get the updated value. The null checks let the class work with no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }

            if (ViewChanged != null)
            {
                ViewChanged(this, new EventArgs());
            }
        }

        #endregion

        #region Private Member Variables

        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty;
        private string m_sFilter2 = string.Empty;
        private string m_sFilter3 = string.Empty;
        /// <summary>
        /// Each view owns its own list instances; the copy constructor fills them item by item
        /// instead of sharing the source's lists.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
        private bool m_bMedicalEquipment = false;
        private bool m_bUtilitiesManagement = false;
        private bool m_bLifeSafety = false;
        /// <summary>
        /// The flag pairs are stored independently: all versus range inclusion here, and count
        /// versus hours for the y-axis. No setter clears one flag when its partner is set.
        /// </summary>
        private bool m_bIsInclusionFactorAll = false;
        private bool m_bIsInclusionFactorRange = false;
        /// <summary>
        /// Range bounds are kept as raw text. This class does no parsing or checking, so any string
        /// is stored.
        /// </summary>
        private string m_sInclusionFactorRangeStart = string.Empty;
        private string m_sInclusionFactorRangeEnd = string.Empty;

        private string m_sPeriod = string.Empty;
        private bool m_bIsYAxisWorkOrderCount = false;
        private bool m_bIsYAxisWorkOrderHours = false;

        private string m_sGroupBy = string.Empty;
        private string m_sGroupByOption = string.Empty;
        private string m_sGroupByOptionAmount = string.Empty;

        #endregion


        #region Constructor

        /// <summary>
        /// Defaults are all three categories on, inclusion "all", current month, hours on the
        /// y-axis and grouping by cost center. The facility is read from App.CurrentFacility once,
        /// so a later change there is not picked up. Fields are written directly, so no change
        /// events fire.
        /// </summary>
        public OpenVsCompletedChartView()
        {
            m_sFacility = App.CurrentFacility;
            m_sFilter1 = "Equipment Type";
            m_sFilter2 = "Work Order Type";
            m_sFilter3 = "Cost Center";

            m_bMedicalEquipment = true;
            m_bUtilitiesManagement = true;
            m_bLifeSafety = true;
            m_bIsInclusionFactorAll = true;

            m_sPeriod = "Current Month";
            m_bIsYAxisWorkOrderHours = true;
            m_sGroupBy = "Cost Center";
            m_sGroupByOption = "All";
            m_sGroupByOptionAmount = "10";
        }


        /// <summary>
        /// Reads every value through the source's public getters; a null oView throws
        /// NullReferenceException at the first one. Strings are immutable and can be shared as they
        /// are, but the list items are copied into this instance's own collections. Writing fields
        /// directly means the clone raises no events while being built.
        /// </summary>
        public OpenVsCompletedChartView(OpenVsCompletedChartView oView)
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

            m_sPeriod = oView.Period;
            m_bIsYAxisWorkOrderCount = oView.IsYAxisWorkOrderCount;
            m_bIsYAxisWorkOrderHours = oView.IsYAxisWorkOrderHours;
            m_sGroupBy = oView.GroupBy;
            m_sGroupByOption = oView.GroupByOption;
             m_sGroupByOptionAmount = oView.GroupByOptionAmount;

            m_sFilter1List.Clear();
            m_sFilter2List.Clear();
            m_sFilter3List.Clear();

            // Copying keeps item order, so filter lists appear in the clone in the same sequence
            // as in the source.
            foreach (string sFilter1 in oView.Filter1List)
            {
                m_sFilter1List.Add(sFilter1);
            }

            foreach (string sFilter2 in oView.Filter2List)
            {
                m_sFilter2List.Add(sFilter2);
            }

            foreach (string sFilter3 in oView.Filter3List)
            {
                m_sFilter3List.Add(sFilter3);
            }

        }
        #endregion

        #region Public Properites

        public string Facility
        {
            get { return m_sFacility; }
            set
            {
                // String inequality compares by value, so assigning an equal string raises
                // nothing. Null and an empty string count as different, so switching between them
                // does notify.
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }

            }
        }


        public string Filter1
        {
            get { return m_sFilter1; }
            set
            {
                if (m_sFilter1 != value)
                {
                    m_sFilter1 = value;
                    NotifyPropertyChanged("Filter1");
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

                    NotifyPropertyChanged("Filter2");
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
                    NotifyPropertyChanged("Filter3");
                }
            }
        }

        public ObservableCollection<string> Filter1List
        {
            get { return m_sFilter1List; }
            set
            {
                // This is a reference comparison. Replacing the list with another collection
                // notifies even if the items match. Adding or removing items in the current list
                // raises only that collection's own CollectionChanged, not PropertyChanged or
                // ViewChanged from this class.
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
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
                    NotifyPropertyChanged("Filter2List");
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
                    NotifyPropertyChanged("Filter3List");
                }
            }
        }

        public bool MedicalEquipment
        {
            get { return m_bMedicalEquipment; }
            set
            {
                // Like every bool setter here, this notifies only when the value actually flips.
                if (m_bMedicalEquipment != value)
                {
                    m_bMedicalEquipment = value;
                    NotifyPropertyChanged("MedicalEquipment");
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
                    NotifyPropertyChanged("UtilitiesManagement");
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
                    NotifyPropertyChanged("LifeSafety");
                }
            }
        }

        public bool IsInclusionFactorAll
        {
            get { return m_bIsInclusionFactorAll; }
            set
            {
                if (m_bIsInclusionFactorAll != value)
                {
                    m_bIsInclusionFactorAll = value;
                    NotifyPropertyChanged("IsInclusionFactorAll");
                }
            }
        }

        public bool IsInclusionFactorRange
        {
            get { return m_bIsInclusionFactorRange; }
            set
            {
                // Setting this true leaves IsInclusionFactorAll as it was. Code that treats the
                // two as alternatives must set both.
                if (m_bIsInclusionFactorRange != value)
                {
                    m_bIsInclusionFactorRange = value;
                    NotifyPropertyChanged("IsInclusionFactorRange");
                }
            }
        }

        public string InclusionFactorRangeStart
        {
            get { return m_sInclusionFactorRangeStart; }
            set
            {
                if (m_sInclusionFactorRangeStart != value)
                {
                    m_sInclusionFactorRangeStart = value;
                    NotifyPropertyChanged("InclusionFactorRangeStart");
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
                    NotifyPropertyChanged("InclusionFactorRangeEnd");
                }
            }
        }

        public string Period
        {
            get { return m_sPeriod; }
            set
            {
                if (m_sPeriod != value)
                {
                    m_sPeriod = value;
                    NotifyPropertyChanged("Period");
                }

            }
        }

        public bool IsYAxisWorkOrderCount
        {
            get { return m_bIsYAxisWorkOrderCount; }
            set
            {
                // Does not touch IsYAxisWorkOrderHours. With the defaults, hours is true and count
                // false, so turning count on leaves both true unless hours is also cleared.
                if (m_bIsYAxisWorkOrderCount != value)
                {
                    m_bIsYAxisWorkOrderCount = value;
                    NotifyPropertyChanged("IsYAxisWorkOrderCount");
                }
            }
        }

        public bool IsYAxisWorkOrderHours
        {
            get { return m_bIsYAxisWorkOrderHours; }
            set
            {
                if (m_bIsYAxisWorkOrderHours != value)
                {
                    m_bIsYAxisWorkOrderHours = value;
                    NotifyPropertyChanged("IsYAxisWorkOrderHours");
                }
            }
        }

        public string GroupBy
        {
            get { return m_sGroupBy; }
            set
            {
                if (m_sGroupBy != value)
                {
                    m_sGroupBy = value;
                    NotifyPropertyChanged("GroupBy");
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
                    NotifyPropertyChanged("GroupByOption");
                }
            }
        }

        /// <summary>
        /// Held as text, default "10". Nothing here converts it to a number, so a non-numeric
        /// string is stored and notified like any other change.
        /// </summary>
        public string GroupByOptionAmount
        {
            get { return m_sGroupByOptionAmount; }
            set
            {
                if (m_sGroupByOptionAmount != value)
                {
                    m_sGroupByOptionAmount = value;
                    NotifyPropertyChanged("GroupByOptionAmount");
                }
            }
        }
        #endregion
    }
}
