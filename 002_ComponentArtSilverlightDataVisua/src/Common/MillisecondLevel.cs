/*
 * Cuts time into one-millisecond periods of 10,000 ticks each, and numbers each by its millisecond
 * within the second from the context's calendar, truncated to an int.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class MillisecondLevel : TimeSpanLevel
    {
        #region Constructor

        public MillisecondLevel() : base(TimeUnit.Millisecond, TimeSpan.FromTicks(TimeSpan.TicksPerMillisecond)) { }

        #endregion

        #region TimeSpanLevel

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return (int)context.Calendar.GetMilliseconds(start);
        }

        #endregion
    }
}
