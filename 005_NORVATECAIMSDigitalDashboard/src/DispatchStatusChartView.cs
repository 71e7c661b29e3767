/*
 * Holds the settings of a dispatch status report view: facility, four filter names with their
 * value lists, the reporting period, which request types are included, an inclusion factor range,
 * a cost target and grouping options. Every property setter compares the new value with the stored
 * one and, only on a change, raises PropertyChanged with that property's name and then a general
 * ViewChanged event, so both bindings and whole-view listeners hear about it. The parameterless
 * constructor fills in defaults, and the copy constructor duplicates another view into new list
 * instances. Constructors write fields directly, so they raise no events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Collections.ObjectModel;
using System.ComponentModel;
using ComponentArt.Silverlight.DataVisualization.Charting;

namespace NORVATEC.AIMS.DigitalDashboard
{
  /// <summary>
  /// The main container class used by the dispatch status report
  /// </summary>

  public class DispatchStatusChartView : INotifyPropertyChanged
  {
    /// <summary>
    /// Raised once per changed property, carrying that property's name, which is what data bindings
    /// listen for.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raised right after PropertyChanged for every change, with empty EventArgs, for listeners
    /// that only need to know that some setting of the view changed.
    /// </summary>
    public event EventHandler ViewChanged;

    /// <summary>
    /// These initial values are only a baseline; both constructors overwrite them.
    /// </summary>
    private String m_sFacility = String.Empty;
    private String m_sFilter1 = String.Empty;
    private String m_sFilter2 = String.Empty;
    private String m_sFilter3 = String.Empty;
    private String m_sFilter4 = String.Empty;
    /// <summary>
    /// Each list is created here, so it is never null even before items are added; the copy
    /// constructor fills these same instances rather than replacing them.
    /// </summary>
    private ObservableCollection<String> m_sFilter1List = new ObservableCollection<String>();
    private ObservableCollection<String> m_sFilter2List = new ObservableCollection<String>();
    private ObservableCollection<String> m_sFilter3List = new ObservableCollection<String>();
    private ObservableCollection<String> m_sFilter4List = new ObservableCollection<String>();

    // Period
    private bool m_bIsPeriodFixed = false;
    /// <summary>
    /// IsPeriodFixed and IsPeriodCustom are independent flags; nothing in this class clears one
    /// when the other is set.
    /// </summary>
    private bool m_bIsPeriodCustom = false;
    private String m_sPeriod = String.Empty;
    /// <summary>
    /// DateTime.Today is read when the instance is created, so both bounds default to midnight of
    /// that day.
    /// </summary>
    private DateTime m_oPeriodBegin = DateTime.Today;
    private DateTime m_oPeriodEnd = DateTime.Today;

    // Request Type
    private bool m_bMedicalEquipment = false;
    private bool m_bUtilitiesManagement = false;
    private bool m_bLifeSafety = false;

    // Inclusion Factor
    private bool m_bIsInclusionFactorAll = false;
    /// <summary>
    /// Like the period flags, All and Range are separate booleans; the range bounds are kept as
    /// strings and are neither parsed nor checked against each other here.
    /// </summary>
    private bool m_bIsInclusionFactorRange = false;
    private String m_sInclusionFactorRangeStart = String.Empty;
    private String m_sInclusionFactorRangeEnd = String.Empty;

    // Cost Target
    private String m_sTargetField = String.Empty;
    private String m_sTargetCode = String.Empty;

    // Grouping
    private String m_sGroupBy = String.Empty;
    private String m_sGroupByOption = String.Empty;
    private String m_sGroupByOptionAmount = String.Empty;

    /// <summary>
    /// Sets defaults: the facility is App.CurrentFacility as read at construction time, the period
    /// is fixed at "Current Year", all request types and all inclusion factors are on, and both
    /// target and grouping use "Cost Center" with option "All" and amount "10".
    /// </summary>
    public DispatchStatusChartView()
    {
      m_sFacility = App.CurrentFacility;
      m_sFilter1 = "Dispatch Region";
      m_sFilter2 = "Facility";
      m_sFilter3 = "Cost Center";
      m_sFilter4 = "Employee";
      m_bIsPeriodFixed = true;
      m_sPeriod = "Current Year";
      m_bMedicalEquipment = true;
      m_bUtilitiesManagement = true;
      m_bLifeSafety = true;
      m_bIsInclusionFactorAll = true;
      m_sTargetField = "Cost Center";
      m_sGroupBy = "Cost Center";
      m_sGroupByOption = "All";
      m_sGroupByOptionAmount = "10";
    }

    /// <summary>
    /// Copies every setting from oView through its public properties, so oView must not be null;
    /// the resulting view shares no collections with oView.
    /// </summary>
    public DispatchStatusChartView(DispatchStatusChartView oView)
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
      // Clearing before the loops means the lists hold exactly oView's items in order, and later
      // edits to either view's lists do not affect the other.
      m_sFilter1List.Clear();
      m_sFilter2List.Clear();
      m_sFilter3List.Clear();
      m_sFilter4List.Clear();
      foreach (String s in oView.Filter1List)
        m_sFilter1List.Add(s);
      foreach (String s in oView.Filter2List)
        m_sFilter2List.Add(s);
      foreach (String s in oView.Filter3List)
        m_sFilter3List.Add(s);
      foreach (String s in oView.Filter4List)
        m_sFilter4List.Add(s);
    }
    
    /// <summary>
    /// Checks each event for subscribers before raising it, so a view with no listeners changes
    /// silently; the order is always PropertyChanged, then ViewChanged.
    /// </summary>
    private void NotifyPropertyChanged(String sProperty)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(sProperty));

      if (ViewChanged != null)
        ViewChanged(this, new EventArgs());
    }

    /// <summary>
    /// String != compares values, so setting "X" twice raises events once; setting null over the
    /// empty default counts as a change.
    /// </summary>
    public String Facility
    {
      get
      {
        return m_sFacility;
      }
      set
      {
        if (m_sFacility != value)
        {
          m_sFacility = value;
          NotifyPropertyChanged("Facility");
        }
      }
    }

    /// <summary>
    /// Filter1 through Filter4 start as the labels given by the default constructor, for example
    /// "Dispatch Region" for Filter1.
    /// </summary>
    public String Filter1
    {
      get
      {
        return m_sFilter1;
      }
      set
      {
        if (m_sFilter1 != value)
        {
          m_sFilter1 = value;
          NotifyPropertyChanged("Filter1");
        }
      }
    }

    public String Filter2
    {
      get
      {
        return m_sFilter2;
      }
      set
      {
        if (m_sFilter2 != value)
        {
          m_sFilter2 = value;
          NotifyPropertyChanged("Filter2");
        }
      }
    }

    public String Filter3
    {
      get
      {
        return m_sFilter3;
      }
      set
      {
        if (m_sFilter3 != value)
        {
          m_sFilter3 = value;
          NotifyPropertyChanged("Filter3");
        }
      }
    }

    public String Filter4
    {
      get
      {
        return m_sFilter4;
      }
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
    /// The setter compares references: assigning a different collection raises events even if its
    /// contents are equal, while adding or removing items in the current list raises neither event
    /// here and shows only through the collection's own CollectionChanged.
    /// </summary>
    public ObservableCollection<String> Filter1List
    {
      get
      {
        return m_sFilter1List;
      }
      set
      {
        if (m_sFilter1List != value)
        {
          m_sFilter1List = value;
          NotifyPropertyChanged("Filter1List");
        }
      }
    }

    /// <summary>
    /// Same reference-based change check as Filter1List.
    /// </summary>
    public ObservableCollection<String> Filter2List
    {
      get
      {
        return m_sFilter2List;
      }
      set
      {
        if (m_sFilter2List != value)
        {
          m_sFilter2List = value;
          NotifyPropertyChanged("Filter2List");
        }
      }
    }

    /// <summary>
    /// Same reference-based change check as Filter1List.
    /// </summary>
    public ObservableCollection<String> Filter3List
    {
      get
      {
        return m_sFilter3List;
      }
      set
      {
        if (m_sFilter3List != value)
        {
          m_sFilter3List = value;
          NotifyPropertyChanged("Filter3List");
        }
      }
    }

    /// <summary>
    /// Same reference-based change check as Filter1List.
    /// </summary>
    public ObservableCollection<String> Filter4List
    {
      get
      {
        return m_sFilter4List;
      }
      set
      {
        if (m_sFilter4List != value)
        {
          m_sFilter4List = value;
          NotifyPropertyChanged("Filter4List");
        }
      }
    }
    
    /// <summary>
    /// True by default; setting it does not touch IsPeriodCustom.
    /// </summary>
    public bool IsPeriodFixed
    {
      get
      {
        return m_bIsPeriodFixed;
      }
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
      get
      {
        return m_bIsPeriodCustom;
      }
      set
      {
        if (m_bIsPeriodCustom != value)
        {
          m_bIsPeriodCustom = value;
          NotifyPropertyChanged("IsPeriodCustom");
        }
      }
    }

    /// <summary>
    /// Holds the named period, "Current Year" by default.
    /// </summary>
    public String Period
    {
      get
      {
        return m_sPeriod;
      }
      set
      {
        if (m_sPeriod != value)
        {
          m_sPeriod = value;
          NotifyPropertyChanged("Period");
        }
      }
    }

    /// <summary>
    /// DateTime inequality compares the tick value, so assigning the same date and time again
    /// raises nothing.
    /// </summary>
    public DateTime PeriodBegin
    {
      get
      {
        return m_oPeriodBegin;
      }
      set
      {
        if (m_oPeriodBegin != value)
        {
          m_oPeriodBegin = value;
          NotifyPropertyChanged("PeriodBegin");
        }
      }
    }

    /// <summary>
    /// No check here that PeriodEnd falls on or after PeriodBegin.
    /// </summary>
    public DateTime PeriodEnd
    {
      get
      {
        return m_oPeriodEnd;
      }
      set
      {
        if (m_oPeriodEnd != value)
        {
          m_oPeriodEnd = value;
          NotifyPropertyChanged("PeriodEnd");
        }
      }
    }
    
    /// <summary>
    /// Set to true by the default constructor.
    /// </summary>
    public bool MedicalEquipment
    {
      get
      {
        return m_bMedicalEquipment;
      }
      set
      {
        if (m_bMedicalEquipment != value)
        {
          m_bMedicalEquipment = value;
          NotifyPropertyChanged("MedicalEquipment");
        }
      }
    }

    public bool UtilitiesManagement
    {
      get
      {
        return m_bUtilitiesManagement;
      }
      set
      {
        if (m_bUtilitiesManagement != value)
        {
          m_bUtilitiesManagement = value;
          NotifyPropertyChanged("UtilitiesManagement");
        }
      }
    }

    public bool LifeSafety
    {
      get
      {
        return m_bLifeSafety;
      }
      set
      {
        if (m_bLifeSafety != value)
        {
          m_bLifeSafety = value;
          NotifyPropertyChanged("LifeSafety");
        }
      }
    }
    
    /// <summary>
    /// True by default; independent of IsInclusionFactorRange.
    /// </summary>
    public bool IsInclusionFactorAll
    {
      get
      {
        return m_bIsInclusionFactorAll;
      }
      set
      {
        if (m_bIsInclusionFactorAll != value)
        {
          m_bIsInclusionFactorAll = value;
          NotifyPropertyChanged("IsInclusionFactorAll");
        }
      }
    }

    public bool IsInclusionFactorRange
    {
      get
      {
        return m_bIsInclusionFactorRange;
      }
      set
      {
        if (m_bIsInclusionFactorRange != value)
        {
          m_bIsInclusionFactorRange = value;
          NotifyPropertyChanged("IsInclusionFactorRange");
        }
      }
    }

    /// <summary>
    /// Stored as text; a value such as "abc" is accepted unchanged.
    /// </summary>
    public String InclusionFactorRangeStart
    {
      get
      {
        return m_sInclusionFactorRangeStart;
      }
      set
      {
        if (m_sInclusionFactorRangeStart != value)
        {
          m_sInclusionFactorRangeStart = value;
          NotifyPropertyChanged("InclusionFactorRangeStart");
        }
      }
    }

    public String InclusionFactorRangeEnd
    {
      get
      {
        return m_sInclusionFactorRangeEnd;
      }
      set
      {
        if (m_sInclusionFactorRangeEnd != value)
        {
          m_sInclusionFactorRangeEnd = value;
          NotifyPropertyChanged("InclusionFactorRangeEnd");
        }
      }
    }
    
    /// <summary>
    /// Defaults to "Cost Center"; TargetCode starts empty.
    /// </summary>
    public String TargetField
    {
      get
      {
        return m_sTargetField;
      }
      set
      {
        if (m_sTargetField != value)
        {
          m_sTargetField = value;
          NotifyPropertyChanged("TargetField");
        }
      }
    }

    public String TargetCode
    {
      get
      {
        return m_sTargetCode;
      }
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
    /// Defaults to "Cost Center", with GroupByOption "All".
    /// </summary>
    public String GroupBy
    {
      get
      {
        return m_sGroupBy;
      }
      set
      {
        if (m_sGroupBy != value)
        {
          m_sGroupBy = value;
          NotifyPropertyChanged("GroupBy");
        }
      }
    }

    public String GroupByOption
    {
      get
      {
        return m_sGroupByOption;
      }
      set
      {
        if (m_sGroupByOption != value)
        {
          m_sGroupByOption = value;
          NotifyPropertyChanged("GroupByOption");
        }
      }
    }

    /// <summary>
    /// Kept as text, so "10" and "010" count as different values and switching between them raises
    /// events.
    /// </summary>
    public String GroupByOptionAmount
    {
      get
      {
        return m_sGroupByOptionAmount;
      }
      set
      {
        if (m_sGroupByOptionAmount != value)
        {
          m_sGroupByOptionAmount = value;
          NotifyPropertyChanged("GroupByOptionAmount");
        }
      }
    }

   
  }

}
