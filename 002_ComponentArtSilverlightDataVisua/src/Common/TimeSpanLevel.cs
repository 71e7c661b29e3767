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
}
