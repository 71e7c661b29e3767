using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// A member of a tuple in an execute response: its hierarchy and its properties (UName,
    /// Caption, LNum and the dimension properties the query asked for).
    /// </summary>
    public class Member
    {
        public Member(XElement memberElement)
        {
            XAttribute hierarchy = memberElement.Attribute("Hierarchy");
            Hierarchy = hierarchy == null ? null : hierarchy.Value;
            Properties = new PropertyList();
            foreach (XElement property in memberElement.Elements())
            {
                Properties.Add(new Property(property));
            }
        }

        public string Hierarchy { get; private set; }

        public PropertyList Properties { get; private set; }

        public Property MemberUniqueName
        {
            get { return GetProperty("UName"); }
        }

        public Property MemberCaption
        {
            get { return GetProperty("Caption"); }
        }

        /// <summary>
        /// Returns the property of the given element name, or null.
        /// </summary>
        public Property GetProperty(string name)
        {
            return Properties.Find(property => property.ElementName == name);
        }
    }
}
