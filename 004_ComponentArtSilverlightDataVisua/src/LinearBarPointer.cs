using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a linear gauge pointer that is represented by a bar.
    /// </summary>
    public class LinearBarPointer : BarPointer
    {
        /// <summary>
        /// Indicates whether the template has been applied.
        /// </summary>
        private bool templateApplied;

        /// <summary>
        /// Represents the component that visually represents the bar.
        /// </summary>
        private Rectangle bar;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearBarPointer"/> class.
        /// </summary>
        public LinearBarPointer()
            : base()
        {
            this.DefaultStyleKey = typeof(LinearBarPointer);
        }

        #region Template Methods

        /// <summary>
        /// Builds visual tree for the 
        /// <see cref="T:ComponentArt.Silverlight.DataVisualization.Gauges.LinearBarPointer"/> 
        /// control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // create pointer
            this.bar = new Rectangle();
            Binding b = new Binding("Foreground");
            b.Source = this;
            b.Mode = BindingMode.OneWay;
            this.bar.SetBinding(Rectangle.FillProperty, b);
            this.layoutRoot.Children.Add(this.bar);

            this.templateApplied = true;
            this.Draw();
        }
        #endregion

        #region Rendering Methods

        /// <summary>
        /// Relocates the bar based off the new changes.
        /// </summary>
        internal override void Draw()
        {
            // Without a scale context there is no scale to measure the bar against.
            if (!this.templateApplied || this.ScaleContext == null) { return; }

            base.Draw();

            // see how far along the value ranges we are
            LinearScale s = this.ScaleContext.Scale as LinearScale;
            // The bar spans from the scale minimum to the bounded value, so its length is the
            // distance between their two points.
            Point min = s.CalculatePoint(s.Minimum);
            Point value = s.CalculatePoint(this.BoundedValue);

            // update height, width, and position based off change
            if ((this.ScaleContext.Gauge as LinearGauge).Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                // Math.Abs and Math.Min keep the width and height positive and the top-left corner
                // correct whichever way the scale runs.
                this.bar.Height = Math.Abs(min.Y - value.Y);
                this.bar.Width = this.Size;
                this.bar.SetValue(Canvas.TopProperty, Math.Min(min.Y, value.Y));
                // The bar is centered across the scale line by offsetting half its thickness.
                this.bar.SetValue(Canvas.LeftProperty, min.X - this.bar.Width / 2);
            }
            else
            {
                this.bar.Height = this.Size;
                this.bar.Width = Math.Abs(min.X - value.X);
                this.bar.SetValue(Canvas.TopProperty, min.Y - this.bar.Height / 2);
                this.bar.SetValue(Canvas.LeftProperty, Math.Min(min.X, value.X));
            }

            // draw
            this.Width = (double)this.bar.GetValue(Canvas.LeftProperty) + this.bar.Width;
            // The control is sized to reach the bar's far corner and pinned to the origin, so the
            // bar's canvas offsets are its real placement.
            this.Height = (double)this.bar.GetValue(Canvas.TopProperty) + this.bar.Height;
            this.SetValue(Canvas.LeftProperty, 0d);
            this.SetValue(Canvas.TopProperty, 0d);
        }
        #endregion
    }
}
