/*
 * Cuts time into one-microsecond periods of ten ticks each; the ordinal is the microsecond within
 * its millisecond, so 12345 ticks gives 1234 % 1000 = 234.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class MicrosecondLevel : TimeSpanLevel
    {
        #region Constructor

        public MicrosecondLevel() : base(TimeUnit.Microsecond, TimeSpan.FromTicks(TimeSpan.TicksPerMillisecond / 1000)) { }

        #endregion

        #region TimeSpanLevel

        protected override int GetOrdinal(TimeContext context, DateTime start)
        {
            return (int)(start.Ticks / (TimeSpan.TicksPerMillisecond / 1000) % 1000);
        }

        #endregion
    }
}
