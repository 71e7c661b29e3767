/*
 * Keeps every setting of the PM completion chart in one bindable object. Each public property
 * stores its value in a backing field and, only when the new value differs, calls
 * NotifyPropertyChanged. That raises PropertyChanged for data binding and then ViewChanged for
 * listeners that only need to know the view changed. The default constructor fills starting
 * choices, and the copy constructor duplicates another view. Both write backing fields directly,
 * so neither raises any event.
 */
using System;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    //
    // Data view model class for PM Completion chart
    //
    public class PMCompletionChartView : INotifyPropertyChanged
    {
        // INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;


        // ViewChanged event
        public event EventHandler ViewChanged;


        // NotifyPropertyChanged (for data binding)
        private void NotifyPropertyChanged(String sProperty)
        {
            // Raises PropertyChanged before ViewChanged, so bound controls are updated before
            // ViewChanged listeners run; the null checks let the call succeed with no subscribers.
            // ViewChanged gets empty EventArgs, so its listeners cannot tell which property
            // changed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            if (ViewChanged != null)
                ViewChanged(this, new EventArgs());
        }


        /// <summary>
        /// Starting settings for a new chart. Any flag not set here keeps its field default of
        /// false, so IsDataFormatNumber, IsDataFormatAverage, IsInclusionFactorRange,
        /// IsIncludeResultsZero and IsBasedOnRequestDate start off. TargetCode and both inclusion
        /// range bounds start empty.
        /// </summary>
        public PMCompletionChartView()
        {
            // Reads App.CurrentFacility once, at construction; a later change to that value does
            // not reach this view.
            m_sFacility = App.CurrentFacility;
            m_sFilter1 = "Cost Center";
            m_sFilter2 = "Equipment Type";
            m_sPeriod = "All";

            // Of the three data format flags only the percentage one is set, so a new view starts
            // in percentage mode with "Open vs. Closed". The number and average options still get
            // values, which stay stored while their flags are off.
            m_bIsDataFormatPercentage = true;
            m_sDataFormatNumberOption = "Completed";
            m_sDataFormatAverageOption = "Completed";
            m_sDataFormatAverageOptionPer = "Month";
            m_sDataFormatPercentageOption = "Open vs. Closed";

            m_bIsIncludeEmployees = true;
            m_bIsIncludeProviders = true;
            m_bIsShowOdometer = true;

            // Medical equipment flag
            m_bMedicalEquipment = true;
            m_bUtilitiesManagement = true;
            m_bLifeSafety = true;

            // Inclusion covers everything by default; the range flag stays false and its bounds
            // stay empty.
            m_bIsInclusionFactorAll = true;

            m_sTargetField = "Assigned To";

            m_sGroupBy = "Cost Center";
            m_sGroupByOption = "All";
            // The group amount is kept as the text "10", not a number, so any numeric use of it
            // needs parsing.
            m_sGroupByOptionAmount = "10";

            // Close date is the default basis; the request-date flag stays false.
            m_bIsBasedOnCloseDate = true;
        }


        /// <summary>
        /// Builds a copy of oView by reading its public getters and writing this object's backing
        /// fields, so no event fires and none of oView's subscribers carry over. A null oView
        /// throws NullReferenceException at the first read. Field initializers have already run, so
        /// both list fields hold this object's own empty collections before the copy loops fill
        /// them.
        /// </summary>
        public PMCompletionChartView(PMCompletionChartView oView)
        {
            
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sPeriod = oView.Period;

            m_bIsDataFormatNumber = oView.IsDataFormatNumber;
            m_sDataFormatNumberOption = oView.DataFormatNumberOption;

            m_bIsDataFormatAverage = oView.IsDataFormatAverage;
            m_sDataFormatAverageOption = oView.DataFormatAverageOption;
            m_sDataFormatAverageOptionPer = oView.DataFormatAverageOptionPer;

            m_bIsDataFormatPercentage = oView.IsDataFormatPercentage;
            m_sDataFormatPercentageOption = oView.DataFormatPercentageOption;

            m_bIsIncludeEmployees = oView.IsIncludeEmployees; 
            m_bIsIncludeProviders = oView.IsIncludeProviders;
            m_bIsShowOdometer = oView.IsShowOdometer;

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

            m_bIsIncludeResultsZero = oView.IsIncludeResultsZero;

            m_bIsBasedOnCloseDate = oView.IsBasedOnCloseDate;
            m_bIsBasedOnRequestDate = oView.IsBasedOnRequestDate;

            // The loops add each string from oView's lists in order into this object's own
            // collections, so later edits to either view's lists do not show in the other.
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

        #region Public Properties used in Charts

        // Facility
        private string m_sFacility = string.Empty;
        /// <summary>
        /// Setter pattern used by every property below: != on strings compares text, so assigning
        /// the same text again raises nothing. Any different text, null included, is stored and
        /// announced under the property's own name.
        /// </summary>
        public string Facility
        {
            get { return m_sFacility; }
            set
            {
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }
            }
        }


        // Filter1
        private string m_sFilter1= string.Empty;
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
        private string m_sFilter2 = string.Empty;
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
        /// <summary>
        /// The setter compares references, so assigning a different collection notifies even when
        /// its contents match. Adding or removing items in the current collection never passes
        /// through this setter and raises only the collection's own CollectionChanged.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> m_sFilter1List = new System.Collections.ObjectModel.ObservableCollection<string>();
        public System.Collections.ObjectModel.ObservableCollection<string> Filter1List
        {
            get { return m_sFilter1List; }
            set
            {
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
                }
            }
        }
        private System.Collections.ObjectModel.ObservableCollection<string> m_sFilter2List = new System.Collections.ObjectModel.ObservableCollection<string>();

        public System.Collections.ObjectModel.ObservableCollection<string> Filter2List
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


        private string m_sPeriod = string.Empty;
        /// <summary>
        /// A new view starts with "All"; the text is stored as given, with no check against a set
        /// of allowed periods.
        /// </summary>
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


        //
        // Data Format
        public bool m_bIsDataFormatNumber = false;
        /// <summary>
        /// The backing field is public, so code that writes m_bIsDataFormatNumber directly skips
        /// both PropertyChanged and ViewChanged; only the property raises them. The same holds for
        /// the other public m_b fields in this class.
        /// </summary>
        public bool IsDataFormatNumber
        {
            get { return m_bIsDataFormatNumber; }
            set
            {
                if (m_bIsDataFormatNumber != value)
                {
                    m_bIsDataFormatNumber = value;
                    NotifyPropertyChanged("IsDataFormatNumber");
                }
            }
        }

        private string m_sDataFormatNumberOption = string.Empty;
        public string DataFormatNumberOption
        {
            get { return m_sDataFormatNumberOption; }
            set
            {
                if (m_sDataFormatNumberOption != value)
                {
                    m_sDataFormatNumberOption = value;
                    NotifyPropertyChanged("DataFormatNumberOption");
                }
            }
        }

        public bool m_bIsDataFormatAverage = false;
        /// <summary>
        /// The number, average and percentage format flags are separate; nothing in this class
        /// clears the others when one is set, so two or more can be true at once.
        /// </summary>
        public bool IsDataFormatAverage
        {
            get { return m_bIsDataFormatAverage; }
            set
            {
                if (m_bIsDataFormatAverage != value)
                {
                    m_bIsDataFormatAverage = value;
                    NotifyPropertyChanged("IsDataFormatAverage");
                }
            }
        }

        private string m_sDataFormatAverageOption = string.Empty;
        public string DataFormatAverageOption
        {
            get { return m_sDataFormatAverageOption; }
            set
            {
                if (m_sDataFormatAverageOption != value)
                {
                    m_sDataFormatAverageOption = value;
                    NotifyPropertyChanged("DataFormatAverageOption");
                }
            }
        }
        private string m_sDataFormatAverageOptionPer = string.Empty;
        /// <summary>
        /// A new view starts with "Month" here, next to "Completed" as the average option.
        /// </summary>
        public string DataFormatAverageOptionPer
        {
            get { return m_sDataFormatAverageOptionPer; }
            set
            {
                if (m_sDataFormatAverageOptionPer != value)
                {
                    m_sDataFormatAverageOptionPer = value;
                    NotifyPropertyChanged("DataFormatAverageOptionPer");
                }
            }
        }

        public bool m_bIsDataFormatPercentage = false;
        public bool IsDataFormatPercentage
        {
            get { return m_bIsDataFormatPercentage; }
            set
            {
                if (m_bIsDataFormatPercentage != value)
                {
                    m_bIsDataFormatPercentage = value;
                    NotifyPropertyChanged("IsDataFormatPercentage");
                }
            }
        }


        private string m_sDataFormatPercentageOption = string.Empty;
        public string DataFormatPercentageOption
        {
            get { return m_sDataFormatPercentageOption; }
            set
            {
                if (m_sDataFormatPercentageOption != value)
                {
                    m_sDataFormatPercentageOption = value;
                    NotifyPropertyChanged("DataFormatPercentageOption");
                }
            }
        }


        // Open/Close Options
        // IsIncludeEmployees
        public bool m_bIsIncludeEmployees = false;
        /// <summary>
        /// Employees, providers and the odometer are all on in a new view even though their field
        /// initializers say false, because the default constructor sets them.
        /// </summary>
        public bool IsIncludeEmployees
        {
            get { return m_bIsIncludeEmployees; }
            set
            {
                if (m_bIsIncludeEmployees != value)
                {
                    m_bIsIncludeEmployees = value;
                    NotifyPropertyChanged("IsIncludeEmployees");
                }
            }
        }

        // IsIncludeProviders
        public bool m_bIsIncludeProviders = false;
        public bool IsIncludeProviders
        {
            get { return m_bIsIncludeProviders; }
            set
            {
                if (m_bIsIncludeProviders != value)
                {
                    m_bIsIncludeProviders = value;
                    NotifyPropertyChanged("IsIncludeProviders");
                }
            }
        }

        // IsShowOdometer
        public bool m_bIsShowOdometer = false;
        public bool IsShowOdometer
        {
            get { return m_bIsShowOdometer; }
            set
            {
                if (m_bIsShowOdometer != value)
                {
                    m_bIsShowOdometer = value;
                    NotifyPropertyChanged("IsShowOdometer");
                }
            }
        }


        //
        // Inclusion Factor
        // Facility Type
        private bool m_bMedicalEquipment = false;
        /// <summary>
        /// The three facility-type flags all start true in the default constructor, and each can be
        /// cleared on its own; no rule here ties them together.
        /// </summary>
        public bool MedicalEquipment
        {
            get { return m_bMedicalEquipment; }
            set
            {
                if (m_bMedicalEquipment != value)
                {
                    m_bMedicalEquipment = value;
                    NotifyPropertyChanged("MedicalEquipment");
                }
            }
        }
        private bool m_bUtilitiesManagement = false;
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
        private bool m_bLifeSafety = false;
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

        private bool m_bIsInclusionFactorAll = false;
        /// <summary>
        /// IsInclusionFactorAll and IsInclusionFactorRange are stored independently, so both may be
        /// true, or both false, at the same time.
        /// </summary>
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

        private bool m_bIsInclusionFactorRange = false;
        public bool IsInclusionFactorRange
        {
            get { return m_bIsInclusionFactorRange; }
            set
            {
                if (m_bIsInclusionFactorRange != value)
                {
                    m_bIsInclusionFactorRange = value;
                    NotifyPropertyChanged("IsInclusionFactorRange");
                }
            }
        }

        private string m_sInclusionFactorRangeStart = string.Empty;
        /// <summary>
        /// Range bounds are free text, not parsed or compared here, so an empty, reversed or
        /// non-numeric range is stored just as given.
        /// </summary>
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

        private string m_sInclusionFactorRangeEnd = string.Empty;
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

        // Target
        private string m_sTargetField = string.Empty;
        /// <summary>
        /// A new view targets "Assigned To" with an empty TargetCode; the copy constructor carries
        /// both over together.
        /// </summary>
        public string TargetField
        {
            get { return m_sTargetField; }
            set
            {
                if (m_sTargetField != value)
                {
                    m_sTargetField = value;
                    NotifyPropertyChanged("TargetField");
                }
            }
        }
        private string m_sTargetCode = string.Empty;
        public string TargetCode
        {
            get { return m_sTargetCode; }
            set
            {
                if (m_sTargetCode != value)
                {
                    m_sTargetCode = value;
                    NotifyPropertyChanged("TargetCode");
                }
            }
        }
        private string m_sGroupBy= string.Empty;
        /// <summary>
        /// A new view groups by "Cost Center" with option "All" and amount "10", all three kept as
        /// plain text.
        /// </summary>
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

        private string m_sGroupByOption = string.Empty;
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

        private string m_sGroupByOptionAmount = string.Empty;
        /// <summary>
        /// Stored as text, so a non-numeric amount is accepted and announced like any other change.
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
        private bool m_bIsIncludeResultsZero = false;
        /// <summary>
        /// False in a new view; the copy constructor takes the source view's value.
        /// </summary>
        public bool IsIncludeResultsZero
        {
            get { return m_bIsIncludeResultsZero; }
            set
            {
                if (m_bIsIncludeResultsZero != value)
                {
                    m_bIsIncludeResultsZero = value;
                    NotifyPropertyChanged("IsIncludeResultsZero");
                }
            }
        }

        private bool m_bIsBasedOnCloseDate = false;
        /// <summary>
        /// The close-date and request-date flags are independent; setting one does not clear the
        /// other, and a new view starts with close date only.
        /// </summary>
        public bool IsBasedOnCloseDate
        {
            get { return m_bIsBasedOnCloseDate; }
            set
            {
                if (m_bIsBasedOnCloseDate != value)
                {
                    m_bIsBasedOnCloseDate = value;
                    NotifyPropertyChanged("IsBasedOnCloseDate");
                }
            }
        }
        private bool m_bIsBasedOnRequestDate = false;
        public bool IsBasedOnRequestDate
        {
            get { return m_bIsBasedOnRequestDate; }
            set
            {
                if (m_bIsBasedOnRequestDate != value)
                {
                    m_bIsBasedOnRequestDate = value;
                    NotifyPropertyChanged("IsBasedOnRequestDate");
                }
            }
        }

        #endregion
    }
}
