using System;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// The pointer the mouse entered or left.
    /// </summary>
    public class PointerEventArgs : EventArgs
    {
        public PointerEventArgs(Pointer pointer)
        {
            this.Pointer = pointer;
        }

        public Pointer Pointer { get; set; }
    }
}
