/*
 * Maps values onto pixel points along a straight horizontal or vertical line for a linear gauge.
 * CalculateLocalGeometry sizes the line from the gauge's width or height times Size and centres it
 * at the CenterPoint fractions of the control. CalculatePoint places a value on that line, and
 * both CalculatePointRange overloads build arrays from it. Orientation comes from the scale's own
 * property once that property has changed, and from its LinearScaleLayout until then. Drawing
 * waits for the template, and the defaults it creates are a LinearRange and a LinearMarkerPointer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class LinearScale : Scale
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation",
                typeof(System.Windows.Controls.Orientation),
                typeof(LinearScale),
                new PropertyMetadata(OnOrientationChanged));

        #endregion


        #region Private Field Declarations

        /// <summary>
        /// Set by the change callback; until then the getter defers to the layout. The callback
        /// only runs on a real change, so assigning the default value Horizontal first leaves the
        /// layout in charge.
        /// </summary>
        private bool orientationPropertySet;
        private bool templateApplied;

        #endregion


        #region Constructors

        public LinearScale()
        {
            DefaultStyleKey = typeof(LinearScale);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the orientation of the linear scale
        /// </summary>
        public System.Windows.Controls.Orientation Orientation
        {
            get
            {
                if (!orientationPropertySet && ScaleLayout != null)
                {
                    return (ScaleLayout as LinearScaleLayout).Orientation;
                }
                return (System.Windows.Controls.Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        #endregion


        #region Dependency Property Callbacks

        private static void OnOrientationChanged(DependencyObject o,
                                                 DependencyPropertyChangedEventArgs e)
        {
            LinearScale scale = (LinearScale)o;
            scale.OnOrientationChanged((System.Windows.Controls.Orientation)e.OldValue, (System.Windows.Controls.Orientation)e.NewValue);
        }

        private void OnOrientationChanged(System.Windows.Controls.Orientation oldValue, 
                                          System.Windows.Controls.Orientation newValue)
        {
            // From now on the property value wins over the layout's orientation, and the scale
            // redraws to match.
            orientationPropertySet = true;
            Draw();
        }
        #endregion


        #region Methods

        protected override void CreateDefaultRange()
        {
            Ranges.Add(new LinearRange());
        }

        protected override void CreateDefaultPointer()
        {
            Pointers.Add(new LinearMarkerPointer());
        }

        protected override void CalculateLocalGeometry()
        {
            var gauge = GaugeContext.Gauge;
            // Length follows the axis: a horizontal scale with ControlWidth 300 and Size 0.8 is
            // 240 pixels long.
            if (this.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                this.calculatedSize = gauge.ControlWidth * this.Size;
            }
            else
            {
                this.calculatedSize = gauge.ControlHeight * this.Size;
            }
            // CenterPoint holds fractions of the control, so (0.5, 0.5) on a 300 by 200 control is
            // (150, 100).
            this.calculatedCenterPoint = new Point()
            {
                X = gauge.ControlWidth * this.CenterPoint.X,
                Y = gauge.ControlHeight * this.CenterPoint.Y
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            templateApplied = true;
            Draw();
        }

        internal override void Draw()
        {
            if (templateApplied)
            {
                base.Draw();
            }
        }

        internal System.Windows.Point CalculatePoint(double value)
        {
            // With an empty value span every value maps to the centre, and no ratio is computed.
            if (Maximum == Minimum)
            {
                return calculatedCenterPoint;
            }
            double ratio = CalculateValueRatio(value);
            // Inverts the ratio for a reversed horizontal scale and for an unreversed vertical
            // one; screen Y grows downward, so vertical scales flip by default.
            if ((Orientation == System.Windows.Controls.Orientation.Horizontal && ReverseDirection)
                  || (Orientation == System.Windows.Controls.Orientation.Vertical && !ReverseDirection))
            {
                ratio = 1.0 - ratio;
            }

            // The ratio spans the length centred on the centre point: length 240 and centre X 150
            // put ratio 0 at 30, ratio 0.25 at 90 and ratio 1 at 270, while the other coordinate
            // stays at the centre.
            double sizeOver2 = calculatedSize / 2.0;
            bool horizontal = Orientation == System.Windows.Controls.Orientation.Horizontal;
            return new System.Windows.Point()
            {
                X = calculatedCenterPoint.X + (horizontal ? calculatedSize * ratio - sizeOver2 : 0.0),
                Y = calculatedCenterPoint.Y + (horizontal ? 0.0 : calculatedSize * ratio - sizeOver2)
            };
        }

        internal System.Windows.Point[] CalculatePointRange(double[] values)
        {
            System.Windows.Point[] points = new System.Windows.Point[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                points[i] = CalculatePoint(values[i]);
            }
            return points;
        }

        internal System.Windows.Point[] CalculatePointRange(double minValue,
                                                             double maxValue,
                                                             int numPoints)
        {
            // A zero count returns an empty array without computing any point.
            if (numPoints == 0)
            {
                return new System.Windows.Point[0];
            }
            System.Windows.Point startPoint = CalculatePoint(minValue);
            System.Windows.Point endPoint = CalculatePoint(maxValue);
            // Points are linearly interpolated between the two end points: five points from X 30
            // to X 270 step by 60, giving 30, 90, 150, 210 and 270. A single point gets a zero
            // step and sits at minValue.
            double add_x = (numPoints <= 1) ? 0.0 : (endPoint.X - startPoint.X) / (double)(numPoints - 1);
            double add_y = (numPoints <= 1) ? 0.0 : (endPoint.Y - startPoint.Y) / (double)(numPoints - 1);
            System.Windows.Point[] points = new System.Windows.Point[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                points[i] = new System.Windows.Point()
                {
                    X = startPoint.X + add_x * (double)i,
                    Y = startPoint.Y + add_y * (double)i
                };
            }
            return points;
        }

        #endregion
    }
}
