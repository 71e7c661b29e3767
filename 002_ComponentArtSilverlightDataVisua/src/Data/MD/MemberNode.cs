using System;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// A member placed on an axis: its children are the members drilled down to (of the same
    /// dimension) or the members nested under it (of the next dimension on the axis).
    /// </summary>
    public class MemberNode
    {
        public MemberNode()
        {
            Children = new MemberNodeCollection(this);
            Ordinal = -1;
        }

        public MemberNode(Member member)
            : this()
        {
            Member = member;
        }

        public Member Member { get; set; }

        public MemberNodeCollection Children { get; protected set; }

        public MemberNode Parent { get; internal set; }

        /// <summary>
        /// Gets or sets the position, on its axis, of the hierarchy the member belongs to.
        /// </summary>
        public int DimensionOrdinal { get; set; }

        /// <summary>
        /// Gets or sets the position on its axis of the tuple that ends in this member, or -1.
        /// </summary>
        public int Ordinal { get; set; }

        public bool IsExpandable { get; set; }

        /// <summary>
        /// Gets or sets whether the member shows the members it is drilled down to; a change
        /// raises ExpansionChanged.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded == value)
                    return;
                isExpanded = value;
                if (ExpansionChanged != null)
                    ExpansionChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler ExpansionChanged;

        private bool isExpanded;

        /// <summary>
        /// Gets or sets whether the member is the one whose expansion or collapse the next query
        /// carries out.
        /// </summary>
        public bool IsTrigger { get; set; }
    }
}
