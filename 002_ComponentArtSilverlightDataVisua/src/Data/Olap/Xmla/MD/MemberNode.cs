/*
 * Converts an XMLA member into the generic member tree node. The XMLA-based constructor copies the
 * member's caption, unique name and hierarchy into a new base Member. It then decides from
 * CHILDREN_CARDINALITY whether the node can be expanded. Every MemberNode constructor sets
 * Children to an empty collection of this namespace's type, and that collection only forwards to
 * its base constructors.
 */
using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.MD
{
    /// <summary>
    /// A hierarchy member that hierarchy member belongs to and its children.
    /// </summary>
    public class MemberNode : ComponentArt.Silverlight.DataVisualization.Data.MD.MemberNode
    {
        public MemberNode()
        { Children = new MemberNodeCollection(); }

        public MemberNode(ComponentArt.Silverlight.DataVisualization.Data.MD.Member member)
            : base(member)
        { Children = new MemberNodeCollection(); }

        /// <summary>
        /// Chaining to this() creates Children before Member and IsExpandable are set.
        /// </summary>
        public MemberNode(Member member)
            : this()
        {
            Member = new ComponentArt.Silverlight.DataVisualization.Data.MD.Member()
            {
                Caption = member.MemberCaption.Value,
                UniqueName = member.MemberUniqueName.Value,
                HierarchyName = member.Hierarchy
            };
            
            Property childrenCardinality = member.GetProperty("CHILDREN_CARDINALITY");
            // A null property, or a value that converts to 0, leaves the node not expandable; "3"
            // makes it expandable, and a non-numeric value makes Convert.ToInt32 throw.
            IsExpandable = childrenCardinality != null && Convert.ToInt32(childrenCardinality.Value) > 0;
        }
    }

    /// <summary>
    /// A collection of hierarchy members that a parent member belongs to.
    /// </summary>
    public class MemberNodeCollection : ComponentArt.Silverlight.DataVisualization.Data.MD.MemberNodeCollection
    {
        public MemberNodeCollection()
            : base()
        { }

        public MemberNodeCollection(ComponentArt.Silverlight.DataVisualization.Data.MD.MemberNode parentNode)
            : base(parentNode)
        { }

        public MemberNodeCollection(IEnumerable<ComponentArt.Silverlight.DataVisualization.Data.MD.MemberNode> collection)
            : base(collection)
        { }

        public MemberNodeCollection(List<ComponentArt.Silverlight.DataVisualization.Data.MD.MemberNode> list)
            : base(list)
        { }
    }
}
