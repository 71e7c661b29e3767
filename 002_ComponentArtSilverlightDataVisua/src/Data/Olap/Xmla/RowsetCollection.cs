/*
 * A list of IRowset items that adds nothing to List.
 */
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    public class RowsetCollection : List<IRowset>
    {
    }
}
