/*
 * Holds one dashboard's identity, name, owner, order, edit flag and pages, and raises
 * PropertyChanged when any of them changes. Pages that AddPage adds, or that InitializePageViews
 * subscribes, have their own PropertyChanged events raised again by the dashboard, with the
 * dashboard as sender. The copy constructor builds new pages but subscribes none of them, so
 * InitializePageViews is needed after copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
	
namespace NORVATEC.AIMS.DigitalDashboard
{
    public class DashboardView : INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged = null;

        /// <summary>
        /// The copy constructor overwrites this with the source's ID, so a copy keeps the same
        /// identity.
        /// </summary>
        private Guid m_oID = Guid.NewGuid();
        private string m_sName = string.Empty;
        private string m_sOwner = string.Empty;
        private int m_iOrder = 0;
        private bool m_bCanEdit = false;
        private List<PageView> m_oPages = new List<PageView>();

        /// <summary>
        /// The other defaults stay as they are: an empty owner and order 0.
        /// </summary>
        public DashboardView()
        {
            m_sName = "Dashboard";
            m_bCanEdit = true;
        }

        public DashboardView(DashboardView oView)
        {
            m_oID = oView.ID;
            m_sName = oView.Name;
            m_sOwner = oView.Owner;
            m_iOrder = oView.GetOrder();
            m_bCanEdit = oView.CanEdit;
            foreach (PageView oPage in oView.GetPages())
            {
                PageView oPageNew = new PageView(oPage);
                m_oPages.Add(oPageNew);
            }
        }

        private void NotifyPropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        /// <summary>
        /// Passes on the page's own event args unchanged, so a listener sees the page's property
        /// name with this dashboard as sender and cannot tell which page changed.
        /// </summary>
        private void OnPropertyChangedPage(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Each call adds one more handler to every page held now, so calling it twice, or calling
        /// it after AddPage, forwards those pages' changes more than once.
        /// </summary>
        public void InitializePageViews()
        {
            foreach (PageView oPage in m_oPages)
            {
                oPage.PropertyChanged += OnPropertyChangedPage;
            }
        }

        public void AddPage(PageView oView)
        {
            // Contains relies on PageView's Equals, so a page that is already held is not
            // subscribed again and no event is raised.
            if (!m_oPages.Contains(oView))
            {
                oView.PropertyChanged += OnPropertyChangedPage;
                m_oPages.Add(oView);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Pages"));
                }
            }
        }

        public void RemovePage(PageView oView)
        {
            if (m_oPages.Contains(oView))
            {
                m_oPages.Remove(oView);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Pages"));
                }
            }
        }
        public void RemoveAllPages()
        {
            m_oPages.Clear();
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Pages"));
            }
        }

        /// <summary>
        /// Returns a new list sorted by each page's order. OrderBy keeps insertion order when
        /// orders are equal. Changes to the list do not reach m_oPages, but the page objects in it
        /// are shared.
        /// </summary>
        public List<PageView> GetPages()
        {
            return m_oPages.OrderBy(row => row.GetOrder()).ToList();
        }

        public UserDashboardView GetUserView()
        {
            // Only the order is copied into the user view.
            return new UserDashboardView() { Order = m_iOrder };
        }

        public void SetOrder(int iOrder)
        {
            if (m_iOrder != iOrder)
            {
                m_iOrder = iOrder;
                NotifyPropertyChanged("Order");
            }
        }

        public int GetOrder()
        {
            return m_iOrder;
        }

        public Guid ID
        {
            get { return m_oID; }
            set
            {
                if (m_oID != value)
                {
                    m_oID = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }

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

        public string Owner
        {
            get { return m_sOwner; }
            set
            {
                if (m_sOwner != value)
                {
                    m_sOwner = value;
                    NotifyPropertyChanged("Owner");
                }
            }
        }

        public bool CanEdit
        {
            get { return m_bCanEdit; }
            set
            {
                if (m_bCanEdit != value)
                {
                    m_bCanEdit = value;
                    NotifyPropertyChanged("CanEdit");
                }
            }
        }
    }
}
