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
    /// number, colored from the view's palette.
    /// </summary>
    public class GridChart : BaseChart
    {
        public event EventHandler RightClicked = null;
        public event EventHandler RightClickedDataPoint = null;
        public event ChartDataUpdatedEventHandler DataUpdated = null;

        private XYChart m_oXYChart = new XYChart();
        private PieChart m_oPieChart = new PieChart();
        private RadialGauge m_oGauge = new RadialGauge();
        private RadialPointerNG m_oGaugeNeedle2 = new RadialPointerNG();
        private TextBlock m_oGaugeOdometer = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
        private TextBlock m_oNumeric = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 36 };
        private TextBlock m_oMessage = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };

        public GridChart()
        {
            m_oGauge.InnerContent.Add(m_oGaugeNeedle2);
            m_oGauge.InnerContent.Add(m_oGaugeOdometer);

            Grid oLayout = new Grid();
            oLayout.Children.Add(m_oXYChart);
            oLayout.Children.Add(m_oPieChart);
            oLayout.Children.Add(m_oGauge);
            oLayout.Children.Add(m_oNumeric);
            oLayout.Children.Add(m_oMessage);
            this.Content = oLayout;

            m_oXYChart.MouseRightButtonDownOnDataPoint += OnMouseRightButtonDownOnDataPoint;
            m_oPieChart.MouseRightButtonDownOnDataPoint += OnMouseRightButtonDownOnDataPoint;
            this.MouseRightButtonDown += OnMouseRightButtonDown;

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
            Dictionary<string, object> oData = new Dictionary<string, object>();
            oData.Add("ID", View.ID);

            if (View.ChartType == "Gauge")
            {
                oData.Add("Model", App.GetWorkOrderChartModel(View));
                oData.Add("Sql", View.ChartSql);
                oData.Add("MaxValueSql", View.ChartSqlMaxValue);
                App.GetMainPage().Client.Process("ExecuteGauge", oData, null, null);
            }
            else if (View.ChartType == "Numeric" || View.SqlType == "Numeric")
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
        /// series for each value of the first column.
        /// </summary>
        public override void ExecuteSQLRecords(string sData)
        {
            string[][] aRecords = App.GetSqlRecords(sData);
            ChartData oChartData = new ChartData();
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
                m_oMessage.Text = oChartData.Exception.ToString();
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
        /// Shows the gauge: the first needle is the gauge's value, the second its other pointer,
        /// the odometer the number under them.
        /// </summary>
        public void UpdateGaugeCompleted(int iNeedle1, int iNeedle2, double dOdometer, int iMaxValue)
        {
            Show(m_oGauge);
            m_oGauge.Minimum = 0;
            m_oGauge.Maximum = Math.Max(1, iMaxValue);
            m_oGauge.Value = iNeedle1;
            m_oGaugeNeedle2.Minimum = 0;
            m_oGaugeNeedle2.Maximum = m_oGauge.Maximum;
            m_oGaugeNeedle2.Value = iNeedle2;
            m_oGaugeOdometer.Text = dOdometer.ToString("N0");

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
        /// Shows the first value of the data as a number, under its label.
        /// </summary>
        public void UpdateNumericCompleted(ChartData oChartData)
        {
            Show(m_oNumeric);
            ChartSeriesData oValue = oChartData.Series.SelectMany(row => row.SeriesData).FirstOrDefault();
            m_oNumeric.Text = oValue == null ? "0" : oValue.Y.ToString("N0");
            m_oNumeric.Foreground = new SolidColorBrush(ColorConstants.GetColor(View.LabelColor));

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
            this.Opacity = View.Opacity;
            m_oXYChart.Palette = App.GetPalette(View.Palette);
            m_oPieChart.Palette = App.GetPalette(View.Palette);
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
                PieSeries oSeries = new PieSeries() { YPath = "Y", Label = oChartSeries.LegendLabel };
                oSeries.DataSource = oChartSeries.SeriesData.ToList();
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
            foreach (UIElement oChild in ((Grid)this.Content).Children)
            {
                oChild.Visibility = oChild == oElement ? Visibility.Visible : Visibility.Collapsed;
            }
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

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDrilling)
            {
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
            this.MouseRightButtonDown -= OnMouseRightButtonDown;
            m_oXYChart.Dispose();
            m_oPieChart.Dispose();
            m_oGauge.Dispose();
        }
    }
}
