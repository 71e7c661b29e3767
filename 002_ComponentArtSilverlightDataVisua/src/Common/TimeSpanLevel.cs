using System;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// A time level whose periods all have the same length: weeks, days and the units of a day.
    /// </summary>
    public abstract class TimeSpanLevel : TimeLevel
    {
        private readonly TimeUnit timeUnit;
        private readonly TimeSpan length;

        protected TimeSpanLevel(TimeUnit timeUnit, TimeSpan length)
        {
            this.timeUnit = timeUnit;
            this.length = length;
        }

        /// <summary>
        /// Returns the start of the period that holds the date.
        /// </summary>
        protected virtual DateTime GetPeriodStart(TimeContext context, DateTime date)
        {
            return new DateTime(date.Ticks - date.Ticks % length.Ticks, date.Kind);
        }

        protected abstract int GetOrdinal(TimeContext context, DateTime start);

        public override TimeNode[] GetNodes(TimeContext context, DateTime start, DateTime end)
        {
            List<TimeNode> nodes = new List<TimeNode>();
            DateTime refDate = GetPeriodStart(context, start);
            // The period holding start is always given, so a zero-length range gets one node.
            do
            {
                DateTime limit = refDate.Add(length);
                nodes.Add(new TimeNode(context, timeUnit, refDate, limit) { Ordinal = GetOrdinal(context, refDate), YearOrdinal = context.Calendar.GetYear(refDate) });
                refDate = limit;
            } while (refDate < end);

            return nodes.ToArray();
        }
    }

    public class WeekLevel : TimeSpanLevel
    {
        public WeekLevel() : base(TimeUnit.Week, TimeSpan.FromDays(7)) { }

        protected override DateTime GetPeriodStart(TimeContext context, DateTime date)
        {
            int daysIntoWeek = ((int)context.Calendar.GetDayOfWeek(date) - (int)context.Culture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            return date.Date.AddDays(-daysIntoWeek);
        }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetWeekOfYear(start, context.Culture.DateTimeFormat.CalendarWeekRule, context.Culture.DateTimeFormat.FirstDayOfWeek);
        }
    }

    public class DayLevel : TimeSpanLevel
    {
        public DayLevel() : base(TimeUnit.Day, TimeSpan.FromDays(1)) { }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetDayOfMonth(start);
        }
    }

    public class HourLevel : TimeSpanLevel
    {
        public HourLevel() : base(TimeUnit.Hour, TimeSpan.FromHours(1)) { }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetHour(start);
        }
    }

    public class MinuteLevel : TimeSpanLevel
    {
        public MinuteLevel() : base(TimeUnit.Minute, TimeSpan.FromMinutes(1)) { }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetMinute(start);
        }
    }

    public class SecondLevel : TimeSpanLevel
    {
        public SecondLevel() : base(TimeUnit.Second, TimeSpan.FromSeconds(1)) { }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetSecond(start);
        }
    }

    public class MillisecondLevel : TimeSpanLevel
    {
        public MillisecondLevel() : base(TimeUnit.Millisecond, TimeSpan.FromTicks(TimeSpan.TicksPerMillisecond)) { }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return (int)context.Calendar.GetMilliseconds(start);
        }
    }

    public class MicrosecondLevel : TimeSpanLevel
    {
        public MicrosecondLevel() : base(TimeUnit.Microsecond, TimeSpan.FromTicks(TimeSpan.TicksPerMillisecond / 1000)) { }

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return (int)(start.Ticks / (TimeSpan.TicksPerMillisecond / 1000) % 1000);
        }
    }
}
