// Stand-in for the members of Silverlight's Application that WPF's lacks: RootVisual, the page's
// main element that the plug-in shows; Host, the plug-in itself with the address it was loaded from;
// UnhandledException, raised here from WPF's dispatcher; and the init parameters of the page, which
// this host takes from the command line as key=value arguments.
using System;
using System.Collections.Generic;
using System.Windows;

namespace System.Windows
{
    public class SilverlightHost
    {
        public Uri Source { get; } = new Uri(AppDomain.CurrentDomain.BaseDirectory);
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }
}

// In the global namespace, so that the members are seen wherever Application is, as its own are.
public static class SilverlightApplication
{
    private static readonly Dictionary<Application, UIElement> rootVisuals = new Dictionary<Application, UIElement>();
    private static readonly SilverlightHost host = new SilverlightHost();
    private static readonly Dictionary<Application, EventHandler<ApplicationUnhandledExceptionEventArgs>> unhandledHandlers = new Dictionary<Application, EventHandler<ApplicationUnhandledExceptionEventArgs>>();

    extension(Application app)
    {
        public UIElement RootVisual
        {
            get { UIElement root; return rootVisuals.TryGetValue(app, out root) ? root : null; }
            set { rootVisuals[app] = value; }
        }

        public SilverlightHost Host { get { return host; } }

        public EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException
        {
            get { EventHandler<ApplicationUnhandledExceptionEventArgs> handler; return unhandledHandlers.TryGetValue(app, out handler) ? handler : null; }
            set
            {
                if (!unhandledHandlers.ContainsKey(app))
                {
                    app.DispatcherUnhandledException += (sender, e) =>
                    {
                        ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(e.Exception, false);
                        EventHandler<ApplicationUnhandledExceptionEventArgs> handler = unhandledHandlers[app];
                        if (handler != null)
                            handler(app, args);
                        e.Handled = args.Handled;
                    };
                }
                unhandledHandlers[app] = value;
            }
        }
    }

    extension(StartupEventArgs e)
    {
        public IDictionary<string, string> InitParams
        {
            get
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                foreach (string argument in e.Args)
                {
                    int separator = argument.IndexOf('=');
                    if (separator > 0)
                        parameters[argument.Substring(0, separator)] = argument.Substring(separator + 1);
                }
                return parameters;
            }
        }
    }
}

// Stand-in for Silverlight's Key.Ctrl, the one value it has for the control key; WPF tells the
// left key from the right, and the left one stands for it here.
public static class SilverlightKey
{
    extension(System.Windows.Input.Key)
    {
        public static System.Windows.Input.Key Ctrl
        {
            get { return System.Windows.Input.Key.LeftCtrl; }
        }
    }
}

// Stand-in for Silverlight's KeyEventArgs.PlatformKeyCode: the key's code on the platform, which
// is the virtual-key code here.
public static class SilverlightKeyEventArgs
{
    extension(System.Windows.Input.KeyEventArgs e)
    {
        public int PlatformKeyCode
        {
            get { return System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key); }
        }
    }
}

// Stand-in for Silverlight's Dispatcher.BeginInvoke(Action), which takes an anonymous method.
public static class SilverlightDispatcher
{
    public static System.Windows.Threading.DispatcherOperation BeginInvoke(this System.Windows.Threading.Dispatcher dispatcher, System.Action action)
    {
        return dispatcher.BeginInvoke((System.Delegate)action);
    }
}

// Stand-in for Silverlight's WriteableBitmap.Pixels, the bitmap's premultiplied ARGB pixels.
// Silverlight hands out the bitmap's own buffer; here each bitmap keeps one buffer, read from it
// when first asked for, so every later read is the same array (what is written to it reaches the
// bitmap through WritePixels).
public static class SilverlightWriteableBitmap
{
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<System.Windows.Media.Imaging.WriteableBitmap, int[]> buffers = new System.Runtime.CompilerServices.ConditionalWeakTable<System.Windows.Media.Imaging.WriteableBitmap, int[]>();

    extension(System.Windows.Media.Imaging.WriteableBitmap bitmap)
    {
        public int[] Pixels
        {
            get
            {
                return buffers.GetValue(bitmap, key =>
                {
                    int[] pixels = new int[key.PixelWidth * key.PixelHeight];
                    System.Windows.Media.Imaging.FormatConvertedBitmap argb = new System.Windows.Media.Imaging.FormatConvertedBitmap(key, System.Windows.Media.PixelFormats.Pbgra32, null, 0);
                    argb.CopyPixels(pixels, key.PixelWidth * 4, 0);
                    return pixels;
                });
            }
        }
    }
}
