/*
 * Cuts time into one-hour periods that start on the hour, and numbers each by its hour of the day,
 * 0 to 23, from the context's calendar.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class HourLevel : TimeSpanLevel
    {
        #region Constructor

        public HourLevel() : base(TimeUnit.Hour, TimeSpan.FromHours(1)) { }

        #endregion

        #region TimeSpanLevel

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetHour(start);
        }

        #endregion
    }
}
