/*
 * Sends an XMLA method as a SOAP request and reports the result through a callback supplied by the
 * caller. BeginRequest wraps the method in a SoapEnvelope, builds a SoapClient from ServiceUri and
 * Encoding, and packs the callback and user state into an array that travels as the request's user
 * state. When the envelope raises RequestCompleted, envelope_RequestCompleted unpacks that array,
 * builds XmlaRequestCompletedEventArgs for the cancelled, failed or successful case, and invokes
 * the callback. Each call creates its own envelope and client, so the instance keeps no
 * per-request state.
 */
using System;
using System.Xml.Linq;
using System.Text;
using ComponentArt.Silverlight.DataVisualization.Data.Soap;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    public class XmlaClient
    {
        #region Constructors

        /// <summary>
        /// ServiceUri starts null and is only read when BeginRequest builds the SoapClient, so it
        /// can be assigned any time before that call.
        /// </summary>
        public XmlaClient()
            : this(null, new UTF8Encoding())
        { }

        public XmlaClient(Uri serviceUri)
            : this(serviceUri, new UTF8Encoding())
        { }

        public XmlaClient(Uri serviceUri, Encoding encoding)
        {
            this.ServiceUri = serviceUri;
            this.Encoding = encoding;
        }

        #endregion Constructors

        #region Properites

        public Uri ServiceUri { get; set; }

        public Encoding Encoding { get; set; }

        #endregion Properites

        #region Methods

        public void BeginRequest(XmlaMethod method, EventHandler<XmlaRequestCompletedEventArgs> callback)
        {
            this.BeginRequest(method, callback, null);
        }

        public void BeginRequest(XmlaMethod method, EventHandler<XmlaRequestCompletedEventArgs> callback, object userState)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            SoapEnvelope cxmla = new SoapEnvelope(method);

            // create the web request.
            SoapClient client = new SoapClient(this.ServiceUri, this.Encoding);

            // The callback is never subscribed directly; it goes at index 0 and the user state at
            // index 1 of the array passed below, and envelope_RequestCompleted reads them back by
            // those positions.
            cxmla.RequestCompleted += envelope_RequestCompleted;

            // make the call.
            cxmla.BeginRequest(client, new object[] { callback, userState });
        }

        #endregion Methods

        #region Private methods

        private void envelope_RequestCompleted(object sender, SoapRequestCompletedEventArgs e)
        {
            // Relies on UserState being the two-element array built in BeginRequest.
            object[] callbackParameters = e.UserState as object[];

            EventHandler<XmlaRequestCompletedEventArgs> eventHandler = callbackParameters[0] as EventHandler<XmlaRequestCompletedEventArgs>;
            object userState = callbackParameters[1];

            // With a null callback the response is not parsed and nothing is reported.
            if (eventHandler != null)
            {
                XmlaRequestCompletedEventArgs args = null;
                // Parsing failures are caught and delivered as the Error of the args, not thrown
                // from the event handler.
                try
                {
                    if (e.Cancelled)
                    {
                        args = new XmlaRequestCompletedEventArgs(null, true, userState, null);
                    }
                    else if (e.Error != null)
                    {
                        args = new XmlaRequestCompletedEventArgs(e.Error, false, userState, null);
                    }
                    else
                    {
                        // parse the XMLA response.
                        object xmlaReturn = null;
                        SoapEnvelope responseEnvelope = e.Result as SoapEnvelope;
                        if (responseEnvelope != null)
                        {
                            // Only the first element of the body becomes the result, so an empty
                            // body gives a null result with no error.
                            foreach (XElement returnElement in responseEnvelope.Body)
                            {
                                xmlaReturn = returnElement;
                                break;
                            }
                        }

                        args = new XmlaRequestCompletedEventArgs(null, false, userState, xmlaReturn);
                    }
                }
                catch (Exception ex)
                {
                    args = new XmlaRequestCompletedEventArgs(ex, false, userState, null);
                }

                eventHandler(this, args);
            }
        }

        #endregion Private methods
    }
}
