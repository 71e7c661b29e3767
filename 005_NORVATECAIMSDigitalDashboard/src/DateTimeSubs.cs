/*
 * Turns dashboard period names into date ranges and formats each range as a text clause of the
 * form between 'start' and 'end'. DateTimeSubs supplies month, Sunday-to-Saturday week and
 * calendar-year bounds. CreateDateTimeFilter picks a range by period name, stretches it from
 * midnight to 23:59:59.999, and uses FiscalYear for quarter periods and the given fiscal year-end
 * for year periods. FiscalYear splits the twelve months ending at a year-end into four three-month
 * FiscalQuarter ranges and finds the one holding today. The static members handle a sentinel
 * "empty" date and compare dates field by field, down to the minute.
 */
using System;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class DateTimeSubs
    {
        #region Date Methods

        public DateTime FirstDayOfMonth(DateTime oDateTime)
        {
            return new DateTime(oDateTime.Year, oDateTime.Month, 1);
        }

        /// <summary>
        /// The day count comes from DateTime.DaysInMonth, so leap years are handled: February gives
        /// the 29th in a leap year and the 28th otherwise. Like FirstDayOfMonth, the time of day is
        /// dropped.
        /// </summary>
        public DateTime LastDayOfMonth(DateTime oDateTime)
        {
            return new DateTime(oDateTime.Year, oDateTime.Month, DateTime.DaysInMonth(oDateTime.Year, oDateTime.Month));
        }

        /// <summary>
        /// Steps back to the Sunday on or before the date, so weeks run Sunday to Saturday. Unlike
        /// the month and year helpers, the time of day is kept: a Wednesday at 14:00 gives the
        /// preceding Sunday at 14:00.
        /// </summary>
        public DateTime FirstDayOfWeek(DateTime oDateTime)
        {
            switch (oDateTime.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return oDateTime;
                case DayOfWeek.Monday:
                    return oDateTime.AddDays(-1);
                case DayOfWeek.Tuesday:
                    return oDateTime.AddDays(-2);
                case DayOfWeek.Wednesday:
                    return oDateTime.AddDays(-3);
                case DayOfWeek.Thursday:
                    return oDateTime.AddDays(-4);
                case DayOfWeek.Friday:
                    return oDateTime.AddDays(-5);
                case DayOfWeek.Saturday:
                    return oDateTime.AddDays(-6);
                default: // this cannot happen, we just really like to make the compiler happy
                    return oDateTime;
            }
        }

        /// <summary>
        /// Steps forward to the Saturday on or after the date and keeps the time of day, so paired
        /// with FirstDayOfWeek it spans exactly seven calendar days.
        /// </summary>
        public DateTime LastDayOfWeek(DateTime oDateTime)
        {
            switch (oDateTime.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return oDateTime.AddDays(6);
                case DayOfWeek.Monday:
                    return oDateTime.AddDays(5);
                case DayOfWeek.Tuesday:
                    return oDateTime.AddDays(4);
                case DayOfWeek.Wednesday:
                    return oDateTime.AddDays(3);
                case DayOfWeek.Thursday:
                    return oDateTime.AddDays(2);
                case DayOfWeek.Friday:
                    return oDateTime.AddDays(1);
                case DayOfWeek.Saturday:
                    return oDateTime;
                default: // this cannot happen, we just really like to make the compiler happy
                    return oDateTime;
            }
        }

        public DateTime FirstDayOfYear(DateTime oDateTime)
        {
            return new DateTime(oDateTime.Year, 1, 1);
        }

        /// <summary>
        /// This is the calendar year-end only; the fiscal year-end passed to CreateDateTimeFilter
        /// plays no part here, and the time of day is dropped.
        /// </summary>
        public DateTime LastDayOfYear(DateTime oDateTime)
        {
            return new DateTime(oDateTime.Year, 12, 31);
        }

        /// <summary>
        /// Period names are matched exactly and are case-sensitive. oFiscalEndOfYear is read only
        /// by the quarter and year periods. Every branch rebuilds its ends from year, month and
        /// day, so time-of-day parts left by the helpers are discarded.
        /// </summary>
        public string CreateDateTimeFilter(string sPeriod, DateTime oFiscalEndOfYear)
        {
            // These defaults are what any unmatched period name gets: both ends stay at today's
            // midnight, so the clause covers a single instant.
            DateTime dtmStart = DateTime.Today;
            DateTime dtmEnd = DateTime.Today;

            if (sPeriod == "All")
            {
                // "All" ignores today and uses fixed outer bounds, from the first instant of 1950
                // to the last millisecond of 2050.
                dtmStart = new DateTime(1950, 1, 1, 0, 0, 0, 0);
                dtmEnd = new DateTime(2050, 12, DateTime.DaysInMonth(2050, 12), 23, 59, 59, 999);
            }
            else if (sPeriod == "Today")
            {
                dtmStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Yesterday")
            {
                DateTime dtm = DateTime.Today.AddDays(-1);
                dtmStart = new DateTime(dtm.Year, dtm.Month, dtm.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtm.Year, dtm.Month, dtm.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Current Week")
            {
                // Prior Week and Next Week use the same steps on today shifted by seven days, so
                // each gets the whole Sunday-to-Saturday week before or after the current one.
                DateTime dtm1 = FirstDayOfWeek(DateTime.Today);
                DateTime dtm2 = LastDayOfWeek(DateTime.Today);
                dtmStart = new DateTime(dtm1.Year, dtm1.Month, dtm1.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtm2.Year, dtm2.Month, dtm2.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Prior Week")
            {
                DateTime dtm1 = FirstDayOfWeek(DateTime.Today.AddDays(-7));
                DateTime dtm2 = LastDayOfWeek(DateTime.Today.AddDays(-7));
                dtmStart = new DateTime(dtm1.Year, dtm1.Month, dtm1.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtm2.Year, dtm2.Month, dtm2.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Next Week")
            {
                DateTime dtm1 = FirstDayOfWeek(DateTime.Today.AddDays(7));
                DateTime dtm2 = LastDayOfWeek(DateTime.Today.AddDays(7));
                dtmStart = new DateTime(dtm1.Year, dtm1.Month, dtm1.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtm2.Year, dtm2.Month, dtm2.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Current Month")
            {
                dtmStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1, 0, 0, 0, 0);
                dtmEnd = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), 23, 59, 59, 999);
            }
            else if (sPeriod == "Prior Month")
            {
                // AddMonths clamps the day, so 31 March gives the end of February. Only the year
                // and month are used, so the clamp has no effect, and a January today correctly
                // gives December of the year before.
                DateTime dtm = DateTime.Today.AddMonths(-1);
                dtmStart = new DateTime(dtm.Year, dtm.Month, 1, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtm.Year, dtm.Month, DateTime.DaysInMonth(dtm.Year, dtm.Month), 23, 59, 59, 999);
            }
            else if (sPeriod == "Next Month")
            {
                DateTime dtm = DateTime.Today.AddMonths(1);
                dtmStart = new DateTime(dtm.Year, dtm.Month, 1, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtm.Year, dtm.Month, DateTime.DaysInMonth(dtm.Year, dtm.Month), 23, 59, 59, 999);
            }
            else if (sPeriod == "Current Quarter")
            {
                // A new FiscalYear is built from the given year-end on each call. The quarter
                // holding today is used, and the fourth quarter is used whenever today falls in
                // none of the first three.
                FiscalYear fy = new FiscalYear(oFiscalEndOfYear);
                FiscalQuarter fq = fy.GetCurrentQuarter();
                dtmStart = new DateTime(fq.Start.Year, fq.Start.Month, fq.Start.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(fq.End.Year, fq.End.Month, fq.End.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Prior Quarter")
            {
                FiscalYear fy = new FiscalYear(oFiscalEndOfYear);
                FiscalQuarter fq = fy.GetPreviousQuarter();
                dtmStart = new DateTime(fq.Start.Year, fq.Start.Month, fq.Start.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(fq.End.Year, fq.End.Month, fq.End.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Current Year")
            {
                // The year is the twelve months ending at the given year-end. For a year-end in
                // June, the start is the first of July eleven months earlier. The range follows
                // the passed date, not today.
                DateTime dtm = FirstDayOfMonth(oFiscalEndOfYear.AddMonths(-11));
                dtmStart = new DateTime(dtm.Year, dtm.Month, dtm.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(oFiscalEndOfYear.Year, oFiscalEndOfYear.Month, oFiscalEndOfYear.Day, 23, 59, 59, 999);
            }
            else if (sPeriod == "Prior Year")
            {
                // Same rule one year earlier. The end keeps the year-end's day, except that
                // AddYears moves a 29 February year-end to the 28th.
                DateTime dtm = FirstDayOfMonth(oFiscalEndOfYear.AddYears(-1).AddMonths(-11));
                DateTime dtmEnd2 = oFiscalEndOfYear.AddYears(-1);
                dtmStart = new DateTime(dtm.Year, dtm.Month, dtm.Day, 0, 0, 0, 0);
                dtmEnd = new DateTime(dtmEnd2.Year, dtmEnd2.Month, dtmEnd2.Day, 23, 59, 59, 999);
            }

            // The dates are written in the ISO 8601 form, whatever the client's culture, and keep
            // the 23:59:59.999 milliseconds.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "between '{0:yyyy-MM-ddTHH:mm:ss.fff}' and '{1:yyyy-MM-ddTHH:mm:ss.fff}'", dtmStart, dtmEnd);
        }

        /// <summary>
        /// Unmatched names fall to the default of 1. This includes All, Today, Yesterday and the
        /// week periods. The Previous, Qtr and Next Year spellings are accepted here as well.
        /// </summary>
        public int GetMonthsCovered(string sPeriod)
        {
            int iReturn = 1;
            switch (sPeriod)
            {
                case "Previous Month":
                case "Prior Month":
                case "Current Month":
                case "Next Month":
                    iReturn = 1;
                    break;
                case "Previous Qtr":
                case "Prior Qtr":
                case "Current Qtr":
                case "Next Qtr":
                case "Previous Quarter":
                case "Prior Quarter":
                case "Current Quarter":
                case "Next Quarter":
                    iReturn = 3;
                    break;
                case "Previous Year":
                case "Prior Year":
                case "Current Year":
                case "Next Year":
                    iReturn = 12;
                    break;
            }
            return iReturn;
        }
        #endregion

        #region Original Methods from DateTimeUtilities
        /// <summary>
        /// The sentinel is returned unchanged so that IsEmptyDate still recognises it after
        /// conversion.
        /// </summary>
        public static DateTime UTCToLocal(DateTime dt)
        {
            if (IsEmptyDate(dt)) return dt;
            return dt.ToLocalTime();
        }

        /// <summary>
        /// The comparison stops at the minute, so a value differing from the sentinel only in
        /// seconds or below still counts as empty.
        /// </summary>
        public static bool IsEmptyDate(DateTime dt)
        {
            if (CompareDateTimes(dt, GetEmptyDate()) == 0) return (true);
            return (false);
        }

        /// <summary>
        /// The sentinel is midnight on 1 January 2499, with seconds at zero.
        /// </summary>
        public static DateTime GetEmptyDate()
        {
            return CreateDateTime(2499, 1, 1, 0, 0);
        }

        public static int CompareDateTimes(DateTime d1, DateTime d2)
        {
            return CompareDateTimeFields(d1, d2, DateTimeFields.DateTime);
        }

        /// <summary>
        /// Seconds are always zero; out-of-range parts make the DateTime constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime CreateDateTime(Int32 year, Int32 month, Int32 day, Int32 hour, Int32 minute)
        {
            return new DateTime(year, month, day, hour, minute, 0);
        }

        /// <summary>
        /// Compares the fields from most to least significant and stops at the first difference,
        /// skipping any field the mask leaves out. The result is -1, 0 or 1. With Year and Month
        /// selected, a later year wins even if its month is earlier. An empty mask gives 0, and
        /// seconds and Kind are never compared.
        /// </summary>
        public static int CompareDateTimeFields(DateTime d1, DateTime d2, DateTimeFields fieldMask)
        {
            int iReturn = 0;

            if (iReturn == 0 && (fieldMask & DateTimeFields.Year) == DateTimeFields.Year) iReturn = (d1.Year > d2.Year) ? 1 : ((d1.Year < d2.Year) ? -1 : 0);
            if (iReturn == 0 && (fieldMask & DateTimeFields.Month) == DateTimeFields.Month) iReturn = (d1.Month > d2.Month) ? 1 : ((d1.Month < d2.Month) ? -1 : 0);
            if (iReturn == 0 && (fieldMask & DateTimeFields.Day) == DateTimeFields.Day) iReturn = (d1.Day > d2.Day) ? 1 : ((d1.Day < d2.Day) ? -1 : 0);
            if (iReturn == 0 && (fieldMask & DateTimeFields.Hour) == DateTimeFields.Hour) iReturn = (d1.Hour > d2.Hour) ? 1 : ((d1.Hour < d2.Hour) ? -1 : 0);
            if (iReturn == 0 && (fieldMask & DateTimeFields.Minute) == DateTimeFields.Minute) iReturn = (d1.Minute > d2.Minute) ? 1 : ((d1.Minute < d2.Minute) ? -1 : 0);
            
            return iReturn;
        }
        #endregion
    }

    public class FiscalYear
    {
        /// <summary>
        /// All four quarters are set in the constructor, so none stays null afterwards.
        /// </summary>
        private FiscalQuarter m_o1stQuarter = null;
        private FiscalQuarter m_o2ndQuarter = null;
        private FiscalQuarter m_o3rdQuarter = null;
        private FiscalQuarter m_o4thQuarter = null;

        /// <summary>
        /// Builds the quarters backwards from the year-end. Each earlier quarter ends on the last
        /// day of the month before the next one starts and begins two months before that. A June
        /// year-end gives Q4 April–June, Q3 January–March, Q2 October–December and Q1
        /// July–September. Q4 ends at the passed value itself, including any time of day.
        /// </summary>
        public FiscalYear(DateTime oEndOfFiscalYear)
        {
            DateTimeSubs oTimeSubs = new DateTimeSubs();
            m_o4thQuarter = new FiscalQuarter(oTimeSubs.FirstDayOfMonth(oEndOfFiscalYear.AddMonths(-2)), oEndOfFiscalYear);
            m_o3rdQuarter = new FiscalQuarter(oTimeSubs.FirstDayOfMonth(m_o4thQuarter.Start.AddDays(-1).AddMonths(-2)), oTimeSubs.LastDayOfMonth(m_o4thQuarter.Start.AddDays(-1)));
            m_o2ndQuarter = new FiscalQuarter(oTimeSubs.FirstDayOfMonth(m_o3rdQuarter.Start.AddDays(-1).AddMonths(-2)), oTimeSubs.LastDayOfMonth(m_o3rdQuarter.Start.AddDays(-1)));
            m_o1stQuarter = new FiscalQuarter(oTimeSubs.FirstDayOfMonth(m_o2ndQuarter.Start.AddDays(-1).AddMonths(-2)), oTimeSubs.LastDayOfMonth(m_o2ndQuarter.Start.AddDays(-1)));
        }

        /// <summary>
        /// Today is a midnight value and the first three quarters end at midnight of their last
        /// day, so today on an end date still matches that quarter.
        /// </summary>
        public FiscalQuarter GetCurrentQuarter()
        {
            if (DateTime.Today >= m_o1stQuarter.Start && DateTime.Today <= m_o1stQuarter.End)
            {
                return m_o1stQuarter;
            }
            else if (DateTime.Today >= m_o2ndQuarter.Start && DateTime.Today <= m_o2ndQuarter.End)
            {
                return m_o2ndQuarter;
            }
            else if (DateTime.Today >= m_o3rdQuarter.Start && DateTime.Today <= m_o3rdQuarter.End)
            {
                return m_o3rdQuarter;
            }
            else
            {
                return m_o4thQuarter;
            }
        }

        /// <summary>
        /// Steps back from the current quarter. When the current quarter is Q1, this gives the last
        /// quarter of the previous fiscal year.
        /// </summary>
        public FiscalQuarter GetPreviousQuarter()
        {
            FiscalQuarter oQuarter = GetCurrentQuarter();
            return oQuarter.GetPreviousQuarter();
        }
    }

    public class FiscalQuarter
    {
        private DateTime m_oQuarterStart = DateTime.Today;
        private DateTime m_oQuarterEnd = DateTime.Today;

        public FiscalQuarter(DateTime oStart, DateTime oEnd)
        {
            m_oQuarterStart = oStart;
            m_oQuarterEnd = oEnd;
        }

        /// <summary>
        /// The previous quarter starts three months earlier and ends the day before this one
        /// starts. Because FiscalYear starts quarters on the first of a month, the result covers
        /// exactly the three preceding calendar months.
        /// </summary>
        public FiscalQuarter GetPreviousQuarter()
        {
            return new FiscalQuarter(m_oQuarterStart.AddMonths(-3), m_oQuarterStart.AddDays(-1));
        }

        public DateTime Start
        {
            get { return m_oQuarterStart; }
        }

        public DateTime End
        {
            get { return m_oQuarterEnd; }
        }

    }


}
