/*
 * Plain data for one catalog; GetCatalogsAsync fills it from each listing row.
 */
namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class Catalog
    {
        #region Properties

        public string Name { get; set; }

        public string Description { get; set; }

        #endregion
    }
}
