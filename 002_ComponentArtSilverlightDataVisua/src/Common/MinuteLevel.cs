/*
 * Cuts time into one-minute periods that start on the minute, and numbers each by its minute of
 * the hour, 0 to 59, from the context's calendar.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class MinuteLevel : TimeSpanLevel
    {
        #region Constructor

        public MinuteLevel() : base(TimeUnit.Minute, TimeSpan.FromMinutes(1)) { }

        #endregion

        #region TimeSpanLevel

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetMinute(start);
        }

        #endregion
    }
}
