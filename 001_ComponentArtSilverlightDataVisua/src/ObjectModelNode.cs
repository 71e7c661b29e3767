using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A node of a chart's object model: the chart, its axes, annotations, series and points,
    /// each with the visual built for it and the property of its parent that holds it.
    /// </summary>
    internal class ObjectModelNode
    {
        private readonly List<ObjectModelNode> children = new List<ObjectModelNode>();
        private BuildState buildState;

        internal ObjectModelNode(object owner)
        {
            Owner = owner;
        }

        internal object Owner { get; private set; }

        internal ObjectModelNode Parent { get; private set; }

        /// <summary>
        /// The name of the parent's property that holds this node's owner.
        /// </summary>
        internal string PropertyName { get; private set; }

        internal bool IsCollectionItem { get; private set; }

        internal ChartVisual Visual { get; set; }

        /// <summary>
        /// The stage the chart's build is in; every node reads and writes its root's.
        /// </summary>
        internal BuildState BuildState
        {
            get { return Parent == null ? buildState : Parent.BuildState; }
            set
            {
                if (Parent == null)
                    buildState = value;
                else
                    Parent.BuildState = value;
            }
        }

        /// <summary>
        /// Makes the node the child held by the given property, in place of any node that the
        /// property held before.
        /// </summary>
        internal void AddPropertyChild(ObjectModelNode child, string propertyName)
        {
            if (child == null)
                return;
            ObjectModelNode previous = children.Find(node => !node.IsCollectionItem && node.PropertyName == propertyName && propertyName != null);
            if (previous != null)
                previous.Remove();
            Attach(child, propertyName, false);
        }

        /// <summary>
        /// Adds the node as an item of the collection that the given property holds.
        /// </summary>
        internal void AddCollectionPropertyChild(ObjectModelNode child, string propertyName)
        {
            if (child != null)
                Attach(child, propertyName, true);
        }

        /// <summary>
        /// Takes the node out of the model, with its visuals.
        /// </summary>
        internal void Remove()
        {
            DetachVisuals();
            if (Parent != null)
                Parent.children.Remove(this);
            Parent = null;
        }

        /// <summary>
        /// Clears the visuals of the node and all below it, so that the stage the chart is in
        /// builds them anew.
        /// </summary>
        internal void Remove(BuildState state)
        {
            BuildState = state;
            DetachVisuals();
        }

        private void Attach(ObjectModelNode child, string propertyName, bool isCollectionItem)
        {
            if (child.Parent != null)
                child.Parent.children.Remove(child);
            child.Parent = this;
            child.PropertyName = propertyName;
            child.IsCollectionItem = isCollectionItem;
            children.Add(child);
        }

        private void DetachVisuals()
        {
            if (Visual != null)
                Visual.Detach();
            foreach (ObjectModelNode child in children)
                child.DetachVisuals();
        }
    }
}
