// Stand-in for the members of Silverlight's Application that WPF's lacks: RootVisual, the page's
// main element that the plug-in shows, and Host, the plug-in itself with the address it was loaded from.
using System;
using System.Collections.Generic;
using System.Windows;

namespace System.Windows
{
    public class SilverlightHost
    {
        public Uri Source { get; } = new Uri(AppDomain.CurrentDomain.BaseDirectory);
    }
}

// In the global namespace, so that the members are seen wherever Application is, as its own are.
public static class SilverlightApplication
{
    private static readonly Dictionary<Application, UIElement> rootVisuals = new Dictionary<Application, UIElement>();
    private static readonly SilverlightHost host = new SilverlightHost();

    extension(Application app)
    {
        public UIElement RootVisual
        {
            get { UIElement root; return rootVisuals.TryGetValue(app, out root) ? root : null; }
            set { rootVisuals[app] = value; }
        }

        public SilverlightHost Host { get { return host; } }
    }
}
