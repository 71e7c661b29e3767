/*
 * Builds a multidimensional query result from an XML element by passing each recognized child
 * element to its own parser. The constructor does all parsing, and the properties cannot be set
 * from outside afterward.
 */
using System;
using System.Xml.Linq;
using ComponentArt.Silverlight.DataVisualization.Data.MD;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    public class MdDataSet
    {
        /// <summary>
        /// Axes and CellData start as empty collections, so they are not null when the input lacks
        /// those children. OlapInfo stays null in that case.
        /// </summary>
        private MdDataSet()
        {
            Axes = new AxisCollection();
            CellData = new CellCollection();
        }

        public MdDataSet(string xmlElement) : this(XElement.Parse(xmlElement)) { }

        public MdDataSet(XElement xmlElement) : this()
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException("xmlElement");
            }

            // Reads direct children only, matched by local name regardless of namespace. A
            // repeated name overwrites the earlier result, and unknown names are ignored.
            foreach (var node in xmlElement.Elements())
            {
                switch (node.Name.LocalName)
                {
                    case "OlapInfo":
                        OlapInfo = new OlapInfo(node);
                        break;

                    case "Axes":
                        Axes = new AxisCollection(node);
                        break;

                    case "CellData":
                        CellData = new CellCollection(node);
                        break;

                    default:
                        break;
                }
            }
        }

        public OlapInfo OlapInfo { get; private set; }

        public AxisCollection Axes { get; private set; }

        public CellCollection CellData { get; private set; }
    }
}
