/*
 * Runs a Silverlight child window that edits one ChartView and shows it in a live preview. The
 * ChartView setter swaps in the view, makes it the DataContext and preview source, and re-runs the
 * target-line, range and legend handlers so the controls match the loaded values. Text-box
 * handlers copy edits straight into the view, and the category handler shows or hides
 * configuration panels for the chosen chart type. Data setup goes through a reused
 * BuildPredefinedChart window that is given a copy of the view. When that window closes with OK,
 * only the fields for its SqlType are taken back, and the preview and legend state are refreshed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class ChartEditor : ChildWindow, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Starts as an empty view so handlers that fire before the ChartView property is assigned
        /// still have an object to read; the setter replaces it.
        /// </summary>
        private ChartView m_oChartView = new ChartView();
        private bool m_bIsOpen = false;
        private NumericChart m_oNumericChart = null;
        /// <summary>
        /// Created once and reused for every Configure Data click; its Closing handler is the only
        /// path by which builder results reach m_oChartView.
        /// </summary>
        private BuildPredefinedChart m_oBuildPredefinedChart = null;

        #endregion

        #region Constructors and Destructors

        public ChartEditor()
        {
            InitializeComponent();

            // The list holds Column, Line, Point, Pie and Gauge, plus Numeric only when
            // App.HasNumericDashboard is true.
            ChartCategory.Items.Add("Column");
            ChartCategory.Items.Add("Line");
            ChartCategory.Items.Add("Point");
            ChartCategory.Items.Add("Pie");
            ChartCategory.Items.Add("Gauge");
            if (App.HasNumericDashboard)
            {
                ChartCategory.Items.Add("Numeric");
            }
            Theme.ItemsSource = Theming.GetThemeNames();

            // In design mode both builder fields stay null, and OnConfigureData and Dispose
            // dereference m_oBuildPredefinedChart, so they expect a runtime instance.
            if (App.IsDesignMode == false)
            {
                m_oNumericChart = new NumericChart();

                m_oBuildPredefinedChart = new BuildPredefinedChart();
                m_oBuildPredefinedChart.Closing += OnClosingBuildPredefinedChart;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Detaching the handler matters because the event subscription keeps this editor reachable
        /// from the builder window for as long as that window lives.
        /// </summary>
        public void Dispose()
        {
            oChart.Dispose();

            m_oBuildPredefinedChart.Closing -= OnClosingBuildPredefinedChart;
        }

        /// <summary>
        /// Decides whether the legend checkbox is usable. If the work-order chart has no Name, it
        /// stays enabled. With a Name, an empty GroupSub and a non-Pie type, for example Name "A",
        /// GroupSub "" and ChartType "Line", the legend is switched off in the view and the
        /// checkbox locked. With ChartType "Pie", or a non-empty GroupSub, it is enabled again.
        /// </summary>
        private void UpdateUI()
        {
            if (m_oChartView.WorkOrderChart.Name == string.Empty)
            {
                IsLegendVisible.IsEnabled = true;
            }
            else
            {
                if (m_oChartView.WorkOrderChart.GroupSub == string.Empty &&
                    m_oChartView.ChartType != "Pie")
                {
                    m_oChartView.IsLegendVisible = false;
                    IsLegendVisible.IsEnabled = false;
                }
                else
                {
                    IsLegendVisible.IsEnabled = true;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// TryParse leaves iValue at 0 on failure, so "12" gives 12, while "", "abc" and
        /// "99999999999" (beyond int range) all give 0.
        /// </summary>
        private int ValidateInteger(string sValue)
        {
            int iValue = 0;

            int.TryParse(sValue, out iValue);

            return iValue;
        }

        #endregion

        #region Event Handlers

        #region Basic Event Handlers

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the ChildWindow; the caller reads true or false to
            // decide whether to keep the edited view.
            DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnTextChangedTitle(object sender, TextChangedEventArgs e)
        {
            // Copies on every keystroke with no validation, so the view always holds the current
            // text even if the dialog is cancelled.
            m_oChartView.Title = Title.Text;
        }

        private void OnTextChangedSubTitle(object sender, TextChangedEventArgs e)
        {
            m_oChartView.SubTitle = SubTitle.Text;
        }

        private void OnTextChangedXAxisLabel(object sender, TextChangedEventArgs e)
        {
            m_oChartView.XAxisLabel = XAxisLabel.Text;
        }

        private void OnTextChangedDescription(object sender, TextChangedEventArgs e)
        {
            m_oChartView.Description = Description.Text;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Compares the exact runtime type, so controls derived from TextBox do not get
            // select-all on focus.
            if (sender.GetType() == typeof(TextBox))
            {
                TextBox oTextBox = sender as TextBox;
                oTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Reads the view rather than the checkbox. When the target line is hidden, both inputs are
        /// disabled, IsTargetLineDays is cleared and TargetLineValue reset to 0, so a hidden line
        /// never keeps stale settings.
        /// </summary>
        private void OnIsTargetLineVisible(object sender, RoutedEventArgs e)
        {
            IsTargetLineDays.IsEnabled = m_oChartView.IsTargetLineVisible;
            TargetLineValue.IsEnabled = m_oChartView.IsTargetLineVisible;

            if (IsTargetLineDays.IsEnabled == false)
            {
                m_oChartView.IsTargetLineDays = false;
            }

            if (m_oChartView.IsTargetLineVisible == false)
            {
                m_oChartView.TargetLineValue = 0;
            }
        }

        /// <summary>
        /// The days option overrides the fixed value: with days on, the value box is disabled. With
        /// days off, it is re-enabled only if the target line is visible; otherwise it stays
        /// disabled as set by OnIsTargetLineVisible.
        /// </summary>
        private void OnIsTargetLineDays(object sender, RoutedEventArgs e)
        {
            if (m_oChartView.IsTargetLineDays)
            {
                TargetLineValue.IsEnabled = false;
            }
            else if (m_oChartView.IsTargetLineVisible)
            {
                TargetLineValue.IsEnabled = true;
            }
        }

        private void OnConfigureData(object sender, RoutedEventArgs e)
        {
            // The builder works on a separate ChartView made from the current one, so cancelling
            // it leaves this view untouched. Show returns at once, and results arrive later
            // through OnClosingBuildPredefinedChart.
            m_oBuildPredefinedChart.ChartView = new ChartView(m_oChartView);
            m_oBuildPredefinedChart.Show();
        }

        #endregion

        #region Chart Event Handlers

        /// <summary>
        /// ChartCategory is bound two-way to this combo box and sets ChartType, so
        /// m_oChartView.ChartType already reflects the new selection when this runs. RequireRestart
        /// stays visible only for Column, Line and Point.
        /// </summary>
        private void OnSelectionChangedChartCategory(object sender, SelectionChangedEventArgs e)
        {
            RequireRestart.Visibility = Visibility.Visible;

            // Numeric charts use none of the type-specific panels, so all of them are hidden and
            // legend and grid are turned off.
            if (m_oChartView.ChartType == "Numeric")
            {
                RequireRestart.Visibility = Visibility.Collapsed;
                IsLegendVisible.IsChecked = false;
                IsGridVisible.IsChecked = false;

                GaugeConfiguration.Visibility = Visibility.Collapsed;
                PaletteConfiguration.Visibility = Visibility.Collapsed;
                ChartConfiguration.Visibility = Visibility.Collapsed;
                PieConfiguration.Visibility = Visibility.Collapsed;
                ColumnConfiguration.Visibility = Visibility.Collapsed;
            }
            else if (m_oChartView.ChartType == "Gauge")
            {
                IsLegendVisible.IsChecked = false;
                IsGridVisible.IsChecked = false;

                RequireRestart.Visibility = Visibility.Collapsed;
                // Each switch to Gauge resets the range to a maximum of "100", no percentage and
                // zero thresholds, discarding earlier range entries.
                RangeMaximum.Text = "100";
                RangeIsPercentage.IsChecked = false;
                RangeGreen.Value = 0;
                RangeYellow.Value = 0;
                RangeRed.Value = 0;

                GaugeConfiguration.Visibility = Visibility.Visible;
                PaletteConfiguration.Visibility = Visibility.Collapsed;
                ChartConfiguration.Visibility = Visibility.Collapsed;
                PieConfiguration.Visibility = Visibility.Collapsed;
                ColumnConfiguration.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (m_oChartView.ChartType == "Pie")
                {
                    RequireRestart.Visibility = Visibility.Collapsed;
                    IsGridVisible.IsChecked = false;

                    // Pie has no axes, so bar width, label orientation, grid and orientation
                    // panels are hidden and the pie panel shown.
                    BarWidthConfiguration.Visibility = Visibility.Collapsed;
                    LabelOrientationConfiguration.Visibility = Visibility.Collapsed;
                    GridConfiguration.Visibility = Visibility.Collapsed;
                    OrientationConfiguration.Visibility = Visibility.Collapsed;
                    PieConfiguration.Visibility = Visibility.Visible;
                }
                else
                {
                    if (m_oChartView.ChartType == "Line")
                    {
                        // Only Line hides bar width; Column and Point keep it visible.
                        BarWidthConfiguration.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        BarWidthConfiguration.Visibility = Visibility.Visible;
                    }

                    // Grid is forced on each time Column, Line or Point is chosen, overriding any
                    // earlier unchecking.
                    IsGridVisible.IsChecked = true;

                    LabelOrientationConfiguration.Visibility = Visibility.Visible;
                    GridConfiguration.Visibility = Visibility.Visible;
                    OrientationConfiguration.Visibility = Visibility.Visible;
                    PieConfiguration.Visibility = Visibility.Collapsed;
                }

                ColumnConfiguration.Visibility = Visibility.Collapsed;
                // "Stacked" and "Stacked 100" are not in the combo list. They come from the column
                // choice below or from a ChartType set elsewhere, for example a predefined chart.
                if (m_oChartView.ChartType == "Column" ||
                    m_oChartView.ChartType == "Stacked" ||
                    m_oChartView.ChartType == "Stacked 100")
                {
                    ColumnConfiguration.Visibility = Visibility.Visible;
                }

                // All non-gauge types clear the gauge range fields, so gauge settings do not carry
                // over after switching type.
                RangeMaximum.Text = "";
                RangeIsPercentage.IsChecked = false;
                RangeGreen.Value = 0;
                RangeYellow.Value = 0;
                RangeRed.Value = 0;

                PaletteConfiguration.Visibility = Visibility.Visible;
                ChartConfiguration.Visibility = Visibility.Visible;
                GaugeConfiguration.Visibility = Visibility.Collapsed;
            }
        }

        private void OnChangeRange(object sender, RoutedEventArgs e)
        {
            RangeNormalConfiguration.Visibility = Visibility.Collapsed;
            RangeDifferenceConfiguration.Visibility = Visibility.Collapsed;

            // IsRangeNormal wins if both flags are set; if neither is set, both range panels stay
            // collapsed.
            if (ChartView.IsRangeNormal)
            {
                RangeNormalConfiguration.Visibility = Visibility.Visible;
            }
            else if (ChartView.IsRangeDifference)
            {
                RangeDifferenceConfiguration.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Predefined Chart Builder Event Handlers

        private void OnClosingBuildPredefinedChart(object sender, CancelEventArgs e)
        {
            // Closing fires for every close. Only an explicit true result copies data back; a null
            // or false result leaves the view as it was.
            if (m_oBuildPredefinedChart.DialogResult.HasValue)
            {
                if (m_oBuildPredefinedChart.DialogResult.Value)
                {
                    if (m_oBuildPredefinedChart.ChartView.SqlType == "Predefined")
                    {
                        m_oChartView.SqlType = "Predefined";

                        // For a predefined chart the builder also chooses the chart type. Because
                        // ChartType sets the ChartCategory bound to the combo box, this can change
                        // the selection and re-run the panel logic.
                        m_oChartView.ChartType = m_oBuildPredefinedChart.ChartView.ChartType;
                        m_oChartView.PredefinedChartName = m_oBuildPredefinedChart.ChartView.PredefinedChartName;
                        m_oChartView.PredefinedChart = m_oBuildPredefinedChart.ChartView.PredefinedChart;
                    }
                    else if (m_oBuildPredefinedChart.ChartView.SqlType == "Macro")
                    {
                        // Only the fields for the chosen SqlType are taken over; fields of the
                        // other source types keep their previous values. An unmatched SqlType
                        // changes nothing here but still triggers the refresh below.
                        m_oChartView.SqlType = "Macro";

                        m_oChartView.WorkOrderChart = new WorkOrderChartView(m_oBuildPredefinedChart.ChartView.WorkOrderChart);
                    }
                    else if (m_oBuildPredefinedChart.ChartView.SqlType == "Numeric")
                    {
                        m_oChartView.SqlType = "Numeric";

                        m_oChartView.NumericChart = new NumericChartView(m_oBuildPredefinedChart.ChartView.NumericChart);
                    }
                    else if (m_oBuildPredefinedChart.ChartView.SqlType == "Sql")
                    {
                        m_oChartView.SqlType = "Sql";

                        m_oChartView.ChartSql = m_oBuildPredefinedChart.ChartView.ChartSql;
                        m_oChartView.ChartSql2 = m_oBuildPredefinedChart.ChartView.ChartSql2;
                        m_oChartView.ChartSql3 = m_oBuildPredefinedChart.ChartView.ChartSql3;
                        m_oChartView.ChartSqlMaxValue = m_oBuildPredefinedChart.ChartView.ChartSqlMaxValue;
                    }

                    // Refreshes the preview with the new data source, then re-applies the legend
                    // rule because WorkOrderChart or ChartType may have changed.
                    oChart.Chart.UpdateChartData();

                    UpdateUI();
                }
            }
        }

        #endregion

        #endregion

        #region Properties

        public ChartView ChartView
        {
            get { return m_oChartView; }
            set
            {
                // The field is assigned first because every handler called below reads
                // m_oChartView, not the old view.
                m_oChartView = value;
                oChart.View = m_oChartView;
                DataContext = m_oChartView;

                // The palette selector is set by hand here rather than through the DataContext.
                Palette.SelectedPalette = m_oChartView.Palette;
                // Handlers are called with dummy arguments only to sync enabled states and panels.
                // If the loaded view has its target line hidden, this also clears its
                // IsTargetLineDays and zeroes its TargetLineValue.
                OnIsTargetLineVisible(this, new RoutedEventArgs());
                OnIsTargetLineDays(this, new RoutedEventArgs());
                OnChangeRange(this, new RoutedEventArgs());
            
                UpdateUI();
            }
        }

        #endregion
    }
}
