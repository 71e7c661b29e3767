using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Bar-shaped pointer whose template must provide a Canvas named LayoutRoot.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    public abstract class BarPointer : Pointer
    {
        #region Fields

        // User interface elements
        protected Canvas layoutRoot;

        #endregion Fields

        #region Constructors

        public BarPointer()
        {
        }
        #endregion Constructors

        #region Public Properties

        #region Non-animatable Dependency Properties

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(double),
            typeof(BarPointer),
            new PropertyMetadata(OnOffsetChanged));



        
        /// <summary>
        /// Gets or sets the offset of the bar pointer (can be used as a type of target indicator).
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion Non-animatable Dependency Properties

        #endregion Public Properties

        #region Animatable Dependency Properties

        /// <summary>
        /// OffsetProperty property changed handler.
        /// </summary>
        /// <param name="o">Pointer that changed its Offset.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BarPointer source = (BarPointer)o;
            source.OnOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// OffsetProperty property changed handler.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private void OnOffsetChanged(double oldValue, double newValue)
        {
            // Only redraws. The base Draw does not read Offset, so a subclass's Draw is what makes
            // it visible.
            Draw();
        }

        #endregion Animatable Dependency Properties

        #region Methods

        /// <summary>
        /// Called when an internal process or application calls the ApplyTemplate() method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Apply the template first
            base.OnApplyTemplate();
            // Looked up after base.OnApplyTemplate. It is null when the template has no Canvas
            // named LayoutRoot, so drawing code must allow for null.
            layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;
        }

        #endregion Methods
    }
}
