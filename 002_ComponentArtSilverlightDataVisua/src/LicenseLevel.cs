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
        /// <summary>
        /// The professional edition, which PivotTree asks for, is the non-enterprise level.
        /// </summary>
        Professional = NonEnterprise,
        Enterprise = 2,
        InTrial = 3,
        ExpiredTrial = 4,
    }
}
