/*
 * Wraps a Silverlight Popup in a ContentControl, so content declared inside the control is shown
 * in a floating popup instead of in place. The constructor creates the inner popup. The first
 * OnApplyTemplate moves the existing Child or Content into it on a later dispatcher cycle, and
 * from then on the popup's Opened and Closed events are relayed. Each dependency property callback
 * copies its value onto the inner popup while mode is Popup. The Child setter hooks the child's
 * mouse events and forwards them through the overridden handlers to this class's own public mouse
 * events. Dispose removes the Opened and Closed relays.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class CommonPopup : ContentControl, IDisposable
    {

        /// <summary>
        /// The content captured by the first OnApplyTemplate; it is handed to the Child setter once
        /// the deferred swap runs.
        /// </summary>
        private object holder;
        /// <summary>
        /// Created in the constructor and never replaced; all property values and the child end up
        /// on this popup.
        /// </summary>
        private Popup innerPopup;
        /// <summary>
        /// Set by the first OnApplyTemplate run so the content swap happens once. It also decides
        /// whether the IsOpen callback raises Opened and Closed itself.
        /// </summary>
        private bool _templateApplied = false;
        private UIElement _child;
        internal enum PopupType { Popup, Adorner }
        /// <summary>
        /// The constructor sets Popup. Every property callback and the Child setter check it, so in
        /// Adorner mode nothing reaches the inner popup.
        /// </summary>
        internal PopupType mode;

      #region <Events>

      public event EventHandler Opened;

      /// <summary>
      /// Raised by the relay from the inner popup once the template is applied, or directly by the
      /// IsOpen callback before that. Copying the delegate to a local first means the null check
      /// and the call see the same subscriber list.
      /// </summary>
      internal virtual void OnOpened()
      {
        EventHandler handler = Opened;
        EventArgs e = new EventArgs();

        if (handler != null)
          handler(this, e);
      }


      public event EventHandler Closed;
      internal virtual void OnClosed()
      {
        EventHandler handler = Closed;
        EventArgs e = new EventArgs();

        if (handler != null)
          handler(this, e);
      }


      public CommonPopup()
      {
        mode = PopupType.Popup;
        // As a Silverlight popup, it lets transparency through: what it leaves undrawn, such as
        // the licence watermark's empty grid, shows the window beneath and takes no click.
        innerPopup = new Popup() { AllowsTransparency = true };
      }

      /// <summary>
      /// Removes only the Opened and Closed relays attached in OnApplyTemplate. Mouse handlers on
      /// the child are removed when Child is assigned again.
      /// </summary>
      public void Dispose()
      {
        if (mode == PopupType.Popup)
        {
          innerPopup.Opened -= innerPopup_Opened;
          innerPopup.Closed -= innerPopup_Closed;
        }
      }

      // events for common component platform
      private void innerPopup_Opened(object sender, EventArgs e) { OnOpened(); }
      private void innerPopup_Closed(object sender, EventArgs e) { OnClosed(); }
      #endregion

      #region <eventsOverride>

      // mouse events
      public event MouseEventHandler MouseEnter;
      /// <summary>
      /// This event has the same name as the inherited UIElement event, so code holding a
      /// CommonPopup reference subscribes here. The override runs for input on the control itself
      /// and also when the child relay calls it.
      /// </summary>
      protected override void OnMouseEnter(MouseEventArgs e)
      {
        // event catching
        base.OnMouseEnter(e);

        MouseEventHandler handler = MouseEnter;

        if (handler != null)
          handler(this, e);
      }

      public event MouseEventHandler MouseLeave;
      /// <summary>
      /// A null argument raises nothing.
      /// </summary>
      protected override void OnMouseLeave(MouseEventArgs e)
      {
        //if null ref event deal
        if (e == null) return;

        MouseEventHandler handler = MouseLeave;
        if (handler != null)
          handler(this, e);
      }

      public event MouseEventHandler MouseMove;
      protected override void OnMouseMove(MouseEventArgs e)
      {
        // event catching
        base.OnMouseMove(e);

        MouseEventHandler handler = MouseMove;

        if (handler != null)
          handler(this, e);
      }


      public event MouseButtonEventHandler MouseLeftButtonDown;
      protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
      {
        // event catching
        base.OnMouseLeftButtonDown(e);

        MouseButtonEventHandler handler = MouseLeftButtonDown;

        if (handler != null)
          handler(this, e);
      }

      public event MouseButtonEventHandler MouseLeftButtonUp;
      protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
      {
        // event catching
        base.OnMouseLeftButtonUp(e);

        MouseButtonEventHandler handler = MouseLeftButtonUp;

        if (handler != null)
          handler(this, e);
      }

      /// <summary>
      /// These relays connect the popup child's input to the overrides above, so subscribers to
      /// this control also see mouse activity inside the popup content.
      /// </summary>
      private void innerPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
        OnMouseLeftButtonDown(e);
      }

      private void innerPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
        OnMouseLeftButtonUp(e);
      }

      private void innerPopup_MouseMove(object sender, MouseEventArgs e)
      {
        OnMouseMove(e);
      }

      private void innerPopup_MouseEnter(object sender, MouseEventArgs e)
      {
        
        OnMouseEnter(e);
      }

      private void innerPopup_MouseLeave(object sender, MouseEventArgs e)
      {
        OnMouseLeave(e);
      }
      #endregion

      // to be called when a property changed and we want to push that to inner popup
      internal void setPropertiesOnPopup()
      {
        // Copies every value at once. Height and Width are copied only when positive, so an unset
        // value of 0 leaves the popup sized by its content. IsOpen is set last, so the popup opens
        // with the new offsets already applied.
        if (innerPopup != null)
        {
          innerPopup.HorizontalOffset = HorizontalOffset;
          innerPopup.VerticalOffset = VerticalOffset;
          if (Height > 0) innerPopup.Height = Height;
          if (Width > 0) innerPopup.Width = Width;
          innerPopup.Visibility = Visibility;
          innerPopup.IsOpen = IsOpen;
        }
      }

      #region <content>
      public override void OnApplyTemplate()
      {
      base.OnApplyTemplate();

      // Assigning Content to the popup below can apply the template again; the flag stops the swap
      // from running twice.
      if (!_templateApplied && mode == PopupType.Popup)
      {
        _templateApplied = true;

        // content control content goes into popup, we get popup as content
        if (_child != null) holder = _child; else holder = this.Content;

        double myOpacity=this.Opacity;
        // Hides the content while it still sits in place, until the deferred swap has moved it
        // into the popup and restored the saved opacity.
        this.Opacity = 0;
        // next cycle of dispatcher to set the contents
        this.Dispatcher.BeginInvoke(() =>
        {
        // The control's own content becomes the popup. The captured content then goes through the
        // Child setter, which attaches the mouse relays and measures it.
        this.Content = innerPopup;
        // Content that is not a UIElement, such as a plain string, becomes a null child.
        this.Child = holder as UIElement;
        this.Opacity = myOpacity;
        });
          // After this the popup's own events raise Opened and Closed, and the IsOpen callback
          // stops raising them.
          innerPopup.Opened += innerPopup_Opened;
          innerPopup.Closed += innerPopup_Closed;

        }
      }

        /// <summary>
        /// This gets set by the inline XAML property setting definitions
        /// USE this-> Content = _child <--instead of MyPopupInst.Child = _child !
        /// </summary>
      public UIElement Child
      {
          get { return _child; }
          set {

              // Handlers on the previous child are detached before the new one is stored.
              if (mode == PopupType.Popup && _child != null)
              {
                _child.MouseMove -= innerPopup_MouseMove;
                _child.MouseLeftButtonDown -= innerPopup_MouseLeftButtonDown;
                _child.MouseLeftButtonUp -= innerPopup_MouseLeftButtonUp;
                _child.MouseEnter -= innerPopup_MouseEnter;
                _child.MouseLeave -= innerPopup_MouseLeave;
              }
              _child = value;
              // in this control, ONLY popup version can have contents
              if (mode == PopupType.Popup)
              {
                // A null value also clears the popup's content.
                innerPopup.Child = _child;
                if (_child != null)
                  {
                    // Handlers are attached each time a child is assigned; those on the previous
                    // child were detached above, so each child is subscribed once.
                    innerPopup.Child.MouseMove += innerPopup_MouseMove;
                    innerPopup.Child.MouseLeftButtonDown += innerPopup_MouseLeftButtonDown;
                    innerPopup.Child.MouseLeftButtonUp += innerPopup_MouseLeftButtonUp;
                    innerPopup.Child.MouseEnter += innerPopup_MouseEnter;
                    innerPopup.Child.MouseLeave += innerPopup_MouseLeave;
                    try
                    {
                          // Measuring with unbounded space gives the child its desired size before
                          // the popup is shown. Exceptions from measuring are caught and ignored,
                          // so the assignment itself completes.
                          innerPopup.Child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                      }
                      catch (Exception ex) { ex.GetHashCode();  };
                  }
              }
          }
      }

      #endregion

      #region <Dependency Properties>
      /// <summary>
      /// Registered with a default of false. Its callback only casts the sender, so changes leave
      /// mode and the inner popup as they are.
      /// </summary>
      public static readonly DependencyProperty ForceAdornerProperty = DependencyProperty.Register("ForceAdorner", typeof(bool), typeof(CommonPopup),
      new PropertyMetadata(false, OnForceAdornerPropertyChanged));

        /// <summary>
        /// ForceAdorner Dependency Property (deprecated)
        /// </summary>
        public bool ForceAdorner
        {
            get { return (bool)GetValue(ForceAdornerProperty); }
            set { SetValue(ForceAdornerProperty, value); }
        }
        private static void OnForceAdornerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommonPopup cComp = d as CommonPopup;
        }


      /// <summary>
      /// The name matches FrameworkElement.Height, so this value sizes the inner popup, not the
      /// control. With no default given it starts at 0.
      /// </summary>
      public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(CommonPopup),
      new PropertyMetadata(OnHeightPropertyChanged));

        /// <summary>
        /// Height Dependency Property
        /// </summary>
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        private static void OnHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          CommonPopup cComp = d as CommonPopup;

          if (cComp != null)
            if (cComp.mode == PopupType.Popup)
            {
                if (cComp.innerPopup != null) cComp.innerPopup.Height = cComp.Height;
            }
        }


      /// <summary>
      /// Changes reach the inner popup through setPropertiesOnPopup, and only when the value is
      /// positive.
      /// </summary>
      public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(CommonPopup),
      new PropertyMetadata(OnWidthPropertyChanged));

        /// <summary>
        /// Width Dependency Property
        /// </summary>
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        private static void OnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          CommonPopup cComp = d as CommonPopup;
        }


      /// <summary>
      /// Offsets position the inner popup's content.
      /// </summary>
      public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(CommonPopup),
      new PropertyMetadata(OnHorizontalOffsetPropertyChanged));

        /// <summary>
        /// HorizontalOffset Dependency Property
        /// </summary>
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }
        private static void OnHorizontalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          CommonPopup cComp = d as CommonPopup;

          if (cComp != null)
            if (cComp.mode == PopupType.Popup)
              if (cComp.innerPopup != null) cComp.innerPopup.HorizontalOffset = cComp.HorizontalOffset;
        }


      /// <summary>
      /// Setting this opens or closes the inner popup directly; nothing else in the control needs
      /// to change.
      /// </summary>
      public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(CommonPopup),
      new PropertyMetadata(OnIsOpenPropertyChanged));

        /// <summary>
        /// IsOpen Dependency Property
        /// When in Popup mode sets IsOpen
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        private static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          CommonPopup cComp = d as CommonPopup;

          if (cComp != null)
            if (cComp.mode == PopupType.Popup)
              if (cComp.innerPopup != null) {
                  // The popup is opened or closed before any event is raised, so handlers see the
                  // new state.
                  cComp.innerPopup.IsOpen = cComp.IsOpen;
                  // Opened or Closed is raised here only until the template has attached the
                  // native popup's own events, which raise them afterwards.
                  if (!cComp._templateApplied)
                    if (cComp.IsOpen) cComp.OnOpened(); else cComp.OnClosed();
              };
        }


      /// <summary>
      /// Mirrors HorizontalOffset for the vertical position.
      /// </summary>
      public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(CommonPopup),
      new PropertyMetadata(OnVerticalOffsetPropertyChanged));

        /// <summary>
        /// VerticalOffset Dependency Property
        /// </summary>
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        private static void OnVerticalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          CommonPopup cComp = d as CommonPopup;
          if (cComp != null)
            if (cComp.mode == PopupType.Popup)
              if (cComp.innerPopup != null) cComp.innerPopup.VerticalOffset = cComp.VerticalOffset;
        }


      /// <summary>
      /// The name matches UIElement.Visibility, so setting it through a CommonPopup reference hides
      /// or shows the inner popup rather than the control itself.
      /// </summary>
      public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(CommonPopup),
      new PropertyMetadata(OnVisibilityPropertyChanged));

        /// <summary>
        /// Visibility Dependency Property
        /// </summary>
        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }
        private static void OnVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          CommonPopup cComp = d as CommonPopup;

          if(cComp!=null)
            if (cComp.mode == PopupType.Popup)
              if (cComp.innerPopup != null) cComp.innerPopup.Visibility = cComp.Visibility;
        }

      #endregion


    }

}
