/*
 * Checks how time levels cut a date range into period nodes: quarters under a fiscal offset,
 * months that climb through their quarter to their year, and weeks that start on the culture's
 * first day. Every test uses the invariant culture and its calendar, so the results do not depend
 * on the machine's settings.
 */
using System;
using System.Globalization;
using ComponentArt.Silverlight.DataVisualization.Common;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class TimeHierarchyTests
    {
        static TimeContext InvariantContext()
        {
            TimeContext context = new TimeContext() { Culture = CultureInfo.InvariantCulture };
            context.Calendar = context.Culture.Calendar;
            return context;
        }

        [Fact]
        public void FiscalQuartersAreCountedInTheYearTheyEndIn()
        {
            TimeContext context = InvariantContext();
            // With a six-month offset, fiscal quarter 1 runs July to September. So 15 August 2023
            // to 10 February 2024 touches the quarters starting in July, October and January,
            // numbered 1 to 3 in fiscal year 2024.
            context.FiscalOffset = new FiscalOffset() { Months = -6 };

            TimeNode[] quarters = new QuarterLevel().GetNodes(context, new DateTime(2023, 8, 15), new DateTime(2024, 2, 10));

            Assert.Equal(3, quarters.Length);
            Assert.Equal(new DateTime(2023, 7, 1), quarters[0].Start);
            // End is the first day of the following quarter, not the last day of this one.
            Assert.Equal(new DateTime(2023, 10, 1), quarters[0].End);
            Assert.Equal(new[] { 1, 2, 3 }, Array.ConvertAll(quarters, q => q.Ordinal));
            Assert.All(quarters, q => Assert.Equal(2024, q.YearOrdinal));
        }

        [Fact]
        public void DatesOfOnePeriodGroupUnderOneNodeAndClimbToTheirYear()
        {
            TimeContext context = InvariantContext();
            MonthLevel months = new MonthLevel();

            TimeNode early = months.GetNodes(context, new DateTime(2024, 2, 3), new DateTime(2024, 2, 3))[0];
            TimeNode late = months.GetNodes(context, new DateTime(2024, 2, 27, 18, 0, 0), new DateTime(2024, 2, 27, 18, 0, 0))[0];
            TimeNode quarter = late.GetParentNode();

            // Any time within February 2024 gives a node equal to the one for 3 February.
            Assert.True(object.Equals(early, late));
            Assert.Equal(2, late.Ordinal);
            Assert.Equal(TimeUnit.Quarter, quarter.TimeUnit);
            // The month's parent is Q1, which ends on 1 April, and its parent is the year starting
            // 1 January, which has no parent.
            Assert.Equal(new DateTime(2024, 4, 1), quarter.End);
            Assert.Equal(new DateTime(2024, 1, 1), quarter.GetParentNode().Start);
            Assert.Null(quarter.GetParentNode().GetParentNode());
        }

        [Fact]
        public void DaysOfAWeekRunFromTheCulturesFirstDay()
        {
            // Invariant weeks start on Sunday. Wednesday 16 December 2026 falls in the week from
            // Sunday the 13th and Monday the 21st in the week ending Sunday the 27th, so the range
            // gives two nodes.
            TimeNode[] weeks = new WeekLevel().GetNodes(InvariantContext(), new DateTime(2026, 12, 16), new DateTime(2026, 12, 21));

            Assert.Equal(2, weeks.Length);
            Assert.Equal(new DateTime(2026, 12, 13), weeks[0].Start);
            Assert.Equal(new DateTime(2026, 12, 27), weeks[1].End);
        }
    }
}
