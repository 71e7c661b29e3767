/*
 * Builds the tick and label coordinates of a date-time axis by walking the axis range one calendar
 * period at a time. The period size runs from second to year and comes from DateLevel, or else
 * from the axis dimension. PopulateCoordinates must run first, because it stores the dimension and
 * the actual minimum and maximum in fields that the three fill helpers read. DisplayValues takes
 * precedence over a nonzero Step, which takes precedence over marking every period. Each helper
 * adds coordinates through Add and empties the whole collection as soon as two neighbours would
 * fall too close. Static helpers truncate a date to its period start, read its level number and
 * move it by whole or fractional periods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// DateTimeCoordinates handles the axis display marks, grid lines and tick marks,
    /// for date-time axes
    /// </summary>
    [CalibrationCollection(typeof(DateTimeCoordinates))]
    public class DateTimeCoordinates : Coordinates
    {
        /// <summary>
        /// Set by PopulateCoordinates on every call and read by the fill helpers, so those helpers
        /// depend on that call having run first.
        /// </summary>
        private DataDimensionDateTime dim;
        private DateTime minDate, maxDate;


        /// <summary>
        /// Override level; dateTimeLevelSet records that DateLevel was assigned, and nothing here
        /// clears it again, so once set the dimension level no longer applies.
        /// </summary>
        private DateTimeLevel dateTimeLevel;
        private bool dateTimeLevelSet = false;

        public DateTimeCoordinates()
        {
        }

        /// <summary>
        /// Identifies the DateTimeCoordinates.LabelAtMidPoint dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelAtMidPointProperty =
            DependencyProperty.Register(
                "LabelAtMidPoint",
                typeof(bool),
                typeof(DateTimeCoordinates),
                new PropertyMetadata(OnLabelAtMidPointChanged));

        /// <summary>
        /// Gets or sets whether the tick mark and label is drawn in center of
        /// this range or at the start
        /// </summary>
        [CalibrationsProperty]
        public bool LabelAtMidPoint
        {
            get { return (bool)GetValue(LabelAtMidPointProperty); }
            set { SetValue(LabelAtMidPointProperty, value); }
        }

        /// <summary>
        /// Copies the new value into the inherited MapToCentralValue, which
        /// LogicalLabelReferenceValue reads to choose between period start and period middle.
        /// </summary>
        private static void OnLabelAtMidPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DateTimeCoordinates thisCoordinates = (DateTimeCoordinates)o;
            thisCoordinates.MapToCentralValue = (bool)e.NewValue;
        }

        /// <summary>
        /// Gets or sets the level of resolution for this coordinates. Default is
        /// the level of the axis date-time dimension, but may be overridden here.
        /// </summary>
        [CalibrationsProperty]
        public DateTimeLevel DateLevel
        {
            get { return dateTimeLevel; }
            set
            {
                dateTimeLevel = value;
                dateTimeLevelSet = true;
            }
        }
        
        /// <summary>
        /// Gets or sets a comma separated list of values to be used as points to show up in this axis,
        /// e.g. "0,10,20" represents points at coordinates 0, 10, 20.
        /// </summary>
        [CalibrationsProperty]
        public string DisplayValues { get; set; }
        
        /// <summary>
        /// Gets or sets a single int value 'a', where the ticks of this coordinate
        /// are displayed at date levels correcponding to 'a', 'a+step', 'a+2*step', ...
        /// </summary>
        [CalibrationsProperty]
        public int From { get; set; }

        /// <summary>
        /// Gets or sets a single int value 'step', where the ticks of this coordinate
        /// are displayed at date levels correcponding to 'from', 'from+step', 'from+2*step', ...
        /// </summary>
        [CalibrationsProperty]
        public int Step { get; set; }

        /// <summary>
        /// Resolution used by every fill and shift in this class: the DateLevel override if it was
        /// assigned, otherwise the Level of the axis dimension, which is cast with as and so must
        /// be a DataDimensionDateTime when no override exists.
        /// </summary>
        internal DateTimeLevel ActualDateLevel
        {
            get
            {
                return (dateTimeLevelSet) ? dateTimeLevel : (Dimension as DataDimensionDateTime).Level;
            }
        }

        /// <summary>
        /// Logical position at which a label is drawn. When MapToCentralValue has no value the
        /// choice defaults by level: Day and coarser levels centre the label, finer levels put it
        /// on the value itself. Centring averages the logical start and end of the period
        /// containing the value, so at Month level a label sits halfway across its month rather
        /// than on its first day.
        /// </summary>
        internal override double LogicalLabelReferenceValue(Coordinate coordinate)
        {
            bool midPoint = (MapToCentralValue != null) ? (bool)MapToCentralValue : (this.ActualDateLevel >= DateTimeLevel.Day);
            DataDimensionDateTime dimensionDateTime = (Axis.AxisMapping.Dimension as DataDimensionDateTime);
            if (!midPoint)
                return Axis.AxisMapping.Data2Logical(coordinate.Value);
            else
                return (dimensionDateTime.LogicalMin((DateTime)coordinate.Value, ActualDateLevel) + dimensionDateTime.LogicalMax((DateTime)coordinate.Value, ActualDateLevel)) * 0.5;
        }

        internal override void PopulateCoordinates(System.Collections.IList collection, double minLogicalDistance, int levelIndex)
        {
            // Any exception from the fill helpers, such as a FormatException from a non-numeric
            // DisplayValues entry, is caught here and not rethrown, so the collection keeps
            // whatever was added before the failure.
            try
            {
                // Emptied on every call, so the result reflects only this run; without a date-time
                // dimension it stays empty.
                collection.Clear();
                dim = this.Dimension as DataDimensionDateTime;
                if (dim == null)
                    return;
                minDate = (DateTime)ActualMinValue;
                maxDate = (DateTime)ActualMaxValue;
                if (DisplayValues != null)
                {
                    PopulateUsingDisplayValues(FormattingString, collection, minLogicalDistance);
                }
                else if (Step != 0)
                {
                    PopulateUsingStepValues(FormattingString, collection, minLogicalDistance);
                }
                else
                {
                    PopulateUsingAllPoints(FormattingString, collection, minLogicalDistance);
                }
            }
            catch (Exception e)
            {
                Exception ex = e.InnerException;
            }
        }

        /// <summary>
        /// Appends the coordinate unless it lies closer than minLogicalDistance, in logical units,
        /// to the last coordinate already in the collection, and reports whether it was added.
        /// Every caller responds to false by clearing the collection and returning, so a level that
        /// is too dense gives an empty result rather than a thinned one.
        /// </summary>
        private bool Add(System.Collections.IList collection, Coordinate coordinate, double minLogicalDistance)
        {
            if (collection.Count > 0)
            {
                Coordinate lastcoord = collection[collection.Count - 1] as Coordinate;
                double logicalLastValue = coordinate.Dimension.Logical(lastcoord.Value);
                double logicalValue = coordinate.Dimension.Logical(coordinate.Value);
                if (Math.Abs(logicalValue - logicalLastValue) < minLogicalDistance)
                    return false;
            }
            collection.Add(coordinate);
            return true;
        }

        /// <summary>
        /// Marks the start of every period from the one containing minDate while below maxDate. It
        /// then appends one more period start, at or past maxDate, without a spacing check, so the
        /// ticks enclose the range. At Hour level a range from 09:40 to 12:10 gives 09:00, 10:00,
        /// 11:00, 12:00 and 13:00. If the truncated start is already at or past maxDate, only that
        /// single coordinate is added.
        /// </summary>
        private void PopulateUsingAllPoints(string formattingString, System.Collections.IList collection, double minLogicalDistance)
        {
            DateTime dt = LevelDateTime(minDate, ActualDateLevel);
            while (dt < maxDate)
            {
                if (Add(collection, new Coordinate(dt, dim, formattingString) { Level = ActualDateLevel }, minLogicalDistance))
                    dt = NextDate(dt, ActualDateLevel);
                else
                {
                    collection.Clear();
                    return;
                }
            }
            collection.Add(new Coordinate(dt, dim, formattingString) { Level = ActualDateLevel });
        }

        /// <summary>
        /// Checks every period from the one containing minDate through maxDate and keeps those
        /// whose level number differs from From by a multiple of Step. At Month level, From 1 and
        /// Step 3 keep months 1, 4, 7 and 10. The sign of Step is ignored, and the zero-remainder
        /// test also holds below From because C# gives a zero remainder for exact negative
        /// multiples.
        /// </summary>
        private void PopulateUsingStepValues(string formattingString, System.Collections.IList collection, double minLogicalDistance)
        {
            // With no format given, the dimension supplies one for the active level.
            if (String.IsNullOrEmpty(formattingString))
                formattingString = dim.FormatString(ActualDateLevel, ActualDateLevel);

            int absStep = Math.Abs(Step);
            DateTimeLevel dimLevel = dim.Level;

            for (DateTime dt = LevelDateTime(minDate, this.ActualDateLevel); dt <= maxDate; dt = NextDate(dt, this.ActualDateLevel))
            {
                int currentLevelValue = LevelValue(dt, this.ActualDateLevel);
                if (((currentLevelValue - this.From) % absStep) == 0)
                {
                    // Each kept coordinate carries the logical span of its whole period and is
                    // positioned at the middle of that span.
                    Coordinate coordinate = new Coordinate(dt, dim, formattingString) { Level = ActualDateLevel };
                    coordinate.LogicalMinValue = dim.LogicalMin(dt, ActualDateLevel);
                    coordinate.LogicalMaxValue = dim.LogicalMax(dt, ActualDateLevel);
                    coordinate.LogicalValue = (coordinate.LogicalMinValue + coordinate.LogicalMaxValue) * 0.5;
                    if (!Add(collection, coordinate, minLogicalDistance))
                    {
                        collection.Clear();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a coordinate for each period whose level number appears in DisplayValues, starting
        /// from the nearest matching period at or before minDate and continuing through maxDate. At
        /// Day level, with DisplayValues "1,15" and a minimum on the 20th, the first tick falls on
        /// the 15th, before the axis minimum, and the next on the 1st of the following month.
        /// </summary>
        private void PopulateUsingDisplayValues(string formattingString, System.Collections.IList collection, double minLogicalDistance)
        {
            int[] displayValues = GetIntList(DisplayValues);
            DateTime d = GetInitialFromList(minDate, displayValues);
            do
            {
                int currentLevelValue = LevelValue(d, this.ActualDateLevel);
                for (int i = 0; i < displayValues.Length; i++)
                    if (currentLevelValue == displayValues[i])
                    {
                        // Breaking after a successful add keeps a period from being added twice
                        // when a value is listed more than once.
                        if (Add(collection, new Coordinate(d, dim, formattingString) { Level = ActualDateLevel }, minLogicalDistance))
                            break;
                        else
                        {
                            collection.Clear();
                            return;
                        }
                    }
                d = NextDate(d, this.ActualDateLevel);
            } while (d <= maxDate);
        }

        /// <summary>
        /// Steps back one period at a time from dt until its level number is in values, trying at
        /// most 1000 times. A date that already matches is returned unchanged, untruncated. After
        /// any step back the date is a period start, because each shift truncates first. With no
        /// match, the date 1000 periods earlier is returned.
        /// </summary>
        private DateTime GetInitialFromList(DateTime dt, int[] values)
        {
            int safetyCounter = 0;
            bool found = false;
            while (safetyCounter++ < 1000)
            {
                int currentLevelValue = LevelValue(dt, this.ActualDateLevel);
                for (int i = 0; i < values.Length; i++)
                    if (currentLevelValue == values[i])
                    {
                        found = true;
                        break;
                    }
                if (found)
                    break;
                dt = ShiftDateForMultipleOfStep(dt, -1.0, ActualDateLevel);
            }
            return dt;
        }

        /// <summary>
        /// Returns null when DisplayValues is null or empty, otherwise the parsed list.
        /// </summary>
        internal int[] IntDisplayValues()
        {
            if (String.IsNullOrEmpty(DisplayValues))
                return null;
            else
                return GetIntList(DisplayValues);
        }

        /// <summary>
        /// Splits on commas and converts each piece with Convert.ToInt32, which accepts surrounding
        /// white space but throws FormatException on an empty or non-numeric piece, so "0, 10"
        /// parses while "0,,10" fails.
        /// </summary>
        internal int[] GetIntList(string s)
        {
            String[] intListStr = s.Split(',');
            int[] ret = new int[intListStr.Length];
            for (int i = 0; i < intListStr.Length; i++)
                ret[i] = Convert.ToInt32(intListStr[i]);
            return ret;
        }

        /// <summary>
        /// Number of dt at the given level: second or minute 0-59, hour 0-23, day of month 1-31,
        /// month 1-12, or the full year. Any other level gives 0.
        /// </summary>
        internal static int LevelValue(DateTime dt, DateTimeLevel level)
        {
            switch (level)
            {
                case DateTimeLevel.Second:
                    return dt.Second;
                case DateTimeLevel.Minute:
                    return dt.Minute;
                case DateTimeLevel.Hour:
                    return dt.Hour;
                case DateTimeLevel.Day:
                    return dt.Day;
                case DateTimeLevel.Month:
                    return dt.Month;
                case DateTimeLevel.Year:
                    return dt.Year;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Truncates dt to the start of its period, relying on levels ordered from Second up to
        /// Year. Components finer than the level become 0, or 1 for day and month. At Hour level
        /// 14:37:52 becomes 14:00:00 on the same day; at Year level any date becomes January 1 of
        /// its year. Milliseconds are always dropped.
        /// </summary>
        internal static DateTime LevelDateTime(DateTime dt, DateTimeLevel level)
        {
            int sec = (level <= DateTimeLevel.Second) ? dt.Second : 0;
            int min = (level <= DateTimeLevel.Minute) ? dt.Minute : 0;
            int hour = (level <= DateTimeLevel.Hour) ? dt.Hour : 0;
            int day = (level <= DateTimeLevel.Day) ? dt.Day : 1;
            int month = (level <= DateTimeLevel.Month) ? dt.Month : 1;
            int year = dt.Year;
            return new DateTime(year, month, day, hour, min, sec);
        }

        /// <summary>
        /// Truncates dt to its period start and moves it by shift periods; Second through Day add
        /// the shift directly. Month and Year allow fractions: they find the whole periods on
        /// either side and add that fraction of the days between them. From January 1 of a non-leap
        /// year, 1.5 months falls between February 1 and March 1, 28 days apart, giving February
        /// 15. Any other level returns dt unchanged and untruncated.
        /// </summary>
        internal static DateTime ShiftDateForMultipleOfStep(DateTime dt, double shift, DateTimeLevel level)
        {
            DateTime dtLevel = LevelDateTime(dt, level);
            switch (level)
            {
                case DateTimeLevel.Second:
                    return dtLevel.AddSeconds(shift);
                case DateTimeLevel.Minute:
                    return dtLevel.AddMinutes(shift);
                case DateTimeLevel.Hour:
                    return dtLevel.AddHours(shift);
                case DateTimeLevel.Day:
                    return dtLevel.AddDays(shift);
                case DateTimeLevel.Month:
                    {
                        int shiftLow = (int)Math.Floor(shift);
                        int shiftHigh = shiftLow + 1;
                        double ratio = shift - (double)shiftLow;
                        DateTime dtLow = dtLevel.AddMonths((int)shiftLow);
                        DateTime dtHigh = dtLevel.AddMonths((int)shiftHigh);
                        double days = (dtHigh - dtLow).TotalDays * ratio;
                        return dtLow.AddDays(days);
                    }
                case DateTimeLevel.Year:
                    {
                        int shiftLow = (int)Math.Floor(shift);
                        int shiftHigh = shiftLow + 1;
                        double ratio = shift - (double)shiftLow;
                        DateTime dtLow = dtLevel.AddYears((int)shiftLow);
                        DateTime dtHigh = dtLevel.AddYears((int)shiftHigh);
                        double days = (dtHigh - dtLow).TotalDays * ratio;
                        return dtLow.AddDays(days);
                    }
                default:
                    return dt;
            }
        }

        /// <summary>
        /// Start of the period after the one containing dt; every fill loop advances with it.
        /// </summary>
        internal static DateTime NextDate(DateTime dt, DateTimeLevel level)
        {
            return ShiftDateForMultipleOfStep(dt, 1, level);
        }
    }
}
