/*
 * Holds a labor chart's facility, four filter labels with their value lists, period, target field
 * and target code, and reports every change. Each setter stores a value only when it differs from
 * the current one, then calls NotifyPropertyChanged. That method raises PropertyChanged with the
 * property name and then ViewChanged, which carries no detail. The default constructor seeds the
 * facility from App.CurrentFacility and fixed labels. The copy constructor duplicates another
 * view, copying the four lists item by item into this instance's own collections so the two views
 * never share a list.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class LaborChartView: INotifyPropertyChanged
    {
        /// <summary>
        /// The initializers run before either constructor, so no string is null and all four lists
        /// exist even when a constructor leaves a field unset.
        /// </summary>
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
        private string m_sTargetField = string.Empty;
        private string m_sTargetCode = string.Empty;
 
        /// <summary>
        /// Fields are written directly rather than through the properties, so building a view
        /// raises no events. TargetCode stays empty and the four lists start empty.
        /// </summary>
        public LaborChartView()
        {
            this.m_sFacility = App.CurrentFacility;
            this.m_sFilter1 = "Equipment Type";
            this.m_sFilter2 = "Service Department";
            this.m_sFilter3 = "Equipment Class";
            this.m_sFilter4 = "Work Order Type";
            this.m_sPeriod = "Current Month";
            this.m_sTargetField = "Equipment Class";
        }
        /// <summary>
        /// oView must not be null. The strings are shared, which is harmless because strings are
        /// immutable, while each list gets new copies of its items, so later edits to one view's
        /// lists do not show up in the other.
        /// </summary>
        public LaborChartView(LaborChartView oView)
        {
            this.m_sFacility = oView.Facility;
            this.m_sFilter1 = oView.Filter1;
            this.m_sFilter2 = oView.Filter2;
            this.m_sFilter3 = oView.Filter3;
            this.m_sFilter4 = oView.Filter4;
            this.m_sPeriod = oView.Period;
            this.m_sTargetField = oView.TargetField;
            this.m_sTargetCode = oView.m_sTargetCode;

            // These lists were just created by the field initializers, so the clears find them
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
        /// PropertyChanged always fires before ViewChanged. Because ViewChanged names no property,
        /// its listeners must read back whatever values they need. Each null check skips an event
        /// that has no subscribers.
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
        /// For strings, != compares values with case counted, so assigning "A" over "A" raises
        /// nothing, while assigning "a" over "A" raises both events.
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
        /// Here != compares list references. Assigning the same instance raises nothing, and adding
        /// or removing items only raises the collection's own CollectionChanged, not this class's
        /// events.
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
        public string TargetField 
        { get { return this.m_sTargetField; } set { if (this.m_sTargetField != value) { this.m_sTargetField = value; NotifyPropertyChanged("TargetField"); } } }
        public string TargetCode 
        { get { return this.m_sTargetCode; } set { if (this.m_sTargetCode != value) { this.m_sTargetCode = value; NotifyPropertyChanged("TargetCode"); } } }



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This fires once for each effective property change, right after PropertyChanged.
        /// </summary>
        public event EventHandler ViewChanged;

        #endregion
    }
}
