/*
 * Which side of a legend item its symbol sits on; Left is the default.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
      public enum LegendItemSymbolPosition
      {
            Left = 0, Right = 1
      }

}
