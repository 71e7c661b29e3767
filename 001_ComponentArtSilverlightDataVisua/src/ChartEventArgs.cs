using System;
using System.Windows.Input;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The data point under the mouse, with the mouse event.
    /// </summary>
    public class SelectedDataPointEventArgs : EventArgs
    {
        public SelectedDataPointEventArgs(DataPoint dataPoint, MouseEventArgs mouseEventArgs)
        {
            DataPointContext = new DataPointContext(dataPoint);
            MouseEventArgs = mouseEventArgs;
        }

        public DataPointContext DataPointContext { get; private set; }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    /// <summary>
    /// The series under the mouse, with the mouse event.
    /// </summary>
    public class SelectedSeriesEventArgs : EventArgs
    {
        public SelectedSeriesEventArgs(SeriesBase series, MouseEventArgs mouseEventArgs)
        {
            Series = series;
            MouseEventArgs = mouseEventArgs;
        }

        public SeriesBase Series { get; private set; }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }
}
