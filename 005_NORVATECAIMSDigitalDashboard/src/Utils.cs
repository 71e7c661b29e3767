/*
 * Defines two small data types: Match records a span of rich text as start and end TextPointers
 * plus integer offsets, and ChartDataUpdatedEventArgs carries a ChartData object to event
 * handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard
{
  public class Match
  {
    public TextPointer Start = null;
    public TextPointer End = null;
    public int StartOffset = 0;
    public int EndOffset = 0;
  }

  public sealed class ChartDataUpdatedEventArgs : EventArgs
  {
    /// <summary>
    /// The ChartData created by the initializer is replaced by the constructor argument, which is
    /// stored as given.
    /// </summary>
    private ChartData m_oChartData = new ChartData();

    public ChartDataUpdatedEventArgs(ChartData oChartData)
    {
      m_oChartData = oChartData;
    }

    public ChartData ChartData
    {
      get
      {
        return m_oChartData;
      }
      // The public setter lets a handler replace the carried ChartData after construction.
      set
      {
        m_oChartData = value;
      }
    }
  }

}
