/*
 * Gives XMLA code its own parameter type over SoapMethodParameter, adding nothing.
 */
using ComponentArt.Silverlight.DataVisualization.Data.Soap;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    public class XmlaMethodParameter : SoapMethodParameter
    {
        public XmlaMethodParameter() { }
    }
}
