/*
 * Holds XMLA method parameters in an ObservableCollection, so adding, removing or replacing
 * entries raises change notifications; the second constructor copies the items of an existing
 * sequence.
 */
using ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    public class XmlaMethodParameterCollection : ObservableCollection<XmlaMethodParameter>
    {
        public XmlaMethodParameterCollection()
            : base()
        {
        }

        public XmlaMethodParameterCollection(IEnumerable<XmlaMethodParameter> collection)
            : base(collection)
        {
        }
    }
}
