/*
 * Cuts time into one-day periods that start at midnight, and numbers each by its day of the month
 * in the context's calendar.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DayLevel : TimeSpanLevel
    {
        #region Constructor

        public DayLevel() : base(TimeUnit.Day, TimeSpan.FromDays(1)) { }

        #endregion

        #region TimeSpanLevel

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetDayOfMonth(start);
        }

        #endregion
    }
}
