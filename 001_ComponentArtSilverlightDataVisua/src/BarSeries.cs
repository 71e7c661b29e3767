using System.Windows;
using System.Linq;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
	/// <summary>
	/// Defines a series in a Chart that uses Bars
	/// </summary>
    public class BarSeries : BarSeriesBase
	{
        #region constructor
        /// <summary>
		/// Creates a new BarSeries
		/// </summary>
        public BarSeries()
        {
            
        }


		#endregion

        #region YPath: the data binding from the underlying data source to the Y-value

        /// <summary>
		/// Gets or sets the Y-binding path that is used to map the data source values into this series
		/// </summary>
        public string YPath
        {
            get
            {
                return (string)GetValue(YPathProperty);
            }
            set
            {
                SetValue(YPathProperty, value);
            }
        }

        /// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
        /// </summary>
        public static readonly DependencyProperty YPathProperty =
            DependencyProperty.Register("YPath", typeof(string), typeof(BarSeries),
                new PropertyMetadata(OnYPathChanged));

        /// <summary>
        /// Called when the YPath property has changed
		/// </summary>
        private static void OnYPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarSeries source = (BarSeries)o;

            // YPath is copied into YPathInternal before the update so the rebinding uses the new
            // path.
            source.YPathInternal = source.YPath;

            // A path change reloads the data and redraws, not only redraws.
            source.UpdateSeriesAndVisual();

        }
        #endregion
    }
}
