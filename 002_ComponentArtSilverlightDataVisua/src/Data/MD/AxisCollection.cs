using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class AxisCollection : ObservableCollection<Axis>
    {
        #region Constructors

        public AxisCollection()
        {
        }

        /// <summary>
        /// Reads the Axes section of an execute response, leaving out the slicer axis.
        /// </summary>
        public AxisCollection(XElement axesElement)
        {
            foreach (XElement axis in axesElement.Elements())
            {
                if (axis.Name.LocalName == "Axis" && (string)axis.Attribute("name") != "SlicerAxis")
                    Add(new Axis(axis));
            }
        }

        #endregion
    }
}
