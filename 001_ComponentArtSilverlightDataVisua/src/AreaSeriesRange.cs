using System.Windows;
using System.Linq;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;


namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Defines a series in a Chart that uses lines and the data binding is done using FromPath and ToPath
    /// </summary>
    public class AreaSeriesRange : AreaSeriesBase
    {
        #region constructor

        /// <summary>
        /// Creates a new AreaSeriesRange
        /// </summary>
        public AreaSeriesRange()
        {
            // Same starting kind as the base class; the range series is 3D by default too.
            ChartKind = ChartKind.Area;
        }
        #endregion


        #region FromPath: the data binding from the underlying data source to the lower end of the visualization fields
        /// <summary>
        /// Gets or sets the Y-binding path to the lower end of the visualization(s), which is mapped from the underlying data sourceusing
        /// </summary>
        public string FromPath
        {
            get
            {
                return (string)GetValue(FromPathProperty);
            }
            set
            {
                SetValue(FromPathProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
        /// </summary>
        public static readonly DependencyProperty FromPathProperty =
            DependencyProperty.Register("FromPath", typeof(string), typeof(AreaSeriesRange),
                new PropertyMetadata(OnFromPathChanged));

        /// <summary>
        /// Called when the FromPath property has changed
        /// </summary>
        private static void OnFromPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesRange source = (AreaSeriesRange)o;

            // FromPath feeds the lower end of each value range; it is copied before the update so
            // the rebinding reads the new path.
            source.FromPathInternal = source.FromPath;

            // Data is rebound on each path change, so setting FromPath and ToPath one after the
            // other updates twice, the first time with only one end new.
            source.UpdateSeriesAndVisual();

        }
        #endregion

        #region ToPath: the data binding from the underlying data source to the upper end of the visualization fields

        /// <summary>
        /// Gets or sets the Y-binding path to the upper end of the visualization, which is mapped from the underlying data sourceusing
        /// </summary>
        public string ToPath
        {
            get
            {
                return (string)GetValue(ToPathProperty);
            }
            set
            {
                SetValue(ToPathProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
        /// </summary>
        public static readonly DependencyProperty ToPathProperty =
            DependencyProperty.Register("ToPath", typeof(string), typeof(AreaSeriesRange),
                new PropertyMetadata(OnToPathChanged));

        /// <summary>
        /// Called when the ToPath property has changed
        /// </summary>
        private static void OnToPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesRange source = (AreaSeriesRange)o;

            // ToPath feeds the upper end of each value range and is copied before the update for
            // the same reason as FromPath.
            source.ToPathInternal = source.ToPath;

            source.UpdateSeriesAndVisual();

        }
        #endregion
    }
}
