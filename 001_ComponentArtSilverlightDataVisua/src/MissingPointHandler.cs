using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Fills and fixes a series' missing points; a chart's user sets one on a series.
    /// </summary>
    public abstract class MissingPointHandler : DependencyObject
    {
        #region Data points

        protected DataPointCollection DataPoints { get; private set; }

        public void SetData(DataPointCollection dataPoints)
        {
            DataPoints = dataPoints;
        }

        #endregion

        #region Abstract members

        /// <summary>
        /// Gives each missing point its value, or leaves it Missing to drop it.
        /// </summary>
        public abstract void ComputeMissingPoints();

        #endregion
    }
}
