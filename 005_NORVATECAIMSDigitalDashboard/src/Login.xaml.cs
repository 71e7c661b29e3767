/*
 * Runs a two-step sign-in dialog against a remote API reached through the main page's Client.
 * Leaving the username field requests that user's facilities. The OK button builds a logon key and
 * asks the server to hash that key joined to the uppercased password. It then sends the returned
 * hash with the key and username in an Authenticate request. Each request disables the window, and
 * the Completed method named after it enables it again. HashCompleted therefore relies on
 * m_oCredentials already filled by Authenticate. A reply whose first field is "1" closes the
 * dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class Login : ChildWindow
    {
        /// <summary>
        /// Single character that AuthenticateCompleted uses to split the server's reply into
        /// fields.
        /// </summary>
        private string m_sSeparator = Convert.ToChar(247).ToString();
        /// <summary>
        /// Holds the credentials of the current attempt; every Authenticate call clears and refills
        /// it, and HashCompleted reads it back.
        /// </summary>
        private Dictionary<string, string> m_oCredentials = new Dictionary<string, string>();

        public Login()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            this.Authenticate(Username.Text, Password.Password);
        }

        private void OnUsernameChanged(object sender, TextChangedEventArgs e)
        {
            // Forces the username to upper case on every edit and moves the caret to the end, so
            // typing continues after the last character.
            this.Username.Text = this.Username.Text.ToUpper();
            this.Username.SelectionStart = this.Username.Text.Count();
        }

        private void OnLostFocusUsername(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            this.LoadFacilities(Username.Text);
        }

        private void Authenticate(string sUsername, string sPassword)
        {
            m_oCredentials.Clear();
            m_oCredentials.Add("LogonKey", string.Format("{0}{1}", GetParameter("IP"), DateTime.Now.Ticks));
            m_oCredentials.Add("Username", Username.Text);
            m_oCredentials.Add("Password", Password.Password.ToUpper());

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The value sent for hashing is the logon key followed directly by the uppercased
            // password, with no delimiter between them.
            parameters.Add("Value", m_oCredentials["LogonKey"] + m_oCredentials["Password"]);
            App.GetMainPage().Client.Process("Hash", parameters, this, null);
        }

        private void LoadFacilities(string sUsername)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("User", sUsername);
            App.GetMainPage().Client.Process("GetFacilities", parameters, this, null);
        }

        private static string GetParameter(string sParameter)
        {
            if (Application.Current.Resources[sParameter] != null)
            {
                return Application.Current.Resources[sParameter].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public void HashCompleted(ApiResponse oResponse)
        {
            string sHash = JsonConvert.DeserializeObject<string>(oResponse.Json);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters = new Dictionary<string, object>();
            parameters.Add("LogonKey", m_oCredentials["LogonKey"]);
            parameters.Add("Username", m_oCredentials["Username"]);
            parameters.Add("EncryptedPassword", sHash);
            App.GetMainPage().Client.Process("Authenticate", parameters, this, null);
        }

        public void AuthenticateCompleted(ApiResponse oResponse)
        {
            string sResult = JsonConvert.DeserializeObject<string>(oResponse.Json);

            this.IsEnabled = true;
            // Only the first separated field decides success; any further fields in the reply are
            // ignored here.
            string[] auth = sResult.Split(this.m_sSeparator.ToCharArray());
            if (auth[0] == "1")
            {
                DialogResult = true;
            }
            else
            {
                MessageBox.Show("Password is incorrect.", "Login Error", MessageBoxButton.OK);
                this.Password.Password = string.Empty;
                this.Password.Focus();
            }
        }

        public void GetFacilitiesCompleted(ApiResponse oResponse)
        {
            ObservableCollection<FacilityModel> oFacilities = JsonConvert.DeserializeObject<ObservableCollection<FacilityModel>>(oResponse.Json);

            this.IsEnabled = true;
            // An empty list means the user is unknown or has no facilities; otherwise the first
            // facility is preselected and focus moves to the password box.
            if (oFacilities.Count() > 0)
            {
                this.Facility.ItemsSource = oFacilities;
                this.Facility.SelectedIndex = 0;
                this.Password.Focus();
            }
            else
            {
                MessageBox.Show("User does not exist or is not associated with any facilities.", "Login Error", MessageBoxButton.OK);
            }
        }
    }
}
