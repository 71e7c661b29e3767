using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The popup of an axis' labels: it shows the range of X values a label stands for.
    /// </summary>
    public class XRangePopup
    {
        #region Properties

        public DataTemplate ValueTemplate { get; set; }

        internal AxisLabels Labels { get; private set; }

        #endregion

        #region Internal methods

        internal void Initialize(AxisLabels labels)
        {
            Labels = labels;
        }

        #endregion
    }
}
