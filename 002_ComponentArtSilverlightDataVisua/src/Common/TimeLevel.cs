/*
 * Base for the calendar levels that split a time span into TimeNodes. DefaultLevelMap pairs each
 * TimeUnit with its level. The protected helpers find the first day of a date's year by stepping
 * back through the context calendar, so the year levels work with any Calendar.
 */
using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public abstract class TimeLevel
    {

        /// <summary>
        /// Builds a new map of eleven levels on each access, so a caller can change its copy
        /// without affecting others.
        /// </summary>
        public static Dictionary<TimeUnit, TimeLevel> DefaultLevelMap
        {
            get {
                Dictionary<TimeUnit, TimeLevel> map = new Dictionary<TimeUnit, TimeLevel>();
                map.Add(TimeUnit.Decade, new DecadeLevel());
                map.Add(TimeUnit.Year, new YearLevel());
                map.Add(TimeUnit.Quarter, new QuarterLevel());
                map.Add(TimeUnit.Month, new MonthLevel());
                map.Add(TimeUnit.Week, new WeekLevel());
                map.Add(TimeUnit.Day, new DayLevel());
                map.Add(TimeUnit.Hour, new HourLevel());
                map.Add(TimeUnit.Minute, new MinuteLevel());
                map.Add(TimeUnit.Second, new SecondLevel());
                map.Add(TimeUnit.Millisecond, new MillisecondLevel());
                map.Add(TimeUnit.Microsecond, new MicrosecondLevel());

                return map;

            }
        }

        /// <summary>
        /// Returns the nodes that overlap the span from start to end for this level's unit.
        /// </summary>
        public abstract TimeNode[] GetNodes(TimeContext context, DateTime start, DateTime end);

        /// <summary>
        /// Steps back one month at a time while the calendar year stays the same, keeping the last
        /// date still in that year. March 15 goes to February 15, then January 15, and stops when
        /// December 15 of the year before is reached, returning January 15.
        /// </summary>
        protected DateTime FirstMonthOfYear(System.Globalization.Calendar calendar, DateTime date)
        {
            // Within one month of the calendar's earliest date, the result becomes
            // MinSupportedDateTime, so AddMonths is never asked to go below it.
            System.DateTime borderline = calendar.AddMonths(calendar.MinSupportedDateTime, 1);
            for (DateTime testDate = date; (calendar.GetYear(date) == calendar.GetYear(testDate)); testDate = calendar.AddMonths(date, -1))
            {
                date = testDate;
                if (testDate < borderline)
                {
                    date = calendar.MinSupportedDateTime;
                    break;
                }
            }
            return date;
        }

        /// <summary>
        /// Steps back one day at a time while the calendar month stays the same, so January 15
        /// gives January 1. The one-day borderline guards the earliest supported date in the same
        /// way.
        /// </summary>
        protected DateTime FirstDayOfMonth(System.Globalization.Calendar calendar, DateTime date)
        {
            DateTime borderline = calendar.AddDays(calendar.MinSupportedDateTime, 1);
            for (DateTime testDate = date; (calendar.GetMonth(date) == calendar.GetMonth(testDate)); testDate = calendar.AddDays(date, -1))
            {
                date = testDate;
                if (testDate < borderline)
                {
                    date = calendar.MinSupportedDateTime;
                    break;
                }
            }
            return date;
        }

        /// <summary>
        /// The month step runs first, so the day step only has to cover one month.
        /// </summary>
        protected DateTime FirstDayOfYear(System.Globalization.Calendar calendar, DateTime date)
        {
            date = FirstMonthOfYear(calendar, date);
            return FirstDayOfMonth(calendar, date);
        }
    }
}
