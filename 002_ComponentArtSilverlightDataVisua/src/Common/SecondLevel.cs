/*
 * Cuts time into one-second periods, and numbers each by its second of the minute, 0 to 59, from
 * the context's calendar.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class SecondLevel : TimeSpanLevel
    {
        #region Constructor

        public SecondLevel() : base(TimeUnit.Second, TimeSpan.FromSeconds(1)) { }

        #endregion

        #region TimeSpanLevel

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return context.Calendar.GetSecond(start);
        }

        #endregion
    }
}
