using System;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.Soap
{
    public class SoapRequestCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SoapRequestCompletedEventArgs(Exception error, bool cancelled, object userState, object result)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        /// <summary>
        /// The response: the parsed XML from SoapClient, the response envelope from SoapEnvelope.
        /// </summary>
        public object Result { get; private set; }
    }
}
