/*
 * Holds the settings of a chart view as notifying properties, plus a separate holder for a list of
 * palettes. Each setter stores the value only when it differs from the current one. It then raises
 * PropertyChanged with the property name, followed by the nameless ViewChanged event, so listeners
 * can either rebind or just redraw. Copy constructors build an independent instance from an
 * existing one, filling the backing fields directly so no events fire during the copy. The default
 * constructor of the chart settings fills in starting values, taking the facility from the
 * application.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// Keeps the palettes available to a view in one list, in insertion order. Only replacing the
    /// whole list through the Palettes setter raises change events.
    /// </summary>
    public class PropertiesView : INotifyPropertyChanged
    {
        #region "Constructor"

        public PropertiesView()
        {			
        }

        /// <summary>
        /// Adds each palette of the source to this instance's own list rather than adopting the
        /// source list. Later adds or clears on either instance therefore don't affect the other. A
        /// null source, or a source with null Palettes, leaves the list empty.
        /// </summary>
        public PropertiesView(PropertiesView oView)
        {
            if (oView != null && oView.Palettes != null)
            {
                foreach (PaletteView oPalette in oView.Palettes)
                {
                    m_oPalettes.Add(oPalette);
                }
            }
        }

        #endregion
        #region "Events"

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ViewChanged;

        /// <summary>
        /// Raises PropertyChanged first and ViewChanged second, each only if someone is subscribed.
        /// ViewChanged carries plain EventArgs, so its handlers learn that something changed but
        /// not which property.
        /// </summary>
        private void NotifyPropertyChanged(String sProperty)
        {

            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }

            // Handle signalling of change to view
            if (null != this.ViewChanged) ViewChanged(this, new EventArgs());

        }

        #endregion
        #region "Methods"

        /// <summary>
        /// Builds a new list sorted by palette name and returns it; the stored list keeps its
        /// insertion order. OrderBy is stable, so palettes with equal names keep their relative
        /// order.
        /// </summary>
        public List<PaletteView> GetPalettes()
        {
            return (from row in Palettes
                    orderby row.Name
                    select row).ToList();
        }
        #endregion
        #region Palettes

        private List<PaletteView> m_oPalettes = new List<PaletteView>();

        /// <summary>
        /// AddPalette and RemoveAllPalettes change the existing list in place and raise no events,
        /// so bound listeners aren't told about these changes.
        /// </summary>
        public void AddPalette(PaletteView oPalette)
        {
            this.m_oPalettes.Add(oPalette);
        }

        public void RemoveAllPalettes()
        {
            this.m_oPalettes.Clear();  
        }

        public List<PaletteView> Palettes
        {
            get { return m_oPalettes; }
            // The comparison is by reference. Assigning the same list object does nothing, while a
            // different list with identical contents still raises both events.
            set
            {
                if (m_oPalettes != value)
                {
                    m_oPalettes = value;
                    NotifyPropertyChanged("Palettes");
                }
            }
        }
        #endregion

    }


    public class PMCarryoverChartView : INotifyPropertyChanged
    {
        #region "Constructor"
        /// <summary>
        /// Starting values are the current application facility, filters of Cost Center, Equipment
        /// Type and Service Department, all three equipment categories on, and the "all" inclusion
        /// factor. The Y axis is set to work order hours and grouping to Cost Center with option
        /// "All" and amount "10". IsInclusionFactorRange and IsYAxisWorkOrderCount stay false and
        /// the range bounds stay empty.
        /// </summary>
        public PMCarryoverChartView()
        {
            this.m_sFacility = App.CurrentFacility;
            this.m_sFilter1 = "Cost Center";
            this.m_sFilter2 = "Equipment Type";
            this.m_sFilter3 = "Service Department";
            this.m_bMedicalEquipment = true;
            this.m_bUtilitiesManagement = true;
            this.m_bLifeSafety = true;
            this.m_bIsInclusionFactorAll = true;
            this.m_bIsYAxisWorkOrderHours = true;
            this.m_sGroupBy = "Cost Center";
            this.m_sGroupByOption = "All";
            this.m_sGroupByOptionAmount = "10";
        }
        /// <summary>
        /// The source must not be null, because every field is read from it without a check. Values
        /// go straight into the backing fields, so building the copy raises no events.
        /// </summary>
        public PMCarryoverChartView(PMCarryoverChartView oView)
        {

            this.m_sFacility = oView.Facility;
            this.m_sFilter1 = oView.Filter1;
            this.m_sFilter2 = oView.Filter2;
            this.m_sFilter3 = oView.Filter3;
            this.m_bMedicalEquipment = oView.MedicalEquipment ;
            this.m_bUtilitiesManagement = oView.UtilitiesManagement;
            this.m_bLifeSafety = oView.LifeSafety;
            this.m_bIsInclusionFactorAll = oView.IsInclusionFactorAll;
            this.m_bIsInclusionFactorRange = oView.IsInclusionFactorRange;
            this.m_sInclusionFactorRangeStart = oView.InclusionFactorRangeStart;
            this.m_sInclusionFactorRangeEnd = oView.InclusionFactorRangeEnd;
            this.m_bIsYAxisWorkOrderCount = oView.IsYAxisWorkOrderCount;
            this.m_bIsYAxisWorkOrderHours = oView.IsYAxisWorkOrderHours;
            this.m_sGroupBy = oView.GroupBy;
            this.m_sGroupByOption = oView.GroupByOption;
            this.m_sGroupByOptionAmount = oView.GroupByOptionAmount;

            // The three filter lists get the source's strings copied into this instance's own
            // collections. Editing a copy's filter list therefore never changes the source view's
            // list.
            this.m_sFilter1List.Clear();
            this.m_sFilter2List.Clear();
            this.m_sFilter3List.Clear();
            
            foreach (string s in oView.Filter1List)
            {
                this.m_sFilter1List.Add(s);
            }
            foreach (string s in oView.Filter2List)
            {
                this.m_sFilter2List.Add(s);
            }
            foreach (string s in oView.Filter3List)
            {
                this.m_sFilter3List.Add(s);
            }

        }
        #endregion
        #region "Events"

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ViewChanged;

        /// <summary>
        /// Behaves like the palette holder's version: the named PropertyChanged first, then
        /// ViewChanged, and only for values that really changed.
        /// </summary>
        private void NotifyPropertyChanged(String sProperty)
        {

            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }

            // Handle signalling of change to view
            if (null != this.ViewChanged) ViewChanged(this, new EventArgs());

        }

        #endregion


        #region String Members

        private string m_sFacility = string.Empty;
        public string Facility
        {
            get { return m_sFacility; }
            // String inequality compares contents, so assigning an equal string (for example the
            // same facility name read back from a control) raises no events.
            set
            {
                if (this.m_sFacility != value)
                {
                    this.m_sFacility = value;
                    NotifyPropertyChanged("Facility");
                }
            }
        }

        private string m_sFilter1 = string.Empty;
        public string Filter1
        {
            get { return m_sFilter1; }
            set
            {
                if (this.m_sFilter1 != value)
                {
                    this.m_sFilter1 = value;
                    NotifyPropertyChanged("Filter1");
                }
            }
        }

        private string m_sFilter2 = string.Empty;
        public string Filter2
        {
            get { return m_sFilter2; }
            set
            {
                if (this.m_sFilter2 != value)
                {
                    this.m_sFilter2 = value;
                    NotifyPropertyChanged("Filter2");
                }
            }
        }

        private string m_sFilter3 = string.Empty;
        public string Filter3
        {
            get { return m_sFilter3; }
            set
            {
                if (this.m_sFilter3 != value)
                {
                    this.m_sFilter3 = value;
                    NotifyPropertyChanged("Filter3");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises events only when a different object is assigned. Adding
        /// or removing items in the existing collection raises only the collection's own
        /// CollectionChanged, not this class's PropertyChanged or ViewChanged.
        /// </summary>
        private ObservableCollection<string> m_sFilter1List = new ObservableCollection<string>();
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

        private ObservableCollection<string> m_sFilter2List = new ObservableCollection<string>();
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

        private ObservableCollection<string> m_sFilter3List = new ObservableCollection<string>();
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

        private bool m_bMedicalEquipment = false;
        public bool MedicalEquipment
        {
            get { return this.m_bMedicalEquipment; }
            set
            {
                if (m_bMedicalEquipment != value)
                {
                    m_bMedicalEquipment = value;   
                    NotifyPropertyChanged("MedicalEquipment");
                }
            }
        }

        private bool m_bUtilitiesManagement = false;
        public bool UtilitiesManagement
        {
            get { return this.m_bUtilitiesManagement; }
            set
            {
                if (m_bUtilitiesManagement != value)
                {
                    m_bUtilitiesManagement = value;
                    NotifyPropertyChanged("UtilitiesManagement");
                }
            }
        }

        private bool m_bLifeSafety = false;
        public bool LifeSafety
        {
            get { return this.m_bLifeSafety; }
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
        /// IsInclusionFactorAll and IsInclusionFactorRange are independent flags. Setting one
        /// doesn't clear the other, so any exclusive choice has to be kept by whatever sets them.
        /// </summary>
        private bool m_bIsInclusionFactorAll = false;
        public bool IsInclusionFactorAll
        {
            get { return this.m_bIsInclusionFactorAll; }
            set
            {
                if (m_bIsInclusionFactorAll != value)
                {
                    m_bIsInclusionFactorAll = value;
                    NotifyPropertyChanged("IsInclusionFactorAll");
                }
            }
        }


        private bool m_bIsInclusionFactorRange = false;
        public bool IsInclusionFactorRange
        {
            get { return this.m_bIsInclusionFactorRange; }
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
        /// The range bounds are kept as raw strings, and nothing here checks that they are numbers
        /// or that start comes before end.
        /// </summary>
        private string m_sInclusionFactorRangeStart = string.Empty;
        public string InclusionFactorRangeStart
        {
            get { return m_sInclusionFactorRangeStart; }
            set
            {
                if (this.m_sInclusionFactorRangeStart != value)
                {
                    this.m_sInclusionFactorRangeStart = value;
                    NotifyPropertyChanged("InclusionFactorRangeStart");
                }
            }
        }


        private string m_sInclusionFactorRangeEnd = string.Empty;
        public string InclusionFactorRangeEnd
        {
            get { return m_sInclusionFactorRangeEnd; }
            set
            {
                if (this.m_sInclusionFactorRangeEnd != value)
                {
                    this.m_sInclusionFactorRangeEnd = value;
                    NotifyPropertyChanged("InclusionFactorRangeEnd");
                }
            }
        }


        /// <summary>
        /// IsYAxisWorkOrderCount and IsYAxisWorkOrderHours are also separate flags, with Hours true
        /// and Count false by default. Switching the axis means setting both, which raises two
        /// pairs of events.
        /// </summary>
        private bool m_bIsYAxisWorkOrderCount = false;
        public bool IsYAxisWorkOrderCount
        {
            get { return this.m_bIsYAxisWorkOrderCount; }
            set
            {
                if (m_bIsYAxisWorkOrderCount != value)
                {
                    m_bIsYAxisWorkOrderCount = value;
                    NotifyPropertyChanged("IsYAxisWorkOrderCount");
                }
            }
        }


        private bool m_bIsYAxisWorkOrderHours = false;
        public bool IsYAxisWorkOrderHours
        {
            get { return this.m_bIsYAxisWorkOrderHours; }
            set
            {
                if (m_bIsYAxisWorkOrderHours != value)
                {
                    m_bIsYAxisWorkOrderHours = value;
                    NotifyPropertyChanged("IsYAxisWorkOrderHours");
                }
            }
        }


        private string m_sGroupBy = string.Empty;
        public string GroupBy
        {
            get { return this.m_sGroupBy; }
            set
            {
                if (this.m_sGroupBy != value)
                {
                    this.m_sGroupBy = value;
                    this.NotifyPropertyChanged("GroupBy");
                }
            }
        }


        private string m_sGroupByOption = string.Empty;
        public string GroupByOption
        {
            get { return this.m_sGroupByOption; }
            set
            {
                if (this.m_sGroupByOption != value)
                {
                    this.m_sGroupByOption = value;
                    this.NotifyPropertyChanged("GroupByOption");
                }
            }
        }

        /// <summary>
        /// The amount is stored as text, "10" by default, and this class never parses it, so a
        /// non-numeric value is accepted as it is.
        /// </summary>
        private string m_sGroupByOptionAmount = string.Empty;
        public string GroupByOptionAmount
        {
            get { return this.m_sGroupByOptionAmount; }
            set
            {
                if (this.m_sGroupByOptionAmount != value)
                {
                    this.m_sGroupByOptionAmount = value;
                    this.NotifyPropertyChanged("GroupByOptionAmount");
                }
            }
        }


        #endregion
    }
}
