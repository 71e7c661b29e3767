/*
 * Keeps an observable list of member nodes that, on every insert, sets the inserted node's Parent
 * to the node given to the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class MemberNodeCollection : ObservableCollection<MemberNode>
    {
        #region Fields

        private readonly MemberNode parentNode;

        #endregion

        #region Constructors

        public MemberNodeCollection()
        {
        }

        public MemberNodeCollection(MemberNode parentNode)
        {
            this.parentNode = parentNode;
        }

        public MemberNodeCollection(IEnumerable<MemberNode> collection)
            : base(collection)
        {
        }

        public MemberNodeCollection(List<MemberNode> list)
            : base(list)
        {
        }

        #endregion

        #region ObservableCollection

        protected override void InsertItem(int index, MemberNode item)
        {
            // Parent is set before the base insert raises its change notification, so listeners
            // already see the link. Without a parent node, Parent becomes null, and a null item
            // throws here before insertion.
            item.Parent = parentNode;
            base.InsertItem(index, item);
        }

        #endregion
    }
}
