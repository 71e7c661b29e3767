/*
 * Lays out a gauge whose scales run in a straight line, either horizontally or vertically. The
 * Orientation value picks a named Style from the control's own resources, and that style is chosen
 * again after every theme update. Applying the template gives the gauge's ScaleLayout to linear
 * scales that lack one, then opens the drawing gate that Draw checks. Later layout changes pass on
 * to the scales that still follow the gauge.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public class LinearGauge : ScaledGauge
    {
        /// <summary>
        /// Set once OnApplyTemplate has finished. It both freezes Orientation and lets Draw
        /// proceed, so any draw requested during the base template setup is dropped.
        /// </summary>
        bool templateApplied;

        #region Constructor
        public LinearGauge()            
        {
        }
        #endregion Constructor

        #region Properties

        #region Orientation

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set
            {
                // Once the template is applied, assignments through this setter are ignored, so
                // the orientation, and with it the chosen style, stays fixed from then on.
                if (templateApplied)
                    return;

                SetValue(OrientationProperty, value);
            }
        }

        public static DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LinearGauge), new PropertyMetadata((Orientation.Horizontal), OnOrientationChanged));

        static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearGauge c = d as LinearGauge;

            // Each orientation change swaps the style; e.g. setting Vertical looks up the key
            // "LinearGaugeVertical".
            c.SetStyle((Orientation)e.NewValue);
        }
        #endregion Orientation

        #endregion Properties

        #region Methods

        #region StyleManagement

        protected override void OnThemeUpdated(bool isExplicit)
        {
            base.OnThemeUpdated(isExplicit);

            // Runs after the base has handled the theme, so the orientation-specific style is
            // chosen again after every theme update.
            SetStyle(this.Orientation);
        }

        /// <summary>
        /// Builds the key from the enum name, giving "LinearGaugeHorizontal" or
        /// "LinearGaugeVertical", and searches only this control's Resources. A missing key, or a
        /// value that is not a Style, leaves the current Style as it is.
        /// </summary>
        void SetStyle(Orientation orientation)
        {
            string styleKey = string.Format("LinearGauge{0}", orientation.ToString());

            if (Resources.Contains(styleKey))
            {
                Style s = Resources[styleKey] as Style;
                if (s != null)
                    Style = s;
            }
        }
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (Scale scale in this.Scales)
            {
                // Only linear scales with no layout of their own inherit the gauge's layout; a
                // scale given its own layout keeps it.
                if (scale is LinearScale)
                {
                    if (scale.ScaleLayout == null)
                        scale.ScaleLayout = this.ScaleLayout;
                }
            }

            // Set after base setup and the layout hand-off, so the first real draw sees every
            // linear scale with a layout.
            templateApplied = true;
            Draw();
        }

        /// <summary>
        /// Invoked when the scale layout changes.
        /// </summary>
        /// <param name="oldValue">Old scale layout.</param>
        /// <param name="newValue">New scale layout.</param>
        protected override void OnScaleLayoutChanged(ScaleLayout oldValue, ScaleLayout newValue)
        {
            base.OnScaleLayoutChanged(oldValue, newValue);

            foreach (LinearScale item in Scales)
            {
                // A scale follows the gauge when it has no layout or still holds the gauge's
                // previous one; e.g. scales A (null), B (old gauge layout) and C (own layout) end
                // up with new, new and unchanged layouts.
                if (item.ScaleLayout == null || item.ScaleLayout == oldValue)
                    item.ScaleLayout = newValue;
            }
        }

        /// <summary>
        /// Explicitly sized elements are set to the control's size and get no transform. Any other
        /// element is stretched by separate X and Y factors to fill the control and is placed at
        /// the canvas origin; e.g. ControlWidth 300 and ControlHeight 100 with a 150 by 100 layout
        /// size give ScaleX 2 and ScaleY 1.
        /// </summary>
        protected override void ArrangeElement(FrameworkElement element)
        {
            SizingMode sizing = Gauge.GetSizingMethod(element);
            if (sizing == SizingMode.Explicit)
                {
                    element.Width = ControlWidth;
                    element.Height = ControlHeight;
                    return;
                }            
                        
            Size gaugeSize = this.GetLayoutSize(this);

            Size elementSize = this.GetLayoutSize(element);
            
            double scaleX = (double)ControlWidth / elementSize.Width;
            double scaleY = (double)ControlHeight / elementSize.Height;

            TransformGroup elementRotation = new TransformGroup();

            double fitScale = Math.Min(scaleX, scaleY);
            ScaleTransform scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = scaleX;
            scaleTransform.ScaleY = scaleY;
            elementRotation.Children.Add(scaleTransform);
            // The new group replaces whatever RenderTransform the element had before.
            element.RenderTransform = elementRotation;
                            

            if (scaleX < scaleY)
            {
                element.SetValue(Canvas.TopProperty, 0.00);
                element.SetValue(Canvas.LeftProperty, 0.00);
            }
            else
            {
                double horizontalCorrection = Math.Abs(
                    (element.ActualWidth * fitScale) - gaugeSize.Width) / 2.0;
                element.SetValue(Canvas.TopProperty, 0.00);
                element.SetValue(Canvas.LeftProperty, 0.00);
            }
        }
                
        protected override void Draw()
        {
            // Drawing waits for this class's own template flag, which is set only at the end of
            // OnApplyTemplate, on top of the base class's own check.
            if (!templateApplied)
                return;

            base.Draw();
        }
        private Point NormalizePoint(Point p)
        {
            return new Point(
                (p.X * -1.0 + 1) / 2.0,
                (p.Y * -1.0 + 1) / 2.0);
        }

        /// <summary>
        /// Called from the ScaledGauge constructor before any scales from markup arrive, so a
        /// LinearGauge starts with one LinearScale that the first markup scale then replaces.
        /// </summary>
        protected override void CreateDefaultScale()
        {
            this.scales.Add(new LinearScale());
        }

        #endregion Methods
    }
}
