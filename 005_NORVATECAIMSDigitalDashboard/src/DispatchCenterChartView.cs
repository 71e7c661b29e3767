/*
 * Holds the choices behind a dispatch center chart as bindable properties: the facility, four
 * filter field names each paired with a collection of selected values, the period, three category
 * flags, an all-or-range inclusion factor with range bounds, the target field and code, and
 * grouping settings. Every setter stores a value only when it differs, then raises PropertyChanged
 * and ViewChanged through one helper. The default constructor fills in starting choices, and the
 * copy constructor builds a duplicate whose filter collections are separate from the source's.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using ComponentArt.Silverlight;
using ComponentArt.Silverlight.DataVisualization.Charting;

namespace NORVATEC.AIMS.DigitalDashboard
{
	public class DispatchCenterChartView :INotifyPropertyChanged
	{
		#region Default Constructor
		/// <summary>
		/// The facility is read from App.CurrentFacility once, at construction, so later changes
		/// there do not reach an existing view. Filters start as Employee, Service Department,
		/// Facility and Cost Center in slots 1 to 4, all three category flags start on, and the
		/// inclusion factor starts as All with Range off.
		/// </summary>
		public DispatchCenterChartView()
		{
			m_sFacility = App.CurrentFacility;
			m_sFilter1 = "Employee";
			m_sFilter2 = "Service Department";
			m_sFilter3 = "Facility";
			m_sFilter4 = "Cost Center";
			m_sPeriod = "Current Month";
			m_bMedicalEquipment = true;
			m_bUtilitiesManagement = true;
			m_bLifeSafety = true;
			m_bIsInclusionFactorAll = true;
			m_sTargetField = "Cost Center";
			m_sGroupBy = "Cost Center";
			m_sGroupByOption = "All";
			// Kept as text; nothing here parses or checks it as a number.
			m_sGroupByOptionAmount = "10";
		}
		#endregion

		#region Copy Constructor
		/// <summary>
		/// Scalars are copied straight into the fields without raising events, and the new view
		/// starts with no subscribers. Each filter list is rebuilt item by item into this
		/// instance's own collection, so adding to or removing from a list on the copy leaves the
		/// source unchanged, and the other way round.
		/// </summary>
		public DispatchCenterChartView( DispatchCenterChartView oView )
		{
			m_sFacility = oView.Facility;
			m_sFilter1 = oView.Filter1;
			m_sFilter2 = oView.Filter2;
			m_sFilter3 = oView.Filter3;
			m_sFilter4 = oView.Filter4;
			m_sPeriod = oView.Period;
			m_bMedicalEquipment = oView.MedicalEquipment;
			m_bUtilitiesManagement = oView.UtilitiesManagement;
			m_bLifeSafety = oView.LifeSafety;
			m_bIsInclusionFactorAll = oView.IsInclusionFactorAll;
			m_bIsInclusionFactorRange = oView.IsInclusionFactorRange;
			m_sInclusionFactorRangeStart = oView.InclusionFactorRangeStart;
			m_sInclusionFactorRangeEnd = oView.InclusionFactorRangeEnd;
			m_sTargetField = oView.TargetField;
			m_sTargetCode = oView.TargetCode;
			m_sGroupBy = oView.GroupBy;
			m_sGroupByOption = oView.GroupByOption;
			m_sGroupByOptionAmount = oView.GroupByOptionAmount;
			m_sFilter1List.Clear();
			m_sFilter2List.Clear();
			m_sFilter3List.Clear();
			m_sFilter4List.Clear();
			foreach ( string sValue in oView.Filter1List )
			{
				m_sFilter1List.Add( sValue );
			}
			foreach ( string sValue in oView.Filter2List )
			{
				m_sFilter2List.Add( sValue );
			}
			foreach ( string sValue in oView.Filter3List )
			{
				m_sFilter3List.Add( sValue );
			}
			foreach ( string sValue in oView.Filter4List )
			{
				m_sFilter4List.Add( sValue );
			}
		}
		#endregion

		#region Private Data Members
		/// <summary>
		/// Field initializers run before either constructor body, so these defaults are in place
		/// even though the fields are declared after the constructors; the constructors then
		/// overwrite them.
		/// </summary>
		private string m_sFacility = string.Empty;
		private string m_sFilter1 = string.Empty;
		private string m_sFilter2 = string.Empty;
		private string m_sFilter3 = string.Empty;
		private string m_sFilter4 = string.Empty;

		/// <summary>
		/// Each collection holds the selected values for the filter of the same number; the list
		/// and the filter name are set separately and nothing here keeps them in step.
		/// </summary>
		private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
		private ObservableCollection<string> m_sFilter4List = new ObservableCollection<string>();

		private string m_sPeriod = string.Empty;

		private bool m_bMedicalEquipment = false;
		private bool m_bUtilitiesManagement = false;
		private bool m_bLifeSafety = false;

		private bool m_bIsInclusionFactorAll = false;
		private bool m_bIsInclusionFactorRange = false;

		/// <summary>
		/// Range bounds are stored as strings and are neither validated nor compared with each
		/// other here.
		/// </summary>
		private string m_sInclusionFactorRangeStart = string.Empty;
		private string m_sInclusionFactorRangeEnd = string.Empty;

		private string m_sTargetField = string.Empty;
		private string m_sTargetCode = string.Empty;

		private string m_sGroupBy = string.Empty;
		private string m_sGroupByOption = string.Empty;
		private string m_sGroupByOptionAmount = string.Empty;
		#endregion

		#region Handlers & abstracts
		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler ViewChanged;

		/// <summary>
		/// Raises PropertyChanged with the property name, then ViewChanged with empty arguments,
		/// each only if it has subscribers; a ViewChanged handler therefore runs once per changed
		/// property.
		/// </summary>
		private void NotifyPropertyChanged( string sProperty )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( sProperty ) );
			}

			if ( ViewChanged != null )
			{
				ViewChanged( this, new EventArgs() );
			}
		}
		#endregion

		#region Public Properties & Bindings
		public string Facility
		{
			get { return m_sFacility; }
			set
			{
				if ( m_sFacility != value )
				{
					m_sFacility = value;
					NotifyPropertyChanged( "Facility" );
				}
			}
		}

		public string Filter1
		{
			get { return m_sFilter1; }
			set
			{
				if ( m_sFilter1 != value )
				{
					m_sFilter1 = value;
					NotifyPropertyChanged( "Filter1" );
				}
			}
		}

		public string Filter2
		{
			get { return m_sFilter2; }
			set
			{
				if ( m_sFilter2 != value )
				{
					m_sFilter2 = value;
					NotifyPropertyChanged( "Filter2" );
				}
			}
		}

		public string Filter3
		{
			get { return m_sFilter3; }
			set
			{
				if ( m_sFilter3 != value )
				{
					m_sFilter3 = value;
					NotifyPropertyChanged( "Filter3" );
				}
			}
		}

		public string Filter4
		{
			get { return m_sFilter4; }
			set
			{
				if ( m_sFilter4 != value )
				{
					m_sFilter4 = value;
					NotifyPropertyChanged( "Filter4" );
				}
			}
		}

		/// <summary>
		/// The setter compares references, so it notifies only when a different collection is
		/// assigned; adding or removing items on the current collection raises only that
		/// collection's own CollectionChanged, not PropertyChanged or ViewChanged from this view.
		/// </summary>
		public ObservableCollection<string> Filter1List
		{
			get { return m_sFilter1List; }
			set
			{
				if ( m_sFilter1List != value )
				{
					m_sFilter1List = value;
					NotifyPropertyChanged( "Filter1List" );
				}
			}
		}

		public ObservableCollection<string> Filter2List
		{
			get { return m_sFilter2List; }
			set
			{
				if ( m_sFilter2List != value )
				{
					m_sFilter2List = value;
					NotifyPropertyChanged( "Filter2List" );
				}
			}
		}

		public ObservableCollection<string> Filter3List
		{
			get { return m_sFilter3List; }
			set
			{
				if ( m_sFilter3List != value )
				{
					m_sFilter3List = value;
					NotifyPropertyChanged( "Filter3List" );
				}
			}
		}

		public ObservableCollection<string> Filter4List
		{
			get { return m_sFilter4List; }
			set
			{
				if ( m_sFilter4List != value )
				{
					m_sFilter4List = value;
					NotifyPropertyChanged( "Filter4List" );
				}
			}
		}

		public string Period
		{
			get { return m_sPeriod; }
			set
			{
				if ( m_sPeriod != value )
				{
					m_sPeriod = value;
					NotifyPropertyChanged( "Period" );
				}
			}
		}

		public bool MedicalEquipment
		{
			get { return m_bMedicalEquipment; }
			set
			{
				if ( m_bMedicalEquipment != value )
				{
					m_bMedicalEquipment = value;
					NotifyPropertyChanged( "MedicalEquipment" );
				}
			}
		}

		public bool UtilitiesManagement
		{
			get { return m_bUtilitiesManagement; }
			set
			{
				if ( m_bUtilitiesManagement != value )
				{
					m_bUtilitiesManagement = value;
					NotifyPropertyChanged( "UtilitiesManagement" );
				}
			}
		}

		public bool LifeSafety
		{
			get { return m_bLifeSafety; }
			set
			{
				if ( m_bLifeSafety != value )
				{
					m_bLifeSafety = value;
					NotifyPropertyChanged( "LifeSafety" );
				}
			}
		}

		/// <summary>
		/// No rule here ties this flag to IsInclusionFactorRange: setting one does not clear the
		/// other, and only the default constructor pairs All on with Range off.
		/// </summary>
		public bool IsInclusionFactorAll
		{
			get { return m_bIsInclusionFactorAll; }
			set
			{
				if ( m_bIsInclusionFactorAll != value )
				{
					m_bIsInclusionFactorAll = value;
					NotifyPropertyChanged( "IsInclusionFactorAll" );
				}
			}
		}

		public bool IsInclusionFactorRange
		{
			get { return m_bIsInclusionFactorRange; }
			set
			{
				if ( m_bIsInclusionFactorRange != value )
				{
					m_bIsInclusionFactorRange = value;
					NotifyPropertyChanged( "IsInclusionFactorRange" );
				}
			}
		}

		public string InclusionFactorRangeStart
		{
			get { return m_sInclusionFactorRangeStart; }
			set
			{
				if ( m_sInclusionFactorRangeStart != value )
				{
					m_sInclusionFactorRangeStart = value;
					NotifyPropertyChanged( "InclusionFactorRangeStart" );
				}
			}
		}

		public string InclusionFactorRangeEnd
		{
			get { return m_sInclusionFactorRangeEnd; }
			set
			{
				if ( m_sInclusionFactorRangeEnd != value )
				{
					m_sInclusionFactorRangeEnd = value;
					NotifyPropertyChanged( "InclusionFactorRangeEnd" );
				}
			}
		}

		public string TargetField
		{
			get { return m_sTargetField; }
			set
			{
				if ( m_sTargetField != value )
				{
					m_sTargetField = value;
					NotifyPropertyChanged( "TargetField" );
				}
			}
		}

		public string TargetCode
		{
			get { return m_sTargetCode; }
			set
			{
				if ( m_sTargetCode != value )
				{
					m_sTargetCode = value;
					NotifyPropertyChanged( "TargetCode" );
				}
			}
		}

		public string GroupBy
		{
			get { return m_sGroupBy; }
			set
			{
				if ( m_sGroupBy != value )
				{
					m_sGroupBy = value;
					NotifyPropertyChanged( "GroupBy" );
				}
			}
		}

		public string GroupByOption
		{
			get { return m_sGroupByOption; }
			set
			{
				if ( m_sGroupByOption != value )
				{
					m_sGroupByOption = value;
					NotifyPropertyChanged( "GroupByOption" );
				}
			}
		}

		/// <summary>
		/// Compared and stored as a string, so "10" and "010" count as different values and both
		/// raise notifications.
		/// </summary>
		public string GroupByOptionAmount
		{
			get { return m_sGroupByOptionAmount; }
			set
			{
				if ( m_sGroupByOptionAmount != value )
				{
					m_sGroupByOptionAmount = value;
					NotifyPropertyChanged( "GroupByOptionAmount" );
				}
			}
		}
		#endregion		
	}
}
