using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// The user's settings of a dashboard: where it comes in the user's list.
    /// </summary>
    public class UserDashboardView : INotifyPropertyChanged
    {
        public UserDashboardView()
        {
        }

        #region Notify Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        #endregion

        #region Public Properties

        private int m_iOrder = 0;

        public int Order
        {
            get { return m_iOrder; }
            set
            {
                if (m_iOrder != value)
                {
                    m_iOrder = value;
                    this.NotifyPropertyChanged("Order");
                }
            }
        }

        #endregion
    }
}
