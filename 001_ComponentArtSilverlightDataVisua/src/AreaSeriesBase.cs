using System.Windows;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.ComponentModel;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
	/// Defines a series in a Chart that uses lines
	/// </summary>
    public class AreaSeriesBase : Series, IXYMainChartAreaMember
    {
		#region constructor

		/// <summary>
		/// Creates a new AreaSeries
		/// </summary>
        public AreaSeriesBase()
        {
            // The default of Is3D is true, so the starting kind matches the 3D case handled in
            // OnIs3DChanged; Is3D never calls back at construction because its default is not a
            // change.
            ChartKind = Charting.ChartKind.Area;
        }
		#endregion

		#region public dependency properties

		#region Marker: The visualization to be used to show marker points

		/// <summary>
		/// Gets or sets the visualization to be used to show marker points
		/// </summary>
		public Marker Marker
        {
            get
            {
                return (Marker)GetValue(MarkerProperty);
            }
            set
            {
                SetValue(MarkerProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty MarkerProperty =
            DependencyProperty.Register("Marker", typeof(Marker), typeof(AreaSeriesBase),
				new PropertyMetadata(OnMarkerChanged));

		/// <summary>
		/// Called when the Marker property has changed
		/// </summary>
		private static void OnMarkerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // The Marker is copied into MarkerInternal, which the base class works from; the
            // public property alone would not reach the drawing code.
            source.MarkerInternal = source.Marker;

            // Without a redraw the new marker would only appear after some other change forced
            // one.
            source.UpdateChartVisual();

        }

		#endregion

		#region MarkerVisible: Whether or not the marker should be shown 

		/// <summary>
		/// Gets or sets whether or not the marker should be shown 
		/// </summary>
		public bool? MarkerVisible
        {
            get
            {
                return (bool?)GetValue(MarkerVisibleProperty);
            }
            set
            {
                SetValue(MarkerVisibleProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty MarkerVisibleProperty =
            DependencyProperty.Register("MarkerVisible", typeof(bool?), typeof(AreaSeriesBase),
				new PropertyMetadata(OnMarkerVisibleChanged));

		/// <summary>
		/// Called when the MarkerVisible property has changed
		/// </summary>
		private static void OnMarkerVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // A null MarkerVisible is passed on as null, so any default decision is left to the
            // base class rather than forced to false here.
            source.MarkerVisibleInternal = source.MarkerVisible;

            source.UpdateChartVisual();
        }

		#endregion

		#region AreaKind: Whether to draw line any as smooth curving spline or not

		/// <summary>
		/// Gets or sets whether to draw line any as smooth curving spline or not
		/// </summary>
		public LineKind AreaKind
        {
            get
            {
                return (LineKind)GetValue(AreaKindProperty);
            }
            set
            {
                SetValue(AreaKindProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty AreaKindProperty =
            DependencyProperty.Register("AreaKind", typeof(LineKind), typeof(AreaSeriesBase),
				new PropertyMetadata(OnAreaKindChanged));

		/// <summary>
		/// Called when the AreaKind property has changed
		/// </summary>
		private static void OnAreaKindChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // AreaKind and LineKind both write LineKindInternal, so whichever was set last wins.
            source.LineKindInternal = source.AreaKind;

            source.UpdateChartVisual();
        }

        #endregion

        #region Is3D: If this series will be shown in 3D or in 2D (basically the border)

        /// <summary>
        /// Gets or sets whether or not the series should be in 3D or 2D (default: true)
        /// </summary>
        public bool Is3D
        {
            get { return (bool)GetValue(Is3DProperty); }
            set { SetValue(Is3DProperty, value); }
        }

        /// <summary>
        /// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
        /// </summary>
        public static readonly DependencyProperty Is3DProperty =
            DependencyProperty.Register("Is3D", typeof(bool), typeof(AreaSeriesBase), new PropertyMetadata(true, OnIs3DChanged));

        /// <summary>
        /// Called when the Is3D property has changed
        /// </summary>
        private static void OnIs3DChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // Is3D only switches ChartKind between Area and Area2D and asks for no redraw itself.
            if ((bool)e.NewValue == true)
            {
                source.ChartKind = Charting.ChartKind.Area;
            }
            else
            {
                source.ChartKind = Charting.ChartKind.Area2D;
            }
        }

        #endregion

        #region LineColor: The solid border color of the line in this AreaSeries (that is the top/Y-value edge)

        /// <summary>
		/// Gets or sets the color for the top border line
		/// </summary>
		public Color LineColor
        {
            get
            {
                return (Color)GetValue(LineColorProperty);
            }
            set
            {
                SetValue(LineColorProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(AreaSeriesBase),
				new PropertyMetadata(OnLineColorChanged));

		/// <summary>
		/// Called when the LineColor property has changed
		/// </summary>
		private static void OnLineColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // The colour goes into InternalLineColor from e.NewValue, the same value the property
            // now holds.
            source.InternalLineColor = (Color)e.NewValue;

            source.UpdateChartVisual();
        }

		#endregion

		#region LineThickness: The thickness of the top border, the marker thickness and the border thickness if DoubleLine is True

		/// <summary>
		/// Gets or sets the thickness for the top border line and markers
		/// </summary>
		public double LineThickness
        {
            get
            {
                return (double)GetValue(LineThicknessProperty);
            }
            set
            {
                SetValue(LineThicknessProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(AreaSeriesBase),
				new PropertyMetadata(OnLineThicknessChanged));

		/// <summary>
		/// Called when the LineThickness property has changed
		/// </summary>
		private static void OnLineThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // The same thickness drives the top border, the markers and, with DoubleLine, the
            // border, so one change affects all three.
            source.InternalLineThickness = (double)e.NewValue;

            source.UpdateChartVisual();
        }

		#endregion

		#region LineDashStyle: The dash style used for the line stroke - solid or any kind of dashes

		/// <summary>
		/// Gets or sets the dash style of the line that is drawn
		/// </summary>
		public LineDashStyle LineDashStyle
        {
            get
            {
                return (LineDashStyle)GetValue(LineDashStyleProperty);
            }
            set
            {
                SetValue(LineDashStyleProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty LineDashStyleProperty =
            DependencyProperty.Register("LineDashStyle", typeof(LineDashStyle), typeof(AreaSeriesBase),
				new PropertyMetadata(OnLineDashStyleChanged));

		/// <summary>
		/// Called when the LineDashStyle property has changed
		/// </summary>
		private static void OnLineDashStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // SetDashes turns the style into a dash pattern; LineDashes writes
            // InternalLineStrokeDashArray directly, so the later of the two settings decides the
            // stroke.
            source.SetDashes((LineDashStyle)e.NewValue);

            source.UpdateChartVisual();
        }

		#endregion

		#region LineDashes: The dash array used for the line stroke

		/// <summary>
		/// Gets or sets the dash array of the line that is drawn
		/// </summary>
		public DoubleCollection LineDashes
        {
            get
            {
                return (DoubleCollection)GetValue(LineDashesProperty);
            }
            set
            {
                SetValue(LineDashesProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty LineDashesProperty =
            DependencyProperty.Register("LineDashes", typeof(DoubleCollection), typeof(AreaSeriesBase),
				new PropertyMetadata(OnLineDashesChanged));

		/// <summary>
		/// Called when the LineDashes property has changed
		/// </summary>
		private static void OnLineDashesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // A null collection is passed through unchanged.
            source.InternalLineStrokeDashArray = (DoubleCollection)e.NewValue;

            source.UpdateChartVisual();
        }

		#endregion

        #region DoubleLine: Whether or not to show the top border line as a border with white inside it or not (default: false)

        /// <summary>
		/// Gets or sets if the top border line is drawn twice, with white in between - only the first one has the color
		/// </summary>
		public bool DoubleLine
        {
            get
            {
                return (bool)GetValue(DoubleLineProperty);
            }
            set
            {
                SetValue(DoubleLineProperty, value);
            }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty DoubleLineProperty =
            DependencyProperty.Register("DoubleLine", typeof(bool), typeof(AreaSeriesBase), new PropertyMetadata(false, OnDoubleLineChanged));

		/// <summary>
		/// Called when the DoubleLine property has changed
		/// </summary>
		private static void OnDoubleLineChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;

            // With DoubleLine on, the line is drawn twice with white between and only the outer
            // line coloured.
            source.InternalDoubleLineStyle = (bool)e.NewValue;
            
            source.UpdateChartVisual();
        }


		#endregion


		#region SeriesLineVisible: Whether or note the top border line should be visible or not


		/// <summary>
		/// Whether or not the line at the top/Y-value egde of the visualization should be drawn
		/// </summary>
        public bool SeriesLineVisible
        {
            get { return (bool)GetValue(SeriesLineVisibleProperty); }
            set { SetValue(SeriesLineVisibleProperty, value); }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty SeriesLineVisibleProperty =
            DependencyProperty.Register("SeriesLineVisible", typeof(bool), typeof(AreaSeriesBase), new PropertyMetadata(false, OnSeriesLineVisibleChanged));

		/// <summary>
		/// Called when the SeriesLineVisible property has changed
		/// </summary>
		private static void OnSeriesLineVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;
            
            // No internal field is copied; the visual reads SeriesLineVisible directly when
            // redrawn.
            source.UpdateChartVisual();
        }
		#endregion


		#region GradientTopColorShift : the color of the top edge of the 3D visualization
		/// <summary>
		/// Gets the color shift of the top edge of the visualization
		/// </summary>
        public ColorShift GradientTopColorShift
        {
            get { return (ColorShift)GetValue(GradientTopColorShiftProperty); }
            set { SetValue(GradientTopColorShiftProperty, value); }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty GradientTopColorShiftProperty =
            DependencyProperty.Register("GradientTopColorShift", typeof(ColorShift), typeof(AreaSeriesBase), new PropertyMetadata(OnGradientTopColorShiftChanged));

		/// <summary>
		/// Called when the GradientTopColorShift property has changed
		/// </summary>
		private static void OnGradientTopColorShiftChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;
            
            // The shift is read when the brush is built in SeriesBrushHandlingColorShiftGradient,
            // so a redraw is enough to apply it.
            source.UpdateChartVisual();
        }
		#endregion

		#region GradientBottomColorShift : the color of the bottom edge of the 3D visualization
		/// <summary>
		/// Gets the color shift of the bottom edge of the visualization
		/// </summary>
        public ColorShift GradientBottomColorShift
        {
            get { return (ColorShift)GetValue(GradientBottomColorShiftProperty); }
            set { SetValue(GradientBottomColorShiftProperty, value); }
        }

		/// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
		/// </summary>
		public static readonly DependencyProperty GradientBottomColorShiftProperty =
            DependencyProperty.Register("GradientBottomColorShift", typeof(ColorShift), typeof(AreaSeriesBase), new PropertyMetadata(OnGradientBottomColorShiftChanged));

		/// <summary>
		/// Called when the GradientBottomColorShift property has changed
		/// </summary>
		private static void OnGradientBottomColorShiftChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;
            
            source.UpdateChartVisual();
        }
		#endregion

		#region LineKind: Whether to draw line any as smooth curving spline or not

		/// <summary>
		/// Gets or sets whether to draw line as smooth curving spline or not
		/// </summary>
		public LineKind LineKind
        {
            get
            {
                return (LineKind)GetValue(LineKindProperty);
            }
            set
            {
                SetValue(LineKindProperty, value);
            }
        }

        /// <summary>
		/// The DependencyProperty<br/>This should be exposed publicly for local values on XAML
        /// </summary>
        public static readonly DependencyProperty LineKindProperty =
            DependencyProperty.Register("LineKind", typeof(LineKind), typeof(AreaSeriesBase), new PropertyMetadata(OnLineKindChanged));

        /// <summary>
        /// Called when the LineKind property has changed
		/// </summary>
        private static void OnLineKindChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;
            
            // Unlike AreaKind, this handler asks for no redraw, so a LineKind change shows only on
            // the next redraw for another reason.
            source.LineKindInternal = (LineKind)e.NewValue;
        }
		#endregion


		#region AreaSeriesAnimatorType: the animation to be applied when series are first shown

        /// <summary>
        /// Gets or sets the animator for Series.
        /// </summary>
        [TypeConverter(typeof(AreaSeriesAnimatorTypeConverter))]
        public AreaSeriesAnimator Animator
        {
            get
            {
                return (AreaSeriesAnimator)GetValue(AnimatorProperty);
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
            DependencyProperty.Register("Animator", typeof(AreaSeriesAnimator), typeof(AreaSeriesBase),
                new PropertyMetadata(OnAnimatorChanged));

        /// <summary>
        /// Called when the Animator property has changed
        /// </summary>
        private static void OnAnimatorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesBase source = (AreaSeriesBase)o;
            // Attaching the series to the animator before publishing it lets the animator find
            // what it animates; a null animator is published as is.
            if (e.NewValue != null)
            {
                ((AreaSeriesAnimator)e.NewValue).Series = source;
            }
            // The value is also stored under SeriesBase.AnimatorProperty, so base code that reads
            // that property sees the same animator as the typed one here.
            source.SetValue(SeriesBase.AnimatorProperty, e.NewValue);
        }

        public override ComponentArt.Silverlight.DataVisualization.Utils.Animator DefaultAnimator()
        {
            // With no Animator set, a new default one is made on every call and kept in
            // createdAnimator; it is never written to the Animator property.
            if(Animator == null)
            {
                createdAnimator = new AreaSeriesAnimator() { Series = this };
                return createdAnimator;
            }

            return Animator;
        }

        private AreaSeriesAnimator createdAnimator = null;

        #endregion

        #endregion


        #region internal methods

        /// <summary>
        /// Returns true if this type of Series needs the Chart to listen for mouse interaction with the DataPoint visualizations
        /// </summary>
        internal override bool NeedsDataPointHighlighting()
		{
            // Area series draw one shape rather than one visual per data point, so no per-point
            // mouse tracking is requested.
            return false;
		}

		/// <summary>
		/// Returns the primary brush for this type of series
		/// </summary>
		internal override System.Windows.Media.Brush SeriesBrush()
        {
            return SeriesBrushHandlingColorShiftGradient();
        }

        internal LinearGradientBrush SeriesBrushHandlingColorShiftGradient()
        {
            // dim is read but not used below.
            DataDimension dim = YAxisMapping.Dimension;

            // Both points use logical X 0 and the Z0 plane, so only their device positions along
            // the Y axis differ; the gradient runs over the whole Y axis range and not the data.
            Point start3D  = CoordinateSystem.Logical2Device(0, YAxisMapping.ActualLogicalMinValue, Z0);
            Point end3D = CoordinateSystem.Logical2Device(0, YAxisMapping.ActualLogicalMaxValue, Z0);
            
            LinearColorShiftGradient gradient = new LinearColorShiftGradient();

            // An unset shift falls back to a default ColorShift, so the gradient always has two
            // stops.
            ColorShift topColorShift = (GradientTopColorShift == null) ? new ColorShift() { } : GradientTopColorShift;
            ColorShift bottomColorShift = (GradientBottomColorShift == null) ? new ColorShift() { } : GradientBottomColorShift;

            // Offset 0 is the top shift and offset 1 the bottom; with StartPoint at the axis
            // maximum, offset 0 lands at the top of the plot.
            gradient.ColorShiftStops.Add(new ColorShiftStop() { Offset=0, AlphaShift = topColorShift.AlphaShift, BrightnesShift = topColorShift.BrightnessShift, HueShift = topColorShift.HueShift, SaturationShift = topColorShift.SaturationShift});
            gradient.ColorShiftStops.Add(new ColorShiftStop() { Offset=1, AlphaShift = bottomColorShift.AlphaShift, BrightnesShift = bottomColorShift.BrightnessShift, HueShift = bottomColorShift.HueShift, SaturationShift = bottomColorShift.SaturationShift});
            // Start and end are swapped on purpose: the gradient starts at the maximum value so it
            // runs from top to bottom.
            gradient.StartPoint = end3D;
            gradient.EndPoint = start3D;
            // Absolute mapping makes the device points above literal coordinates, so the colour at
            // a given height is the same whatever the area's own bounds.
            gradient.MappingMode = BrushMappingMode.Absolute;

            // The shifts are applied to ActualColor; the cast assumes GetBrush returns a
            // LinearGradientBrush, otherwise the result is null.
            return gradient.GetBrush(ActualColor) as LinearGradientBrush;
        }
		#endregion


	}
}
