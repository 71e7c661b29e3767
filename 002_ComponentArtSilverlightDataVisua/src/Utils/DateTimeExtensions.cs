/*
 * Extension methods that give the first instant or the last tick of the day, month or year that
 * holds a DateTime, or of the one before or after it. Each start is the date's midnight, or the
 * first of its month or year, moved by whole days, months or years, so the input's time of day is
 * dropped. Each end is the following start less one tick, so a start and its end bound a period
 * inclusively.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// The period anchors that date expressions name: a period starts at its first instant and
    /// ends at its last tick.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime StartOfDay(this DateTime date) { return date.Date; }
        /// <summary>
        /// Example: 15 March 10:30 gives 16 March 00:00 less one tick, which is 15 March
        /// 23:59:59.9999999.
        /// </summary>
        public static DateTime EndOfDay(this DateTime date) { return date.Date.AddDays(1).AddTicks(-1); }
        /// <summary>
        /// On the first representable day AddDays(-1) throws ArgumentOutOfRangeException, as the
        /// month and year methods below do at the ends of the DateTime range.
        /// </summary>
        public static DateTime StartOfPreviousDay(this DateTime date) { return date.Date.AddDays(-1); }
        public static DateTime EndOfPreviousDay(this DateTime date) { return date.Date.AddTicks(-1); }
        public static DateTime StartOfNextDay(this DateTime date) { return date.Date.AddDays(1); }
        public static DateTime EndOfNextDay(this DateTime date) { return date.Date.AddDays(2).AddTicks(-1); }

        public static DateTime StartOfMonth(this DateTime date) { return new DateTime(date.Year, date.Month, 1); }
        /// <summary>
        /// Going through the first of the month keeps AddMonths from clamping. From 31 January, the
        /// start is 1 January, one month on is 1 February, and less a tick is 31 January
        /// 23:59:59.9999999.
        /// </summary>
        public static DateTime EndOfMonth(this DateTime date) { return date.StartOfMonth().AddMonths(1).AddTicks(-1); }
        public static DateTime StartOfPreviousMonth(this DateTime date) { return date.StartOfMonth().AddMonths(-1); }
        public static DateTime EndOfPreviousMonth(this DateTime date) { return date.StartOfMonth().AddTicks(-1); }
        public static DateTime StartOfNextMonth(this DateTime date) { return date.StartOfMonth().AddMonths(1); }
        /// <summary>
        /// From any day of March this is 1 May less one tick, the last tick of April.
        /// </summary>
        public static DateTime EndOfNextMonth(this DateTime date) { return date.StartOfMonth().AddMonths(2).AddTicks(-1); }

        public static DateTime StartOfYear(this DateTime date) { return new DateTime(date.Year, 1, 1); }
        public static DateTime EndOfYear(this DateTime date) { return date.StartOfYear().AddYears(1).AddTicks(-1); }
        public static DateTime StartOfPreviousYear(this DateTime date) { return date.StartOfYear().AddYears(-1); }
        /// <summary>
        /// The year's first instant less a tick is the last tick of 31 December of the year before.
        /// </summary>
        public static DateTime EndOfPreviousYear(this DateTime date) { return date.StartOfYear().AddTicks(-1); }
        public static DateTime StartOfNextYear(this DateTime date) { return date.StartOfYear().AddYears(1); }
        public static DateTime EndOfNextYear(this DateTime date) { return date.StartOfYear().AddYears(2).AddTicks(-1); }
    }
}
