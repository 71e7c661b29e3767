/*
 * Edits a UserView's default dashboard and default page in a ChildWindow. The View setter must run
 * first: it copies the view's dashboards into two separate collections, one bound to the
 * DefaultDashboard combo box and one to the DashboardOrdering list box, and it makes the view the
 * DataContext. OnOpened then selects the stored defaults. After that, the two selection handlers
 * write the user's choices straight back into the same UserView. The caller reads the outcome
 * through DialogResult, View and GetOrderedDashboards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using NORVATEC.AIMS.DigitalDashboard.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// 
    /// </summary>
    public partial class ApplicationEditor : ChildWindow
    {
        /// <summary>
        /// 
        /// </summary>
        private bool m_obIsOpening = false;
        /// <summary>
        /// 
        /// </summary>
        private UserView m_oView = new UserView();
        /// <summary>
        /// 
        /// </summary>
        private ObservableCollection<DashboardView> m_oDashboards = new ObservableCollection<DashboardView>();
        /// <summary>
        /// 
        /// </summary>
        private ObservableCollection<DashboardView> m_oDashboardsOrdering = new ObservableCollection<DashboardView>();

        /// <summary>
        /// 
        /// </summary>
        public ApplicationEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();

            // The flag tells OnSelectionChangedDefaultDashboard that the dashboard change comes
            // from loading and not from the user, so it keeps the stored page instead of jumping
            // to the first one.
            m_obIsOpening = true;

            // The dashboard must be selected first because its handler fills DefaultPage with that
            // dashboard's pages, which gives the next line's page ID a list to match. Without the
            // flag, the handler would select index 0, and the page handler would overwrite
            // DefaultPageID with the first page's ID before the next line reads it.
            DefaultDashboard.SelectedValue = m_oView.DefaultDashboardID;
            DefaultPage.SelectedValue = m_oView.DefaultPageID;
            
            m_obIsOpening = false;
        }

        #region Event Handlers
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectionChangedDefaultDashboard(object sender, SelectionChangedEventArgs e)
        {
            if (DefaultDashboard.SelectedValue != null)
            {
                // The cast needs SelectedValue to hold a Guid.
                m_oView.DefaultDashboardID = (Guid)DefaultDashboard.SelectedValue;

                DashboardView oDashboard = (DashboardView)DefaultDashboard.SelectedItem;

                // Each dashboard change rebinds the page list to that dashboard's pages.
                DefaultPage.ItemsSource = oDashboard.GetPages();

                if (m_obIsOpening == false)
                {
                    // A dashboard the user picks starts on its first page. This fires
                    // OnSelectionChangedDefaultPage, which stores that page's ID.
                    DefaultPage.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectionChangedDefaultPage(object sender, SelectionChangedEventArgs e)
        {
            // Page IDs are stored only while a dashboard is chosen. A null page selection leaves
            // the stored ID unchanged.
            if (DefaultDashboard.SelectedValue != null)
            {
                if (DefaultPage.SelectedValue != null)
                {
                    m_oView.DefaultPageID = (Guid)DefaultPage.SelectedValue;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the ChildWindow, and the caller reads true for OK.
            this.DialogResult = true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DashboardView> GetOrderedDashboards()
        {
            // Returns the same collection that is bound to DashboardOrdering, not a copy, so any
            // change made to it through the list box shows up here.
            return m_oDashboardsOrdering;
        }

        /// <summary>
        /// 
        /// </summary>
        public UserView View
        {
            get
            {
                return m_oView;
            }

            set
            {
                m_oView = value;

                // Clear the dashboard collections beecause we dont want to loose the current ordering.
                m_oDashboards.Clear();
                m_oDashboardsOrdering.Clear();

                // Both collections get the same dashboards in the same order, but they are
                // separate instances, so reordering one leaves the combo box's list untouched. A
                // null value throws here.
                foreach (DashboardView oView in value.GetDashboards())
                {
                    m_oDashboards.Add(oView);
                    m_oDashboardsOrdering.Add(oView);
                }

                // Bind the dashboards to the combo box.
                DefaultDashboard.ItemsSource = m_oDashboards;
                // Bind the ordered dashboards to the list box.
                DashboardOrdering.ItemsSource = m_oDashboardsOrdering;
                // Bind the view to the editor.
                this.DataContext = m_oView;
            }
        }
    }
}
