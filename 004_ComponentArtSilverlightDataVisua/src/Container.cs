/*
 * An abstract templated control that, after its template is applied, holds the template's Canvas
 * named "LayoutRoot" and hands it to subclasses through a read-only property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    public abstract class Container : Control
    {
        #region Fields

        // User interface elements
        private Canvas layoutRoot;
        #endregion Fields

        #region Constructors

        public Container()
        {
            // Every subclass shares the Container default style key unless it sets its own after
            // this base constructor runs.
            DefaultStyleKey = typeof(Container);
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Null before OnApplyTemplate runs, and also when the template has no Canvas named
        /// LayoutRoot, since the as cast then yields null.
        /// </summary>
        protected Canvas LayoutRoot
        {
            get
            {
                return this.layoutRoot;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Called when an internal process or application calls the ApplyTemplate() method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Apply the template first
            base.OnApplyTemplate();
            this.layoutRoot = GetTemplateChild("LayoutRoot") as Canvas;
        }

        #endregion Methods
    }
}
