/*
 * Dialog for picking a user, titled for copying or sharing a dashboard according to Mode. On load
 * it asks the main page's client to run GetUsers. The list box fills only when GetUsersCompleted
 * is called with names, and in Share mode the current user is left out. OK closes with true only
 * when a user is selected; otherwise it shows a prompt worded for the mode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class SelectUser : ChildWindow
    {
        private string m_sMode = string.Empty;

        public SelectUser() :
            base()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            App.GetMainPage().Client.Process("GetUsers", null, null, null);
        }

        public void GetUsersCompleted(List<string> oUsers)
        {
            List<CodeItem> oItems = new List<CodeItem>();
            
            foreach (string sUser in oUsers)
            {
                // Mode is read when the names arrive, so it must be set by then. The exclusion
                // uses exact string equality with App.CurrentUser.
                if ((this.Mode == "Share") && (sUser == App.CurrentUser))
                {
                    continue;
                }

                CodeItem oItem = new CodeItem();
                // Each item uses the user name as both its code and its display name.
                oItem.Code = sUser;
                oItem.Name = sUser;
                oItems.Add(oItem);
            }

            this.Users.ItemsSource = oItems;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // With no selection and a mode other than Copy or Share, the button does nothing.
            if (this.Users.SelectedIndex >= 0)
            { 
                this.DialogResult = true;
            }
            else if (this.Mode == "Copy")
            {
                MessageBox.Show("Please select a user to copy the dashboard to.", "Select User", MessageBoxButton.OK);
            }
            else if (this.Mode == "Share")
            {
                MessageBox.Show("Please select a user to share the dashboard with.", "Select User", MessageBoxButton.OK);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        
        public string Mode
        {
            get { return m_sMode; }

            set
            {
                m_sMode = value;

                // Other mode values leave the title unchanged.
                if (m_sMode == "Copy")
                {
                    this.Title = "Copy Dashboard To User";
                }

                else if (m_sMode == "Share")
                {
                    this.Title = "Share Dashboard With User";
                }
            }
        }
    }
}
