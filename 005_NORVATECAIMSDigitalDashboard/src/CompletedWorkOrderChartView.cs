/*
 * Holds the settings of a completed-work-order chart as bindable properties and reports every
 * change. Each property setter compares the new value with its backing field. Only when they
 * differ does it store the value and call NotifyPropertyChanged, which raises PropertyChanged with
 * the property name and then ViewChanged with no detail. The parameterless constructor fills in
 * defaults and takes the facility from App.CurrentFacility. The copy constructor builds a separate
 * copy whose filter lists are new collections holding the same items. Neither constructor raises
 * any event, because both write the fields directly.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// Implements INotifyPropertyChanged so data-bound controls can refresh one property at a time,
    /// while ViewChanged lets a single handler react to any change at all.
    /// </summary>
    public class CompletedWorkOrderChartView : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after PropertyChanged on every effective change. Its EventArgs carry no property
        /// name, so a handler learns only that some setting changed and must read the properties it
        /// needs.
        /// </summary>
        public event EventHandler ViewChanged;

        /// <summary>
        /// Setters pass the property name as a string literal, so renaming a property means
        /// updating its literal too, or bound controls stop refreshing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set from App.CurrentFacility by the default constructor as a one-time read, so a later
        /// change to App.CurrentFacility does not reach an existing view.
        /// </summary>
        string m_sFacility = string.Empty;

        string m_sFilter1 = string.Empty;

        string m_sFilter2 = string.Empty;

        /// <summary>
        /// Both filter lists start as empty collections, so Filter1List and Filter2List are
        /// non-null unless a caller assigns null through a setter, which accepts it.
        /// </summary>
        ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();

        ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();

        string m_sPeriod = string.Empty;

        /// <summary>
        /// The percentage and number flags are separate fields. The defaults turn on percentage
        /// only, and no setter clears one when the other is set, so nothing here stops both being
        /// true or both being false.
        /// </summary>
        bool m_bIsPercentageOfWorkOrdersClosed = false;

        bool m_bIsNumberOfWorkOrdersClosed = false;

        bool m_bIsWorkOrderStatusClosed = false;

        bool m_bIsWorkOrderStatusPosted = false;

        bool m_bMedicalEquipment = false;

        bool m_bUtilitiesManagement = false;

        bool m_bLifeSafety = false;

        /// <summary>
        /// The same holds for the All and Range inclusion flags: the defaults are All true and
        /// Range false, and the two setters never touch each other's field.
        /// </summary>
        bool m_bIsInclusionFactorAll = false;

        bool m_bIsInclusionFactorRange = false;

        /// <summary>
        /// The range bounds are kept as text and default to empty. Nothing here parses or compares
        /// them, so non-numeric text or a start later than its end is stored as given.
        /// </summary>
        string m_sInclusionFactorRangeStart = string.Empty;

        string m_sInclusionFactorRangeEnd = string.Empty;

        string m_sTargetField = string.Empty;

        string m_sTargetCode = string.Empty;

        string m_sGroupBy = string.Empty;

        string m_sGroupByOption = string.Empty;

        /// <summary>
        /// Kept as a string with the default "10"; this class never converts it to a number.
        /// </summary>
        string m_sGroupByOptionAmount = string.Empty;

        /// <summary>
        /// Defaults for a new chart are percentage of work orders closed, both closed and posted
        /// statuses, all three category flags, the All inclusion factor, and grouping by cost
        /// center with option All and amount 10. TargetCode and the range bounds stay empty.
        /// </summary>
        public CompletedWorkOrderChartView()
        {
            m_sFacility = App.CurrentFacility;
            
            m_sFilter1 = "Cost Center";
            m_sFilter2 = "Equipment Type";
            m_sPeriod = "Current Month";
            m_bIsPercentageOfWorkOrdersClosed = true;
            m_bIsWorkOrderStatusClosed = true;
            m_bIsWorkOrderStatusPosted = true;
            m_bMedicalEquipment = true;
            m_bUtilitiesManagement = true;
            m_bLifeSafety = true;
            m_bIsInclusionFactorAll = true;
            m_sTargetField = "Assigned To";
            m_sGroupBy = "Cost Center";
            m_sGroupByOption = "All";
            m_sGroupByOptionAmount = "10";
        }

        /// <summary>
        /// Reads every setting through oView's properties, so a null oView throws
        /// NullReferenceException at the first read. Event subscribers are not copied, so the new
        /// object starts with no listeners.
        /// </summary>
        public CompletedWorkOrderChartView(CompletedWorkOrderChartView oView)
        {
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sPeriod = oView.Period;
            m_bIsPercentageOfWorkOrdersClosed = oView.IsPercentageOfWorkOrdersClosed;
            m_bIsNumberOfWorkOrdersClosed = oView.IsNumberOfWorkOrdersClosed;
            m_bIsWorkOrderStatusClosed = oView.IsWorkOrderStatusClosed;
            m_bIsWorkOrderStatusPosted = oView.IsWorkOrderStatusPosted;
            m_bMedicalEquipment = oView.MedicalEquipment;
            m_bUtilitiesManagement = oView.UtilitiesManagement;
            m_bLifeSafety = oView.LifeSafety;
            m_bIsInclusionFactorAll = oView.IsInclusionFactorAll;
            m_bIsInclusionFactorRange = oView.IsInclusionFactorRange;
            m_sInclusionFactorRangeStart = oView.InclusionFactorRangeStart;
            m_sInclusionFactorRangeEnd = oView.InclusionFactorRangeEnd;
            m_sTargetField = oView.TargetField;
            m_sTargetCode = oView.TargetCode;
            m_sGroupBy = oView.GroupBy;
            m_sGroupByOption = oView.GroupByOption;
            m_sGroupByOptionAmount = oView.GroupByOptionAmount;
            // The lists were just created by the field initializers, so Clear leaves them empty
            // either way. The loops then add oView's items in order, duplicates included, into
            // this object's own collections, so later edits to one object's lists don't show in
            // the other. A null list on oView throws in its foreach.
            m_sFilter1List.Clear();
            m_sFilter2List.Clear();

            foreach (string s in oView.Filter1List)
            {
                m_sFilter1List.Add(s);
            }

            foreach (string s in oView.Filter2List)
            {
                m_sFilter2List.Add(s);
            }
        }

        /// <summary>
        /// Raises the two events in a fixed order, so every PropertyChanged handler has run before
        /// any ViewChanged handler. Each null check skips an event that has no subscribers; raising
        /// an event with no subscribers would otherwise throw.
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

        /// <summary>
        /// As in every setter here, assigning the current value does nothing. Strings compare by
        /// content, so setting "Cost Center" again on Filter1 or GroupBy raises no event.
        /// </summary>
        public string Facility
        {
            get
            {
                return m_sFacility;
            }
            set
            {
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }
            }
        }

        public string Filter1
        {
            get
            {
                return m_sFilter1;
            }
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
            get
            {
                return m_sFilter2;
            }
            set
            {
                if (m_sFilter2 != value)
                {
                    m_sFilter2 = value;
                    NotifyPropertyChanged("Filter2");
                }
            }
        }

        /// <summary>
        /// This setter compares collection references, not contents. Assigning a different
        /// collection with equal items still raises both events. Adding or removing items in place
        /// raises neither event here; only the collection's own CollectionChanged reports that.
        /// </summary>
        public ObservableCollection<string> Filter1List
        {
            get
            {
                return m_sFilter1List;
            }
            set
            {
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
                }
            }
        }

        public ObservableCollection<string> Filter2List
        {
            get
            {
                return m_sFilter2List;
            }
            set
            {
                if (m_sFilter2List != value)
                {
                    m_sFilter2List = value;
                    NotifyPropertyChanged("Filter2List");
                }
            }
        }
        
        /// <summary>
        /// Defaults to "Current Month". The value is free text and is not checked against any list
        /// of periods.
        /// </summary>
        public string Period
        {
            get
            {
                return m_sPeriod;
            }
            set
            {
                if (m_sPeriod != value)
                {
                    m_sPeriod = value;
                    NotifyPropertyChanged("Period");
                }
            }
        }

        /// <summary>
        /// The closed and posted status flags both default to true, and setting both to false is
        /// accepted without complaint.
        /// </summary>
        public bool IsWorkOrderStatusClosed
        {
            get
            {
                return m_bIsWorkOrderStatusClosed;
            }
            set
            {
                if (m_bIsWorkOrderStatusClosed != value)
                {
                    m_bIsWorkOrderStatusClosed = value;
                    NotifyPropertyChanged("IsWorkOrderStatusClosed");
                }
            }
        }

        public bool IsWorkOrderStatusPosted
        {
            get
            {
                return m_bIsWorkOrderStatusPosted;
            }
            set
            {
                if (m_bIsWorkOrderStatusPosted != value)
                {
                    m_bIsWorkOrderStatusPosted = value;
                    NotifyPropertyChanged("IsWorkOrderStatusPosted");
                }
            }
        }

        public bool IsPercentageOfWorkOrdersClosed
        {
            get
            {
                return m_bIsPercentageOfWorkOrdersClosed;
            }
            set
            {
                if (m_bIsPercentageOfWorkOrdersClosed != value)
                {
                    m_bIsPercentageOfWorkOrdersClosed = value;
                    NotifyPropertyChanged("IsPercentageOfWorkOrdersClosed");
                }
            }
        }

        public bool IsNumberOfWorkOrdersClosed
        {
            get
            {
                return m_bIsNumberOfWorkOrdersClosed;
            }
            set
            {
                if (m_bIsNumberOfWorkOrdersClosed != value)
                {
                    m_bIsNumberOfWorkOrdersClosed = value;
                    NotifyPropertyChanged("IsNumberOfWorkOrdersClosed");
                }
            }
        }

        /// <summary>
        /// Each of the three category flags toggles on its own and raises its own notification. The
        /// defaults turn all three on.
        /// </summary>
        public bool MedicalEquipment
        {
            get
            {
                return m_bMedicalEquipment;
            }
            set
            {
                if (m_bMedicalEquipment != value)
                {
                    m_bMedicalEquipment = value;
                    NotifyPropertyChanged("MedicalEquipment");
                }
            }
        }

        public bool UtilitiesManagement
        {
            get
            {
                return m_bUtilitiesManagement;
            }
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
            get
            {
                return m_bLifeSafety;
            }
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
            get
            {
                return m_bIsInclusionFactorAll;
            }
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
            get
            {
                return m_bIsInclusionFactorRange;
            }
            set
            {
                if (m_bIsInclusionFactorRange != value)
                {
                    m_bIsInclusionFactorRange = value;
                    NotifyPropertyChanged("IsInclusionFactorRange");
                }
            }
        }

        public string InclusionFactorRangeStart
        {
            get
            {
                return m_sInclusionFactorRangeStart;
            }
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
            get
            {
                return m_sInclusionFactorRangeEnd;
            }
            set
            {
                if (m_sInclusionFactorRangeEnd != value)
                {
                    m_sInclusionFactorRangeEnd = value;
                    NotifyPropertyChanged("InclusionFactorRangeEnd");
                }
            }
        }

        /// <summary>
        /// Defaults to "Assigned To". Changing TargetField leaves TargetCode as it was, because
        /// this setter stores only its own field.
        /// </summary>
        public string TargetField
        {
            get
            {
                return m_sTargetField;
            }
            set
            {
                if (m_sTargetField != value)
                {
                    m_sTargetField = value;
                    NotifyPropertyChanged("TargetField");
                }
            }
        }

        public string TargetCode
        {
            get
            {
                return m_sTargetCode;
            }
            set
            {
                if (m_sTargetCode != value)
                {
                    m_sTargetCode = value;
                    NotifyPropertyChanged("TargetCode");
                }
            }
        }

        /// <summary>
        /// GroupBy, GroupByOption and GroupByOptionAmount are separate setters, so changing all
        /// three raises ViewChanged three times, once for each.
        /// </summary>
        public string GroupBy
        {
            get
            {
                return m_sGroupBy;
            }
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
            get
            {
                return m_sGroupByOption;
            }
            set
            {
                if (m_sGroupByOption != value)
                {
                    m_sGroupByOption = value;
                    NotifyPropertyChanged("GroupByOption");
                }
            }
        }

        public string GroupByOptionAmount
        {
            get
            {
                return m_sGroupByOptionAmount;
            }
            set
            {
                if (m_sGroupByOptionAmount != value)
                {
                    m_sGroupByOptionAmount = value;
                    NotifyPropertyChanged("GroupByOptionAmount");
                }
            }
        }
    }
}
