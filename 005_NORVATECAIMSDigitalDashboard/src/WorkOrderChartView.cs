/*
 * Holds the settings for a work-order chart as bindable properties: the report's category, name
 * and type, how values are aggregated, selection, grouping and ordering, three gauge parts that
 * each choose a count, sum or average, aging options, and a labor period. Each setter raises
 * PropertyChanged only when the value really changes. The copy constructor copies every field, and
 * since every field is a string, bool or int, the copy shares no changeable state with its source.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// The work order report a chart is drawn from: its category, report, grouping, order, and the values of a gauge's needles and odometer.
    /// </summary>
    public class WorkOrderChartView : INotifyPropertyChanged
    {
        /// <summary>
        /// Category and Name start empty, not null.
        /// </summary>
        private string m_sCategory = string.Empty;
        private string m_sName = string.Empty;
        /// <summary>
        /// The report type starts as "Standard", the only text setting here with a value that is
        /// not empty.
        /// </summary>
        private string m_sReportType = "Standard";
        /// <summary>
        /// Aggregation starts as a count. The three flags are separate fields, and no setter clears
        /// the others, so nothing here keeps them mutually exclusive.
        /// </summary>
        private bool m_bIsCount = true;
        private bool m_bIsSum = false;
        private bool m_bIsAverage = false;
        /// <summary>
        /// Selection, grouping and ordering texts start empty.
        /// </summary>
        private string m_sSelect = string.Empty;
        private string m_sGroup = string.Empty;
        private string m_sGroupSub = string.Empty;
        private string m_sOrder = string.Empty;
        private string m_sOrderDirection = string.Empty;
        /// <summary>
        /// Needle 1 starts as a count with an empty value text; needle 2 and the odometer below
        /// start the same way.
        /// </summary>
        private bool m_bIsNeedle1Count = true;
        private bool m_bIsNeedle1Sum = false;
        private bool m_bIsNeedle1Average = false;
        private string m_sNeedle1 = string.Empty;
        private bool m_bIsNeedle2Count = true;
        private bool m_bIsNeedle2Sum = false;
        private bool m_bIsNeedle2Average = false;
        private string m_sNeedle2 = string.Empty;
        private bool m_bIsOdometerCount = true;
        private bool m_bIsOdometerSum = false;
        private bool m_bIsOdometerAverage = false;
        private string m_sOdometer = string.Empty;
        /// <summary>
        /// Both aging date options start false.
        /// </summary>
        private bool m_bIsWorkOrderAgingRequestDate = false;
        private bool m_bIsWorkOrderAgingDueDate = false;
        /// <summary>
        /// The aging values default to zero because no initializer sets them.
        /// </summary>
        private int m_iWorkOrderAging1st;
        private int m_iWorkOrderAging2nd;
        private int m_iWorkOrderAging3rd;
        private int m_iWorkOrderAgingOver;
        /// <summary>
        /// The labor period starts empty.
        /// </summary>
        private string m_sLaborAvailableVsPredictedPeriod = string.Empty;

        public WorkOrderChartView()
        {
        }

        /// <summary>
        /// Reads each of oView's public getters into the matching field; oView must not be null.
        /// Writing the fields directly raises no PropertyChanged, and the copy starts with no
        /// subscribers.
        /// </summary>
        public WorkOrderChartView(WorkOrderChartView oView)
        {
            m_sCategory = oView.Category;
            m_sName = oView.Name;
            m_sReportType = oView.ReportType;
            m_bIsCount = oView.IsCount;
            m_bIsSum = oView.IsSum;
            m_bIsAverage = oView.IsAverage;
            m_sSelect = oView.Select;
            m_sGroup = oView.Group;
            m_sGroupSub = oView.GroupSub;
            m_sOrder = oView.Order;
            m_sOrderDirection = oView.OrderDirection;
            m_bIsNeedle1Count = oView.IsNeedle1Count;
            m_bIsNeedle1Sum = oView.IsNeedle1Sum;
            m_bIsNeedle1Average = oView.IsNeedle1Average;
            m_sNeedle1 = oView.Needle1;
            m_bIsNeedle2Count = oView.IsNeedle2Count;
            m_bIsNeedle2Sum = oView.IsNeedle2Sum;
            m_bIsNeedle2Average = oView.IsNeedle2Average;
            m_sNeedle2 = oView.Needle2;
            m_bIsOdometerCount = oView.IsOdometerCount;
            m_bIsOdometerSum = oView.IsOdometerSum;
            m_bIsOdometerAverage = oView.IsOdometerAverage;
            m_sOdometer = oView.Odometer;
            m_bIsWorkOrderAgingRequestDate = oView.IsWorkOrderAgingRequestDate;
            m_bIsWorkOrderAgingDueDate = oView.IsWorkOrderAgingDueDate;
            // The four aging numbers are copied as they are, with no check on their range or
            // order.
            m_iWorkOrderAging1st = oView.WorkOrderAging1st;
            m_iWorkOrderAging2nd = oView.WorkOrderAging2nd;
            m_iWorkOrderAging3rd = oView.WorkOrderAging3rd;
            m_iWorkOrderAgingOver = oView.WorkOrderAgingOver;
            m_sLaborAvailableVsPredictedPeriod = oView.LaborAvailableVsPredictedPeriod;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as literal strings, so renaming a property means updating its
        /// string here as well, or bindings will miss the change.
        /// </summary>
        private void NotifyPropertyChanged(string sProperty)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        public string Category
        {
            get { return m_sCategory; }
            set
            {
                // String != compares by value, ordinally and case-sensitively. Setting "ab" over
                // "ab" raises nothing, while "AB" over "ab" notifies; null over an empty string
                // also notifies, since the two differ.
                if (m_sCategory != value)
                {
                    m_sCategory = value;
                    NotifyPropertyChanged("Category");
                }
            }
        }

        public string Name
        {
            get { return m_sName; }
            set
            {
                if (m_sName != value)
                {
                    m_sName = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public string ReportType
        {
            get { return m_sReportType; }
            set
            {
                // Any text is accepted here, including empty or null; nothing restricts the report
                // type to known values.
                if (m_sReportType != value)
                {
                    m_sReportType = value;
                    NotifyPropertyChanged("ReportType");
                }
            }
        }

        /// <summary>
        /// Setting IsCount true leaves IsSum and IsAverage as they are, so all three can be true at
        /// once unless the caller clears the others.
        /// </summary>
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

        /// <summary>
        /// Independent of IsCount and IsAverage; turning this on does not turn them off.
        /// </summary>
        public bool IsSum
        {
            get { return m_bIsSum; }
            set
            {
                if (m_bIsSum != value)
                {
                    m_bIsSum = value;
                    NotifyPropertyChanged("IsSum");
                }
            }
        }

        /// <summary>
        /// Like IsSum, changing this flag touches no other flag.
        /// </summary>
        public bool IsAverage
        {
            get { return m_bIsAverage; }
            set
            {
                if (m_bIsAverage != value)
                {
                    m_bIsAverage = value;
                    NotifyPropertyChanged("IsAverage");
                }
            }
        }

        /// <summary>
        /// Free text with no checks; an empty string is the starting value.
        /// </summary>
        public string Select
        {
            get { return m_sSelect; }
            set
            {
                if (m_sSelect != value)
                {
                    m_sSelect = value;
                    NotifyPropertyChanged("Select");
                }
            }
        }

        /// <summary>
        /// Group and GroupSub are stored separately, so clearing Group leaves GroupSub as it was.
        /// </summary>
        public string Group
        {
            get { return m_sGroup; }
            set
            {
                if (m_sGroup != value)
                {
                    m_sGroup = value;
                    NotifyPropertyChanged("Group");
                }
            }
        }

        public string GroupSub
        {
            get { return m_sGroupSub; }
            set
            {
                if (m_sGroupSub != value)
                {
                    m_sGroupSub = value;
                    NotifyPropertyChanged("GroupSub");
                }
            }
        }

        /// <summary>
        /// Order and OrderDirection are separate texts; setting one never changes or checks the
        /// other.
        /// </summary>
        public string Order
        {
            get { return m_sOrder; }
            set
            {
                if (m_sOrder != value)
                {
                    m_sOrder = value;
                    NotifyPropertyChanged("Order");
                }
            }
        }

        public string OrderDirection
        {
            get { return m_sOrderDirection; }
            set
            {
                if (m_sOrderDirection != value)
                {
                    m_sOrderDirection = value;
                    NotifyPropertyChanged("OrderDirection");
                }
            }
        }

        /// <summary>
        /// Needle 1's three aggregate flags follow the same rule as IsCount, IsSum and IsAverage:
        /// each is set on its own and none clears the others.
        /// </summary>
        public bool IsNeedle1Count
        {
            get { return m_bIsNeedle1Count; }
            set
            {
                if (m_bIsNeedle1Count != value)
                {
                    m_bIsNeedle1Count = value;
                    NotifyPropertyChanged("IsNeedle1Count");
                }
            }
        }

        public bool IsNeedle1Sum
        {
            get { return m_bIsNeedle1Sum; }
            set
            {
                if (m_bIsNeedle1Sum != value)
                {
                    m_bIsNeedle1Sum = value;
                    NotifyPropertyChanged("IsNeedle1Sum");
                }
            }
        }

        public bool IsNeedle1Average
        {
            get { return m_bIsNeedle1Average; }
            set
            {
                if (m_bIsNeedle1Average != value)
                {
                    m_bIsNeedle1Average = value;
                    NotifyPropertyChanged("IsNeedle1Average");
                }
            }
        }

        /// <summary>
        /// The value text for needle 1 is stored apart from its aggregate flags.
        /// </summary>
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

        /// <summary>
        /// Needle 2 has its own flags and text, independent of needle 1, so the two needles can
        /// aggregate differently.
        /// </summary>
        public bool IsNeedle2Count
        {
            get { return m_bIsNeedle2Count; }
            set
            {
                if (m_bIsNeedle2Count != value)
                {
                    m_bIsNeedle2Count = value;
                    NotifyPropertyChanged("IsNeedle2Count");
                }
            }
        }

        public bool IsNeedle2Sum
        {
            get { return m_bIsNeedle2Sum; }
            set
            {
                if (m_bIsNeedle2Sum != value)
                {
                    m_bIsNeedle2Sum = value;
                    NotifyPropertyChanged("IsNeedle2Sum");
                }
            }
        }

        public bool IsNeedle2Average
        {
            get { return m_bIsNeedle2Average; }
            set
            {
                if (m_bIsNeedle2Average != value)
                {
                    m_bIsNeedle2Average = value;
                    NotifyPropertyChanged("IsNeedle2Average");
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

        /// <summary>
        /// The odometer's flags work like the needles': independent and not mutually exclusive.
        /// </summary>
        public bool IsOdometerCount
        {
            get { return m_bIsOdometerCount; }
            set
            {
                if (m_bIsOdometerCount != value)
                {
                    m_bIsOdometerCount = value;
                    NotifyPropertyChanged("IsOdometerCount");
                }
            }
        }

        public bool IsOdometerSum
        {
            get { return m_bIsOdometerSum; }
            set
            {
                if (m_bIsOdometerSum != value)
                {
                    m_bIsOdometerSum = value;
                    NotifyPropertyChanged("IsOdometerSum");
                }
            }
        }

        public bool IsOdometerAverage
        {
            get { return m_bIsOdometerAverage; }
            set
            {
                if (m_bIsOdometerAverage != value)
                {
                    m_bIsOdometerAverage = value;
                    NotifyPropertyChanged("IsOdometerAverage");
                }
            }
        }

        /// <summary>
        /// The odometer's value text starts empty and changes independently of its flags.
        /// </summary>
        public string Odometer
        {
            get { return m_sOdometer; }
            set
            {
                if (m_sOdometer != value)
                {
                    m_sOdometer = value;
                    NotifyPropertyChanged("Odometer");
                }
            }
        }

        /// <summary>
        /// The request-date and due-date options are separate booleans, so both can be true or both
        /// false at the same time.
        /// </summary>
        public bool IsWorkOrderAgingRequestDate
        {
            get { return m_bIsWorkOrderAgingRequestDate; }
            set
            {
                if (m_bIsWorkOrderAgingRequestDate != value)
                {
                    m_bIsWorkOrderAgingRequestDate = value;
                    NotifyPropertyChanged("IsWorkOrderAgingRequestDate");
                }
            }
        }

        public bool IsWorkOrderAgingDueDate
        {
            get { return m_bIsWorkOrderAgingDueDate; }
            set
            {
                if (m_bIsWorkOrderAgingDueDate != value)
                {
                    m_bIsWorkOrderAgingDueDate = value;
                    NotifyPropertyChanged("IsWorkOrderAgingDueDate");
                }
            }
        }

        /// <summary>
        /// Accepts any int, including zero or a negative number, and keeps no order among the
        /// first, second, third and over values; for example, 30, 10, 20 is stored exactly as
        /// given.
        /// </summary>
        public int WorkOrderAging1st
        {
            get { return m_iWorkOrderAging1st; }
            set
            {
                if (m_iWorkOrderAging1st != value)
                {
                    m_iWorkOrderAging1st = value;
                    NotifyPropertyChanged("WorkOrderAging1st");
                }
            }
        }

        public int WorkOrderAging2nd
        {
            get { return m_iWorkOrderAging2nd; }
            set
            {
                if (m_iWorkOrderAging2nd != value)
                {
                    m_iWorkOrderAging2nd = value;
                    NotifyPropertyChanged("WorkOrderAging2nd");
                }
            }
        }

        public int WorkOrderAging3rd
        {
            get { return m_iWorkOrderAging3rd; }
            set
            {
                if (m_iWorkOrderAging3rd != value)
                {
                    m_iWorkOrderAging3rd = value;
                    NotifyPropertyChanged("WorkOrderAging3rd");
                }
            }
        }

        /// <summary>
        /// As with the other aging values, this is never derived from the three before it; it holds
        /// only what a caller sets.
        /// </summary>
        public int WorkOrderAgingOver
        {
            get { return m_iWorkOrderAgingOver; }
            set
            {
                if (m_iWorkOrderAgingOver != value)
                {
                    m_iWorkOrderAgingOver = value;
                    NotifyPropertyChanged("WorkOrderAgingOver");
                }
            }
        }

        /// <summary>
        /// Free text that starts empty; like the other strings, it notifies only on an ordinal
        /// change.
        /// </summary>
        public string LaborAvailableVsPredictedPeriod
        {
            get { return m_sLaborAvailableVsPredictedPeriod; }
            set
            {
                if (m_sLaborAvailableVsPredictedPeriod != value)
                {
                    m_sLaborAvailableVsPredictedPeriod = value;
                    NotifyPropertyChanged("LaborAvailableVsPredictedPeriod");
                }
            }
        }
    }
}
