/*
 * A base user control for dashboard charts. It holds a ChartView, checks its alert rule against
 * series data, and runs a repeating timer that raises AlertTriggered. Setting View subscribes to
 * the view's property changes. Each change goes to UpdateChartData if the property name is in
 * App's refresh list, and to UpdateChartUI otherwise. Subclasses override the virtual hooks and
 * pass fetched data to ProcessAlert, which sets opacity and can send one email request each time
 * the chart enters the alerting state. Dispose runs DisposeCustom first, then unsubscribes from
 * the view and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using NORVATEC.AIMS.DigitalDashboard;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public class BaseChart : UserControl, IDisposable
    {
        public event EventHandler AlertTriggered = null;
        public event EventHandler AlertReset = null;

        /// <summary>
        /// Latches the alerting state so the email goes out only on the change from not alerting to
        /// alerting. It is cleared when ProcessAlert finds no matching point, or when UpdateChartUI
        /// sees the operator None.
        /// </summary>
        private bool m_bIsAlerting = false;

        private DispatcherTimer m_oAlertTimer = null;
        /// <summary>
        /// Starts as a fresh view so the constructor can read Alert.Frequency before any View is
        /// assigned. The constructor does not subscribe to this initial instance.
        /// </summary>
        private ChartView m_oView = new ChartView();

        public BaseChart()
        {
            // In design mode no timer is created, so m_oAlertTimer stays null.
            if (!App.IsDesignMode)
            {
                m_oAlertTimer = new DispatcherTimer();
                m_oAlertTimer.Tick += new EventHandler(AlertTimerTick);
                // Frequency is read as milliseconds, through the days, hours, minutes, seconds,
                // milliseconds overload, so 5000 gives a five-second tick.
                m_oAlertTimer.Interval = new System.TimeSpan(0, 0, 0, 0, m_oView.Alert.Frequency);
                // Each tick raises AlertTriggered whether or not IsAlerting is true, so handlers
                // can read IsAlerting to tell the two cases apart.
                m_oAlertTimer.Start();
            }
        }

        public void Dispose()
        {
            // Subclass cleanup runs while the view is still subscribed and the timer is still
            // running.
            DisposeCustom();
            m_oView.PropertyChanged -= OnPropertyChanged;

            if (!App.IsDesignMode)
            {
                m_oAlertTimer.Stop();
                m_oAlertTimer.Tick -= new EventHandler(AlertTimerTick);
            }
        }

        /// <summary>
        /// Returns true if any point in any series matches the operator against Threshold. Any
        /// operator other than the three listed, None included, never matches. Opacity is
        /// overwritten for every point, so the last point visited decides the final value.
        /// </summary>
        protected bool ProcessAlert(ChartData oChartData)
        {
            bool bReturnResult = false;

            foreach (ChartSeries oChartSeries in oChartData.Series)
            {
                foreach (ChartSeriesData oChartSeriesData in oChartSeries.SeriesData)
                {
                    if (m_oView.Alert.Operator == "Greater Than")
                    {
                        if (oChartSeriesData.Y > m_oView.Alert.Threshold)
                        {
                            bReturnResult = true;
                        }
                    }
                    else if (m_oView.Alert.Operator == "Equal To")
                    {
                        if (oChartSeriesData.Y == m_oView.Alert.Threshold)
                        {
                            bReturnResult = true;
                        }
                    }
                    else if (m_oView.Alert.Operator == "Less Than")
                    {
                        if (oChartSeriesData.Y < m_oView.Alert.Threshold)
                        {
                            bReturnResult = true;
                        }
                    }

                    if (m_oView.Alert.IsVisualizeOpacity)
                    {
                        double dOpacity = 1;

                        // A zero threshold skips the division and uses the minimum opacity.
                        if (m_oView.Alert.Threshold == 0)
                        {
                            dOpacity = 0.1;
                        }
                        else
                        {
                            // For example, with Threshold 50: Y 20 gives 0.4 and is kept; Y 3
                            // gives 0.06 and is raised to 0.1; Y 48 gives 0.96 and is set to 1.
                            dOpacity = oChartSeriesData.Y / m_oView.Alert.Threshold;
                        }

                        // A ratio of exactly zero, meaning Y is zero, gives full opacity instead
                        // of the minimum. Negative ratios fall into the 0.1 branch.
                        if (dOpacity == 0)
                        {
                            dOpacity = 1;
                        }
                        else if (dOpacity < 0.1)
                        {
                            dOpacity = 0.1;
                        }
                        else if (dOpacity > 0.9)
                        {
                            dOpacity = 1;
                        }

                        m_oView.Opacity = dOpacity;
                    }
                    else
                    {
                        m_oView.Opacity = 1;
                    }
                }
            }

            if (bReturnResult)
            {
                // Later matching calls return true without resending, until a call with no match
                // clears the flag.
                if (!m_bIsAlerting)
                {
                    m_bIsAlerting = true;

                    if (View.Alert.IsEmail)
                    {
                        // An empty address skips the email, but the chart still counts as
                        // alerting.
                        if (View.Alert.Address != string.Empty)
                        {
                            Dictionary<string, Object> oParameters = new Dictionary<string, Object>();
                            oParameters.Add("Address", View.Alert.Address);
                            oParameters.Add("Subject", View.Alert.Subject);
                            oParameters.Add("Body", View.Alert.Body);

                            App.GetMainPage().Client.Process("EmailAlert", oParameters, null, null);
                        }
                    }
                }

                return true;
            }
            else
            {
                m_bIsAlerting = false;

                return false;
            }
        }

        /// <summary>
        /// Maps the view's chart type string to the enum, with five strings mapping to XY. Any
        /// other string, including null, throws ArgumentException.
        /// </summary>
        protected ChartType GetChartType()
        {
            if (m_oView.ChartType == "Column" || m_oView.ChartType == "Line" || m_oView.ChartType == "Stacked" || m_oView.ChartType == "Stacked 100" || m_oView.ChartType == "Point")
            {
                return ChartType.XY;
            }
            else if (m_oView.ChartType == "Pie")
            {
                return ChartType.Pie;
            }
            else if (m_oView.ChartType == "Gauge")
            {
                return ChartType.Gauge;
            }
            else if (m_oView.ChartType == "Numeric")
            {
                return ChartType.Numeric;
            }
            else
            {
                throw new ArgumentException(string.Format("Chart type '{0}' is undefined.", m_oView.ChartType), "ChartType");
            }
        }

        /// <summary>
        /// If parsing fails the result is 0, so a real zero and bad input return the same value.
        /// ValidateInt below works the same way.
        /// </summary>
        protected double ValidateDouble(string sValue)
        {
            double dReturn = 0;
            double.TryParse(sValue, out dReturn);
            return dReturn;
        }

        protected int ValidateInt(string sValue)
        {
            int iReturn = 0;
            int.TryParse(sValue, out iReturn);
            return iReturn;
        }

        private void AlertTimerTick(object sender, EventArgs e)
        {
            // The tick handler does not raise the event directly; it schedules AlertChart through
            // SmartDispatcher.BeginInvoke.
            SmartDispatcher.BeginInvoke(() => AlertChart());
        }

        private void AlertChart()
        {
            if (AlertTriggered != null)
            {
                AlertTriggered(this, new EventArgs());
            }
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ChartView oPropertyView = sender as ChartView;
            // Changes made while the view is copying are ignored, so a copy triggers neither a
            // data reload nor a redraw.
            if (!oPropertyView.IsCopying())
            {
                App.Debug(string.Format("Property '{0}' changed on chart '{1}'.", e.PropertyName, oPropertyView.Title));

                // Properties on App's list need fresh data; all other properties only need the UI
                // redrawn.
                if (App.GetPropertiesThatDoRefreshChart().Contains(e.PropertyName))
                {
                    UpdateChartData();
                }
                else
                {
                    UpdateChartUI();
                }
            }
        }

        /// <summary>
        /// Refresh does not update the chart itself; it queues the view with App.
        /// </summary>
        public virtual void Refresh()
        {
            App.QueueChart(View);
        }

        public virtual void UpdateChartData()
        {
        }

        public virtual void UpdateChartUI()
        {
            // Restarting the timer picks up a changed Frequency and also restarts the countdown to
            // the next tick.
            m_oAlertTimer.Stop();
            m_oAlertTimer.Interval = new System.TimeSpan(0, 0, 0, 0, m_oView.Alert.Frequency);
            m_oAlertTimer.Start();

            // With operator None, every UI update clears alerting and raises AlertReset, even if
            // the chart was not alerting.
            if (m_oView.Alert.Operator == "None")
            {
                m_bIsAlerting = false;

                if (AlertReset != null)
                {
                    AlertReset(this, new EventArgs());
                }
            }
        }

        public virtual void ExecuteSQLRecords(string sData)
        {
            //Event used triggered by SQL
        }

        public virtual void ExecuteSQLRecordsException(Exception e)
        {
            //Event used triggered by SQL
        }

        public virtual void ExecuteMacroException(Exception e)
        {
        }

        public virtual void ExecutePredefinedChartException(Exception e)
        {
        }   

        public virtual void DisposeCustom()
        {
        }

        /// <summary>
        /// Setting the view also makes it the data context and subscribes to its changes, once
        /// however often the same view is set; Dispose unsubscribes the view held at that time.
        /// </summary>
        public ChartView View
        {
            get
            {
                return m_oView;
            }
            set
            {
                m_oView.PropertyChanged -= OnPropertyChanged;
                m_oView = value;
                DataContext = m_oView;

                m_oView.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Read-only view of the latch that ProcessAlert and UpdateChartUI maintain.
        /// </summary>
        public bool IsAlerting
        {
            get
            {
                return m_bIsAlerting;
            }
        }
    }
}
