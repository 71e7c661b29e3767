/*
 * Holds the default brushes and colors a chart draws with, as settable properties that the
 * constructor fills. ChartPalette reads most of them back through its own getters, so assigning a
 * different Appearance changes what the palette hands out. Every brush is a new SolidColorBrush,
 * so brushes with equal colors, such as the horizontal and vertical line brushes, are still
 * separate objects.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System.Windows.Media;

    /// <summary>
    /// The brushes and colors a chart draws its frame, grid, stripes, annotations and default
    /// markers with; a theme replaces them.
    /// </summary>
    public class ChartAppearance
    {
        /// <summary>
        /// Every property gets a value here except the two tree node popup brushes.
        /// </summary>
        public ChartAppearance()
        {
            this.AxisAnnotationFontBrush = new SolidColorBrush(Color.FromArgb(255, 0x40, 0x40, 0x40));
            this.DefaultMarkerFillColor = Colors.White;
            this.CoordinatePlaneFrameBrush = new SolidColorBrush(Color.FromArgb(255, 0x80, 0x80, 0x80));
            this.HorizontalCoordinateLineBrush = new SolidColorBrush(Color.FromArgb(255, 0xC8, 0xC8, 0xC8));
            this.VerticalCoordinateLineBrush = new SolidColorBrush(Color.FromArgb(255, 0xC8, 0xC8, 0xC8));
            this.HorizontalMinorCoordinateLineBrush = new SolidColorBrush(Color.FromArgb(255, 0xE6, 0xE6, 0xE6));
            this.VerticalMinorCoordinateLineBrush = new SolidColorBrush(Color.FromArgb(255, 0xE6, 0xE6, 0xE6));
            // An alpha of 0x18 out of 255 makes the primary stripes a faint translucent tint. The
            // secondary stripe brushes are fully transparent, so by default those stripes show
            // nothing.
            this.PrimaryHorizontalStripeBrush = new SolidColorBrush(Color.FromArgb(0x18, 0x80, 0x80, 0x80));
            this.SecondaryHorizontalStripeBrush = new SolidColorBrush(Colors.Transparent);
            this.PrimaryVerticalStripeBrush = new SolidColorBrush(Color.FromArgb(0x18, 0x80, 0x80, 0x80));
            this.SecondaryVerticalStripeBrush = new SolidColorBrush(Colors.Transparent);
            // The candlestick values are plain Color values rather than brushes, and ChartPalette
            // passes them on unchanged.
            this.CandlestickUpColor = Color.FromArgb(255, 0x3C, 0xA0, 0x3C);
            this.CandlestickDownColor = Color.FromArgb(255, 0xC8, 0x3C, 0x3C);
            this.FinancialPointStrokeBrush = new SolidColorBrush(Color.FromArgb(255, 0x40, 0x40, 0x40));
        }

        public Brush AxisAnnotationFontBrush { get; set; }
        public Color DefaultMarkerFillColor { get; set; }
        public Brush CoordinatePlaneFrameBrush { get; set; }
        public Brush HorizontalCoordinateLineBrush { get; set; }
        public Brush VerticalCoordinateLineBrush { get; set; }
        public Brush HorizontalMinorCoordinateLineBrush { get; set; }
        public Brush VerticalMinorCoordinateLineBrush { get; set; }
        public Brush PrimaryHorizontalStripeBrush { get; set; }
        public Brush SecondaryHorizontalStripeBrush { get; set; }
        public Brush PrimaryVerticalStripeBrush { get; set; }
        public Brush SecondaryVerticalStripeBrush { get; set; }
        public Color CandlestickUpColor { get; set; }
        public Color CandlestickDownColor { get; set; }
        public Brush FinancialPointStrokeBrush { get; set; }
        /// <summary>
        /// These two brushes have no default, so they stay null until a theme or caller assigns
        /// them.
        /// </summary>
        public Brush TreeNodePopupValueBrush { get; set; }
        public Brush TreeNodePopupIndexBrush { get; set; }
    }
}
