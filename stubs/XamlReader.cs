// Stand-in for Silverlight's XamlReader.Load(string), which WPF names Parse.
namespace System.Windows.Markup
{
    public static class SilverlightXamlReader
    {
        extension(XamlReader)
        {
            public static object Load(string xaml)
            {
                return XamlReader.Parse(xaml);
            }
        }
    }
}
