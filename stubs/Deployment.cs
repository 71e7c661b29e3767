// Stand-in for Silverlight's Deployment: the application package (.xap) that the plug-in loaded.
// No package is loaded here, so it names no assembly parts; its dispatcher is the application's.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Threading;

namespace System.Windows
{
    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public List<AssemblyPart> Parts { get; } = new List<AssemblyPart>();

        public Dispatcher Dispatcher
        {
            get { return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher; }
        }
    }

    public class AssemblyPart
    {
        public string Source { get; set; }

        public Assembly Load(Stream assemblyStream)
        {
            MemoryStream bytes = new MemoryStream();
            assemblyStream.CopyTo(bytes);
            return Assembly.Load(bytes.ToArray());
        }
    }
}
