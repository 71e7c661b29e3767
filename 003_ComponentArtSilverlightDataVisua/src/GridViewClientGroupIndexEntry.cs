/*
 * Records one client group index entry: group position, header flag, skip count.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  internal struct GridViewClientGroupIndexEntry
  {
    public int GroupIndex;
    public bool IsHeader;
    public int Skip;
    public GridViewGroup StartGroup;
  }
}
