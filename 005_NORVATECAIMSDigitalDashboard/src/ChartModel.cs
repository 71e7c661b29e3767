/*
 * Defines serializable settings records for dashboard charts, read and written through the
 * DataContract serializer. ChartModel holds one chart's layout, colors, query text, gauge ranges,
 * target line and refresh settings. It embeds an AlertModel, a WorkOrderChartModel and a
 * NumericChartModel, each built with its own defaults. Its PredefinedChart field is typed as
 * object, so a per-report settings class stored there, such as LaborChartModel or
 * PMCarryoverModel, must be in ChartModel's KnownType list for the serializer to write and read
 * it. Most per-report classes pair each named filter with a string collection and add a period, a
 * target field and code, and group-by options.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// The KnownType list is what lets PredefinedChart, declared as object, round-trip. The
    /// serializer writes the runtime type into the payload and, on reading, accepts only types
    /// known to the contract. A new settings class assigned to PredefinedChart needs its own entry
    /// here, or serializing the chart throws.
    /// </summary>
    [DataContract()]
    [KnownType(typeof(CompletedWorkOrderModel))]
    [KnownType(typeof(IncomeStatementModel))]
    [KnownType(typeof(POActualVsBudgetModel))]
    [KnownType(typeof(ContractMainModel))]
    [KnownType(typeof(ServicePerformanceAnalysisModel))]
    [KnownType(typeof(PMCarryoverModel))]
    [KnownType(typeof(PMCompletionModel))]
    [KnownType(typeof(DispatchCenterModel))]
    [KnownType(typeof(DispatchStatusModel))]
    [KnownType(typeof(BudgetModel))]
    [KnownType(typeof(LaborChartModel))]
    [KnownType(typeof(ContractCostVsBudgetModel))]
    [KnownType(typeof(SYTETOContractsModel))]
    [KnownType(typeof(OpenVsCompletedModel))]
    [KnownType(typeof(WorkOrderAgingModel))]
    [KnownType(typeof(PMHourLoadingModel))]
    [KnownType(typeof(EquipmentInventoryModel))]
    [KnownType(typeof(EquipmentUptimeModel))]
    public class ChartModel
    {
        /// <summary>
        /// Every member in these classes is a public field marked DataMember with no explicit Name,
        /// so the field name is the serialized element name. Renaming a field changes the contract,
        /// and data stored under the old name is no longer read into it.
        /// </summary>
        [DataMember]
        public Guid ID = Guid.Empty;

        [DataMember]
        public string ChartType = String.Empty;

        [DataMember]
        public string Title = String.Empty;

        [DataMember]
        public string SubTitle = String.Empty;

        [DataMember]
        public string XAxisLabel = String.Empty;

        [DataMember]
        public string Description = String.Empty;

        [DataMember]
        public string LabelColor = String.Empty;

        [DataMember]
        public string Orientation = String.Empty;

        [DataMember]
        public string Background1 = String.Empty;

        [DataMember]
        public string Background2 = String.Empty;

        [DataMember]
        public string Needle1 = String.Empty;

        [DataMember]
        public string Needle2 = String.Empty;

        [DataMember]
        public string Palette = String.Empty;

        [DataMember]
        public string SqlType = String.Empty;

        /// <summary>
        /// ChartSql, ChartSql2, ChartSql3, ChartSqlMaxValue and the Report queries below are plain
        /// strings that this class only stores; nothing here builds, parses or runs them.
        /// </summary>
        [DataMember]
        public string ChartSql = String.Empty;

        [DataMember]
        public string ChartSql2 = String.Empty;

        [DataMember]
        public string ChartSql3 = String.Empty;

        [DataMember]
        public string ChartSqlMaxValue = String.Empty;

        [DataMember]
        public string ReportSql = String.Empty;

        [DataMember]
        public string ReportDrilldownSql = String.Empty;

        [DataMember]
        public string ReportSqlDrilldownFilter = String.Empty;

        [DataMember]
        public string PieStyle = String.Empty;

        [DataMember]
        public string Theme = String.Empty;

        /// <summary>
        /// The initializer gives 0, but the constructor raises Opacity to 1. Only a chart read from
        /// data that lacks an Opacity member ends up at 0.
        /// </summary>
        [DataMember]
        public double Opacity = 0;

        [DataMember]
        public bool IsLegendVisible = false;

        [DataMember]
        public bool IsGridVisible = false;

        [DataMember]
        public bool IsBackgroundTwoTone = false;

        /// <summary>
        /// Placement and size are doubles that all start at zero, and the constructor leaves them
        /// unchanged. A new chart therefore has no size until a caller sets Width and Height.
        /// </summary>
        [DataMember]
        public double Left = 0;

        [DataMember]
        public double Top = 0;

        [DataMember]
        public double Width = 0;

        [DataMember]
        public double Height = 0;

        [DataMember]
        public int LabelAngle = 0;

        /// <summary>
        /// LabelSize is the one label setting whose nonzero default, 12, comes from its initializer
        /// rather than the constructor.
        /// </summary>
        [DataMember]
        public int LabelSize = 12;

        /// <summary>
        /// RangeIsPercentage, RangeMaximum and the Green, Yellow and Red thresholds all default to
        /// zero and false. They are separate members from the Range1 to Range3 bands further down,
        /// and changing one set does not touch the other.
        /// </summary>
        [DataMember]
        public bool RangeIsPercentage = false;

        [DataMember]
        public int RangeMaximum = 0;

        [DataMember]
        public int RangeGreen = 0;

        [DataMember]
        public int RangeYellow = 0;

        [DataMember]
        public int RangeRed = 0;

        /// <summary>
        /// The constructor sets RefreshRate to 900 and IsRefreshVisible to true, so a new chart
        /// starts with refresh configured. This class does not fix the unit of RefreshRate.
        /// </summary>
        [DataMember]
        public int RefreshRate = 0;

        [DataMember]
        public bool IsRefreshVisible = false;

        [DataMember]
        public bool IsTargetLineVisible = false;

        /// <summary>
        /// Target line settings are split between TargetLineValue here and TargetLineColor,
        /// IsTargetLineDays, TargetLineWidth and IsTargetLineSolid below the nested models. Of
        /// these, only the color gets a constructor default.
        /// </summary>
        [DataMember]
        public double TargetLineValue = 0;

        /// <summary>
        /// Each nested model is created by its initializer, so a chart built with new never has a
        /// null Alert, WorkOrderChart or NumericChart. Each one starts with the defaults from its
        /// own constructor.
        /// </summary>
        [DataMember]
        public AlertModel Alert = new AlertModel();

        [DataMember]
        public WorkOrderChartModel WorkOrderChart = new WorkOrderChartModel();

        [DataMember]
        public NumericChartModel NumericChart = new NumericChartModel();

        [DataMember]
        public string TargetLineColor = String.Empty;

        [DataMember]
        public bool IsTargetLineDays = false;

        [DataMember]
        public double BarWidth = 1;

        [DataMember]
        public int TargetLineWidth = 1;

        [DataMember]
        public bool IsTargetLineSolid = false;

        /// <summary>
        /// IsRangeNormal, true by default, and IsRangeDifference are independent flags. Setting one
        /// does not clear the other.
        /// </summary>
        [DataMember]
        public bool IsRangeNormal = true;

        [DataMember]
        public bool IsRangeDifference = false;

        /// <summary>
        /// Read as inclusive bounds, the default bands 0–75, 76–90 and 91–100 are contiguous
        /// integer ranges, so each whole number from 0 to 100 lies in exactly one band. For
        /// example, 80 is past Range1End (75) and within 76–90, so it lands in band 2. Moving one
        /// band's end without moving the next band's start leaves a gap or an overlap.
        /// </summary>
        [DataMember]
        public int Range1Start = 0;

        [DataMember]
        public int Range1End = 75;

        /// <summary>
        /// Band colors are eight-digit hex strings in #AARRGGBB form. The leading FF pair is the
        /// alpha.
        /// </summary>
        [DataMember]
        public string Range1Color = "#FF008000";

        [DataMember]
        public int Range2Start = 76;

        [DataMember]
        public int Range2End = 90;

        [DataMember]
        public string Range2Color = "#FFFFFF00";

        [DataMember]
        public int Range3Start = 91;

        [DataMember]
        public int Range3End = 100;

        [DataMember]
        public string Range3Color = "#FFFF0000";

        [DataMember]
        public bool IsPiePercentage = false;

        [DataMember]
        public string PredefinedChartName = String.Empty;

        /// <summary>
        /// Starts as a bare object instance. When it holds one of the settings classes listed in
        /// KnownType, its runtime type is written with it and restored on read. Any other type
        /// stored here makes serialization of the whole chart throw.
        /// </summary>
        [DataMember]
        public object PredefinedChart = new object();

        /// <summary>
        /// Runs after the field initializers, so its assignments override them for new instances:
        /// Opacity goes from 0 to 1 and IsGridVisible from false to true. These defaults apply only
        /// to objects made with new. The DataContract serializer runs neither initializers nor
        /// constructors when reading, so a member missing from the data keeps its CLR default
        /// (null, 0, false).
        /// </summary>
        public ChartModel()
        {
            ID = System.Guid.NewGuid();
            ChartType = "Column";
            LabelColor = "#00000000";
            Background1 = "#0087CEEB";
            Background2 = "#0087CEEB";
            Needle1 = "#00FFFF00";
            Needle2 = "#00FF0000";
            Palette = "Atlantic";
            PieStyle = "Pie2D";
            Theme = "BlackIce";
            Opacity = 1;
            IsGridVisible = true;
            RefreshRate = 900;
            IsRefreshVisible = true;
            TargetLineColor = "#00A9A9A9";
        }
    }

    /// <summary>
    /// Alert settings embedded in each ChartModel. They hold a threshold with a comparison operator
    /// stored as text, a frequency with its display text, flags for flashing, email and opacity,
    /// and the email address, subject and body.
    /// </summary>
    [DataContract()]
    public class AlertModel
    {
        [DataMember]
        public int Threshold = 0;

        [DataMember]
        public int Frequency = 0;

        [DataMember]
        public String FrequencyText = String.Empty;

        [DataMember]
        public String Operator = String.Empty;

        [DataMember]
        public string Background = String.Empty;

        [DataMember]
        public String Address = String.Empty;

        [DataMember]
        public String Subject = String.Empty;

        [DataMember]
        public String Body = String.Empty;

        [DataMember]
        public bool IsFlash = false;

        [DataMember]
        public bool IsEmail = false;

        [DataMember]
        public bool IsVisualizeOpacity = false;

        public AlertModel()
        {
            this.Operator = "None";
            this.Frequency = 1000;
            // FrequencyText is formatted once from Frequency, which gives "1000ms". A later change
            // to Frequency does not update it, and the two are serialized separately, so code that
            // changes one has to set the other to keep them matching.
            this.FrequencyText = String.Format("{0}ms", this.Frequency);
            this.Background = "Red";
        }
    }

    /// <summary>
    /// Settings for a work order chart. Select, Group, GroupSub, Order and OrderDirection hold text
    /// for selecting, grouping and ordering. The main value, Needle1, Needle2 and Odometer each
    /// have a Count/Sum/Average flag triple and a name string.
    /// </summary>
    [DataContract()]
    public class WorkOrderChartModel
    {
        [DataMember]
        public string ChartType = String.Empty;

        [DataMember]
        public string DrilldownSQL = String.Empty;

        [DataMember]
        public bool IncludeSQL = false;

        [DataMember]
        public string Name = String.Empty;

        [DataMember]
        public bool IsCount = false;

        [DataMember]
        public bool IsSum = false;

        [DataMember]
        public bool IsAverage = false;

        [DataMember]
        public String Select = String.Empty;

        [DataMember]
        public String Group = String.Empty;

        [DataMember]
        public String GroupSub = String.Empty;

        [DataMember]
        public String Order = String.Empty;

        [DataMember]
        public string OrderDirection = String.Empty;

        [DataMember]
        public bool IsNeedle1Count = false;

        [DataMember]
        public bool IsNeedle1Sum = false;

        [DataMember]
        public bool IsNeedle1Average = false;

        [DataMember]
        public String Needle1 = String.Empty;

        [DataMember]
        public bool IsNeedle2Count = false;

        [DataMember]
        public bool IsNeedle2Sum = false;

        [DataMember]
        public bool IsNeedle2Average = false;

        [DataMember]
        public String Needle2 = String.Empty;

        [DataMember]
        public bool IsOdometerCount = false;

        [DataMember]
        public bool IsOdometerSum = false;

        [DataMember]
        public bool IsOdometerAverage = false;

        [DataMember]
        public String Odometer = String.Empty;

        [DataMember]
        public string ReportType = String.Empty;

        [DataMember]
        public string Category = string.Empty;

        [DataMember]
        public bool IsPiePercentage = false;

        /// <summary>
        /// Only the Count flag of each of the four triples is set, so a new model counts everywhere
        /// and ReportType starts as "Standard". The class does not keep a triple exclusive, so
        /// setting Sum does not clear Count; whoever changes one flag must clear the others.
        /// </summary>
        public WorkOrderChartModel()
        {
            this.ReportType = "Standard";
            this.IsCount = true;
            this.IsNeedle1Count = true;
            this.IsNeedle2Count = true;
            this.IsOdometerCount = true;
        }
    }

    /// <summary>
    /// Numeric chart settings: a period, a sort, a column list and six filter slots. Each slot
    /// pairs a name string with an ObservableCollection of values; the collection raises change
    /// notifications, so bound lists see additions and removals as they happen.
    /// </summary>
    [DataContract()]
    public class NumericChartModel
    {
        [DataMember]
        public String Period = String.Empty;

        [DataMember]
        public String Sort = String.Empty;

        [DataMember]
        public ObservableCollection<String> Columns = new ObservableCollection<String>();

        [DataMember]
        public String Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public String Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public String Filter3 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter3List = new ObservableCollection<String>();

        [DataMember]
        public String Filter4 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter4List = new ObservableCollection<String>();

        [DataMember]
        public String Filter5 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter5List = new ObservableCollection<String>();

        [DataMember]
        public String Filter6 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter6List = new ObservableCollection<String>();

        /// <summary>
        /// Names the six slots in order and sets Period to "Current Year" and Sort to "Facility".
        /// The value lists stay empty. A slot's name and its list are separate members, so renaming
        /// Filter1 does not clear Filter1List.
        /// </summary>
        public NumericChartModel()
        {
            this.Period = "Current Year";
            this.Sort = "Facility";
            this.Filter1 = "Equipment Type";
            this.Filter2 = "Cost Center";
            this.Filter3 = "Facility";
            this.Filter4 = "Work Order Type";
            this.Filter5 = "Employee";
            this.Filter6 = "Service Department";
        }
    }

    /// <summary>
    /// Per-report settings that can be stored in ChartModel.PredefinedChart. The constructor is
    /// empty, so every default is an empty string or empty collection from the initializers.
    /// </summary>
    [DataContract()]
    public class LaborChartModel
    {
        [DataMember]
        public String Facility = String.Empty;

        [DataMember]
        public String Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public String Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public String Filter3 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter3List = new ObservableCollection<String>();

        [DataMember]
        public String Filter4 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter4List = new ObservableCollection<String>();

        [DataMember]
        public string Period = String.Empty;

        [DataMember]
        public string TargetField = String.Empty;

        [DataMember]
        public string TargetCode = String.Empty;

        public LaborChartModel()
        {
        }
    }

    /// <summary>
    /// Completed work order settings, also storable in PredefinedChart. Two flag pairs choose
    /// percentage or number closed and status closed or posted, and three flags pick equipment
    /// categories. Both constructor and flags start empty and false, so a new instance selects
    /// nothing.
    /// </summary>
    [DataContract()]
    public class CompletedWorkOrderModel
    {
        [DataMember]
        public String Facility = String.Empty;

        [DataMember]
        public string Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public string Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public string Period = String.Empty;

        [DataMember]
        public bool IsPercentageOfWorkOrdersClosed = false;

        [DataMember]
        public bool IsNumberOfWorkOrdersClosed = false;

        [DataMember]
        public bool IsWorkOrderStatusClosed = false;

        [DataMember]
        public bool IsWorkOrderStatusPosted = false;

        [DataMember]
        public bool MedicalEquipment = false;

        [DataMember]
        public bool UtilitiesManagement = false;

        [DataMember]
        public bool LifeSafety = false;

        /// <summary>
        /// IsInclusionFactorAll and IsInclusionFactorRange are independent booleans. The range
        /// bounds are kept as text, so any numeric use needs parsing by whoever reads them.
        /// </summary>
        [DataMember]
        public bool IsInclusionFactorAll = false;

        [DataMember]
        public bool IsInclusionFactorRange = false;

        [DataMember]
        public string InclusionFactorRangeStart = String.Empty;

        [DataMember]
        public string InclusionFactorRangeEnd = String.Empty;

        [DataMember]
        public string TargetField = String.Empty;

        [DataMember]
        public string TargetCode = String.Empty;

        /// <summary>
        /// GroupBy, GroupByOption and GroupByOptionAmount recur in several of these classes, all as
        /// strings, the amount included.
        /// </summary>
        [DataMember]
        public string GroupBy = String.Empty;

        [DataMember]
        public string GroupByOption = String.Empty;

        [DataMember]
        public string GroupByOptionAmount = String.Empty;

        public CompletedWorkOrderModel()
        {
        }
    }

    /// <summary>
    /// Income statement settings with one filter pair fewer than the PO model. IsDisplayActual and
    /// IsDisplayBudget both start false, so a new instance displays neither until one is set.
    /// </summary>
    [DataContract()]
    public class IncomeStatementModel
    {
        [DataMember]
        public String Facility = String.Empty;

        [DataMember]
        public string Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public string Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public string Period = String.Empty;

        [DataMember]
        public string TargetField = String.Empty;

        [DataMember]
        public string TargetCode = String.Empty;

        [DataMember]
        public bool IsDisplayActual = false;

        [DataMember]
        public bool IsDisplayBudget = false;

        [DataMember]
        public string GroupBy = String.Empty;

        [DataMember]
        public string GroupByOption = String.Empty;

        [DataMember]
        public string GroupByOptionAmount = String.Empty;

        public IncomeStatementModel()
        {
        }
    }

    /// <summary>
    /// Purchase order actual-versus-budget settings with four filter slots. IsDateRange pairs with
    /// DateRangeStart and DateRangeEnd, and IsPeriod pairs with Period. Both flags start false, and
    /// the dates are stored as unparsed strings.
    /// </summary>
    [DataContract()]
    public class POActualVsBudgetModel
    {
        [DataMember]
        public String Facility = String.Empty;

        [DataMember]
        public string Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public string Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public string Filter3 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter3List = new ObservableCollection<String>();

        [DataMember]
        public string Filter4 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter4List = new ObservableCollection<String>();

        [DataMember]
        public string Period = String.Empty;

        [DataMember]
        public bool IsDateRange = false;

        [DataMember]
        public bool IsPeriod = false;

        [DataMember]
        public string DateRangeStart = String.Empty;

        [DataMember]
        public string DateRangeEnd = String.Empty;

        [DataMember]
        public string TargetField = String.Empty;

        [DataMember]
        public string TargetCode = String.Empty;

        [DataMember]
        public string GroupBy = String.Empty;

        [DataMember]
        public string GroupByOption = String.Empty;

        [DataMember]
        public string GroupByOptionAmount = String.Empty;

        public POActualVsBudgetModel()
        {
        }
    }

    /// <summary>
    /// Service performance settings. Several choices are split into boolean pairs that the class
    /// does not keep exclusive: completion or response time, x axis by group or by period
    /// increments, periods in days or hours, and y axis averages in days or hours. Period1 to
    /// Period5 hold the increments as text.
    /// </summary>
    [DataContract()]
    public class ServicePerformanceAnalysisModel
    {
        [DataMember]
        public String Facility = String.Empty;

        [DataMember]
        public string Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public string Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public string Filter3 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter3List = new ObservableCollection<String>();

        [DataMember]
        public string Period = String.Empty;

        [DataMember]
        public string TargetField = String.Empty;

        [DataMember]
        public string TargetCode = String.Empty;

        [DataMember]
        public bool MedicalEquipment = false;

        [DataMember]
        public bool UtilitiesManagement = false;

        [DataMember]
        public bool LifeSafety = false;

        [DataMember]
        public bool IsInclusionFactorAll = false;

        [DataMember]
        public bool IsInclusionFactorRange = false;

        [DataMember]
        public string InclusionFactorRangeStart = String.Empty;

        [DataMember]
        public string InclusionFactorRangeEnd = String.Empty;

        [DataMember]
        public bool IsMeasureTimeToCompletion = false;

        [DataMember]
        public bool IsMeasureTimeToResponse = false;

        [DataMember]
        public bool IsXAxisGroupBy = false;

        [DataMember]
        public bool IsXAxisPeriodIncrements = false;

        [DataMember]
        public bool IsPeriodInDays = false;

        [DataMember]
        public bool IsPeriodInHours = false;

        [DataMember]
        public string Period1 = String.Empty;

        [DataMember]
        public string Period2 = String.Empty;

        [DataMember]
        public string Period3 = String.Empty;

        [DataMember]
        public string Period4 = String.Empty;

        [DataMember]
        public string Period5 = String.Empty;

        [DataMember]
        public bool IsYAxisAverageTimeInDays = false;

        [DataMember]
        public bool IsYAxisAverageTimeInHours = false;

        [DataMember]
        public string GroupBy = String.Empty;

        [DataMember]
        public string GroupByOption = String.Empty;

        [DataMember]
        public string GroupByOptionAmount = String.Empty;

        public ServicePerformanceAnalysisModel()
        {
        }
    }

    /// <summary>
    /// PM carryover settings with three filter slots, equipment category flags and an inclusion
    /// factor choice. IsYAxisWorkOrderCount and IsYAxisWorkOrderHours are both false by default.
    /// </summary>
    [DataContract()]
    public class PMCarryoverModel
    {
        [DataMember]
        public String Facility = String.Empty;

        [DataMember]
        public string Filter1 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter1List = new ObservableCollection<String>();

        [DataMember]
        public string Filter2 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter2List = new ObservableCollection<String>();

        [DataMember]
        public string Filter3 = String.Empty;

        [DataMember]
        public ObservableCollection<String> Filter3List = new ObservableCollection<String>();

        [DataMember]
        public bool MedicalEquipment = false;

        [DataMember]
        public bool UtilitiesManagement = false;

        [DataMember]
        public bool LifeSafety = false;

        [DataMember]
        public bool IsInclusionFactorAll = false;

        [DataMember]
        public bool IsInclusionFactorRange = false;

        [DataMember]
        public string InclusionFactorRangeStart = String.Empty;

        [DataMember]
        public string InclusionFactorRangeEnd = String.Empty;

        [DataMember]
        public bool IsYAxisWorkOrderCount = false;

        [DataMember]
        public bool IsYAxisWorkOrderHours = false;

        [DataMember]
        public string GroupBy = String.Empty;

        [DataMember]
        public string GroupByOption = String.Empty;

        [DataMember]
        public string GroupByOptionAmount = String.Empty;

        public PMCarryoverModel()
        {
        }
    }



}
