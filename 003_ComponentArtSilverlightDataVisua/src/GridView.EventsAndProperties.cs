/*
 * Declares the grid's public events and registers its dependency properties. Each event has
 * explicit add and remove accessors that combine handlers into, or remove them from, a private
 * delegate field of the class, so raising an event goes through that field and not the event name.
 * Each property is registered once, statically, against GridView with a default value, and some
 * also get a change callback that the property system runs after the value changes. One expression
 * evaluator sits in a static field and is shared by every grid instance.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.CalcEngine;
using ComponentArt.Silverlight.DataVisualization.Data;


namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
	public partial class GridView : Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer
	{
		// Events
		public event EventHandler<GridViewRecordOffsetChangedEventArgs> RecordOffsetChanged
		{
			// Adding the same handler twice registers it twice. Removing it takes out one
			// occurrence, and removing a handler that was never added leaves the field unchanged.
			add { _recordOffsetChanged += value; }
			remove { _recordOffsetChanged -= value; }
		}

		/// <summary>
		/// Uses plain EventArgs, so subscribers receive no data beyond the sender.
		/// </summary>
		public event EventHandler<EventArgs> Rendered
		{
			add { _rendered += value; }
			remove { _rendered -= value; }
		}

		/// <summary>
		/// This event and the visibility event below share one argument type, so a single handler
		/// method can be attached to both.
		/// </summary>
		public event EventHandler<GridViewRowDetailsEventArgs> RowDetailsLoaded
		{
			add { _rowDetailsLoaded += value; }
			remove { _rowDetailsLoaded -= value; }
		}

		public event EventHandler<GridViewRowDetailsEventArgs> RowDetailsVisibilityChanged
		{
			add { _rowDetailsVisibilityChanged += value; }
			remove { _rowDetailsVisibilityChanged -= value; }
		}

		/// <summary>
		/// Click and double-click share GridViewRowEventArgs, so one handler signature serves
		/// either event.
		/// </summary>
		public event EventHandler<GridViewRowEventArgs> RowClicked
		{
			add { _rowClicked += value; }
			remove { _rowClicked -= value; }
		}

		public event EventHandler<GridViewRowEventArgs> RowDoubleClicked
		{
			add { _rowDoubleClicked += value; }
			remove { _rowDoubleClicked -= value; }
		}

		/// <summary>
		/// Drop notifications carry their own argument type, separate from the click events.
		/// </summary>
		public event EventHandler<GridViewRowDropEventArgs> RowDropped
		{
			add { _rowDropped += value; }
			remove { _rowDropped -= value; }
		}

		public event EventHandler<GridViewSortingChangedEventArgs> SortingChanged
		{
			add { _sortingChanged += value; }
			remove { _sortingChanged -= value; }
		}

		// Fields
		public static readonly DependencyProperty CellStyleProperty = DependencyProperty.Register("CellStyle", typeof(Style), typeof(GridView), new PropertyMetadata(OnCellStylePropertyChanged));
		/// <summary>
		/// Metadata built from null gives a null default and no change callback, so setting this
		/// property runs no code in this class.
		/// </summary>
		public static readonly DependencyProperty ColumnDragTemplateProperty = DependencyProperty.Register("ColumnDragTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty ColumnResizeElementStyleProperty = DependencyProperty.Register("ColumnResizeElementStyle", typeof(Style), typeof(GridView), new PropertyMetadata(null));
		/// <summary>
		/// The column header style and the filter header style each have their own change callback.
		/// </summary>
		public static readonly DependencyProperty ColumnHeaderStyleProperty = DependencyProperty.Register("ColumnHeaderStyle", typeof(Style), typeof(GridView), new PropertyMetadata(OnColumnHeaderStylePropertyChanged));
		public static readonly DependencyProperty ColumnFilterHeaderStyleProperty = DependencyProperty.Register("ColumnFilterHeaderStyle", typeof(Style), typeof(GridView), new PropertyMetadata(OnColumnFilterHeaderStylePropertyChanged));
		/// <summary>
		/// The column header, footer and general header all default to Visible, so a caller hides
		/// each part separately by setting Collapsed.
		/// </summary>
		public static readonly DependencyProperty ColumnHeaderVisibilityProperty = DependencyProperty.Register("ColumnHeaderVisibility", typeof(Visibility), typeof(GridView), new PropertyMetadata(Visibility.Visible));
		/// <summary>
		/// The default is a uniform radius of zero on all four corners.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(GridView), new PropertyMetadata(new CornerRadius(0)));
		public static readonly DependencyProperty EmptyHeaderTemplateProperty = DependencyProperty.Register("EmptyHeaderTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty FooterVisibilityProperty = DependencyProperty.Register("FooterVisibility", typeof(Visibility), typeof(GridView), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty GroupBoxSeparatorTemplateProperty = DependencyProperty.Register("GroupBoxSeparatorTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupBoxStyleProperty = DependencyProperty.Register("GroupBoxStyle", typeof(Style), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty UnGroupedHeaderTemplateProperty = DependencyProperty.Register("UnGroupedHeaderTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupedHeaderPrefixTemplateProperty = DependencyProperty.Register("GroupedHeaderPrefixTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupHeadingTemplateProperty = DependencyProperty.Register("GroupHeadingTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupStyleProperty = DependencyProperty.Register("GroupStyle", typeof(Style), typeof(GridView), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(GridView), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(GridView), new PropertyMetadata(ScrollBarVisibility.Auto));
		/// <summary>
		/// Typed as IEnumerable, so any enumerable, such as an array or list, can be assigned. With
		/// only a callback given, the default is null.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridView), new PropertyMetadata(OnItemsSourcePropertyChanged));
		/// <summary>
		/// The pager info template and the row details template get change callbacks, unlike the
		/// other template properties registered here.
		/// </summary>
		public static readonly DependencyProperty PagerInfoTemplateProperty = DependencyProperty.Register("PagerInfoTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(OnPagerInfoTemplatePropertyChanged));
		/// <summary>
		/// The default of -1 lies below any valid zero-based offset. The callback runs only when
		/// the value actually changes, so the first assignment of 0 fires it, while assigning -1 at
		/// start does not.
		/// </summary>
		public static readonly DependencyProperty RecordOffsetProperty = DependencyProperty.Register("RecordOffset", typeof(int), typeof(GridView), new PropertyMetadata(-1, OnRecordOffsetPropertyChanged));
		public static readonly DependencyProperty RowDetailsTemplateProperty = DependencyProperty.Register("RowDetailsTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(OnRowDetailsTemplatePropertyChanged));
		/// <summary>
		/// Row details default to being shown for the selected row.
		/// </summary>
		public static readonly DependencyProperty RowDetailsVisibilityModeProperty = DependencyProperty.Register("RowDetailsVisibilityMode", typeof(GridViewRowDetailsVisibilityMode), typeof(GridView), new PropertyMetadata(GridViewRowDetailsVisibilityMode.VisibleWhenSelected));
		/// <summary>
		/// The default is written as 20.0 because a metadata default must match the registered type
		/// double. An int literal of 20 would make registration throw.
		/// </summary>
		public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight", typeof(double), typeof(GridView), new PropertyMetadata(20.0));
		public static readonly DependencyProperty RowStyleProperty = DependencyProperty.Register("RowStyle", typeof(Style), typeof(GridView), new PropertyMetadata(OnRowStylePropertyChanged));
		/// <summary>
		/// The scroller popup and slider popup templates have no callbacks and start as null.
		/// </summary>
		public static readonly DependencyProperty ScrollerPopupTemplateProperty = DependencyProperty.Register("ScrollerPopupTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		/// <summary>
		/// The search box starts collapsed, so it must be set to Visible explicitly before it
		/// appears.
		/// </summary>
		public static readonly DependencyProperty SearchBoxVisibilityProperty = DependencyProperty.Register("SearchBoxVisibility", typeof(Visibility), typeof(GridView), new PropertyMetadata(Visibility.Collapsed));
		/// <summary>
		/// Shares its callback with CellStyle, so that method runs for changes to either property.
		/// It can tell them apart through the Property of its event arguments.
		/// </summary>
		public static readonly DependencyProperty SelectorCellStyleProperty = DependencyProperty.Register("SelectorCellStyle", typeof(Style), typeof(GridView), new PropertyMetadata(OnCellStylePropertyChanged));
		public static readonly DependencyProperty SliderPopupTemplateProperty = DependencyProperty.Register("SliderPopupTemplate", typeof(DataTemplate), typeof(GridView), new PropertyMetadata(null));
		/// <summary>
		/// Neither theme property supplies a default, so both start at null. For ThemeVariant, the
		/// nullable type lets null mean that no variant is chosen.
		/// </summary>
		public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(string), typeof(GridView), new PropertyMetadata(OnThemePropertyChanged));
		public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(GridView), new PropertyMetadata(OnThemeVariantPropertyChanged));
		/// <summary>
		/// Vertical scrolling defaults to Hidden while horizontal defaults to Auto. Only the
		/// vertical setting has a change callback.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(GridView), new PropertyMetadata(ScrollBarVisibility.Hidden, OnVerticalScrollBarVisibilityPropertyChanged));
		/// <summary>
		/// The static initializer creates this evaluator once for the type, so every GridView
		/// shares the same instance.
		/// </summary>
		private static ExpressionEvaluator _expressionEvaluator = new ExpressionEvaluator();

		#region AccentBrush changes

		// AccentBrush
		/// <summary>
		/// Identifies the AccentBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty AccentBrushProperty =
			DependencyProperty.Register("AccentBrush", typeof(System.Windows.Media.Brush), typeof(GridView), new PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 221, 52, 9)), new PropertyChangedCallback(OnAccentBrushChanged)));

		#endregion

		#region Effective Palette

		/// <summary>
		/// Registered with a callback and no default, so the effective palette starts at null until
		/// something assigns it.
		/// </summary>
		public static readonly DependencyProperty EffectivePaletteProperty =
			DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(GridView),
			new PropertyMetadata(OnEffectivePalettePropertyChanged));

		#endregion

		#region Palette

		/// <summary>
		/// Palette is a separate property from EffectivePalette, with its own callback. Setting one
		/// does not change the other through these registrations.
		/// </summary>
		public static readonly DependencyProperty PaletteProperty =
			DependencyProperty.Register("Palette", typeof(Palette), typeof(GridView),
			new PropertyMetadata(OnPalettePropertyChanged));
		#endregion
	}
}
