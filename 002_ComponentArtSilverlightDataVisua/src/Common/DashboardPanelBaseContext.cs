/*
 * Holds the accent brush, title, subtitle and header content for a dashboard panel as dependency
 * properties, so each can be set in XAML, styled or bound. Every change goes from a static
 * callback to an instance method that receives the old and new values. Those instance methods have
 * empty bodies, so a change only stores the value.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
  /// <summary>
  /// Panel Contents for Dashboard Panel
  /// </summary>
  ///
  public class DashboardPanelBaseContext : DependencyObject
  {
    public Brush AccentBrush
    {
      get { return (Brush)GetValue(AccentBrushProperty); }
      set { SetValue(AccentBrushProperty, value); }
    }

    /// <summary>
    /// No default is given, so the brush starts as null until set.
    /// </summary>
    public static readonly DependencyProperty AccentBrushProperty =
        DependencyProperty.Register("AccentBrush", typeof(Brush), typeof(DashboardPanelBaseContext),
            new PropertyMetadata(OnAccentBrushChanged));

    private static void OnAccentBrushChanged(DependencyObject o,
        DependencyPropertyChangedEventArgs e)
    {
      // The hard cast holds because the property is registered with this class as owner, so the
      // callback only receives instances of it.
      DashboardPanelBaseContext source = (DashboardPanelBaseContext)o;
      source.OnAccentBrushChanged(e.OldValue, e.NewValue);
    }

    private void OnAccentBrushChanged(object oldValue, object newValue)
    {
    }

    /// <summary>
    /// Typed as object, so a plain string or a whole UI element can be used as the title.
    /// </summary>
    public object Title
    {
      get { return (object)GetValue(TitleProperty); }
      set { SetValue(TitleProperty, value); }
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(object), typeof(DashboardPanelBaseContext),
            new PropertyMetadata(OnTitleChanged));

    private static void OnTitleChanged(DependencyObject o,
        DependencyPropertyChangedEventArgs e)
    {
      DashboardPanelBaseContext source = (DashboardPanelBaseContext)o;
      source.OnTitleChanged(e.OldValue, e.NewValue);
    }

    private void OnTitleChanged(object oldValue, object newValue)
    {
    }
    
    public object SubTitle
    {
      get { return (object)GetValue(SubTitleProperty); }
      set { SetValue(SubTitleProperty, value); }
    }

    public static readonly DependencyProperty SubTitleProperty =
        DependencyProperty.Register("SubTitle", typeof(object), typeof(DashboardPanelBaseContext),
            new PropertyMetadata(OnSubTitleChanged));

    private static void OnSubTitleChanged(DependencyObject o,
        DependencyPropertyChangedEventArgs e)
    {
      DashboardPanelBaseContext source = (DashboardPanelBaseContext)o;
      source.OnSubTitleChanged(e.OldValue, e.NewValue);
    }

    private void OnSubTitleChanged(object oldValue, object newValue)
    {
    }

    /// <summary>
    /// Typed as object like Title, so any content can be supplied for the header.
    /// </summary>
    public object HeaderContent
    {
      get { return (object)GetValue(HeaderContentProperty); }
      set { SetValue(HeaderContentProperty, value); }
    }

    public static readonly DependencyProperty HeaderContentProperty =
        DependencyProperty.Register("HeaderContent", typeof(object), typeof(DashboardPanelBaseContext),
            new PropertyMetadata(OnHeaderContentChanged));

    private static void OnHeaderContentChanged(DependencyObject o,
        DependencyPropertyChangedEventArgs e)
    {
      DashboardPanelBaseContext source = (DashboardPanelBaseContext)o;
      source.OnHeaderContentChanged(e.OldValue, e.NewValue);
    }

    private void OnHeaderContentChanged(object oldValue, object newValue)
    {
    }
  }
}
