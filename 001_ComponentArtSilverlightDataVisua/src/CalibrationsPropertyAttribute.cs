using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Marks a property that sets where a coordinates declaration puts its calibrations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CalibrationsPropertyAttribute : Attribute
    {
    }
}
