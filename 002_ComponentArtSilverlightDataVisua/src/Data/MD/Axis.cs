using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using XmlaMember = ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Member;
using XmlaMemberNode = ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.MD.MemberNode;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// An axis of a query or of its result: the hierarchies placed on it and the tree of its
    /// members.
    /// </summary>
    public class Axis
    {
        public Axis()
        {
            AxisHierarchies = new ObservableCollection<IUniqueMember>();
            Members = new MemberNodeCollection();
        }

        public string Name { get; set; }

        public ObservableCollection<IUniqueMember> AxisHierarchies { get; private set; }

        public MemberNodeCollection Members { get; set; }

        /// <summary>
        /// Reads an axis of an execute response. Each tuple's members nest one under the other in
        /// axis order; a member whose parent is on the axis too goes under that parent, and the
        /// last member of a tuple takes the tuple's ordinal.
        /// </summary>
        internal Axis(XElement axisElement)
            : this()
        {
            XAttribute name = axisElement.Attribute("name");
            Name = name == null ? null : name.Value;
            int ordinal = 0;
            Dictionary<MemberNode, string> parentNames = new Dictionary<MemberNode, string>();
            foreach (XElement tuple in axisElement.Descendants().Where(element => element.Name.LocalName == "Tuple"))
            {
                MemberNodeCollection level = Members;
                int dimensionOrdinal = 0;
                XmlaMemberNode node = null;
                foreach (XElement memberElement in tuple.Elements().Where(element => element.Name.LocalName == "Member"))
                {
                    node = Place(level, new XmlaMember(memberElement), dimensionOrdinal++, parentNames);
                    level = node.Children;
                }
                if (node != null)
                    node.Ordinal = ordinal;
                ordinal++;
            }
        }

        private static XmlaMemberNode Place(MemberNodeCollection level, XmlaMember member, int dimensionOrdinal, Dictionary<MemberNode, string> parentNames)
        {
            string uniqueName = member.MemberUniqueName.Value;
            XmlaMemberNode node = Find(level, dimensionOrdinal, n => n.Member.UniqueName == uniqueName);
            if (node != null)
                return node;

            node = new XmlaMemberNode(member) { DimensionOrdinal = dimensionOrdinal };
            Olap.Xmla.Property parentName = member.GetProperty("PARENT_UNIQUE_NAME");
            XmlaMemberNode parent = parentName == null ? null : Find(level, dimensionOrdinal, n => n.Member.UniqueName == parentName.Value);
            MemberNodeCollection siblings = parent != null ? parent.Children : level;
            // Children come before their parent in a HIERARCHIZE(..., POST) set: they move under
            // it when it arrives.
            foreach (MemberNode child in siblings.Where(n => parentNames.ContainsKey(n) && parentNames[n] == uniqueName).ToList())
            {
                siblings.Remove(child);
                node.Children.Add(child);
            }
            if (parentName != null)
                parentNames[node] = parentName.Value;
            node.IsExpanded = node.Children.Count > 0;
            siblings.Add(node);
            if (parent != null)
                parent.IsExpanded = true;
            return node;
        }

        private static XmlaMemberNode Find(MemberNodeCollection nodes, int dimensionOrdinal, Func<MemberNode, bool> match)
        {
            foreach (MemberNode node in nodes)
            {
                if (node.DimensionOrdinal != dimensionOrdinal)
                    continue;
                if (match(node))
                    return node as XmlaMemberNode;
                XmlaMemberNode found = Find(node.Children, dimensionOrdinal, match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
