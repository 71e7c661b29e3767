using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal partial class DataDimensionTimeHierarchy
    {
        /// <summary>
        /// The culture of the hierarchy's time context, which its dates are formatted in.
        /// </summary>
        internal CultureInfo CultureInfo
        {
            get
            {
                return XCoordinates.Count > 0 && XCoordinates[0].Hierarchy != null
                    ? XCoordinates[0].Hierarchy.TimeContext.Culture
                    : CultureInfo.CurrentCulture;
            }
        }
    }
}
