/*
 * Event data carrying the ReadyState reached; State is set once by the constructor and read-only
 * afterwards.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class ReadyStateChangedEventArgs : EventArgs
    {
        #region Constructor

        public ReadyStateChangedEventArgs(ReadyState state)
        {
            State = state;
        }

        #endregion

        #region Properties

        public ReadyState State { get; private set; }

        #endregion
    }
}
