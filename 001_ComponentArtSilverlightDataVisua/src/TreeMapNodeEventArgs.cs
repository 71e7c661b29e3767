namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Event arguments for mouse events on a tree map node.
    /// </summary>
    public class TreeMapNodeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeMapNodeEventArgs"/> class.
        /// </summary>
        /// <param name="node">TreeMapNode.</param>
        /// <param name="mouseEventArgs">MouseEventArgs.</param>
        public TreeMapNodeEventArgs(TreeMapNode node, MouseEventArgs mouseEventArgs)
        {
            // The node is stored as given and may be null, for example when no node is under the
            // pointer.
            this.TreeMapNode = node;
            this.MouseEventArgs = mouseEventArgs;
        }

        /// <summary>
        /// Gets the TreeMapNode.
        /// </summary>
        public TreeMapNode TreeMapNode { get; internal set; }

        /// <summary>
        /// Gets the mouse event args.
        /// </summary>
        public MouseEventArgs MouseEventArgs { get; private set; }
    }
}
