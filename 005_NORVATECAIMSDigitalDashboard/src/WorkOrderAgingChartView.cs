/*
 * Keeps a work-order aging chart's settings as bindable state that fires events when they change.
 * A setter that receives a value different from the stored one saves it and calls
 * NotifyPropertyChanged, which raises PropertyChanged with the name and then the nameless
 * ViewChanged. The parameterless constructor writes defaults directly to fields, raising nothing,
 * and the copy constructor takes every setting from another view while rebuilding the four filter
 * lists as separate collections.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class WorkOrderAgingChartView : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Fires after PropertyChanged for every effective change, including list replacement, but
		/// not for edits inside a filter list.
		/// </summary>
		public event EventHandler ViewChanged;
		private string m_sFacility = String.Empty;
		private string m_sFilter1 = String.Empty;
		private string m_sFilter2 = String.Empty;
		private string m_sFilter3 = String.Empty;
		private string m_sFilter4 = String.Empty;
		private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();
		/// <summary>
		/// Date basis and time unit are each a pair of separate booleans; defaults set IsDueDate
		/// and IsHours, leaving their partners false.
		/// </summary>
		private bool m_bIsRequestDate = false;
		private bool m_bIsDueDate = false;
		private bool m_bIsHours = false;
		private bool m_bIsDays = false;
		/// <summary>
		/// Aging thresholds are kept as strings and never parsed here; defaults are "0", "5", "10",
		/// and "14" for AgingOver.
		/// </summary>
		private string m_sAging1st = String.Empty;
		private string m_sAging2nd = String.Empty;
		private string m_sAging3rd = String.Empty;
		private string m_sAgingOver = String.Empty;
		private string m_sTargetField = String.Empty;
		/// <summary>
		/// The only string setting the default constructor leaves as String.Empty, so a fresh view
		/// reports an empty TargetCode.
		/// </summary>
		private string m_sTargetCode = String.Empty;
		private string m_sGroupBy = String.Empty;
		private string m_sGroupByOption = String.Empty;
		private string m_sGroupByOptionAmount = String.Empty;

        /// <summary>
        /// App.CurrentFacility is read once here, so later changes to it do not reach this view.
        /// </summary>
        public WorkOrderAgingChartView()
		{
			m_sFacility = App.CurrentFacility;
			m_sFilter1 = "Employee";
			m_sFilter2 = "Service Department";
			m_sFilter3 = "Facility";
			m_sFilter4 = "Cost Center";
			m_bIsDueDate = true;
			m_bIsHours = true;
			m_sAging1st = "0";
			m_sAging2nd = "5";
			m_sAging3rd = "10";
			m_sAgingOver = "14";
			m_sTargetField = "Cost Center";
			m_sGroupBy = "Cost Center";
			m_sGroupByOption = "All";
			m_sGroupByOptionAmount = "10";
		}
		/// <summary>
		/// oView must be non-null; a null argument throws NullReferenceException on the first read.
		/// </summary>
		public WorkOrderAgingChartView(WorkOrderAgingChartView oView)
		{
			m_sFacility = oView.Facility;
			m_sFilter1 = oView.Filter1;
			m_sFilter2 = oView.Filter2;
			m_sFilter3 = oView.Filter3;
			m_sFilter4 = oView.Filter4;
			m_bIsRequestDate = oView.IsRequestDate;
			m_bIsDueDate = oView.IsDueDate;
			m_bIsHours = oView.IsHours;
			m_bIsDays = oView.IsDays;
			m_sAging1st = oView.Aging1st;
			m_sAging2nd = oView.Aging2nd;
			m_sAging3rd = oView.Aging3rd;
			m_sAgingOver = oView.AgingOver;
			m_sTargetField = oView.TargetField;
			m_sTargetCode = oView.TargetCode;
			m_sGroupBy = oView.GroupBy;
			m_sGroupByOption = oView.GroupByOption;
			m_sGroupByOptionAmount = oView.GroupByOptionAmount;
			// Rebuilding the lists item by item, rather than taking oView's collections, means
			// later edits to either view's lists leave the other unaffected.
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
		/// Order matters to listeners: PropertyChanged runs before ViewChanged, and an absent
		/// subscriber for either is skipped.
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
				// Example: Facility "A" set to "A" raises nothing; set to "B" it raises
				// PropertyChanged("Facility") then ViewChanged.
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
		/// Replacing the list notifies; mutating it through Add or Remove does not reach
		/// PropertyChanged or ViewChanged.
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

		public bool IsRequestDate
		{
			get { return m_bIsRequestDate; }
			set
			{
				// Setting IsRequestDate true does not clear IsDueDate; keeping only one of the
				// pair on is up to the caller.
				if (m_bIsRequestDate != value)
				{
					m_bIsRequestDate = value;
					NotifyPropertyChanged("IsRequestDate");
				}
			}
		}

		public bool IsDueDate
		{
			get { return m_bIsDueDate; }
			set
			{
				if (m_bIsDueDate != value)
				{
					m_bIsDueDate = value;
					NotifyPropertyChanged("IsDueDate");
				}
			}
		}

		public bool IsHours
		{
			get { return m_bIsHours; }
			set
			{
				if (m_bIsHours != value)
				{
					m_bIsHours = value;
					NotifyPropertyChanged("IsHours");
				}
			}
		}

		public bool IsDays
		{
			get { return m_bIsDays; }
			set
			{
				if (m_bIsDays != value)
				{
					m_bIsDays = value;
					NotifyPropertyChanged("IsDays");
				}
			}
		}

		public string Aging1st
		{
			get { return m_sAging1st; }
			set
			{
				// Example: changing Aging2nd from "5" to "7" raises PropertyChanged("Aging2nd")
				// then ViewChanged; writing "5" when it is already "5" raises nothing.
				if (m_sAging1st != value)
				{
					m_sAging1st = value;
					NotifyPropertyChanged("Aging1st");
				}
			}
		}

		public string Aging2nd
		{
			get { return m_sAging2nd; }
			set
			{
				if (m_sAging2nd != value)
				{
					m_sAging2nd = value;
					NotifyPropertyChanged("Aging2nd");
				}
			}
		}


		public string Aging3rd
		{
			get { return m_sAging3rd; }
			set
			{
				if (m_sAging3rd != value)
				{
					m_sAging3rd = value;
					NotifyPropertyChanged("Aging3rd");
				}
			}
		}

		public string AgingOver
		{
			get { return m_sAgingOver; }
			set
			{
				if (m_sAgingOver != value)
				{
					m_sAgingOver = value;
					NotifyPropertyChanged("AgingOver");
				}
			}
		}

		public string TargetField
		{
			get { return m_sTargetField; }
			set
			{
				if (m_sTargetField != value)
				{
					m_sTargetField = value;
					NotifyPropertyChanged("TargetField");
				}
			}
		}

		public string TargetCode
		{
			get { return m_sTargetCode; }
			set
			{
				if (m_sTargetCode != value)
				{
					m_sTargetCode = value;
					NotifyPropertyChanged("TargetCode");
				}
			}
		}

		/// <summary>
		/// GroupBy, GroupByOption and GroupByOptionAmount default to "Cost Center", "All" and "10";
		/// each notifies on its own, so changing all three raises three pairs of events.
		/// </summary>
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
				// Kept as text like the aging thresholds; the default is the string "10", not the
				// number 10.
				if (m_sGroupByOptionAmount != value)
				{
					m_sGroupByOptionAmount = value;
					NotifyPropertyChanged("GroupByOptionAmount");
				}
			}
		}
	}
}
