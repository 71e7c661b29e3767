/*
 * Holds the settings of an employee productivity chart and reports every change to them: report
 * type, facility, four filter fields with their value lists, period, and target field and code.
 * Each setter stores a value only when it differs from the current one, then calls
 * NotifyPropertyChanged. That method raises PropertyChanged with the property name and then
 * ViewChanged, so listeners to either event hear of the same change. The parameterless constructor
 * fills defaults, while the copy constructor takes another view's strings and copies the entries
 * of its four lists into this view's own collections. Both constructors write fields directly, so
 * neither raises an event.
 */
using System;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class EmployeeProductivityChartView : System.ComponentModel.INotifyPropertyChanged
    {
    #region Private Properties
        /// <summary>
        /// String settings start as empty text rather than null; TargetCode stays empty after the
        /// parameterless constructor, which does not set it.
        /// </summary>
        private string m_sReportType = string.Empty;
        
        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty;
        private string m_sFilter2 = string.Empty;
        private string m_sFilter3 = string.Empty;
        private string m_sFilter4 = string.Empty;
        /// <summary>
        /// Each view owns its four list collections from construction; the copy constructor fills
        /// these instead of taking the source's collection objects.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
     
        private string m_sPeriod = string.Empty;
        private string m_sTargetField = string.Empty;
        private string m_sTargetCode = string.Empty;
    #endregion

    #region Events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ViewChanged;        
    #endregion

    #region Initialization
        public EmployeeProductivityChartView()
        {                    
            m_sReportType = "Standard";
            // App.CurrentFacility is read once here; a later change to it does not reach a view
            // that already exists.
            m_sFacility = App.CurrentFacility;
            m_sFilter1 = "Equipment Type";
            m_sFilter2 = "Service Department";
            m_sFilter3 = "Equipment Class";
            m_sFilter4 = "Work Order Type";
            m_sPeriod = "Current Month";
            m_sTargetField = "Equipment Class";
         
        }

        /// <summary>
        /// oView must not be null, as its members are read straight away. Values go into the fields
        /// directly, so copying raises no PropertyChanged or ViewChanged.
        /// </summary>
        public EmployeeProductivityChartView(EmployeeProductivityChartView oView)
        {
            m_sReportType = oView.ReportType;
            
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sFilter3 = oView.Filter3;
            m_sFilter4 = oView.Filter4;
            
            m_sPeriod = oView.Period;
            m_sTargetField = oView.TargetField;
            m_sTargetCode = oView.m_sTargetCode;

            m_sFilter1List.Clear();
            m_sFilter2List.Clear();
            m_sFilter3List.Clear();
            m_sFilter4List.Clear();

            string sItem;

            // Copying entry by entry means that adding to or removing from either view's lists
            // later does not show in the other; the string entries are the same objects, which
            // cannot change.
            foreach (string oItem in oView.Filter1List)
            {
                sItem = oItem;
                m_sFilter1List.Add(sItem);
            }

            foreach (string oItem in oView.Filter2List)
            {
                sItem = oItem;
                m_sFilter2List.Add(sItem);
            }

            foreach (string oItem in oView.Filter3List)
            {
                sItem = oItem;
                m_sFilter3List.Add(sItem);
            }

            foreach (string oItem in oView.Filter4List)
            {
                sItem = oItem;
                m_sFilter4List.Add(sItem);
            }
        }
    #endregion

    #region Virtual Methods
        /// <summary>
        /// PropertyChanged goes first with the property name, then ViewChanged with empty
        /// arguments; an event with no subscribers is skipped. ViewChanged handlers get no name, so
        /// every change looks the same to them.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (this.PropertyChanged != null)
            {                
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sProperty));
            }

            if (ViewChanged != null)
            {
                ViewChanged(this, new EventArgs());
            }
        }
    #endregion

    #region Public Methods
        public string Facility
        {
            get
            {
                return m_sFacility;
            }
            set
            {
                // String setters compare with !=, which is ordinal value equality, so setting the
                // same text again raises no event; e.g. setting Period to "Current Month" when it
                // already holds "Current Month" does nothing. Every setter below follows this
                // pattern.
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

        public string Filter3
        {
            get
            {
                return m_sFilter3;
            }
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
            get
            {
                return m_sFilter4;
            }
            set
            {
                if (m_sFilter4 != value)
                {
                    m_sFilter4 = value;
                    NotifyPropertyChanged("Filter4");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<String> Filter1List
        {
            get
            {
                return m_sFilter1List;
            }
            set
            {
                // List setters compare references: assigning another collection with the same
                // entries still notifies, while adding to or removing from the current one raises
                // only that collection's own CollectionChanged, not these events.
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<string> Filter2List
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

        public System.Collections.ObjectModel.ObservableCollection<string> Filter3List
        {
            get
            {
                return m_sFilter3List;
            }
            set
            {
                if (m_sFilter3List != value)
                {
                    m_sFilter3List = value;
                    NotifyPropertyChanged("Filter3List");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> Filter4List
        {
            get
            {
                return m_sFilter4List;
            }
            set
            {
                if (m_sFilter4List != value)
                {
                    m_sFilter4List = value;
                    NotifyPropertyChanged("Filter4List");
                }
            }
        }
        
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
      
        public string ReportType
        {
            get
            {
                return m_sReportType;
            }
            set
            {
                if (m_sReportType != value)
                {
                    m_sReportType = value;
                    NotifyPropertyChanged("ReportType");
                }
            }
        }
    #endregion
    }
}
