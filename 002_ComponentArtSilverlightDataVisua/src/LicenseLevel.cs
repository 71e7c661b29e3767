using System;

namespace ComponentArt.Silverlight.DataVisualization
{
    [Flags]
    public enum LicenseLevel
    {
        /// <summary>
        /// Unlicensed is zero, so an unset level reads as Unlicensed.
        /// </summary>
        Unlicensed = 0,
        NonEnterprise = 1,
        Enterprise = 2,
        InTrial = 3,
        ExpiredTrial = 4,
    }
}
