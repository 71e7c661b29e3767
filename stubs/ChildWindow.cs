// Stand-in for Silverlight's ChildWindow: a modal window shown over the page. Show puts it in a WPF
// window over the application's main window, no larger than it, as Silverlight's was bounded by the
// plug-in's area, with its Title as the window's title and its DialogResult null, and the main
// window takes no input while any child window is open; setting DialogResult to true or false,
// calling Close or the user closing that window (which answers false, as the close button does)
// raises Closing, which may cancel, then Closed, as Silverlight does.
using System.ComponentModel;

namespace System.Windows.Controls
{
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(ChildWindow), null);

        private bool? dialogResult;

        private Window window;

        private bool closing;

        private static int openWindows;

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                if (value != null)
                    Close();
            }
        }

        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler Closed;

        public void Show()
        {
            dialogResult = null;
            if (window == null)
            {
                window = new Window();
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.SizeToContent = SizeToContent.WidthAndHeight;
                window.MaxWidth = window.Owner.ActualWidth;
                window.MaxHeight = window.Owner.ActualHeight;
                window.Title = Convert.ToString(Title);
                window.Content = this;
                window.Closing += (sender, e) =>
                {
                    // The user's close, like Silverlight's close button, answers false.
                    if (!closing)
                        dialogResult = false;
                    OnClosing(e);
                };
                window.Closed += (sender, e) =>
                {
                    window.Content = null;
                    window = null;
                    Application.Current.MainWindow.IsEnabled = --openWindows == 0;
                    OnClosed(EventArgs.Empty);
                };
                openWindows++;
                Application.Current.MainWindow.IsEnabled = false;
            }
            // Opened comes first, so the window is centred at the size that OnOpened may set; the
            // window shows even if OnOpened throws, so it can still be closed.
            try
            {
                OnOpened();
            }
            finally
            {
                window.Show();
            }
        }

        protected virtual void OnOpened()
        {
        }

        public void Close()
        {
            if (window != null)
            {
                closing = true;
                window.Close();
                closing = false;
                return;
            }
            CancelEventArgs e = new CancelEventArgs();
            OnClosing(e);
            if (e.Cancel)
                return;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            if (Closing != null)
                Closing(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }
    }
}
