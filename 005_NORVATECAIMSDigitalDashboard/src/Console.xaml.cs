/*
 * Shows the main page's client request log in a child window: two grids (all details and errors
 * only) and five running totals. Opening the window fills the view at once and starts a 5-second
 * timer. Each tick stops the timer and queues a Refresh through SmartDispatcher, and Refresh
 * starts the timer again, so one refresh finishes before the next countdown begins. Closing stops
 * the timer. F10 sends a "ThrowServerError" request, and the Clear action empties the client's
 * detail log before refreshing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NORVATEC.AIMS.DigitalDashboard;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public partial class Console : ChildWindow
	{
		#region Attributes

		/// <summary>
		/// Created in the constructor, started on open, stopped on each tick and on closing, and
		/// started again at the end of Refresh.
		/// </summary>
		private DispatcherTimer m_oRefreshTimer = null;

		#endregion

		#region Constructors

		public Console()
		{
			InitializeComponent();

			m_oRefreshTimer = new DispatcherTimer();
			m_oRefreshTimer.Tick += OnRefreshTick;
			// The interval is 5 seconds, given as hours, minutes and seconds.
			m_oRefreshTimer.Interval = new TimeSpan(0, 0, 5);

			// Each column binds to a Text-prefixed property of an item in the client's Details
			// collection. The Errors grid below gets the same seven columns for the client's
			// Errors collection.
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextStart"), Header = "Request Start" });
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextFinish"), Header = "Response Finish" });
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextElapsed"), Header = "Elapsed" });
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextRequest"), Header = "Request" });
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextRequestSize"), Header = "Request Size" });
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextResponseSize"), Header = "Response Size" });
			Details.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextException"), Header = "Error/Exception" });

			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextStart"), Header = "Request Start" });
			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextFinish"), Header = "Response Finish" });
			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextElapsed"), Header = "Elapsed" });
			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextRequest"), Header = "Request" });
			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextRequestSize"), Header = "Request Size" });
			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextResponseSize"), Header = "Response Size" });
			Errors.Columns.Add(new DataGridTextColumn { Binding = new System.Windows.Data.Binding("TextException"), Header = "Error/Exception" });
		}

		#endregion
		#region On Open/Close Methods

		protected override void OnOpened()
		{
			base.OnOpened();

			// Fills the grids before the first tick, so the window is not empty for its first 5
			// seconds.
			Refresh();

			m_oRefreshTimer.Start();
		}

		/// <summary>
		/// happens when the window is closing
		/// </summary>
		/// <param name="e">the event arguments</param>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);

			m_oRefreshTimer.Stop();
		}

		#endregion

		private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Only F10 does anything here: it asks the client to process "ThrowServerError" with
			// null for the other three arguments.
			if (e.Key == System.Windows.Input.Key.F10)
				App.GetMainPage().Client.Process("ThrowServerError", null, null, null);
		}
		private void OnRefreshTick(object sender, EventArgs e)
		{
			// Stopping the timer here means no further tick can fire until Refresh starts it
			// again, so ticks do not pile up while the refresh waits on the dispatcher.
			m_oRefreshTimer.Stop();

			SmartDispatcher.BeginInvoke(() => Refresh());
		}
		/// <summary>
		/// Public entry point that only refreshes the view. Its name ties it to the
		/// "ThrowServerError" request sent on F10.
		/// </summary>
		public void ThrowServerErrorCompleted()
		{
			Refresh();
		}
		private void Refresh()
		{
			// Clearing ItemsSource first makes the grid rebind even when the client returns the
			// same collection instance, so rows added since the last refresh appear.
			Details.ItemsSource = null;
			Details.ItemsSource = App.GetMainPage().Client.Details;

			Errors.ItemsSource = null;
			Errors.ItemsSource = App.GetMainPage().Client.Errors;

			// The totals are assigned straight to Text, so the client supplies them as ready-made
			// strings.
			TotalRequests.Text = App.GetMainPage().Client.TotalRequests;
			TotalRequestsCompleted.Text = App.GetMainPage().Client.TotalRequestsCompleted;
			TotalRequestsFailed.Text = App.GetMainPage().Client.TotalRequestsFailed;
			TotalSizeRequested.Text = App.GetMainPage().Client.TotalSizeRequested;
			TotalSizeReceived.Text = App.GetMainPage().Client.TotalSizeReceived;

			// Starts the timer only if it is not already running, so this covers the restart after
			// a tick and also the refreshes from opening, clearing and ThrowServerErrorCompleted.
			if (!m_oRefreshTimer.IsEnabled)
				m_oRefreshTimer.Start();
		}
		private void OnClear(object sender, RoutedEventArgs e)
		{
			// The client empties its detail log, and the refresh then shows the emptied grid and
			// the updated totals.
			App.GetMainPage().Client.ClearDetails();

			Refresh();
		}
	}
}
