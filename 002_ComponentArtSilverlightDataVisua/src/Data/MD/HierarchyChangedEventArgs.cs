/*
 * Event data holding an Axis and, optionally, a MemberNode; both are set only by a constructor,
 * since their setters are private.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class HierarchyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves both Hierarchy and Node null.
        /// </summary>
        public HierarchyChangedEventArgs()
        {

        }

        /// <summary>
        /// Chains with a null Node.
        /// </summary>
        public HierarchyChangedEventArgs(Axis hierarchy) : this(hierarchy, null)
        {

        }

        public HierarchyChangedEventArgs(Axis hierarchy,MemberNode node)
        {
            Hierarchy = hierarchy;
            Node = node;
        }

        public Axis Hierarchy
        {
            get;
            private set;
        }
        public MemberNode Node{ get; private set; }
    }
}
