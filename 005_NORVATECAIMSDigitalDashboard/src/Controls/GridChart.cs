using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Charting;
using ComponentArt.Silverlight.DataVisualization.Gauges;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    /// <summary>
    /// The chart of a chart container: it asks the dashboard service for its view's data and
    /// shows it in an XY chart (column, stacked, line or point), a pie chart, a gauge or as a
    /// table of numbers, colored from the view's palette, under the view's titles.
    /// </summary>
    public class GridChart : BaseChart
    {
        public event EventHandler RightClicked = null;
        public event EventHandler RightClickedDataPoint = null;
        public event ChartDataUpdatedEventHandler DataUpdated = null;

        private XYChart m_oXYChart = new XYChart();
        private CoordinateLines m_oXGridLines = new CoordinateLines() { AxisId = "XAxis" };
        private CoordinateLines m_oYGridLines = new CoordinateLines() { AxisId = "YAxis" };
        private ConstantLine m_oTargetLine = new ConstantLine();
        private AxisCoordinates m_oXLabels = new AxisCoordinates() { AxisId = "XAxis" };
        private PieChart m_oPieChart = new PieChart();
        private RadialGauge m_oGauge = new RadialGauge();
        private RadialMarkerPointer m_oGaugeNeedle1 = new RadialMarkerPointer();
        private RadialMarkerPointer m_oGaugeNeedle2 = new RadialMarkerPointer();
        private RadialRange[] m_aGaugeRanges = new RadialRange[] { new RadialRange(), new RadialRange(), new RadialRange() };
        private TextBlock m_oGaugeOdometer = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
        private Grid m_oGaugePanel = new Grid();
        private Grid m_oNumeric = new Grid() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private TextBlock m_oMessage = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
        private TextBlock m_oTitle = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, FontSize = 16, FontWeight = FontWeights.Bold };
        private TextBlock m_oSubTitle = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center };
        private TextBlock m_oXAxisLabel = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center };
        private Grid m_oLayout = new Grid();

        public GridChart()
        {
            // The container's 10-pixel frame is left free, so a press there moves or resizes it.
            this.Margin = new Thickness(10);

            // The first needle follows the gauge's value, the second is set on its own; the
            // odometer sits under the dial.
            m_oGauge.MainScale.Pointers.Add(m_oGaugeNeedle1);
            m_oGauge.MainScale.Pointers.Add(m_oGaugeNeedle2);
            m_oGaugePanel.Children.Add(m_oGauge);
            m_oGaugePanel.Children.Add(m_oGaugeOdometer);
            foreach (RadialRange oRange in m_aGaugeRanges)
            {
                m_oGauge.MainScale.Ranges.Add(oRange);
            }
            m_oXYChart.XYChartMainArea.Add(m_oXGridLines);
            m_oXYChart.XYChartMainArea.Add(m_oYGridLines);
            m_oXYChart.XYChartMainArea.Add(m_oTargetLine);
            m_oXYChart.XAxisArea.Add(m_oXLabels);

            m_oLayout.Children.Add(m_oXYChart);
            m_oLayout.Children.Add(m_oPieChart);
            m_oLayout.Children.Add(m_oGaugePanel);
            m_oLayout.Children.Add(m_oNumeric);
            m_oLayout.Children.Add(m_oMessage);

            // The titles above the display, the X axis label under it.
            Grid oFrame = new Grid();
            oFrame.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            oFrame.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            oFrame.RowDefinitions.Add(new RowDefinition());
            oFrame.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(m_oSubTitle, 1);
            Grid.SetRow(m_oLayout, 2);
            Grid.SetRow(m_oXAxisLabel, 3);
            oFrame.Children.Add(m_oTitle);
            oFrame.Children.Add(m_oSubTitle);
            oFrame.Children.Add(m_oLayout);
            oFrame.Children.Add(m_oXAxisLabel);
            this.Content = oFrame;

            m_oXYChart.MouseRightButtonDownOnDataPoint += OnMouseRightButtonDownOnDataPoint;
            m_oPieChart.MouseRightButtonDownOnDataPoint += OnMouseRightButtonDownOnDataPoint;
            // The chart marks a right click handled, so the handler asks for handled events too.
            this.AddHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnMouseRightButtonDown), true);

            Show(null);
        }

        #region Public Properties

        public XYChart XYChart
        {
            get { return m_oXYChart; }
        }

        public PieChart PieChart
        {
            get { return m_oPieChart; }
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets whether a data point was right-clicked to drill into its report.
        /// </summary>
        public bool IsDrilling { get; set; }

        #endregion

        #region Data

        /// <summary>
        /// Asks the service for the view's data: the gauge's needles, the numeric chart's
        /// numbers, a predefined chart's or macro's data, or the records of the view's SQL.
        /// </summary>
        public override void UpdateChartData()
        {
            ApplyView();

            Dictionary<string, object> oData = new Dictionary<string, object>();
            oData.Add("ID", View.ID);

            if (View.ChartType == "Numeric" || View.SqlType == "Numeric")
            {
                oData.Add("Model", App.GetNumericChartModel(View));
                App.GetMainPage().Client.Process("ExecuteNumeric", oData, null, null);
            }
            else if (View.SqlType == "Predefined")
            {
                oData.Add("Name", View.PredefinedChartName);
                oData.Add("Model", App.GetWorkOrderChartModel(View));
                oData.Add("Chart", View.PredefinedChart);
                App.GetMainPage().Client.Process("ExecutePredefinedChart", oData, null, null);
            }
            else if (View.ChartType == "Gauge")
            {
                oData.Add("Model", App.GetWorkOrderChartModel(View));
                oData.Add("Sql", View.ChartSql);
                oData.Add("Sql2", View.ChartSql2);
                oData.Add("Sql3", View.ChartSql3);
                oData.Add("MaxValueSql", View.ChartSqlMaxValue);
                App.GetMainPage().Client.Process("ExecuteGauge", oData, null, null);
            }
            else if (View.SqlType == "Macro")
            {
                oData.Add("Model", App.GetWorkOrderChartModel(View));
                App.GetMainPage().Client.Process("ExecuteMacro", oData, null, null);
            }
            else if (!string.IsNullOrEmpty(View.ChartSql))
            {
                oData.Add("Sql", View.ChartSql);
                App.GetMainPage().Client.Process("ExecuteSQLRecords", oData, null, null);
            }
        }

        /// <summary>
        /// The records of the view's SQL: two columns give one series of X and Y, three give a
        /// series for each value of the first column. The SQL is also the chart's report.
        /// </summary>
        public override void ExecuteSQLRecords(string sData)
        {
            string[][] aRecords = App.GetSqlRecords(sData);
            ChartData oChartData = new ChartData() { Drilldown = View.ChartSql };
            Dictionary<string, ChartSeries> oSeries = new Dictionary<string, ChartSeries>();

            // The first record holds the column names.
            for (int i = 1; i < aRecords.Length; i++)
            {
                string[] aRecord = aRecords[i];
                if (aRecord.Length < 2)
                    continue;
                bool bGrouped = aRecord.Length > 2;
                string sGroup = bGrouped ? aRecord[0] : (aRecords[0].Length > 1 ? aRecords[0][1] : string.Empty);
                ChartSeries oChartSeries;
                if (!oSeries.TryGetValue(sGroup, out oChartSeries))
                {
                    oChartSeries = new ChartSeries() { LegendLabel = sGroup };
                    oSeries.Add(sGroup, oChartSeries);
                    oChartData.Series.Add(oChartSeries);
                }
                oChartSeries.SeriesData.Add(new ChartSeriesData()
                {
                    Group = sGroup,
                    X = aRecord[bGrouped ? 1 : 0],
                    Y = ValidateDouble(aRecord[bGrouped ? 2 : 1])
                });
            }
            UpdateDataSource(oChartData);
        }

        public void UpdateDataSource(ChartData oChartData)
        {
            if (oChartData.Exception != null)
            {
                Show(m_oMessage);
                m_oMessage.Text = oChartData.Exception.Message;
                return;
            }

            ProcessAlert(oChartData);

            if (GetChartType() == ChartType.Pie)
            {
                ShowPie(oChartData);
            }
            else if (GetChartType() == ChartType.Numeric)
            {
                UpdateNumericCompleted(oChartData);
                return;
            }
            else if (GetChartType() == ChartType.Gauge)
            {
                // A predefined gauge: its points in order are the first needle, the second and
                // the odometer.
                double[] aValues = oChartData.Series.SelectMany(row => row.SeriesData).Select(row => row.Y).Concat(new double[3]).ToArray();
                ShowGauge((int)aValues[0], (int)aValues[1], aValues[2], 0);
            }
            else
            {
                ShowXY(oChartData);
            }

            if (DataUpdated != null)
            {
                DataUpdated(this, new ChartDataUpdatedEventArgs(oChartData));
            }
        }

        public void UpdatePredefinedChartCompleted(ChartData oChartData)
        {
            UpdateDataSource(oChartData);
        }

        /// <summary>
        /// Shows the gauge of the service's answer.
        /// </summary>
        public void UpdateGaugeCompleted(int iNeedle1, int iNeedle2, double dOdometer, int iMaxValue)
        {
            ShowGauge(iNeedle1, iNeedle2, dOdometer, iMaxValue);

            ChartData oChartData = new ChartData();
            ChartSeries oChartSeries = new ChartSeries();
            oChartSeries.SeriesData.Add(new ChartSeriesData() { X = "Needle1", Y = iNeedle1 });
            oChartSeries.SeriesData.Add(new ChartSeriesData() { X = "Needle2", Y = iNeedle2 });
            oChartData.Series.Add(oChartSeries);
            ProcessAlert(oChartData);

            if (DataUpdated != null)
            {
                DataUpdated(this, new ChartDataUpdatedEventArgs(oChartData));
            }
        }

        /// <summary>
        /// Shows the numbers as a table: a column for each series (the model's columns, headed by
        /// their labels), a row for each X (the values of its sort), in the order given.
        /// </summary>
        public void UpdateNumericCompleted(ChartData oChartData)
        {
            Show(m_oNumeric);
            m_oNumeric.Children.Clear();
            m_oNumeric.RowDefinitions.Clear();
            m_oNumeric.ColumnDefinitions.Clear();
            List<string> aRows = oChartData.Series.SelectMany(row => row.SeriesData).Select(row => row.X).Distinct().ToList();
            for (int i = 0; i <= aRows.Count; i++)
            {
                m_oNumeric.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }
            for (int i = 0; i <= oChartData.Series.Count; i++)
            {
                m_oNumeric.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }
            for (int i = 0; i < aRows.Count; i++)
            {
                AddNumericCell(aRows[i], i + 1, 0);
            }
            for (int i = 0; i < oChartData.Series.Count; i++)
            {
                AddNumericCell(oChartData.Series[i].LegendLabel, 0, i + 1);
                foreach (ChartSeriesData oValue in oChartData.Series[i].SeriesData)
                {
                    AddNumericCell(oValue.Y.ToString("N0"), aRows.IndexOf(oValue.X) + 1, i + 1);
                }
            }

            ProcessAlert(oChartData);
            if (DataUpdated != null)
            {
                DataUpdated(this, new ChartDataUpdatedEventArgs(oChartData));
            }
        }

        public override void ExecuteSQLRecordsException(Exception e)
        {
            ShowException(e);
        }

        public override void ExecuteMacroException(Exception e)
        {
            ShowException(e);
        }

        public override void ExecutePredefinedChartException(Exception e)
        {
            ShowException(e);
        }

        #endregion

        #region Display

        public override void UpdateChartUI()
        {
            base.UpdateChartUI();
            ApplyView();
        }

        /// <summary>
        /// Shows what the view sets: its background, titles (with the extra title the data gives), the X axis
        /// label, its labels' angle and size, the bars' orientation, legend, grid lines and target line, the pie's style, and the gauge's theme,
        /// needle colors and ranges. The bars' width and the pie's percentages are given to each new series (ShowXY, ShowPie).
        /// </summary>
        private void ApplyView()
        {
            this.Opacity = View.Opacity;
            this.Background = new LinearGradientBrush(new GradientStopCollection() { new GradientStop() { Color = ColorConstants.GetColor(View.Background1), Offset = 0 }, new GradientStop() { Color = ColorConstants.GetColor(View.Background2), Offset = 1 } }, 90);
            Brush oLabelBrush = ColorConstants.GetBrush(View.LabelColor);
            m_oTitle.Text = (View.Title + " " + View.ExtraTitle).Trim();
            m_oSubTitle.Text = View.SubTitle;
            m_oXAxisLabel.Text = View.XAxisLabel;
            m_oTitle.Foreground = oLabelBrush;
            m_oSubTitle.Foreground = oLabelBrush;
            m_oXAxisLabel.Foreground = oLabelBrush;

            m_oXYChart.Palette = App.GetPalette(View.Palette);
            m_oXYChart.LegendVisible = View.IsLegendVisible;
            m_oXYChart.Orientation = View.IsOrientationHorizontal ? Orientation.Horizontal : Orientation.Vertical;
            m_oXLabels.Angle = View.LabelAngle;
            m_oXLabels.FontSize = View.LabelSize;
            // Hidden grid lines stay in the chart, drawn with no width: the chart adds its own
            // where it finds none.
            m_oXGridLines.StrokeThickness = View.IsGridVisible ? 1 : 0;
            m_oYGridLines.StrokeThickness = View.IsGridVisible ? 1 : 0;
            m_oTargetLine.Visibility = View.IsTargetLineVisible ? Visibility.Visible : Visibility.Collapsed;
            m_oTargetLine.Stroke = ColorConstants.GetBrush(View.TargetLineColor);
            m_oTargetLine.StrokeThickness = View.TargetLineWidth;
            m_oTargetLine.StrokeDashArray = View.IsTargetLineSolid ? null : new DoubleCollection() { 5, 2 };
            m_oTargetLine.Value = View.TargetLineValue;

            m_oPieChart.Palette = App.GetPalette(View.Palette);
            m_oPieChart.LegendVisible = View.IsLegendVisible;
            m_oPieChart.ChartKind = View.IsPie3D ? PieChartKind.Pie : PieChartKind.Pie2D;

            m_oGauge.Theme = View.Theme;
            m_oGaugeNeedle1.Foreground = ColorConstants.GetBrush(View.Needle1);
            m_oGaugeNeedle2.Foreground = ColorConstants.GetBrush(View.Needle2);
            ApplyGaugeRanges();
        }

        /// <summary>
        /// The gauge's bands. Normal: green up to RangeGreen, yellow on to RangeYellow and red on to
        /// RangeRed, on the scale, or as shares of RangeMaximum of the scale's top when
        /// RangeIsPercentage. Difference: the view's three ranges as they are given.
        /// </summary>
        private void ApplyGaugeRanges()
        {
            if (View.IsRangeNormal)
            {
                double dScale = View.RangeIsPercentage ? m_oGauge.Maximum / View.RangeMaximum : 1;
                SetGaugeRange(m_aGaugeRanges[0], 0, View.RangeGreen * dScale, ColorConstants.Green.ToString());
                SetGaugeRange(m_aGaugeRanges[1], View.RangeGreen * dScale, View.RangeYellow * dScale, ColorConstants.Yellow.ToString());
                SetGaugeRange(m_aGaugeRanges[2], View.RangeYellow * dScale, View.RangeRed * dScale, ColorConstants.Red.ToString());
                return;
            }
            SetGaugeRange(m_aGaugeRanges[0], View.Range1Start, View.Range1End, View.Range1Color);
            SetGaugeRange(m_aGaugeRanges[1], View.Range2Start, View.Range2End, View.Range2Color);
            SetGaugeRange(m_aGaugeRanges[2], View.Range3Start, View.Range3End, View.Range3Color);
        }

        /// <summary>
        /// A band that would end before it starts ends where it starts, and its start is cleared
        /// first: each change redraws the range, whose tick marks cannot count backwards.
        /// </summary>
        private void SetGaugeRange(RadialRange oRange, double dStart, double dEnd, string sColor)
        {
            oRange.Minimum = double.NaN;
            oRange.Maximum = Math.Max(dStart, dEnd);
            oRange.Minimum = dStart;
            oRange.ColorStops = new ColorStopCollection() { new ColorStop() { Color = ColorConstants.GetColor(sColor) } };
        }

        /// <summary>
        /// The first needle, the second and the odometer under them, on a scale up to the
        /// service's maximum, or the view's where the service gives none.
        /// </summary>
        private void ShowGauge(int iNeedle1, int iNeedle2, double dOdometer, int iMaxValue)
        {
            Show(m_oGaugePanel);
            m_oGauge.Minimum = 0;
            m_oGauge.Maximum = iMaxValue > 0 ? iMaxValue : View.RangeMaximum;
            ApplyGaugeRanges();
            m_oGauge.Value = iNeedle1;
            m_oGaugeNeedle2.Value = iNeedle2;
            m_oGaugeOdometer.Text = dOdometer.ToString("N0");
        }

        private void AddNumericCell(string sText, int iRow, int iColumn)
        {
            TextBlock oCell = new TextBlock() { Text = sText, Margin = new Thickness(4, 0, 4, 0), Foreground = ColorConstants.GetBrush(View.LabelColor) };
            Grid.SetRow(oCell, iRow);
            Grid.SetColumn(oCell, iColumn);
            m_oNumeric.Children.Add(oCell);
        }

        /// <summary>
        /// A series for each of the data's: columns side by side or stacked, lines or points, as
        /// the view's chart type says.
        /// </summary>
        private void ShowXY(ChartData oChartData)
        {
            Show(m_oXYChart);
            m_oXYChart.Palette = App.GetPalette(View.Palette);
            m_oXYChart.XPath = "X";
            m_oXYChart.DataSeries.Clear();

            SeriesCollection oTarget = m_oXYChart.DataSeries;
            if (View.ChartType == "Stacked" || View.ChartType == "Stacked 100")
            {
                CompositeSeries oStack = new CompositeSeries() { CompositionKind = View.ChartType == "Stacked" ? CompositionKind.Stacked : CompositionKind.Stacked100 };
                m_oXYChart.DataSeries.Add(oStack);
                oTarget = oStack.SubSeries;
            }

            foreach (ChartSeries oChartSeries in oChartData.Series)
            {
                Series oSeries;
                if (View.ChartType == "Line")
                {
                    oSeries = new LineSeries() { YPath = "Y" };
                }
                else if (View.ChartType == "Point")
                {
                    oSeries = new MarkerSeries() { YPath = "Y" };
                }
                else
                {
                    oSeries = new BarSeries() { YPath = "Y" };
                }
                oSeries.Label = oChartSeries.LegendLabel;
                oSeries.RelativePointSpace = 1 - View.BarWidth;
                oSeries.DataSource = oChartSeries.SeriesData.ToList();
                oTarget.Add(oSeries);
            }
        }

        private void ShowPie(ChartData oChartData)
        {
            Show(m_oPieChart);
            m_oPieChart.Palette = App.GetPalette(View.Palette);
            m_oPieChart.XPath = "X";
            m_oPieChart.DataSeries.Clear();

            ChartSeries oChartSeries = oChartData.Series.FirstOrDefault();
            if (oChartSeries != null)
            {
                // As percentages, each slice is its share of the whole, shown on the slice.
                double dTotal = View.IsPiePercentage ? oChartSeries.SeriesData.Sum(row => row.Y) / 100 : 0;
                PieSeries oSeries = new PieSeries() { YPath = "Y", Label = oChartSeries.LegendLabel, ShowPointAnnotations = View.IsPiePercentage };
                oSeries.DataSource = dTotal == 0 ? oChartSeries.SeriesData.ToList() : oChartSeries.SeriesData.Select(row => new ChartSeriesData() { Group = row.Group, X = row.X, Y = Math.Round(row.Y / dTotal, 1), Drilldown = row.Drilldown }).ToList();
                m_oPieChart.DataSeries.Add(oSeries);
            }
        }

        private void ShowException(Exception e)
        {
            Show(m_oMessage);
            m_oMessage.Text = e.Message;
        }

        /// <summary>
        /// Shows one of the chart's displays and hides the others.
        /// </summary>
        private void Show(UIElement oElement)
        {
            foreach (UIElement oChild in m_oLayout.Children)
            {
                oChild.Visibility = oChild == oElement ? Visibility.Visible : Visibility.Collapsed;
            }
            m_oXAxisLabel.Visibility = oElement == m_oXYChart ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Mouse

        /// <summary>
        /// A right-clicked data point's drilldown becomes the view's report drilldown.
        /// </summary>
        private void OnMouseRightButtonDownOnDataPoint(object sender, SelectedDataPointEventArgs e)
        {
            ChartSeriesData oData = e.DataPointContext.DataPoint == null ? null : e.DataPointContext.DataPoint.DataContext as ChartSeriesData;
            if (oData != null)
            {
                View.ReportDrilldownSql = oData.Drilldown;
            }
            IsDrilling = true;
            if (RightClickedDataPoint != null)
            {
                RightClickedDataPoint(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A right click that drilled into a data point ends the drill here and opens no menu.
        /// </summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDrilling)
            {
                IsDrilling = false;
                return;
            }
            e.Handled = true;
            if (RightClicked != null)
            {
                RightClicked(this, EventArgs.Empty);
            }
        }

        #endregion

        public override void DisposeCustom()
        {
            m_oXYChart.MouseRightButtonDownOnDataPoint -= OnMouseRightButtonDownOnDataPoint;
            m_oPieChart.MouseRightButtonDownOnDataPoint -= OnMouseRightButtonDownOnDataPoint;
            this.RemoveHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnMouseRightButtonDown));
            m_oXYChart.Dispose();
            m_oPieChart.Dispose();
            m_oGauge.Dispose();
        }
    }
}
