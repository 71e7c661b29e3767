using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Marker placed on a RadialScale as its needle: the "MarkerPointer" canvas lies along the
    /// radius at the value's angle, from the scale's centre out to Size times the scale's radius.
    /// </summary>
    public class RadialMarkerPointer : MarkerPointer
    {
        bool templateApplied;

        public RadialMarkerPointer()
        {
            DefaultStyleKey = typeof(MarkerPointer);
        }

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            templateApplied = true;
            Draw();
        }

        internal override void Draw()
        {
            // Skipped until the template exists and the pointer belongs to a scale, since the
            // angle and the centre come from the scale.
            if (!templateApplied || ScaleContext == null)
                return;

            base.Draw();

            RadialScale scale = ScaleContext.Scale as RadialScale;
            double angle = scale.CalculateAngle(BoundedValue);
            Point center = scale.CalculatedCenterPoint;

            double height = canvasPointer.Height;
            double width = canvasPointer.Width;

            // The marker's left middle sits on the centre, so stretching and turning it about that
            // point keeps the needle's root on the centre.
            this.SetValue(Canvas.LeftProperty, center.X);
            this.SetValue(Canvas.TopProperty, center.Y - height / 2.0);

            TransformGroup tg = new TransformGroup();
            tg.Children.Add(new ScaleTransform()
            {
                ScaleX = scale.CalculatedSize * Size / width,
                CenterY = height / 2.0
            });
            // Scale angles are counter-clockwise radians with y up; RotateTransform takes
            // clockwise degrees.
            tg.Children.Add(new RotateTransform()
            {
                Angle = -1 * angle * 180 / Math.PI,
                CenterY = height / 2.0
            });
            this.RenderTransform = tg;
        }
        #endregion
    }
}
