/*
 * Whether week numbers restart each year or each month.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public enum WeekNumberInterval
    {
        Year = 0,
        Month = 1
    }
}
