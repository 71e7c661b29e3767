// Stand-in for Silverlight's System.Net.Browser.WebRequestCreator: ClientHttp, the plug-in's own
// HTTP stack, is the framework's ordinary one here.
namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        public static IWebRequestCreate ClientHttp { get; } = new ClientHttpCreator();

        private class ClientHttpCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(uri);
            }
        }
    }
}
