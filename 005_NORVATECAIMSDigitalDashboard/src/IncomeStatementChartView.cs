/*
 * Holds the settings of an income statement chart and reports each change: facility, two filter
 * names with their value lists, period, actual and budget toggles, and target and grouping
 * choices. Each setter compares the new value with the stored one; only when they differ does it
 * store the value and call NotifyPropertyChanged. That method raises PropertyChanged for bindings
 * and then the general ViewChanged event. The default constructor fills in fixed starting choices,
 * and the copy constructor clones another view. Neither constructor raises any event, because both
 * write fields directly.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class IncomeStatementChartView
        : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Sets the starting choices for a new chart. Facility is read once from
        /// App.CurrentFacility, so later changes there do not reach this view. TargetCode is not
        /// set here and stays empty. GroupByOptionAmount holds its number as the text "10".
        /// </summary>
        public IncomeStatementChartView()
        {
            m_sFacility = NORVATEC.AIMS.DigitalDashboard.App.CurrentFacility;
            m_sFilter1 = "Facility/Cost Center Code";
            m_sFilter2 = "Account Code";
            m_sPeriod = "Current Year";
            m_bIsDisplayActual = true;
            m_bIsDisplayBudget = true;
            m_sTargetField = "All";
            m_sGroupBy = "Facility/Cost Center Code";
            m_sGroupByOption = "All";
            m_sGroupByOptionAmount = "10";
        }
        /// <summary>
        /// Clones oView; a null oView throws NullReferenceException at the first property read.
        /// Subscribers to oView's events are not carried over, so the copy starts with none.
        /// </summary>
        public IncomeStatementChartView(IncomeStatementChartView oView)
        {
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sPeriod = oView.Period;
            m_bIsDisplayActual = oView.IsDisplayActual;
            m_bIsDisplayBudget = oView.IsDisplayBudget;
            m_sTargetField = oView.TargetField;
            m_sTargetCode = oView.TargetCode;
            m_sGroupBy = oView.GroupBy;
            m_sGroupByOption = oView.GroupByOption;
            m_sGroupByOptionAmount = oView.GroupByOptionAmount;

            // empty collections
            m_sFilter1List.Clear();
            m_sFilter2List.Clear();

            // transfer collections
            foreach (string sItem in oView.Filter1List)
                m_sFilter1List.Add(sItem);
            foreach (string sItem in oView.Filter2List)
                m_sFilter2List.Add(sItem);
        }

        #endregion Constructors

        #region Attributes

        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty;
        private string m_sFilter2 = string.Empty;
        /// <summary>
        /// Created during field initialization, before any constructor body runs, so every instance
        /// starts with its own empty list.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private string m_sPeriod = string.Empty;
        bool m_bIsDisplayActual = false;
        bool m_bIsDisplayBudget = false;
        private string m_sTargetField = string.Empty;
        private string m_sTargetCode = string.Empty;
        private string m_sGroupBy = string.Empty;
        private string m_sGroupByOption = string.Empty;
        private string m_sGroupByOptionAmount = string.Empty;


        #endregion Attributes


        #region Events/Handlers

        /// <summary>
        /// ViewChanged carries no property name and fires right after PropertyChanged for every
        /// change, so its subscribers learn that something changed but not what.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
        public event EventHandler ViewChanged = null;

        /// <summary>
        /// Only setters call this, and only after a real change. PropertyChanged always goes first,
        /// then ViewChanged, and the null checks skip any event with no subscribers. Setting three
        /// properties in a row raises ViewChanged three times.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this
                    , new System.ComponentModel.PropertyChangedEventArgs(sProperty));

            if (ViewChanged != null)
                ViewChanged(this, new EventArgs());
        }

        #endregion Events/Handlers

        #region Properties

        public string Facility
        {
            get { return m_sFacility; }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // events. A change to or from null does count as a change.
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
        /// <summary>
        /// This setter compares references, not contents. Assigning a different collection with the
        /// same items still raises both events. Add or Remove on the current collection raises
        /// neither of this class's events, only the collection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<string> Filter1List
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
        /// <summary>
        /// Actual and budget are independent flags. Both start true, and nothing here stops both
        /// from being false.
        /// </summary>
        public bool IsDisplayActual
        {
            get { return m_bIsDisplayActual; }
            set
            {
                if (m_bIsDisplayActual != value)
                {
                    m_bIsDisplayActual = value;
                    NotifyPropertyChanged("IsDisplayActual");
                }
            }
        }
        public bool IsDisplayBudget
        {
            get { return m_bIsDisplayBudget; }
            set
            {
                if (m_bIsDisplayBudget != value)
                {
                    m_bIsDisplayBudget = value;
                    NotifyPropertyChanged("IsDisplayBudget");
                }
            }
        }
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
        /// Kept as a string, so no parsing or range check happens here. "10" and "010" count as
        /// different values, and switching between them raises notification.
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

        #endregion Properties
    }
}
