using System.Linq;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    /// <summary>
    /// A SOAP method call or response: an element named after the method with one child element
    /// for each parameter. It is posted in the body of a SoapEnvelope, which reads the answer back
    /// through ParseResponse.
    /// </summary>
    public class SoapMethod
    {
        public SoapMethod()
        {
            MethodParameters = new SoapMethodParameterCollection();
        }

        /// <summary>
        /// Reads the method from its element: a parameter holding elements keeps its own element
        /// as value, any other keeps its text.
        /// </summary>
        public SoapMethod(XElement xmlElement)
            : this()
        {
            MethodName = xmlElement.Name.LocalName;
            MethodNamespace = xmlElement.Name.NamespaceName;
            foreach (XElement parameter in xmlElement.Elements())
            {
                MethodParameters.Add(new SoapMethodParameter()
                {
                    Name = parameter.Name.LocalName,
                    Value = parameter.HasElements ? (object)parameter : parameter.Value
                });
            }
        }

        public string MethodName { get; set; }

        public string MethodNamespace { get; set; }

        public SoapMethodParameterCollection MethodParameters { get; set; }

        public virtual string SoapAction
        {
            get { return string.IsNullOrEmpty(MethodNamespace) ? MethodName : MethodNamespace + ":" + MethodName; }
        }

        public virtual object ParseResponse(XElement xmlResponse)
        {
            return new SoapMethod(xmlResponse);
        }

        public override string ToString()
        {
            XNamespace ns = MethodNamespace ?? "";
            XElement method = new XElement(ns + MethodName);
            foreach (SoapMethodParameter parameter in MethodParameters)
            {
                object value = parameter.GetTypedValue();
                XElement element = value as XElement;
                if (element != null && element.Name.LocalName == parameter.Name)
                    method.Add(new XElement(ns + parameter.Name, element.Attributes(), element.Nodes()));
                else
                    method.Add(new XElement(ns + parameter.Name, value));
            }
            return method.ToString(SaveOptions.DisableFormatting);
        }
    }
}
