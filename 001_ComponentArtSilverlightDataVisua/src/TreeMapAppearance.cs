namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System.Windows.Media;

    /// <summary>
    /// here we will add the brushes and colors for the tree map control.
    /// </summary>
    public class TreeMapAppearance
    {
        /// <summary>
        /// created constructor for creating the new object.
        /// </summary>
        public TreeMapAppearance()
        {
            // The popup index text defaults to black and the value text to a darker gray, so both
            // stay readable on the usual light popup background until a theme replaces them.
            this.TreeNodePopupIndexBrush = new SolidColorBrush(Colors.Black);
            // Alpha 255 keeps the gray fully opaque.
            this.TreeNodePopupValueBrush = new SolidColorBrush(Color.FromArgb(255, 0x40, 0x40, 0x40));
        }

        /// <summary>
        /// Gets or sets the value brush for popup.
        /// </summary>
        public Brush TreeNodePopupValueBrush { get; set; }

        /// <summary>
        /// Gets or sets the index brush for popup.
        /// </summary>
        public Brush TreeNodePopupIndexBrush { get; set; }
    }
}
