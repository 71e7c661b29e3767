/*
 * Builds the dialog entirely in code: a 400-wide window whose message wraps above a right-aligned
 * OK button.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// Shows a message with an OK button.
    /// </summary>
    public class MessageWindow : ChildWindow
    {
        public MessageWindow(string sTitle, string sMessage)
        {
            this.Title = sTitle;
            this.Width = 400;

            Button oOKButton = new Button() { Content = "OK", Width = 75, Height = 23, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            // Setting DialogResult to true closes the ChildWindow, and that true result is the one
            // the OK button gives.
            oOKButton.Click += (sender, e) => this.DialogResult = true;

            StackPanel oPanel = new StackPanel() { Margin = new Thickness(2) };
            oPanel.Children.Add(new TextBlock() { Text = sMessage, TextWrapping = TextWrapping.Wrap });
            oPanel.Children.Add(oOKButton);
            this.Content = oPanel;
        }
    }
}
