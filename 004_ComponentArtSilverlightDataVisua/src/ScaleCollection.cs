namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection of Scale objects. 
    /// </summary>
    public class ScaleCollection : ObservableCollection<Scale>
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleCollection"/> class.
        /// </summary>
        public ScaleCollection()
        {
        }
        #endregion
    }
}
