/*
 * Holds the settings of a service performance analysis chart as a bindable object. Every property
 * setter compares the new value with the stored one and, only on a change, raises PropertyChanged
 * with the property name and then ViewChanged, so a listener can redraw on any edit. The default
 * constructor fills in starting values, the copy constructor duplicates another view, and the two
 * X-axis flags clear each other. Constructors write fields directly, so they raise no events.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class ServicePerformanceAnalysisChartView : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Event Handling

		/// <summary>
		/// Both events come from this one method, so every property change yields one
		/// PropertyChanged and one ViewChanged, in that order; ViewChanged carries empty EventArgs
		/// and no property name.
		/// </summary>
		private void NotifyPropertyChanged(string sProperty)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
			}

			if (this.ViewChanged != null)
			{
				this.ViewChanged(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// Listeners get no hint of what changed and should re-read the whole view.
		/// </summary>
		public event System.EventHandler ViewChanged;

		#endregion

		/// <summary>
		/// Facility is read from App.CurrentFacility once, at construction, and does not follow
		/// later changes to it. The booleans left unset here (range inclusion, time to response,
		/// period increments, and both hours flags) stay false, so each pair of options starts with
		/// its first choice selected.
		/// </summary>
		public ServicePerformanceAnalysisChartView()
		{
			m_sFacility = App.CurrentFacility;

			m_sFilter1 = "Cost Center";
			m_sFilter2 = "Equipment Type";
			m_sFilter3 = "Service Department";

			m_sPeriod = "Current Month";
			m_sTargetField = "Service Department";

			m_bMedicalEquipment = true;
			m_bUtilitiesManagement = true;
			m_bLifeSafety = true;

			m_bIsInclusionFactorAll = true;

			m_bIsMeasureTimeToCompletion = true;

			m_bIsXAxisGroupBy = true;

			m_bIsPeriodInDays = true;

			// The period bounds and GroupByOptionAmount are kept as strings; nothing here parses
			// or checks them.
			m_sPeriod1 = "0";
			m_sPeriod2 = "5";
			m_sPeriod3 = "10";
			m_sPeriod4 = "15";
			m_sPeriod5 = "20";

			m_bIsYAxisAverageTimeInDays = true;

			m_sGroupBy = "Cost Center";
			m_sGroupByOption = "All";
			m_sGroupByOptionAmount = "10";
		}

		/// <summary>
		/// Copies every field of oView, including TargetCode and the inclusion range, without
		/// raising events; the new view starts with no handlers attached.
		/// </summary>
		public ServicePerformanceAnalysisChartView(ServicePerformanceAnalysisChartView oView)
		{
			m_sFacility = oView.Facility;

			m_sFilter1 = oView.Filter1;
			m_sFilter2 = oView.Filter2;
			m_sFilter3 = oView.Filter3;

			m_sPeriod = oView.Period;

			m_bMedicalEquipment = oView.MedicalEquipment;
			m_bUtilitiesManagement = oView.UtilitiesManagement;
			m_bLifeSafety = oView.LifeSafety;

			m_bIsInclusionFactorAll = oView.IsInclusionFactorAll;
			m_bIsInclusionFactorRange = oView.IsInclusionFactorRange;
			m_sInclusionFactorRangeStart = oView.InclusionFactorRangeStart;
			m_sInclusionFactorRangeEnd = oView.InclusionFactorRangeEnd;

			m_bIsMeasureTimeToCompletion = oView.IsMeasureTimeToCompletion;
			m_bIsMeasureTimeToResponse = oView.IsMeasureTimeToResponse;

			m_bIsXAxisGroupBy = oView.IsXAxisGroupBy;
			m_bIsXAxisPeriodIncrements = oView.IsXAxisPeriodIncrements;

			m_bIsPeriodInDays = oView.IsPeriodInDays;
			m_bIsPeriodInHours = oView.IsPeriodInHours;
			m_sPeriod1 = oView.Period1;
			m_sPeriod2 = oView.Period2;
			m_sPeriod3 = oView.Period3;
			m_sPeriod4 = oView.Period4;
			m_sPeriod5 = oView.Period5;

			m_bIsYAxisAverageTimeInDays = oView.IsYAxisAverageTimeInDays;
			m_bIsYAxisAverageTimeInHours = oView.IsYAxisAverageTimeInHours;

			m_sTargetField = oView.TargetField;
			m_sTargetCode = oView.TargetCode;

			m_sGroupBy = oView.GroupBy;
			m_sGroupByOption = oView.GroupByOption;
			m_sGroupByOptionAmount = oView.GroupByOptionAmount;

			// Copy filters...

			m_sFilter1List.Clear();
			m_sFilter2List.Clear();
			m_sFilter3List.Clear();

			foreach (string sFilter1List in oView.Filter1List)
			{
				m_sFilter1List.Add(sFilter1List);
			}

			foreach (string sFilter2List in oView.Filter2List)
			{
				m_sFilter2List.Add(sFilter2List);
			}

			foreach (string sFilter3List in oView.Filter3List)
			{
				m_sFilter3List.Add(sFilter3List);
			}
		}

		/// <summary>
		/// Every string property follows this pattern. The != operator compares by value, so
		/// assigning an equal string raises nothing, while null and an empty string count as
		/// different.
		/// </summary>
		public string Facility
		{
			set
			{
				if (m_sFacility != value)
				{
					m_sFacility = value;
					NotifyPropertyChanged("Facility");
				}
			}

			get
			{
				return m_sFacility;
			}
		}

		public string Filter1
		{
			set
			{
				if (m_sFilter1 != value)
				{
					m_sFilter1 = value;
					NotifyPropertyChanged("Filter1");
				}
			}

			get
			{
				return m_sFilter1;
			}
		}

		public string Filter2
		{
			set
			{
				if (m_sFilter2 != value)
				{
					m_sFilter2 = value;
					NotifyPropertyChanged("Filter2");
				}
			}

			get
			{
				return m_sFilter2;
			}
		}

		public string Filter3
		{
			set
			{
				if (m_sFilter3 != value)
				{
					m_sFilter3 = value;
					NotifyPropertyChanged("Filter3");
				}
			}

			get
			{
				return m_sFilter3;
			}
		}

		/// <summary>
		/// Collection setters compare references. Assigning a new collection with the same items
		/// still raises events, but adding items to the current collection raises nothing here;
		/// listeners must watch the collection's own CollectionChanged.
		/// </summary>
		public ObservableCollection<string> Filter1List
		{
			set
			{
				if (m_sFilter1List != value)
				{
					m_sFilter1List = value;
					NotifyPropertyChanged("Filter1List");
				}
			}

			get
			{
				return m_sFilter1List;
			}
		}

		public ObservableCollection<string> Filter2List
		{
			set
			{
				if (m_sFilter2List != value)
				{
					m_sFilter2List = value;
					NotifyPropertyChanged("Filter2List");
				}
			}

			get
			{
				return m_sFilter2List;
			}
		}

		public ObservableCollection<string> Filter3List
		{
			set
			{
				if (m_sFilter3List != value)
				{
					m_sFilter3List = value;
					NotifyPropertyChanged("Filter3List");
				}
			}

			get
			{
				return m_sFilter3List;
			}
		}

		public string Period
		{
			set
			{
				if (m_sPeriod != value)
				{
					m_sPeriod = value;
					NotifyPropertyChanged("Period");
				}
			}

			get
			{
				return m_sPeriod;
			}
		}

		public string TargetField
		{
			set
			{
				if (m_sTargetField != value)
				{
					m_sTargetField = value;
					NotifyPropertyChanged("TargetField");
				}
			}

			get
			{
				return m_sTargetField;
			}
		}

		public string TargetCode
		{
			set
			{
				if (m_sTargetCode != value)
				{
					m_sTargetCode = value;
					NotifyPropertyChanged("TargetCode");
				}
			}

			get
			{
				return m_sTargetCode;
			}
		}

		/// <summary>
		/// The three category flags are independent; all three may be on, or off, at the same time.
		/// </summary>
		public bool MedicalEquipment
		{
			set
			{
				if (m_bMedicalEquipment != value)
				{
					m_bMedicalEquipment = value;
					NotifyPropertyChanged("MedicalEquipment");
				}
			}

			get
			{
				return m_bMedicalEquipment;
			}
		}

		public bool UtilitiesManagement
		{
			set
			{
				if (m_bUtilitiesManagement != value)
				{
					m_bUtilitiesManagement = value;
					NotifyPropertyChanged("UtilitiesManagement");
				}
			}

			get
			{
				return m_bUtilitiesManagement;
			}
		}

		public bool LifeSafety
		{
			set
			{
				if (m_bLifeSafety != value)
				{
					m_bLifeSafety = value;
					NotifyPropertyChanged("LifeSafety");
				}
			}

			get
			{
				return m_bLifeSafety;
			}
		}

		/// <summary>
		/// IsInclusionFactorAll and IsInclusionFactorRange are not linked: setting one does not
		/// clear the other, so the caller keeps them consistent. The same holds for the measure,
		/// period unit and Y-axis pairs.
		/// </summary>
		public bool IsInclusionFactorAll
		{
			set
			{
				if (m_bIsInclusionFactorAll != value)
				{
					m_bIsInclusionFactorAll = value;
					NotifyPropertyChanged("IsInclusionFactorAll");
				}
			}

			get
			{
				return m_bIsInclusionFactorAll;
			}
		}

		public bool IsInclusionFactorRange
		{
			set
			{
				if (m_bIsInclusionFactorRange != value)
				{
					m_bIsInclusionFactorRange = value;
					NotifyPropertyChanged("IsInclusionFactorRange");
				}
			}

			get
			{
				return m_bIsInclusionFactorRange;
			}
		}

		/// <summary>
		/// The range bounds are strings stored unchecked; the start is not compared to the end.
		/// </summary>
		public string InclusionFactorRangeStart
		{
			set
			{
				if (m_sInclusionFactorRangeStart != value)
				{
					m_sInclusionFactorRangeStart = value;
					NotifyPropertyChanged("InclusionFactorRangeStart");
				}
			}

			get
			{
				return m_sInclusionFactorRangeStart;
			}
		}

		public string InclusionFactorRangeEnd
		{
			set
			{
				if (m_sInclusionFactorRangeEnd != value)
				{
					m_sInclusionFactorRangeEnd = value;
					NotifyPropertyChanged("InclusionFactorRangeEnd");
				}
			}

			get
			{
				return m_sInclusionFactorRangeEnd;
			}
		}

		public bool IsMeasureTimeToCompletion
		{
			set
			{
				if (m_bIsMeasureTimeToCompletion != value)
				{
					m_bIsMeasureTimeToCompletion = value;
					NotifyPropertyChanged("IsMeasureTimeToCompletion");
				}
			}

			get
			{
				return m_bIsMeasureTimeToCompletion;
			}
		}

		public bool IsMeasureTimeToResponse
		{
			set
			{
				if (m_bIsMeasureTimeToResponse != value)
				{
					m_bIsMeasureTimeToResponse = value;
					NotifyPropertyChanged("IsMeasureTimeToResponse");
				}
			}

			get
			{
				return m_bIsMeasureTimeToResponse;
			}
		}

		/// <summary>
		/// The two X-axis flags clear each other. Setting this flag to true while
		/// IsXAxisPeriodIncrements is true stores true, raises its events, then sets
		/// IsXAxisPeriodIncrements to false. That setter stores false and, since its new value is
		/// false, does not call back, so the recursion stops after one step and ViewChanged fires
		/// twice. Setting either flag to false leaves the other unchanged, so both may be false.
		/// </summary>
		public bool IsXAxisGroupBy
		{
			set
			{
				if (m_bIsXAxisGroupBy != value)
				{
					m_bIsXAxisGroupBy = value;
					NotifyPropertyChanged("IsXAxisGroupBy");

					if (m_bIsXAxisGroupBy)
					{
						IsXAxisPeriodIncrements = false;
					}
				}
			}

			get
			{
				return m_bIsXAxisGroupBy;
			}
		}

		/// <summary>
		/// Mirror of IsXAxisGroupBy: turning this flag on turns that one off.
		/// </summary>
		public bool IsXAxisPeriodIncrements
		{
			set
			{
				if (m_bIsXAxisPeriodIncrements != value)
				{
					m_bIsXAxisPeriodIncrements = value;
					NotifyPropertyChanged("IsXAxisPeriodIncrements");

					if (m_bIsXAxisPeriodIncrements)
					{
						IsXAxisGroupBy = false;
					}
				}
			}

			get
			{
				return m_bIsXAxisPeriodIncrements;
			}
		}

		/// <summary>
		/// Turning IsPeriodInDays off does not turn IsPeriodInHours on; the setter touches only its
		/// own field.
		/// </summary>
		public bool IsPeriodInDays
		{
			set
			{
				if (m_bIsPeriodInDays != value)
				{
					m_bIsPeriodInDays = value;
					NotifyPropertyChanged("IsPeriodInDays");
				}
			}

			get
			{
				return m_bIsPeriodInDays;
			}
		}

		public bool IsPeriodInHours
		{
			set
			{
				if (m_bIsPeriodInHours != value)
				{
					m_bIsPeriodInHours = value;
					NotifyPropertyChanged("IsPeriodInHours");
				}
			}

			get
			{
				return m_bIsPeriodInHours;
			}
		}

		/// <summary>
		/// Period1 through Period5 are independent strings; no ordering between them is kept here.
		/// </summary>
		public string Period1
		{
			set
			{
				if (m_sPeriod1 != value)
				{
					m_sPeriod1 = value;
					NotifyPropertyChanged("Period1");
				}
			}

			get
			{
				return m_sPeriod1;
			}
		}

		public string Period2
		{
			set
			{
				if (m_sPeriod2 != value)
				{
					m_sPeriod2 = value;
					NotifyPropertyChanged("Period2");
				}
			}

			get
			{
				return m_sPeriod2;
			}
		}

		public string Period3
		{
			set
			{
				if (m_sPeriod3 != value)
				{
					m_sPeriod3 = value;
					NotifyPropertyChanged("Period3");
				}
			}

			get
			{
				return m_sPeriod3;
			}
		}

		public string Period4
		{
			set
			{
				if (m_sPeriod4 != value)
				{
					m_sPeriod4 = value;
					NotifyPropertyChanged("Period4");
				}
			}

			get
			{
				return m_sPeriod4;
			}
		}

		public string Period5
		{
			set
			{
				if (m_sPeriod5 != value)
				{
					m_sPeriod5 = value;
					NotifyPropertyChanged("Period5");
				}
			}

			get
			{
				return m_sPeriod5;
			}
		}

		/// <summary>
		/// The Y-axis unit flags follow the same rule as the period unit pair: each is set
		/// independently.
		/// </summary>
		public bool IsYAxisAverageTimeInDays
		{
			set
			{
				if (m_bIsYAxisAverageTimeInDays != value)
				{
					m_bIsYAxisAverageTimeInDays = value;
					NotifyPropertyChanged("IsYAxisAverageTimeInDays");
				}
			}

			get
			{
				return m_bIsYAxisAverageTimeInDays;
			}
		}

		public bool IsYAxisAverageTimeInHours
		{
			set
			{
				if (m_bIsYAxisAverageTimeInHours != value)
				{
					m_bIsYAxisAverageTimeInHours = value;
					NotifyPropertyChanged("IsYAxisAverageTimeInHours");
				}
			}

			get
			{
				return m_bIsYAxisAverageTimeInHours;
			}
		}

		public string GroupBy
		{
			set
			{
				if (m_sGroupBy != value)
				{
					m_sGroupBy = value;
					NotifyPropertyChanged("GroupBy");
				}
			}

			get
			{
				return m_sGroupBy;
			}
		}

		public string GroupByOption
		{
			set
			{
				if (m_sGroupByOption != value)
				{
					m_sGroupByOption = value;
					NotifyPropertyChanged("GroupByOption");
				}
			}

			get
			{
				return m_sGroupByOption;
			}
		}

		/// <summary>
		/// Kept as text with a default of "10"; it is not parsed or range-checked here.
		/// </summary>
		public string GroupByOptionAmount
		{
			set
			{
				if (m_sGroupByOptionAmount != value)
				{
					m_sGroupByOptionAmount = value;
					NotifyPropertyChanged("GroupByOptionAmount");
				}
			}

			get
			{
				return m_sGroupByOptionAmount;
			}
		}

		#region Members

		/// <summary>
		/// Field initializers give empty strings and false. The default constructor then overrides
		/// some of these, while the copy constructor assigns all of them from the source view.
		/// </summary>
		private string m_sFacility = string.Empty;

		private string m_sFilter1 = string.Empty;
		private string m_sFilter2 = string.Empty;
		private string m_sFilter3 = string.Empty;

		/// <summary>
		/// Each view creates its own three collections here, which the copy constructor fills
		/// rather than replaces.
		/// </summary>
		private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();

		private string m_sPeriod = string.Empty;

		private string m_sTargetField = string.Empty;
		private string m_sTargetCode = string.Empty;

		private bool m_bMedicalEquipment = false;
		private bool m_bUtilitiesManagement = false;
		private bool m_bLifeSafety = false;

		private bool m_bIsInclusionFactorAll = false;
		private bool m_bIsInclusionFactorRange = false;

		private string m_sInclusionFactorRangeStart = string.Empty;
		private string m_sInclusionFactorRangeEnd = string.Empty;

		private bool m_bIsMeasureTimeToCompletion = false;
		private bool m_bIsMeasureTimeToResponse = false;

		private bool m_bIsXAxisGroupBy = false;
		private bool m_bIsXAxisPeriodIncrements = false;

		private bool m_bIsPeriodInDays = false;
		private bool m_bIsPeriodInHours = false;

		private string m_sPeriod1 = string.Empty;
		private string m_sPeriod2 = string.Empty;
		private string m_sPeriod3 = string.Empty;
		private string m_sPeriod4 = string.Empty;
		private string m_sPeriod5 = string.Empty;

		private bool m_bIsYAxisAverageTimeInDays = false;
		private bool m_bIsYAxisAverageTimeInHours = false;

		private string m_sGroupBy = string.Empty;
		private string m_sGroupByOption = string.Empty;
		private string m_sGroupByOptionAmount = string.Empty;

		#endregion
	}
}
