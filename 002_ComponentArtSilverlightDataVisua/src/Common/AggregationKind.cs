/*
 * Aggregation choices: sum, average, count, min, max, first, last, or custom.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
      public enum AggregationKind
      {
          Sum = 0, Average, Count, Min, Max, First, Last, Custom
      }
}
