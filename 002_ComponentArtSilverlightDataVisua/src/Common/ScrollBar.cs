/*
 * A templated scroll bar built on RangeBase that shows Value between Minimum and Maximum as a
 * thumb on a track. It has separate horizontal and vertical template parts, and only the set
 * matching Orientation is shown. OnApplyTemplate looks up the named parts and wires button clicks
 * and thumb drags to methods that change Value and raise Scroll. Changes to range, value, viewport
 * size, orientation or size all lead to UpdateTrackLayout. That method sizes the thumb through
 * UpdateThumbSize and then sets the large-decrease button's length in proportion to Value. Theme
 * changes and the first template application call Theming.UpdateTheme.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
	[TemplatePart( Name = "HorizontalRoot", Type = typeof( FrameworkElement ) )]
	[TemplatePart( Name = "HorizontalLargeIncrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "HorizontalLargeDecrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "HorizontalSmallIncrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "HorizontalSmallDecrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "HorizontalThumb", Type = typeof( Thumb ) )]
	[TemplatePart( Name = "VerticalRoot", Type = typeof( FrameworkElement ) )]
	[TemplatePart( Name = "VerticalLargeIncrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "VerticalLargeDecrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "VerticalSmallIncrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "VerticalSmallDecrease", Type = typeof( RepeatButton ) )]
	[TemplatePart( Name = "VerticalThumb", Type = typeof( Thumb ) )]
	[ContentProperty( "Content" )]
	public class ScrollBar : RangeBase, IThemable
	{
		/// <summary>
		/// Applying the template on Loaded means the parts exist even before layout requests the
		/// template, and every resize recomputes the track.
		/// </summary>
		public ScrollBar()
		{
			DefaultStyleKey = typeof(ScrollBar);
			Loaded += ScrollBar_Loaded;
			SizeChanged += ScrollBar_SizeChanged;
		}

		private void ScrollBar_Loaded( object sender, RoutedEventArgs e )
		{
			// Unhooking first makes only the first Loaded force ApplyTemplate.
			Loaded -= ScrollBar_Loaded;
			ApplyTemplate();
		}

		private void ScrollBar_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			OnSizeChanged( e.PreviousSize, e.NewSize );
		}

		protected virtual void OnSizeChanged( Size oldValue, Size newValue )
		{
			UpdateTrackLayout( GetTrackLength() );
		}

		/// <summary>
		/// The template root can change size without the control itself resizing. The current size
		/// is passed as both old and new because OnSizeChanged ignores them and only recomputes the
		/// track.
		/// </summary>
		private void Template_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			Size size = new Size( ActualWidth, ActualHeight );
			OnSizeChanged( size, size );
		}

		public event ScrollEventHandler Scroll;

		/// <summary>
		/// The event carries the Value current at raise time, so callers set Value before raising.
		/// </summary>
		protected void RaiseScrollEvent( ScrollEventType type )
		{
			if ( Scroll != null )
				Scroll( this, new ScrollEventArgs( type, Value ) );
		}

		public System.Windows.Controls.Orientation Orientation
		{
			get { return (System.Windows.Controls.Orientation)GetValue( OrientationProperty ); }
			set { SetValue( OrientationProperty, value ); }
		}

		private static void OnOrientationChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			ScrollBar sb = (ScrollBar)o;
			sb.OnOrientationChanged();
		}

		public double ViewportSize
		{
			get { return (double)GetValue( ViewportSizeProperty ); }
			set { SetValue( ViewportSizeProperty, value ); }
		}

		private static void OnViewportSizeChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			ScrollBar sb = (ScrollBar)o;
			sb.OnViewportSizeChanged( (double)e.OldValue, (double)e.NewValue );
		}

		public Visibility SmallChangeVisibility
		{
			get { return (Visibility)GetValue( SmallChangeVisibilityProperty ); }
			set { SetValue( SmallChangeVisibilityProperty, value ); }
		}

		private static void OnSmallChangeVisibilityChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			ScrollBar sb = (ScrollBar)o;
		}

		// the Content property can be any object
		public object Content
		{
			get { return (object)GetValue( ContentProperty ); }
			set { SetValue( ContentProperty, value ); }
		}

		private static void OnContentChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			ScrollBar sb = (ScrollBar)o;
			sb.OnContentChanged( e.OldValue, e.NewValue );
		}

		private void OnContentChanged( object oldContent, object newContent )
		{
		}

		/// <summary>
		/// Template parts are null when the template lacks them, and every use below checks for
		/// null first.
		/// </summary>
		protected FrameworkElement horizontalTemplate;
		protected RepeatButton horizontalLargeIncrease;
		protected RepeatButton horizontalLargeDecrease;
		protected RepeatButton horizontalSmallIncrease;
		protected RepeatButton horizontalSmallDecrease;
		protected Thumb horizontalThumb;

		protected FrameworkElement verticalTemplate;
		protected RepeatButton verticalLargeIncrease;
		protected RepeatButton verticalLargeDecrease;
		protected RepeatButton verticalSmallIncrease;
		protected RepeatButton verticalSmallDecrease;
		protected Thumb verticalThumb;

		/// <summary>
		/// Set on the first OnApplyTemplate so that Theming.UpdateTheme runs from here only once;
		/// later theme changes go through the Theme and ThemeVariant callbacks.
		/// </summary>
		private bool onApplyTemplateRunOnce = false;

		/// <summary>
		/// Both orientations are looked up and wired, so the same handlers serve either layout. The
		/// closing OnOrientationChanged call hides the unused root and lays out the track with the
		/// parts just found.
		/// </summary>
		public override void OnApplyTemplate()
		{
			if ( !onApplyTemplateRunOnce )
			{
				onApplyTemplateRunOnce = true;
				Theming.UpdateTheme( this );
			}

			base.OnApplyTemplate();

			horizontalTemplate = GetTemplateChild( "HorizontalRoot" ) as FrameworkElement;
			horizontalLargeIncrease = GetTemplateChild( "HorizontalLargeIncrease" ) as RepeatButton;
			horizontalLargeDecrease = GetTemplateChild( "HorizontalLargeDecrease" ) as RepeatButton;
			horizontalSmallIncrease = GetTemplateChild( "HorizontalSmallIncrease" ) as RepeatButton;
			horizontalSmallDecrease = GetTemplateChild( "HorizontalSmallDecrease" ) as RepeatButton;
			horizontalThumb = GetTemplateChild( "HorizontalThumb" ) as Thumb;

			verticalTemplate = GetTemplateChild( "VerticalRoot" ) as FrameworkElement;
			verticalLargeIncrease = GetTemplateChild( "VerticalLargeIncrease" ) as RepeatButton;
			verticalLargeDecrease = GetTemplateChild( "VerticalLargeDecrease" ) as RepeatButton;
			verticalSmallIncrease = GetTemplateChild( "VerticalSmallIncrease" ) as RepeatButton;
			verticalSmallDecrease = GetTemplateChild( "VerticalSmallDecrease" ) as RepeatButton;
			verticalThumb = GetTemplateChild( "VerticalThumb" ) as Thumb;

			if ( horizontalTemplate != null )
			{
				horizontalTemplate.SizeChanged += Template_SizeChanged;
			}

			if ( horizontalLargeIncrease != null )
			{
				horizontalLargeIncrease.Click += LargeIncrease_Click;
			}

			if ( horizontalLargeDecrease != null )
			{
				horizontalLargeDecrease.Click += LargeDecrease_Click;
			}

			if ( horizontalSmallIncrease != null )
			{
				horizontalSmallIncrease.Click += SmallIncrease_Click;
			}

			if ( horizontalSmallDecrease != null )
			{
				horizontalSmallDecrease.Click += SmallDecrease_Click;
			}

			if ( horizontalThumb != null )
			{
				horizontalThumb.DragStarted += Thumb_DragStarted;
				horizontalThumb.DragDelta += Thumb_DragDelta;
				horizontalThumb.DragCompleted += Thumb_DragCompleted;
				horizontalThumb.MouseEnter += Thumb_MouseEnter;
			}

			if ( verticalTemplate != null )
			{
				verticalTemplate.SizeChanged += Template_SizeChanged;
			}

			if ( verticalLargeIncrease != null )
			{
				verticalLargeIncrease.Click += LargeIncrease_Click;
			}

			if ( verticalLargeDecrease != null )
			{
				verticalLargeDecrease.Click += LargeDecrease_Click;
			}

			if ( verticalSmallIncrease != null )
			{
				verticalSmallIncrease.Click += SmallIncrease_Click;
			}

			if ( verticalSmallDecrease != null )
			{
				verticalSmallDecrease.Click += SmallDecrease_Click;
			}

			if ( verticalThumb != null )
			{
				verticalThumb.DragStarted += Thumb_DragStarted;
				verticalThumb.DragDelta += Thumb_DragDelta;
				verticalThumb.DragCompleted += Thumb_DragCompleted;
				verticalThumb.MouseEnter += Thumb_MouseEnter;
			}

			OnOrientationChanged();
		}

		/// <summary>
		/// Range and value changes all alter the thumb's size or offset, so each re-lays out the
		/// track after the base class has handled the change.
		/// </summary>
		protected override void OnMaximumChanged( double oldValue, double newValue )
		{
			base.OnMaximumChanged( oldValue, newValue );
			UpdateTrackLayout( GetTrackLength() );
		}

		protected override void OnMinimumChanged( double oldValue, double newValue )
		{
			base.OnMinimumChanged( oldValue, newValue );
			UpdateTrackLayout( GetTrackLength() );
		}

		protected override void OnValueChanged( double oldValue, double newValue )
		{
			base.OnValueChanged( oldValue, newValue );
			UpdateTrackLayout( GetTrackLength() );
		}

		/// <summary>
		/// Clamps at Maximum and does nothing if that leaves Value unchanged. For example, with
		/// Value 95, SmallChange 10 and Maximum 100, Value becomes 100; a further click computes
		/// 100 again and returns without raising Scroll.
		/// </summary>
		private void SmallIncrement()
		{
			double val = Math.Min( Maximum, Value + SmallChange );
			if ( Value == val )
				return;
			Value = val;
			RaiseScrollEvent( ScrollEventType.SmallIncrement );
		}

		/// <summary>
		/// Mirror of SmallIncrement, clamped at Minimum, so no SmallDecrement event fires once
		/// Value sits at Minimum.
		/// </summary>
		private void SmallDecrement()
		{
			double val = Math.Max( Minimum, Value - SmallChange );
			if ( Value == val )
				return;
			Value = val;
			RaiseScrollEvent( ScrollEventType.SmallDecrement );
		}

		/// <summary>
		/// Same clamping and no-change rule as the small steps, using LargeChange.
		/// </summary>
		private void LargeIncrement()
		{
			double val = Math.Min( Maximum, Value + LargeChange );
			if ( Value == val )
				return;
			Value = val;
			RaiseScrollEvent( ScrollEventType.LargeIncrement );
		}

		private void LargeDecrement()
		{
			double val = Math.Max( Minimum, Value - LargeChange );
			if ( Value == val )
				return;
			Value = val;
			RaiseScrollEvent( ScrollEventType.LargeDecrement );
		}

		/// <summary>
		/// Collapses the root that does not match Orientation. The track is recomputed because its
		/// length is measured along the visible root.
		/// </summary>
		protected virtual void OnOrientationChanged()
		{
			if ( horizontalTemplate != null )
				horizontalTemplate.Visibility = Orientation == System.Windows.Controls.Orientation.Horizontal ? Visibility.Visible : Visibility.Collapsed;

			if ( verticalTemplate != null )
				verticalTemplate.Visibility = Orientation == System.Windows.Controls.Orientation.Vertical ? Visibility.Visible : Visibility.Collapsed;

			UpdateTrackLayout( GetTrackLength() );
		}

		protected virtual void OnViewportSizeChanged( double oldValue, double newValue )
		{
			UpdateTrackLayout( GetTrackLength() );
		}

		/// <summary>
		/// Any orientation other than Horizontal is measured vertically.
		/// </summary>
		protected double GetTrackLength()
		{
			if ( Orientation == System.Windows.Controls.Orientation.Horizontal )
			{
				return GetHorizontalTrackLength();
			}
			else
			{
				return GetVerticalTrackLength();
			}
		}

		// Need this when we can't read the thumb's 
		// min size because it is not loaded.
		public virtual double GetThumbMin()
		{
			// Uses MinWidth for a horizontal thumb and MinHeight for a vertical one, and returns 0
			// when the thumb for the current orientation is missing.
			if ( Orientation == System.Windows.Controls.Orientation.Horizontal && horizontalThumb != null )
			{
				return horizontalThumb.MinWidth;
			}
			else if ( Orientation == System.Windows.Controls.Orientation.Vertical && verticalThumb != null )
			{
				return verticalThumb.MinHeight;
			}
			return 0f;
		}

		/// <summary>
		/// The track is the root's height less each small button's height and vertical margins. For
		/// example, a root 200 high with 16-high buttons and margins of 1 on each side gives 200 -
		/// 18 - 18 = 164. It returns 0 without a root, and it can go negative if the buttons
		/// outgrow the root.
		/// </summary>
		private double GetVerticalTrackLength()
		{
			if ( verticalTemplate == null )
			{
				return 0;
			}
			double length = verticalTemplate.ActualHeight;
			if ( verticalSmallIncrease != null )
				length -= verticalSmallIncrease.ActualHeight + verticalSmallIncrease.Margin.Top + verticalSmallIncrease.Margin.Bottom;
			if ( verticalSmallDecrease != null )
				length -= verticalSmallDecrease.ActualHeight + verticalSmallDecrease.Margin.Top + verticalSmallDecrease.Margin.Bottom;
			return length;
		}

		/// <summary>
		/// Horizontal counterpart of GetVerticalTrackLength, using widths with left and right
		/// margins.
		/// </summary>
		private double GetHorizontalTrackLength()
		{
			if ( horizontalTemplate == null )
			{
				return 0;
			}
			double length = horizontalTemplate.ActualWidth;

			if ( horizontalSmallIncrease != null )
				length -= horizontalSmallIncrease.ActualWidth + horizontalSmallIncrease.Margin.Left + horizontalSmallIncrease.Margin.Right;
			if ( horizontalSmallDecrease != null )
				length -= horizontalSmallDecrease.ActualWidth + horizontalSmallDecrease.Margin.Left + horizontalSmallDecrease.Margin.Right;
			return length;
		}

		/// <summary>
		/// Returns the thumb length it applied, 0 when trackLength is exactly 0, and NaN when the
		/// thumb is hidden on a nonzero track. The thumb is hidden for a zero range, or when its
		/// computed length is not positive or exceeds the track or the control's own width or
		/// height. Hiding collapses both thumbs. When the thumb for the current orientation is
		/// missing, nothing is changed and NaN is returned.
		/// </summary>
		protected virtual double UpdateThumbSize( double trackLength )
		{
			double thumbLength = Double.NaN; ;
			double max = Maximum;
			double min = Minimum;
			bool visible = trackLength > 0;
			if ( visible )
			{
				if ( Orientation == System.Windows.Controls.Orientation.Horizontal && horizontalThumb != null )
				{
					if ( max - min != 0 )
						thumbLength = GetViewportLength( trackLength );
					if ( max - min == 0 || thumbLength > ActualWidth || thumbLength > trackLength || thumbLength <= 0 )
						visible = false;
					else
					{
						horizontalThumb.Visibility = Visibility.Visible;
						horizontalThumb.Width = thumbLength;
					}
				}
				else if ( Orientation == System.Windows.Controls.Orientation.Vertical && verticalThumb != null )
				{
					if ( max - min != 0 )
						thumbLength = GetViewportLength( trackLength );
					if ( max - min == 0 || thumbLength > ActualHeight || thumbLength > trackLength || thumbLength <= 0 )
						visible = false;
					else
					{
						verticalThumb.Visibility = Visibility.Visible;
						verticalThumb.Height = thumbLength;
					}
				}
			}
			if ( !visible )
			{
				if ( trackLength == 0 )
					thumbLength = 0;
				if ( horizontalThumb != null )
					horizontalThumb.Visibility = Visibility.Collapsed;
				if ( verticalThumb != null )
					verticalThumb.Visibility = Visibility.Collapsed;
			}

			return thumbLength;
		}

		/// <summary>
		/// Uses the ViewportSize property as the portion of the range that is visible.
		/// </summary>
		protected double GetViewportLength( double trackLength )
		{
			return GetViewportLength( trackLength, ViewportSize );
		}

		/// <summary>
		/// The thumb starts at the minimum size and grows with the visible share of the range over
		/// the rest of the track. For example, with thumbMin 10, ViewportSize 25, range 0..100 and
		/// track 170, the result is 10 + 0.25 × 160 = 50. With ViewportSize at its default of 0,
		/// the result is just thumbMin, and a thumb with no minimum size ends up at 0 and is
		/// hidden.
		/// </summary>
		protected double GetViewportLength( double trackLength, double viewportSize )
		{
			double thumbMin = GetThumbMin();
			return thumbMin + ( viewportSize / ( Maximum - Minimum ) ) * ( trackLength - thumbMin );
		}

		/// <summary>
		/// The large-decrease button is given the share of free travel (track minus thumb) matching
		/// Value's position in the range. For example, Value 50 in 0..100 with track 170 and thumb
		/// 50 gives 0.5 × 120 = 60. A NaN thumb length makes the result NaN, since Math.Max passes
		/// NaN through.
		/// </summary>
		protected virtual void UpdateTrackLayout( double trackLength )
		{
			double max = Maximum;
			double min = Minimum;
			double thumbLength = UpdateThumbSize( trackLength );
			double desiredTrackLength = Math.Max( 0.0, ( ( Value - min ) / ( max - min ) ) * ( trackLength - thumbLength ) );

			if ( Orientation == System.Windows.Controls.Orientation.Horizontal && horizontalLargeDecrease != null && horizontalThumb != null )
			{
				horizontalLargeDecrease.Width = desiredTrackLength;
			}
			else if ( Orientation == System.Windows.Controls.Orientation.Vertical && verticalLargeDecrease != null && verticalThumb != null )
			{
				verticalLargeDecrease.Height = desiredTrackLength;
			}
		}

		// Thumb/Button event handlers
		private void Thumb_MouseEnter( object sender, MouseEventArgs e )
		{
			Visual.CancelDrag( sender as Thumb );
		}

		/// <summary>
		/// Unclamped running value for the current drag. Because it keeps accumulating past the
		/// ends, after the pointer overshoots Maximum, Value stays at Maximum until the pointer has
		/// come back by the overshoot.
		/// </summary>
		protected double actualValue;

		private void Thumb_DragStarted( object sender, DragStartedEventArgs e )
		{
			// Seeding from Value makes each drag start from the thumb's current position.
			actualValue = Value;
		}

		private void Thumb_DragCompleted( object sender, DragCompletedEventArgs e )
		{
			// Raised at every drag end, even if Value never changed.
			RaiseScrollEvent( ScrollEventType.EndScroll );
		}

		/// <summary>
		/// Converts the pixel movement along the current orientation into a fraction of free travel
		/// and scales it by the range. For example, with track 170, thumb 50 and a change of 12
		/// pixels, delta is 12 / 120 = 0.1, which adds 10 over a range of 100. The early return
		/// covers a thumb that fills the track, where the division would be by zero or less.
		/// </summary>
		private void Thumb_DragDelta( object sender, DragDeltaEventArgs e )
		{
			double trackLength = GetTrackLength();
			double thumbLength = UpdateThumbSize( trackLength );
			if ( trackLength - thumbLength <= 0 )
				return;

			double delta = ( Orientation == System.Windows.Controls.Orientation.Horizontal ? e.HorizontalChange : e.VerticalChange ) / ( trackLength - thumbLength );
			double min = Minimum;
			double max = Maximum;
			actualValue += ( max - min ) * delta;
			double val = Math.Max( min, Math.Min( max, actualValue ) );

			if ( Value == val )
				return;
			Value = val;
			// Value is assigned before this check, but ThumbTrack is only raised for a finite
			// number.
			if ( Double.IsNaN( val ) == false && Double.IsInfinity( val ) == false )
				RaiseScrollEvent( ScrollEventType.ThumbTrack );
		}

		/// <summary>
		/// These click handlers are shared by the horizontal and vertical buttons of the same role,
		/// so either layout steps Value the same way.
		/// </summary>
		private void SmallIncrease_Click( object sender, RoutedEventArgs e )
		{
			SmallIncrement();
		}

		private void SmallDecrease_Click( object sender, RoutedEventArgs e )
		{
			SmallDecrement();
		}

		private void LargeIncrease_Click( object sender, RoutedEventArgs e )
		{
			LargeIncrement();
		}

		private void LargeDecrease_Click( object sender, RoutedEventArgs e )
		{
			LargeDecrement();
		}

		/// <summary>
		/// Setting Theme or ThemeVariant reapplies theming through the callbacks below.
		/// </summary>
		public string Theme
		{
			get { return GetValue( ThemeProperty ) as string; }
			set { SetValue( ThemeProperty, value ); }
		}

		public ThemeVariant? ThemeVariant
		{
			get { return (ThemeVariant?)GetValue( ThemeVariantProperty ); }
			set { SetValue( ThemeVariantProperty, value ); }
		}

		/// <summary>
		/// Only re-themes when the object implements IThemable, which a ScrollBar does.
		/// </summary>
		static private void OnThemePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var themable = d as IThemable;
			if ( themable != null )
				Theming.UpdateTheme( themable );
		}

		static private void OnThemeVariantPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var themable = d as IThemable;
			if ( themable != null )
				Theming.UpdateTheme( themable );
		}

		#region Dependency Properties

		/// <summary>
		/// Orientation defaults to Vertical and ViewportSize to 0, so the thumb starts at its
		/// minimum size until a viewport size is given.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(ScrollBar), new PropertyMetadata(System.Windows.Controls.Orientation.Vertical, OnOrientationChanged));
		public static readonly DependencyProperty ViewportSizeProperty = DependencyProperty.Register("ViewportSize", typeof(double), typeof(ScrollBar), new PropertyMetadata(0.0, OnViewportSizeChanged));
		public static readonly DependencyProperty SmallChangeVisibilityProperty = DependencyProperty.Register("SmallChangeVisibility", typeof(Visibility), typeof(ScrollBar), new PropertyMetadata(OnSmallChangeVisibilityChanged));
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ScrollBar), new PropertyMetadata(OnContentChanged));

		public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register( "Theme", typeof( string ), typeof( ScrollBar ), new PropertyMetadata( OnThemePropertyChanged ) );
		public static readonly DependencyProperty ThemeVariantProperty = DependencyProperty.Register( "ThemeVariant", typeof( ThemeVariant? ), typeof( ScrollBar ), new PropertyMetadata( OnThemeVariantPropertyChanged ) );

		#endregion
	}
}
