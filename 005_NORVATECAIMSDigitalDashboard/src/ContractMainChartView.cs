/*
 * Keeps a contract chart's settings as bindable state and reports each change. Every property
 * setter stores the new value only when it differs from the old one and then calls
 * NotifyPropertyChanged, which raises PropertyChanged with the property name and then ViewChanged,
 * so one effective change fires both events in that order. The parameterless constructor seeds
 * defaults straight into fields, so no event fires while building. The copy constructor copies
 * another instance field by field and fills its own filter lists item by item instead of sharing
 * the source's collections.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class ContractMainChartView : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised after PropertyChanged on each effective change; it carries empty EventArgs, so a
		/// listener learns that the view changed but not which setting.
		/// </summary>
		public event EventHandler ViewChanged;
		private string m_sFacility = String.Empty;
		private string m_sFilter1 = String.Empty;
		private string m_sFilter2 = String.Empty;
		private string m_sFilter3 = String.Empty;
		private string m_sFilter4 = String.Empty;
		/// <summary>
		/// Each instance starts with its own empty list; a setter can later replace it with the
		/// caller's collection, which is then shared rather than copied.
		/// </summary>
		private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
		/// <summary>
		/// The two period flags are stored and set separately; the defaults turn on only the fixed
		/// one.
		/// </summary>
		private bool m_bIsPeriodFixed = false;
		private bool m_bIsPeriodCustom = false;
		private string m_sPeriod = String.Empty;
		/// <summary>
		/// DateTime.Today is read per instance at construction, so begin and end start equal, at
		/// midnight of the creation day.
		/// </summary>
		private DateTime m_oPeriodBegin = DateTime.Today;
		private DateTime m_oPeriodEnd = DateTime.Today;
		private string m_sGroupBy = String.Empty;
		private string m_sGroupByOption = String.Empty;
		private string m_sGroupByOptionAmount = String.Empty;
		private string m_sDateType = String.Empty;
		private bool m_bIsCost = false;
		private bool m_bIsCount = false;
		private string m_sCostType = String.Empty;

        /// <summary>
        /// Reads App.CurrentFacility once, so later changes to it do not reach this view; count is
        /// chosen over cost by default.
        /// </summary>
        public ContractMainChartView()
		{
			m_sFacility = App.CurrentFacility;
			m_sFilter1 = "Building";
			m_sFilter2 = "Cost Center";
			m_sFilter3 = "Equipment Type";
			m_sFilter4 = "Provider";
			m_bIsPeriodFixed = true;
			m_sPeriod = "Current Year";
			m_sGroupBy = "Cost Center";
			m_sGroupByOption = "All";
			// Kept as text; this class never parses it, so any string is accepted.
			m_sGroupByOptionAmount = "10";
			m_sDateType = "Contract Start Date";
			m_bIsCost = false;
			m_bIsCount = true;
			m_sCostType = "Total Applied Cost";
		}
        /// <summary>
        /// oView must not be null, since its first property read would throw
        /// NullReferenceException; fields are written directly, so neither event fires while
        /// copying.
        /// </summary>
        public ContractMainChartView(ContractMainChartView oView)
		{
			m_sFacility = oView.Facility;
			m_sFilter1 = oView.Filter1;
			m_sFilter2 = oView.Filter2;
			m_sFilter3 = oView.Filter3;
			m_sFilter4 = oView.Filter4;
			m_bIsPeriodFixed = oView.IsPeriodFixed;
			m_bIsPeriodCustom = oView.IsPeriodCustom;
			m_sPeriod = oView.Period;
			m_oPeriodBegin = oView.PeriodBegin;
			m_oPeriodEnd = oView.PeriodEnd;
			m_sGroupBy = oView.GroupBy;
			m_sGroupByOption = oView.GroupByOption;
			m_sGroupByOptionAmount = oView.GroupByOptionAmount;
			m_sDateType = oView.DateType;
			m_bIsCost = oView.IsCost;
			m_bIsCount = oView.IsCount;
			m_sCostType = oView.CostType;
			// Copying items into this instance's lists keeps the two views independent: adding to
			// or removing from one view's list afterwards leaves the other unchanged.
			m_sFilter1List.Clear();
			m_sFilter2List.Clear();
			m_sFilter3List.Clear();
			m_sFilter4List.Clear();
            foreach (string sItem in oView.Filter1List)
                m_sFilter1List.Add(sItem);
			foreach (string sItem in oView.Filter2List)
				m_sFilter2List.Add(sItem);
			foreach (string sItem in oView.Filter3List)
				m_sFilter3List.Add(sItem);
			foreach (string sItem in oView.Filter4List)
				m_sFilter4List.Add(sItem);
		}

		/// <summary>
		/// Both events are null-checked, so a view with no subscribers changes silently.
		/// </summary>
		private void NotifyPropertyChanged(string sProperty)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
			}
			if (ViewChanged != null)
			{
				ViewChanged(this, new EventArgs());
			}
		}


		public string Facility
		{
			get { return m_sFacility; }
			set
			{
				// String != compares by value, so assigning an equal string raises nothing;
				// assigning null over a non-empty value does store and notify.
				if (m_sFacility != value)
				{
					m_sFacility = value;
					NotifyPropertyChanged("Facility");
				}
			}
		}

		public string Filter1
		{
			get { return m_sFilter1; }
			set
			{
				if (m_sFilter1 != value)
				{
					m_sFilter1 = value;
					NotifyPropertyChanged("Filter1");
				}
			}
		}

		public string Filter2
		{
			get { return m_sFilter2; }
			set
			{
				if (m_sFilter2 != value)
				{
					m_sFilter2 = value;
					NotifyPropertyChanged("Filter2");
				}
			}
		}

		public string Filter3
		{
			get { return m_sFilter3; }
			set
			{
				if (m_sFilter3 != value)
				{
					m_sFilter3 = value;
					NotifyPropertyChanged("Filter3");
				}
			}
		}

		public string Filter4
		{
			get { return m_sFilter4; }
			set
			{
				if (m_sFilter4 != value)
				{
					m_sFilter4 = value;
					NotifyPropertyChanged("Filter4");
				}
			}
		}

		/// <summary>
		/// Compares references, not contents: a new collection with the same items still notifies,
		/// while adding to the current list raises only its own CollectionChanged, never
		/// ViewChanged.
		/// </summary>
		public ObservableCollection<string> Filter1List
		{
			get { return m_sFilter1List; }
			set
			{
				if (m_sFilter1List != value)
				{
					m_sFilter1List = value;
					NotifyPropertyChanged("Filter1List");
				}
			}
		}
		public ObservableCollection<string> Filter2List
		{
			get { return m_sFilter2List; }
			set
			{
				if (m_sFilter2List != value)
				{
					m_sFilter2List = value;
					NotifyPropertyChanged("Filter2List");
				}
			}
		}
		public ObservableCollection<string> Filter3List
		{
			get { return m_sFilter3List; }
			set
			{
				if (m_sFilter3List != value)
				{
					m_sFilter3List = value;
					NotifyPropertyChanged("Filter3List");
				}
			}
		}
		public ObservableCollection<string> Filter4List
		{
			get { return m_sFilter4List; }
			set
			{
				if (m_sFilter4List != value)
				{
					m_sFilter4List = value;
					NotifyPropertyChanged("Filter4List");
				}
			}
		}

		public bool IsPeriodFixed
		{
			get { return m_bIsPeriodFixed; }
			set
			{
				if (m_bIsPeriodFixed != value)
				{
					m_bIsPeriodFixed = value;
					NotifyPropertyChanged("IsPeriodFixed");
				}
			}
		}

		public bool IsPeriodCustom
		{
			get { return m_bIsPeriodCustom; }
			set
			{
				if (m_bIsPeriodCustom != value)
				{
					m_bIsPeriodCustom = value;
					NotifyPropertyChanged("IsPeriodCustom");
				}
			}
		}

		public string Period
		{
			get { return m_sPeriod; }
			set
			{
				if (m_sPeriod != value)
				{
					m_sPeriod = value;
					NotifyPropertyChanged("Period");
				}
			}
		}

		public DateTime PeriodBegin
		{
			get { return m_oPeriodBegin; }
			set 
			{
				// DateTime != compares ticks, so setting the same instant again raises nothing.
				if(m_oPeriodBegin != value)
				{
					m_oPeriodBegin = value;
					NotifyPropertyChanged("PeriodBegin");
				}
			}
		}

		public DateTime PeriodEnd
		{
			get { return m_oPeriodEnd; }
			set
			{
				if(m_oPeriodEnd != value)
				{
					m_oPeriodEnd = value;
					NotifyPropertyChanged("PeriodEnd");
				}
			}
		}

		public string GroupBy
		{
			get { return m_sGroupBy; }
			set
			{
				if (m_sGroupBy != value)
				{
					m_sGroupBy = value;
					NotifyPropertyChanged("GroupBy");
				}
			}
		}

		public string GroupByOption
		{
			get { return m_sGroupByOption; }
			set
			{
				if (m_sGroupByOption != value)
				{
					m_sGroupByOption = value;
					NotifyPropertyChanged("GroupByOption");
				}
			}
		}

		public string GroupByOptionAmount
		{
			get { return m_sGroupByOptionAmount; }
			set
			{
				if (m_sGroupByOptionAmount != value)
				{
					m_sGroupByOptionAmount = value;
					NotifyPropertyChanged("GroupByOptionAmount");
				}
			}
		}

		public string DateType
		{
			get { return m_sDateType; }
			set
			{
				if (m_sDateType != value)
				{
					m_sDateType = value;
					NotifyPropertyChanged("DateType");
				}
			}
		}

		/// <summary>
		/// IsCost and IsCount are independent flags; each setter changes only its own, so switching
		/// from count to cost means setting IsCost true and IsCount false, which raises two pairs
		/// of events.
		/// </summary>
		public bool IsCost
		{
			get { return m_bIsCost; }
			set
			{
				if (m_bIsCost != value)
				{
					m_bIsCost = value;
					NotifyPropertyChanged("IsCost");
				}
			}
		}

		public bool IsCount
		{
			get { return m_bIsCount; }
			set
			{
				if (m_bIsCount != value)
				{
					m_bIsCount = value;
					NotifyPropertyChanged("IsCount");
				}
			}
		}

		public string CostType
		{
			get { return m_sCostType; }
			set
			{
				if (m_sCostType != value)
				{
					m_sCostType = value;
					NotifyPropertyChanged("CostType");
				}
			}
		}
	}
}
