using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Base for elements drawn in the chart area. Each owns a Grid as its Visual and keeps its
    /// visibility in its own Visibility property.
    /// </summary>
    public abstract class ChartAreaMember : FrameworkElement, IAnimationProvider
    {
        /// <summary>
        /// Visibility Property
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register(
                "Visibility",
                typeof(Visibility),
                typeof(ChartAreaMember),
                new PropertyMetadata(OnVisibilityChanged));

        /// <summary>
        /// Elements kept here get the transform passed to SetRenderTransform.
        /// </summary>
        protected Dictionary<string, FrameworkElement> visuals = new Dictionary<string, FrameworkElement>();

        /// <summary>
        /// Initializes a new instance of the ChartAreaMember class.
        /// </summary>
        internal ChartAreaMember()
        {
            this.Visual = new Grid();
            this.VisibleShadowProperty = Visible;
        }

        /// <summary>
        /// Gets the <see cref="Panel"/> that contains all elements belonging
        /// to this ChartAreaMember.
        /// </summary>
        /// <value>The visual.</value>
        public Panel Visual { get; private set; }

        /// <summary>
        /// When implemented in a derived class, creates the visual representation
        /// for the element.
        /// </summary>
        public abstract void CreateVisual(object context);

        // recreate the visual representation of the group
        internal abstract void BuildVisual();

        public virtual string Id { get; set; }

        /// <summary>
        /// Scrolls the content by amount specified in pixels.
        /// </summary>
        /// <param name="amountPixel">Pixels to scroll by.</param>
        internal virtual void Scroll(double amountPixel)
        {
        }

        /// <summary>
        /// Detaches the area member from the chart.
        /// </summary>
        internal virtual void DetachAreaMember()
        {
            // Clears this member's elements and its chart reference; Chart returns null
            // afterwards.
            Visual.Children.Clear();
            this.InternalySetChart = null;
        }

        // sets the render transform of all visuals of the object
        internal void SetRenderTransform(System.Windows.Media.Transform transform)
        {
            foreach (var fe in visuals.Values)
            {
                fe.RenderTransform = transform;
            }
        }

        internal virtual void UpdateVisual()
        {
            // Rebuilding needs the chart and its layout root.
            if (this.Chart != null && this.Chart.LayoutRoot != null)
            {
                this.BuildVisual();
            }
        }

        /// <summary>
        /// Hides the inherited Visibility and is backed by the property registered above. Its
        /// change callback keeps Visible in step.
        /// </summary>
        public System.Windows.Visibility Visibility
        {
            get { return (System.Windows.Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        private static void OnVisibilityChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ChartAreaMember instance = (ChartAreaMember)o;
            bool visible = ((System.Windows.Visibility)(e.NewValue) == System.Windows.Visibility.Visible);
            instance.OnVisibleChanged(visible);
            if (instance.Chart != null)
            {
                instance.Chart.InvalidateCoordinateRanges("Visibility of a(n) '" + instance.GetType().Name + "' changed ");
            }
        }

        internal bool Visible 
        {
            get 
            { 
                return Visibility == System.Windows.Visibility.Visible; 
            }
            set
            {
                // Acts only on an actual change. The Visibility change callback then updates the
                // Visual through OnVisibleChanged and invalidates the chart's coordinate ranges,
                // which may depend on visible members.
                if (Visibility == System.Windows.Visibility.Visible != value)
                {
                    Visibility = (value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        public virtual ChartBase Chart { get { return InternalySetChart; } }

        /// <summary>
        /// false collapses the Visual, so it takes no layout space.
        /// </summary>
        public virtual void OnVisibleChanged(bool visible)
        {
            Visual.Visibility = (visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        internal virtual bool VisibleShadowProperty { get; set; }

        internal ChartBase InternalySetChart { get; set; }

        /// <summary>
        /// Gets the animator used for this member.
        /// </summary>
        /// <value>The animator.</value>
        public virtual Animator ActualAnimator
        {
            get { return this.Animator; }
        }

        /// <summary>
        /// Gets or sets the animator for this member.
        /// </summary>
        /// <value>The animator.</value>
        public virtual Animator Animator { get; set; }

        public virtual bool EnableAnimation { get; set; }

        public virtual void Animate(TimeSpan duration)
        {
        }
    }
}
