using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    public class CellCollection : Collection<Cell>
    {
        #region Constructors

        public CellCollection()
        {
        }

        public CellCollection(XElement cellDataElement)
        {
            foreach (XElement cell in cellDataElement.Elements())
            {
                if (cell.Name.LocalName == "Cell")
                    Add(new Cell(cell));
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the cell of the given ordinal, or null for an empty cell, which the response
        /// leaves out.
        /// </summary>
        public Cell GetCell(int ordinal)
        {
            foreach (Cell cell in this)
            {
                if (cell.Ordinal == ordinal)
                    return cell;
            }
            return null;
        }

        #endregion
    }
}
