/*
 * Base control for a gauge pointer. It keeps the requested Value, the range, logarithmic settings,
 * palettes and colour stops as dependency properties, and turns them into a Foreground brush.
 * Setting Value either animates ActualValue through a shared animator or assigns it directly. Each
 * change to ActualValue, Minimum, Maximum or IsLogarithmic calls Draw, which clamps the value and
 * asks ColorStops for a colour. The templateApplied flag, set at the end of OnApplyTemplate, gates
 * clamping, animation, drawing and popup handling, so before the template is in place values pass
 * through unclamped and nothing is drawn. Mouse enter, move and leave show, reposition and hide
 * the DashboardPopup, tracked by showingPopup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ComponentArt.Silverlight.DataVisualization;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    /// <summary>
    /// Pointer is a base class for components inside gauges that
    /// can "point to values". This acts as a container for value,
    /// color and appearance information.
    /// </summary>
    public abstract class PointerNG : Control, IPalettizable {
        #region Initialization

        /// <summary>
        /// One animator per pointer, reused for every Value change. OnValueChanged rewrites its
        /// From, To and target before each run.
        /// </summary>
        private PropertyAnimator animator;

        /// <summary>
        /// Each instance gets its own popup and colour-stop collection as local values, since the
        /// ColorStops and Popup registrations give no default. Assigning ColorStops here already
        /// fires OnColorStopsChanged, whose Draw call returns at once because the template is not
        /// yet applied.
        /// </summary>
        public PointerNG()
        {
            this.animator = new DoubleAnimator();
            this.animator.DesiredDurationMs = 500;

            this.Popup = new DashboardPopup();
            this.ColorStops = new ColorStopCollection();
                        
            this.Loaded += new RoutedEventHandler(Pointer_Loaded);
                        
            this.MouseEnter += new MouseEventHandler(Pointer_MouseEnter);
            this.MouseLeave += new MouseEventHandler(Pointer_MouseLeave);
        }

        /// <summary>
        /// Runs once, because it unsubscribes itself first, so unloading and reloading the control
        /// does not repeat this work.
        /// </summary>
        private void Pointer_Loaded(object sender, RoutedEventArgs e) {
            Loaded -= Pointer_Loaded;

            // ApplyTemplate applies the template if it is not applied yet. That runs
            // OnApplyTemplate and sets templateApplied, so later Value changes animate and Draw
            // can paint.
            ApplyTemplate();

            // Remove default value that doesn't apply.
            if (ColorStops != null && ColorStops.Count == 0)
            {
                // Clearing the local value lets a style setter supply the collection if there is
                // one. Otherwise ColorStops reads null, the registered default, and Draw returns
                // early. This change also raises OnColorStopsChanged.
                ClearValue(ColorStopsProperty);
            }
        }

        #endregion

        #region Visual

        #region ColorStops (DependencyProperty)

        /// <summary>
        /// Color stops supply palette information for the appearance of
        /// the pointer based on a numeric value that the pointer takes.
        /// The ActualValue property determines how color stop palette
        /// information is applied.
        /// </summary>
        public ColorStopCollection ColorStops
        {
            get { return (ColorStopCollection)GetValue(ColorStopsProperty); }
            set { SetValue(ColorStopsProperty, value); }
        }

        /// <summary>
        /// No default value is registered, so without the constructor's assignment ColorStops would
        /// be null.
        /// </summary>
        public static readonly DependencyProperty ColorStopsProperty =
            DependencyProperty.Register(
                "ColorStops",
                typeof(ColorStopCollection),
                typeof(PointerNG),
                new PropertyMetadata(OnColorStopsChanged)
            );

        private static void OnColorStopsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnColorStopsChanged(
                (ColorStopCollection)e.OldValue, (ColorStopCollection)e.NewValue
            );
        }

        /// <summary>
        /// Hands the new collection the current EffectivePalette, the same push
        /// OnEffectivePaletteChanged makes later, then redraws. The old collection is left with
        /// whatever palette it had.
        /// </summary>
        private void OnColorStopsChanged(ColorStopCollection oldValue, ColorStopCollection newValue)
        {
            if (newValue != null) 
            {
                newValue.Palette = EffectivePalette;
            }
            Draw();
        }

        #endregion

        #endregion

        #region Pointer popup

        #region EnablePopups (DependencyProperty)
        
        /// <summary>
        /// Whether popups should be enabled or not. When enabled
        /// the popup is shown on mouse events and updates to the
        /// Value of the pointer. This can be set to false if
        /// another popup, such as a legend popup, is already enabled.
        /// </summary>
        public bool EnablePopups
        {
            get { return (bool)GetValue(EnablePopupsProperty); }
            set { SetValue(EnablePopupsProperty, value); }
        }

        /// <summary>
        /// Off by default. OnMouseEnter checks this flag, so popups appear only after it is set to
        /// true.
        /// </summary>
        public static readonly DependencyProperty EnablePopupsProperty =
            DependencyProperty.Register(
                "EnablePopups",
                typeof(bool),
                typeof(PointerNG),
                new PropertyMetadata(false, OnEnablePopupsChanged)
            );

        private static void OnEnablePopupsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnEnablePopupsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Nothing to update, because the flag is read on each mouse enter. A popup already showing
        /// stays until the mouse leaves.
        /// </summary>
        private void OnEnablePopupsChanged(bool oldValue, bool newValue)
        {
        }

        #endregion

        #region PopupIndexTemplate (DependencyProperty)

        /// <summary>
        /// Template used to display the popup title, which is
        /// a representation of the pointer's value.
        /// </summary>
        public DataTemplate PopupIndexTemplate {
            get { return (DataTemplate)GetValue(PopupIndexTemplateProperty); }
            set { SetValue(PopupIndexTemplateProperty, value); }
        }

        public static readonly DependencyProperty PopupIndexTemplateProperty =
            DependencyProperty.Register(
                "PopupIndexTemplate",
                typeof(DataTemplate),
                typeof(PointerNG),
                new PropertyMetadata(OnPopupIndexTemplateChanged)
            );

        private static void OnPopupIndexTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnPopupIndexTemplateChanged(
                (DataTemplate)e.OldValue, (DataTemplate)e.NewValue
            );
        }

        /// <summary>
        /// The template is read only when ShowPopup copies it into the popup, so a change takes
        /// effect on the next mouse enter. The same holds for PopupValueTemplate.
        /// </summary>
        private void OnPopupIndexTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            
        }

        #endregion

        #region PopupValueTemplate (DependencyProperty)

        /// <summary>
        /// Template used to display the popup title, which is
        /// a representation of the pointer's value.
        /// </summary>
        public DataTemplate PopupValueTemplate {
            get { return (DataTemplate)GetValue(PopupValueTemplateProperty); }
            set { SetValue(PopupValueTemplateProperty, value); }
        }

        public static readonly DependencyProperty PopupValueTemplateProperty =
            DependencyProperty.Register(
                "PopupValueTemplate",
                typeof(DataTemplate),
                typeof(PointerNG),
                new PropertyMetadata(OnPopupValueTemplateChanged)
            );

        private static void OnPopupValueTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnPopupValueTemplateChanged(
                (DataTemplate)e.OldValue, (DataTemplate)e.NewValue
            );
        }

        private void OnPopupValueTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {

        }

        #endregion

        #endregion

        #region Value

        #region EnableAnimation (DependencyProperty)

        /// <summary>
        /// Whether animation should be enabled. Animation is used if the created
        /// visual for this pointer supports it and if this property is enabled.
        /// </summary>
        public bool EnableAnimation {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        /// <summary>
        /// On by default, but animation still waits until the template has been applied.
        /// </summary>
        public static readonly DependencyProperty EnableAnimationProperty =
            DependencyProperty.Register(
                "EnableAnimation",
                typeof(bool),
                typeof(PointerNG),
                new PropertyMetadata(true, OnEnableAnimationChanged)
            );

        private static void OnEnableAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnEnableAnimationChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Read on each Value change, so no work is needed when it flips. An animation already
        /// running is not stopped here.
        /// </summary>
        private void OnEnableAnimationChanged(bool oldValue, bool newValue)
        {
            
        }

        #endregion

        #region Value (DependencyProperty)

        /// <summary>
        /// Desired value. Setting this property invokes animation, if
        /// it is enabled. Otherwise earlier user-mediated changes to
        /// this value result in no visible change until the control is
        /// redrawn for another reason.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Defaults to 0.0, the same as ActualValue, so an unset pointer starts at rest.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(PointerNG),
                new PropertyMetadata(0.0, OnValueChanged)
            );

        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG vo = (PointerNG)o;
            vo.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        private const double MinLogValue = 1;

        private void OnValueChanged(double oldValue, double newValue)
        {
            double to = newValue;
            double? from = null;
            
            // The start point is clamped only after the template is applied: an old value outside
            // Minimum to Maximum starts the animation from the nearer bound. For example, with
            // Minimum 0 and Maximum 100, going from 150 to 40 gives From 100 and To 40. Inside the
            // range From stays null, so no start value is handed to the animator.
            if (templateApplied) {
                if (oldValue < Minimum) {
                    from = Minimum;
                } else if (oldValue > Maximum) {
                    from = Maximum;
                }
            }
            
            // Animates only when enabled and the template exists. Before Loaded the value is
            // assigned directly, so the first value appears without animation.
            if (EnableAnimation && templateApplied) {
                animator.From = from;
                animator.To = to;
                animator.TargetObject = this;
                // The animation targets ActualValue by name, so ActualValue's change handler and
                // Draw run from the animation rather than from this method.
                animator.TargetProperty = "ActualValue";

                // The duration comes from DesiredDurationMs, set to 500 in the constructor,
                // truncated to whole milliseconds.
                Animator.Animate(
                    animator, new TimeSpan(0, 0, 0, 0, (int)animator.DesiredDurationMs)
                );

                animator.To = null;
            } else {
                // Direct path: setting ActualValue fires OnActualValueChanged, which calls Draw.
                ActualValue = to;
            }
        }

        #endregion

        #region ActualValue (DependencyProperty)

        /// <summary>
        /// Actual value. This is generally set via animation after the Value
        /// property is set. 
        /// </summary>
        public double ActualValue {
            get { return (double)GetValue(ActualValueProperty); }
            // The setter is internal, so outside code sets Value and lets OnValueChanged drive
            // ActualValue.
            internal set { SetValue(ActualValueProperty, value); }
        }

        public static readonly DependencyProperty ActualValueProperty =
            DependencyProperty.Register(
                "ActualValue",
                typeof(double),
                typeof(PointerNG),
                new PropertyMetadata(0.0, OnActualValueChanged)
            );

        private static void OnActualValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnActualValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Redraws on every change of the displayed value, whether it comes from the animation or
        /// from the direct assignment.
        /// </summary>
        private void OnActualValueChanged(double oldValue, double newValue)
        {
            Draw();
        }

        #endregion

        #region Minimum (DependencyProperty)

        /// <summary>
        /// Minimum value.
        /// </summary>
        public double Minimum {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(double),
                typeof(PointerNG),
                new PropertyMetadata(0.0, OnMinimumChanged)
            );

        private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMinimumChanged(double oldValue, double newValue)
        {
            Draw();
        }

        #endregion

        #region Maximum (DependencyProperty)

        /// <summary>
        /// Maximum value.
        /// </summary>
        public double Maximum {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// With Minimum 0.0, the default range is 0 to 1. Values from a larger scale clamp at 1
        /// until Maximum is set.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(double),
                typeof(PointerNG),
                new PropertyMetadata(1.0, OnMaximumChanged)
            );

        private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnMaximumChanged(double oldValue, double newValue)
        {
            Draw();
        }

        #endregion

        #region IsLogarithmic (DependencyProperty)

        /// <summary>
        /// Whether the value measurement scale is logarithmic or not.
        /// </summary>
        public bool IsLogarithmic {
            get { return (bool)GetValue(IsLogarithmicProperty); }
            set { SetValue(IsLogarithmicProperty, value); }
        }

        public static readonly DependencyProperty IsLogarithmicProperty =
            DependencyProperty.Register(
                "IsLogarithmic",
                typeof(bool),
                typeof(PointerNG),
                new PropertyMetadata(false, OnIsLogarithmicChanged)
            );

        private static void OnIsLogarithmicChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnIsLogarithmicChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnIsLogarithmicChanged(bool oldValue, bool newValue)
        {
            Draw();
        }

        #endregion

        #region LogBase (DependencyProperty)

        /// <summary>
        /// Logarithmic base.
        /// </summary>
        public double LogBase {
            get { return (double)GetValue(LogBaseProperty); }
            set { SetValue(LogBaseProperty, value); }
        }

        public static readonly DependencyProperty LogBaseProperty =
            DependencyProperty.Register(
                "LogBase",
                typeof(double),
                typeof(PointerNG),
                new PropertyMetadata(10.0, OnLogBaseChanged)
            );

        private static void OnLogBaseChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnLogBaseChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// The base matters only on a logarithmic scale, so the redraw is skipped otherwise.
        /// Turning IsLogarithmic on later redraws through its own handler.
        /// </summary>
        private void OnLogBaseChanged(double oldValue, double newValue)
        {
            if (!IsLogarithmic) {
                // If it isn't a logarithmic ruler it doesn't matter
                return;
            }

            Draw();
        }

        #endregion

        #region Popup (DependencyProperty)

        public DashboardPopup Popup {
            get { return (DashboardPopup)GetValue(PopupProperty); }
            set { SetValue(PopupProperty, value); }
        }

        /// <summary>
        /// No default is registered; the constructor assigns a new DashboardPopup.
        /// </summary>
        public static readonly DependencyProperty PopupProperty =
            DependencyProperty.Register(
                "Popup",
                typeof(DashboardPopup),
                typeof(PointerNG),
                new PropertyMetadata(OnPopupChanged)
            );

        private static void OnPopupChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnPopupChanged(
                (DashboardPopup)e.OldValue, (DashboardPopup)e.NewValue
            );
        }

        /// <summary>
        /// Virtual hook for derived pointers. The base class keeps no popup reference of its own
        /// and reads Popup afresh on each show, move and hide.
        /// </summary>
        protected virtual void OnPopupChanged(
            DashboardPopup oldValue,
            DashboardPopup newValue)
        {
            
        }

        #endregion

        #region MappingMode (DependencyProperty)

        public PointerMappingMode MappingMode {
            get { return (PointerMappingMode)GetValue(MappingModeProperty); }
            set { SetValue(MappingModeProperty, value); }
        }

        /// <summary>
        /// Defaults to Absolute. Draw uses the colour-stop collection's own MappingMode, not this
        /// one.
        /// </summary>
        public static readonly DependencyProperty MappingModeProperty =
            DependencyProperty.Register(
                "MappingMode",
                typeof(PointerMappingMode),
                typeof(PointerNG),
                new PropertyMetadata(PointerMappingMode.Absolute, OnMappingModeChanged)
            );

        private static void OnMappingModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnMappingModeChanged((PointerMappingMode)e.OldValue, (PointerMappingMode)e.NewValue);
        }

        private void OnMappingModeChanged(PointerMappingMode oldValue, PointerMappingMode newValue)
        {
        }

        #endregion

        /// <summary>
        /// The "bounded" value is the ActualValue /w Minimum/Maximum bounds applied.
        /// </summary>
        protected double BoundedValue {
            // Clamping waits for the template, matching OnValueChanged. With Minimum 0 and Maximum
            // 1, ActualValue 1.3 gives 1 and -0.2 gives 0. Before OnApplyTemplate, 1.3 is returned
            // as it is.
            get {
                double v = ActualValue;
                if (templateApplied) {
                    if (v < Minimum) {
                        v = Minimum;
                    } else if (v > Maximum) {
                        v = Maximum;
                    }
                }
                
                return v;
            }
        }

        #endregion

        #region Interaction

        #region Override methods

        /// <summary>
        /// Set at the end of OnApplyTemplate and never cleared in this class. It gates clamping,
        /// animation, Draw and mouse handling.
        /// </summary>
        private bool templateApplied;
        
        /// <summary>
        /// Limits Palette.UpdateEffectivePalette to the first template application, even if the
        /// template is applied again.
        /// </summary>
        private bool onApplyTemplateRunOnce;
        
        public override void OnApplyTemplate()
        {
            if (!onApplyTemplateRunOnce)
            {
                onApplyTemplateRunOnce = true;
                Palette.UpdateEffectivePalette(this);
            }

            // templateApplied is set only after the base call returns, so anything that runs
            // during base.OnApplyTemplate still sees the pre-template state.
            base.OnApplyTemplate();

            templateApplied = true;
        }

        /// <summary>
        /// Positions are relative to this pointer. With popups disabled nothing is shown and
        /// showingPopup stays false, which also makes mouse moves do nothing.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (!templateApplied) {
                return;
            }

            if (EnablePopups) {
                ShowPopup(e.GetPosition(this));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            if (!templateApplied) {
                return;
            }
            
            // Called on every move. MovePopup returns unless ShowPopup has run since the last
            // mouse leave.
            MovePopup(e.GetPosition(this));
        }

        private bool showingPopup;

        /// <summary>
        /// Calls Show again at the new point rather than a separate move operation.
        /// </summary>
        private void MovePopup(Point point)
        {
            if (!showingPopup) {
                return;
            }

            DashboardPopup popup = Popup;
            if (popup != null) {
                popup.Show(this, point);
            }
        }

        /// <summary>
        /// Copies both templates in each time, so a template changed since the last hover is used.
        /// It wraps this pointer in a new context whose properties read the pointer live.
        /// showingPopup is set only when a popup exists, so with a null Popup mouse moves are
        /// ignored.
        /// </summary>
        private void ShowPopup(Point point)
        {
            DashboardPopup popup = Popup;
            if (popup == null) {
                return;
            }

            popup.IndexTemplate = PopupIndexTemplate;
            popup.ValueTemplate = PopupValueTemplate;

            popup.Value = new PointerNGPopupContext(this);

            popup.Show(this, point);

            showingPopup = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Hides even when EnablePopups is false, which also closes a popup opened before the
            // flag was cleared.
            base.OnMouseLeave(e);
            
            if (!templateApplied) {
                return;
            }

            HidePopup();
        }

        private void HidePopup()
        {
            // Cleared before the null check, so mouse moves stop even when no popup is set.
            showingPopup = false;

            DashboardPopup popup = Popup;
            if (popup != null) {
                popup.Hide();
            }
        }

        #endregion

        #region Event delegates

        /// <summary>
        /// Subscribed in the constructor but empty. The popup behaviour lives in the OnMouseEnter
        /// and OnMouseLeave overrides.
        /// </summary>
        protected void Pointer_MouseEnter(object sender, EventArgs e) {
            
        }

        protected void Pointer_MouseLeave(object sender, EventArgs e) {
            
        }
        #endregion

        #endregion

        #region Drawing

        /// <summary>
        /// Returns without change before the template is applied, or while there are no colour
        /// stops, leaving Foreground as it was.
        /// </summary>
        internal virtual void Draw() {
            
            ColorStopCollection cs = ColorStops;

            if (!templateApplied || cs == null || cs.Count == 0) {
                return;
            }

            double value = BoundedValue;

            // Relative stops take the position within the range. With Minimum 0, Maximum 200 and a
            // bounded value of 50, the result is 0.25. When Maximum equals Minimum this becomes
            // 0/0, which is NaN in double arithmetic.
            if (cs.MappingMode == ColorStopMappingMode.Relative) {
                value = (BoundedValue - Minimum) / (Maximum - Minimum);
            }

            // A new brush replaces Foreground on every draw, and PointerNGPopupContext reads this
            // Foreground for the popup.
            Foreground = new SolidColorBrush(cs.GetColor(value));
        }

        #endregion

        #region IPalettizable Members

        #region EffectivePalette (DependencyProperty)

        /// <summary>
        /// The override palette that has been provided explicitly or
        /// a system "profile" level palette. These exist independently
        /// for every UI thread in Silverlight though usually a single
        /// main thread witll be active.
        /// </summary>
        public Palette EffectivePalette
        {
            get { return (Palette)GetValue(EffectivePaletteProperty); }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        /// <summary>
        /// No default is registered, so this is null until Palette.UpdateEffectivePalette or a
        /// caller assigns it.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register(
                "EffectivePalette",
                typeof(Palette),
                typeof(PointerNG),
                new PropertyMetadata(OnEffectivePaletteChanged)
            );


        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnEffectivePaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Keeps the colour-stop collection on the same palette as the pointer, then redraws so the
        /// new palette shows.
        /// </summary>
        private void OnEffectivePaletteChanged(Palette oldValue, Palette newValue)
        {
            if (ColorStops != null)
            {
                ColorStops.Palette = newValue;
            }

            Draw();
        }

        #endregion

        #region Palette (DependencyProperty)

        /// <summary>
        /// A palette provided explicitly that overrides the profile-level
        /// palette (or a palette supplied by the parent).
        /// </summary>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register(
                "Palette",
                typeof(Palette),
                typeof(PointerNG),
                new PropertyMetadata(OnPaletteChanged)
            );

        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointerNG co = (PointerNG)o;
            co.OnPaletteChanged((Palette)e.OldValue, (Palette)e.NewValue);
        }

        /// <summary>
        /// Recomputes through the static Palette.UpdateEffectivePalette, the same call
        /// OnApplyTemplate makes on the first template application.
        /// </summary>
        private void OnPaletteChanged(Palette oldValue, Palette newValue)
        {
            Palette.UpdateEffectivePalette(this);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// EventArgs provide an easy mechanism for custom events to
    /// expose a Control instance.
    /// </summary>
    public class PointerNGEventArgs : EventArgs {
        public PointerNG PointerNG { get; set; }

        public PointerNGEventArgs(PointerNG p) {
            this.PointerNG = p;
        }
    }

    /// <summary>
    /// PointerCollection isn't currently necessary but
    /// we need it with code generation at least to avoid
    /// errors in currently generated code.
    /// </summary>
    public class PointerNGCollection : System.Collections.ObjectModel.ObservableCollection<PointerNG> {
    }

    /// <summary>
    /// Holds a reference, not a snapshot. Value and Foreground are read from the pointer each time
    /// the popup asks, so a popup shown during an animation reports the requested Value rather than
    /// ActualValue.
    /// </summary>
    public class PointerNGPopupContext {
        private PointerNG pointer;

        public PointerNGPopupContext(PointerNG pointer) {
            this.pointer = pointer;
        }

        public double Value {
            get {
                return pointer.Value;
            }
        }

        public Brush Foreground {
            get {
                return pointer.Foreground;
            }
        }
    }
}
