/*
 * Holds the result of a chart query as plain data. A ChartData carries the series to plot, the SQL
 * text, the grouping columns, a string-to-string dictionary, a drilldown value and an optional
 * recorded error. Each ChartSeries holds a legend label and its points. Each ChartSeriesData point
 * has a text X, a double Y, a group and subgroup, an annotation and a drilldown value.
 * ChartDataException copies an exception's message and stack trace into plain string properties,
 * and the classes have no logic beyond the defaults their constructors set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class ChartData
    {
        private string m_sDrilldown;
        private ObservableCollection<ChartSeries> m_oSeries;
        private ObservableCollection<string> m_oSQL;
        private ObservableCollection<string> m_oGroupingColumns;
        private Dictionary<string, string> m_oDictionary;
        private ChartDataException m_oException;

        /// <summary>
        /// Series, SQL and Dictionary are created here and Drilldown starts empty, but
        /// GroupingColumns and Exception are left null, so code must assign a collection to
        /// GroupingColumns before adding to it.
        /// </summary>
        public ChartData()
        {
            this.Series = new ObservableCollection<ChartSeries>();
            this.SQL = new ObservableCollection<string>();
            this.Drilldown = String.Empty;
            this.Dictionary = new Dictionary<string, string>();
        }

        public string Drilldown { get { return this.m_sDrilldown; } set { this.m_sDrilldown = value; } }
        public ObservableCollection<ChartSeries> Series { get { return this.m_oSeries; } set { this.m_oSeries = value; } }
        public ObservableCollection<string> SQL { get { return this.m_oSQL; } set { this.m_oSQL = value; } }
        /// <summary>
        /// The Columns the user specified to group the data.
        /// </summary>
        public ObservableCollection<string> GroupingColumns { get { return this.m_oGroupingColumns; } set { this.m_oGroupingColumns = value; } }
        public Dictionary<string, string> Dictionary
        {
            get { return this.m_oDictionary; }
            set { this.m_oDictionary = value; }
        }
        public ChartDataException Exception
        {
            get { return this.m_oException; }
            set { this.m_oException = value; }
        }


    }
    /// <summary>
    /// This is the class that will store a set of Data that are grouped together.
    /// </summary>
    public class ChartSeries
    {
        private ObservableCollection<ChartSeriesData> m_sSeriesData;
        private string m_sLegendLabel;

        /// <summary>
        /// An unlabeled series shows "Undefined" in the legend until a caller sets LegendLabel.
        /// </summary>
        public ChartSeries()
        {
            this.SeriesData = new ObservableCollection<ChartSeriesData>();
            this.LegendLabel = "Undefined";
        }

        public ObservableCollection<ChartSeriesData> SeriesData
        {
            get { return this.m_sSeriesData; }
            set { this.m_sSeriesData = value; }
        }
        public string LegendLabel
        {
            get { return this.m_sLegendLabel; }
            set { this.m_sLegendLabel = value; }
        }
    }
    /// <summary>
    /// This is the big chunk of data in the chart, aka the bars, lines, points.
    /// </summary>
    public class ChartSeriesData
    {
        private string m_sDrilldown;
        private string m_sGroup;
        private string m_sSubGroup;
        private string m_sX;
        private double m_sY;
        private string m_sAnnotation;

        /// <summary>
        /// With these defaults an unfilled point still has non-null text, with X as "Undefined", Y
        /// as 0 and every other string empty.
        /// </summary>
        public ChartSeriesData()
        {
            this.Drilldown = String.Empty;
            this.Group = String.Empty;
            this.SubGroup = string.Empty;
            this.X = "Undefined";
            this.Y = 0;
            this.Annotation = String.Empty;
        }

        public string Drilldown
        {
            get { return this.m_sDrilldown; }
            set { this.m_sDrilldown = value; }
        }
        public string Group
        {
            get { return this.m_sGroup; }
            set { this.m_sGroup = value; }
        }
        public string SubGroup
        {
            get { return this.m_sSubGroup; }
            set { this.m_sSubGroup = value; }
        }

        public string X
        {
            get { return this.m_sX; }
            set { this.m_sX = value; }
        }
        public double Y
        {
            get { return this.m_sY; }
            set { this.m_sY = value; }
        }
        public string Annotation
        {
            get { return this.m_sAnnotation; }
            set { this.m_sAnnotation = value; }
        }
    }


    /// <summary>
    /// It does not derive from System.Exception, so it cannot be thrown; it only carries the text
    /// of a failure.
    /// </summary>
    public class ChartDataException
    {
        private string m_sMessage;
        private string m_sStackTrace;

        public string Message
        {
            get { return this.m_sMessage; }
            set { this.m_sMessage = value; }
        }
        public string StackTrace
        {
            get { return this.m_sStackTrace; }
            set { this.m_sStackTrace = value; }
        }
        public ChartDataException() { }
        /// <summary>
        /// Message and StackTrace are copied once, when the object is built. A null e throws
        /// NullReferenceException on the first line, and an exception that was never thrown has a
        /// null StackTrace, which is copied as null.
        /// </summary>
        public ChartDataException(Exception e)
        {
            this.Message = e.Message;
            this.StackTrace = e.StackTrace;
        }
    }
}
