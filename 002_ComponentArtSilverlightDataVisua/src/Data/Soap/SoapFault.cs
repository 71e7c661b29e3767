/*
 * Reads a SOAP Fault element into its four parts, matching children by local name only, so
 * namespace prefixes make no difference.
 */
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    /// <summary>
    /// The Fault element of a SOAP response: the error that the server reports.
    /// </summary>
    public class SoapFault
    {
        public SoapFault(XElement faultElement)
        {
            foreach (XElement element in faultElement.Elements())
            {
                // Unknown children are skipped, a repeated name keeps the last one read, and a
                // part the fault lacks stays null.
                switch (element.Name.LocalName)
                {
                    case "faultcode":
                        FaultCode = element.Value;
                        break;
                    case "faultstring":
                        FaultString = element.Value;
                        break;
                    case "faultactor":
                        FaultActor = element.Value;
                        break;
                    case "detail":
                        // Detail keeps the whole element rather than its text, so its child
                        // elements stay available.
                        Detail = element;
                        break;
                }
            }
        }

        public string FaultCode { get; private set; }

        public string FaultString { get; private set; }

        public string FaultActor { get; private set; }

        public XElement Detail { get; private set; }
    }
}
