using System;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
  /// <summary>
  /// Exception thrown when the server reports a SOAP error response
  /// </summary>
  /// <remarks>The SOAP Fault element carries the error information returned by the server.</remarks>
  public class SoapFaultException : Exception
  {

    public SoapFaultException() : base() { }

    /// <summary>
    /// Reads FaultString from the fault before storing it, so a null fault fails here and never
    /// reaches the SoapFault property.
    /// </summary>
    public SoapFaultException(SoapFault soapFault) : base(soapFault.FaultString)
    {
      SoapFault = soapFault;
    }

    public SoapFaultException(SoapFault soapFault, Exception innerException)
      : base(soapFault.FaultString, innerException)
    {
      SoapFault = soapFault;
    }

    /// <summary>
    /// Null when the parameterless constructor was used.
    /// </summary>
    public SoapFault SoapFault { get; private set; }
  }
}
