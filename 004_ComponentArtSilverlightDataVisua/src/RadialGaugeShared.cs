using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Used to determine at what angles and sweeps the scales in a RadialGauge are rendered at.
    /// </summary>
    public enum RadialGaugeType
    {
        /// <summary>
        /// The scales will start at 200, sweeping 360 degrees in the CW direction.
        /// </summary>
        Circular = 0,

        /// <summary>
        /// The scales will start at 270, sweeping 180 degrees in the CW direction.
        /// </summary>
        SemiCircleNorth,

        /// <summary>
        /// The scales will start at 0, sweeping 180 degrees in the CW direction.
        /// </summary>
        SemiCircleEast,

        /// <summary>
        /// The scales will start at 90, sweeping 180 degrees in the CW direction.
        /// </summary>
        SemiCircleSouth,

        /// <summary>
        /// The scales will start at 180, sweeping 180 degrees in the CW direction.
        /// </summary>
        SemiCircleWest,

        /// <summary>
        /// The scales will start at 180, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleNorth,

        /// <summary>
        /// The scales will start at 225, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleNorthEast,

        /// <summary>
        /// The scales will start at 270, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleEast,

        /// <summary>
        /// The scales will start at 315, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleSouthEast,

        /// <summary>
        /// The scales will start at 0, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleSouth,

        /// <summary>
        /// The scales will start at 45, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleSouthWest,

        /// <summary>
        /// The scales will start at 90, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleWest,

        /// <summary>
        /// The scales will start at 135, sweeping 90 degrees in the CW direction.
        /// </summary>
        QuarterCircleNorthWest
    };

    /// <summary>
    /// Determines how the ValueIndicators in a RadialGauge will render onto the gauge.
    /// </summary>
    public enum SizingMode
    {
        /// <summary>
        /// The size of the control determines what size its scales will be.
        /// </summary>
        Scaled = 0,
        /// <summary>
        /// The scales of the control will be the exact size of the MainScale and any OutlyingScales combined radii.
        /// </summary>
        Explicit
    };


    /// <summary>
    /// Determines how a ContentPlacement is placed relative to its Point or Target.
    /// </summary>
    public enum AnnotationOrientation
    {
        /// <summary>
        /// Horizontal is the default value, 0; NormalToScale and TangentToScale follow in order.
        /// </summary>
        Horizontal = 0,
        NormalToScale, TangentToScale
    };

    /// <summary>
    /// Renderer contract through which a radial gauge asks for the hub element drawn for a given
    /// pointer.
    /// </summary>
    public interface IRadialGaugeRenderer
    {
        FrameworkElement GetHubElement(Pointer pointer);
    };

    /// <summary>
    /// Renderer contract that exposes the value pointer and the target pointer of a bullet graph.
    /// </summary>
    public interface IBulletGraphRenderer
    {
        Pointer GetValuePointer();

        Pointer GetTargetPointer();
    };
}
