using System;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Shifts calendar periods to fiscal ones by a number of months: -6 starts the fiscal year
    /// 2024 on 1 July 2023.
    /// </summary>
    public class FiscalOffset
    {
        public int Months { get; set; }

        public DateTime Apply(DateTime date, Calendar calendar)
        {
            return Months == 0 ? date : calendar.AddMonths(date, Months);
        }

        public DateTime Revert(DateTime date, Calendar calendar)
        {
            return Months == 0 ? date : calendar.AddMonths(date, -Months);
        }
    }
}
