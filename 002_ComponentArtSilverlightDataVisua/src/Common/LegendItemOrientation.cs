/*
 * Whether a legend item is laid out horizontally (the default, 0) or vertically.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
      public enum LegendItemOrientation
      {
            Horizontal = 0,
            Vertical
      }
}
