using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    ///<summary>
    ///  User visible data structure passed as a model in generation of axis labels
    ///</summary>
    public class AxisLabelContext
    {
        ///<summary>
        ///  Defines the start of range for the inspected axis label
        ///</summary>
        public object RangeStart
        {
            get;
            internal set;
        }
        ///<summary>
        ///  Defines the start of range for the inspected axis label
        /// in a formatted form
        ///</summary>
        public object FormattedStartValue
        {
            get;
            internal set;
        }
        ///<summary>
        ///  Defines the end of range for the inspected axis label
        ///</summary>
        public object RangeEnd
        {
            get;
            internal set;
        }
        ///<summary>
        ///  Defines the end of range for the inspected axis label
        /// in a formatted form
        ///</summary>
        public object FormattedEndValue
        {
            get;
            internal set;
        }
        ///<summary>
        ///  Series to which these labels apply
        ///</summary>
        public CompositeSeries Series
        {
            get;
            internal set;
        }
        ///<summary>
        ///  Element index in the AxisLabel collection
        /// -1 means ... not available. label was probably generated as a template
        ///</summary>
        public int Index
        {
            get;
            internal set;
        }
        ///<summary>
        ///  Last element index in the AxisLabel collection
        ///</summary>
        public int LastIndex
        {
            get;
            internal set;
        }
    }
}
