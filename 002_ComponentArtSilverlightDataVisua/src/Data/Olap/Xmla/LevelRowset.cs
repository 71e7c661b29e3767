/*
 * Named Rowset subtype; every column lookup comes from the base Rowset.
 */
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    public class LevelRowset : Rowset { public LevelRowset(XElement row) : base(row) { } }
}
