/*
 * Lets the user pick another user and then one of that user's dashboards, as the target for
 * copying or sharing a page. On load it asks the main page's client for the users, and choosing a
 * user asks for that user's dashboards. GetUsersCompleted and GetDashboardsCompleted turn the
 * returned lists into CodeItem entries for the two lists. Mode should be set before the users
 * arrive, because Share mode filters the current user out. OK closes the dialog with true only
 * once a dashboard is selected.
 */
namespace NORVATEC.AIMS.DigitalDashboard
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class SelectDashboard : ChildWindow
    {
        #region Fields

        /// <summary>
        /// Only "Copy" and "Share" change the title, the user filter and the OK prompts.
        /// </summary>
        private string m_sMode = string.Empty;

        #endregion

        #region Constructor

        public SelectDashboard()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Events

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            App.GetMainPage().Client.Process("GetUsers", null, null, null);

            // Leaves the dashboard list empty until a user is chosen.
            this.Dashboards.ItemsSource = null;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection sends no dashboard request.
            if (this.Users.SelectedValue != null)
            {
                CodeItem oUser = this.Users.SelectedValue as CodeItem;

                Dictionary<string, object> oParameters = new Dictionary<string, object>();
                // Name equals Code here, since GetUsersCompleted sets both from the same user
                // string.
                oParameters.Add("User", oUser.Name);

                App.GetMainPage().Client.Process("GetDashboards", oParameters, null, null);
            }
        }

        #endregion

        #region Public Methods

        public void GetUsersCompleted(List<string> oUsers)
        {
            List<CodeItem> oCodes = new List<CodeItem>();

            foreach (string sUser in oUsers)
            {
                // For users [a, b] with current user b, Share mode lists only a, so a page cannot
                // be shared with its own owner.
                if ((this.m_sMode == "Share") && (sUser == App.CurrentUser))
                {
                    continue;
                }

                CodeItem oCode = new CodeItem();
                oCode.Code = sUser;
                oCode.Name = sUser;

                oCodes.Add(oCode);
            }

            this.Users.ItemsSource = oCodes;
        }

        public void GetDashboardsCompleted(List<DashboardModel> oDashboards)
        {
            List<CodeItem> oCodes = new List<CodeItem>();

            foreach (DashboardModel oDashboard in oDashboards)
            {
                CodeItem oCode = new CodeItem();
                // Code holds the dashboard ID as text, and Name is what the list shows.
                oCode.Code = oDashboard.ID.ToString();
                oCode.Name = oDashboard.Name;

                oCodes.Add(oCode);
            }

            this.Dashboards.ItemsSource = oCodes;
        }

        #endregion

        #region Private Methods

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 with no selection; the dialog then stays open, and other modes
            // get no prompt.
            if (this.Dashboards.SelectedIndex >= 0)
            {
                this.DialogResult = true;
            }
            else
            {
                if (this.m_sMode == "Copy")
                {
                    MessageBox.Show("Please select a user's dashboard to copy the page to.", "Select Dashboard", MessageBoxButton.OK);
                }
                else if (this.m_sMode == "Share")
                {
                    MessageBox.Show("Please select a user's dashboard to share the page with.", "Select Dashboard", MessageBoxButton.OK);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog as cancelled.
            this.DialogResult = false;
        }

        #endregion

        #region Properties

        public string Mode
        {
            get
            {
                return this.m_sMode;
            }
            set
            {
                this.m_sMode = value;

                // Any other value keeps the current title.
                if (this.m_sMode == "Copy")
                {
                    this.Title = "Copy Page To User's Dashboard";
                }
                else if (this.m_sMode == "Share")
                {
                    this.Title = "Share Page With User's Dashboard";
                }
            }
        }

        #endregion
    }
}
