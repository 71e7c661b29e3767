using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DigitalDashboard.Tests
{
    /// <summary>
    /// An HTTP server on the loopback address that answers each posted body with what the test's
    /// responder returns, each request on a thread of its own so that one answer may wait for a
    /// later one; it stops when disposed.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Incremented with Interlocked, because several pool threads may answer at once.
        /// </summary>
        int requests;

        public LoopbackServer(Func<string, string> responder)
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // for the HttpListener to use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Uri = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Uri.ToString());
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        // GetContext blocks until a request arrives, and it throws once the
                        // listener is closed, which ends the loop.
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(state => Answer(context, responder));
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public Uri Uri { get; private set; }

        public int Requests
        {
            get { return requests; }
        }

        void Answer(HttpListenerContext context, Func<string, string> responder)
        {
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // The count rises before the responder runs, so a request whose answer is still
                // waiting is already counted.
                Interlocked.Increment(ref requests);
                byte[] answer = Encoding.UTF8.GetBytes(responder(body));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                // Closing the response sends it to the client.
                context.Response.Close();
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
