/*
 * Holds one SQL text for binding and signals each real change twice: first PropertyChanged with
 * the name "SQL" for bindings, then the plain ViewChanged event for other listeners.
 */
using System.ComponentModel;


namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// 
    /// </summary>
    public class SqlEditorView : INotifyPropertyChanged
    {
        private string m_sSql = string.Empty;

        /// <summary>
        /// 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 
        /// </summary>
        public event System.EventHandler ViewChanged;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sProperty"></param>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }

            // ViewChanged is raised after PropertyChanged, so bindings have already been notified
            // when its listeners run. It carries empty EventArgs, so listeners must read SQL
            // themselves.
            if (ViewChanged != null)
            {
                ViewChanged(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string SQL
        {
            get
            {
                return m_sSql;
            }
            set
            {
                // Setting the same text again raises neither event.
                if (m_sSql != value)
                {
                    m_sSql = value;

                    NotifyPropertyChanged("SQL");
                }
            }
        }
    }
}
