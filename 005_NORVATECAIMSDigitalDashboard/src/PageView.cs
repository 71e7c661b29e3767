/*
 * Models one dashboard page: its identity, name, owner, edit and lock flags, a one- or two-tone
 * background and its list of ChartView objects. Each property setter raises PropertyChanged only
 * when the value really changes. Chart changes are forwarded, so listeners on the page also hear
 * about its charts. Charts joined through AddChart are subscribed at once, but charts that arrive
 * through the copy constructor are not and need InitializeChartViews. The Background1 and
 * IsBackgroundTwoTone setters copy Background1 into Background2 when the background is single
 * tone.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// 
    /// </summary>
    public class PageView : INotifyPropertyChanged
    {
        /// <summary>
        /// 
        /// </summary>
        private Guid m_oID = Guid.NewGuid();
        /// <summary>
        /// 
        /// </summary>
        private int m_iOrder = 0;
        /// <summary>
        /// 
        /// </summary>
        private string m_sName = string.Empty;
        /// <summary>
        /// 
        /// </summary>
        private string m_sOwner = string.Empty;
        /// <summary>
        /// 
        /// </summary>
        private bool m_bCanEdit = false;
        /// <summary>
        /// 
        /// </summary>
        private bool m_bIsLocked = false;
        /// <summary>
        /// 
        /// </summary>
        private string m_sBackground1 = Colors.LightGray.ToString();
        /// <summary>
        /// 
        /// </summary>
        private string m_sBackground2 = Colors.LightGray.ToString();
        /// <summary>
        /// 
        /// </summary>
        private bool m_bIsBackgroundTwoTone = false;
        /// <summary>
        /// 
        /// </summary>
        private List<ChartView> m_oCharts = new List<ChartView>();

        /// <summary>
        /// 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 
        /// </summary>
        public PageView()
        {
            // A new page gets a fresh Guid from the field initializer, the name "Page" and edit
            // rights.
            m_sName = "Page";
            m_bCanEdit = true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="oView"></param>
        public PageView(PageView oView)
        {
            // Set all the properties.
            m_oID = oView.ID;
            // The copy keeps the source's ID, so both pages share one ID. The order is read
            // through GetOrder because it has no property. Subscribers to the source's
            // PropertyChanged are not carried over.
            m_iOrder = oView.GetOrder();
            m_sName = oView.Name;
            m_sOwner = oView.Owner;
            m_bCanEdit = oView.CanEdit;
            m_bIsLocked = oView.IsLocked;
            m_sBackground1 = oView.Background1;
            m_sBackground2 = oView.Background2;
            m_bIsBackgroundTwoTone = oView.IsBackgroundTwoTone;

            // Copy each one of the charts onto the new page.
            foreach (ChartView oChartView in oView.GetCharts())
            {
                // The new page's list holds new ChartView objects built from the source's charts,
                // not the source's own instances.
                ChartView oChart = new ChartView(oChartView);

                // Add the cloned chart view to the charts collection for this page.
                m_oCharts.Add(oChart);
            }
        }

        #region Event Handlers
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sProperty"></param>
        private void NotifyPropertyChanged(string sProperty)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChangedChart(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                // The chart's own event args are passed on with the page as sender, so a listener
                // sees the chart's property name rather than "Charts".
                PropertyChanged(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Hooks up the events.
        /// </summary>
        public void InitializeChartViews()
        {
            foreach (ChartView oView in m_oCharts)
            {
                // Each call adds another handler to every chart, so calling it twice makes each
                // chart change arrive twice. Charts added later through AddChart are already
                // subscribed.
                oView.PropertyChanged += OnPropertyChangedChart;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="oView"></param>
        public void AddChart(ChartView oView)
        {
            // Contains uses the chart's equality, so a chart already on the page is ignored, with
            // no event and no second subscription.
            if (m_oCharts.Contains(oView) == false)
            {
                oView.PropertyChanged += OnPropertyChangedChart;

                m_oCharts.Add(oView);

                if (PropertyChanged!=null)
                {
                    // Listeners are told with the name "Charts" after the list gains a chart.
                    PropertyChanged(this, new PropertyChangedEventArgs("Charts"));
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="oView"></param>
        public void RemoveChart(ChartView oView)
        {
            // Removing a chart that isn't on the page does nothing and raises no event.
            if (m_oCharts.Contains(oView))
            {
                m_oCharts.Remove(oView);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Charts"));
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<ChartView> GetCharts()
        {
            // The live list is returned. Adding to it directly skips the subscription and the
            // "Charts" event that AddChart supplies.
            return m_oCharts;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public UserDashboardPageView GetUserView()
        {
            // Only Order is copied into the new UserDashboardPageView; the other page settings are
            // not carried over.
            UserDashboardPageView oView = new UserDashboardPageView();

            oView.Order = m_iOrder;

            return oView;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public void SetOrder(int iOrder)
        {
            // The order has no change notification, so bound controls aren't told when it changes.
            m_iOrder = iOrder;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetOrder()
        {
            return m_iOrder;
        }

        /// <summary>
        /// 
        /// </summary>
        public Guid ID
        {
            get
            {
                return m_oID;
            }

            set
            {
                // Like the other setters, this compares first, so assigning the current value
                // raises nothing.
                if (m_oID != value)
                {
                    m_oID = value;

                    NotifyPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Name
        {
            get
            {
                return m_sName;
            }

            set
            {
                if (m_sName != value)
                {
                    m_sName = value;

                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Owner
        {
            get
            {
                return m_sOwner;
            }

            set
            {
                if (m_sOwner != value)
                {
                    m_sOwner = value;

                    NotifyPropertyChanged("Owner");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return m_bCanEdit;
            }

            set
            {
                if (m_bCanEdit != value)
                {
                    m_bCanEdit = value;

                    NotifyPropertyChanged("CanEdit");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return m_bIsLocked;
            }

            set
            {
                if (m_bIsLocked != value)
                {
                    m_bIsLocked = value;

                    NotifyPropertyChanged("IsLocked");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Background1
        {
            get
            {
                return m_sBackground1;
            }

            set
            {
                if (m_sBackground1 != value)
                {
                    m_sBackground1 = value;

                    NotifyPropertyChanged("Background1");

                    // If the background is single tone, then make the second background colour be the same.
                    if (IsBackgroundTwoTone == false)
                    {
                        // Example: on a single-tone page, setting Background1 to a new colour
                        // raises "Background1" and then, through this setter, "Background2",
                        // leaving both colours equal.
                        Background2 = value;
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Background2
        {
            get
            {
                return m_sBackground2;
            }

            set
            {
                if (m_sBackground2 != value)
                {
                    m_sBackground2 = value;

                    NotifyPropertyChanged("Background2");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsBackgroundTwoTone
        {
            get
            {
                return m_bIsBackgroundTwoTone;
            }

            set
            {
                if (m_bIsBackgroundTwoTone != value)
                {
                    m_bIsBackgroundTwoTone = value;

                    NotifyPropertyChanged("IsBackgroundTwoTone");

                    // If the background is single tone, then make the second background colour be the same.
                    if (value == false)
                    {
                        // Switching to single tone copies Background1 into Background2. Switching
                        // to two tone leaves Background2 as it was.
                        Background2 = Background1;
                    }
                }
            }
        }
    }
}
