using System.Collections.Generic;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// A row of a schema rowset.
    /// </summary>
    public interface IRowset
    {
        /// <summary>
        /// The row's value in the named column, or null where the row leaves it out.
        /// </summary>
        string this[string column] { get; }
    }

    /// <summary>
    /// A row read from a Discover response: one child element for each column.
    /// </summary>
    public abstract class Rowset : IRowset
    {
        private readonly Dictionary<string, string> columns = new Dictionary<string, string>();

        protected Rowset(XElement row)
        {
            foreach (XElement column in row.Elements())
            {
                columns[column.Name.LocalName] = column.Value;
            }
        }

        public string this[string column]
        {
            get
            {
                string value;
                return columns.TryGetValue(column, out value) ? value : null;
            }
        }
    }

    public class CatalogRowset : Rowset { public CatalogRowset(XElement row) : base(row) { } }

    public class CubeRowset : Rowset { public CubeRowset(XElement row) : base(row) { } }

    public class DimensionRowset : Rowset { public DimensionRowset(XElement row) : base(row) { } }

    public class MeasureGroupRowset : Rowset { public MeasureGroupRowset(XElement row) : base(row) { } }

    public class MeasureGroupDimensionRowset : Rowset { public MeasureGroupDimensionRowset(XElement row) : base(row) { } }

    public class MeasureRowset : Rowset { public MeasureRowset(XElement row) : base(row) { } }

    public class HierarchyRowset : Rowset { public HierarchyRowset(XElement row) : base(row) { } }

    public class LevelRowset : Rowset { public LevelRowset(XElement row) : base(row) { } }

    public class MemberRowset : Rowset { public MemberRowset(XElement row) : base(row) { } }
}
