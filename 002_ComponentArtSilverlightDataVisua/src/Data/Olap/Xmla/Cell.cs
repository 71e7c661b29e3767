using System.Globalization;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// A cell of an execute response: its ordinal, its value (a number where it reads as one)
    /// and the value as the server formatted it.
    /// </summary>
    public class Cell
    {
        public Cell(XElement cellElement)
        {
            XAttribute ordinal = cellElement.Attribute("CellOrdinal");
            Ordinal = ordinal == null ? 0 : int.Parse(ordinal.Value, CultureInfo.InvariantCulture);
            foreach (XElement property in cellElement.Elements())
            {
                if (property.Name.LocalName == "Value")
                {
                    double number;
                    Value = double.TryParse(property.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : property.Value;
                }
                else if (property.Name.LocalName == "FmtValue")
                {
                    FormattedValue = property.Value;
                }
            }
            if (FormattedValue == null && Value != null)
                FormattedValue = Value.ToString();
        }

        public int Ordinal { get; private set; }

        public object Value { get; private set; }

        public string FormattedValue { get; private set; }
    }
}
