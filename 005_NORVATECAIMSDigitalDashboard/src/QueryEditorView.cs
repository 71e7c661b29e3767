/*
 * Holds the list of TableColumnFilterView filters for a query editor. NotifyPropertyChanged raises
 * PropertyChanged and then ViewChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class QueryEditorView : INotifyPropertyChanged
    {
        private List<TableColumnFilterView> m_oViews = new List<TableColumnFilterView>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ViewChanged;

        private void NotifyPropertyChanged(String sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
            if (ViewChanged != null)
            {
                ViewChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Neither AddFilter nor edits made through the live list that Filters returns raise any
        /// change event.
        /// </summary>
        public void AddFilter(TableColumnFilterView oView)
        {
            m_oViews.Add(oView);
        }

        public List<TableColumnFilterView> Filters 
        {
            get { return m_oViews; }
        }
    }
}
