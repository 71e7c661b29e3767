/*
 * Checks the dashboard's date helpers. Fiscal quarters are counted back from a fiscal year's end.
 * Weeks run Sunday to Saturday and keep the time of day. Month ends follow leap years. A named
 * period turns into the text of a range filter that does not depend on the thread's culture.
 */
using System;
using NORVATEC.AIMS.DigitalDashboard;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class DateTimeSubsTests
    {
        [Fact]
        public void FiscalYearCutsItsQuartersBackFromTheYearEnd()
        {
            FiscalQuarter fourth = new FiscalYear(new DateTime(2024, 6, 30)).GetCurrentQuarter();
            // The quarter before the fourth is the three calendar months just before April.
            FiscalQuarter third = fourth.GetPreviousQuarter();

            // Today lies outside the fiscal year ending 30 June 2024, so the fourth quarter is current.
            Assert.Equal(new DateTime(2024, 4, 1), fourth.Start);
            Assert.Equal(new DateTime(2024, 6, 30), fourth.End);
            Assert.Equal(new DateTime(2024, 1, 1), third.Start);
            Assert.Equal(new DateTime(2024, 3, 31), third.End);
        }

        [Fact]
        public void WeeksRunSundayToSaturday()
        {
            DateTimeSubs subs = new DateTimeSubs();
            DateTime wednesday = new DateTime(2026, 12, 16, 10, 30, 0);

            // 16 December 2026 is a Wednesday, so the week starts three days earlier on Sunday the
            // 13th and ends Saturday the 19th, with 10:30 carried over unchanged.
            Assert.Equal(new DateTime(2026, 12, 13, 10, 30, 0), subs.FirstDayOfWeek(wednesday));
            Assert.Equal(new DateTime(2026, 12, 19, 10, 30, 0), subs.LastDayOfWeek(wednesday));
            // 2024 is a leap year, so February ends on the 29th.
            Assert.Equal(new DateTime(2024, 2, 29), subs.LastDayOfMonth(new DateTime(2024, 2, 10)));
        }

        [Fact]
        public void PeriodFilterSpansTheFiscalYear()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // en-GB is set only around the call and restored in finally, so later tests on this
            // thread keep the culture they started with.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            string filter;
            try
            {
                // A year ending 30 June 2024 makes Prior Year the fiscal year before it, July 2022
                // through June 2023.
                filter = new DateTimeSubs().CreateDateTimeFilter("Prior Year", new DateTime(2024, 6, 30));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            // A day-first culture changes nothing, and the last millisecond of the end day counts.
            Assert.Equal("between '2022-07-01T00:00:00.000' and '2023-06-30T23:59:59.999'", filter);
            Assert.Equal(3, new DateTimeSubs().GetMonthsCovered("Prior Qtr"));
        }
    }
}
