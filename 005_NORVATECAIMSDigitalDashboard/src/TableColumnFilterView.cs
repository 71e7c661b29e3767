/*
 * Describes one table column filter as a bindable object: its name, column name and type, start
 * and end filter text, function, and checked and enabled flags. Every property stores a changed
 * value and raises PropertyChanged and then ViewChanged, while an equal value raises nothing. All
 * strings start empty, IsChecked starts false and IsEnabled starts true.
 */
using System;
using System.ComponentModel;


namespace NORVATEC.AIMS.DigitalDashboard
{
    public class TableColumnFilterView : INotifyPropertyChanged
    {
        // INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;

       
        // ViewChanged event
        public event EventHandler ViewChanged;

        
        // NotifyPropertyChanged (for data binding)
        private void NotifyPropertyChanged(String sProperty)
        {
            // Binding hears the change first, then ViewChanged listeners; ViewChanged carries no
            // property name, so it signals only that something in this filter changed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            if(ViewChanged != null)
                ViewChanged(this, new EventArgs());
        }


        private string m_sName = string.Empty;
        public string Name
        {
            get { return m_sName; }
            set
            {
                if (m_sName != value)
                {
                    m_sName = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }


        private string m_sColumnName = string.Empty;
        public string ColumnName
        {
            get { return m_sColumnName; }
            set
            {
                if (m_sColumnName != value)
                {
                    m_sColumnName = value;
                    NotifyPropertyChanged("ColumnName");
                }
            }
        }


        private string m_sColumnType = string.Empty;
        public string ColumnType
        {
            get { return m_sColumnType; }
            set
            {
                if (m_sColumnType != value)
                {
                    m_sColumnType = value;
                    NotifyPropertyChanged("ColumnType");
                }
            }
        }


        /// <summary>
        /// Start and end bounds are kept as text, with no parsing and no check that start comes
        /// before end.
        /// </summary>
        private string m_sStartFilter = string.Empty;
        public string StartFilter
        {
            get { return m_sStartFilter; }
            set
            {
                if (m_sStartFilter != value)
                {
                    m_sStartFilter = value;
                    NotifyPropertyChanged("StartFilter");
                }
            }
        }
        

        private string m_sEndFilter = string.Empty;
        public string EndFilter
        {
            get { return m_sEndFilter; }
            set
            {
                if (m_sEndFilter != value)
                {
                    m_sEndFilter = value;
                    NotifyPropertyChanged("EndFilter");
                }
            }
        }


        private string m_sFunction = string.Empty;
        public string Function
        {
            get { return m_sFunction; }
            set
            {
                if (m_sFunction != value)
                {
                    m_sFunction = value;
                    NotifyPropertyChanged("Function");
                }
            }
        }


        /// <summary>
        /// The backing fields m_bIsChecked and m_bIsEnabled are public, so writing them directly
        /// changes the flag without raising either event.
        /// </summary>
        public bool m_bIsChecked = false;
        public bool IsChecked
        {
            get { return m_bIsChecked; }
            set
            {
                if (m_bIsChecked != value)
                {
                    m_bIsChecked = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Starts true, so a new filter is enabled until something sets it false.
        /// </summary>
        public bool m_bIsEnabled = true;
        public bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                if (m_bIsEnabled != value)
                {
                    m_bIsEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }
        
    }
}
