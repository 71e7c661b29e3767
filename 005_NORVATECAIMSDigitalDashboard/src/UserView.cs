/*
 * Holds the user's dashboards and display settings for binding. Dashboards sit in a private list
 * that is reached through methods: GetDashboards sorts them, and CreateDashboardList adds an entry
 * for creating a new one. The current dashboard is found by matching a stored ID, so that ID can
 * be set before its dashboard is added. Changes to the list or to the current ID raise
 * PropertyChanged with the names "Dashboards" and "CurrentDashboard"; no property in this class
 * has those names, so listeners re-read through the methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// The logged-in user's environment: the dashboards and the one shown, the palettes, the
    /// default dashboard and page, and the slideshow and title settings.
    /// </summary>
    public class UserView : INotifyPropertyChanged
    {
        /// <summary>
        /// Kept in the order the dashboards were added; GetDashboards applies the user's order only
        /// when it is read.
        /// </summary>
        private List<DashboardView> m_oDashboards = new List<DashboardView>();
        /// <summary>
        /// Guid.Empty until SetCurrentDashboard is called, and it has no public getter, which is
        /// why the copy constructor reads the field directly.
        /// </summary>
        private Guid m_oCurrentDashboardID = Guid.Empty;
        private Guid m_oDefaultDashboardID = Guid.Empty;
        private Guid m_oDefaultPageID = Guid.Empty;
        /// <summary>
        /// A slideshow page time of 30 seconds applies until a value is set.
        /// </summary>
        private int m_iSlideshowFrequency = 30;
        private string m_sSlideshowFrequencyText = string.Empty;
        private bool m_bIsSlideshow = false;
        private bool m_bIsSlideshowDashboards = false;
        private bool m_bIsShowingVersion = false;
        private bool m_bIsShowingTitle = false;

        public UserView()
        {
            // A fresh view starts with new, empty properties; Properties has a private setter, so
            // only the constructors assign it.
            this.Properties = new PropertiesView();
        }

        /// <summary>
        /// A copy of the settings for an editor to change; the dashboards are the same ones.
        /// </summary>
        public UserView(UserView oView)
        {
            this.Properties = new PropertiesView(oView.Properties);
            // A new list holding the same dashboard objects: adding to or removing from the copy's
            // list leaves the source's list as it was.
            m_oDashboards = new List<DashboardView>(oView.m_oDashboards);
            m_oCurrentDashboardID = oView.m_oCurrentDashboardID;
            m_oDefaultDashboardID = oView.DefaultDashboardID;
            m_oDefaultPageID = oView.DefaultPageID;
            m_iSlideshowFrequency = oView.SlideshowFrequency;
            m_sSlideshowFrequencyText = oView.SlideshowFrequencyText;
            m_bIsSlideshow = oView.IsSlideshow;
            m_bIsSlideshowDashboards = oView.IsSlideshowDashboards;
            m_bIsShowingVersion = oView.IsShowingVersion;
            m_bIsShowingTitle = oView.IsShowingTitle;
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

        #region Dashboards

        /// <summary>
        /// The dashboards in the user's order.
        /// </summary>
        public List<DashboardView> GetDashboards()
        {
            // OrderBy is stable, so dashboards with equal order keys keep the order in which they
            // were added; for example, keys 2, 1, 1 yield the two 1s in their added order and then
            // the 2. The result is a new list, so changing it does not change this view.
            return m_oDashboards.OrderBy(row => row.GetOrder()).ToList();
        }

        public void AddDashboard(DashboardView oView)
        {
            // List.Contains uses the dashboard's equality, so a dashboard already present is
            // skipped and raises no notification.
            if (!m_oDashboards.Contains(oView))
            {
                m_oDashboards.Add(oView);
                NotifyPropertyChanged("Dashboards");
            }
        }

        public void RemoveDashboard(DashboardView oView)
        {
            // Remove returns false when the dashboard is not in the list, and in that case nothing
            // is raised.
            if (m_oDashboards.Remove(oView))
            {
                NotifyPropertyChanged("Dashboards");
            }
        }

        public void RemoveAllDashboards()
        {
            // Notifies even when the list was already empty.
            m_oDashboards.Clear();
            NotifyPropertyChanged("Dashboards");
        }

        public void SetCurrentDashboard(Guid oID)
        {
            // Neither checks that a dashboard with this ID exists nor skips an unchanged ID, so it
            // always notifies.
            m_oCurrentDashboardID = oID;
            NotifyPropertyChanged("CurrentDashboard");
        }

        /// <summary>
        /// The dashboard shown, or null before one is.
        /// </summary>
        public DashboardView GetCurrentDashboard()
        {
            // Returns the first dashboard whose ID matches. It returns null when none matches,
            // including after RemoveAllDashboards or the removal of the current dashboard.
            return m_oDashboards.FirstOrDefault(row => row.ID == m_oCurrentDashboardID);
        }

        /// <summary>
        /// The list the dashboards menu shows: the dashboards in order, then, unless the user
        /// only views, an entry with an empty ID that creates a new dashboard.
        /// </summary>
        public ObservableCollection<DashboardView> CreateDashboardList()
        {
            // Built anew on each call, so a collection already handed out does not show later
            // additions or removals; callers must call again to refresh.
            ObservableCollection<DashboardView> oList = new ObservableCollection<DashboardView>(GetDashboards());
            if (!App.IsViewOnly)
            {
                // This entry lives only in the returned collection, never in m_oDashboards, so
                // GetCurrentDashboard can never return it; callers can recognize it by its
                // Guid.Empty ID.
                oList.Add(new DashboardView() { ID = Guid.Empty, Name = "New Dashboard..." });
            }
            return oList;
        }

        #endregion

        #region Public Properties

        public PropertiesView Properties { get; private set; }

        public Guid DefaultDashboardID
        {
            get { return m_oDefaultDashboardID; }
            set
            {
                // Every setter from here on compares before assigning, so writing the same value
                // again raises no PropertyChanged.
                if (m_oDefaultDashboardID != value)
                {
                    m_oDefaultDashboardID = value;
                    NotifyPropertyChanged("DefaultDashboardID");
                }
            }
        }

        public Guid DefaultPageID
        {
            get { return m_oDefaultPageID; }
            set
            {
                if (m_oDefaultPageID != value)
                {
                    m_oDefaultPageID = value;
                    NotifyPropertyChanged("DefaultPageID");
                }
            }
        }

        /// <summary>
        /// Gets or sets the seconds a slideshow shows each page.
        /// </summary>
        public int SlideshowFrequency
        {
            get { return m_iSlideshowFrequency; }
            set
            {
                if (m_iSlideshowFrequency != value)
                {
                    m_iSlideshowFrequency = value;
                    NotifyPropertyChanged("SlideshowFrequency");
                }
            }
        }

        /// <summary>
        /// Kept separate from SlideshowFrequency: setting either one leaves the other unchanged.
        /// </summary>
        public string SlideshowFrequencyText
        {
            get { return m_sSlideshowFrequencyText; }
            set
            {
                if (m_sSlideshowFrequencyText != value)
                {
                    m_sSlideshowFrequencyText = value;
                    NotifyPropertyChanged("SlideshowFrequencyText");
                }
            }
        }

        public bool IsSlideshow
        {
            get { return m_bIsSlideshow; }
            set
            {
                if (m_bIsSlideshow != value)
                {
                    m_bIsSlideshow = value;
                    NotifyPropertyChanged("IsSlideshow");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the slideshow goes on to the next dashboard after the last page.
        /// </summary>
        public bool IsSlideshowDashboards
        {
            get { return m_bIsSlideshowDashboards; }
            set
            {
                if (m_bIsSlideshowDashboards != value)
                {
                    m_bIsSlideshowDashboards = value;
                    NotifyPropertyChanged("IsSlideshowDashboards");
                }
            }
        }

        public bool IsShowingVersion
        {
            get { return m_bIsShowingVersion; }
            set
            {
                if (m_bIsShowingVersion != value)
                {
                    m_bIsShowingVersion = value;
                    NotifyPropertyChanged("IsShowingVersion");
                }
            }
        }

        /// <summary>
        /// Each boolean setting changes on its own; no setter here touches another setting.
        /// </summary>
        public bool IsShowingTitle
        {
            get { return m_bIsShowingTitle; }
            set
            {
                if (m_bIsShowingTitle != value)
                {
                    m_bIsShowingTitle = value;
                    NotifyPropertyChanged("IsShowingTitle");
                }
            }
        }

        #endregion
    }
}
