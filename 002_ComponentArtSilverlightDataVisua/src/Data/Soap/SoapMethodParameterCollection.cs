using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    /// <summary>
    /// Collects SoapMethodParameter objects.
    /// </summary>
    public class SoapMethodParameterCollection : ObservableCollection<SoapMethodParameter>
    {
        /// <summary>
        /// Initializes a new instance of the SoapMethodParameterCollection class.
        /// </summary>
        public SoapMethodParameterCollection()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the SoapMethodParameterCollection class with the specific instance to initialize.
        /// </summary>
        /// <param name="collection">The collection of SoapMethodParameter objects.</param>
        public SoapMethodParameterCollection(IEnumerable<SoapMethodParameter> collection)
            : base(collection)
        { }
    }
}
