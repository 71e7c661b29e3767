/*
 * Holds the settings of a PO actual-versus-budget chart and announces every change. The settings
 * are the facility, four filters with their value lists, a period or a date range, a target, and
 * grouping options. The setters and NotifyPropertyChanged follow one pattern: a value is stored
 * only when it differs, then PropertyChanged is raised with the property name, followed by
 * ViewChanged. IsPeriod and IsDateRange are separate flags, and setting one leaves the other as it
 * is. The copy constructor duplicates every setting and copies the four lists item by item.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class POActualVsBudgetChartView: INotifyPropertyChanged
    {
        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty;
        private string m_sFilter2 = string.Empty;
        private string m_sFilter3 = string.Empty;
        private string m_sFilter4 = string.Empty;
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
        private string m_sPeriod = string.Empty;
        /// <summary>
        /// These two flags are independent fields. The default constructor sets only m_bIsPeriod,
        /// so a new view is in period mode.
        /// </summary>
        private bool m_bIsDateRange = false;
        private bool m_bIsPeriod = false;
        private string m_sDateRangeStart = string.Empty;
        private string m_sDateRangeEnd = string.Empty;
        private string m_sTargetField = string.Empty;
        private string m_sTargetCode = string.Empty;
        private string m_sGroupBy = string.Empty;
        private string m_sGroupByOption = string.Empty;
        private string m_sGroupByOptionAmount = string.Empty; // Stays a string so we can clear it without defaulting to zero

 
        /// <summary>
        /// Fields are written directly, so construction raises no events. Grouping starts as "All"
        /// with an amount of "10". TargetCode and the four lists start empty.
        /// </summary>
        public POActualVsBudgetChartView()
        {
            this.m_sFacility = App.CurrentFacility;
            this.m_sFilter1 = "Account";
            this.m_sFilter2 = "Cost Center";
            this.m_sFilter3 = "Equipment Type";
            this.m_sFilter4 = "Budget Facility";
            this.m_bIsPeriod = true;
            this.m_sPeriod = "Current Month";
            this.m_sTargetField = "Cost Center";
            this.m_sGroupBy = "Cost Center";
            this.m_sGroupByOption = "All";
            this.m_sGroupByOptionAmount = "10";
            // ToShortDateString uses the current culture's short date pattern, so any code that
            // parses these strings must use the same culture.
            this.m_sDateRangeStart = DateTime.Today.ToShortDateString();
            this.m_sDateRangeEnd = DateTime.Today.ToShortDateString();
 
        }
        /// <summary>
        /// oView must not be null. Scalar settings are copied through the source's properties. The
        /// lists are copied item by item afterward, so the two views never share a collection.
        /// </summary>
        public POActualVsBudgetChartView(POActualVsBudgetChartView oView)
        {
            this.m_sFacility = oView.Facility;
            this.m_sFilter1 = oView.Filter1;
            this.m_sFilter2 = oView.Filter2;
            this.m_sFilter3 = oView.Filter3;
            this.m_sFilter4 = oView.Filter4;
            this.m_sPeriod = oView.Period;
            this.m_bIsDateRange = oView.IsDateRange;
            this.m_bIsPeriod = oView.IsPeriod; 
            this.m_sDateRangeStart = oView.DateRangeStart;
            this.m_sDateRangeEnd = oView.DateRangeEnd;
            this.m_sTargetField = oView.TargetField;
            this.m_sTargetCode = oView.TargetCode;
            this.m_sGroupBy = oView.GroupBy;
            this.m_sGroupByOption = oView.GroupByOption;
            this.m_sGroupByOptionAmount = oView.GroupByOptionAmount;

            // The field initializers have just created these lists, so the clears find them
            // already empty.
            this.m_sFilter1List.Clear();
            this.m_sFilter2List.Clear();
            this.m_sFilter3List.Clear();
            this.m_sFilter4List.Clear();
            foreach (string s in oView.Filter1List)
            {
                this.m_sFilter1List.Add(s);
            }
            foreach (string s in oView.Filter2List)
            {
                this.m_sFilter2List.Add(s);
            }
            foreach (string s in oView.Filter3List)
            {
                this.m_sFilter3List.Add(s);
            }
            foreach (string s in oView.Filter4List)
            {
                this.m_sFilter4List.Add(s);
            }

        }


        /// <summary>
        /// PropertyChanged fires before ViewChanged, and ViewChanged names no property, so its
        /// listeners must read back the values they need.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
            //Inform people we changed that they can read
            if (this.ViewChanged != null)
            {
                this.ViewChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Strings are compared by value with case counted, so reassigning an identical string
        /// raises no events.
        /// </summary>
        public string Facility 
        { get { return this.m_sFacility; } set { if (this.m_sFacility != value) { this.m_sFacility = value; NotifyPropertyChanged("Facility"); } } }
        public string Filter1 
        { get { return this.m_sFilter1; } set { if (this.m_sFilter1 != value) { this.m_sFilter1= value; NotifyPropertyChanged("Filter1"); } } }
        public string Filter2 
        { get { return this.m_sFilter2; } set { if (this.m_sFilter2 != value) { this.m_sFilter2 = value; NotifyPropertyChanged("Filter2"); } } }
        public string Filter3 
        { get { return this.m_sFilter3; } set { if (this.m_sFilter3 != value) { this.m_sFilter3 = value; NotifyPropertyChanged("Filter3"); } } }
        public string Filter4 
        { get { return this.m_sFilter4; } set { if (this.m_sFilter4 != value) { this.m_sFilter4 = value; NotifyPropertyChanged("Filter4"); } } }

        /// <summary>
        /// List setters compare references. Replacing a list with the same instance raises nothing,
        /// and item edits raise only the collection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<string> Filter1List
        { get { return this.m_sFilter1List; } set { if (this.m_sFilter1List != value) { this.m_sFilter1List = value; NotifyPropertyChanged("Filter1List"); } } }
        public ObservableCollection<string> Filter2List
        { get { return this.m_sFilter2List; } set { if (this.m_sFilter2List != value) { this.m_sFilter2List = value; NotifyPropertyChanged("Filter2List"); } } }
        public ObservableCollection<string> Filter3List
        { get { return this.m_sFilter3List; } set { if (this.m_sFilter3List != value) { this.m_sFilter3List = value; NotifyPropertyChanged("Filter3List"); } } }
        public ObservableCollection<string> Filter4List
        { get { return this.m_sFilter4List; } set { if (this.m_sFilter4List != value) { this.m_sFilter4List = value; NotifyPropertyChanged("Filter4List"); } } }

        public string Period 
        { get { return this.m_sPeriod; } set { if (this.m_sPeriod != value) { this.m_sPeriod = value; NotifyPropertyChanged("Period"); } } }
        /// <summary>
        /// Setting IsDateRange to true raises events for IsDateRange only; IsPeriod keeps its value
        /// unless it is set on its own, which raises a second pair of events.
        /// </summary>
        public bool IsDateRange 
        { get { return this.m_bIsDateRange; } set { if (this.m_bIsDateRange != value) { this.m_bIsDateRange = value; NotifyPropertyChanged("IsDateRange"); } } }
        public bool IsPeriod 
        { get { return this.m_bIsPeriod; } set { if (this.m_bIsPeriod != value) { this.m_bIsPeriod = value; NotifyPropertyChanged("IsPeriod"); } } }
        /// <summary>
        /// The dates are compared as text, so the same day written in a different format counts as
        /// a change and raises both events.
        /// </summary>
        public string DateRangeStart 
        { get { return this.m_sDateRangeStart; } set { if (this.m_sDateRangeStart != value) { this.m_sDateRangeStart = value; NotifyPropertyChanged("DateRangeStart"); } } }
        public string DateRangeEnd 
        { get { return this.m_sDateRangeEnd; } set { if (this.m_sDateRangeEnd != value) { this.m_sDateRangeEnd = value; NotifyPropertyChanged("DateRangeEnd"); } } }
        public string TargetField 
        { get { return this.m_sTargetField; } set { if (this.m_sTargetField != value) { this.m_sTargetField = value; NotifyPropertyChanged("TargetField"); } } }
        public string TargetCode 
        { get { return this.m_sTargetCode; } set { if (this.m_sTargetCode != value) { this.m_sTargetCode = value; NotifyPropertyChanged("TargetCode"); } } }
        public string GroupBy 
        { get { return this.m_sGroupBy; } set { if (this.m_sGroupBy != value) { this.m_sGroupBy = value; NotifyPropertyChanged("GroupBy"); } } }
        public string GroupByOption 
        { get { return this.m_sGroupByOption; } set { if (this.m_sGroupByOption != value) { this.m_sGroupByOption = value; NotifyPropertyChanged("GroupByOption"); } } }
        /// <summary>
        /// Assigning an empty string stores it and raises the events, leaving the amount blank
        /// rather than zero. Parsing the text into a number is left to whoever reads it.
        /// </summary>
        public string GroupByOptionAmount 
        { get { return this.m_sGroupByOptionAmount; } set { if (this.m_sGroupByOptionAmount != value) { this.m_sGroupByOptionAmount = value; NotifyPropertyChanged("GroupByOptionAmount"); } } }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This fires once for each effective property change, right after PropertyChanged,
        /// whichever of the eighteen properties changed.
        /// </summary>
        public event EventHandler ViewChanged;

        #endregion
    }
}
