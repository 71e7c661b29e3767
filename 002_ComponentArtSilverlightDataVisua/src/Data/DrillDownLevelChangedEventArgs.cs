/*
 * Carries one drill step, its direction and target object, as the payload of a drill-down level
 * change event.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
    public class DrillStep
    {
        public DrillDirection Direction { get; set; }
        public object DrillDownTarget { get; set; }
    }

    public class DrillDownLevelChangedEventArgs : EventArgs
    {
        public DrillStep DrillStep { get; set; }
    }
}
