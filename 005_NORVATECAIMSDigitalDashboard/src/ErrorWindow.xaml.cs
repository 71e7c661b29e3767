/*
 * A modal child window that shows error text built from one of three sources: an exception, a
 * message with details, or a missing page address. Clicking OK sets a true dialog result, which
 * closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class ErrorWindow : ChildWindow
    {
        public ErrorWindow(Exception e)
        {
            InitializeComponent();
            // A null exception leaves the text box at its XAML content.
            if (e != null)
                ErrorTextBox.Text = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace;
        }

        public ErrorWindow(string message, string details)
        {
            InitializeComponent();
            ErrorTextBox.Text = message + Environment.NewLine + Environment.NewLine + details;
        }

        public ErrorWindow(Uri uri)
        {
            InitializeComponent();

            if (uri != null)
                ErrorTextBox.Text = "Page not found: \"" + uri.ToString() + "\"";
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
