using System.Collections.Generic;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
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
}
