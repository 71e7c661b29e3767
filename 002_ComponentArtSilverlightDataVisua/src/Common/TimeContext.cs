using System.Collections.Generic;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// The calendar, culture, fiscal offset and time levels that time periods are cut by.
    /// </summary>
    public class TimeContext
    {
        public TimeContext()
        {
            Culture = CultureInfo.CurrentCulture;
            Calendar = Culture.Calendar;
            FiscalOffset = new FiscalOffset();
            LevelMap = TimeLevel.DefaultLevelMap;
            Levels = TimeUnit.Year | TimeUnit.Quarter | TimeUnit.Month;
        }

        public CultureInfo Culture { get; set; }

        public Calendar Calendar { get; set; }

        public FiscalOffset FiscalOffset { get; set; }

        /// <summary>
        /// Gets or sets the time units that the hierarchy has levels for, combined as flags.
        /// </summary>
        public TimeUnit Levels { get; set; }

        /// <summary>
        /// Gets or sets the level that cuts the periods of each time unit.
        /// </summary>
        public Dictionary<TimeUnit, TimeLevel> LevelMap { get; set; }
    }
}
