/*
 * Ordered list of funnel segments with no added behaviour.
 */
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class FunnelSegments : Collection<FunnelSegment>
    {
        public FunnelSegments()
        {
        }
    }
}
