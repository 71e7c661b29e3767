/*
 * Declares a renderer that exposes a grid's background, headings and data as elements or bitmap
 * snapshots.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public interface IGridViewRenderer
    {
        BitmapSource GetBackgroundSnapshot();
        BitmapSource GetBackgroundSnapshot(double scale);
        FrameworkElement GetHeadingsElement();
        BitmapSource GetHeadingsSnapshot();
        BitmapSource GetHeadingsSnapshot(double scale);
        FrameworkElement GetDataElement();
        /// <summary>
        /// Gives the data rows as a list of writable bitmaps at the given scale.
        /// </summary>
        List<WriteableBitmap> GetRows(double scale);
        BitmapSource GetDataSnapshot();
        BitmapSource GetDataSnapshot(double scale);
    }
}
