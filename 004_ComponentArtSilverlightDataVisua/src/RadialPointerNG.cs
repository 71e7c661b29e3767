using System;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary> 
    /// This modified version of the Pointer class supports a new
    /// property called IsLogarithmic, which specifies how the value
    /// of the pointer will be rendered. If the value is logarithmic,
    /// then the pointer will take the logarithm of the value before
    /// rendering it.
    /// </summary>
    public class RadialPointerNG : PointerNG
    {
        /// <summary>
        /// Gets or sets the CenterPoint property at run time.
        /// Identifies the CenterPoint dependency property.
        /// This property specifies the center of the circle.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register(
            "CenterPoint",
            typeof(Point),
            typeof(RadialPointerNG),
            new PropertyMetadata(new PropertyChangedCallback(OnCenterPointChanged))
        );

        /// <summary>
        /// Gets or sets the <see cref="CenterPoint"/> property. 
        /// This property specifies the center of the circle.
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        private static void OnCenterPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only for RadialPointerNG, so the
            // sender is always that type or a subclass.
            RadialPointerNG p = (RadialPointerNG)o;
            p.OnCenterPointChanged((Point)e.OldValue, (Point)e.NewValue);
        }

        private void OnCenterPointChanged(Point oldValue, Point newValue)
        {
            // Any change of center redraws at once; Draw in subclasses returns early until their
            // template is applied, so setting this in markup is harmless.
            this.Draw();
        }

        /// <summary>
        /// Gets or sets the Radius property at run time.
        /// Identifies the Radius dependency property.
        /// This property specifies the radius of the circle.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius",
            typeof(double),
            typeof(RadialPointerNG),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnRadiusChanged))
        );

        /// <summary>
        /// Gets or sets the <see cref="Radius"/> property. 
        /// This property specifies the radius of the circle.
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        private static void OnRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialPointerNG p = (RadialPointerNG)o;
            p.OnRadiusChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnRadiusChanged(double oldValue, double newValue)
        {
            // Radius feeds AbsoluteRadius, so the whole ring geometry must be rebuilt when it
            // changes.
            this.Draw();
        }

        /// <summary>
        /// Gets or sets the StartAngle property at run time.
        /// Identifies the StartAngle dependency property.
        /// This property specifies the start angle of the ring.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle",
            typeof(double),
            typeof(RadialPointerNG),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnStartAngleChanged))
        );

        /// <summary>
        /// Gets or sets the <see cref="StartAngle"/> property. 
        /// This property specifies the start angle of the ring.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        private static void OnStartAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialPointerNG p = (RadialPointerNG)o;
            p.OnStartAngleChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnStartAngleChanged(double oldValue, double newValue)
        {
            // StartAngle is in degrees; Draw converts it to radians before use.
            this.Draw();
        }

        /// <summary>
        /// Gets or sets the RotationAngle property at run time.
        /// Identifies the RotationAngle dependency property.
        /// This property specifies the rotation angle of the ring.
        /// </summary>
        public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register(
            "RotationAngle",
            typeof(double),
            typeof(RadialPointerNG),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnRotationAngleChanged))
        );

        /// <summary>
        /// Gets or sets the <see cref="RotationAngle"/> property. 
        /// This property specifies the rotation angle of the ring.
        /// </summary>
        public double RotationAngle
        {
            get { return (double)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        private static void OnRotationAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialPointerNG p = (RadialPointerNG)o;
            p.OnRotationAngleChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnRotationAngleChanged(double oldValue, double newValue)
        {
            // RotationAngle is the full sweep in degrees that a value ratio of 1 covers; a ratio
            // of 0.5 with 270 degrees fills 135 degrees.
            this.Draw();
        }

        /// <summary>
        /// Gets or sets the SweepDirection property at run time.
        /// Identifies the SweepDirection dependency property.
        /// This property specifies the SweepDirection of the circle.
        /// </summary>
        public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register(
            "SweepDirection",
            typeof(System.Windows.Media.SweepDirection),
            typeof(RadialPointerNG),
            new PropertyMetadata(System.Windows.Media.SweepDirection.Counterclockwise, new PropertyChangedCallback(OnSweepDirectionChanged))
        );

        /// <summary>
        /// Gets or sets the <see cref="SweepDirection"/> property. 
        /// This property specifies the SweepDirection of the circle.
        /// </summary>
        public System.Windows.Media.SweepDirection SweepDirection
        {
            get { return (System.Windows.Media.SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }

        private static void OnSweepDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RadialPointerNG p = (RadialPointerNG)o;
            p.OnSweepDirectionChanged((System.Windows.Media.SweepDirection)e.OldValue,
                (System.Windows.Media.SweepDirection)e.NewValue);
        }

        private void OnSweepDirectionChanged(System.Windows.Media.SweepDirection oldValue,
            System.Windows.Media.SweepDirection newValue)
        {
            // Direction flips the sign of the rotation and both arc sweeps in Draw, so a redraw is
            // needed even though no size changes.
            this.Draw();
        }

        /// <summary>
        /// Gets the center point of the radial used for the plot
        /// area, in actual resolved pixel dimensions. If MappingMode is
        /// RelativeToBounds, then it returns the property value scaled 
        /// to the actual dimensions. If MappingMode is Absolute, then
        /// it merely returns the property value.
        /// </summary>
        public Point AbsoluteCenterPoint
        {
            get
            {
                Point p = CenterPoint;
                // Any mode other than RelativeToBounds treats CenterPoint as pixels and returns it
                // unchanged.
                if (MappingMode != PointerMappingMode.RelativeToBounds)
                {
                    return p;
                }
                // Relative coordinates scale each axis separately: (0.5, 0.5) in a 200 by 100
                // control gives (100, 50).
                return new Point(p.X * this.ActualWidth, p.Y * this.ActualHeight);
            }
        }

        /// <summary>
        /// Gets the radius of the circle. 
        /// If MappingMode is Absolute, then it is equal to the Radius value.
        /// If MappingMode is RelativeToBounds, then it is equal to the 
        /// Radius value times the minimum of the actual width and height.
        /// </summary>
        /// <value>The radius of the circle.</value>
        public double AbsoluteRadius
        {
            get
            {
                double r = Radius;
                // Any mode other than RelativeToBounds treats Radius as pixels.
                if (MappingMode != PointerMappingMode.RelativeToBounds)
                {
                    return r;
                }
                // The smaller side is used so a relative radius of 0.5 always fits the circle
                // inside the control; 200 by 100 with 0.5 gives 50.
                return r * Math.Min(ActualWidth, ActualHeight);
            }
        }
    } // end class RadialPointerNG
} // end namespace ComponentArt.Silverlight.DataVisualization.Gauges
