using System.Windows;
using System.Linq;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Defines a series in a Chart that uses Bars and the data binding is done using FromPath and ToPath
    /// </summary>
    public class BarSeriesRange : BarSeriesBase
    {
        #region constructor

        /// <summary>
        /// Creates a new BarSeriesRange
        /// </summary>
        public BarSeriesRange()
        {
            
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
            DependencyProperty.Register("FromPath", typeof(string), typeof(BarSeriesRange),
                new PropertyMetadata(OnFromPathChanged));

        /// <summary>
        /// Called when the FromPath property has changed
        /// </summary>
        private static void OnFromPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarSeriesRange source = (BarSeriesRange)o;

            // FromPath sets the lower end of each bar; it is copied before the update so the
            // rebinding reads it.
            source.FromPathInternal = source.FromPath;

            // Each path change rebinds on its own, so changing both ends causes two updates.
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
            DependencyProperty.Register("ToPath", typeof(string), typeof(BarSeriesRange),
                new PropertyMetadata(OnToPathChanged));

        /// <summary>
        /// Called when the ToPath property has changed
        /// </summary>
        private static void OnToPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarSeriesRange source = (BarSeriesRange)o;

            // ToPath sets the upper end of each bar and is copied before rebinding, as with
            // FromPath.
            source.ToPathInternal = source.ToPath;

            source.UpdateSeriesAndVisual();

        }
        #endregion
    }
}
