/*
 * Code-behind for a header whose title can be edited in place. While the EditTitle text box is
 * visible, pressing Enter or losing focus copies its text into Title's content, swaps the two
 * controls back, and raises ChangedTitle. It also collapses Close when the application is
 * view-only, and colours arrow paths orange on hover and white when the mouse leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using NORVATEC.AIMS.DigitalDashboard.Controls;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class CloseableHeader : UserControl
    {
        /// <summary>
        /// Raised when an edit is committed, either by Enter or by losing focus.
        /// </summary>
        public event EventHandler ChangedTitle;

        public CloseableHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// App.IsViewOnly is read only when the control loads, so a later change to it neither
        /// hides Close nor brings it back.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (App.IsViewOnly == true)
            {
                Close.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visibility is checked first so that focus leaving a header that is not being edited
        /// raises no ChangedTitle.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (EditTitle.Visibility == Visibility.Visible)
            {
                SaveEdit();
                if (ChangedTitle != null)
                {
                    ChangedTitle(this, new EventArgs());
                }
            }
        }

        private void OnKeyUpEditTitle(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                SaveEdit();
                if (ChangedTitle != null)
                {
                    ChangedTitle(this, new EventArgs());
                }
            }
        }

        private void OnMouseEnterArrow(object sender, MouseEventArgs e)
        {
            Path oPath = sender as Path;
            oPath.Fill = new SolidColorBrush(Colors.Orange);
        }

        private void OnMouseLeaveArrow(object sender, MouseEventArgs e)
        {
            Path oPath = sender as Path;
            oPath.Fill = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// An empty text box falls back to the title "Page". Text made only of spaces is not empty,
        /// so it is kept as the title.
        /// </summary>
        private void SaveEdit()
        {
            if (EditTitle.Visibility == Visibility.Visible)
            {
                if (EditTitle.Text == string.Empty)
                {
                    Title.Content = "Page";
                }
                else
                {
                    Title.Content = EditTitle.Text;
                }
                
                EditTitle.Visibility = Visibility.Collapsed;
                Title.Visibility = Visibility.Visible;
            }
        }
    }
}
