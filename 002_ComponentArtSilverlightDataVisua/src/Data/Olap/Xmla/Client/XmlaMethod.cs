/*
 * Builds XML for Analysis Discover and Execute calls as SOAP methods in the XMLA namespace.
 * Discover turns name/value restriction pairs into a RestrictionList and asks for Tabular output.
 * Execute wraps an MDX statement in Command/Statement and asks for Multidimensional output. Both
 * share the Properties helper, which adds the catalog only when one is given.
 */
using System.Xml.Linq;
using ComponentArt.Silverlight.DataVisualization.Data.Soap;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    /// <summary>
    /// An XML for Analysis method: Discover, with a request type, restrictions and properties, or
    /// Execute, with a command and properties.
    /// </summary>
    public class XmlaMethod : SoapMethod
    {
        public const string XmlaNamespace = "urn:schemas-microsoft-com:xml-analysis";

        public XmlaMethod(string methodName)
        {
            MethodName = methodName;
            // With the namespace set, SoapAction reads namespace:method, e.g.
            // urn:schemas-microsoft-com:xml-analysis:Discover.
            MethodNamespace = XmlaNamespace;
        }

        /// <summary>
        /// A Discover call for the given rowset, restricted by the given column values.
        /// </summary>
        public static XmlaMethod Discover(RequestType requestType, string catalog, params string[] restrictions)
        {
            XNamespace ns = XmlaNamespace;
            XElement restrictionList = new XElement(ns + "RestrictionList");
            // Restrictions come as alternating name, value pairs. A trailing unpaired name is
            // ignored, and a pair with a null value is left out. Example: ("CUBE_NAME", "Sales",
            // "LEVEL_NAME", null) yields a single CUBE_NAME element holding Sales.
            for (int i = 0; i + 1 < restrictions.Length; i += 2)
            {
                if (restrictions[i + 1] != null)
                    restrictionList.Add(new XElement(ns + restrictions[i], restrictions[i + 1]));
            }
            XmlaMethod method = new XmlaMethod("Discover");
            method.MethodParameters.Add(new XmlaMethodParameter() { Name = "RequestType", Value = requestType.ToString() });
            method.MethodParameters.Add(new XmlaMethodParameter() { Name = "Restrictions", Value = new XElement(ns + "Restrictions", restrictionList) });
            method.MethodParameters.Add(new XmlaMethodParameter() { Name = "Properties", Value = Properties(catalog, "Tabular") });
            return method;
        }

        /// <summary>
        /// An Execute call of the given MDX statement.
        /// </summary>
        public static XmlaMethod Execute(string statement, string catalog)
        {
            XNamespace ns = XmlaNamespace;
            XmlaMethod method = new XmlaMethod("Execute");
            method.MethodParameters.Add(new XmlaMethodParameter() { Name = "Command", Value = new XElement(ns + "Command", new XElement(ns + "Statement", statement)) });
            method.MethodParameters.Add(new XmlaMethodParameter() { Name = "Properties", Value = Properties(catalog, "Multidimensional") });
            return method;
        }

        private static XElement Properties(string catalog, string format)
        {
            XNamespace ns = XmlaNamespace;
            XElement propertyList = new XElement(ns + "PropertyList", new XElement(ns + "Format", format));
            // A null or empty catalog omits the Catalog element altogether, leaving only Format in
            // the property list.
            if (!string.IsNullOrEmpty(catalog))
                propertyList.Add(new XElement(ns + "Catalog", catalog));
            return new XElement(ns + "Properties", propertyList);
        }
    }
}
