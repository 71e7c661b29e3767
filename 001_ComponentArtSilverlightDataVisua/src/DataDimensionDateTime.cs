using System;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Date and time values. Logical values are days since the first day of the calendar; on an
    /// X axis each value spans the period of the dimension's level, the finest period in which
    /// the values differ.
    /// </summary>
    internal class DataDimensionDateTime : DataDimension
    {
        private DateTimeLevel level = DateTimeLevel.Year;

        internal override bool IsContinuous
        {
            get { return true; }
        }

        internal override DataDimensionKind Kind
        {
            get { return DataDimensionKind.DateTime; }
        }

        /// <summary>
        /// The finest period in which the registered values differ: Day for dates at midnight,
        /// Month for the firsts of months, and so on.
        /// </summary>
        internal DateTimeLevel Level
        {
            get { return level; }
        }

        internal override void InitializeValuesRegistration()
        {
            MinValue = null;
            MaxValue = null;
            level = DateTimeLevel.Year;
        }

        internal override void InitializeComputedMinMaxValues()
        {
        }

        internal override void RegisterValue(object value)
        {
            DateTime date = (DateTime)ConvertValue(value);
            MinValue = (MinValue == null || date < (DateTime)MinValue) ? date : MinValue;
            MaxValue = (MaxValue == null || date > (DateTime)MaxValue) ? date : MaxValue;
            DateTimeLevel dateLevel =
                date.Second != 0 || date.Millisecond != 0 ? DateTimeLevel.Second :
                date.Minute != 0 ? DateTimeLevel.Minute :
                date.Hour != 0 ? DateTimeLevel.Hour :
                date.Day != 1 ? DateTimeLevel.Day :
                date.Month != 1 ? DateTimeLevel.Month : DateTimeLevel.Year;
            if (dateLevel < level)
                level = dateLevel;
        }

        internal override object ConvertValue(object source)
        {
            return Convert.ToDateTime(source, CultureInfo.CurrentCulture);
        }

        internal override object Logical2Data(double logicalCoordinate)
        {
            return new DateTime((long)(logicalCoordinate * TimeSpan.TicksPerDay));
        }

        internal override double LogicalMin(object coordinate)
        {
            DateTime date = (DateTime)ConvertValue(coordinate);
            return IsXAxis ? LogicalMin(date, level) : Days(date);
        }

        internal override double LogicalMax(object coordinate)
        {
            DateTime date = (DateTime)ConvertValue(coordinate);
            return IsXAxis ? LogicalMax(date, level) : Days(date);
        }

        /// <summary>
        /// The logical start of the period of the given level that holds the date.
        /// </summary>
        internal double LogicalMin(DateTime date, DateTimeLevel dateLevel)
        {
            return Days(DateTimeCoordinates.LevelDateTime(date, dateLevel));
        }

        /// <summary>
        /// The logical end of the period of the given level that holds the date.
        /// </summary>
        internal double LogicalMax(DateTime date, DateTimeLevel dateLevel)
        {
            return Days(DateTimeCoordinates.NextDate(DateTimeCoordinates.LevelDateTime(date, dateLevel), dateLevel));
        }

        internal override string Format(object val, string formatString)
        {
            DateTime date = (DateTime)ConvertValue(val);
            return date.ToString(string.IsNullOrEmpty(formatString) ? FormatString(level, level) : formatString, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The format that shows a date from the coarser level down to the finer one.
        /// </summary>
        internal string FormatString(DateTimeLevel coarseLevel, DateTimeLevel fineLevel)
        {
            DateTimeLevel from = (DateTimeLevel)Math.Max((int)coarseLevel, (int)fineLevel);
            DateTimeLevel to = (DateTimeLevel)Math.Min((int)coarseLevel, (int)fineLevel);
            string date = from == DateTimeLevel.Year ? (to == DateTimeLevel.Year ? "yyyy" : to == DateTimeLevel.Month ? "MMM yyyy" : "d")
                : from == DateTimeLevel.Month ? (to == DateTimeLevel.Month ? "MMM" : "MMM d") : from == DateTimeLevel.Day ? "MMM d" : "";
            string time = to == DateTimeLevel.Hour ? "HH:00" : to == DateTimeLevel.Minute ? "HH:mm" : to == DateTimeLevel.Second ? "HH:mm:ss" : "";
            return (date + " " + time).Trim();
        }

        internal override object AdjustMinimumWithPaddingPercent(object minValue, object maxValue, double paddingPercent)
        {
            double min = Days((DateTime)minValue);
            return Logical2Data(min - (Days((DateTime)maxValue) - min) * paddingPercent * .01);
        }

        internal override object AdjustMaximumWithPaddingPercent(object minValue, object maxValue, double paddingPercent)
        {
            double max = Days((DateTime)maxValue);
            return Logical2Data(max + (max - Days((DateTime)minValue)) * paddingPercent * .01);
        }

        internal override double LogicalSpan(object span)
        {
            return span is TimeSpan ? ((TimeSpan)span).TotalDays : 0;
        }

        private static double Days(DateTime date)
        {
            return date.Ticks / (double)TimeSpan.TicksPerDay;
        }
    }
}
