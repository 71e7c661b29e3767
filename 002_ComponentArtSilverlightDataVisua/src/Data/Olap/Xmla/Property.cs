using System;
using System.Windows.Browser;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// Property object matches a name, type, and default value to an element. Explicit values are stored as separate XML elements with a Value element nested inside. Implicit values have the same Property type.
    /// </summary>
    public class Property
    {
        private Property()
        { }

        public Property(string xmlElement)
            : this(XElement.Parse(xmlElement))
        { }

        /// <summary>
        /// Reads one XMLA property element: its local name, its first child node as the value, the
        /// name and type attributes, and any Default child.
        /// </summary>
        public Property(XElement xmlElement)
            : this()
        {
            // Null is rejected here; the string constructor lets XElement.Parse throw on malformed
            // XML first.
            if (xmlElement == null) throw new ArgumentNullException("xmlElement");

            ElementName = xmlElement.Name.LocalName;

            // Only the first child node is read, so text after a nested element or a later text
            // node is ignored; an empty element leaves Value null.
            XNode firstNode = xmlElement.FirstNode;
            if (firstNode != null)
            {
                // ToString on a text node returns it XML-escaped, so it is decoded back; for
                // example "a &amp; b" becomes "a & b".
                Value = HttpUtility.HtmlDecode(firstNode.ToString());
            }

            foreach (XAttribute attribute in xmlElement.Attributes())
            {
                // Attributes are matched by local name, so a namespace prefix does not matter;
                // unknown attributes are ignored.
                switch (attribute.Name.LocalName)
                {
                    case "name":
                        Name = attribute.Value;
                        break;
                    case "type":
                        Type = attribute.Value;
                        break;
                }
            }

            foreach (XElement element in xmlElement.Elements())
            {
                // If several Default elements exist, the last one with content wins.
                if (element.Name.LocalName == "Default")
                {
                    firstNode = element.FirstNode;
                    if (firstNode != null)
                    {
                        // Unlike Value, Default is kept as the raw node text and is not decoded.
                        Default = firstNode.ToString();
                    }
                }
            }
        }

        public String ElementName { get; private set; }

        public String Name { get; private set; }

        public String Type { get; private set; }

        public String Default { get; private set; }

        public String Value { get; private set; }
    }
}
