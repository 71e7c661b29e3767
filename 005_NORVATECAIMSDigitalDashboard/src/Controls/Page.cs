/*
 * Shows one dashboard page as a canvas on which chart containers can be added, selected, dragged,
 * resized, deleted, copied and pasted, all snapped to a 10-unit grid. The page view held in
 * m_oPageView is the model: charts are added to or removed from it, and every container on the
 * canvas is built from one of its ChartViews. Mouse handlers record the chart's cell position and
 * the cursor's cell at the press, then moving and resizing apply the cursor's later cell change to
 * those values. The right-click menu sends each command by its header text, and the dashboard
 * picker's Closing handler sends copy or share requests through the main page's client. The
 * Completed callbacks then take the results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
	public partial class Page : UserControl, IDisposable
    {
        #region Fields (14) 

        private bool m_bIsReadOnly = false;
        /// <summary>
        /// Size in pixels of one grid cell. Grid lines, snapping, default chart sizes and position
        /// limits all scale from it.
        /// </summary>
        private int m_iGridSize = 10;
        private ContextMenu m_oContextMenu = new ContextMenu();
        private ContextMenu m_oSelectChartMenu = new ContextMenu();
        /// <summary>
        /// The dialog for picking a target user and dashboard, kept for the page's lifetime. Its
        /// Mode and selections are read again when it closes and when the copy or share results
        /// return.
        /// </summary>
        private SelectDashboard m_oSelectDashboard = new SelectDashboard();
        /// <summary>
        /// Holds the grid lines. The constructor adds it to the canvas once, and showing or hiding
        /// the grid only redraws it or changes its opacity.
        /// </summary>
        private Canvas m_oGrid = new Canvas();
        /// <summary>
        /// A default page view, so members can run before View is assigned. LoadCharts reads
        /// whatever View holds, so View should be set first.
        /// </summary>
        private PageView m_oPageView = new PageView();

		#endregion Fields 

		#region Constructors (1) 

        public Page()
		{
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(OnLoaded);
            // The picker is shown several times but hooked once here, and unhooked in Dispose.
            this.m_oSelectDashboard.Closing += new EventHandler<CancelEventArgs>(OnClosingSelectDashboard);
            this.Canvas.Children.Add(this.m_oGrid);
		}

		#endregion Constructors 

		#region Events (2) 

        /// <summary>
        /// Duplicated is raised only by Duplicate(). Exported carries the page ID after the user
        /// picks a target in the save dialog.
        /// </summary>
        public event EventHandler Duplicated = null;
        public event ExportedEventHandler Exported = null;

		#endregion Events 

		#region Methods (31) 

		// Public Methods (4) 

        public void Dispose()
        {
            // Removing a new delegate works because delegates compare by target and method, so
            // this detaches the handler CreateContextMenu attached.
            foreach (object oItem in this.m_oContextMenu.Items)
            {
                if (oItem.GetType() == typeof(MenuItem))
                {
                    MenuItem oMenuItem = oItem as MenuItem;
                    oMenuItem.Click -= new RoutedEventHandler(OnClickMenuItem);
                }
            }

            foreach (UIElement oChild in this.Canvas.Children)
            {
                // The exact type check skips the grid canvas and the Line shapes, and would also
                // skip any subclass of ChartContainer.
                if (oChild.GetType() == typeof(ChartContainer))
                {
                    ChartContainer oChart = oChild as ChartContainer;
                    oChart.Dispose();
                }
            }

            this.m_oSelectDashboard.Closing -= new EventHandler<CancelEventArgs>(OnClosingSelectDashboard);
        }

        /// <summary>
        /// Builds one container per ChartView already in the page view, then lets the page view set
        /// up its charts once all of them are on the canvas.
        /// </summary>
        public void LoadCharts()
        {
            foreach (ChartView oView in this.m_oPageView.GetCharts())
            {
                this.LoadChart(oView);
            }

            this.m_oPageView.InitializeChartViews();
        }

        public void RefreshCharts()
        {
            foreach (UIElement oChild in this.Canvas.Children)
            {
                if (oChild.GetType() == typeof(ChartContainer))
                {
                    ChartContainer oChart = oChild as ChartContainer;
                    oChart.Refresh();
                }
            }
        }

        #region Callback Methods (3) 

        public void CopyPageCompleted(Guid oID)
        {
            // The picker's selections are read when the result arrives, so they must still hold
            // the user and dashboard chosen when the request was sent.
            CodeItem oUser = this.m_oSelectDashboard.Users.SelectedValue as CodeItem;
            CodeItem oDashboard = this.m_oSelectDashboard.Dashboards.SelectedValue as CodeItem;

            // Guid.Empty marks a failed copy. Any other ID means the new page exists.
            if (oID != Guid.Empty)
            {
                MessageBox.Show(string.Format("The page has been copied to {0}'s dashboard '{1}'.", oUser.Name, oDashboard.Name), "Page Copied Successfully", MessageBoxButton.OK);

                // A copy into the current user's own dashboard is shown only after the main page
                // reloads.
                if (oUser.Name == App.CurrentUser)
                {
                    App.GetMainPage().Reload();
                }
            }
            else
            {
                MessageBox.Show(string.Format("There was an error copying the page to {0}'s '{1}'.", oUser.Name, oDashboard.Name), "Page Copy Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Turns the imported model into a ChartView through the main page, adds it to this page's
        /// view, builds its container, then loads its data and draws it. This mirrors what
        /// CreateChart does for a brand-new chart.
        /// </summary>
        public void ImportChartCompleted(ChartModel oChartModel)
        {
            ChartView oView = App.GetMainPage().LoadChart(oChartModel);
            this.View.AddChart(oView);
            ChartContainer oChart = this.LoadChart(oView);

            oChart.Chart.UpdateChartData();
            oChart.Chart.UpdateChartUI();
        }

        public void SharePageCompleted(Guid oID)
        {
            CodeItem oUser = this.m_oSelectDashboard.Users.SelectedValue as CodeItem;
            CodeItem oDashboard = this.m_oSelectDashboard.Dashboards.SelectedValue as CodeItem;

            if (oID != Guid.Empty)
            {
                MessageBox.Show(string.Format("The page has been shared with {0}'s dashboard '{1}'.", oUser.Name, oDashboard.Name), "Page Shared Successfully", MessageBoxButton.OK);
            }
            else
            {
                MessageBox.Show(string.Format("There was an error sharing the page with {0}'s dashboard '{1}'.", oUser.Name, oDashboard.Name), "Page Share Error", MessageBoxButton.OK);
            }
        }

        #endregion Callback Methods 

        #region Local Methods (24) 

        /// <summary>
        /// Rebuilds the right-click menu from scratch. OnClickMenuItem chooses the action by
        /// comparing header strings, so a header changed here must be changed there too. Every item
        /// except Show Grid is enabled only when the page view's CanEdit is true, read at build
        /// time.
        /// </summary>
        private void CreateContextMenu()
        {
            this.m_oContextMenu.Items.Clear();

            MenuItem oMenuItem;

            oMenuItem = new MenuItem();
            oMenuItem.Header = "New Chart...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Import Chart...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Paste Chart";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Select Chart...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            Separator oSeparatorChart = new Separator();
            this.m_oContextMenu.Items.Add(oSeparatorChart);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Copy To...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Share With...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Export Page...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            Separator oSeparatorGrid = new Separator();
            this.m_oContextMenu.Items.Add(oSeparatorGrid);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Show Grid";
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);

            oMenuItem = new MenuItem();
            // The label shows the action the click will take, based on the lock state when the
            // menu is built. OnClickMenuItem then flips it after each click.
            if (this.View.IsLocked) { oMenuItem.Header = "Unlock"; } else { oMenuItem.Header = "Lock"; }            
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);
            
            Separator oSeparatorPage = new Separator();
            this.m_oContextMenu.Items.Add(oSeparatorPage);

            oMenuItem = new MenuItem();
            oMenuItem.Header = "Page Properties...";
            oMenuItem.IsEnabled = this.m_oPageView.CanEdit;
            oMenuItem.Click += new RoutedEventHandler(OnClickMenuItem);
            this.m_oContextMenu.Items.Add(oMenuItem);
        }

        private ChartContainer CreateChart()
        {
            return this.CreateChart(null);
        }

        /// <summary>
        /// With null, makes a new 500 by 500 column chart (10 × 50) with the default palette.
        /// Otherwise clones the given view and gives it a new ID, so the pasted chart does not
        /// share the original's identity. Either way the view goes into the page model, gets a
        /// container, and is saved through the main page.
        /// </summary>
        private ChartContainer CreateChart(ChartView oView)
        {
            bool bIsNewChart = false;

            if (oView == null)
            {
                bIsNewChart = true;

                oView = new ChartView();
                oView.ChartType = "Column";
                oView.Palette = App.GetPalette(string.Empty).PaletteName;
                oView.Width = m_iGridSize * 50;
                oView.Height = m_iGridSize * 50;
                // Starts new charts at a z-order of 1000, above the 999 that selection gives.
                oView.ZIndex = 1000;
            }
            else
            {
                oView = new ChartView(oView);
                oView.ID = Guid.NewGuid();
            }

            this.m_oPageView.AddChart(oView);

            ChartContainer oChart = this.LoadChart(oView);

            // Refresh Chart data and UI
            if (bIsNewChart)
            {
                oChart.Chart.UpdateChartData();
                oChart.Chart.UpdateChartUI();
            }

            App.GetMainPage().SaveChartChanges(oView);

            return oChart;
        }

        /// <summary>
        /// Records the chart's ID in App.DeletedCharts before taking it out of the model and the
        /// canvas. It then passes the removed view to SaveChartChanges.
        /// </summary>
        private void DeleteChart(ChartContainer oChart)
        {
            App.DeletedCharts.Add(oChart.View.ID);

            this.m_oPageView.RemoveChart(oChart.View);
            this.Canvas.Children.Remove(oChart);

            App.GetMainPage().SaveChartChanges(oChart.View);
        }

        /// <summary>
        /// Redraws the grid to the canvas's current size. Lines start at 0 and step by the cell
        /// size up to and including the edge. For example, a canvas 35 high gets horizontal lines
        /// at 0, 10, 20 and 30.
        /// </summary>
        private void DrawGrid()
        {
            this.m_oGrid.Children.Clear();

            for (int i = 0; i <= this.Canvas.ActualHeight; i += m_iGridSize)
            {
                Line oLine = new Line();
                oLine.Stroke = new SolidColorBrush(Colors.Gray);
                oLine.StrokeThickness = 1;
                oLine.X1 = 0;
                oLine.Y1 = i;
                oLine.X2 = this.Canvas.ActualWidth;
                oLine.Y2 = i;
                this.m_oGrid.Children.Add(oLine);
            }

            for (int i = 0; i <= this.Canvas.ActualWidth; i += m_iGridSize)
            {
                Line oLine = new Line();
                oLine.Stroke = new SolidColorBrush(Colors.Gray);
                oLine.StrokeThickness = 1;
                oLine.X1 = i;
                oLine.Y1 = 0;
                oLine.X2 = i;
                oLine.Y2 = this.Canvas.ActualHeight;
                this.m_oGrid.Children.Add(oLine);
            }
        }

        private void Duplicate()
        {
            if (this.Duplicated != null)
            {
                this.Duplicated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Creates a container for an existing view and subscribes this page to all of the
        /// container's edit events. It then adds the container to the canvas. It does not touch the
        /// page model.
        /// </summary>
        private ChartContainer LoadChart(ChartView oView)
        {
            ChartContainer oChart = new ChartContainer();
            oChart.Removed += new EventHandler(OnRemovedChart);
            oChart.Duplicated += new EventHandler(OnDuplicatedChart);
            oChart.Exported += new ExportedEventHandler(OnExportedChart);
            oChart.Selected += new MouseButtonEventHandler(OnSelectedChart);
            oChart.Moving += new MouseEventHandler(OnMovingChart);
            oChart.Resizing += new ResizingEventHandler(OnResizingChart);
            oChart.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDownChart);
            // A 200 by 200 starting size, set before the view is assigned.
            oChart.Width = m_iGridSize * 20;
            oChart.Height = m_iGridSize * 20;
            oChart.View = oView;

            // Containers are made read-only from the page view's CanEdit, not from this control's
            // IsReadOnly.
            if (!m_oPageView.CanEdit)
            {
                oChart.IsReadOnly = true;
            }

            this.Canvas.Children.Add(oChart);

            return oChart;
        }

        /// <summary>
        /// Pastes whatever chart view the Ctrl+C handler last stored in the application resources
        /// under "ChartView". It does nothing if none is stored. The copy goes through CreateChart,
        /// so it gets a new ID and is saved.
        /// </summary>
        private void PasteChart()
        {
            ChartView oCopiedChart = Application.Current.Resources["ChartView"] as ChartView;

            if (oCopiedChart != null)
            {
                ChartContainer oChart = this.CreateChart(oCopiedChart);
                oChart.Chart.UpdateChartData();
            }
        }

		// Event Handlers (25) 

        private void OnClickMenuItem(object sender, RoutedEventArgs e)
        {
            MenuItem oMenuItem = sender as MenuItem;

            // The header text is the command key for every item in the page menu.
            string sHeader = (string)oMenuItem.Header;

            if (sHeader == "Lock")
            {
                // The lock is set both on the page view and on the main page's current tab, so the
                // tab also reflects it.
                this.View.IsLocked = true;
                App.GetMainPage().CurrentTab.IsLocked = true;
                oMenuItem.Header = "Unlock";
            }
            else if (sHeader == "Unlock")
            {
                this.View.IsLocked = false;
                App.GetMainPage().CurrentTab.IsLocked = false;
                oMenuItem.Header = "Lock";
            }
            else if (sHeader == "Page Properties...")
            {
                // The editor works on a temporary page view holding only the three background
                // values. A cancelled edit leaves the real page untouched, and OnClosedPageEditor
                // copies the values back only on OK.
                PageView oTempPageView = new PageView();

                oTempPageView.Background1 = this.m_oPageView.Background1;
                oTempPageView.Background2 = this.m_oPageView.Background2;
                oTempPageView.IsBackgroundTwoTone = this.m_oPageView.IsBackgroundTwoTone;

                PageEditor oEditor = new PageEditor();
                oEditor.Closed += new EventHandler(OnClosedPageEditor);
                oEditor.PageView = oTempPageView;
                oEditor.Show();
            }
            else if (sHeader == "New Chart...")
            {
                this.CreateChart();
            }
            else if (sHeader == "Import Chart...")
            {
                OpenFileDialog oDialog = App.GetMainPage().ImportDialog;
                oDialog.Filter = "Charts | *.ddc";

                // ShowDialog returns a nullable bool, and .Value is read directly. An empty file
                // sends no request.
                if (oDialog.ShowDialog().Value)
                {
                    string sData = string.Empty;

                    using (StreamReader oReader = oDialog.File.OpenText())
                    {
                        sData = oReader.ReadToEnd();
                    }

                    if (sData != string.Empty)
                    {
                        Dictionary<string, object> oProperties = new Dictionary<string, object>();
                        // The import request carries this page's ID and the raw file text. The
                        // chart is added when a ChartModel comes back to ImportChartCompleted.
                        oProperties.Add("ID", View.ID);
                        oProperties.Add("Data", sData);
                        App.GetMainPage().Client.Process("ImportChart", oProperties, null, null);
                    }
                }
            }
            else if (sHeader == "Copy To...")
            {
                // Mode tells OnClosingSelectDashboard which request to send after the user
                // confirms.
                this.m_oSelectDashboard.Mode = "Copy";
                this.m_oSelectDashboard.Show();
            }
            else if (sHeader == "Share With...")
            {
                this.m_oSelectDashboard.Mode = "Share";
                this.m_oSelectDashboard.Show();
            }
            else if (sHeader == "Export Page...")
            {
                SaveFileDialog oDialog = App.GetMainPage().ExportDialog;
                oDialog.DefaultFileName = "Page.ddp";
                oDialog.DefaultExt = "ddp";
                oDialog.Filter = "Pages | *.ddp";

                // This page writes no file here. It only reports the page ID through Exported
                // after the user picks a target.
                if (oDialog.ShowDialog().Value)
                {
                    if (this.Exported != null)
                    {
                        this.Exported(this.View.ID);
                    }
                }
            }
            else if (sHeader == "Paste Chart")
            {
                this.PasteChart();
            }
            else if (sHeader == "Select Chart...")
            {
                // The chart list is rebuilt on every open, sorted by title. OnSelectChartMenuItem
                // later finds the chart by that same title text.
                this.m_oSelectChartMenu.Items.Clear();

                if (this.m_oPageView.GetCharts().Count > 0)
                {
                    foreach (ChartView oView in this.m_oPageView.GetCharts().OrderBy(a => a.Title))
                    {
                        MenuItem oChartMenuItem = new MenuItem();
                        oChartMenuItem.Header = oView.Title;
                        oChartMenuItem.IsEnabled = this.m_oPageView.CanEdit;
                        oChartMenuItem.Click += new RoutedEventHandler(OnSelectChartMenuItem);
                        this.m_oSelectChartMenu.Items.Add(oChartMenuItem);
                    }

                    this.m_oSelectChartMenu.IsOpen = true;
                }
                else
                {
                    MessageBox.Show("There are currently no charts to select on this page.", "No Charts", MessageBoxButton.OK);
                }
            }
            else if (sHeader == "Show Grid")
            {
                // The grid is redrawn only when shown, so it matches the canvas size at that
                // moment. Hiding only makes it transparent and leaves the lines in place.
                this.DrawGrid();
                oMenuItem.Header = "Hide Grid";
                this.m_oGrid.Opacity = 1f;
            }
            else if (sHeader == "Hide Grid")
            {
                oMenuItem.Header = "Show Grid";
                this.m_oGrid.Opacity = 0f;
            }
        }

        /// <summary>
        /// Requests are sent only when the picker closes with a DialogResult of true. A dashboard
        /// code that is not a Guid makes Guid.Parse throw a FormatException.
        /// </summary>
        private void OnClosingSelectDashboard(object sender, CancelEventArgs e)
        {
            if (this.m_oSelectDashboard.DialogResult.HasValue)
            {
                if (this.m_oSelectDashboard.DialogResult.Value)
                {
                    CodeItem oUser = this.m_oSelectDashboard.Users.SelectedValue as CodeItem;
                    CodeItem oDashboard = this.m_oSelectDashboard.Dashboards.SelectedValue as CodeItem;

                    if (this.m_oSelectDashboard.Mode == "Share")
                    {
                        Dictionary<string, object> oProperties = new Dictionary<string, object>();
                        oProperties.Add("PageID", this.m_oPageView.ID);
                        oProperties.Add("DashboardID", Guid.Parse(oDashboard.Code));
                        oProperties.Add("User", oUser.Name);
                        App.GetMainPage().Client.Process("SharePage", oProperties, null, null);
                    }
                    else if (this.m_oSelectDashboard.Mode == "Copy")
                    {
                        Dictionary<string, object> oProperties = new Dictionary<string, object>();
                        oProperties.Add("PageID", this.m_oPageView.ID);
                        oProperties.Add("DashboardID", Guid.Parse(oDashboard.Code));
                        oProperties.Add("User", oUser.Name);
                        App.GetMainPage().Client.Process("CopyPage", oProperties, null, null);
                    }
                }
            }
        }

        private void OnClosedPageEditor(object sender, EventArgs e)
        {
            PageEditor oEditor = sender as PageEditor;

            if (oEditor.DialogResult.HasValue)
            {
                if (oEditor.DialogResult.Value)
                {
                    this.m_oPageView.Background1 = oEditor.PageView.Background1;
                    this.m_oPageView.Background2 = oEditor.PageView.Background2;
                    this.m_oPageView.IsBackgroundTwoTone = oEditor.PageView.IsBackgroundTwoTone;

                    // DataContext is pointed at the page view again after its background values
                    // change.
                    this.DataContext = this.m_oPageView;

                    App.GetMainPage().Save();
                }
            }
        }

        /// <summary>
        /// A chart's Duplicated event pastes the chart view currently held under "ChartView", as
        /// Ctrl+V does.
        /// </summary>
        private void OnDuplicatedChart(object sender, EventArgs e)
        {
            this.PasteChart();
        }

        /// <summary>
        /// Export of a single chart is passed to the main page's client as an "ExportChart" request
        /// keyed by the chart's ID.
        /// </summary>
        private void OnExportedChart(Guid oChartID)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>();
            oProperties.Add("ID", oChartID);
            App.GetMainPage().Client.Process("ExportChart", oProperties, null, null);
        }

        private void OnRemovedChart(object sender, EventArgs e)
        {
            ChartContainer oChart = sender as ChartContainer;
            this.DeleteChart(oChart);
        }

        /// <summary>
        /// The chart whose border is currently shown. It is null when nothing is selected, and
        /// Delete and Ctrl+C act on it.
        /// </summary>
        private ChartContainer m_oSelectedChart = null;

        /// <summary>
        /// Finds the container whose chart title equals the clicked header. With duplicate titles,
        /// the last match in canvas order wins. It renumbers z-orders on the way and then selects
        /// the chart as a click would. OnSelectedChart does not use the event args, so null is
        /// passed.
        /// </summary>
        private void OnSelectChartMenuItem(object sender, RoutedEventArgs e)
        {
            MenuItem oMenuItem = sender as MenuItem;

            string sHeader = (string)oMenuItem.Header;

            int iZIndex = 0;
            ChartContainer oChart = new ChartContainer();

            foreach (UIElement oChild in this.Canvas.Children)
            {
                if (oChild.GetType() == typeof(ChartContainer))
                {
                    ChartContainer oContainer = oChild as ChartContainer;
                    if (oContainer.Chart.View.Title == sHeader)
                    {
                        oChart = oContainer;
                    }

                    oContainer.SetValue(Canvas.ZIndexProperty, iZIndex);
                    iZIndex++;
                }
            }

            this.OnSelectedChart(oChart, null);
        }

        /// <summary>
        /// Does nothing on a locked page. Otherwise it stacks every chart 0, 1, 2… in canvas order
        /// and then raises the chosen one to 999. It also hides the old chart's border and shows
        /// the new one.
        /// </summary>
        private void OnSelectedChart(object sender, MouseButtonEventArgs e)
        {
            if (this.View.IsLocked)
            {
                return;
            }

            this.Focus();

            int iZIndex = 0;

            foreach (UIElement oChild in this.Canvas.Children)
            {
                if (oChild.GetType() == typeof(ChartContainer))
                {
                    ChartContainer oContainer = oChild as ChartContainer;
                    oContainer.SetValue(Canvas.ZIndexProperty, iZIndex);
                    iZIndex++;
                }
            }

            ChartContainer oNewChart = sender as ChartContainer;

            if (this.m_oSelectedChart != null)
            {
                this.m_oSelectedChart.ChartBorder.Opacity = 0;
            }

            this.m_oSelectedChart = oNewChart;
            this.m_oSelectedChart.ChartBorder.Opacity = 1;

            this.m_oSelectedChart.SetValue(Canvas.ZIndexProperty, 999);

            // Absolute mapping from (0,0) to (3,3) with Repeat spread, and hard stops at 0.5,
            // gives diagonal orange and light-gray stripes about 3 pixels apart on the selection
            // border.
            LinearGradientBrush oGradient = new LinearGradientBrush();
            oGradient.MappingMode = BrushMappingMode.Absolute;
            oGradient.SpreadMethod = GradientSpreadMethod.Repeat;
            oGradient.StartPoint = new Point(0, 0);
            oGradient.EndPoint = new Point(3, 3);
            GradientStop oStop = new GradientStop();
            oStop.Color = ColorConstants.Orange;
            oGradient.GradientStops.Add(oStop);
            oStop = new GradientStop();
            oStop.Color = ColorConstants.Orange;
            oStop.Offset = 0.5;
            oGradient.GradientStops.Add(oStop);
            oStop = new GradientStop();
            oStop.Color = Colors.LightGray;
            oStop.Offset = 0.5;
            oGradient.GradientStops.Add(oStop);
            oStop = new GradientStop();
            oStop.Color = Colors.LightGray;
            oStop.Offset = 1;
            oGradient.GradientStops.Add(oStop);
            this.m_oSelectedChart.ChartBorder.Fill = oGradient;

            // The models' ZIndex is reset the same way: 0 for all, 999 for the selected chart. The
            // stored order then matches what is shown.
            foreach (ChartView oSingle in this.View.GetCharts())
            {
                oSingle.ZIndex = 0;
            }

            ((ChartView)this.m_oSelectedChart.View).ZIndex = 999;
        }

        /// <summary>
        /// Grid offset is the pressed chart's left, top, width and height in whole cells. Cursor
        /// offset is the press position in cells. Moving and resizing both measure from these two
        /// values.
        /// </summary>
        private Box m_oGridOffset = new Box();
        private Box m_oCursorOffset = new Box();

        private void OnMouseLeftButtonDownChart(object sender, MouseButtonEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }
            // Marking the press handled stops it bubbling on to ordinary handlers of the same
            // event higher in the tree.
            e.Handled = true;

            ChartContainer oChart = sender as ChartContainer;
            m_oGridOffset = this.CalculateGridOffset(oChart);
            m_oCursorOffset = this.CalculateCursorOffset(e);
        }

        /// <summary>
        /// A press on the page itself clears the selection border and forgets the selected chart.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.m_oSelectedChart != null)
            {
                this.m_oSelectedChart.ChartBorder.Opacity = 0;
                this.m_oSelectedChart = null;
            }
        }

        /// <summary>
        /// True while Ctrl is held. It is set in OnKeyDown and cleared in OnKeyUp, and it is what
        /// makes C and V act as copy and paste.
        /// </summary>
        private bool m_bIsControlling = false;

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }

            if (this.View.IsLocked) { return; }

            if (e.Key == Key.Ctrl)
            {
                this.m_bIsControlling = true;
            }
            else if (e.Key == Key.Delete)
            {
                if (this.m_oSelectedChart != null)
                {
                    if (MessageBox.Show("Are you sure you want to delete this chart?", "Confirm Delete", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // The container's PreDelete runs before the chart leaves the model and the
                        // canvas. The selection is then cleared so later keys do not act on a
                        // removed chart.
                        this.m_oSelectedChart.PreDelete();
                        this.DeleteChart(this.m_oSelectedChart);
                        this.m_oSelectedChart = null;
                    }
                }
            }
            else if (this.m_bIsControlling && e.Key == Key.C)
            {
                if (this.m_oSelectedChart != null)
                {
                    // Any earlier copy is removed first, so Add does not meet an existing key. The
                    // stored value is the selected chart's own view object.
                    if (Application.Current.Resources.Contains("ChartView"))
                    {
                        Application.Current.Resources.Remove("ChartView");
                    }

                    Application.Current.Resources.Add("ChartView", m_oSelectedChart.View);
                }
            }
            else if (this.m_bIsControlling && e.Key == Key.V)
            {
                this.PasteChart();
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }

            // Ctrl is released even when the page is locked. A Ctrl press made before locking
            // therefore does not leave the flag set.
            if (e.Key == Key.Ctrl)
            {
                this.m_bIsControlling = false;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The menu is built only once the control has loaded, so its enabled states come from
            // the page view at that point.
            this.CreateContextMenu();
            this.Focus();
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }

            e.Handled = true;

            // In view-only mode the right-click is still swallowed, but no menu opens.
            if (!App.IsViewOnly)
            {
                this.m_oContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Moves the chart by the change in the cursor's grid cell since the press and converts
        /// back to pixels. For example, a chart at cell 12 with the cursor pressed at cell 3 and
        /// now at cell 7 goes to (12 + 4) × 10 = 160. ValidatePosition then pulls it back inside
        /// the canvas.
        /// </summary>
        private void OnMovingChart(object sender, MouseEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }

            if (this.View.IsLocked) { return; }

            ChartContainer oChart = sender as ChartContainer;
            Box oNewCursorOffset = this.CalculateCursorOffset(e);

            Point oPoint = new Point();
            oPoint.X = (this.m_oGridOffset.X1 + (oNewCursorOffset.X1 - this.m_oCursorOffset.X1)) * this.m_iGridSize;
            oPoint.Y = (this.m_oGridOffset.Y1 + (oNewCursorOffset.Y1 - this.m_oCursorOffset.Y1)) * this.m_iGridSize;

            oChart.SetValue(Canvas.LeftProperty, oPoint.X);
            oChart.SetValue(Canvas.TopProperty, oPoint.Y);

            this.ValidatePosition(oChart);
        }

        /// <summary>
        /// Changes only the edges named by the direction. Top and left move the edge and grow or
        /// shrink the other side, so the opposite edge stays put. Right and bottom set the size
        /// from the pressed width or height in cells plus the cursor's change.
        /// </summary>
        private void OnResizingChart(object sender, ResizingEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }

            if (this.View.IsLocked) { return; }

            ChartContainer oChart = sender as ChartContainer;
            Box oNewCursorOffset = this.CalculateCursorOffset(e.MouseEventArgs);
            double dLeft = (double)oChart.GetValue(Canvas.LeftProperty);
            double dTop = (double)oChart.GetValue(Canvas.TopProperty);
            double dWidth = (double)oChart.GetValue(FrameworkElement.WidthProperty);
            double dHeight = (double)oChart.GetValue(FrameworkElement.HeightProperty);

            double dNext = 0;
            double dDifference = 0;

            // Top
            if (e.Direction == Direction.North || e.Direction == Direction.NorthEast || e.Direction == Direction.NorthWest)
            {
                dNext = (this.m_oGridOffset.Y1 + (oNewCursorOffset.Y1 - this.m_oCursorOffset.Y1)) * this.m_iGridSize;

                // A new top is taken only if it stays at or below 0 and above the bottom edge. For
                // example, top 50 and height 100 dragged to 30 give top 30 and height 120.
                if (dNext >= 0 && dNext < dTop + dHeight)
                {
                    dDifference = dTop - dNext;
                    dTop = dNext;
                    dHeight += dDifference;
                }
            }

            // Right
            if (e.Direction == Direction.East || e.Direction == Direction.NorthEast || e.Direction == Direction.SouthEast)
            {
                // For example, a 200-wide chart (20 cells) dragged 3 cells right becomes (20 + 3)
                // × 10 = 230 wide.
                dWidth = (this.m_oGridOffset.X2 + (oNewCursorOffset.X1 - this.m_oCursorOffset.X1)) * this.m_iGridSize;
            }

            // Bottom
            if (e.Direction == Direction.South || e.Direction == Direction.SouthEast || e.Direction == Direction.SouthWest)
            {
                dHeight = (this.m_oGridOffset.Y2 + (oNewCursorOffset.Y1 - this.m_oCursorOffset.Y1)) * this.m_iGridSize;
            }

            // Left
            if (e.Direction == Direction.West || e.Direction == Direction.SouthWest || e.Direction == Direction.NorthWest)
            {
                dNext = (this.m_oGridOffset.X1 + (oNewCursorOffset.X1 - this.m_oCursorOffset.X1)) * this.m_iGridSize;

                // As with the top edge, a new left is taken only if it lies between 0 and the
                // right edge. The width grows by the distance the left edge moved.
                if (dNext >= 0 && dNext < dLeft + dWidth)
                {
                    dDifference = dLeft - dNext;
                    dLeft = dNext;
                    dWidth += dDifference;
                }
            }

            // A drag past the opposite edge could give zero or negative sizes, so each size falls
            // back to one cell.
            if (dWidth <= 0) { dWidth = m_iGridSize; }
            if (dHeight <= 0) { dHeight = m_iGridSize; }

            oChart.SetValue(Canvas.LeftProperty, dLeft);
            oChart.SetValue(Canvas.TopProperty, dTop);
            oChart.SetValue(FrameworkElement.WidthProperty, dWidth);
            oChart.SetValue(FrameworkElement.HeightProperty, dHeight);

            this.ValidatePosition(oChart);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.m_bIsReadOnly) { return; }

            // Clips the canvas to its own bounds so charts dragged near the edge do not draw
            // outside it. The canvas is placed by its Grid, not by Canvas.Left/Top, so its own
            // origin is 0, 0 (Silverlight read the unset Canvas.Left/Top as 0; WPF reads NaN).
            Canvas oCanvas = sender as Canvas;
            double dLeft = 0;
            double dTop = 0;
            double dWidth = (double)oCanvas.GetValue(FrameworkElement.ActualWidthProperty);
            double dHeight = (double)oCanvas.GetValue(FrameworkElement.ActualHeightProperty);

            RectangleGeometry oGeometry = new RectangleGeometry();
            oGeometry.Rect = new Rect(dLeft, dTop, dWidth, dHeight);
            oCanvas.Clip = oGeometry;
        }

		// Utility Methods (7) 

        private Box CalculateGridOffset(UIElement oElement)
        {
            // Truncates the pixel values to whole cells. For example, a left of 123 gives cell 12.
            // Width and height come from the actual rendered size, not the requested one.
            Box oOffset = new Box();
            oOffset.X1 = (int)((double)oElement.GetValue(Canvas.LeftProperty) / m_iGridSize);
            oOffset.Y1 = (int)((double)oElement.GetValue(Canvas.TopProperty) / m_iGridSize);
            oOffset.X2 = (int)((double)oElement.GetValue(FrameworkElement.ActualWidthProperty) / m_iGridSize);
            oOffset.Y2 = (int)((double)oElement.GetValue(FrameworkElement.ActualHeightProperty) / m_iGridSize);
            return oOffset;
        }

        /// <summary>
        /// Rounds the cursor to the nearest cell, with exact halves rounding down. With 10-pixel
        /// cells, 27 gives 3 (remainder 7 &gt; 5) and 25 gives 2 (remainder 5 is not greater than
        /// 5).
        /// </summary>
        private Box CalculateCursorOffset(MouseEventArgs e)
        {
            Box oOffset = new Box();
            Point oPoint = e.GetSafePosition(this);
            oOffset.X1 = (int)(oPoint.X / this.m_iGridSize);
            oOffset.Y1 = (int)(oPoint.Y / this.m_iGridSize);
            if (oPoint.X % this.m_iGridSize > this.m_iGridSize / 2) { oOffset.X1++; }
            if (oPoint.Y % this.m_iGridSize > this.m_iGridSize / 2) { oOffset.Y1++; }
            return oOffset;
        }

        /// <summary>
        /// Clamps using the values read at entry, and checks each property on its own. Left and top
        /// are kept at least 0 and at most one cell inside the far edge. Width and height are
        /// capped at the canvas size rounded down to whole cells, minus one cell.
        /// </summary>
        private void ValidatePosition(UIElement oElement)
        {
            double dLeft = (double)oElement.GetValue(Canvas.LeftProperty);
            double dTop = (double)oElement.GetValue(Canvas.TopProperty);
            double dWidth = (double)oElement.GetValue(FrameworkElement.WidthProperty);
            double dHeight = (double)oElement.GetValue(FrameworkElement.HeightProperty);

            // The canvas's own origin (its unset Canvas.Left/Top, 0 in Silverlight, NaN in WPF).
            double dCanvasLeft = 0;
            double dCanvasTop = 0;
            double dCanvasWidth = (double)Canvas.GetValue(FrameworkElement.ActualWidthProperty);
            double dCanvasHeight = (double)Canvas.GetValue(FrameworkElement.ActualHeightProperty);

            if (dLeft < dCanvasLeft) { oElement.SetValue(Canvas.LeftProperty, dCanvasLeft); }
            if (dTop < dCanvasTop) { oElement.SetValue(Canvas.TopProperty, dCanvasTop); }

            double dNumber;
            if (dLeft > dCanvasWidth - m_iGridSize)
            {
                // For example, a canvas 455 wide with 10-pixel cells gives (int)(45.5 − 1) × 10 =
                // 440.
                dNumber = (int)(this.Canvas.ActualWidth / m_iGridSize - 1) * m_iGridSize;
                oElement.SetValue(Canvas.LeftProperty, dNumber);
            }
            if (dTop > dCanvasHeight - m_iGridSize)
            {
                dNumber = (int)(this.Canvas.ActualHeight / m_iGridSize - 1) * m_iGridSize;
                oElement.SetValue(Canvas.TopProperty, dNumber);
            }
            if (dWidth > dCanvasWidth - m_iGridSize)
            {
                dNumber = (int)(this.Canvas.ActualWidth / m_iGridSize - 1) * m_iGridSize;
                oElement.SetValue(FrameworkElement.WidthProperty, dNumber);
            }
            if (dHeight > dCanvasHeight - m_iGridSize)
            {
                dNumber = (int)(this.Canvas.ActualHeight / m_iGridSize - 1) * m_iGridSize;
                oElement.SetValue(FrameworkElement.HeightProperty, dNumber);
            }
        }

		#endregion Local Methods 

		#endregion Methods 

		#region Properties (4) 

		// Public Properties (4) 

        public bool IsReadOnly
        {
            get { return this.m_bIsReadOnly; }
            // When true, the mouse, key and size handlers return at once. Chart containers take
            // their read-only state from the page view's CanEdit instead.
            set { this.m_bIsReadOnly = value; }
        }

        public SelectDashboard SelectDashboard
        {
            get { return this.m_oSelectDashboard; }
        }

        /// <summary>
        /// Replacing the view does not rebuild the canvas. Callers load charts afterward with
        /// LoadCharts.
        /// </summary>
        public PageView View
        {
            get { return this.m_oPageView; }
            set { this.m_oPageView = value; }
        }

		#endregion Properties 
    }
}
