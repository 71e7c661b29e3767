using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Morphs its target's polygons up out of their base line.
    /// </summary>
    public class PolygonMorphingAnimator : StretchAnimator
    {
        #region Constructor

        public PolygonMorphingAnimator()
        {
            StretchKind = Kind.BottomUp;
        }

        #endregion
    }
}
