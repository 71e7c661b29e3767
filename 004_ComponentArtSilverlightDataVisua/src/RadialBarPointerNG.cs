using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// This modified version of the RadialBarPointer class supports 
    /// a new property called IsLogarithmic, which specifies how the value
    /// of the pointer will be rendered. If the value is logarithmic,
    /// then the pointer will take the logarithm of the value before
    /// rendering it.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    public class RadialBarPointerNG : RadialPointerNG
    {
        /// <summary>
        /// Indicates whether the template has been applied.
        /// </summary>
        private bool templateApplied;

        /// <summary>
        /// Represents the component that visually represents the bar.
        /// </summary>
        private Path bar;

        /// <summary>
        /// Represents the layout root of the template.
        /// </summary>
        private Canvas layoutRoot;

        /// <summary>
        /// Initialization
        /// </summary>
        public RadialBarPointerNG()
        {
            this.DefaultStyleKey = typeof(RadialBarPointerNG);
            // Relative sizes depend on ActualWidth and ActualHeight, so every resize must rebuild
            // the geometry.
            this.SizeChanged += RadialBarPointerNG_SizeChanged;
        }

        /// <summary>
        /// Handles the SizeChanged event of the RadialBarPointer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void RadialBarPointerNG_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Draw();
        }

        // pointer properties

        #region Properties

        /// <summary>
        /// Gets or sets the Size property at run time.
        /// Identifies the Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(double),
            typeof(RadialBarPointerNG),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnSizeChanged))
        );

        /// <summary>
        /// Gets or sets the <see cref="Size"/> property. 
        /// This property specifies the size of the pointer,
        /// in units of the parent radial's diameter.
        /// </summary>
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialBarPointerNG p = (RadialBarPointerNG)o;
            p.OnSizeChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnSizeChanged(double oldValue, double newValue)
        {
            this.Draw();
        }

        /// <summary>
        /// Gets the size of the pointer in pixels. If MappingMode is 
        /// RelativeToBounds, then it is equal to the Size property value
        /// times the minimum of the ActualWidth and ActualHeight. If 
        /// MappingMode is Absolute, then it is equal to the Size value.
        /// </summary>
        public double AbsoluteSize
        {
            get
            {
                double p = this.Size;
                if (this.MappingMode != PointerMappingMode.RelativeToBounds)
                {
                    return p;
                }
                // Like AbsoluteRadius, scaled by the smaller side: 0.1 in a 200 by 100 control
                // gives 10 pixels.
                return p * Math.Min(this.ActualWidth, this.ActualHeight);
            }
        }
        #endregion

        #region Methods

        #region Template Methods

        /// <summary>
        /// Applies template references.
        /// </summary>
        /// <summary>
        /// Invoked when the <see cref="T:System.Windows.Controls.Control"/> 
        /// template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ComponentArt.Silverlight.DataVisualization.Common.DashboardPopup popup = Popup;
            // A popup added to an earlier template root is detached first, because an element can
            // have only one visual parent.
            if (layoutRoot != null)
            {
                if (popup != null && layoutRoot.Children.Contains(popup))
                {
                    layoutRoot.Children.Remove(popup);
                }
            }
            layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;

            // create pointer
            bar = new Path();
            Binding b = new Binding("Foreground");
            b.Source = this;
            b.Mode = BindingMode.OneWay;
            bar.SetBinding(Path.FillProperty, b);
            // The bar is added before the popup so the popup draws above it.
            layoutRoot.Children.Add(bar);
            if (popup != null)
            {
                // Only an unparented popup is added; adding one that already has a parent would
                // throw.
                if(popup.Parent == null && VisualTreeHelper.GetParent(popup) == null)
                {
                    layoutRoot.Children.Add(popup);
                }
            }

            // The flag is set only after bar and layoutRoot exist, since Draw and OnPopupChanged
            // dereference them.
            this.templateApplied = true;
            this.Draw();
        }

        protected override void OnPopupChanged(ComponentArt.Silverlight.DataVisualization.Common.DashboardPopup oldValue, ComponentArt.Silverlight.DataVisualization.Common.DashboardPopup newValue)
        {
            base.OnPopupChanged(oldValue, newValue);
            // Before the template is applied layoutRoot is null; OnApplyTemplate adds the current
            // popup later.
            if (!templateApplied) { return; }
            if (oldValue != null)
            {
                if (layoutRoot.Children.Contains(oldValue))
                {
                    layoutRoot.Children.Remove(oldValue);
                }
            }
            if (newValue != null)
            {
                if (newValue.Parent == null && VisualTreeHelper.GetParent(newValue) == null)
                {
                    layoutRoot.Children.Add(newValue);
                }
            }
        }
        #endregion

        #region Rendering Methods

        /// <summary>
        /// Relocates the ray based off the new changes.
        /// </summary>
        internal override void Draw()
        {
            // Property callbacks can fire before the template exists, when bar is still null.
            if (!this.templateApplied) { return; }

            base.Draw();

            try
            {
                double ratio = CUtils.CalculateValueRatio(Minimum, Maximum, BoundedValue, IsLogarithmic, LogBase);
                double start = CUtils.Radians(StartAngle);
                // The sign is flipped for clockwise because the angle math below treats positive
                // angles as counterclockwise.
                double rotation = CUtils.Radians(RotationAngle) * 
                    (SweepDirection == System.Windows.Media.SweepDirection.Clockwise ? -1 : 1);
                double startAngle = CUtils.CalculateAngle(0, start, rotation);
                double endAngle = CUtils.CalculateAngle(ratio, start, rotation);
                // An arc spanning more than 180 degrees needs IsLargeArc, or ArcSegment picks the
                // shorter arc between the same endpoints.
                bool isLarge = Math.Abs(endAngle - startAngle) > Math.PI;

                double scaleRadius = AbsoluteRadius;
                // The bar grows inward from the scale radius; a size larger than the radius makes
                // the inner radius negative.
                double innerRadius = scaleRadius - AbsoluteSize;
                Point origin = AbsoluteCenterPoint;

                SweepDirection forwardSweep = SweepDirection;
                SweepDirection backwardSweep = (forwardSweep == SweepDirection.Clockwise) ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

                Point p1 = new Point();
                p1.X = origin.X + scaleRadius * Math.Cos(startAngle);
                // Y is subtracted because screen Y grows downward while the angles are measured
                // counterclockwise.
                p1.Y = origin.Y - scaleRadius * Math.Sin(startAngle);
                Point p2 = new Point();
                p2.X = origin.X + scaleRadius * Math.Cos(endAngle);
                p2.Y = origin.Y - scaleRadius * Math.Sin(endAngle);

                Point p3 = new Point();
                p3.X = origin.X + innerRadius * Math.Cos(endAngle);
                p3.Y = origin.Y - innerRadius * Math.Sin(endAngle);
                Point p4 = new Point();
                p4.X = origin.X + innerRadius * Math.Cos(startAngle);
                p4.Y = origin.Y - innerRadius * Math.Sin(startAngle);

                // The figure is outer arc forward, radial line in, inner arc backward, and line
                // out, closing a ring segment.
                PathFigure figure = new PathFigure();
                figure.StartPoint = p1;
                figure.Segments = new PathSegmentCollection();
                figure.Segments.Add(new ArcSegment()
                {
                    Point = p2,
                    Size = new Size(scaleRadius, scaleRadius),
                    SweepDirection = forwardSweep,
                    IsLargeArc = isLarge
                });
                figure.Segments.Add(new LineSegment()
                {
                    Point = p3
                });
                figure.Segments.Add(new ArcSegment()
                {
                    Point = p4,
                    Size = new Size(innerRadius, innerRadius),
                    SweepDirection = backwardSweep,
                    IsLargeArc = isLarge
                });
                figure.Segments.Add(new LineSegment()
                {
                    Point = p1
                });

                bar.Data = new PathGeometry() { Figures = new PathFigureCollection() { figure } };
            }
            catch (Exception)
            {
                // Any failure while building the geometry clears the bar instead of leaving a
                // stale shape.
                bar.Data = null;
            }
        }
        #endregion

        #endregion
    } // end class RadialBarPointerNG
} // end namespace ComponentArt.Silverlight.DataVisualization.Gauges
