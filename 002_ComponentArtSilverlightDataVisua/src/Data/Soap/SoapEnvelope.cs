using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    /// <summary>
    /// A SOAP 1.1 envelope: it posts its body through a SoapClient and reads the answer back into
    /// an envelope, turning a Fault in the answer into a SoapFaultException. An envelope made for
    /// a method carries it in its body, and the answer's method is read by its ParseResponse.
    /// </summary>
    public class SoapEnvelope : ISoapMessage
    {
        public static readonly XNamespace EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        public SoapEnvelope()
        {
            Header = new List<XElement>();
            Body = new List<XElement>();
        }

        public SoapEnvelope(SoapMethod method)
            : this()
        {
            Method = method;
            SoapAction = method.SoapAction;
            Body.Add(XElement.Parse(method.ToString()));
        }

        public SoapEnvelope(XElement envelopeElement)
            : this()
        {
            foreach (XElement part in envelopeElement.Elements())
            {
                if (part.Name.LocalName == "Header")
                    Header.AddRange(part.Elements());
                else if (part.Name.LocalName == "Body")
                    Body.AddRange(part.Elements());
            }
        }

        public string SoapAction { get; set; }

        public List<XElement> Header { get; private set; }

        public List<XElement> Body { get; private set; }

        /// <summary>
        /// Gets the method the body carries: the one called, or in an answer what the called
        /// method's ParseResponse read from the answer's body.
        /// </summary>
        public object Method { get; private set; }

        public event EventHandler<SoapRequestCompletedEventArgs> RequestCompleted;

        public void BeginRequest(SoapClient client, object userState)
        {
            client.BeginRequest(this, client_RequestCompleted, userState);
        }

        private void client_RequestCompleted(object sender, SoapRequestCompletedEventArgs e)
        {
            SoapRequestCompletedEventArgs args = e;
            XElement result = e.Result as XElement;
            if (!e.Cancelled && e.Error == null && result != null)
            {
                SoapEnvelope response = new SoapEnvelope(result);
                XElement fault = response.Body.FirstOrDefault(element => element.Name.LocalName == "Fault");
                if (fault == null && Method is SoapMethod && response.Body.Count > 0)
                    response.Method = ((SoapMethod)Method).ParseResponse(response.Body[0]);
                args = fault != null
                    ? new SoapRequestCompletedEventArgs(new SoapFaultException(new SoapFault(fault)), false, e.UserState, null)
                    : new SoapRequestCompletedEventArgs(null, false, e.UserState, response);
            }
            if (RequestCompleted != null)
                RequestCompleted(this, args);
        }

        public override string ToString()
        {
            XElement envelope = new XElement(EnvelopeNamespace + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", EnvelopeNamespace));
            if (Header.Count > 0)
                envelope.Add(new XElement(EnvelopeNamespace + "Header", Header));
            envelope.Add(new XElement(EnvelopeNamespace + "Body", Body));
            return envelope.ToString(SaveOptions.DisableFormatting);
        }
    }
}
