// Stand-in for Silverlight's System.Windows.Browser (the HTML bridge of the browser plug-in).
// The code runs as in a page with the bridge enabled, but no page is here: Eval runs nothing.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static bool IsEnabled { get { return true; } }

        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        public object Eval(string code) { return null; }
    }

    public static class HttpUtility
    {
        public static string HtmlDecode(string html) { return System.Net.WebUtility.HtmlDecode(html); }
    }
}
