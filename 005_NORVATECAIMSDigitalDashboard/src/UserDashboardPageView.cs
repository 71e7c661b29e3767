/*
 * Bindable page view model whose Order value raises PropertyChanged with the name "Order" when it
 * changes; both constructors leave Order at zero.
 */
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class UserDashboardPageView : INotifyPropertyChanged 
    {
        public UserDashboardPageView()
        {

        }

        public UserDashboardPageView(UserDashboardPageView oView)
        {

        }

        #region Notify Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string sProperty)
        {
            // Checking for null first skips raising the event when no handler is attached.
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
                // Assigning the same value raises no event, so bindings are notified only on a
                // real change.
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
