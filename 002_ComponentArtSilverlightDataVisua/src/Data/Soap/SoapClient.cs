using System;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    /// <summary>
    /// Encapsulates a SOAP client for accessing SOAP/XMLA services.
    /// </summary>
    public class SoapClient
    {
        /// <summary>
        /// Initializes a new instance of the SoapClient class.
        /// </summary>
        public SoapClient()
            : this(serviceUri: null, encoding: new UTF8Encoding())
        { }

        /// <summary>
        /// Initializes a new instance of the SoapClient class by URI.
        /// </summary>
        /// <param name="serviceUri">The URI for the SOAP service to access.</param>
        public SoapClient(Uri serviceUri)
            : this(serviceUri, new UTF8Encoding())
        { }

        /// <summary>
        /// Initializes a new instance of the SoapClient class by URI and encoding. 
        /// </summary>
        /// <param name="serviceUri">The URI for the SOAP service to access.</param>
        /// <param name="encoding">The encoding of the SOAP service to access, like UTF-8.</param>
        public SoapClient(Uri serviceUri, Encoding encoding)
        {
            ServiceUri = serviceUri;
            Encoding = encoding;
        }

        /// <summary>
        /// Gets or sets the URI to access the SOAP service.
        /// </summary>
        public Uri ServiceUri { get; set; }

        /// <summary>
        /// Gets or sets the encoding of the SOAP service to use in message construction, like UTF-8.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Sends a request to SOAP service. 
        /// </summary>
        /// <param name="message">The message with method and parameters for making a SOAP request.</param>
        /// <param name="callback">The callback function for handling the response.</param>
        public void BeginRequest(ISoapMessage message, EventHandler<SoapRequestCompletedEventArgs> callback)
        {
            BeginRequest(message, callback, null);
        }

        /// <summary>
        /// Sends a request to SOAP service. 
        /// </summary>
        /// <param name="message">The message with method and parameters for making a SOAP request.</param>
        /// <param name="callback">The callback function for handling the response.</param>
        /// <param name="userState">The user data passed to the callback function.</param>
        public void BeginRequest(ISoapMessage message, EventHandler<SoapRequestCompletedEventArgs> callback, object userState)
        {
            // The message is checked before any transport is created, so a null message never
            // starts a request.
            if (message == null) throw new ArgumentNullException("message");

            string soapAction = message.SoapAction;

            // A new WebClient per request lets calls overlap without sharing handler or state.
            WebClient transport = new WebClient();
            transport.Encoding = this.Encoding;
            // The content type charset comes from the same encoding used for the body, so the
            // server decodes it consistently; with UTF-8 this reads "text/xml; charset=utf-8".
            transport.Headers[HttpRequestHeader.ContentType] = String.Format("text/xml; charset={0}", transport.Encoding.WebName);
            // SOAP expects the action quoted; a null action sends an empty header rather than
            // omitting it.
            transport.Headers["SOAPAction"] = soapAction == null ? "" : String.Format("\"{0}\"", soapAction);
            transport.UploadStringCompleted += new UploadStringCompletedEventHandler(webClient_UploadStringCompleted);
            transport.UploadStringAsync(
                // Invokes the method on HTTP POST. 
                address: ServiceUri,
                method: "POST",
                data: message.ToString(),
                userToken: new object[] { callback, userState }
                );
        }

        private void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // Index 0 holds the callback and index 1 the caller state, matching the token built in
            // BeginRequest.
            object[] userState = e.UserState as object[];
            EventHandler<SoapRequestCompletedEventArgs> callback = userState[0] as EventHandler<SoapRequestCompletedEventArgs>;
            object callerState = userState[1];

            // Without a callback the reply is dropped, including any error.
            if (callback != null)
            {
                SoapRequestCompletedEventArgs args = null;
                try
                {
                    // Cancellation is checked first, so a cancelled request reports no error and
                    // no result.
                    if (e.Cancelled)
                    {
                        args = new SoapRequestCompletedEventArgs(
                            null,
                            true,
                            callerState,
                            null);
                    }
                    else if (e.Error != null)
                    {
                        args = new SoapRequestCompletedEventArgs(
                            e.Error,
                            false,
                            callerState,
                            null);
                    }
                    else
                    {
                        args = new SoapRequestCompletedEventArgs(
                            null,
                            false,
                            callerState,
                            XElement.Parse(e.Result));
                    }
                }
                catch (Exception ex)
                {
                    args = new SoapRequestCompletedEventArgs(
                        ex,
                        false,
                        callerState,
                        null);
                }

                // The callback runs outside the try, so exceptions it raises propagate to the
                // caller instead of being reported back to it.
                callback(this, args);
            }
        }
    }
}
