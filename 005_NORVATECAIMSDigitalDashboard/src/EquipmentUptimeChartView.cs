/*
 * Holds the settings of an equipment uptime chart: facility, four filter names with their value
 * lists, period, target field and target code. Each setter does nothing when the new value equals
 * the old one; otherwise it stores it and calls NotifyPropertyChanged, which raises
 * PropertyChanged for bindings and then ViewChanged with the whole object as sender. The copy
 * constructor builds a separate instance whose lists are new collections filled with the source's
 * strings, so later edits to one view's lists do not show in the other. Neither constructor raises
 * events or copies subscribers.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class EquipmentUptimeChartView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ViewChanged; // need this so that the whole view can be passed to another function

        private string m_sFacility = string.Empty;
        private string m_sFilter1 = string.Empty; 
        private string m_sFilter2 = string.Empty;
        private string m_sFilter3 = string.Empty;
        private string m_sFilter4 = string.Empty;
        /// <summary>
        /// Created at declaration, so both constructors start with four empty, non-null
        /// collections.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
        private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
        private string m_sPeriod = string.Empty;
        private string m_sTargetField = string.Empty;
        private string m_sTargetCode = string.Empty;

        /// <summary>
        /// The facility is read from App.CurrentFacility once, here; later changes to it are not
        /// followed. TargetCode stays empty and the four lists stay empty.
        /// </summary>
        public EquipmentUptimeChartView()
        {
            m_sFacility = App.CurrentFacility;

            m_sFilter1 = "Equipment Type";
            m_sFilter2 = "Service Department";
            m_sFilter3 = "Equipment Class";
            m_sFilter4 = "Work Order Type";
            m_sPeriod = "Current Month";
            m_sTargetField = "Equipment Class";
        }

        /// <summary>
        /// A null oView throws NullReferenceException, and so does a source whose list property was
        /// set to null, when the foreach loops reach it.
        /// </summary>
        public EquipmentUptimeChartView(EquipmentUptimeChartView oView)
        {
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

            // must be done this way so that each instance of the view is completely independent, otherwise a reference is copied.

            foreach (string v in oView.Filter1List)
            {
                m_sFilter1List.Add(v);
            }

            foreach (string v in oView.Filter2List)
            {
                m_sFilter2List.Add(v);
            }

            foreach (string v in oView.Filter3List)
            {
                m_sFilter3List.Add(v);
            }

            foreach (string v in oView.Filter4List)
            {
                m_sFilter4List.Add(v);
            }
        }

        /// <summary>
        /// PropertyChanged goes first so bound controls are updated before ViewChanged listeners
        /// read the whole view; both events fire on every real change.
        /// </summary>
        private void NotifyPropertyChanged(String sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }

            // pass whole view so that it is completely consistent
            if (this.ViewChanged != null)
            {
                this.ViewChanged(this, new EventArgs());
            }
        }

        public string Facility
        {
            get { return m_sFacility; }
            set
            {
                // Strings compare by value, so assigning an equal string raises nothing; for
                // example, setting Filter1 to "Equipment Type" on a new view is silent.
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

        public ObservableCollection<string> Filter1List
        {
            get
            {
                return m_sFilter1List;
            }
            set
            {
                // Collections compare by reference: a different collection with the same items
                // still notifies, while Add or Remove on the current collection raise only that
                // collection's CollectionChanged, not this class's events.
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

        public ObservableCollection<string> Filter3List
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

        public ObservableCollection<string> Filter4List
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

        /// <summary>
        /// Starts empty from the default constructor; only the copy constructor or this setter give
        /// it a value.
        /// </summary>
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
    }
}
