/*
 * Holds a numeric chart's settings as bindable text and lists: a period, a sort, a column list,
 * and six filters, each a chosen value beside a list of values. Every setter compares the new
 * value with the old one and raises PropertyChanged only when they differ. The copy constructor
 * fills new collections for the copy, so adding to or removing from a copy's lists leaves the
 * source's lists untouched.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// The numbers a numeric chart shows: its period, sort, columns and six filters with their chosen codes.
    /// </summary>
    public class NumericChartView : INotifyPropertyChanged
    {
        /// <summary>
        /// Text settings start as empty strings rather than null, so bindings and comparisons on a
        /// fresh view see empty text.
        /// </summary>
        private string m_sPeriod = string.Empty;
        private string m_sSort = string.Empty;
        /// <summary>
        /// Each list starts empty and is owned by this view until a setter swaps in another
        /// collection, which may also be null.
        /// </summary>
        private ObservableCollection<string> m_oColumns = new ObservableCollection<string>();
        /// <summary>
        /// Each FilterN value sits beside its FilterNList, but nothing here ties the two together,
        /// so a chosen value need not appear in its list.
        /// </summary>
        private string m_sFilter1 = string.Empty;
        private ObservableCollection<string> m_oFilter1List = new ObservableCollection<string>();
        private string m_sFilter2 = string.Empty;
        private ObservableCollection<string> m_oFilter2List = new ObservableCollection<string>();
        private string m_sFilter3 = string.Empty;
        private ObservableCollection<string> m_oFilter3List = new ObservableCollection<string>();
        private string m_sFilter4 = string.Empty;
        private ObservableCollection<string> m_oFilter4List = new ObservableCollection<string>();
        private string m_sFilter5 = string.Empty;
        private ObservableCollection<string> m_oFilter5List = new ObservableCollection<string>();
        private string m_sFilter6 = string.Empty;
        private ObservableCollection<string> m_oFilter6List = new ObservableCollection<string>();

        public NumericChartView()
        {
        }

        /// <summary>
        /// Copies oView setting by setting. Strings are shared, which is harmless because strings
        /// cannot change, while each of the seven lists becomes a new collection filled item by
        /// item. oView and all of its lists must be non-null, since each list is enumerated. The
        /// copy starts with no PropertyChanged subscribers, and building it raises no events.
        /// </summary>
        public NumericChartView(NumericChartView oView)
        {
            m_sPeriod = oView.Period;
            m_sSort = oView.Sort;
            // Copying the items rather than the reference keeps the two views from sharing a
            // collection; an item added later to either list shows only in that view.
            foreach (string s in oView.Columns)
            {
                m_oColumns.Add(s);
            }
            m_sFilter1 = oView.Filter1;
            foreach (string s in oView.Filter1List)
            {
                m_oFilter1List.Add(s);
            }
            m_sFilter2 = oView.Filter2;
            foreach (string s in oView.Filter2List)
            {
                m_oFilter2List.Add(s);
            }
            m_sFilter3 = oView.Filter3;
            foreach (string s in oView.Filter3List)
            {
                m_oFilter3List.Add(s);
            }
            m_sFilter4 = oView.Filter4;
            foreach (string s in oView.Filter4List)
            {
                m_oFilter4List.Add(s);
            }
            m_sFilter5 = oView.Filter5;
            foreach (string s in oView.Filter5List)
            {
                m_oFilter5List.Add(s);
            }
            m_sFilter6 = oView.Filter6;
            foreach (string s in oView.Filter6List)
            {
                m_oFilter6List.Add(s);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the property names as literal strings, so renaming a property means
        /// changing its string as well, or bindings will miss the change.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        public string Period
        {
            get { return m_sPeriod; }
            set
            {
                // String != compares by value, ordinally and case-sensitively: setting "ab" over
                // "ab" raises nothing, while "AB" over "ab" notifies, and so does null over an
                // empty string.
                if (m_sPeriod != value)
                {
                    m_sPeriod = value;
                    NotifyPropertyChanged("Period");
                }
            }
        }

        public string Sort
        {
            get { return m_sSort; }
            set
            {
                if (m_sSort != value)
                {
                    m_sSort = value;
                    NotifyPropertyChanged("Sort");
                }
            }
        }

        public ObservableCollection<string> Columns
        {
            get { return m_oColumns; }
            set
            {
                // For a list, != compares references. Assigning a different collection therefore
                // notifies even when its items are equal. Adding or removing items inside the
                // current list raises no PropertyChanged here; listeners see those changes only
                // through the collection's own CollectionChanged.
                if (m_oColumns != value)
                {
                    m_oColumns = value;
                    NotifyPropertyChanged("Columns");
                }
            }
        }

        /// <summary>
        /// Filter1 through Filter6 and their lists follow the same compare-then-notify rule, and
        /// each value and each list can change without touching the others.
        /// </summary>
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

        public ObservableCollection<string> Filter1List
        {
            get { return m_oFilter1List; }
            set
            {
                if (m_oFilter1List != value)
                {
                    m_oFilter1List = value;
                    NotifyPropertyChanged("Filter1List");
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

        public ObservableCollection<string> Filter2List
        {
            get { return m_oFilter2List; }
            set
            {
                if (m_oFilter2List != value)
                {
                    m_oFilter2List = value;
                    NotifyPropertyChanged("Filter2List");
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

        public ObservableCollection<string> Filter3List
        {
            get { return m_oFilter3List; }
            set
            {
                if (m_oFilter3List != value)
                {
                    m_oFilter3List = value;
                    NotifyPropertyChanged("Filter3List");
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

        public ObservableCollection<string> Filter4List
        {
            get { return m_oFilter4List; }
            set
            {
                if (m_oFilter4List != value)
                {
                    m_oFilter4List = value;
                    NotifyPropertyChanged("Filter4List");
                }
            }
        }

        public string Filter5
        {
            get { return m_sFilter5; }
            set
            {
                if (m_sFilter5 != value)
                {
                    m_sFilter5 = value;
                    NotifyPropertyChanged("Filter5");
                }
            }
        }

        public ObservableCollection<string> Filter5List
        {
            get { return m_oFilter5List; }
            set
            {
                if (m_oFilter5List != value)
                {
                    m_oFilter5List = value;
                    NotifyPropertyChanged("Filter5List");
                }
            }
        }

        public string Filter6
        {
            get { return m_sFilter6; }
            set
            {
                if (m_sFilter6 != value)
                {
                    m_sFilter6 = value;
                    NotifyPropertyChanged("Filter6");
                }
            }
        }

        /// <summary>
        /// Replacing a list leaves the old collection as it was, so any holder of the old reference
        /// keeps its items and gets no further updates from this view.
        /// </summary>
        public ObservableCollection<string> Filter6List
        {
            get { return m_oFilter6List; }
            set
            {
                if (m_oFilter6List != value)
                {
                    m_oFilter6List = value;
                    NotifyPropertyChanged("Filter6List");
                }
            }
        }
    }
}
