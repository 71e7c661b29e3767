using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public class DataPointCollection : ObservableCollection<DataPoint>
    {
    }

    /// <summary>
    /// A label placed on each data point of a series: its template, shown with the point's
    /// context, at the given fractions of the point's width (RelativeX) and height (RelativeY).
    /// </summary>
    public class DataPointAnnotation : DependencyObject
    {
        public DataPointAnnotation()
        {
            RelativeX = 0.5;
            RelativeY = 1;
        }

        public DataTemplate Template { get; set; }

        public double RelativeX { get; set; }

        public double RelativeY { get; set; }
    }

    public class DataPointAnnotationCollection : ObservableCollection<DataPointAnnotation>
    {
    }

    /// <summary>
    /// Fills and fixes a series' missing points; a chart's user sets one on a series.
    /// </summary>
    public abstract class MissingPointHandler : DependencyObject
    {
        protected DataPointCollection DataPoints { get; private set; }

        public void SetData(DataPointCollection dataPoints)
        {
            DataPoints = dataPoints;
        }

        /// <summary>
        /// Gives each missing point its value, or leaves it Missing to drop it.
        /// </summary>
        public abstract void ComputeMissingPoints();
    }

    /// <summary>
    /// How deep a chart is drilled, and into which target.
    /// </summary>
    public class DrillDownState
    {
        public int Depth { get; set; }

        public object Target { get; set; }
    }

    /// <summary>
    /// The timing of one series' animation within its chart's.
    /// </summary>
    public class AnimationTiming
    {
    }

    /// <summary>
    /// A layer drawn over a data point's shape, such as the chart's glare.
    /// </summary>
    public class Overlay
    {
        public Overlay(Brush fill)
        {
            Fill = fill;
        }

        public Brush Fill { get; private set; }

        /// <summary>
        /// The overlay over the given area of the device.
        /// </summary>
        internal FrameworkElement CreateVisual(Geometry area)
        {
            return new Path() { Data = area, Fill = Fill, IsHitTestVisible = false };
        }
    }

    public class OverlayCollection : ObservableCollection<Overlay>
    {
    }

    /// <summary>
    /// Converts an overlay's name, "Glare", into the overlay; TextureKind.None and unknown names
    /// give no overlay.
    /// </summary>
    public class OverlayTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(TextureKind) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is Overlay)
                return value;
            if (value != null && value.ToString() == "Glare")
            {
                LinearGradientBrush glare = new LinearGradientBrush() { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) };
                glare.GradientStops.Add(new GradientStop() { Color = Color.FromArgb(0x70, 0xFF, 0xFF, 0xFF), Offset = 0 });
                glare.GradientStops.Add(new GradientStop() { Color = Color.FromArgb(0x10, 0xFF, 0xFF, 0xFF), Offset = 0.5 });
                glare.GradientStops.Add(new GradientStop() { Color = Colors.Transparent, Offset = 0.5 });
                return new Overlay(glare);
            }
            return null;
        }
    }

    /// <summary>
    /// The popup that shows a data point's values: its template, filled with the point's
    /// context, points at the top of the point.
    /// </summary>
    public class DataPointPopup
    {
        private DataPoint dataPoint;

        public DataTemplate ValueTemplate { get; set; }

        internal void CreateVisual(DataPoint dataPoint, Point position)
        {
            this.dataPoint = dataPoint;
            UpdateContext();
            dataPoint.Chart.ShowPopup();
        }

        internal void UpdateContext()
        {
            DashboardPopup popup = dataPoint == null ? null : dataPoint.Chart.ChartPopup;
            if (popup == null)
                return;
            popup.ValueTemplate = ValueTemplate;
            popup.Value = new DataPointContext(dataPoint);
        }

        internal Point DataPointPosition()
        {
            return dataPoint.Builder.Relative2Device(0.5, 1, dataPoint.Series.Z0);
        }
    }

    /// <summary>
    /// The popup of an axis' labels: it shows the range of X values a label stands for.
    /// </summary>
    public class XRangePopup
    {
        public DataTemplate ValueTemplate { get; set; }

        internal AxisLabels Labels { get; private set; }

        internal void Initialize(AxisLabels labels)
        {
            Labels = labels;
        }
    }

    /// <summary>
    /// The lines a tree map node shows: each entry is the path of a property of the node's data
    /// item, or a text shown as it is.
    /// </summary>
    public class TreeMapNodeAnnotation : ObservableCollection<string>
    {
        public Collection<string> GetStrings(object inputData)
        {
            Collection<string> strings = new Collection<string>();
            foreach (string entry in this)
            {
                System.Reflection.PropertyInfo property = inputData == null ? null : inputData.GetType().GetProperty(entry);
                strings.Add(property == null ? entry : Convert.ToString(property.GetValue(inputData, null), CultureInfo.CurrentCulture));
            }
            return strings;
        }

        public TextBlock GetTextBlock(object inputData, double width)
        {
            TextBlock textBlock = new TextBlock() { Text = string.Join(Environment.NewLine, GetStrings(inputData)), TextWrapping = TextWrapping.Wrap };
            if (width > 0)
                textBlock.Width = width;
            return textBlock;
        }

        /// <summary>
        /// A template that lists the strings it is given, one a line.
        /// </summary>
        public DataTemplate GetTextBlockTemplate(double width)
        {
            string widthAttribute = width > 0 ? " Width=\"" + width.ToString(CultureInfo.InvariantCulture) + "\"" : "";
            return (DataTemplate)XamlReader.Parse(
                "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><ItemsControl ItemsSource=\"{Binding}\"" + widthAttribute + " /></DataTemplate>");
        }
    }

    /// <summary>
    /// Shows its child turned a quarter round, reading upwards or downwards.
    /// </summary>
    internal class VerticalContainer : ContentControl
    {
        public bool Upwards { get; set; }

        public FrameworkElement Child
        {
            get { return Content as FrameworkElement; }
            set
            {
                Content = value;
                LayoutTransform = new RotateTransform(Upwards ? -90 : 90);
            }
        }
    }

    /// <summary>
    /// Binds properties of an object to paths into its data item: each link sets the named
    /// property from the item's value at the path.
    /// </summary>
    internal class DataLinks
    {
        private readonly object owner;
        private readonly Dictionary<string, string> links = new Dictionary<string, string>();

        internal DataLinks(object owner)
        {
            this.owner = owner;
        }

        internal void RegisterLink(string propertyName, string path)
        {
            links[propertyName] = path;
        }

        internal void SetDataSource(object dataSource)
        {
            foreach (KeyValuePair<string, string> link in links)
            {
                if (string.IsNullOrEmpty(link.Value))
                    continue;
                System.Reflection.PropertyInfo target = owner.GetType().GetProperty(link.Key);
                PropertyBinding binding = new PropertyBinding(link.Value, dataSource);
                if (target == null || binding.Value == null)
                    continue;
                object value = target.PropertyType == typeof(Color) ? binding.GetColor
                    : target.PropertyType == typeof(double) ? binding.GetDouble
                    : target.PropertyType == typeof(string) ? binding.GetString
                    : binding.Value;
                target.SetValue(owner, value, null);
            }
        }
    }

    /// <summary>
    /// The frame around the plot of an XY chart.
    /// </summary>
    internal class CoordinateSystemFrame : MainChartAreaMember
    {
        internal override void BuildVisual()
        {
            Visual.Children.Clear();
            if (!CanBuildVisual)
                return;
            Visual.Children.Add(new Rectangle()
            {
                Width = CoordinatesMapping.Width,
                Height = CoordinatesMapping.Height,
                Stroke = Chart.ChartPalette.CoordinatePlaneFrameBrush,
                StrokeThickness = 1
            });
        }
    }

    /// <summary>
    /// The perspective of a 3D chart: a point at depth z moves toward the vanishing point.
    /// </summary>
    internal class PerspectiveMapping
    {
        private double width;
        private double height;
        private readonly double depthRatio;
        private readonly double vanishX;
        private readonly double vanishY;

        /// <param name="depthRatio">How far toward the vanishing point the full depth goes.</param>
        /// <param name="vanishX">The vanishing point's X, as a fraction of the width.</param>
        /// <param name="vanishY">The vanishing point's Y, as a fraction of the height.</param>
        internal PerspectiveMapping(double width, double height, double depthRatio, double vanishX, double vanishY)
        {
            this.depthRatio = depthRatio;
            this.vanishX = vanishX;
            this.vanishY = vanishY;
            UpdateMapping(width, height);
        }

        internal void UpdateMapping(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        internal Point MapPerspective(double x, double y, double z)
        {
            double depth = Math.Max(width, height);
            double t = depth > 0 ? depthRatio * z / (depth + z) : 0;
            return new Point(x + (vanishX * width - x) * t, y + (vanishY * height - y) * t);
        }
    }
}
