/*
 * Provides a template DataContext for a record's position. The zero-based page index and record
 * offset are copied from the grid when the object is built, and one-based numbers are derived from
 * them.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewPositionDataContext
    {
        public object DataItem { get; set; }
        public int RecordIndex { get; set; }
        /// <summary>
        /// One-based for display: RecordIndex 0 shows as 1.
        /// </summary>
        public int RecordNumber
        {
            get
            {
                return RecordIndex + 1;
            }
        }
        public int PageIndex { get; set; }
        public int PageNumber
        {
            get
            {
                return PageIndex + 1;
            }
        }
        public GridView Owner { get; set; }

        public GridViewPositionDataContext(GridView grid)
        {
            this.Owner = grid;
            this.PageIndex = grid.CurrentPageIndex;
            // These are snapshots; later changes to the grid's page or offset are not reflected.
            // DataItem is left for the caller to set.
            this.RecordIndex = grid.RecordOffset;
        }
    }
}
