using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// The layout of a radial scale: where its arc starts, how far it turns and which way.
    /// </summary>
    public class RadialScaleLayout : ScaleLayout
    {
        #region Dependency Properties

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(RadialScaleLayout), new PropertyMetadata(225.0));

        public static readonly DependencyProperty RotationAngleProperty =
            DependencyProperty.Register("RotationAngle", typeof(double), typeof(RadialScaleLayout), new PropertyMetadata(270.0));

        public static readonly DependencyProperty SweepDirectionProperty =
            DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(RadialScaleLayout), new PropertyMetadata(SweepDirection.Clockwise));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the angle of the scale's minimum, in degrees clockwise from the top, as
        /// RadialGaugeType gives its start angles.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the angle, in degrees, between the scale's minimum and maximum.
        /// </summary>
        public double RotationAngle
        {
            get { return (double)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        public SweepDirection SweepDirection
        {
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }

        #endregion
    }
}
