using System;
using System.ComponentModel;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The colors a chart gives its series and points, taken from its data points palette for
    /// the number of colors it needs, and the brushes of the chart's Appearance.
    /// </summary>
    public class ChartPalette : INotifyPropertyChanged, IDisposable
    {
        private Palette dataPointsPalette;
        private ChartAppearance appearance;
        private int numberOfColors = 1;
        private Color[] colors;

        public event PropertyChangedEventHandler PropertyChanged;

        public Palette DataPointsPalette
        {
            get { return dataPointsPalette; }
            set
            {
                dataPointsPalette = value;
                colors = null;
                OnPropertyChanged("DataPointsPalette");
            }
        }

        public ChartAppearance Appearance
        {
            get { return appearance; }
            set
            {
                appearance = value;
                OnPropertyChanged("Appearance");
            }
        }

        /// <summary>
        /// Gets or sets how many colors the chart takes: one for each series, or for each point of
        /// a pie.
        /// </summary>
        public int NumberOfColors
        {
            get { return numberOfColors; }
            set
            {
                if (numberOfColors == value)
                    return;
                numberOfColors = Math.Max(1, value);
                colors = null;
            }
        }

        /// <summary>
        /// The color of the series or point of the given index; the colors repeat past
        /// NumberOfColors.
        /// </summary>
        public Color PrimaryColor(int index)
        {
            Color[] table = Colors;
            return table.Length == 0 ? System.Windows.Media.Colors.Gray : table[((index % table.Length) + table.Length) % table.Length];
        }

        /// <summary>
        /// The color of the given index in the palette's table for the given number of colors, as
        /// a color text "p3of7" names it.
        /// </summary>
        public Color GetColor(int numberOfColors, int index)
        {
            if (dataPointsPalette == null || numberOfColors <= 0)
                return PrimaryColor(index);
            Color[] table = dataPointsPalette.GetColors("Charting", null, numberOfColors);
            return table[((index % numberOfColors) + numberOfColors) % numberOfColors];
        }

        private Color[] Colors
        {
            get
            {
                if (colors == null)
                    colors = dataPointsPalette == null ? new Color[0] : dataPointsPalette.GetColors("Charting", null, numberOfColors);
                return colors;
            }
        }

        public Color CandlestickUpColor { get { return appearance.CandlestickUpColor; } }
        public Color CandlestickDownColor { get { return appearance.CandlestickDownColor; } }
        public Brush FinancialPointStrokeBrush { get { return appearance.FinancialPointStrokeBrush; } }
        public Brush CoordinatePlaneFrameBrush { get { return appearance.CoordinatePlaneFrameBrush; } }
        public Brush HorizontalCoordinateLineBrush { get { return appearance.HorizontalCoordinateLineBrush; } }
        public Brush VerticalCoordinateLineBrush { get { return appearance.VerticalCoordinateLineBrush; } }
        public Brush HorizontalMinorCoordinateLineBrush { get { return appearance.HorizontalMinorCoordinateLineBrush; } }
        public Brush VerticalMinorCoordinateLineBrush { get { return appearance.VerticalMinorCoordinateLineBrush; } }
        public Brush PrimaryHorizontalStripeBrush { get { return appearance.PrimaryHorizontalStripeBrush; } }
        public Brush SecondaryHorizontalStripeBrush { get { return appearance.SecondaryHorizontalStripeBrush; } }
        public Brush PrimaryVerticalStripeBrush { get { return appearance.PrimaryVerticalStripeBrush; } }
        public Brush SecondaryVerticalStripeBrush { get { return appearance.SecondaryVerticalStripeBrush; } }

        public void Dispose()
        {
            PropertyChanged = null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
