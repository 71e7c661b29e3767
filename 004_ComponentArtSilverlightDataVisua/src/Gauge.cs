using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public abstract class Gauge : Control, IGauge, IControl, IDisposable, IThemable, IPalettizable
    {
        #region Template parts
        protected ContentCollection innerElements;

        protected Canvas canvasRoot;
        protected Canvas canvasInnerContent;
        protected FrameworkElement canvasBackground;
        protected FrameworkElement canvasFrame;
        protected FrameworkElement canvasCover;
        protected Canvas canvasElements;
        DashboardPopup popup;
        #endregion

        bool templateApplied;
        bool ensureBeforeApplyTemplateRunOnce;

        public Gauge()
        {
            this.innerElements = new ContentCollection();
            this.innerElements.CollectionChanged += new NotifyCollectionChangedEventHandler(innerElements_CollectionChanged);
            this.Loaded += new RoutedEventHandler(Gauge_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(Gauge_SizeChanged);
        }

        #region Value

        /// <summary>
        /// Gets or sets the value of the Gauge.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Gauge),
            new PropertyMetadata(0.0, OnValueChanged));

        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge s = (Gauge)o;
            s.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// This method is called when the value of the Gauge has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnValueChanged(double oldValue, double newValue) { }

        #endregion

        #region Background

        /// <summary>
        /// Gets or sets the visibility of the background.
        /// </summary>
        public Visibility BackgroundVisibility
        {
            get { return (Visibility)GetValue(BackgroundVisibilityProperty); }
            set { SetValue(BackgroundVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the BackgroundVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundVisibilityProperty =
            DependencyProperty.Register("BackgroundVisibility", typeof(Visibility), typeof(Gauge),
            new PropertyMetadata(Visibility.Visible, OnBackgroundVisibilityChanged));

        private static void OnBackgroundVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge s = (Gauge)o;
            s.OnBackgroundVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        /// <summary>
        /// This method is called when the visibility of the background has changed.
        /// </summary>
        /// <param name="oldValue">The old visibility value.</param>
        /// <param name="newValue">The new visibility value.</param>
        protected virtual void OnBackgroundVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
            if (this.canvasBackground != null)
                this.canvasBackground.Visibility = newValue;
        }

        #endregion

        #region Frame

        /// <summary>
        /// Gets or sets the visibility of the frame.
        /// </summary>
        public Visibility FrameVisibility
        {
            get { return (Visibility)GetValue(FrameVisibilityProperty); }
            set { SetValue(FrameVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the FrameVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty FrameVisibilityProperty =
            DependencyProperty.Register("FrameVisibility", typeof(Visibility), typeof(Gauge),
            new PropertyMetadata(Visibility.Visible, OnFrameVisibilityChanged));

        private static void OnFrameVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge s = (Gauge)o;
            s.OnFrameVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        /// <summary>
        /// This method is called when the visibility of the frame has changed.
        /// </summary>
        /// <param name="oldValue">The old visibility value.</param>
        /// <param name="newValue">The new visibility value.</param>
        protected virtual void OnFrameVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
            if (this.canvasFrame != null)
                this.canvasFrame.Visibility = newValue;
        }

        #endregion

        #region Cover

        /// <summary>
        /// Gets or sets the visibility of the cover.
        /// </summary>
        public Visibility CoverVisibility
        {
            get { return (Visibility)GetValue(CoverVisibilityProperty); }
            set { SetValue(CoverVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the CoverVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty CoverVisibilityProperty =
            DependencyProperty.Register("CoverVisibility", typeof(Visibility), typeof(Gauge),
            new PropertyMetadata(Visibility.Visible, OnCoverVisibilityChanged));

        private static void OnCoverVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge s = (Gauge)o;
            s.OnCoverVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        /// <summary>
        /// This method is called when the visibility of the cover has changed.
        /// </summary>
        /// <param name="oldValue">The old visibility value.</param>
        /// <param name="newValue">The new visibility value.</param>
        protected virtual void OnCoverVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
            if (this.canvasCover != null)
                this.canvasCover.Visibility = newValue;
        }

        #endregion

        #region EnablePopups

        /// <summary>
        /// Gets or sets a value that indicates whether popups are enabled.
        /// </summary>
        public bool EnablePopups
        {
            get { return (bool)GetValue(EnablePopupsProperty); }
            set { SetValue(EnablePopupsProperty, value); }
        }

        /// <summary>
        /// Identifies the EnablePopups dependency property.
        /// </summary>
        public static readonly DependencyProperty EnablePopupsProperty =
            DependencyProperty.Register("EnablePopups", typeof(bool), typeof(Gauge),
            new PropertyMetadata(false, OnEnablePopupsChanged));

        private static void OnEnablePopupsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge s = (Gauge)o;
            s.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// This method is called when the value of EnablePopups has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnEnablePopupsChanged(bool oldValue, bool newValue) { }

        #endregion

        #region EnableAnimation

        /// <summary>
        /// Gets or sets a value that indicates whether animation should be enabled.
        /// </summary>
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        /// <summary>
        /// Identifies the EnableAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty =
            DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(Gauge),
            new PropertyMetadata(true, OnEnableAnimationChanged));

        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Gauge s = (Gauge)o;
            s.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// This method is called when the value of EnableAnimation has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnEnableAnimationChanged(bool oldValue, bool newValue) { }

        #endregion

        #region GaugeContext

        /// <summary>
        /// Gets the GaugeContet associated with the gauge.
        /// </summary>
        public GaugeContext Context
        {
            // Each read creates a new GaugeContext, so two reads never return the same instance.
            get { return new GaugeContext(this); }
        }

        #endregion

        #region Sizing

        /// <summary>
        /// Gets or sets the sizing method for the given member.
        /// </summary>
        /// <param name="o">The member on which to perform the operation.</param>
        public static SizingMode GetSizingMethod(DependencyObject o)
        {
            return (SizingMode)o.GetValue(SizingMethodProperty);
        }
        public static void SetSizingMethod(DependencyObject o, SizingMode value)
        {
            o.SetValue(SizingMethodProperty, value);
        }

        /// <summary>
        /// Identifies the SizingMethod dependency property.
        /// </summary>
        public static readonly DependencyProperty SizingMethodProperty =
            DependencyProperty.RegisterAttached("SizingMethod", typeof(SizingMode), typeof(Gauge),
            new PropertyMetadata(SizingMode.Scaled));

        #endregion

        #region Top/Left

        /// <summary>
        /// Gets or sets the top position of the given member.
        /// </summary>
        /// <param name="o">The member on which to perform the operation.</param>
        public static double GetTop(DependencyObject o)
        {
            return (double)o.GetValue(TopProperty);
        }
        public static void SetTop(DependencyObject o, double value)
        {
            o.SetValue(TopProperty, value);
        }
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Gauge),
            new PropertyMetadata((double)0));

        /// <summary>
        /// Gets or sets the left position of the given member.
        /// </summary>
        /// <param name="o">The member on which to perform the operation.</param>
        public static double GetLeft(DependencyObject o)
        {
            return (double)o.GetValue(LeftProperty);
        }
        public static void SetLeft(DependencyObject o, double value)
        {
            o.SetValue(LeftProperty, value);
        }
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Gauge),
            new PropertyMetadata((double)0));

        /// <summary>
        /// Gets or sets the InnerContentMappingModeof the given member.
        /// </summary>
        /// <param name="o">The member on which to perform the operation.</param>
        public static ContentMappingMode GetInnerContentMappingMode(DependencyObject o)
        {
            return (ContentMappingMode)o.GetValue(InnerContentMappingModeProperty);
        }
        public static void SetInnerContentMappingMode(DependencyObject o, ContentMappingMode value)
        {
            o.SetValue(InnerContentMappingModeProperty, value);
        }
        public static readonly DependencyProperty InnerContentMappingModeProperty =
            DependencyProperty.RegisterAttached("InnerContentMappingMode", typeof(ContentMappingMode), typeof(Gauge),
            new PropertyMetadata(ContentMappingMode.Absolute));

        #endregion

        #region InnerElements

        /// <summary>
        /// Gets the collection of additional elements shown over the gauge.
        /// </summary>
        public ContentCollection InnerContent
        {
            get { return this.innerElements; }
        }

        #endregion

        /// <summary>
        /// Prefers an explicit Width over the laid-out width so scaling works before the first
        /// layout pass.
        /// </summary>
        internal double ControlWidth
        {
            get
            {
                if (!double.IsNaN(this.Width))
                    return this.Width;

                return this.ActualWidth;
            }
        }

        /// <summary>
        /// Prefers an explicit Height over the laid-out height so scaling works before the first
        /// layout pass.
        /// </summary>
        internal double ControlHeight
        {
            get
            {
                if (!double.IsNaN(this.Height))
                    return this.Height;

                return this.ActualHeight;
            }
        }

        internal DashboardPopup Popup
        {
            get { return this.popup; }
        }

        internal double GaugeWidth { get; set; }

        internal double GaugeHeight { get; set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes call System.Windows.FrameworkElement.ApplyTemplate(). In
        /// simplest terms, this means the method is called just before a UI element displays
        /// in an application. For more information, see remarks.
        /// 
        /// Notes for Implementers: Overriding OnApplyTemplate enables you to get named
        /// references to parts contained in the template (if any), without requiring a direct
        /// reference to those parts that are tracked by the granular change tracking layer
        /// that supports run-time updates to the template (see remarks and dependency properties
        /// that define styles). For an example and more information see Create the Template
        /// for a Custom Control (Silverlight) and the Advanced Style and Template Techniques
        /// v2 sample.
        /// 
        /// It is possible to call OnApplyTemplate multiple times, such as if the Template
        /// property of a control were reset. Typically, such a call reflects an updated
        /// template tree state, based on changes to inherited values and/or style changes,
        /// that necessitate a re-templating. In most cases, implementations of this method
        /// detach any existing event handlers and re-fetch template parts. However, constant
        /// re-templating can increase the potential for memory leaks for the earlier applied
        /// templates and for the implementing control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Theme, palette and the merged dictionary binding must be in place before the
            // template parts are read, so the resources they supply are already resolved.
            this.EnsureBeforeApplyTemplate();
            
            base.OnApplyTemplate();

            Licensing.VerifyLicense(this);

            this.canvasRoot = this.GetTemplateChild("LayoutRoot") as Canvas;
            this.canvasBackground = this.GetTemplateChild("Background") as FrameworkElement;
            this.canvasFrame = this.GetTemplateChild("Frame") as FrameworkElement;
            this.canvasCover = this.GetTemplateChild("Cover") as FrameworkElement;
            this.canvasElements = this.GetTemplateChild("Elements") as Canvas;
            this.canvasInnerContent = this.GetTemplateChild("AdditionalElements") as Canvas;

            // Without a LayoutRoot the remaining parts are not used, and templateApplied stays
            // false, so Draw, MeasureOverride and ArrangeInnerElement all stay inert.
            if (this.canvasRoot == null)
                return;

            // Elements added before the template existed were only stored in the collection; they
            // are moved onto the content canvas now. Detaching first also covers re-templating,
            // where they are still children of the old canvas.
            foreach (FrameworkElement e in this.innerElements)
            {
                Visual.DetachFromVisualTree(e);
                this.canvasInnerContent.Children.Add(e);
            }

            // A single popup is kept for the control's lifetime; on re-templating it is detached
            // from the old root before being added to the new one.
            if (this.popup == null)
                this.popup = new DashboardPopup();
            else
                Visual.DetachFromVisualTree(this.popup);

            canvasRoot.Children.Add(this.popup);

            this.templateApplied = true;
        }

        /// <summary>
        /// Runs at most once per instance, whether it is reached first from OnApplyTemplate or from
        /// Loaded, so the merged dictionary binding is not set up twice.
        /// </summary>
        private void EnsureBeforeApplyTemplate()
        {
            if (this.ensureBeforeApplyTemplateRunOnce == false)
            {
                this.ensureBeforeApplyTemplateRunOnce = true;

                this.CreateMergedDictionaryBinding();
                Theming.UpdateTheme(this);
                Palette.UpdateEffectivePalette(this);
            }
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of the Silverlight layout system. Classes
        /// can override this method to define their own Measure pass behavior.
        /// </summary>
        /// <param name="availableSize">The available size that this object can give to child objects. Infinity
        /// (System.Double.PositiveInfinity) can be specified as a value to indicate that
        /// the object will size to whatever content is available.</param>
        /// <returns>The size that this object determines it needs during layout, based on
        /// its calculations of child object allotted sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Until the template is applied and a frame exists, the default measure is used,
            // because the frame supplies the aspect ratio.
            if (this.templateApplied == false || this.canvasFrame == null)
                return base.MeasureOverride(availableSize);

            var frameSize = this.GetLayoutSize(this.canvasFrame);
            // A frame with zero height yields an aspect ratio of 0, and the gauge then measures as
            // 0 by 0 instead of dividing by zero.
            var aspectRatio = frameSize.Height == 0 ? 0 : frameSize.Width / frameSize.Height;

            if (aspectRatio == 0)
                return new Size(0,0);

            var requestedWidth = availableSize.Width;
            var requestedHeight = availableSize.Height;


            // Only an unset Width with a non-stretch alignment is derived from the frame's aspect
            // ratio; a stretched or explicit width keeps the available width. Example: Height 100
            // and a 200x100 frame (ratio 2) request a width of 200, capped at the available width.
            if (double.IsNaN(this.Width) && this.HorizontalAlignment != System.Windows.HorizontalAlignment.Stretch)
            {
                double controlHeight = !double.IsNaN(this.Height) ? this.Height : availableSize.Height;

                requestedWidth = (controlHeight * aspectRatio <= availableSize.Width)
                                   ? controlHeight * aspectRatio
                                   : availableSize.Width;

            }

            // Mirrors the width rule: an unset Height with a non-stretch alignment becomes width
            // divided by the aspect ratio, capped at the available height. Example: Width 300 and
            // ratio 2 request a height of 150.
            if (double.IsNaN(this.Height) && this.VerticalAlignment != System.Windows.VerticalAlignment.Stretch)
            {
                double controlWidth = !double.IsNaN(this.Width) ? this.Width : availableSize.Width;

                requestedHeight = (controlWidth / aspectRatio <= availableSize.Height)
                                   ? controlWidth / aspectRatio
                                   : availableSize.Height;

            }

            // If both axes are still unbounded there is nothing to size against, so the gauge asks
            // for zero; if only one axis is unbounded it falls back to the frame's own size on
            // that axis, because layout cannot accept an infinite desired size.
            if (double.IsInfinity(requestedWidth) && double.IsInfinity(requestedHeight))
            {
                requestedWidth = 0;
                requestedHeight = 0;
            }
            else
            {
                if (double.IsInfinity(requestedWidth))
                    requestedWidth = frameSize.Width;

                if (double.IsInfinity(requestedHeight))
                    requestedHeight = frameSize.Height;
            }

            return new Size(requestedWidth, requestedHeight);
        }

        protected virtual void ArrangeElement(FrameworkElement element)
        {
            Size frameSize = this.GetLayoutSize(this);

            // Scales the element uniformly so it fits inside the control; the smaller of the two
            // factors wins, keeping the element's proportions. A zero element width or height
            // makes the factor infinite.
            var scaleFactorX = (ControlWidth) / this.GetLayoutSize(element).Width;
            var scaleFactorY = (ControlHeight) / this.GetLayoutSize(element).Height;

            var scaleFactor = Math.Min(scaleFactorX, scaleFactorY);

            var scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = scaleFactor;
            scaleTransform.ScaleY = scaleFactor;
            element.RenderTransform = scaleTransform;

            // The axis with the tighter fit fills the control, and the other axis is centred by
            // half the leftover space. Example: a 100x100 element in a 200x100 control gives
            // factors 2 and 1, scale 1, Left = |100 - 200| / 2 = 50.
            if (scaleFactorX < scaleFactorY)
            {
                element.SetValue(Canvas.TopProperty,
                                 (Math.Abs(this.GetLayoutSize(element).Height * scaleFactor - frameSize.Height) /
                                  2.0));
                element.SetValue(Canvas.LeftProperty, 0.0);
            }
            else
            {
                element.SetValue(Canvas.TopProperty, 0.0);
                element.SetValue(Canvas.LeftProperty,
                                 (Math.Abs(this.GetLayoutSize(element).Width * scaleFactor - frameSize.Width) /
                                  2.0));
            }
        }

        protected virtual void ArrangeInnerElement(FrameworkElement element)
        {
            // Inner content cannot be positioned before the template supplies its canvas.
            if (!this.templateApplied)
                return;

            double top = GetTop(element);            
            double left = GetLeft(element);

            ContentMappingMode mode = GetInnerContentMappingMode(element);

            double newLeft, newTop;
            // With RelativeToGaugeSize, Top and Left are fractions of the gauge's explicit Width
            // and Height (0.5 means the middle); otherwise they are absolute offsets. The
            // element's own alignment then shifts it so that point marks its centre, top-left or
            // bottom-right.
            if (mode == ContentMappingMode.RelativeToGaugeSize)
            {
                // This uses Width and Height rather than ControlWidth and ControlHeight, so the
                // result is NaN when those are unset.
                newLeft = (left * this.Width) + this.GetHorizontalOffset(element);
                newTop = (top * this.Height) + this.GetVerticalOffset(element);
            }
            else
            {
                newLeft = left + this.GetHorizontalOffset(element);
                newTop = top + this.GetVerticalOffset(element);
            }

            element.SetValue(Canvas.TopProperty, newTop);
            element.SetValue(Canvas.LeftProperty, newLeft);
        }

        /// <summary>
        /// Returns how far to shift an element left so its alignment point sits on its Left
        /// coordinate. ActualWidth is preferred, then Width; with neither known the shift is 0.
        /// Stretch gets no shift.
        /// </summary>
        protected double GetHorizontalOffset(FrameworkElement fe)
        {
            double width = fe.ActualWidth;
            if (double.IsNaN(width) || width == 0)
                width = fe.Width;

            if (double.IsNaN(width))
                width = 0;

            if (fe.HorizontalAlignment == System.Windows.HorizontalAlignment.Center)
                return width / -2.0;

            if (fe.HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
                return 0;

            if (fe.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                return width * -1;

            return 0;
        }

        /// <summary>
        /// Vertical counterpart of GetHorizontalOffset: Center shifts up by half the height, Bottom
        /// by the full height, Top and Stretch not at all.
        /// </summary>
        protected double GetVerticalOffset(FrameworkElement fe)
        {
            double height = fe.ActualHeight;
            if (double.IsNaN(height) || height == 0)
                height = fe.Height;

            if (double.IsNaN(height))
                height = 0;

            if (fe.VerticalAlignment == System.Windows.VerticalAlignment.Center)
                return height / -2.0;

            if (fe.VerticalAlignment == System.Windows.VerticalAlignment.Top)
                return 0;

            if (fe.VerticalAlignment == System.Windows.VerticalAlignment.Bottom)
                return height * -1;

            return 0;            
        }

        /// <summary>
        /// Returns the element's size, preferring a finite explicit Width or Height, then
        /// ActualWidth or ActualHeight. DesiredSize is used only while the actual size is still 0,
        /// which happens before the first arrange pass.
        /// </summary>
        protected Size GetLayoutSize(FrameworkElement fe)
        {
            double width = 0.0, height = 0.0;

            if (double.IsNaN(fe.Width) == false && double.IsInfinity(fe.Width) == false)
                width = fe.Width;
            else
            {
                if (fe.ActualWidth == 0 && fe.DesiredSize.Width > 0)
                    width = fe.DesiredSize.Width;
                else
                    width = fe.ActualWidth;
            }

            if (double.IsNaN(fe.Height) == false && double.IsInfinity(fe.Height) == false)
                height = fe.Height;
            else
            {
                if (fe.ActualHeight == 0 && fe.DesiredSize.Height > 0)
                    height = fe.DesiredSize.Height;
                else
                    height = fe.ActualHeight;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Reapplies visibility and scaling to the background, frame and cover, then positions
        /// every inner element. Called on each size change.
        /// </summary>
        protected virtual void Draw()
        {
            if (!this.templateApplied)
                return;

            if (this.canvasBackground != null)
            {
                this.canvasBackground.Visibility = this.BackgroundVisibility;

                ArrangeElement(this.canvasBackground);
            }

            if (this.canvasFrame != null)
            {
                this.canvasFrame.Visibility = this.FrameVisibility;

                ArrangeElement(this.canvasFrame);
            }

            if (this.canvasCover != null)
            {
                this.canvasCover.Visibility = this.CoverVisibility;

                ArrangeElement(this.canvasCover);
            }

            // Every child of the content canvas is assumed to be a FrameworkElement.
            foreach (FrameworkElement element in this.canvasInnerContent.Children)
                ArrangeInnerElement(element);
        }

        void Gauge_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so the template setup runs only on the first load.
            this.Loaded -= new RoutedEventHandler(Gauge_Loaded);

            this.EnsureBeforeApplyTemplate();

            this.ApplyTemplate();
        }

        void Gauge_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Draw();
        }

        /// <summary>
        /// Keeps the content canvas in step with InnerContent and subscribes to each element's size
        /// changes so it is repositioned when its size alignment offset changes. Before the
        /// template is applied only the subscriptions change; OnApplyTemplate adds the elements
        /// later.
        /// </summary>
        void innerElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (FrameworkElement o in e.OldItems)
                {
                    o.SizeChanged -= new SizeChangedEventHandler(element_SizeChanged);
                    if (this.canvasInnerContent != null)
                        this.canvasInnerContent.Children.Remove(o);
                }

            if (e.NewItems != null)
                foreach (FrameworkElement o in e.NewItems)
                {
                    o.SizeChanged += new SizeChangedEventHandler(element_SizeChanged);
                    if (this.canvasInnerContent != null)
                        this.canvasInnerContent.Children.Add(o);
                }
        }

        void element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ArrangeInnerElement(sender as FrameworkElement);
        }

        public virtual void Dispose()
        {
        }

        #region IThemable implementation

        #region Theme

        /// <summary>
        /// Gets or sets the theme for this instance.
        /// </summary>
        public string Theme
        {
            get { return (string)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        /// <summary>
        /// Identifies the Theme dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(string), typeof(Gauge),
            new PropertyMetadata(OnThemeChanged));

        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Gauge)o;
            instance.OnThemeChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Any change of theme name re-resolves the theme through Theming.
        /// </summary>
        protected virtual void OnThemeChanged(string oldValue, string newValue)
        {
            Theming.UpdateTheme(this);
        }

        #endregion

        #region ThemeVariant

        /// <summary>
        /// Gets or sets the theme variant for this instance.
        /// </summary>
        public ThemeVariant? ThemeVariant
        {
            get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
            set { SetValue(ThemeVariantProperty, value); }
        }

        /// <summary>
        /// Identifies the ThemeVariant dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeVariantProperty =
            DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(Gauge),
            new PropertyMetadata(OnThemeVariantChanged));

        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Gauge)o;
            instance.OnThemeVariantChanged((ThemeVariant?)e.OldValue, (ThemeVariant?)e.NewValue);
        }

        protected virtual void OnThemeVariantChanged(ThemeVariant? oldValue, ThemeVariant? newValue)
        {
            Theming.UpdateTheme(this);
        }

        #endregion

        /// <summary>
        /// Bound one-way to the Count of Resources.MergedDictionaries so the control learns when
        /// theme dictionaries are added or removed.
        /// </summary>
        private object MergedDictionaryCount
        {
            get { return GetValue(MergedDictionaryCountProperty); }
            set { this.SetValue(MergedDictionaryCountProperty, value); }
        }

        private static readonly DependencyProperty MergedDictionaryCountProperty =
            DependencyProperty.Register("MergedDictionaryCount", typeof(Object), typeof(Gauge),
            new PropertyMetadata(OnMergedDictionaryCountChanged));


        private static void OnMergedDictionaryCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Gauge)o;
            instance.OnMergedDictionaryCountChanged(e.OldValue, e.NewValue);
        }

        private void OnMergedDictionaryCountChanged(Object oldValue, Object newValue)
        {
            // A null count is treated as 0; any count above 0 is reported as an explicitly applied
            // theme.
            this.OnThemeUpdated(Convert.ToInt32(newValue ?? 0) > 0);
        }

        private void CreateMergedDictionaryBinding()
        {
            var binding = new Binding("Count");
            binding.Source = this.Resources.MergedDictionaries;
            binding.Mode = BindingMode.OneWay;

            this.SetBinding(MergedDictionaryCountProperty, binding);
        }

        protected virtual void OnThemeUpdated(Boolean isExplicit) { }

        #endregion

        #region IPalettizable implementation

        #region EffectivePalette

        /// <summary>
        /// Gets or sets the effective palette for this instance.
        /// </summary>
        public Palette EffectivePalette
        {
            get { return (Palette)GetValue(EffectivePaletteProperty); }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        /// <summary>
        /// Identifies the EffectivePalette dependency property.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(Gauge),
            new PropertyMetadata(OnEffectivePaletteChanged));

        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Gauge)o;
            instance.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        protected virtual void OnEffectivePaletteChanged(Palette oldValue, Palette newValue) { }

        #endregion

        #region Palette

        /// <summary>
        /// Gets or sets the palette for this instance.
        /// </summary>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        /// <summary>
        /// Identifies the Palette dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(Palette), typeof(Gauge),
            new PropertyMetadata(OnPaletteChanged));

        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Gauge)o;
            instance.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Setting Palette recomputes EffectivePalette, which derived classes observe through
        /// OnEffectivePaletteChanged.
        /// </summary>
        protected virtual void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            Palette.UpdateEffectivePalette(this);
        }

        #endregion

        #endregion

    }
}
