/*
 * Holds the settings of a contract cost versus budget chart as a bindable object: facility, four
 * filter selections with their option lists, reporting period, grouping and two comparison flags.
 * Each property setter stores a new value only when it differs from the current one. It then calls
 * NotifyPropertyChanged, which raises PropertyChanged with the property name and afterwards the
 * nameless ViewChanged event. The parameterless constructor fills in defaults. The copy
 * constructor duplicates another view, including copies of its four option lists, by writing
 * fields directly so that no event fires while it runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.DataVisualization.Charting;
using ComponentArt.Silverlight.DataVisualization.Gauges;
using System.ComponentModel;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class ContractCostVsBudgetChartView : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Carries the changed property's name for data binding and always fires before ViewChanged
        /// for the same change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires after PropertyChanged on every real change with empty EventArgs, so a listener
        /// learns that some setting moved but not which one.
        /// </summary>
        public event EventHandler ViewChanged;

        #endregion

        #region Contructors

        /// <summary>
        /// Builds a view with default settings. Anything not set here keeps its field initializer,
        /// so IsPeriodCustom stays false, PeriodBegin and PeriodEnd both hold the date on which the
        /// object is created, and the four option lists start empty.
        /// </summary>
        public ContractCostVsBudgetChartView()
        {
            // Copies the application's current facility text as it is now; a later change there
            // does not reach this view.
            m_sFacility = App.CurrentFacility;
            // Fields are assigned directly rather than through the setters, so construction raises
            // no events, and no handler could be subscribed yet in any case.
            m_sFilter1 = "Service Department";
            m_sFilter2 = "Requesting Department";
            m_sFilter3 = "Supplier";
            m_sFilter4 = "Control ID";
            // IsPeriodFixed and IsPeriodCustom are stored as separate flags, and nothing in this
            // class keeps exactly one of them true.
            m_bIsPeriodFixed = true;
            m_sPeriod = "Current Year";
            m_sGroupBy = "Service Department";
            m_sGroupByOption = "All";
            // The amount is held as text and is never parsed or range-checked in this class.
            m_sGroupByOptionAmount = "10";
            // The two comparison flags are also independent booleans. The defaults select budget
            // versus expended, but nothing here stops both from being true or both false.
            m_bIsHoursVsExpended = false;
            m_bIsBudgetVsExpended = true;
        }
        /// <summary>
        /// Copies every setting of oView into a new view. oView must be non-null, and so must each
        /// of its four lists, or a NullReferenceException is thrown. The new view starts with no
        /// event subscribers, since only fields are read.
        /// </summary>
        public ContractCostVsBudgetChartView(ContractCostVsBudgetChartView oView)
        {
            m_sFacility = oView.Facility;
            m_sFilter1 = oView.Filter1;
            m_sFilter2 = oView.Filter2;
            m_sFilter3 = oView.Filter3;
            m_sFilter4 = oView.Filter4;
            m_bIsPeriodFixed = oView.IsPeriodFixed;
            m_bIsPeriodCustom = oView.IsPeriodCustom;
            m_sPeriod = oView.Period;
            m_oPeriodBegin = oView.PeriodBegin;
            m_oPeriodEnd = oView.PeriodEnd;
            m_sGroupBy = oView.GroupBy;
            m_sGroupByOption = oView.GroupByOption;
            m_sGroupByOptionAmount = oView.GroupByOptionAmount;
            m_bIsHoursVsExpended = oView.IsHoursVsExpended;
            m_bIsBudgetVsExpended = oView.IsBudgetVsExpended;

            // These lists are this instance's own collections, created by the field initializers.
            // Clearing them and refilling item by item gives the copy separate collections, so
            // adding to or removing from one view's list later leaves the other unchanged. For
            // example, copying a view whose Filter3List holds two supplier names yields a new list
            // with the same two strings in the same order.
            m_sFilter1List.Clear();
            m_sFilter2List.Clear();
            m_sFilter3List.Clear();
            m_sFilter4List.Clear();
            foreach (string sItem in oView.Filter1List)
                m_sFilter1List.Add(sItem);
            foreach (string sItem in oView.Filter2List)
                m_sFilter2List.Add(sItem);
            foreach (string sItem in oView.Filter3List)
                m_sFilter3List.Add(sItem);
            foreach (string sItem in oView.Filter4List)
                m_sFilter4List.Add(sItem);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every setter calls this only after storing the new value, so handlers already read the
        /// updated property. Because PropertyChanged is raised first, an exception thrown by one of
        /// its handlers keeps ViewChanged from firing.
        /// </summary>
        private void NotifyPropertyChanged(String sProperty)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            if (ViewChanged != null)
                ViewChanged(this, new EventArgs());
        }        
        #endregion

        #region Properties

        private String m_sFacility = string.Empty;
        public String Facility
        {
            get { return m_sFacility; }
            set
            {
                // Strings compare by value here, so assigning an equal string raises nothing. For
                // example, setting Facility to its current text fires no events, while a different
                // text fires PropertyChanged("Facility") and then ViewChanged once. Every other
                // string, boolean and date setter below follows the same pattern.
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }
            }
        }

        /// <summary>
        /// Service Department, Requesting Department, Supplier, Control ID
        /// </summary>
        private String m_sFilter1 = string.Empty;
        public String Filter1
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
        private String m_sFilter2 = string.Empty;
        public String Filter2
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
        private String m_sFilter3 = string.Empty;
        public String Filter3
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
        private String m_sFilter4 = string.Empty;
        public String Filter4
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
        /// Option lists for chart filters
        /// </summary>
        private ObservableCollection<String> m_sFilter1List = new ObservableCollection<string>();
        public ObservableCollection<String> Filter1List
        {
            get { return m_sFilter1List; }
            set
            {
                // For collections this test compares references. Assigning a different collection
                // raises the change even if its contents are identical, while adding to or
                // clearing the existing collection raises only that collection's own
                // CollectionChanged, not this class's events. The same holds for the other three
                // lists.
                if (m_sFilter1List != value)
                {
                    m_sFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
                }
            }
        }
        private ObservableCollection<String> m_sFilter2List = new ObservableCollection<string>();
        public ObservableCollection<String> Filter2List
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
        private ObservableCollection<String> m_sFilter3List = new ObservableCollection<string>();
        public ObservableCollection<String> Filter3List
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
        private ObservableCollection<String> m_sFilter4List = new ObservableCollection<string>();
        public ObservableCollection<String> Filter4List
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

        private bool m_bIsPeriodFixed = false;
        public bool IsPeriodFixed
        {
            get { return m_bIsPeriodFixed; }
            set
            {
                if (m_bIsPeriodFixed != value)
                {
                    m_bIsPeriodFixed = value;
                    NotifyPropertyChanged("IsPeriodFixed");
                }
            }
        }

        private bool m_bIsPeriodCustom = false;
        public bool IsPeriodCustom
        {
            get { return m_bIsPeriodCustom; }
            set
            {
                if (m_bIsPeriodCustom != value)
                {
                    m_bIsPeriodCustom = value;
                    NotifyPropertyChanged("IsPeriodCustom");
                }
            }
        }

        /// <summary>
        /// Contract period, e.g. year-month, year, month, current month, etc.
        /// </summary>
        private String m_sPeriod = string.Empty;
        public String Period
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
        /// Period begin
        /// </summary>
        private DateTime m_oPeriodBegin = DateTime.Today;
        public DateTime PeriodBegin
        {
            get { return m_oPeriodBegin; }
            set
            {
                // DateTime inequality compares the stored ticks, so a difference of even one tick
                // counts as a change and notifies.
                if (m_oPeriodBegin != value)
                {
                    m_oPeriodBegin = value;
                    NotifyPropertyChanged("PeriodBegin");
                }
            }
        }

        /// <summary>
        /// Period End
        /// </summary>
        private DateTime m_oPeriodEnd = DateTime.Today;
        /// <summary>
        /// PeriodEnd is not checked against PeriodBegin; an end earlier than the begin is stored as
        /// given.
        /// </summary>
        public DateTime PeriodEnd
        {
            get { return m_oPeriodEnd; }
            set
            {
                if (m_oPeriodEnd != value)
                {
                    m_oPeriodEnd = value;
                    NotifyPropertyChanged("PeriodEnd");
                }
            }
        }


        /// <summary>
        /// Group By filter, e.g. Supplier, Manufacturer, Invoice Payment Period, etc.
        /// </summary>
        private String m_sGroupBy = string.Empty;
        public String GroupBy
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

        /// <summary>
        /// Specifies any special group by criteria, e.g. top ten, all, etc.
        /// </summary>
        private String m_sGroupByOption = string.Empty;
        public String GroupByOption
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
        /// Value associated with Group By Option for a specific criteria that requires a value,
        /// e.g. If top ten is selected, a value 10 would be kept in this field.
        /// </summary>
        private String m_sGroupByOptionAmount = string.Empty;
        public String GroupByOptionAmount
        {
            get { return m_sGroupByOptionAmount; }
            set
            {
                // Null is accepted here like any other value and raises the change whenever the
                // previous text was not null.
                if (m_sGroupByOptionAmount != value)
                {
                    m_sGroupByOptionAmount = value;
                    NotifyPropertyChanged("GroupByOptionAmount");
                }
            }
        }


        /// <summary>
        /// Hours vs Expended?
        /// </summary>
        private bool m_bIsHoursVsExpended = false;
        public bool IsHoursVsExpended
        {
            get { return m_bIsHoursVsExpended; }
            set
            {
                if (m_bIsHoursVsExpended != value)
                {
                    m_bIsHoursVsExpended = value;
                    NotifyPropertyChanged("IsHoursVsExpended");
                }
            }
        }

        /// <summary>
        /// Budget vs. Expended?
        /// </summary>
        private bool m_bIsBudgetVsExpended = false;
        public bool IsBudgetVsExpended
        {
            get { return m_bIsBudgetVsExpended; }
            set
            {
                if (m_bIsBudgetVsExpended != value)
                {
                    m_bIsBudgetVsExpended = value;
                    NotifyPropertyChanged("IsBudgetVsExpended");
                }
            }
        }
        #endregion
    }
}
