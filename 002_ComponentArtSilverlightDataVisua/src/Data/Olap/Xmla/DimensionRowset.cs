/*
 * Named Rowset subtype; every column lookup comes from the base Rowset.
 */
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    public class DimensionRowset : Rowset { public DimensionRowset(XElement row) : base(row) { } }
}
