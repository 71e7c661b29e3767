/*
 * Provides an abstract content control for dashboard panels that copies its header-related
 * dependency properties into a per-panel DashboardPanelBaseContext object. That object becomes the
 * DataContext of the template part named LayoutRoot, so the template can bind to the title,
 * subtitle, header content and accent brush. Theme and palette work goes through the Theming and
 * Palette helpers. The first OnApplyTemplate call updates both, and the Loaded handler forces the
 * template and refreshes the palette once more. A change to EffectivePalette pushes its first
 * chrome accent colour into AccentBrush, which then flows on to the context. Changes to Theme,
 * ThemeVariant or Palette re-run the matching helper for this control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Derived panels inherit the header, theme and palette plumbing; the attribute makes child
    /// elements written inside the tag in XAML fill the Content property inherited from
    /// ContentControl, while Title, SubTitle and HeaderContent are set as attributes or property
    /// elements.
    /// </summary>
    [ContentProperty("Content")]
    public abstract class DashboardPanelBase : ContentControl, IControl, IDisposable, IThemable, IPalettizable
    {

        /// <summary>
        /// Created once in the constructor and never replaced here, so the same object stays the
        /// LayoutRoot DataContext across template reapplication; protected so derived panels can
        /// read it, while this class writes to it through the private Context property.
        /// </summary>
        protected DashboardPanelBaseContext context;
        /// <summary>
        /// Guards the one-time theme and palette update in OnApplyTemplate; later template
        /// reapplications skip that update but still rewire LayoutRoot.
        /// </summary>
        private bool onApplyTemplateRunOnce = false;

        public DashboardPanelBase()
        {
            // Set up first so the property callbacks, which write into it without a null check,
            // always find it.
            this.context = new DashboardPanelBaseContext();

            // Loaded can fire again if the panel is removed from and re-added to the visual tree;
            // the handler unsubscribes itself so its work runs only on the first load.
            this.Loaded += DashboardPanelBase_Loaded;
        }
        private void DashboardPanelBase_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= DashboardPanelBase_Loaded;

            // Ensure template is applied.  These two steps will *not* work if called from the constructor.  They need the control
            // to be fully initiaalized for some internal controls to work.
            this.ApplyTemplate();
            // Runs even if OnApplyTemplate already updated the palette, so on a first load the
            // effective palette may be computed twice; ApplyTemplate only calls OnApplyTemplate
            // when a template is newly applied.
            Palette.UpdateEffectivePalette(this);
        }
        #region AccentBrush

        /// <summary>
        /// Defaults to one opaque SolidColorBrush built from fixed ARGB values; a metadata default
        /// does not raise the changed callback, so the context receives a brush only once
        /// AccentBrush is actually set, by XAML, code or the EffectivePalette callback.
        /// </summary>
        public static readonly DependencyProperty AccentBrushProperty =
            DependencyProperty.Register(
                "AccentBrush",
                typeof(Brush),
                typeof(DashboardPanelBase),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 221, 52, 9)),
                    new PropertyChangedCallback(DashboardPanelBase.OnAccentBrushChanged)));

        public Brush AccentBrush
        {

            get { return (Brush)GetValue(DashboardPanelBase.AccentBrushProperty); }
            set { SetValue(DashboardPanelBase.AccentBrushProperty, value); }

        }


        private static void OnAccentBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            // The static callback forwards to the instance overload with typed old and new values;
            // the cast holds because the property is registered on this type, and the other
            // properties follow the same pattern.
            obj.OnAccentBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnAccentBrushChanged(Brush oldValue, Brush newValue)
        {
            this.Context.AccentBrush = newValue;
        }

        #endregion AccentBrush

        #region Title

        /// <summary>
        /// Typed as object so a title can be plain text or any element; like SubTitle, the value is
        /// passed to the context unchanged on every change.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(object),
                typeof(DashboardPanelBase),
                new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnTitleChanged)));

        public object Title
        {

            get { return (object)GetValue(DashboardPanelBase.TitleProperty); }
            set { SetValue(DashboardPanelBase.TitleProperty, value); }

        }


        private static void OnTitleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            obj.OnTitleChanged((object)e.OldValue, (object)e.NewValue);
        }

        private void OnTitleChanged(object oldValue, object newValue)
        {
            this.Context.Title = newValue;
        }

        #endregion Title

        #region SubTitle

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(
                "SubTitle",
                typeof(object),
                typeof(DashboardPanelBase),
                new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnSubTitleChanged)));

        public object SubTitle
        {

            get { return (object)GetValue(DashboardPanelBase.SubTitleProperty); }
            set { SetValue(DashboardPanelBase.SubTitleProperty, value); }

        }


        private static void OnSubTitleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            obj.OnSubTitleChanged((object)e.OldValue, (object)e.NewValue);
        }

        private void OnSubTitleChanged(object oldValue, object newValue)
        {
            this.Context.SubTitle = newValue;
        }

        #endregion SubTitle

        #region HeaderContent

        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register(
                "HeaderContent",
                typeof(object),
                typeof(DashboardPanelBase),
                new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnHeaderContentChanged)));

        public object HeaderContent
        {

            get { return (object)GetValue(DashboardPanelBase.HeaderContentProperty); }
            set { SetValue(DashboardPanelBase.HeaderContentProperty, value); }

        }


        private static void OnHeaderContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            obj.OnHeaderContentChanged((object)e.OldValue, (object)e.NewValue);
        }

        private void OnHeaderContentChanged(object oldValue, object newValue)
        {
            // Copied to the context before the DataContext check, so the template sees the new
            // header even when the binding step is skipped.
            this.Context.HeaderContent = newValue;

            // If HeaderContent is an object and its DataContext is not set -- bind its DataContext to this panel's data context.
            // We don't want to arbitrarily clobber the HeaderContent's DataContext -- only bind it if it isn't already set.
            //
            // This determination is made by looking for:
            //  - Local property value: If GetValue returns unset, there isn't a local value
            //  - Binding expression value: If this is non-null, there is a binding.
            if (newValue != null && newValue is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)newValue;
                DependencyProperty prop = FrameworkElement.DataContextProperty;

                // Example: a header TextBlock declared with no DataContext gets the binding below;
                // one declared with DataContext="{Binding Summary}" has a binding expression, and
                // one given a literal DataContext has a local value, so both of those are left
                // alone.
                if ((fe.ReadLocalValue(prop) == DependencyProperty.UnsetValue && fe.GetBindingExpression(prop) == null))
                {
                    // OneWay binding to this panel's own DataContext property, so later changes to
                    // the panel's DataContext reach the header element without the element writing
                    // anything back.
                    Binding newBinding = new Binding("DataContext");
                    newBinding.Source = this;
                    newBinding.Mode = BindingMode.OneWay;
                    fe.SetBinding(prop, newBinding);
                }
            }
        }

        #endregion HeaderContent

        #region HeaderTemplate

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(
                "HeaderTemplate",
                typeof(DataTemplate),
                typeof(DashboardPanelBase),
                new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnHeaderTemplateChanged)));

        public DataTemplate HeaderTemplate
        {

            get { return (DataTemplate)GetValue(DashboardPanelBase.HeaderTemplateProperty); }
            set { SetValue(DashboardPanelBase.HeaderTemplateProperty, value); }

        }


        private static void OnHeaderTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            obj.OnHeaderTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        private void OnHeaderTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
        }

        #endregion HeaderTemplate

        #region Header Visibility

        /// <summary>
        /// Defaults to Visible; like HeaderTemplate and EnableMagnifier, the value stays on the
        /// control and is not copied into the context.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register(
                "HeaderVisibility",
                typeof(Visibility),
                typeof(DashboardPanelBase),
                new PropertyMetadata(Visibility.Visible,
                    new PropertyChangedCallback(DashboardPanelBase.OnHeaderVisibilityChanged)));

        public Visibility HeaderVisibility
        {

            get { return (Visibility)GetValue(DashboardPanelBase.HeaderVisibilityProperty); }
            set { SetValue(DashboardPanelBase.HeaderVisibilityProperty, value); }

        }


        private static void OnHeaderVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            obj.OnHeaderVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
        }

        private void OnHeaderVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }
        #endregion Header Visibility

        #region EnableMagnifier

        /// <summary>
        /// Defaults to false when never set.
        /// </summary>
        public static readonly DependencyProperty EnableMagnifierProperty =
           DependencyProperty.Register(
               "EnableMagnifier",
               typeof(bool),
               typeof(DashboardPanelBase),
               new PropertyMetadata(false,
                   new PropertyChangedCallback(DashboardPanelBase.OnEnableMagnifierChanged)));

        public bool EnableMagnifier
        {

            get { return (bool)GetValue(DashboardPanelBase.EnableMagnifierProperty); }
            set { SetValue(DashboardPanelBase.EnableMagnifierProperty, value); }

        }


        private static void OnEnableMagnifierChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase obj = (DashboardPanelBase)o;
            obj.OnEnableMagnifierChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnEnableMagnifierChanged(bool oldValue, bool newValue)
        {
        }


        #endregion EnableMagnifier

        #region Context

        /// <summary>
        /// Private read-only view of the protected field, used by the property callbacks and
        /// OnApplyTemplate.
        /// </summary>
        private DashboardPanelBaseContext Context { get { return this.context; } }
        #endregion Context
        public override void OnApplyTemplate()
        {
            // The theme update runs before the effective palette is computed, and both are tied to
            // the first template application so the work is not repeated each time the template is
            // reapplied.
            if (!this.onApplyTemplateRunOnce)
            {
                this.onApplyTemplateRunOnce = true;
                Theming.UpdateTheme(this);
                Palette.UpdateEffectivePalette(this);
            }
            base.OnApplyTemplate();

            // Looked up on every call, since a reapplied template builds a new LayoutRoot; a
            // template without a FrameworkElement of that name leaves the context unattached, and
            // no error is raised.
            FrameworkElement LayoutRoot = this.GetTemplateChild("LayoutRoot") as FrameworkElement;
            if (LayoutRoot != null)
            {
                LayoutRoot.DataContext = this.Context;
            }
        }


        #region Theme and ThemeVariant

        /// <summary>
        /// Gets or sets a value indicating the theme for this visualization.
        /// </summary>
        public string Theme
        {
            get { return GetValue(ThemeProperty) as string; }
            set { SetValue(ThemeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the theme variant for this visualization.
        /// </summary>
        public ThemeVariant? ThemeVariant
        {
            // Nullable so the variant can be left unset; with no registered default the getter
            // returns null until a value is stored.
            get { return (ThemeVariant?)GetValue(ThemeVariantProperty); }
            set { SetValue(ThemeVariantProperty, value); }
        }

        /// <summary>
        /// Property raised when the Theme property is changed.
        /// </summary>
        /// <param name="d">The DependencyObject raising the event.</param>
        /// <param name="e">Event args.</param>
        private static void OnThemePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every instance of this class implements IThemable, so the check only filters other
            // senders; the whole theme is recomputed, and a ThemeVariant change takes the same
            // path.
            IThemable sender = d as IThemable;
            if (sender != null)
            {
                Theming.UpdateTheme(sender);
            }
        }

        /// <summary>
        /// Property raised when the ThemeVariant property is changed.
        /// </summary>
        /// <param name="d">The DependencyObject raising the event.</param>
        /// <param name="e">Event args.</param>
        private static void OnThemeVariantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IThemable sender = d as IThemable;
            if (sender != null)
            {
                Theming.UpdateTheme(sender);
            }
        }

        #endregion Theme and ThemeVariant


        #region Palette

        /// <summary>
        /// Gets or sets calculated/system-provided palette appropriate for the current state.
        /// </summary>
        public Palette EffectivePalette
        {
            // Setting it from any source triggers the accent-brush update in
            // OnEffectivePalettePropertyChanged.
            get { return GetValue(EffectivePaletteProperty) as Palette; }
            set { SetValue(EffectivePaletteProperty, value); }
        }

        /// <summary>
        /// Gets or sets optional user-provided palette.
        /// </summary>
        public Palette Palette
        {
            get { return GetValue(PaletteProperty) as Palette; }
            set { SetValue(PaletteProperty, value); }
        }

        /// <summary>
        /// Property raised when the EffectivePalette property is changed.
        /// </summary>
        /// <param name="d">The DependencyObject raising the event.</param>
        /// <param name="e">Event args.</param>
        private static void OnEffectivePalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DashboardPanelBase ctrl = d as DashboardPanelBase;
            if (ctrl != null)
            {
                if (ctrl.EffectivePalette != null)
                {
                    // A null palette or an empty ChromeAccent list leaves AccentBrush as it was.
                    // Example: with two ChromeAccent colours, the first becomes a new
                    // SolidColorBrush; as a local SetValue it replaces any AccentBrush set earlier
                    // in XAML or code, and OnAccentBrushChanged then forwards it to the context.
                    if (ctrl.EffectivePalette.ChromeAccent.Count > 0)
                    {
                        // use the chrome accent first color for the main accent
                        ctrl.AccentBrush = new SolidColorBrush(ctrl.EffectivePalette.ChromeAccent[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Property raised when the Palette property is changed.
        /// </summary>
        /// <param name="d">The DependencyObject raising the event.</param>
        /// <param name="e">Event args.</param>
        private static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IPalettizable sender = d as IPalettizable;
            if (sender != null)
            {
                // Names the type in full because inside this class Palette is also an instance
                // property.
                ComponentArt.Silverlight.DataVisualization.Palette.UpdateEffectivePalette(sender);
            }
        }
        #endregion Palette

        #region Theme IThemable
        /// <summary>
        /// These identifier fields sit after the properties that use them; static initializers run
        /// in textual order, but the properties read the fields only at run time, after the type is
        /// initialized, so their placement does not matter.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(string), typeof(DashboardPanelBase), new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnThemePropertyChanged)));
        /// <summary>
        /// Identifies the ThemeVariant dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(DashboardPanelBase), new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnThemeVariantPropertyChanged)));
        #endregion Theme IThemable


        #region Palette IPalettizable
        /// <summary>
        /// Registered with changed-callbacks and no defaults, so both start as null;
        /// EffectivePalette's callback drives AccentBrush, while Palette's recomputes the effective
        /// palette.
        /// </summary>
        public static readonly DependencyProperty EffectivePaletteProperty = DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(DashboardPanelBase), new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnEffectivePalettePropertyChanged)));
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(Palette), typeof(DashboardPanelBase), new PropertyMetadata(new PropertyChangedCallback(DashboardPanelBase.OnPalettePropertyChanged)));
        #endregion Palette IPalettizable

        /// <summary>
        /// Virtual so derived panels can release their own resources; an override has no base
        /// cleanup it needs to call.
        /// </summary>
        public virtual void Dispose()
        {
            //No item to dispose.
        }
    }
}
