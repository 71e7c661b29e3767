/*
 * Hosts one dashboard chart on a canvas and lets the user move, resize, copy, duplicate, export,
 * delete and edit it, while a timer refreshes its data. The ChartView held in m_oChartView is the
 * shared state: the View setter and both editor callbacks push it into the inner Chart, the
 * DataContext and the canvas position, and mouse-up writes the final geometry back into it before
 * asking the main page to save. Mouse handling runs as a small state machine: press picks drag or
 * a resize edge, move raises Moving or Resizing, and release clears the state. Context menu clicks
 * are dispatched by header text, and the editor dialogs on the main page report back through
 * one-shot Closing handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    /// <summary>
    /// Signature for Resizing, whose arguments carry the edge or corner fixed at mouse-down
    /// together with the current mouse event.
    /// </summary>
    public delegate void ResizingEventHandler(object sender, ResizingEventArgs e);

    public partial class ChartContainer : UserControl, IDisposable
    {
        public event EventHandler Removed;
        public event MouseButtonEventHandler Selected;
        public event MouseEventHandler Moving;
        public event ResizingEventHandler Resizing;
        public event EventHandler Duplicated;
        public event ExportedEventHandler Exported;

        /// <summary>
        /// Forwarded to the inner Chart by IsReadOnly; while set, timer refreshes, alert flashing
        /// and all mouse editing are skipped.
        /// </summary>
        private bool m_bIsReadOnly = false;
        /// <summary>
        /// Tracks whether the alert colours are showing, so that successive alert triggers
        /// alternate between alert and normal colours.
        /// </summary>
        private bool m_bIsAlerting = false;
        private bool m_bIsDragging = false;
        private bool m_bIsResizing = false;
        /// <summary>
        /// Chosen once at mouse-down and kept for the whole resize gesture, so moving the pointer
        /// off the edge does not change which side is resized.
        /// </summary>
        private Direction m_oResizingDirection = Direction.None;

        /// <summary>
        /// Root-relative pointer position at mouse-down, compared at mouse-up to decide whether
        /// anything actually moved and needs saving.
        /// </summary>
        private Point m_oPosition = new Point();
        private ContextMenu m_oContextMenu = new ContextMenu();
        private DispatcherTimer m_oUpdateDataTimer = null;
                
        private ChartView m_oChartView = new ChartView();

        /// <summary>
        /// Wires chart events and builds the menu before starting the timer; the first interval
        /// comes from the default ChartView and is reset when View is assigned.
        /// </summary>
        public ChartContainer()
        {
            InitializeComponent();
            Chart.RightClicked += OnChartRightClicked;
            Chart.RightClickedDataPoint += OnChartRightClickedDataPoint;
            Chart.AlertTriggered += OnChartAlertTriggered;
            Chart.AlertReset += OnChartAlertReset;
            Chart.DataUpdated += OnChartDataUpdated;
            CreateContextMenu();
            m_oUpdateDataTimer = new DispatcherTimer();
            m_oUpdateDataTimer.Tick += UpdateDataTick;
            // TimeSpan(hours, minutes, seconds), so RefreshRate is read as minutes: a RefreshRate
            // of 5 gives a five-minute tick.
            m_oUpdateDataTimer.Interval = new TimeSpan(0, m_oChartView.RefreshRate, 0);
            m_oUpdateDataTimer.Start();
        }

        /// <summary>
        /// Undoes every subscription made in the constructor and CreateContextMenu and stops the
        /// timer, so the timer no longer calls back into this control, then disposes the inner
        /// chart.
        /// </summary>
        public void Dispose()
        {
            foreach (object item in m_oContextMenu.Items)
            {
                // Separators were added without handlers, so only MenuItem entries need unhooking.
                if (item.GetType() == typeof(MenuItem))
                {
                    MenuItem menu = item as MenuItem;
                    menu.Click -= OnClickMenuItem;
                }
            }
            Chart.RightClicked -= OnChartRightClicked;
            Chart.RightClickedDataPoint -= OnChartRightClickedDataPoint;
            Chart.AlertTriggered -= OnChartAlertTriggered;
            Chart.AlertReset -= OnChartAlertReset;
            Chart.DataUpdated -= OnChartDataUpdated;
            m_oUpdateDataTimer.Stop();
            m_oUpdateDataTimer.Tick -= UpdateDataTick;
            Chart.Dispose();
        }

        public void Refresh()
        {
            UpdateData();
        }

        /// <summary>
        /// Turns off data point popups on both the XY and pie chart before the container is
        /// removed.
        /// </summary>
        public void PreDelete()
        {
            this.Chart.XYChart.EnableDataPointPopup = false;
            this.Chart.PieChart.EnableDataPointPopup = false;
        }

        #region Members

        public bool IsReadOnly
        {
            get
            {
                return m_bIsReadOnly;
            }
            set
            {
                m_bIsReadOnly = value;
                Chart.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Assigning a view refreshes the chart binding and timer first, then places and sizes the
        /// control on its parent Canvas from the view's stored geometry.
        /// </summary>
        public ChartView View
        {
            get
            {
                return m_oChartView;
            }
            set
            {
                m_oChartView = value;
                UpdateView();
                this.SetValue(Canvas.LeftProperty, (double)m_oChartView.Left);
                this.SetValue(Canvas.TopProperty, (double)m_oChartView.Top);
                this.SetValue(WidthProperty, (double)m_oChartView.Width);
                this.SetValue(HeightProperty, (double)m_oChartView.Height);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each header string here must match a branch in OnClickMenuItem exactly, because clicks
        /// are dispatched by comparing header text.
        /// </summary>
        private void CreateContextMenu()
        {
            MenuItem item = new MenuItem();
            item.Header = "Copy";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "Duplicate";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "Export Chart...";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);

            Separator separator = new Separator();
            m_oContextMenu.Items.Add(separator);

            item = new MenuItem();
            item.Header = "Delete";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);

            separator = new Separator();
            m_oContextMenu.Items.Add(separator);

            item = new MenuItem();
            item.Header = "Report...";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "Alert Properties...";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "Chart Properties...";
            item.Click += OnClickMenuItem;
            m_oContextMenu.Items.Add(item);
        }

        /// <summary>
        /// Stopping before changing the interval makes the countdown restart from the new
        /// RefreshRate instead of continuing the old one.
        /// </summary>
        private void UpdateView()
        {
            Chart.View = m_oChartView;
            // The view becomes the data context, so bindings in the control's markup read directly
            // from it.
            this.DataContext = m_oChartView;
            m_oUpdateDataTimer.Stop();
            m_oUpdateDataTimer.Interval = new TimeSpan(0, m_oChartView.RefreshRate, 0);
            m_oUpdateDataTimer.Start();
        }

        /// <summary>
        /// Classifies the pointer into an 8-pixel-wide-or-less resize zone: a 10-pixel band along
        /// each edge, with the 25 pixels nearest a corner counting as that corner. Edges are tested
        /// top, right, bottom, left, so overlapping bands resolve in that order. Example: Left 100,
        /// Top 50, size 300x200, local point (5, 100) becomes (105, 150); it misses the top band
        /// (50 to 60), the right (390 to 400) and the bottom (240 to 250), hits the left band (100
        /// to 110), and is outside both left corners, giving West.
        /// </summary>
        private Direction ProcessMousePosition(Point oCursorPosition)
        {
            Direction direction = Direction.None;

            
            double x = (double)this.GetValue(Canvas.LeftProperty);
            double y = (double)this.GetValue(Canvas.TopProperty);
            double z = x + (double)this.GetValue(ActualWidthProperty);
            double a = y + (double)this.GetValue(ActualHeightProperty);

            // Shifts the local point into canvas coordinates so it can be compared against the
            // same Left, Top, right (z) and bottom (a) bounds.
            oCursorPosition.X += x;
            oCursorPosition.Y += y;

            if (oCursorPosition.Y >= y && oCursorPosition.Y <= y + 10)
            {
                if (oCursorPosition.X >= x && oCursorPosition.X <= x + 25)
                {
                    direction = Direction.NorthWest;
                }
                else if (oCursorPosition.X <= z && oCursorPosition.X >= z - 25)
                {
                    direction = Direction.NorthEast;
                }
                else
                {
                    direction = Direction.North;
                }
            }
            else if (oCursorPosition.X <= z && oCursorPosition.X >= z - 10)
            {
                if (oCursorPosition.Y >= y && oCursorPosition.Y <= y + 25)
                {
                    direction = Direction.NorthEast;
                }
                else if (oCursorPosition.Y <= a && oCursorPosition.Y >= a - 25)
                {
                    direction = Direction.SouthEast;
                }
                else
                {
                    direction = Direction.East;
                }
            }
            else if (oCursorPosition.Y <= a && oCursorPosition.Y >= a - 10)
            {
                if (oCursorPosition.X >= x && oCursorPosition.X <= x + 25)
                {
                    direction = Direction.SouthWest;
                }
                else if (oCursorPosition.X <= z && oCursorPosition.X >= z - 25)
                {
                    direction = Direction.SouthEast;
                }
                else
                {
                    direction = Direction.South;
                }
            }
            else if (oCursorPosition.X >= x && oCursorPosition.X <= x + 10)
            {
                if (oCursorPosition.Y >= y && oCursorPosition.Y <= y + 25)
                {
                    direction = Direction.NorthWest;
                }
                else if (oCursorPosition.Y <= a && oCursorPosition.Y >= a - 25)
                {
                    direction = Direction.SouthWest;
                }
                else
                {
                    direction = Direction.West;
                }
            }
            
            // None means the pointer is inside the frame away from every edge, which callers treat
            // as a drag.
            return direction;
        }

        /// <summary>
        /// Puts the live view object under the application-wide "ChartView" resource key; the old
        /// entry is removed first so Add never meets an existing key.
        /// </summary>
        private void Copy()
        {
            if (Application.Current.Resources.Contains("ChartView"))
            {
                Application.Current.Resources.Remove("ChartView");
            }
            Application.Current.Resources.Add("ChartView", m_oChartView);
        }

        #endregion

        #region Control Event Handlers - Auto Update Timer

        /// <summary>
        /// The timer is stopped before queuing the refresh and restarted by UpdateDataFromTimer
        /// afterwards, so refreshes never overlap and the next interval counts from after the
        /// refresh. In read-only mode the timer keeps ticking but nothing is refreshed.
        /// </summary>
        private void UpdateDataTick(object sender, EventArgs e)
        {
            if (!m_bIsReadOnly)
            {
                m_oUpdateDataTimer.Stop();
                SmartDispatcher.BeginInvoke(() => UpdateDataFromTimer());
            }
        }

        /// <summary>
        /// Refreshes only when the main page is not in slideshow mode and this chart's ID is on the
        /// current page; the timer restarts in every case so checks resume on the next tick.
        /// </summary>
        private void UpdateDataFromTimer()
        {
            if (!App.GetMainPage().IsSlideshowMode)
            {
                if (App.GetMainPage().IsChartOnCurrentPage(this.Chart.View.ID))
                {
                    UpdateData();
                }
            }
            m_oUpdateDataTimer.Start();
        }

        /// <summary>
        /// Shared by the timer and the public Refresh; stamps the refresh time in 12-hour form, for
        /// example 3:07:09 PM.
        /// </summary>
        private void UpdateData()
        {
            Chart.Refresh();
            CountdownUpdate.Text = string.Format("{0:h:mm:ss tt}", DateTime.Now);
        }

        #endregion Control Event Handlers - Auto Update Timer

        #region Control Event Handlers

        #region Context Menu

        private void OnClickMenuItem(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            string header = (string)item.Header;
            // A report needs a "Standard" report type and either a work order chart name or a
            // ReportSql, which OnChartDataUpdated fills from drilldown data.
            if (header == "Report...")
            {
                if (m_oChartView.WorkOrderChart.ReportType == "Standard")
                {
                    if (!string.IsNullOrEmpty(m_oChartView.WorkOrderChart.Name) || !string.IsNullOrEmpty(m_oChartView.ReportSql))
                    {
                        App.GetMainPage().ChartReport.View = m_oChartView;
                        App.GetMainPage().ChartReport.Show();
                    }
                    else
                    {
                        MessageBox.Show("Reports cannot be generated for this chart.", "Reports Notice", MessageBoxButton.OK);
                    }
                }
                else
                {
                    MessageBox.Show(string.Format("Reports cannot be generated for '{0}' charts.", m_oChartView.WorkOrderChart.ReportType), "Reports Notice", MessageBoxButton.OK);
                }
            }
            else if (header == "Alert Properties...")
            {
                // The editor dialog is shared through the main page, so the Closing handler is
                // attached per opening and removed in OnClosingAlertEditor itself.
                App.GetMainPage().AlertEditor.Closing += OnClosingAlertEditor;
                ChartView oChartView = new ChartView(m_oChartView);
                // The editor receives an AlertView built from a new ChartView rather than
                // m_oChartView itself; the result is copied back only when the dialog is accepted.
                App.GetMainPage().AlertEditor.View = new AlertView(oChartView.Alert);
                App.GetMainPage().AlertEditor.Show();
            }
            else if (header == "Chart Properties...")
            {
                App.GetMainPage().ChartEditor.Closing += OnClosingChartEditor;
                ChartView oChartView = new ChartView(m_oChartView);
                // The editor works on a fixed 550 by 500 copy; OnClosingChartEditor restores the
                // dashboard size after copying the result back.
                oChartView.Width = 550;
                oChartView.Height = 500;
                App.GetMainPage().ChartEditor.ChartView = oChartView;
                App.GetMainPage().ChartEditor.oChart.Refresh();
                App.GetMainPage().ChartEditor.Show();
            }
            else if (header == "Copy")
            {
                Copy();
            }
            else if (header == "Duplicate")
            {
                // Duplicate places this view on the shared "ChartView" resource first and then
                // raises Duplicated.
                Copy();
                if (Duplicated != null)
                {
                    Duplicated(this, new EventArgs());
                }
            }
            else if (header == "Export Chart...")
            {
                var dialog = App.GetMainPage().ExportDialog;
                dialog.DefaultFileName = "Chart.ddc";
                dialog.DefaultExt = "ddc";
                dialog.Filter = "Charts | *.ddc";
                // ShowDialog returns a nullable bool that is cast directly; only a confirmed
                // dialog raises Exported, which passes just the chart ID.
                if ((bool)dialog.ShowDialog())
                {
                    if (Exported != null)
                    {
                        Exported(View.ID);
                    }
                }
            }
            else if (header == "Delete")
            {
                // Removed is raised only after the user confirms with OK; popups are switched off
                // first through PreDelete.
                if (MessageBox.Show("Are you sure you want to delete this chart?", "Confirm Delete", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    PreDelete();
                    if (Removed != null)
                    {
                        Removed(this, new EventArgs());
                    }
                }
            }
        }

        private void OnClosingChartEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unhooking first keeps one subscription per opening, since the same editor instance
            // is reused for other charts.
            App.GetMainPage().ChartEditor.Closing -= OnClosingChartEditor;
            ChartEditor editor = sender as ChartEditor;
            if (editor.DialogResult.HasValue)
            {
                if (editor.DialogResult.Value)
                {
                    // Width and height are saved before Copy and restored afterwards, so the
                    // editor's 550 by 500 working size does not replace the chart's size on the
                    // dashboard.
                    double height = m_oChartView.Height;
                    double width = m_oChartView.Width;
                    m_oChartView.Copy(editor.ChartView);
                    m_oChartView.Height = height;
                    m_oChartView.Width = width;
                    UpdateView();
                    // The chart ignored the changes made while copying: it reloads and redraws.
                    m_oChartView.Refresh();
                    // Saves Chart.View, which UpdateView has just set to m_oChartView.
                    App.GetMainPage().SaveChartChanges(Chart.View);
                }
            }
        }

        private void OnClosingAlertEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.GetMainPage().AlertEditor.Closing -= OnClosingAlertEditor;
            AlertEditor editor = sender as AlertEditor;
            if (editor.DialogResult.HasValue)
            {
                if (editor.DialogResult.Value)
                {
                    // A new AlertView built from the editor's view is stored, rather than the
                    // editor's own object.
                    m_oChartView.Alert = new AlertView(editor.View);
                    // If flashing is now off, the normal background is restored at once, because
                    // OnChartAlertTriggered only changes colours while IsFlash is set.
                    if (!m_oChartView.Alert.IsFlash)
                    {
                        OnChartAlertReset(this, new EventArgs());
                    }
                    UpdateView();
                    App.GetMainPage().SaveChartChanges(Chart.View);
                }
            }
        }

        #endregion Context Menu

        #region Chart Event Handlers

        private void OnChartDataUpdated(object sender, ChartDataUpdatedEventArgs e)
        {
            // Any non-empty drilldown query from the chart becomes the view's ReportSql, which
            // later enables the Report menu entry.
            if (e.ChartData.Drilldown != string.Empty)
            {
                View.ReportSql = e.ChartData.Drilldown;
            }
            if (e.ChartData.Dictionary != null)
            {
                // The "IncomeStatementMonth" entry, when present, becomes the view's extra title.
                if (e.ChartData.Dictionary.ContainsKey("IncomeStatementMonth"))
                {
                    View.ExtraTitle = e.ChartData.Dictionary["IncomeStatementMonth"];
                }
            }
        }
        #endregion

        /// <summary>
        /// This method gets called anytime the user left mouse clicks.   
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Mouse Event Arguments.</param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Editing gestures need both this control and the application to be editable.
            if (!m_bIsReadOnly && !App.IsViewOnly)
            {
                // If the inner Chart is under the pointer, the click belongs to the chart, so only
                // the frame around it starts a drag or resize.
                var objects = VisualTreeHelper.FindElementsInHostCoordinates(e.GetSafePosition(App.GetMainPage()), ChartHolder);
                if (objects.Contains(this.Chart))
                {
                    return;
                }

                // While the chart is drilling, a frame click only ends drilling and starts no
                // gesture.
                if (Chart.IsDrilling)
                {
                    Chart.IsDrilling = false;
                }
                else
                {
                    if (Selected != null)
                    {
                        Selected(this, e);
                    }
                    // The chart is hidden and the mouse captured for the whole gesture, so move
                    // and release events keep reaching this control even outside its bounds.
                    m_oPosition = e.GetPosition(null);
                    this.CaptureMouse();
                    Chart.Visibility = Visibility.Collapsed;
                    // The edge under the pointer chooses the gesture: any direction means resize
                    // with a matching arrow cursor, None means drag with a hand cursor.
                    Direction direction = ProcessMousePosition(e.GetPosition(this));
                    m_oResizingDirection = direction;
                    if (direction == Direction.North)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNS;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.NorthEast)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.East)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeWE;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.SouthEast)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.South)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNS;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.SouthWest)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.West)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeWE;
                        m_bIsResizing = true;
                    }
                    else if (direction == Direction.NorthWest)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                        m_bIsResizing = true;
                    }
                    else
                    {
                        this.Cursor = System.Windows.Input.Cursors.Hand;
                        m_bIsDragging = true;
                    }
                }
            }
        }

        /// <summary>
        /// This method gets called anytime the user releases the left mouse button (releases the left click).
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Mouse Event Arguments.</param>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends either gesture by showing the chart again, clearing both flags and the
            // direction, and releasing capture.
            if (!m_bIsReadOnly && !App.IsViewOnly)
            {
                if (m_bIsDragging || m_bIsResizing)
                {
                    Chart.Visibility = Visibility.Visible;
                    m_bIsDragging = false;
                    m_bIsResizing = false;
                    m_oResizingDirection = Direction.None;
                    this.ReleaseMouseCapture();
                    // The new geometry is read back from the canvas and actual size, so whatever
                    // changes Moving or Resizing subscribers made are stored in the view.
                    m_oChartView.Left = (double)this.GetValue(Canvas.LeftProperty);
                    m_oChartView.Top = (double)this.GetValue(Canvas.TopProperty);
                    m_oChartView.Width = (double)this.GetValue(ActualWidthProperty);
                    m_oChartView.Height = (double)this.GetValue(ActualHeightProperty);

                    // A press and release at the same root position saves nothing, so a plain
                    // click to select the chart does not trigger a save.
                    if (m_oPosition != e.GetPosition(null))
                    {
                        App.GetMainPage().SaveChartChanges(m_oChartView);
                    }
                }
            }
        }

        /// <summary>
        /// This method gets called anytime the user presses the right mouse button (right click).
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Mouse Event Arguments.</param>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_bIsReadOnly && !App.IsViewOnly)
            {
                // Handling the event stops it bubbling further, so only this control's context
                // menu opens.
                e.Handled = true;
                if (!App.IsViewOnly)
                {
                    m_oContextMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Right clicks on the chart surface open the same context menu as right clicks on the
        /// frame, under the same editability checks.
        /// </summary>
        private void OnChartRightClicked(object sender, EventArgs e)
        {
            if (!m_bIsReadOnly && !App.IsViewOnly)
            {
                m_oContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// A right click on a data point closes the context menu and opens the report in drilldown
        /// mode instead; unlike the menu, this runs even when read-only.
        /// </summary>
        private void OnChartRightClickedDataPoint(object sender, EventArgs e)
        {
            m_oContextMenu.IsOpen = false;
            if (m_oChartView.WorkOrderChart.ReportType == "Standard")
            {
                App.GetMainPage().ChartReport.Title = "Chart Report - " + m_oChartView.Title;
                App.GetMainPage().ChartReport.ReportDrilldown = true;
                App.GetMainPage().ChartReport.View = m_oChartView;
                App.GetMainPage().ChartReport.Show();
            }
            else
            {
                MessageBox.Show(string.Format("Cannot drill down into '{0}' charts.", m_oChartView.WorkOrderChart.ReportType), "Drilldown Notice", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Only acts when flashing is enabled. Each trigger flips the colours: if the chart is
        /// alerting and the alert colours are not showing, both background stops take the alert
        /// colour, otherwise both return to the view's normal colours. For example, three triggers
        /// while alerting give alert, normal, alert, which produces the flash.
        /// </summary>
        private void OnChartAlertTriggered(object sender, EventArgs e)
        {
            BaseChart alert = sender as BaseChart;
            if (!m_bIsReadOnly)
            {
                if (m_oChartView.Alert.IsFlash)
                {
                    if (!m_bIsAlerting && alert.IsAlerting)
                    {
                        m_bIsAlerting = true;
                        Background1.Color = ColorConstants.GetColor(m_oChartView.Alert.Background);
                        Background2.Color = ColorConstants.GetColor(m_oChartView.Alert.Background);
                    }
                    else
                    {
                        m_bIsAlerting = false;
                        Background1.Color = ColorConstants.GetColor(m_oChartView.Background1);
                        Background2.Color = ColorConstants.GetColor(m_oChartView.Background2);
                    }
                }
            }
        }

        /// <summary>
        /// Restores both background stops unconditionally; also called directly when an edited
        /// alert has flashing turned off.
        /// </summary>
        private void OnChartAlertReset(object sender, EventArgs e)
        {
            Background1.Color = ColorConstants.GetColor(m_oChartView.Background1);
            Background2.Color = ColorConstants.GetColor(m_oChartView.Background2);
        }

        /// <summary>
        /// Dragging and resizing only raise Moving and Resizing; this control does not reposition
        /// itself here, and its final geometry is read back on mouse-up.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_bIsReadOnly && !App.IsViewOnly)
            {
                if (m_bIsDragging)
                {
                    if (Moving != null)
                    {
                        Moving(this, e);
                    }
                }
                else if (m_bIsResizing)
                {
                    if (Resizing != null)
                    {
                        // Uses the direction fixed at mouse-down, not the current pointer
                        // position.
                        Resizing(this, new ResizingEventArgs(m_oResizingDirection, e));
                    }
                }
                else
                {
                    // With no gesture active, the cursor previews what a press at this point would
                    // do, using the same direction-to-cursor mapping as OnMouseLeftButtonDown.
                    Direction direction = ProcessMousePosition(e.GetPosition(this));
                    if (direction == Direction.North)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNS;
                    }
                    else if (direction == Direction.NorthEast)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                    }
                    else if (direction == Direction.East)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                    else if (direction == Direction.SouthEast)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    }
                    else if (direction == Direction.South)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNS;
                    }
                    else if (direction == Direction.SouthWest)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                    }
                    else if (direction == Direction.West)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                    else if (direction == Direction.NorthWest)
                    {
                        this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    }
                    else
                    {
                        this.Cursor = System.Windows.Input.Cursors.Hand;
                    }
                }
            }
        }

        #endregion Control Event Handlers
    }
}
