/*
 * Provides a tab item whose header is a CloseableHeader with a close button, left and right
 * arrows, lock and shared markers, and an editable title. The constructor wires the header's mouse
 * and button events, which are then passed on as this tab's own Closed, ChangedTitle, Dragging,
 * ClickedLeft and ClickedRight events for the owner to handle. Two presses within 300 ms, when
 * editing is allowed and the app is not view-only, switch the title into an edit box. Holding the
 * left button while moving raises Dragging. The arrows show only on the selected tab, and the
 * close button shows only while hovering an unlocked tab. IsLocked and IsShared each set
 * IsCloseable, and IsShared reads Owner for its tooltip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NORVATEC.AIMS.DigitalDashboard;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
	public class CloseableTabItem : TabItem
	{
		#region Constructors

		public CloseableTabItem()
			: base()
		{
			CloseableHeader oHeader = new CloseableHeader();

			oHeader.MouseLeftButtonUp += OnMouseLeftButtonUp;
			oHeader.MouseLeftButtonDown += OnMouseLeftButtonDown;
			oHeader.MouseLeave += OnMouseLeave;
			oHeader.MouseMove += OnMouseMove;
			oHeader.Close.Click += OnClickClose;
			oHeader.Title.SizeChanged += OnSizeChangedTitle;
			oHeader.LeftButton.MouseLeftButtonDown += OnLeftArrow;
			oHeader.RightButton.MouseLeftButtonDown += OnRightArrow;
			oHeader.ChangedTitle += OnChangedTitle;

			// Opacity 0 hides the close button, arrows and lock marker while they keep their
			// layout space. Shared is collapsed, so it takes no space until IsShared is set.
			Header = oHeader;
			((CloseableHeader)Header).Close.Opacity = 0;
			((CloseableHeader)Header).RightButton.Opacity = 0;
			((CloseableHeader)Header).LeftButton.Opacity = 0;
			((CloseableHeader)Header).Locked.Opacity = 0;
			((CloseableHeader)Header).Shared.Visibility = Visibility.Collapsed;
		}

		#endregion
		#region Event Handling

		/// <summary>
		/// Double-click detection compares against m_oClickDateTime, the time of the last press
		/// that did not open the editor. For example, a press at t=0 stores t, and a press at 250
		/// ms gives 250 &lt;= 300 and opens the editor. A press at 400 ms instead stores 400 and
		/// starts a new window.
		/// </summary>
		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if ((m_bCanEdit) && (!App.IsViewOnly))
			{
				m_bIsLeftMouseButtonDown = true;

				if (DateTime.Now.Subtract(m_oClickDateTime).TotalMilliseconds <= 300)
				{
					CloseableHeader oHeader = (CloseableHeader)Header;

					// Copies the current title into the edit box and swaps which of the two is
					// visible. The header's ChangedTitle event, passed on by OnChangedTitle, is
					// the only title-change notice wired here.
					oHeader.EditTitle.Text = (string)((CloseableHeader)Header).Title.Content;

					oHeader.Title.Visibility = Visibility.Collapsed;
					oHeader.EditTitle.Visibility = Visibility.Visible;
					oHeader.EditTitle.Focus();
					oHeader.EditTitle.SelectAll();

					// Cleared so that the press that opened the editor does not start a drag on
					// the next mouse move.
					m_bIsLeftMouseButtonDown = false;
				}
				else
					m_oClickDateTime = DateTime.Now;
			}
		}
		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			m_bIsLeftMouseButtonDown = false;
		}
		/// <summary>
		/// Dragging is raised on every mouse move while the flag is set, not once per drag. The
		/// flag is set only by an allowed press and is cleared on button-up or when the mouse
		/// leaves.
		/// </summary>
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (m_bIsLeftMouseButtonDown)
			{
				if (Dragging != null)
					Dragging(this, new EventArgs());
			}
		}
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			m_bIsLeftMouseButtonDown = false;
		}
		private void OnLeftArrow(object sender, MouseButtonEventArgs e)
		{
			if (ClickedLeft != null)
				ClickedLeft(this, new EventArgs());
		}
		private void OnRightArrow(object sender, MouseButtonEventArgs e)
		{
			if (ClickedRight != null)
				ClickedRight(this, new EventArgs());
		}
		/// <summary>
		/// A locked tab ignores the click. Otherwise the user must choose OK before Closed is
		/// raised, and the tab does not remove itself.
		/// </summary>
		private void OnClickClose(object sender, RoutedEventArgs e)
		{
			if (!m_bIsLocked)
			{
				if (MessageBox.Show("Are you sure you want to delete this page?", "Confirm Delete", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
				{
					if (Closed != null)
						Closed(this, new RoutedEventArgs());
				}
			}
		}
		private void OnSizeChangedTitle(object sender, SizeChangedEventArgs e)
		{
		}
		private void OnChangedTitle(object sender, EventArgs e)
		{
			if (ChangedTitle != null)
				ChangedTitle(this, new EventArgs());
		}

		#endregion
		#region Events

		/// <summary>
		/// The event occurs when the close button has been clicked.
		/// </summary>
		public event RoutedEventHandler Closed;

		/// <summary>
		/// The event occurs when the title has been changed.
		/// </summary>
		public event EventHandler ChangedTitle;

		/// <summary>
		/// The event occurs when the cursor has been moved over the tab and the left mouse button is down.
		/// </summary>
		public event EventHandler Dragging;

		/// <summary>
		/// The event occurs when the left arrow has been clicked.
		/// </summary>
		public event EventHandler ClickedLeft;

		/// <summary>
		/// The event occurs when the right arrow has been clicked.
		/// </summary>
		public event EventHandler ClickedRight;

		#endregion
		#region Attributes

		private bool m_bCanEdit = false;
		private bool m_bIsShared = false;
		private string m_sOwner = string.Empty;
		private bool m_bIsLocked = false;
		private bool m_bIsLeftMouseButtonDown = false;
		/// <summary>
		/// Starts at construction time, so a press within 300 ms of creating the tab counts as the
		/// second click of a double click.
		/// </summary>
		private DateTime m_oClickDateTime = DateTime.Now;

		#endregion
		#region Overrides
		#region OnSelected Method

		/// <summary>
		/// Arrows appear only on the selected tab. The close button is hidden here and comes back
		/// only on hover.
		/// </summary>
		protected override void OnSelected(RoutedEventArgs e)
		{
			base.OnSelected(e);

			((CloseableHeader)Header).Close.Opacity = 0;
			((CloseableHeader)Header).RightButton.Opacity = 1;
			((CloseableHeader)Header).LeftButton.Opacity = 1;
		}

		#endregion
		#region OnUnselected Method

		protected override void OnUnselected(RoutedEventArgs e)
		{
			base.OnUnselected(e);

			((CloseableHeader)Header).Close.Opacity = 0;
			((CloseableHeader)Header).RightButton.Opacity = 0;
			((CloseableHeader)Header).LeftButton.Opacity = 0;
		}

		#endregion
		#region OnMouseEnter Method

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			// A locked tab never shows its close button on hover.
			if (!m_bIsLocked)
				((CloseableHeader)Header).Close.Opacity = 1;
		}

		#endregion
		#region OnMouseLeave Method

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			((CloseableHeader)Header).Close.Opacity = 0;
		}

		#endregion
		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the title
		/// </summary>
		public string Title
		{
			get { return (string)((CloseableHeader)Header).Title.Content; }
			set { ((CloseableHeader)Header).Title.Content = value; }
		}

		/// <summary>
		/// Gets or sets the edit flag
		/// </summary>
		public bool CanEdit
		{
			get { return m_bCanEdit; }
			set { m_bCanEdit = value; }
		}

		/// <summary>
		/// Gets or sets the lock flag
		/// </summary>
		public bool IsLocked
		{
			get { return m_bIsLocked; }
			// Whichever of IsLocked and IsShared was set last decides IsCloseable. For example,
			// IsShared=true followed by IsLocked=false leaves the tab closeable.
			set
			{
				m_bIsLocked = value;

				if (m_bIsLocked)
				{
					IsCloseable = false;

					((CloseableHeader)Header).Locked.Opacity = 1;
				}
				else
				{
					IsCloseable = true;

					((CloseableHeader)Header).Locked.Opacity = 0;
				}
			}
		}

		/// <summary>
		/// Gets or sets the shared flag
		/// </summary>
		public bool IsShared
		{
			get { return m_bIsShared; }
			set
			{
				m_bIsShared = value;

				// The tooltip text is taken from m_sOwner when IsShared is set to true. Setting
				// Owner afterwards does not change it.
				if (m_bIsShared)
				{
					IsCloseable = false;

					((CloseableHeader)Header).Shared.Visibility = Visibility.Visible;
					ToolTip oToolTip = new ToolTip();
					oToolTip.Content = m_sOwner;
					ToolTipService.SetToolTip(((CloseableHeader)Header).Shared, oToolTip);
				}
				else
				{
					IsCloseable = true;

					((CloseableHeader)Header).Shared.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Gets or sets the owner
		/// </summary>
		public string Owner
		{
			get { return m_sOwner; }
			set { m_sOwner = value; }
		}

		/// <summary>
		/// Gets or sets the closeable flag
		/// </summary>
		public bool IsCloseable
		{
			// This reads the close button's Visibility. Hover and lock only change its Opacity, so
			// the two settings act independently.
			get
			{
				if (((CloseableHeader)Header).Close.Visibility == Visibility.Visible)
					return true;
				return false;
			}
			set
			{
				if (value)
					((CloseableHeader)Header).Close.Visibility = Visibility.Visible;
				else
					((CloseableHeader)Header).Close.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Gets or sets the lockable flag
		/// </summary>
		public bool IsLockeable
		{
			get
			{
				if (((CloseableHeader)Header).Locked.Visibility == Visibility.Visible)
					return true;
				return false;
			}
			set
			{
				if (value)
					((CloseableHeader)Header).Locked.Visibility = Visibility.Visible;
				else
					((CloseableHeader)Header).Locked.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Gets or sets the orderable flag
		/// </summary>
		public bool IsOrderable
		{
			get
			{
				// True only when both arrows are visible. Setting false collapses both arrows,
				// while setting true leaves their visibility as it is.
				if ((((CloseableHeader)Header).LeftButton.Visibility == Visibility.Visible) && (((CloseableHeader)Header).RightButton.Visibility == Visibility.Visible))
					return true;
				return false;
			}
			set
			{
				if (value)
				{
				}
				else
				{
					((CloseableHeader)Header).LeftButton.Visibility = Visibility.Collapsed;
					((CloseableHeader)Header).RightButton.Visibility = Visibility.Collapsed;
				}
			}
		}

		#endregion
	}
}
