using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// A gauge whose scales run round a centre: a full circle, or the half or quarter circle its
    /// type names.
    /// </summary>
    public class RadialGauge : ScaledGauge
    {
        bool templateApplied;

        public static readonly DependencyProperty RadialGaugeTypeProperty =
            DependencyProperty.Register("RadialGaugeType", typeof(RadialGaugeType), typeof(RadialGauge), new PropertyMetadata(RadialGaugeType.Circular, OnRadialGaugeTypeChanged));

        public RadialGauge()
        {
        }

        /// <summary>
        /// Gets or sets the part of a circle the gauge takes.
        /// </summary>
        public RadialGaugeType RadialGaugeType
        {
            get { return (RadialGaugeType)GetValue(RadialGaugeTypeProperty); }
            set { SetValue(RadialGaugeTypeProperty, value); }
        }

        static void OnRadialGaugeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadialGauge gauge = (RadialGauge)d;
            gauge.SetStyle((RadialGaugeType)e.NewValue);
            gauge.Draw();
        }

        /// <summary>
        /// Reapplies the type's style once the theme dictionary is merged, as LinearGauge does for
        /// its orientation.
        /// </summary>
        protected override void OnThemeUpdated(bool isExplicit)
        {
            base.OnThemeUpdated(isExplicit);
            SetStyle(this.RadialGaugeType);
        }

        /// <summary>
        /// Looks up "RadialGauge" followed by the type's name (as "RadialGaugeCircular") in the
        /// control's resources, where the theme dictionary is merged; if the key is missing or not
        /// a Style, the current style stays.
        /// </summary>
        void SetStyle(RadialGaugeType type)
        {
            string styleKey = string.Format("RadialGauge{0}", type);
            if (Resources.Contains(styleKey))
            {
                Style style = Resources[styleKey] as Style;
                if (style != null)
                    Style = style;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (Scale scale in this.Scales)
            {
                if (scale is RadialScale && scale.ScaleLayout == null)
                    scale.ScaleLayout = this.ScaleLayout;
            }
            templateApplied = true;
            Draw();
        }

        protected override void OnScaleLayoutChanged(ScaleLayout oldValue, ScaleLayout newValue)
        {
            base.OnScaleLayoutChanged(oldValue, newValue);
            // Scales that follow the gauge take its new layout; a layout set on a scale is kept.
            foreach (Scale item in Scales)
            {
                if (item is RadialScale && (item.ScaleLayout == null || item.ScaleLayout == oldValue))
                    item.ScaleLayout = newValue;
            }
        }

        protected override void Draw()
        {
            if (!templateApplied)
                return;
            base.Draw();
        }

        protected override void CreateDefaultScale()
        {
            this.scales.Add(new RadialScale());
        }
    }
}
