namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System.Windows.Media;

    /// <summary>
    /// Context of a tree map node for headers and popup items, with the brushes to display the node.
    /// </summary>
    public class TreeMapNodeContext
    {
        /// <summary>
        /// Gets or sets the node.
        /// </summary>
        public TreeMapNode Node { get; set; }

        /// <summary>
        /// Get the popup index brush.
        /// </summary>
        public Brush PopupIndexBrush
        {
            get
            {
                // Node must be set, or these getters throw. A node not yet attached to a tree map
                // gives null brushes.
                if (this.Node.TreeMap != null)
                {
                    return this.Node.TreeMap.Appearance.TreeNodePopupIndexBrush;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the popup value brush.
        /// </summary>
        public Brush PopupValueBrush
        {
            get
            {
                if (this.Node.TreeMap != null)
                {
                    return this.Node.TreeMap.Appearance.TreeNodePopupValueBrush;
                }
                return null;
            }
        }
    }
}
