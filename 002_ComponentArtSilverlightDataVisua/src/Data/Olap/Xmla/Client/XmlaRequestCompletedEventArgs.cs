using System;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    public class XmlaRequestCompletedEventArgs : AsyncCompletedEventArgs
    {
        public XmlaRequestCompletedEventArgs(Exception error, bool cancelled, object userState, object result)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        /// <summary>
        /// The method's response element, as the server returned it.
        /// </summary>
        public object Result { get; private set; }
    }
}
