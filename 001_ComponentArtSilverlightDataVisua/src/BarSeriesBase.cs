using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.ComponentModel;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Defines a series in a Chart that uses Bars
    /// </summary>
    public abstract class BarSeriesBase : Series, IXYMainChartAreaMember
    {
        #region constructor
        /// <summary>
        /// Creates a new BarSeries
        /// </summary>
        public BarSeriesBase()
        {
            // Runs at construction because the BarKind default, Rectangle, never fires
            // OnBarKindChanged; without it ChartKind would not match the default kind.
            MapToChartSeries();
        }
        #endregion

        #region BarKind: whether or not to show the Chart's bars in 3D or not

        /// <summary>
        /// Gets or sets whether to render bars in 3D or as a simple 2D rectangle.
        /// </summary>
        public BarKind BarKind
        {
            get
            {
                return (BarKind)GetValue(BarKindProperty);
            }
            set
            {
                SetValue(BarKindProperty, value);
            }
        }

        /// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty BarKindProperty =
            DependencyProperty.Register("BarKind", typeof(BarKind), typeof(BarSeriesBase),
				new PropertyMetadata(BarKind.Rectangle, OnBarKindChanged));

		/// <summary>
		/// Called when the BarKind property has changed
		/// </summary>
		private static void OnBarKindChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarSeriesBase source = (BarSeriesBase)o;

            // ChartKind has to follow BarKind before the redraw, since the redraw depends on it.
            source.MapToChartSeries();

            source.UpdateChartVisual();
        }

        private void MapToChartSeries()
        {
            // Each BarKind maps to the ChartKind of the same name; a value not listed leaves
            // ChartKind as it was.
            switch (BarKind)
            {
                case BarKind.Block:
                    ChartKind = Charting.ChartKind.Block;
                    break;
                case BarKind.Cylinder:
                    ChartKind = Charting.ChartKind.Cylinder;
                    break;
                case BarKind.RoundedBlock:
                    ChartKind = Charting.ChartKind.RoundedBlock;
                    break;
                case BarKind.Rectangle:
                    ChartKind = Charting.ChartKind.Rectangle;
                    break;
            }
        }
        #endregion

        #region BarSeriesAnimatorType: the animation to be applied when series are first shown

		/// <summary>
		/// Gets or sets the animator for Series.
		/// </summary>
        public BarSeriesAnimator Animator
		{
			get
			{
                return (BarSeriesAnimator)GetValue(AnimatorProperty);
			}
			set
			{
				SetValue(AnimatorProperty, value);
			}
		}

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty AnimatorProperty =
            DependencyProperty.Register("Animator", typeof(BarSeriesAnimator), typeof(BarSeriesBase),
				new PropertyMetadata(OnAnimatorChanged));

		/// <summary>
		/// Called when the Animator property has changed
		/// </summary>
		private static void OnAnimatorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarSeriesBase source = (BarSeriesBase)o;
            // The animator is tied to this series before it is published under
            // SeriesBase.AnimatorProperty, as in the area series.
            if (e.NewValue != null)
            {
                ((BarSeriesAnimator)e.NewValue).Series = source;
            }
			source.SetValue(SeriesBase.AnimatorProperty, e.NewValue);
		}

        public override ComponentArt.Silverlight.DataVisualization.Utils.Animator DefaultAnimator()
        {
            // With no Animator set, a new default is made and kept in createdAnimator on each
            // call; the Animator property stays null.
            if (Animator == null)
            {
                createdAnimator = new BarSeriesAnimator() { Series = this };
                return createdAnimator;
            }

            return Animator;
        }

        private BarSeriesAnimator createdAnimator = null;
        #endregion

        #region DataPointRectangleTemplate : when BarKind = Rectangle - the rectangle is defined using DataTemplates, and this template is used
        /// <summary>
        /// Gets or sets the template to use with the rectangles that are drawn if BarKind = Rectangle
        /// </summary>
        [TypeConverter(typeof(DefaultDataTemplateConverter))]
        public DataTemplate DataPointRectangleTemplate
        {
            get
            {
                return (DataTemplate)GetValue(DataPointRectangleTemplateProperty);
            }
            set
            {
                SetValue(DataPointRectangleTemplateProperty, value);
            }
        }

        /// <summary>
        /// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
        /// </summary>
        public static readonly DependencyProperty DataPointRectangleTemplateProperty =
            DependencyProperty.Register("DataPointRectangleTemplate", typeof(DataTemplate), typeof(BarSeriesBase),
                new PropertyMetadata(OnDataPointRectangleTemplateChanged));

        /// <summary>
        /// Called when the DataPointRectangleTemplate property has changed
        /// </summary>
        private static void OnDataPointRectangleTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarSeriesBase source = (BarSeriesBase)o;
            
            // The chart is redrawn as a whole for the new template; with no chart attached yet
            // nothing happens.
            source.Chart?.InvalidateChartVisual("OnDataPointRectangleTemplateChanged");
        }
        #endregion

        #region MaximumBarWidth: Set an upper limit to the width of bars - when it is exceeded by the maximum allowed, it is cut off, the bars are also displayed in areas with no data through the use of the 'blank' value

        /// <summary>
        /// Gets or sets the maximum width of a Bar - if the bar width is larger than this amount, the bar will be cut off. If the blank-value is used, bars will be added in
        /// areas with no data in the plot's X-value range
        /// </summary>
        public double MaximumBarWidth
        {
            get
            {
                return (double)GetValue(MaximumBarWidthProperty);
            }
            set
            {
                SetValue(MaximumBarWidthProperty, value);
            }
        }

        /// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty MaximumBarWidthProperty =
            DependencyProperty.Register("MaximumBarWidth", typeof(double), typeof(BarSeriesBase),
				new PropertyMetadata(double.MaxValue, OnMaximumBarWidthChanged));

		/// <summary>
		/// Called when the MaximumBarWidth property has changed
		/// </summary>
		private static void OnMaximumBarWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarSeriesBase source = (BarSeriesBase)o;
            
            // The default is double.MaxValue, so by default no bar width is capped.
            source.UpdateChartVisual();
        }


		#endregion

        #region MinimumBarWidthBeforeConvertingToArea : Limit on how thin bars can get

        /// <summary>
        /// Gets or sets the minium bar width before the bars are are replaced by AreaSegments, to display the fact that there are so many bars that they take up more than the available space
        /// </summary>
        public int MinimumBarWidthBeforeConvertingToArea
        {
            get
            {
                return (int)GetValue(MinimumBarWidthBeforeConvertingToAreaProperty);
            }
            set
            {
                SetValue(MinimumBarWidthBeforeConvertingToAreaProperty, value);
            }
        }

        /// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty MinimumBarWidthBeforeConvertingToAreaProperty =
            DependencyProperty.Register("MinimumBarWidthBeforeConvertingToArea", typeof(int), typeof(BarSeriesBase),
				new PropertyMetadata(4, OnMinimumBarWidthBeforeConvertingToAreaChanged));

		/// <summary>
		/// Called when the MinimumBarWidthBeforeConvertingToArea property has changed
		/// </summary>
		private static void OnMinimumBarWidthBeforeConvertingToAreaChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Changing this limit asks for no redraw; it is used at the next redraw.
            BarSeriesBase source = (BarSeriesBase)o;
        }

        #endregion

        #region internal

        internal DataTemplate ActualDataPointRectangleTemplate
        {
            get
            {
                // A template set on the series takes precedence over the chart's default one.
                if (DataPointRectangleTemplate != null)
                {
                    return DataPointRectangleTemplate;
                }

                // Relies on OwningChart being set and holding a "StandardRectangle" entry; a
                // missing entry returns null.
                return OwningChart.DefaultDataTemplates["StandardRectangle"] as DataTemplate;

            }
        }

        #endregion
    }
}
