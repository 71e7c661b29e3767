/*
 * Wraps an XMLA Execute response, unwrapping the SOAP method response and building an MdDataSet
 * from the first child node of its return element.
 */
using System.Xml.Linq;
using ComponentArt.Silverlight.DataVisualization.Data.Soap;
using ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    public class XmlaExecuteResponse
    {
        #region Constructors

        public XmlaExecuteResponse() { }

        public XmlaExecuteResponse(XElement xmlElement)
        {
            SoapMethodResponse innerMethodResponse = new SoapMethodResponse(xmlElement);

            // If the return value is not an element, ReturnValue stays null, as it does with the
            // parameterless constructor.
            XElement returnElement = innerMethodResponse.ReturnValue as XElement;
            if (returnElement != null)
            {
                this.ReturnValue = new MdDataSet(returnElement.FirstNode as XElement);
            }
        }

        #endregion Constructors

        #region Properties

        public MdDataSet ReturnValue { get; set; }

        #endregion Properties
    }
}
