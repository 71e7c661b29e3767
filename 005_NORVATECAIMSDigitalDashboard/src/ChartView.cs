/*
 * Holds every setting of one dashboard chart (position, titles, colors, SQL text, gauge ranges,
 * target line and nested per-kind views) and raises PropertyChanged whenever a stored value
 * changes. Several setters keep linked properties in step: ChartType and ChartCategory set each
 * other, the IsColumn, IsStacked and IsStacked100 flags route through ChartType, and Background1
 * feeds Background2 unless two-tone is on. Copy duplicates another ChartView through its public
 * setters by reflection and then rebuilds the nested views, with IsCopying returning true for the
 * duration. When IsTargetLineDays is on, the target line value is derived from today's date
 * whenever ChartType or that flag changes.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace NORVATEC.AIMS.DigitalDashboard
{
    //
    // Chart View - Per Every Chart/Graph Stored within the DataSet
    //
    public class ChartView : INotifyPropertyChanged
    {
        #region "Local Variables"

        /// <summary>
        /// Each instance gets a fresh identifier when it is created; Copy overwrites it with the
        /// source's ID unless Mapper.PropertiesToIgnore lists ID.
        /// </summary>
        Guid m_oID = Guid.NewGuid();
        string m_sChartCategory = string.Empty;
        string m_sChartType = string.Empty;
        string m_sTitle = string.Empty;
        string m_sSubTitle = string.Empty;
        string m_sExtraTitle = string.Empty;
        string m_sXAxisLabel = string.Empty;
        string m_sDescription = string.Empty;
        /// <summary>
        /// Colors are held as the string form of ColorConstants values, so every color property
        /// here stores and compares plain strings.
        /// </summary>
        string m_sLabelColor = ColorConstants.Black.ToString();
        string m_sOrientation = string.Empty;
        /// <summary>
        /// Both backgrounds start equal; while IsBackgroundTwoTone is false, the Background1 setter
        /// keeps Background2 matching it.
        /// </summary>
        string m_sBackground1 = ColorConstants.Transparent.ToString();
        string m_sBackground2 = ColorConstants.Transparent.ToString();
        string m_sNeedle1 = ColorConstants.Yellow.ToString();
        string m_sNeedle2 = ColorConstants.Red.ToString();
        string m_sPalette = "Atlantic";
        string m_sSqlType = string.Empty;
        string m_sChartSql = string.Empty;
        string m_sChartSql2 = string.Empty;
        string m_sChartSql3 = string.Empty;
        string m_sChartSqlMaxValue = string.Empty;
        string m_sReportSql = string.Empty;
        string m_sReportDrilldownSql = string.Empty;
        string m_sReportSqlDrilldownFilter = string.Empty;
        /// <summary>
        /// IsPie2D reads this as "Pie2D" and IsPie3D reads it as "Pie"; any other value makes both
        /// of them false.
        /// </summary>
        string m_sPieStyle = "Pie2D";
        string m_sTheme = "BlackIce";
        double m_fOpacity = 1;
        bool m_bIsLegendVisible = false;
        bool m_bIsGridVisible = true;
        bool m_bIsBackgroundTwoTone = false;
        /// <summary>
        /// The ChartType setter clears all three of these flags and then sets at most one, so after
        /// any ChartType change no more than one of them is true.
        /// </summary>
        bool m_bIsColumn = false;
        bool m_bIsStacked = false;
        bool m_bIsStacked100 = false;
        int m_iZIndex = 0;
        double m_fLeft = 0;
        double m_fTop = 0;
        double m_fWidth = 0;
        double m_fHeight = 0;
        int m_iLabelAngle = 0;
        int m_iLabelSize = 12;
        double m_fBarWidth = 1;
        bool m_bIsPiePercentage = false;
        /// <summary>
        /// IsRangeNormal and IsRangeDifference are separate fields; nothing in this class keeps
        /// them mutually exclusive.
        /// </summary>
        bool m_bIsRangeNormal = true;
        bool m_bIsRangeDifference = false;
        bool m_bRangeIsPercentage = false;
        /// <summary>
        /// Starts at 0 here, but the default constructor sets it to 100, and the RangeMaximum
        /// setter never stores a value below 1.
        /// </summary>
        int m_iRangeMaximum = 0;
        int m_iRangeGreen = 0;
        int m_iRangeYellow = 0;
        int m_iRangeRed = 0;
        /// <summary>
        /// The default gauge bands run 0–75, 76–90 and 91–100 in green, yellow and red; the setters
        /// store each bound on its own and do not check order or overlap.
        /// </summary>
        int m_iRange1Start = 0;
        int m_iRange1End = 75;
        string m_sRange1Color = ColorConstants.Green.ToString();
        int m_iRange2Start = 76;
        int m_iRange2End = 90;
        string m_sRange2Color = ColorConstants.Yellow.ToString();
        int m_iRange3Start = 91;
        int m_iRange3End = 100;
        string m_sRange3Color = ColorConstants.Red.ToString();
        /// <summary>
        /// The RefreshRate setter replaces any value outside 1–1440 with this same default of 15.
        /// </summary>
        int m_iRefreshRate = 15;
        bool m_bIsRefreshVisible = false;
        bool m_bIsTargetLineVisible = false;
        bool m_bIsTargetLineDays = false;
        bool m_bIsTargetLineSolid = false;
        /// <summary>
        /// Written by CalculateTargetLineValue while IsTargetLineDays is on, or directly through
        /// the TargetLineValue setter.
        /// </summary>
        double m_fTargetLineValue = 0;
        string m_sTargetLineColor = ColorConstants.DarkGray.ToString();
        int m_iTargetLineWidth = 1;
        /// <summary>
        /// Each instance creates its own nested views. Copy replaces them with new instances built
        /// from the source's views, and ChartType swaps WorkOrderChart when moving into or out of
        /// Gauge.
        /// </summary>
        AlertView m_oAlertView = new AlertView();
        WorkOrderChartView m_oWorkOrderChartView = new WorkOrderChartView();
        NumericChartView m_oNumericChartView = new NumericChartView();
        string m_sPredefinedChartName = string.Empty;
        /// <summary>
        /// Starts as a plain object rather than null, so Copy's GetType checks have an instance to
        /// test; a plain object matches none of the listed types and is shared by reference.
        /// </summary>
        object m_oPredefinedChart = new object();

        #endregion

        #region "Events"

        /// <summary>
        /// Raised through NotifyPropertyChanged with one property's name, or with "-ALL-" from
        /// Refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Fills in placeholder texts, vertical orientation and a range maximum of 100. The copy
        /// constructor does not run this body, so a copy gets these values only by way of Copy.
        /// </summary>
        public ChartView()
        {
            //
            // Set Defaults
            //
            m_sTitle = "Title";
            m_sSubTitle = "Sub-Title";
            m_sXAxisLabel = "X-Axis";
            m_sDescription = "Description";
            m_sOrientation = "Vertical";
            // Assigning the field directly skips the RangeMaximum setter, so no notification and
            // no clamp happen; 100 is already in the allowed range.
            m_iRangeMaximum = 100;
            m_fOpacity = 1;

            //
            // Chart Line Settings
            //
            m_iTargetLineWidth = 1;
        }

        /// <summary>
        /// Field initializers run first, giving this instance its own ID and nested views, and Copy
        /// then overwrites them from oView. oView must not be null, because Copy reads its
        /// properties and its type.
        /// </summary>
        public ChartView(ChartView oView)
        {
            //
            // Pass Along Properties
            //
            Copy(oView);
        }

        /// <summary>
        /// Overwrites this instance's state with oView's: first public properties by name through
        /// reflection, then the nested views and PredefinedChart. Every assignment goes through a
        /// setter, so PropertyChanged fires for each differing value, and the linked setters
        /// (ChartType, ChartCategory, Background1, IsBackgroundTwoTone) may adjust other properties
        /// along the way.
        /// </summary>
        public void Copy(ChartView oView)
        {
            //
            // Inform Everyone We Are Copying
            //
            m_bIsCopying = true;

            //
            // Copy, But Ignore Reserved Properties (Use Reflection To Minimize Future Maintenance)
            //
            PropertyInfo[] fromProps = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // Properties are looked up on oView's runtime type and matched by name, so a source of
            // a derived type still supplies every same-named property.
            PropertyInfo[] toProps = oView.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            // Walks this instance's public instance properties; names in Mapper.PropertiesToIgnore
            // are skipped and keep their current values.
            foreach (PropertyInfo oThisProperty in fromProps)
            {
                //
                // Only Copy Non-Static And Non-Reserved Properties
                //
                if (Mapper.PropertiesToIgnore.Contains(oThisProperty.Name) == false)
                {
                    //
                    // Find Property
                    //
                    PropertyInfo oToProperty = toProps.SingleOrDefault(row => row.Name == oThisProperty.Name);

                    //
                    // Set Property Of Destination If It Is Found In Source
                    //
                    if (oToProperty != null)
                    {
                        // The write goes through this instance's setter, so it raises
                        // PropertyChanged and runs that setter's side effects. For example,
                        // copying ChartType resets the three column flags and may replace
                        // WorkOrderChart, which the nested-view step below replaces again anyway.
                        oThisProperty.SetValue(this, oToProperty.GetValue(oView, null), null);
                    }
                }
            }

            //
            // Copy Objects
            //
            this.Alert = new AlertView(oView.Alert);
            // Like Alert just above, these are rebuilt with the constructors that take the
            // source's instance, replacing any reference the loop assigned, so this view never
            // holds the same nested objects as oView.
            this.WorkOrderChart = new WorkOrderChartView(oView.WorkOrderChart);
            this.NumericChart = new NumericChartView(oView.NumericChart);

            //
            // Copy Predefined Chart
            //
            this.PredefinedChartName = oView.PredefinedChartName;

            // Rebuilt only when the runtime type exactly equals one of the listed types, using
            // that type's constructor that takes the source instance. A derived or unlisted type,
            // including the initial plain object, falls to the last branch and is shared by
            // reference with oView. oView.PredefinedChart must be non-null, since GetType is
            // called on it.
            if (oView.PredefinedChart.GetType() == typeof(BudgetChartView)) { this.PredefinedChart = new BudgetChartView(oView.PredefinedChart as BudgetChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(ContractMainChartView)) { this.PredefinedChart = new ContractMainChartView(oView.PredefinedChart as ContractMainChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(ContractCostVsBudgetChartView)) { this.PredefinedChart = new ContractCostVsBudgetChartView(oView.PredefinedChart as ContractCostVsBudgetChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(SYTETOContractsChartView)) { this.PredefinedChart = new SYTETOContractsChartView(oView.PredefinedChart as SYTETOContractsChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(OpenVsCompletedChartView)) { this.PredefinedChart = new OpenVsCompletedChartView(oView.PredefinedChart as OpenVsCompletedChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(CompletedWorkOrderChartView)) { this.PredefinedChart = new CompletedWorkOrderChartView(oView.PredefinedChart as CompletedWorkOrderChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(DispatchCenterChartView)) { this.PredefinedChart = new DispatchCenterChartView(oView.PredefinedChart as DispatchCenterChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(DispatchStatusChartView)) { this.PredefinedChart = new DispatchStatusChartView(oView.PredefinedChart as DispatchStatusChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(IncomeStatementChartView)) { this.PredefinedChart = new IncomeStatementChartView(oView.PredefinedChart as IncomeStatementChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(LaborChartView)) { this.PredefinedChart = new LaborChartView(oView.PredefinedChart as LaborChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(EmployeeProductivityChartView)) { this.PredefinedChart = new EmployeeProductivityChartView(oView.PredefinedChart as EmployeeProductivityChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(PMCarryoverChartView)) { this.PredefinedChart = new PMCarryoverChartView(oView.PredefinedChart as PMCarryoverChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(PMCompletionChartView)) { this.PredefinedChart = new PMCompletionChartView(oView.PredefinedChart as PMCompletionChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(POActualVsBudgetChartView)) { this.PredefinedChart = new POActualVsBudgetChartView(oView.PredefinedChart as POActualVsBudgetChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(ServicePerformanceAnalysisChartView)) { this.PredefinedChart = new ServicePerformanceAnalysisChartView(oView.PredefinedChart as ServicePerformanceAnalysisChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(WorkOrderAgingChartView)) { this.PredefinedChart = new WorkOrderAgingChartView(oView.PredefinedChart as WorkOrderAgingChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(PMHourLoadingChartView)) { this.PredefinedChart = new PMHourLoadingChartView(oView.PredefinedChart as PMHourLoadingChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(EquipmentInventoryChartView)) { this.PredefinedChart = new EquipmentInventoryChartView(oView.PredefinedChart as EquipmentInventoryChartView); }
            else if (oView.PredefinedChart.GetType() == typeof(EquipmentUptimeChartView)) { this.PredefinedChart = new EquipmentUptimeChartView(oView.PredefinedChart as EquipmentUptimeChartView); }
            else { this.PredefinedChart = oView.PredefinedChart; }

            //
            // No Longer Copying
            //
            m_bIsCopying = false;
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. Otherwise it raises PropertyChanged
        /// synchronously with this instance as sender, so handlers run inside the setter before it
        /// continues, including inside nested setter calls such as ChartType and ChartCategory.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            //
            // Notify Subscribers
            //
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Raises one PropertyChanged named "-ALL-" rather than the empty or null name that
        /// INotifyPropertyChanged conventionally uses for all properties, so only handlers that
        /// check for this exact string treat it as a full refresh.
        /// </summary>
        public void Refresh()
        {
            //
            // Used When You Need To Do Something Wild Like Copy
            //
            NotifyPropertyChanged("-ALL-");
        }

        //
        // Are We Overwriting With Copy (ie: Undo Operations)
        //
        private bool m_bIsCopying = false;
        /// <summary>
        /// True only while Copy is running; handlers reached from setters during Copy can check it
        /// to tell copy-driven changes from direct edits.
        /// </summary>
        public bool IsCopying()
        {
            return m_bIsCopying;
        }

        #endregion

        #region "Functions"

        /// <summary>
        /// Derives the target line from today's date only when IsTargetLineDays is on; otherwise
        /// TargetLineValue keeps whatever it held. In this class only the ChartType and
        /// IsTargetLineDays setters call it, so the value reflects the day of the last such change
        /// and does not advance by itself.
        /// </summary>
        private void CalculateTargetLineValue()
        {
            //
            // Variables
            //
            int iToday = DateTime.Today.Day;
            // iToday is the 1-based day of the month and iMonthDays is 28 to 31 for the current
            // month, so their ratio lies above 0 and at most 1.
            int iMonthDays = DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month);

            //
            // Is It Turned On?
            //
            if (IsTargetLineDays)
            {
                //
                // Special Handling For Stacked 100%
                //
                if (this.ChartType == "Stacked 100")
                {
                    // For "Stacked 100" the value is the share of the month elapsed as a whole
                    // percentage: the ratio is rounded to two decimals, scaled by 100 and
                    // truncated to int. Day 10 of a 31-day month gives 0.3225…, rounded to 0.32,
                    // so 32; day 31 of 31 gives 100. The field is written directly, bypassing the
                    // setter, so the notification is raised here by hand.
                    m_fTargetLineValue = (int)(Math.Round((decimal)iToday / (decimal)iMonthDays, 2) * (decimal)100);
                    NotifyPropertyChanged("TargetLineValue");
                }
                else
                {
                    // Every other chart type uses the day number itself, so on the 17th the value
                    // becomes 17.
                    m_fTargetLineValue = iToday;
                    NotifyPropertyChanged("TargetLineValue");
                }
            }
        }

        #endregion

        //
        // Properties
        //
        #region "Properties"

        public Guid ID
        {
            get { return m_oID; }
            set
            {
                // This setter follows the pattern used by the plain properties below: store and
                // notify only when the new value differs, so assigning an equal value raises no
                // event.
                if (m_oID != value)
                {
                    m_oID = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }

        public double Left
        {
            get { return m_fLeft; }
            set
            {
                if (m_fLeft != value)
                {
                    m_fLeft = value;
                    NotifyPropertyChanged("Left");
                }
            }
        }

        public double Top
        {
            get { return m_fTop; }
            set
            {
                if (m_fTop != value)
                {
                    m_fTop = value;
                    NotifyPropertyChanged("Top");
                }
            }
        }

        public double Width
        {
            get { return m_fWidth; }
            set
            {
                if (m_fWidth != value)
                {
                    m_fWidth = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }

        public double Height
        {
            get { return m_fHeight; }
            set
            {
                if (m_fHeight != value)
                {
                    m_fHeight = value;
                    NotifyPropertyChanged("Height");
                }
            }
        }

        public double Opacity
        {
            get { return m_fOpacity; }
            set
            {
                if (m_fOpacity != value)
                {
                    m_fOpacity = value;
                    NotifyPropertyChanged("Opacity");
                }
            }
        }

        /// <summary>
        /// Stores the category first, then derives ChartType from it. Because the field already
        /// holds the new category, the ChartType setter's attempt to set ChartCategory back finds
        /// it equal and returns, which keeps the two setters from recursing.
        /// </summary>
        public string ChartCategory
        {
            get { return m_sChartCategory; }
            set
            {
                if (m_sChartCategory != value)
                {
                    m_sChartCategory = value;

                    //
                    // Automatically Set Up Chart Type
                    //
                    if (m_sChartCategory == "Column")
                    {
                        if (this.IsColumn)
                        {
                            this.ChartType = "Column";
                        }
                        else if (this.IsStacked)
                        {
                            this.ChartType = "Stacked";
                        }
                        else if (this.IsStacked100)
                        {
                            this.ChartType = "Stacked 100";
                        }
                        else
                        {
                            this.ChartType = "Column";
                        }
                    }
                    else if (m_sChartCategory == "Line")
                    {
                        this.ChartType = "Line";
                    }
                    else if (m_sChartCategory == "Point")
                    {
                        this.ChartType = "Point";
                    }
                    else if (m_sChartCategory == "Pie")
                    {
                        this.ChartType = "Pie";
                    }
                    else if (m_sChartCategory == "Gauge")
                    {
                        this.ChartType = "Gauge";
                    }
                    else if (m_sChartCategory == "Numeric")
                    {
                        this.ChartType = "Numeric";
                    }

                    // Announced after any ChartType change made above, so handlers receive
                    // ChartType's notification before this one.
                    NotifyPropertyChanged("ChartCategory");
                }
            }
        }

        /// <summary>
        /// Keeps ChartCategory and the three column flags in line with the type, swaps
        /// WorkOrderChart when entering or leaving Gauge, and recomputes the target line for the
        /// new type.
        /// </summary>
        public string ChartType
        {
            get { return m_sChartType; }
            set
            {
                //
                // Compare
                //
                string sLastType = m_sChartType;

                if (m_sChartType != value)
                {
                    m_sChartType = value;

                    //
                    // Automatically Set Up Chart Category And Multi-Columns
                    //
                    m_bIsColumn = false;
                    // The flags are cleared through their fields, so no notification is raised for
                    // a flag turning false; only the flag set below announces itself.
                    m_bIsStacked = false;
                    m_bIsStacked100 = false;
                    // A type not named in these branches leaves all three flags false and
                    // ChartCategory unchanged.
                    if (m_sChartType == "Column" || m_sChartType == "Stacked" || m_sChartType == "Stacked 100")
                    {
                        // Changing from Line to Stacked 100, for example: the flags are cleared,
                        // IsStacked100 becomes true and notifies, and its setter's ChartType
                        // assignment finds the type already set and returns. ChartCategory then
                        // becomes Column, and its setter sees IsStacked100 and asks for Stacked
                        // 100, which again does nothing.
                        if (m_sChartType == "Column") { this.IsColumn = true; }
                        else if (m_sChartType == "Stacked") { this.IsStacked = true; }
                        else if (m_sChartType == "Stacked 100") { this.IsStacked100 = true; }

                        this.ChartCategory = "Column";
                    }
                    else if (m_sChartType == "Line")
                    {
                        this.ChartCategory = "Line";
                    }
                    else if (m_sChartType == "Point")
                    {
                        this.ChartCategory = "Point";
                    }
                    else if (m_sChartType == "Pie")
                    {
                        this.ChartCategory = "Pie";
                    }
                    else if (m_sChartType == "Gauge")
                    {
                        this.ChartCategory = "Gauge";
                    }
                    else if (m_sChartType == "Numeric")
                    {
                        this.ChartCategory = "Numeric";
                    }

                    //
                    // Do We Need To Recreate The Work Order Chart
                    //
                    if ((sLastType != "Gauge" && m_sChartType == "Gauge")
                        || (sLastType == "Gauge" && m_sChartType != "Gauge"))
                    {
                        // Moving into or out of Gauge replaces WorkOrderChart with a new default
                        // instance, discarding its settings; changes between two non-Gauge types
                        // keep it.
                        this.WorkOrderChart = new WorkOrderChartView();
                    }

                    //
                    // Calculate Target Line
                    //
                    this.CalculateTargetLineValue();

                    //
                    // Notify
                    //
                    NotifyPropertyChanged("ChartType");
                }
            }
        }

        public string Title
        {
            get { return m_sTitle; }
            set
            {
                if (m_sTitle != value)
                {
                    m_sTitle = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public string SubTitle
        {
            get { return m_sSubTitle; }
            set
            {
                if (m_sSubTitle != value)
                {
                    m_sSubTitle = value;
                    NotifyPropertyChanged("SubTitle");
                }
            }
        }

        public string ExtraTitle
        {
            get { return m_sExtraTitle; }
            set
            {
                if (m_sExtraTitle != value)
                {
                    m_sExtraTitle = value;
                    NotifyPropertyChanged("ExtraTitle");
                }
            }
        }

        public string XAxisLabel
        {
            get { return m_sXAxisLabel; }
            set
            {
                if (m_sXAxisLabel != value)
                {
                    m_sXAxisLabel = value;
                    NotifyPropertyChanged("XAxisLabel");
                }
            }
        }

        public string Description
        {
            get { return m_sDescription; }
            set
            {
                if (m_sDescription != value)
                {
                    m_sDescription = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public string LabelColor
        {
            get { return m_sLabelColor; }
            set
            {
                if (m_sLabelColor != value)
                {
                    m_sLabelColor = value;
                    NotifyPropertyChanged("LabelColor");
                }
            }
        }

        /// <summary>
        /// Derived from Orientation case-insensitively through ToUpper, so "vertical" also counts.
        /// Any other value makes both this and IsOrientationHorizontal false, and setting false
        /// writes "Horizontal". Only "Orientation" is announced when it changes, never these
        /// derived names.
        /// </summary>
        public bool IsOrientationVertical
        {
            get { if (this.Orientation.ToUpper() == "VERTICAL") { return true; } else { return false; } }
            set { if (value == true) { this.Orientation = "Vertical"; } else { this.Orientation = "Horizontal"; } }
        }

        /// <summary>
        /// Mirror of IsOrientationVertical; setting false writes "Vertical".
        /// </summary>
        public bool IsOrientationHorizontal
        {
            get { if (this.Orientation.ToUpper() == "HORIZONTAL") { return true; } else { return false; } }
            set { if (value == true) { this.Orientation = "Horizontal"; } else { this.Orientation = "Vertical"; } }
        }

        public string PieStyle
        {
            get { return m_sPieStyle; }
            set
            {
                if (m_sPieStyle != value)
                {
                    m_sPieStyle = value;
                    NotifyPropertyChanged("PieStyle");
                }
            }
        }

        /// <summary>
        /// True only for the exact, case-sensitive style "Pie2D"; setting false switches to "Pie",
        /// which IsPie3D then reports as true.
        /// </summary>
        public bool IsPie2D
        {
            get { if (this.PieStyle == "Pie2D") { return true; } else { return false; } }
            set { if (value == true) { this.PieStyle = "Pie2D"; } else { this.PieStyle = "Pie"; } }
        }

        /// <summary>
        /// Reports the style "Pie" as 3D, and setting false switches back to "Pie2D". Like the
        /// orientation pair, these derived flags raise no notification of their own; only PieStyle
        /// does.
        /// </summary>
        public bool IsPie3D
        {
            get { if (this.PieStyle == "Pie") { return true; } else { return false; } }
            set { if (value == true) { this.PieStyle = "Pie"; } else { this.PieStyle = "Pie2D"; } }
        }

        public bool IsPiePercentage
        {
            get { return m_bIsPiePercentage; }
            set
            {
                if (m_bIsPiePercentage != value)
                {
                    m_bIsPiePercentage = value;
                    NotifyPropertyChanged("IsPiePercentage");
                }
            }
        }

        public string Theme
        {
            get { return m_sTheme; }
            set
            {
                if (m_sTheme != value)
                {
                    m_sTheme = value;
                    NotifyPropertyChanged("Theme");
                }
            }
        }

        public string Orientation
        {
            get { return m_sOrientation; }
            set
            {
                if (m_sOrientation != value)
                {
                    m_sOrientation = value;
                    NotifyPropertyChanged("Orientation");
                }
            }
        }

        public string Background1
        {
            get { return m_sBackground1; }
            set
            {
                if (m_sBackground1 != value)
                {
                    m_sBackground1 = value;
                    NotifyPropertyChanged("Background1");

                    // While two-tone is off, Background2 follows Background1, so after a new
                    // single-tone color both backgrounds are equal. Background1 is announced
                    // before Background2.
                    if (this.IsBackgroundTwoTone == false)
                    {
                        this.Background2 = value;
                    }
                }
            }
        }

        /// <summary>
        /// Never touches Background1; the link runs only from Background1 and IsBackgroundTwoTone
        /// to this property.
        /// </summary>
        public string Background2
        {
            get { return m_sBackground2; }
            set
            {
                if (m_sBackground2 != value)
                {
                    m_sBackground2 = value;
                    NotifyPropertyChanged("Background2");
                }
            }
        }

        public string Needle1
        {
            get { return m_sNeedle1; }
            set
            {
                if (m_sNeedle1 != value)
                {
                    m_sNeedle1 = value;
                    NotifyPropertyChanged("Needle1");
                }
            }
        }

        public string Needle2
        {
            get { return m_sNeedle2; }
            set
            {
                if (m_sNeedle2 != value)
                {
                    m_sNeedle2 = value;
                    NotifyPropertyChanged("Needle2");
                }
            }
        }

        public bool IsRangeNormal
        {
            get { return m_bIsRangeNormal; }
            set
            {
                if (m_bIsRangeNormal != value)
                {
                    m_bIsRangeNormal = value;
                    NotifyPropertyChanged("IsRangeNormal");
                }
            }
        }

        public bool IsRangeDifference
        {
            get { return m_bIsRangeDifference; }
            set
            {
                if (m_bIsRangeDifference != value)
                {
                    m_bIsRangeDifference = value;
                    NotifyPropertyChanged("IsRangeDifference");
                }
            }
        }

        public string Palette
        {
            get { return m_sPalette; }
            set
            {
                if (m_sPalette != value)
                {
                    m_sPalette = value;
                    NotifyPropertyChanged("Palette");
                }
            }
        }

        public string SqlType
        {
            get { return m_sSqlType; }
            set
            {
                if (m_sSqlType != value)
                {
                    m_sSqlType = value;
                    NotifyPropertyChanged("SqlType");
                }
            }
        }

        /// <summary>
        /// Stored and announced as given; this class neither parses nor runs any of the SQL
        /// strings.
        /// </summary>
        public string ChartSql
        {
            get { return m_sChartSql; }
            set
            {
                if (m_sChartSql != value)
                {
                    m_sChartSql = value;
                    NotifyPropertyChanged("ChartSql");
                }
            }
        }

        public string ChartSql2
        {
            get { return m_sChartSql2; }
            set
            {
                if (m_sChartSql2 != value)
                {
                    m_sChartSql2 = value;
                    NotifyPropertyChanged("ChartSql2");
                }
            }
        }

        public string ChartSql3
        {
            get { return m_sChartSql3; }
            set
            {
                if (m_sChartSql3 != value)
                {
                    m_sChartSql3 = value;
                    NotifyPropertyChanged("ChartSql3");
                }
            }
        }

        public string ChartSqlMaxValue
        {
            get { return m_sChartSqlMaxValue; }
            set
            {
                if (m_sChartSqlMaxValue != value)
                {
                    m_sChartSqlMaxValue = value;
                    NotifyPropertyChanged("ChartSqlMaxValue");
                }
            }
        }

        public string ReportSql
        {
            get { return m_sReportSql; }
            set
            {
                if (m_sReportSql != value)
                {
                    m_sReportSql = value;
                    NotifyPropertyChanged("ReportSql");
                }
            }
        }

        public string ReportDrilldownSql
        {
            get { return m_sReportDrilldownSql; }
            set
            {
                if (m_sReportDrilldownSql != value)
                {
                    m_sReportDrilldownSql = value;
                    NotifyPropertyChanged("ReportDrilldownSql");
                }
            }
        }

        public string ReportSqlDrilldownFilter
        {
            get { return m_sReportSqlDrilldownFilter; }
            set
            {
                if (m_sReportSqlDrilldownFilter != value)
                {
                    m_sReportSqlDrilldownFilter = value;
                    NotifyPropertyChanged("ReportSqlDrilldownFilter");
                }
            }
        }

        public bool IsLegendVisible
        {
            get { return m_bIsLegendVisible; }
            set
            {
                if (m_bIsLegendVisible != value)
                {
                    m_bIsLegendVisible = value;
                    NotifyPropertyChanged("IsLegendVisible");
                }
            }
        }

        public bool IsGridVisible
        {
            get { return m_bIsGridVisible; }
            set
            {
                if (m_bIsGridVisible != value)
                {
                    m_bIsGridVisible = value;
                    NotifyPropertyChanged("IsGridVisible");
                }
            }
        }

        public bool IsBackgroundTwoTone
        {
            get { return m_bIsBackgroundTwoTone; }
            set
            {
                if (m_bIsBackgroundTwoTone != value)
                {
                    m_bIsBackgroundTwoTone = value;
                    NotifyPropertyChanged("IsBackgroundTwoTone");

                    // Turning two-tone off copies Background1 into Background2, so the pair shows
                    // one color again; turning it on leaves Background2 as it was until it is set
                    // separately.
                    if (value == false)
                    {
                        this.Background2 = this.Background1;
                    }
                }
            }
        }

        public bool RangeIsPercentage
        {
            get { return m_bRangeIsPercentage; }
            set
            {
                if (m_bRangeIsPercentage != value)
                {
                    m_bRangeIsPercentage = value;
                    NotifyPropertyChanged("RangeIsPercentage");
                }
            }
        }

        public int RangeMaximum
        {
            get { return m_iRangeMaximum; }
            set
            {
                // The equality test runs on the incoming value, and a result of 0 or below is
                // raised to 1: setting -5 stores 1, and setting 250 stores 250.
                if (m_iRangeMaximum != value)
                {
                    m_iRangeMaximum = value;

                    //
                    // Implement Safety
                    //
                    if (m_iRangeMaximum <= 0) { m_iRangeMaximum = 1; }

                    NotifyPropertyChanged("RangeMaximum");
                }
            }
        }

        public int RangeGreen
        {
            get { return m_iRangeGreen; }
            set
            {
                if (m_iRangeGreen != value)
                {
                    m_iRangeGreen = value;
                    NotifyPropertyChanged("RangeGreen");
                }
            }
        }

        public int RangeYellow
        {
            get { return m_iRangeYellow; }
            set
            {
                if (m_iRangeYellow != value)
                {
                    m_iRangeYellow = value;
                    NotifyPropertyChanged("RangeYellow");
                }
            }
        }

        public int RangeRed
        {
            get { return m_iRangeRed; }
            set
            {
                if (m_iRangeRed != value)
                {
                    m_iRangeRed = value;
                    NotifyPropertyChanged("RangeRed");
                }
            }
        }

        public int RefreshRate
        {
            get { return m_iRefreshRate; }
            set
            {
                // Out-of-range values are not rejected but reset to 15: setting 0 or 2000 stores
                // 15, while 1 and 1440 are kept as given.
                if (m_iRefreshRate != value)
                {
                    m_iRefreshRate = value;

                    //
                    // Implement Safety
                    //
                    if (m_iRefreshRate < 1 || m_iRefreshRate > 1440) { m_iRefreshRate = 15; }

                    NotifyPropertyChanged("RefreshRate");
                }
            }
        }

        public bool IsRefreshVisible
        {
            get { return m_bIsRefreshVisible; }
            set
            {
                if (m_bIsRefreshVisible != value)
                {
                    m_bIsRefreshVisible = value;
                    NotifyPropertyChanged("IsRefreshVisible");
                }
            }
        }

        public bool IsTargetLineVisible
        {
            get { return m_bIsTargetLineVisible; }
            set
            {
                if (m_bIsTargetLineVisible != value)
                {
                    m_bIsTargetLineVisible = value;
                    // TargetLineVisibility has no field or setter, so this setter also announces
                    // it; without that, handlers listening for that name would not hear of the
                    // change.
                    NotifyPropertyChanged("IsTargetLineVisible");

                    //
                    // Need Some Bonus Events
                    //
                    NotifyPropertyChanged("TargetLineVisibility");
                }
            }
        }

        public bool IsTargetLineDays
        {
            get { return m_bIsTargetLineDays; }
            set
            {
                if (m_bIsTargetLineDays != value)
                {
                    // Recalculates before IsTargetLineDays is announced. Turning it on derives the
                    // value from today's date. Turning it off calls the same method, which then
                    // does nothing, so the last computed value stays in TargetLineValue.
                    m_bIsTargetLineDays = value;

                    //
                    // Recalculate Target Line Value From Day Of Month
                    //
                    this.CalculateTargetLineValue();

                    NotifyPropertyChanged("IsTargetLineDays");
                }
            }
        }

        public bool IsTargetLineSolid
        {
            get { return m_bIsTargetLineSolid; }
            set
            {
                if (m_bIsTargetLineSolid != value)
                {
                    m_bIsTargetLineSolid = value;
                    // TargetLineStrokeDashArray is derived from this flag, so it is announced here
                    // as well.
                    NotifyPropertyChanged("IsTargetLineSolid");

                    //
                    // Need Some Bonus Events
                    //
                    NotifyPropertyChanged("TargetLineStrokeDashArray");
                }
            }
        }

        /// <summary>
        /// Derived from IsTargetLineSolid: an empty pattern when solid, otherwise "5 2". It is
        /// announced only through the IsTargetLineSolid setter.
        /// </summary>
        public string TargetLineStrokeDashArray
        {
            get
            {
                //
                // Find Associated String
                //
                if (this.IsTargetLineSolid)
                {
                    return "";
                }
                else
                {
                    return "5 2";
                }
            }
        }

        /// <summary>
        /// Derived text: "Visible" when the target line is shown and "Collapsed" otherwise;
        /// announced only from the IsTargetLineVisible setter.
        /// </summary>
        public string TargetLineVisibility
        {
            get
            {
                if (this.IsTargetLineVisible) { return "Visible"; } else { return "Collapsed"; }
            }
        }

        /// <summary>
        /// A value set here lasts until CalculateTargetLineValue overwrites it, which happens when
        /// ChartType or IsTargetLineDays changes, and in either case only while IsTargetLineDays is
        /// true.
        /// </summary>
        public double TargetLineValue
        {
            get { return m_fTargetLineValue; }
            set
            {
                if (m_fTargetLineValue != value)
                {
                    m_fTargetLineValue = value;
                    NotifyPropertyChanged("TargetLineValue");
                }
            }
        }

        public int TargetLineWidth
        {
            get { return m_iTargetLineWidth; }
            set
            {
                if (m_iTargetLineWidth != value)
                {
                    m_iTargetLineWidth = value;
                    NotifyPropertyChanged("TargetLineWidth");
                }
            }
        }

        public string TargetLineColor
        {
            get { return m_sTargetLineColor; }
            set
            {
                if (m_sTargetLineColor != value)
                {
                    m_sTargetLineColor = value;
                    NotifyPropertyChanged("TargetLineColor");
                }
            }
        }

        public int LabelAngle
        {
            get { return m_iLabelAngle; }
            set
            {
                if (m_iLabelAngle != value)
                {
                    m_iLabelAngle = value;
                    NotifyPropertyChanged("LabelAngle");
                }
            }
        }

        public int LabelSize
        {
            get { return m_iLabelSize; }
            set
            {
                if (m_iLabelSize != value)
                {
                    m_iLabelSize = value;
                    NotifyPropertyChanged("LabelSize");
                }
            }
        }

        public double BarWidth
        {
            get { return m_fBarWidth; }
            set
            {
                if (m_fBarWidth != value)
                {
                    m_fBarWidth = value;
                    NotifyPropertyChanged("BarWidth");
                }
            }
        }

        /// <summary>
        /// Any change, to true or false, assigns Column to ChartType. When the type actually
        /// changes, the ChartType setter clears all three flags and sets IsColumn again through
        /// this property, so the nested call stores true and notifies, and this outer call then
        /// notifies IsColumn a second time. Setting false while the type is already Column only
        /// clears the flag.
        /// </summary>
        public bool IsColumn
        {
            get { return m_bIsColumn; }
            set
            {
                if (m_bIsColumn != value)
                {
                    m_bIsColumn = value;
                    this.ChartType = "Column";
                    NotifyPropertyChanged("IsColumn");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsColumn, but targets Stacked, so a change here leaves IsColumn and
        /// IsStacked100 false whenever the type changes.
        /// </summary>
        public bool IsStacked
        {
            get { return m_bIsStacked; }
            set
            {
                if (m_bIsStacked != value)
                {
                    m_bIsStacked = value;
                    this.ChartType = "Stacked";
                    NotifyPropertyChanged("IsStacked");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsColumn, but targets Stacked 100, which also switches
        /// CalculateTargetLineValue to its percentage form.
        /// </summary>
        public bool IsStacked100
        {
            get { return m_bIsStacked100; }
            set
            {
                if (m_bIsStacked100 != value)
                {
                    m_bIsStacked100 = value;
                    this.ChartType = "Stacked 100";
                    NotifyPropertyChanged("IsStacked100");
                }
            }
        }

        public int ZIndex
        {
            get { return m_iZIndex; }
            set
            {
                if (m_iZIndex != value)
                {
                    m_iZIndex = value;
                    NotifyPropertyChanged("ZIndex");
                }
            }
        }

        public int Range1Start
        {
            get { return m_iRange1Start; }
            set
            {
                if (m_iRange1Start != value)
                {
                    m_iRange1Start = value;
                    NotifyPropertyChanged("Range1Start");
                }
            }
        }

        public int Range1End
        {
            get { return m_iRange1End; }
            set
            {
                if (m_iRange1End != value)
                {
                    m_iRange1End = value;
                    NotifyPropertyChanged("Range1End");
                }
            }
        }

        public string Range1Color
        {
            get { return m_sRange1Color; }
            set
            {
                if (m_sRange1Color != value)
                {
                    m_sRange1Color = value;
                    NotifyPropertyChanged("Range1Color");
                }
            }
        }

        public int Range2Start
        {
            get { return m_iRange2Start; }
            set
            {
                if (m_iRange2Start != value)
                {
                    m_iRange2Start = value;
                    NotifyPropertyChanged("Range2Start");
                }
            }
        }

        public int Range2End
        {
            get { return m_iRange2End; }
            set
            {
                if (m_iRange2End != value)
                {
                    m_iRange2End = value;
                    NotifyPropertyChanged("Range2End");
                }
            }
        }

        public string Range2Color
        {
            get { return m_sRange2Color; }
            set
            {
                if (m_sRange2Color != value)
                {
                    m_sRange2Color = value;
                    NotifyPropertyChanged("Range2Color");
                }
            }
        }

        public int Range3Start
        {
            get { return m_iRange3Start; }
            set
            {
                if (m_iRange3Start != value)
                {
                    m_iRange3Start = value;
                    NotifyPropertyChanged("Range3Start");
                }
            }
        }

        public int Range3End
        {
            get { return m_iRange3End; }
            set
            {
                if (m_iRange3End != value)
                {
                    m_iRange3End = value;
                    NotifyPropertyChanged("Range3End");
                }
            }
        }

        public string Range3Color
        {
            get { return m_sRange3Color; }
            set
            {
                if (m_sRange3Color != value)
                {
                    m_sRange3Color = value;
                    NotifyPropertyChanged("Range3Color");
                }
            }
        }

        /// <summary>
        /// Compared with !=, which is a reference comparison unless AlertView overloads that
        /// operator, so assigning a new instance with the same contents still notifies.
        /// </summary>
        public AlertView Alert
        {
            get { return m_oAlertView; }
            set
            {
                if (m_oAlertView != value)
                {
                    m_oAlertView = value;
                    NotifyPropertyChanged("Alert");
                }
            }
        }

        /// <summary>
        /// Also replaced by the ChartType setter on Gauge transitions, in which case this
        /// notification is raised from inside ChartType's setter, before ChartType is announced.
        /// </summary>
        public WorkOrderChartView WorkOrderChart
        {
            get { return m_oWorkOrderChartView; }
            set
            {
                if (m_oWorkOrderChartView != value)
                {
                    m_oWorkOrderChartView = value;
                    NotifyPropertyChanged("WorkOrderChart");
                }
            }
        }

        public NumericChartView NumericChart
        {
            get { return m_oNumericChartView; }
            set
            {
                if (m_oNumericChartView != value)
                {
                    m_oNumericChartView = value;
                    NotifyPropertyChanged("NumericChart");
                }
            }
        }

        /// <summary>
        /// Set separately from PredefinedChart; nothing here checks that the name matches the
        /// object's type.
        /// </summary>
        public string PredefinedChartName
        {
            get { return m_sPredefinedChartName; }
            set
            {
                if (m_sPredefinedChartName != value)
                {
                    m_sPredefinedChartName = value;
                    NotifyPropertyChanged("PredefinedChartName");
                }
            }
        }

        /// <summary>
        /// Typed as object, so != here always compares references. Copy rebuilds the value only for
        /// the exact types it lists and otherwise shares the source's instance.
        /// </summary>
        public object PredefinedChart
        {
            get { return m_oPredefinedChart; }
            set
            {
                if (m_oPredefinedChart != value)
                {
                    m_oPredefinedChart = value;
                    NotifyPropertyChanged("PredefinedChart");
                }
            }
        }

        #endregion
    }
}
