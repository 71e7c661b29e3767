/*
 * Four legend item fill styles, each also reachable under a second name.
 */
using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
      public enum LegendItemFillType
      {
            None = 0,
            Full,
            Half,
            CenterLine,
            /// <summary>
            /// These aliases reuse the values 0 to 3, so for example StrokeAndFill and Full compare
            /// equal.
            /// </summary>
            StrokeAndFill = Full,
            FillOnly = Half,
            StrokeOnly = CenterLine,
            MarkerOnly = None,
      }
}
