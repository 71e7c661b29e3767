/*
 * Represents a SOAP method response built on SoapMethod. The first method parameter is read as the
 * return value. When rendered, a "<MethodName>Result" parameter is put in front, and the base
 * class produces the XML.
 */
using System.Xml.Linq;

using ComponentArt.Silverlight.DataVisualization.Data.Soap;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
  /// <summary>
  /// A SOAP method response
  /// </summary>
  public class SoapMethodResponse : SoapMethod
  {
    public SoapMethodResponse()
      : base()
    { }

    public SoapMethodResponse(XElement xmlElement)
      : base(xmlElement)
    { }

    /// <summary>
    /// Returns the value of the response's method return value
    /// </summary>
    public object ReturnValue
    {
      get
      {
        // The return value is the first parameter's value, or null when there are no parameters.
        SoapMethodParameterCollection parameters = this.MethodParameters;

        if (parameters.Count > 0)
        {
            SoapMethodParameter soapParameter = parameters[0];
            object parameterValue = soapParameter.Value;
            return parameterValue;
          }
        return null;
      }
    }
    
    /// <summary>
    /// Returns the assembled response message XML
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      string strMessageXml = "";

      SoapMethodParameterCollection originalParameters = this.MethodParameters;
      // Built before the insertion below and assigned back to MethodParameters once the XML has
      // been rendered.
      SoapMethodParameterCollection testParameters = new SoapMethodParameterCollection(originalParameters);

      if (this.ReturnValue != null)
      {
        // The new parameter is named after the method, so "GetData" gives "GetDataResult", and it
        // goes first so the base ToString writes it ahead of the rest.
        originalParameters.Insert(0,
          new SoapMethodParameter { Name = string.Format(@"{0}Result", this.MethodName), Value = this.ReturnValue }
          );
      }

      strMessageXml = base.ToString();        

      this.MethodParameters = testParameters;

      return strMessageXml;
    }

    public override object ParseResponse(XElement xmlResponse)
    {
      // Parsing wraps the whole response element in a new response object.
      return new SoapMethodResponse(xmlResponse);
    }
  }
}
