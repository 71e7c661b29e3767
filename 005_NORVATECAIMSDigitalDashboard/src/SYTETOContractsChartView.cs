/*
 * Holds the settings of a contracts chart for one provider as a bindable object: facility,
 * provider name, reporting period, grouping and two comparison flags. Each setter stores a value
 * only when it differs from the current one and then calls NotifyPropertyChanged. That method
 * raises PropertyChanged with the property name, followed by the nameless ViewChanged event. The
 * parameterless constructor fills in defaults, and the copy constructor duplicates all twelve
 * backing fields of another view directly, so neither constructor raises any event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using ComponentArt.Silverlight.DataVisualization.Charting;
using ComponentArt.Silverlight.DataVisualization.Gauges;
using System.ComponentModel;
using NORVATEC.AIMS.DigitalDashboard.PredefinedCharts;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class SYTETOContractsChartView : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Carries the changed property's name for data binding and always fires before
        /// ViewChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires after PropertyChanged on every real change, with empty EventArgs that do not say
        /// which property changed.
        /// </summary>
        public event EventHandler ViewChanged;

        #endregion

        #region Contructors


        /// <summary>
        /// Sets defaults through the fields, so no events are raised. IsPeriodCustom keeps its
        /// initializer of false, and both period dates hold the date on which the object is
        /// created.
        /// </summary>
        public SYTETOContractsChartView()
        {
            // Copies the application's current facility text as it is at construction; the view
            // does not follow later changes to it.
            m_sFacility = App.CurrentFacility;
            m_sProvider = "GE Medical Systems";
            // IsPeriodFixed and IsPeriodCustom are independent flags, and this class never keeps
            // them in step.
            m_bIsPeriodFixed = true;
            m_sPeriod = "Current Year";
            m_sGroupBy = "Supplier";
            m_sGroupByOption = "All";
            // The amount is text and is not parsed or range-checked here.
            m_sGroupByOptionAmount = "10";
            // The comparison flags are separate booleans. The defaults pick budget versus
            // expended, but nothing here stops both from being true or both false.
            m_bIsHoursVsExpended = false;
            m_bIsBudgetVsExpended = true;
        }
        /// <summary>
        /// Copies all twelve settings from oView, which must not be null or a
        /// NullReferenceException is thrown. The new view starts with no subscribers. Every field
        /// is a string, boolean or DateTime, so nothing mutable is shared with oView afterwards.
        /// </summary>
        public SYTETOContractsChartView(SYTETOContractsChartView oView)
        {
            m_sFacility = oView.Facility;
            m_sProvider = oView.Provider;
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
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each setter calls this after the new value is stored, so handlers read the updated
        /// property. An exception from a PropertyChanged handler keeps ViewChanged from firing.
        /// </summary>
        private void NotifyPropertyChanged(String sProperty)
        {
            if (PropertyChanged != null)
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
                // Strings compare by value, so re-assigning equal text raises nothing. A different
                // text fires PropertyChanged("Facility") and then ViewChanged once, and every
                // other setter follows the same pattern.
                if (m_sFacility != value)
                {
                    m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }
            }
        }

        /// <summary>
        /// SYTETO Provider Name.
        /// </summary>
        private String m_sProvider = string.Empty;        
        public String Provider
        {
            get { return m_sProvider; }
            set
            {
                // Null is accepted as a provider name and is reported as a change whenever the
                // previous name was not null.
                if (m_sProvider != value)
                {
                    m_sProvider = value;
                    NotifyPropertyChanged("Provider");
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
                // DateTime inequality compares ticks, so any difference, however small, counts as
                // a change.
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
        public DateTime PeriodEnd
        {
            get { return m_oPeriodEnd; }
            set
            {
                // PeriodEnd is not checked against PeriodBegin and may be set earlier than it.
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
