/*
 * Pairs a member with the way a filter treats it: kept, left out or excluded.
 */
namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class MemberFilterItem
    {
        #region Properties

        public Member Member { get; set; }

        public MemberFilterType FilterType { get; set; }

        #endregion
    }
}
