using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The labels of a radar chart's axis, drawn in the main area: the derived class names its
    /// axis and the default template it takes from the chart.
    /// </summary>
    public abstract class RadarAxisLabels : MainChartAreaMember
    {
        public static readonly DependencyProperty FontBrushProperty =
            DependencyProperty.Register("FontBrush", typeof(Brush), typeof(RadarAxisLabels), new PropertyMetadata(OnLookChanged));

        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(DataTemplate), typeof(RadarAxisLabels), new PropertyMetadata(OnLookChanged));

        public RadarAxisLabels()
        {
            FontFamily = new FontFamily("Arial");
            FontSize = 11;
            FontStyle = FontStyles.Normal;
            FontWeight = FontWeights.Normal;
        }

        internal abstract string LabelTemplateName { get; }

        internal abstract Axis Axis { get; }

        public Brush FontBrush
        {
            get { return (Brush)GetValue(FontBrushProperty); }
            set { SetValue(FontBrushProperty, value); }
        }

        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontStyle FontStyle { get; set; }

        public FontWeight FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the format of the label values.
        /// </summary>
        public string Format { get; set; }

        public IValueConverter LabelValueConverter { get; set; }

        /// <summary>
        /// Gets or sets the label template; unset takes the chart's default one.
        /// </summary>
        public DataTemplate Template
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        internal DataTemplate ActualTemplate
        {
            get { return Template ?? Chart.DefaultDataTemplates[LabelTemplateName] as DataTemplate; }
        }

        /// <summary>
        /// The coordinates of the axis' labels; an axis without an annotation takes its default one.
        /// </summary>
        internal Collection<Coordinate> ActualCoordinates
        {
            get
            {
                AxisAnnotation annotation = Axis == null ? null : Axis.ActualAnnotation ?? Axis.GetDefaultAxisAnnotation();
                Coordinates coordinates = annotation == null ? null : annotation.ActualLabelCoordinates;
                return coordinates == null ? new Collection<Coordinate>() : coordinates.GetCoordinateValues();
            }
        }

        private static void OnLookChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((RadarAxisLabels)o).BuildVisual();
        }
    }
}
