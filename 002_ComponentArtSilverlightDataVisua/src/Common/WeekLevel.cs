/*
 * Cuts time into seven-day weeks that start at midnight on the culture's first day of the week,
 * and numbers them by the culture's week-of-year rule.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class WeekLevel : TimeSpanLevel
    {
        #region Constructor

        public WeekLevel() : base(TimeUnit.Week, TimeSpan.FromDays(7)) { }

        #endregion

        #region TimeSpanLevel

        protected override DateTime GetPeriodStart(TimeContext context, DateTime date)
        {
            // Adding 7 keeps the difference non-negative: a Sunday with Monday as the first day
            // gives (0 - 1 + 7) % 7 = 6, so the week starts six days earlier.
            int daysIntoWeek = ((int)context.Calendar.GetDayOfWeek(date) - (int)context.Culture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            return date.Date.AddDays(-daysIntoWeek);
        }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetWeekOfYear(start, context.Culture.DateTimeFormat.CalendarWeekRule, context.Culture.DateTimeFormat.FirstDayOfWeek);
        }

        #endregion
    }
}
