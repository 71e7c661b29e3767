using System.Linq;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// The OlapInfo section of an execute response: what the cells were computed from.
    /// </summary>
    public class OlapInfo
    {
        public OlapInfo(XElement olapInfoElement)
        {
            XElement cubeName = olapInfoElement.Descendants().FirstOrDefault(element => element.Name.LocalName == "CubeName");
            CubeName = cubeName == null ? null : cubeName.Value;
        }

        public string CubeName { get; private set; }
    }
}
