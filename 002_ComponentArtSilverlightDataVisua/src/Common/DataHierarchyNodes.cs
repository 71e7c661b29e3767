using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// The children of a hierarchy node; a node added here gets ParentNode as its parent.
    /// </summary>
    public class DataHierarchyNodes : Collection<DataHierarchyNode>
    {
        public DataHierarchyNode ParentNode { get; set; }

        protected override void InsertItem(int index, DataHierarchyNode item)
        {
            item.Parent = ParentNode;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, DataHierarchyNode item)
        {
            item.Parent = ParentNode;
            base.SetItem(index, item);
        }
    }
}
