// Stand-in for the Silverlight plug-in: it creates the application's App, which raises Startup
// with the page's init parameters (taken here from the command line as key=value arguments), and
// shows App.RootVisual, the page's main element, in its window once Startup has set it.
using System;
using System.Windows;
using NORVATEC.AIMS.DigitalDashboard;

public static class Plugin
{
    [STAThread]
    public static void Main()
    {
        App app = new App();
        Window window = new Window();
        app.Startup += (sender, e) => window.Content = app.RootVisual;
        window.Show();
        app.Run();
    }
}
