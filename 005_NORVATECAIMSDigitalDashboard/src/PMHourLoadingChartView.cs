/*
 * Holds the settings of a PM hour loading chart and reports each change: facility, four filter
 * names with their value lists, the first forecast date, the y-axis measure and the loading
 * period. Each setter stores a value only when it differs from the current one, then calls
 * NotifyPropertyChanged, which raises PropertyChanged for bindings and then ViewChanged. The
 * default constructor chooses hours on the y-axis and monthly periods starting today. The copy
 * constructor clones another view and fills this instance's own filter lists with that view's
 * items. Neither constructor raises events.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class PMHourLoadingChartView
        : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Facility is read from App.CurrentFacility once, here. Only the hours and month flags are
        /// set true. The count and week flags keep their false defaults, which leaves one choice
        /// made in each pair.
        /// </summary>
        public PMHourLoadingChartView()
        {
            m_sFacility = NORVATEC.AIMS.DigitalDashboard.App.CurrentFacility;
            m_sFilter1 = "Cost Center";
            m_sFilter2 = "Equipment Type";
            m_sFilter3 = "Service Department";
            m_sFilter4 = "Employee";
            // DateTime.Today is midnight of the local date when the view is built. A view kept
            // open past midnight therefore still forecasts from the earlier day.
            m_oBeginningForecastDate = DateTime.Today;
            m_bIsYAxisWorkOrderHours = true;
            m_bIsLoadingPeriodMonth = true;
        }
        /// <summary>
        /// Clones oView field by field; a null oView throws NullReferenceException. All four flags
        /// are copied as they stand, so a pair that is both true or both false on oView stays that
        /// way here. Event subscribers are not copied.
        /// </summary>
        public PMHourLoadingChartView(PMHourLoadingChartView oView)
        {
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sFilter3 = oView.Filter3;
            m_sFilter4 = oView.Filter4;
            m_oBeginningForecastDate = oView.BeginningForecastDate;
            m_bIsYAxisWorkOrderCount = oView.IsYAxisWorkOrderCount;
            m_bIsYAxisWorkOrderHours = oView.IsYAxisWorkOrderHours;
            m_bIsLoadingPeriodWeek = oView.IsLoadingPeriodWeek;
            m_bIsLoadingPeriodMonth = oView.IsLoadingPeriodMonth;

            // empty collections
            m_sFilter1List.Clear();
            m_sFilter2List.Clear();
            m_sFilter3List.Clear();
            m_sFilter4List.Clear();

            // transfer collections
            foreach (string sItem in oView.Filter1List)
                m_sFilter1List.Add(sItem);
            foreach (string sItem in oView.Filter2List)
                m_sFilter2List.Add(sItem);
            foreach (string sItem in oView.Filter3List)
                m_sFilter3List.Add(sItem);
            foreach (string sItem in oView.Filter4List)
                m_sFilter4List.Add(sItem);
        }

        #endregion Constructors

        #region Attributes

        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty;
        private string m_sFilter2 = string.Empty;
        private string m_sFilter3 = string.Empty;
        private string m_sFilter4 = string.Empty;
        /// <summary>
        /// Each list is created at field initialization, before the constructor body runs, so every
        /// instance owns four separate empty lists.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
        private DateTime m_oBeginningForecastDate = DateTime.Today;
        bool m_bIsYAxisWorkOrderCount = false;
        bool m_bIsYAxisWorkOrderHours = false;
        bool m_bIsLoadingPeriodWeek = false;
        bool m_bIsLoadingPeriodMonth = false;

        #endregion Attributes

        #region Events/Handlers

        public event PropertyChangedEventHandler PropertyChanged = null;
        /// <summary>
        /// ViewChanged carries no property name and follows every PropertyChanged, so it tells
        /// subscribers only that some setting changed.
        /// </summary>
        public event EventHandler ViewChanged = null;

        /// <summary>
        /// Runs only after a setter has stored a new value. The order is fixed: PropertyChanged
        /// first, then ViewChanged. When there are no subscribers, the null checks skip both
        /// events.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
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
        public string Filter4
        {
            get { return m_sFilter4; }
            set
            {
                if (m_sFilter4 != value)
                {
                    m_sFilter4 = value;
                    NotifyPropertyChanged("Filter4");
                }
            }
        }
        /// <summary>
        /// This setter compares references. A new collection with identical items still raises both
        /// events. Adding to or removing from the current list raises only that collection's
        /// CollectionChanged, not this class's events.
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
        public ObservableCollection<string> Filter4List
        {
            get { return m_sFilter4List; }
            set
            {
                if (m_sFilter4List != value)
                {
                    m_sFilter4List = value;
                    NotifyPropertyChanged("Filter4List");
                }
            }
        }
        /// <summary>
        /// DateTime equality compares ticks only, so setting the same instant with a different Kind
        /// raises nothing. A different time of day on the same date does count as a change.
        /// </summary>
        public DateTime BeginningForecastDate
        {
            get { return m_oBeginningForecastDate; }
            set
            {
                if (m_oBeginningForecastDate != value)
                {
                    m_oBeginningForecastDate = value;
                    NotifyPropertyChanged("BeginningForecastDate");
                }
            }
        }
        /// <summary>
        /// The two y-axis flags are separate properties, and nothing here clears one when the other
        /// is set, so both can be true or both false at once. Setting one raises events only for
        /// that property.
        /// </summary>
        public bool IsYAxisWorkOrderCount
        {
            get { return m_bIsYAxisWorkOrderCount; }
            set
            {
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
        /// <summary>
        /// Week and month are likewise independent. Switching from month to week takes two
        /// assignments and raises two ViewChanged events.
        /// </summary>
        public bool IsLoadingPeriodWeek
        {
            get { return m_bIsLoadingPeriodWeek; }
            set
            {
                if (m_bIsLoadingPeriodWeek != value)
                {
                    m_bIsLoadingPeriodWeek = value;
                    NotifyPropertyChanged("IsLoadingPeriodWeek");
                }
            }
        }
        public bool IsLoadingPeriodMonth
        {
            get { return m_bIsLoadingPeriodMonth; }
            set
            {
                if (m_bIsLoadingPeriodMonth != value)
                {
                    m_bIsLoadingPeriodMonth = value;
                    NotifyPropertyChanged("IsLoadingPeriodMonth");
                }
            }
        }
        #endregion Properties
    }
}
