/*
 * Shows a tooltip-style popup for a chart or grid, with templated Index and Value content. Show
 * converts a target element, point or mouse event into a point in this control's coordinates. It
 * then opens the template's Popup and uses storyboards to place it by AlignmentX and AlignmentY
 * and fade its grid in. Hide fades the grid out and arms a one-shot timer that later calls HideNow
 * to close the popup and collapse the control. Shared state links these paths: the last point, the
 * measured content size, and the mouse-over flags. Together they defer a show until the content
 * has a size, and can defer a hide until the mouse leaves.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Displays a chart or grid tooltip.
    /// </summary>
    public class DashboardPopup : Control , IControl , IDisposable , IThemable
    {
        #region Construction and Initialization

        /// <summary>
        /// Theming runs once, on the first Loaded event, instead of in the constructor.
        /// </summary>
        public DashboardPopup()
        {
            this.DefaultStyleKey = typeof(DashboardPopup);
            Loaded += new RoutedEventHandler(DashboardPopup_Loaded);
        }

        void DashboardPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so later Loaded events, for example after re-parenting, do not
            // theme the control again.
            Loaded -= new RoutedEventHandler(DashboardPopup_Loaded);
            Theming.UpdateTheme(this);
        }

        #endregion

        #region Dependency Properties

        #region Dependency Property Declarations

        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            "Index",
            typeof(object),
            typeof(DashboardPopup),
            null
            );

        public static readonly DependencyProperty IndexTemplateProperty = DependencyProperty.Register(
            "IndexTemplate",
            typeof(DataTemplate),
            typeof(DashboardPopup),
            null
            );

        /// <summary>
        /// Shifts the final popup position: Left and Top move it left and up, while Right and
        /// Bottom move it right and down. See AnimateTo.
        /// </summary>
        public static readonly DependencyProperty PointerMarginProperty = DependencyProperty.Register(
            "PointerMargin",
            typeof(Thickness),
            typeof(DashboardPopup),
            new PropertyMetadata(new Thickness(0))
            );

        public static readonly DependencyProperty PointerVisibilityProperty = DependencyProperty.Register(
            "PointerVisibility",
            typeof(Visibility),
            typeof(DashboardPopup),
            new PropertyMetadata(Visibility.Visible)
            );

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(object),
            typeof(DashboardPopup),
            null
            );

        public static readonly DependencyProperty ValueTemplateProperty = DependencyProperty.Register(
            "ValueTemplate",
            typeof(DataTemplate),
            typeof(DashboardPopup),
            null
            );

        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
            "Theme",
            typeof(string),
            typeof(DashboardPopup),
            new PropertyMetadata(OnThemePropertyChanged)
            );

        public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register(
            "ThemeVariant",
            typeof(ThemeVariant?),
            typeof(DashboardPopup),
            new PropertyMetadata(OnThemeVariantPropertyChanged)
            );

        #endregion

        #region Property wrappers

        public AlignmentX AlignmentX
        {
            get { return this._alignmentX; }
            set { this._alignmentX = value; }
        }

        public AlignmentY AlignmentY
        {
            get { return this._alignmentY; }
            set { this._alignmentY = value; }
        }

        /// <summary>
        /// When true, a hide whose timer fires while the pointer is over the popup grid waits until
        /// MouseLeave.
        /// </summary>
        public bool DeferHideUntilMouseLeave { get; set; }

        /// <summary>
        /// Milliseconds. The hide timer fires after HideDelay plus HideDuration.
        /// </summary>
        public int HideDelay
        {
            get { return this._hideDelay; }
            set { this._hideDelay = value; }
        }

        public int HideDuration
        {
            get { return this._hideDuration; }
            set { this._hideDuration = value; }
        }

        /// <summary>
        /// Milliseconds. ShowDelay is applied only when the popup is fading in from zero opacity,
        /// not when it moves while already visible.
        /// </summary>
        public int ShowDelay
        {
            get { return this._showDelay; }
            set { this._showDelay = value; }
        }
        public int ShowDuration
        {
            get { return this._showDuration; }
            set { this._showDuration = value; }
        }

        /// <summary>
        /// When false, OnApplyTemplate strips backgrounds and effects and replaces the grid's
        /// children with a bare ContentControl that holds Value.
        /// </summary>
        public bool ShowChrome
        {
            get { return this._showChrome; }
            set { this._showChrome = value; }
        }

        public string TargetElementName { get; set; }


        public object Index
        {
            get { return base.GetValue(IndexProperty); }
            set { base.SetValue(IndexProperty, value); }
        }

        public DataTemplate IndexTemplate
        {
            get { return (DataTemplate)base.GetValue(IndexTemplateProperty); }
            set { base.SetValue(IndexTemplateProperty, value); }
        }

        public Thickness PointerMargin
        {
            get { return (Thickness)base.GetValue(PointerMarginProperty); }
            set { base.SetValue(PointerMarginProperty, value); }
        }

        public Visibility PointerVisibility
        {
            get { return (Visibility)base.GetValue(PointerVisibilityProperty); }
            set { base.SetValue(PointerVisibilityProperty, value); }
        }

        public object Value
        {
            get { return base.GetValue(ValueProperty); }
            set { base.SetValue(ValueProperty, value); }
        }

        public DataTemplate ValueTemplate
        {
            get { return (DataTemplate)base.GetValue(ValueTemplateProperty); }
            set { base.SetValue(ValueTemplateProperty, value); }
        }
        #endregion

        #endregion
        #region Fields

        /// <summary>
        /// The template part named "Popup". It is opened, closed and repositioned by Show, Hide and
        /// AnimateTo.
        /// </summary>
        Popup _containerPopup;

        /// <summary>
        /// The template part named "PopupGrid". Its Opacity is the fade target, and its size and
        /// mouse events feed the positioning and deferred-hide logic.
        /// </summary>
        Grid _containerGrid;

        /// <summary>
        /// Stays empty until the grid reports a non-empty size. Until then, Show records the point
        /// and waits for SizeChanged.
        /// </summary>
        Size _contentSize = Size.Empty;
        AlignmentX _alignmentX = AlignmentX.Center;
        AlignmentY _alignmentY;
        int _hideDelay = 500;
        int _hideDuration = 300;
        int _showDelay = 400;
        int _showDuration = 300;
        bool _showChrome = true;
        Thickness? _originalPointerMargin;

        #endregion

        #region Methods

        #region Base Class Overrides

        /// <summary>
        /// Tells Show whether OnApplyTemplate has already run, so Show can force ApplyTemplate the
        /// first time.
        /// </summary>
        bool bTemplateApplied;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            // On re-templating, this closes the old popup and detaches Value and Index from the
            // old grid, so the same elements can be hosted by the new template.
            if (this._containerPopup != null)
            {
                this._containerPopup.IsOpen = false;
            }
            if (this._containerGrid != null)
            {
                this._containerGrid.Children.Clear();
                this._containerGrid.SizeChanged -= _containerGrid_SizeChanged;
                Utils.Visual.DetachFromVisualTree(Value as FrameworkElement);
                Utils.Visual.DetachFromVisualTree(Index as FrameworkElement);
            }
            this._containerPopup = base.GetTemplateChild("Popup") as Popup;
            this._containerGrid = base.GetTemplateChild("PopupGrid") as Grid;

            // Both parts are required. Every later method dereferences them.
            if (this._containerPopup == null || this._containerGrid == null)
            {
                throw new Exception("Missing core template elements!");
            }

            this._containerGrid.SizeChanged += _containerGrid_SizeChanged;

            this._containerGrid.MouseEnter += new MouseEventHandler(_containerGrid_MouseEnter);
            this._containerGrid.MouseLeave += new MouseEventHandler(_containerGrid_MouseLeave);



            bTemplateApplied = true;


            // Value is detached from any parent before it is added to the new ContentControl,
            // because an element can have only one visual parent.
            if (!this.ShowChrome)
            {
                this._containerGrid.Background = null;
                this._containerGrid.Effect = null;
                this.Effect = null;
                this.Background = null;

                Utils.Visual.DetachFromVisualTree(Value as FrameworkElement);
                this._containerGrid.Children.Clear();
                this._containerGrid.Children.Add(new ContentControl() { Content = this.Value, ContentTemplate = this.ValueTemplate });
            }

            // Only one pointer is shown for each alignment. For example, Center/Bottom shows
            // TopPointer, and Left shows RightPointer whatever AlignmentY is. Right shows
            // LeftPointer. Center/Center shows none.
            this.SetPointerVisibility("TopPointer", this.AlignmentX == AlignmentX.Center && this.AlignmentY == AlignmentY.Bottom);
            this.SetPointerVisibility("BottomPointer", this.AlignmentX == AlignmentX.Center && this.AlignmentY == AlignmentY.Top);
            this.SetPointerVisibility("RightPointer", this.AlignmentX == AlignmentX.Left);
            this.SetPointerVisibility("LeftPointer", this.AlignmentX == AlignmentX.Right);

            if (this._containerGrid != null)
            {
                // Starts transparent, so the first Show fades in rather than moving from an old
                // position.
                this._containerGrid.Opacity = 0;
            }

            if (this._containerPopup != null)
            {
                // The popup ignores hit testing, and it opens only if the control is currently
                // Visible.
                this._containerPopup.IsHitTestVisible = false;
                this._containerPopup.IsOpen = this.Visibility == Visibility.Visible;
            }
        }

        #endregion Base Class Overrides

        /// <summary>
        /// Completes a hide that HideCallback postponed because the pointer was over the grid.
        /// </summary>
        void _containerGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this._isMouseOver = false;
            if (this._hideOnMouseLeave)
            {
                this._hideOnMouseLeave = false;
                this.Hide();
            }
        }

        void _containerGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this._isMouseOver = true;
        }

        bool _showLastPointOnSizeChanged;

        /// <summary>
        /// The first non-empty size is cached. If Show was waiting for that size, it is retried at
        /// the last requested point.
        /// </summary>
        void _containerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.NewSize.IsEmpty)
            {
                this._contentSize = e.NewSize;

                if (this._showLastPointOnSizeChanged && this._lastPoint.HasValue)
                {
                    this._showLastPointOnSizeChanged = false;
                    this.Show(this._lastPoint.Value);
                }
            }
        }

        /// <summary>
        /// Builds one storyboard that fades the grid to the given opacity after the delay. Only
        /// when showing, it also positions the popup. Opacity 1.0 means show; any other value fades
        /// to 0.
        /// </summary>
        void AnimateTo(Point p, double opacity, int duration, int delay)
        {
            bool show = opacity == 1.0;
            TimeSpan ts = TimeSpan.FromMilliseconds(duration);
            TimeSpan tsDelay = TimeSpan.FromMilliseconds(delay);


            Storyboard anim = new Storyboard();
            anim.Duration = tsDelay + ts;


            if (show)
            {
                // Example: AlignmentX Center, content width 120, p.X 300 gives 300 - 60 = 240. A
                // PointerMargin.Left of 5 then gives 235.
                Point popupOffset = new Point();
                // NOTE: We round the _contentSize due to some instability when using many items/charts w/ tooltips. 
                if (this.AlignmentX == AlignmentX.Left)
                {
                    popupOffset.X = Math.Round( p.X - this._contentSize.Width );
                }
                else if (this.AlignmentX == AlignmentX.Right)
                {
                    popupOffset.X = Math.Round( p.X );
                }
                else
                {
                    popupOffset.X = Math.Round( p.X - this._contentSize.Width / 2.0 );
                }

                if (this.AlignmentY == AlignmentY.Top)
                {
                    popupOffset.Y = Math.Round( p.Y - this._contentSize.Height );
                }
                else if (this.AlignmentY == AlignmentY.Bottom)
                {
                    popupOffset.Y = Math.Round( p.Y );
                }
                else
                {
                    popupOffset.Y = Math.Round( p.Y - this._contentSize.Height / 2.0 );
                }
                popupOffset.X = popupOffset.X - this.PointerMargin.Left + this.PointerMargin.Right;
                popupOffset.Y = popupOffset.Y - this.PointerMargin.Top + this.PointerMargin.Bottom;

                // If the grid is already partly visible, the popup glides from its current offset
                // to the new one. Otherwise it jumps there directly, and only the fade is
                // animated.
                bool animatePosition = (this._containerGrid.Opacity > 0);

                
                if (animatePosition)
                {
                    Point ptCurrent = new Point(this._containerPopup.HorizontalOffset, this._containerPopup.VerticalOffset);
                    var daXHorzOffset = new DoubleAnimation 
                    { 
                        From = ptCurrent.X,
                        To = popupOffset.X, 
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
                        Duration = ts,
                        BeginTime = tsDelay
                    };
                    Storyboard.SetTarget(daXHorzOffset, this._containerPopup);
                    Storyboard.SetTargetProperty(daXHorzOffset, new PropertyPath(Popup.HorizontalOffsetProperty));
                    anim.Children.Add(daXHorzOffset);

                    var daYVertOffset = new DoubleAnimation 
                    {
                        From = ptCurrent.Y,
                        To = popupOffset.Y, 
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut },
                        Duration = ts,
                        BeginTime = tsDelay
                    };
                    Storyboard.SetTarget(daYVertOffset, this._containerPopup);
                    Storyboard.SetTargetProperty(daYVertOffset, new PropertyPath(Popup.VerticalOffsetProperty));
                    anim.Children.Add(daYVertOffset);
                }
                else
                {
                    this._containerPopup.VerticalOffset = popupOffset.Y;
                    this._containerPopup.HorizontalOffset = popupOffset.X;
                }
            }

            // Fades from whatever opacity the grid has now. This lets a hide interrupt a fade-in
            // midway, and the reverse.
            var da = new DoubleAnimation 
            { 
                Duration = ts,
                BeginTime = tsDelay,
                From = _containerGrid.Opacity
            };
            if (opacity == 1)
            {
                da.To = 1;
            }
            else
            {
                da.To = 0;
            }
            Storyboard.SetTarget(da, this._containerGrid);
            Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));

            anim.Children.Add(da);


            if (anim.Children.Count > 0)
            {
                // Each storyboard is stored in Resources under a fresh GUID-based key, because
                // every key must be unique. These entries are removed only by Resources.Clear in
                // HideNow, or when Show reopens a closed popup.
                string key = "Animation_" + Guid.NewGuid().ToString().Replace("-", "_");

                this.Resources.Add( key, anim);

                anim.Begin();
            }

        }

        /// <summary>
        /// Runs on a timer thread. The deferral check happens here, and the actual hide is sent to
        /// the UI thread through the Dispatcher.
        /// </summary>
        void HideCallback( object state )
        {
            if ( this._isMouseOver && this.DeferHideUntilMouseLeave)
            {
                this._hideOnMouseLeave = true;
                return;
            }

            // Marshal to the UI thread to avoid cross-thread problems setting properties.
            this.Dispatcher.BeginInvoke( () =>
            {
                this.HideNow();
            });
        }

        bool _isMouseOver;
        bool _hideOnMouseLeave;

        /// <summary>
        /// Closes immediately, without animation. It disables the pending timer, closes the popup,
        /// resets opacity, collapses the control and drops the stored storyboards.
        /// </summary>
        public void HideNow()
        {
            if (this._hideTimer != null)
            {
                // Due time -1 (Timeout.Infinite) stops the timer from firing.
                this._hideTimer.Change(-1, -1);
            }
            if ( this._containerPopup != null )
            {
                this._containerPopup.IsOpen = false;
            }
            if (this._containerGrid != null)
            {
                this._containerGrid.Opacity = 0;
            }

            this.Visibility = Visibility.Collapsed;

            this.Resources.Clear();
        }

        Timer _hideTimer;

        /// <summary>
        /// Returns at once if the control is already collapsed. Otherwise it starts the fade-out
        /// and sets a one-shot timer. With the defaults, the timer fires after 500 + 300 = 800 ms,
        /// at the end of the fade.
        /// </summary>
        public void Hide()
        {
            if ( this.Visibility == Visibility.Collapsed)
            { 
                return;
            }

            // The point is required by AnimateTo, but it is not used when hiding.
            Point p = this._lastPoint ?? new Point();

            this.AnimateTo(p, 0.0, this.HideDuration, this.HideDelay);
            if (this._hideTimer == null)
            {
                this._hideTimer = new Timer(HideCallback, null, this.HideDelay + this.HideDuration, -1);
            }
            else
            {
                // Re-arms the existing timer, so repeated Hide calls push the final HideNow later.
                this._hideTimer.Change(this.HideDelay + this.HideDuration, -1);
                
            }
        }

        /// <summary>
        /// A pointer part is visible only when PointerVisibility is Visible and its alignment
        /// condition holds. Missing parts are ignored.
        /// </summary>
        private void SetPointerVisibility(string elementName, bool condition)
        {
            FrameworkElement pointer = base.GetTemplateChild(elementName) as FrameworkElement;
            if (pointer != null)
            {
                pointer.Visibility = (this.PointerVisibility == Visibility.Visible && condition) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        Point? _lastPoint;

        /// <summary>
        /// Cancels any pending hide, then opens the popup if it is closed. The move or fade-in is
        /// posted to the Dispatcher once the content size is known.
        /// </summary>
        void Show(Point p)
        {
            if (this._hideTimer != null)
            {
                this._hideTimer.Change(-1,-1);
            }

            // Show can be called before the control is templated, so it forces the template to
            // provide the popup parts.
            if (!bTemplateApplied)
            {
                this.ApplyTemplate();
                bTemplateApplied = true;
            }

            if (this._containerPopup == null || this._containerGrid == null)
            {
                return;
            }

            // Reopening clears leftover storyboards and resets opacity, so the fade-in starts from
            // transparent.
            if (!this._containerPopup.IsOpen)
            {
                this.Resources.Clear();
                this._containerPopup.IsOpen = true;
                this._containerGrid.Opacity = 0;
            }
            this.Visibility = Visibility.Visible;
            this._lastPoint = p;

            // If the content has not been measured yet, alignment cannot be computed. The show is
            // finished later by the SizeChanged handler.
            if (this._contentSize.IsEmpty)
            {
                this._showLastPointOnSizeChanged = true;
            }
            else
            {
                // Throttle this to allow UI a chance to process first.
                this.Dispatcher.BeginInvoke(() =>
                {
                    // Fade-in will be 1st time shown, so set the Opacity, and after that we just move it.
                    this.AnimateTo(p, 1.0, this.ShowDuration, (this._containerGrid.Opacity > 0) ? 0 : this.ShowDelay);
                });
            }
        }

        /// <summary>
        /// A null target does nothing. If the point cannot be transformed into this control's
        /// coordinates, for example for an element outside the tree, the popup is hidden instead.
        /// </summary>
        public void Show(FrameworkElement targetElement, Point? relativePoint)
        {
            if (targetElement != null)
            {
                try
                {
                    GeneralTransform t = targetElement.TransformToVisual(this);
                    // Without a relative point, the popup aims at the target's centre. For
                    // example, a 100x40 element uses (50, 20) in its own coordinates.
                    Point pAbs = relativePoint.HasValue ? t.Transform(relativePoint.Value) : t.Transform( new Point(targetElement.ActualWidth/2.0, targetElement.ActualHeight/2.0));

                    Show(pAbs);
                }
                catch
                {
                    this.Hide();
                }
            }
        }

        public void Show(FrameworkElement targetElement)
        {
            this.Show(targetElement, null);
        }

        /// <summary>
        /// Uses the mouse position relative to this control, the same coordinate space that the
        /// popup offsets are computed in.
        /// </summary>
        public void Show(MouseEventArgs mouseEvent)
        {
            this.Show(mouseEvent.GetPosition(this));
        }

        #region IThemable Members

        public string Theme
        {
            get
            {
                return GetValue(ThemeProperty) as string;
            }
            set
            {
                SetValue(ThemeProperty, value);
            }
        }

        public ThemeVariant? ThemeVariant
        {
            get
            {
                return (ThemeVariant?)GetValue(ThemeVariantProperty);
            }
            set
            {
                SetValue(ThemeVariantProperty, value);
            }
        }

        /// <summary>
        /// Theme and ThemeVariant changes both reapply the whole theme through Theming.UpdateTheme.
        /// </summary>
        static void OnThemePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as IThemable;
            if (chart != null)
            {
                Theming.UpdateTheme(chart);
            }
        }

        static void OnThemeVariantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as IThemable;
            if (chart != null)
            {
                Theming.UpdateTheme(chart);
            }
        }

        #endregion

        public void Dispose()
        {
        }

        #endregion Methods

    }

}
