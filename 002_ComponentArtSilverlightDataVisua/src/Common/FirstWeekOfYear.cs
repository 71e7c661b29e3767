/*
 * Rules for which week counts as a year's first week, numbered 0 to 3.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public enum FirstWeekOfYear
    {
        FirstDayOfYear = 0,
        FirstFourDays = 1,
        FirstFullWeek = 2,
        FirstDayOfWeekOfYear = 3,
    };
}
