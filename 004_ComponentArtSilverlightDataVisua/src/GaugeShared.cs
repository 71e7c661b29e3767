using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    /// <summary>
    /// Determines how the value of a LinearGauge or RadialGauge is interpreted with respect to the Gauge's Minimum and Maximum.
    /// </summary>
    public enum ScaleDirection
    {
        /// <summary>
        /// Higher values result in a greater value position.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Higher values result in a smaller value position.
        /// </summary>
        Reversed
    };

    /// <summary>
    /// Determines what coordinate system a ColorStop use to interpolate the relationship between a value and a color.
    /// </summary>
    public enum ColorStopMappingMode
    {
        /// <summary>
        /// Use the Value of the ColorStop, as is, to decide the relative position of the ColorStop.
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// Calculate the relative position of the ColorStop by using the minimum, maximum, and value of the ColorStop.
        /// </summary>
        Relative,
        AbsoluteValues = Absolute,
        RangeValue = Absolute
    };

    /// <summary>
    /// Determines how a ColorStop blends itself with its toPrevious neighbor.
    /// </summary>
    public enum ColorStopTransition
    {
        /// <summary>
        /// Linearly blends the two colors together as itself approaches its neighbor.
        /// </summary>
        Gradient = 0,
        /// <summary>
        /// The two colors do not blend and abruptly transition.
        /// </summary>
        Solid
    };

    /// <summary>
    /// Determines how content is mapped to the gauge.
    /// </summary>
    public enum ContentMappingMode
    {
        /// <summary>
        /// Disables dimensional mapping for the content.
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// Maps the content relative to the size of the gauge.
        /// </summary>
        RelativeToGaugeSize
    };

    /// <summary>
    /// Determines what coordinate system a ImageStop use to interpolate the relationship between a value and a color.
    /// </summary>
    public enum ImageStopMappingMode
    {
        /// <summary>
        /// Use the Value of the ImageStop, as is, to decide the relative position of the ImageStop.
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// Calculate the relative position of the ImageStop by using the minimum, maximum, and value of the ImageStop.
        /// </summary>
        Relative
    };

    /// <summary>
    /// Determines if and how a range is mapped to dimensionaly mapped (between its range values in the gauge's units) in its containing Scale.
    /// </summary>
    public enum RangeMappingMode
    {
        /// <summary>
        /// Disables dimensional mapping for the range.
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// Maps the range relative to the rest of the values of the containing Scale.
        /// </summary>
        RelativeToRangeSize
    };

    /// <summary>
    /// Determines how a LabelPlacement is placed relative to its Point or Target.
    /// </summary>
    public enum RangePosition
    {
        /// <summary>
        /// These names share underlying values in pairs: Inside, Right and Below are all 1, and
        /// Outside, Left and Above are all 2. Because of that, a switch cannot tell Inside from
        /// Right, and converting the value back to a name can return any of the aliases.
        /// </summary>
        Inside = 1, Right = 1, Below = 1,
        Outside = 2, Left = 2, Above = 2,
        /// <summary>
        /// Middle is 3. No member is 0, so default(RangePosition) is not one of the named values.
        /// </summary>
        Middle = 3
    }

    /// <summary>
    /// Determines how the dimensions of a pointer will map to the scale of the gauge.
    /// </summary>
    public enum PointerMappingMode
    {
        /// <summary>
        /// Disables dimensional mapping for the Pointer.
        /// </summary>
        Absolute = 0,
        /// <summary>
        /// Maps the Pointer according to the bounds of its element (like IList tickmarks and a LinearRangeIndicator).
        /// </summary>
        RelativeToBounds
    };

    /// <summary>
    /// Determines how the height and width of the element of a pointer will effect the element as well.
    /// </summary>
    public enum PointerScale
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None = 0,
        /// <summary>
        /// Use this when the size of your pointer element should scale the same way in both dimensions.
        /// </summary>
        Uniform,
        /// <summary>
        /// Use this when the actual size of your pointer element the will match the Size of your pointer in its respective dimension.
        /// </summary>
        Width,
        /// <summary>
        /// Use this when the actual size of your pointer element the will match the Size of your pointer in its respective dimension.
        /// </summary>
        Height
    };

    /// <summary>
    /// Determines how an AnnotationPanel will be rendered relative to its Anchor, and what should be placed in it.
    /// </summary>
    public enum AnnotationPlacement
    {
        /// <summary>
        /// Sets the AnchorValue of each AnnotationPanel in the scale to the Value reference by the located MajorTick.
        /// </summary>
        AtMajorTickMarks = 0,
        /// <summary>
        /// Used to determine the interval to show AnnotationPanels in. If the second MajorTick located is x and the first is y, each AnnotationPanel will use x - y as its step value.
        /// </summary>
        AtMinAndMaxValues,
        /// <summary>
        /// Used to place an AnnotationPanel at every Interval units.
        /// </summary>
        DefinedByStep,
        /// <summary>
        /// Used to when you want get control of when a AnnotationPanel is created.
        /// </summary>
        Custom,
        /// <summary>
        /// This member has no explicit number; it comes after Custom, so it takes the next value in
        /// sequence. Inserting members above it changes its numeric value.
        /// </summary>
        AtZeroMinAndMaxValues
    }

    /// <summary>
    /// Determines if and where ContentPlacements tickMark-oriented content will be rendered.
    /// </summary>
    public enum TickMarkOrientation
    {
        /// <summary>
        /// The ContentPlacement will be placed "normally" with respect to its defined offset, size, and alignment.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// The ContentPlacement will be placed in the opposite side of its defined offset "normally" would, with its opposite alignment and its defined size.
        /// </summary>
        Inverted
    };

    /// <summary>
    /// Determines how TickMark content will be stretched to fit the Size of the TickMark in the case of such a size requirement.
    /// </summary>
    public enum TickMarkStretch
    {
        /// <summary>
        /// None is the default value, 0; Uniform and Lengthwise follow in order.
        /// </summary>
        None = 0,
        Uniform,
        Lengthwise,
        /// <summary>
        /// Keeps the tick mark template's own width.
        /// </summary>
        UniformToSize
    };

    /// <summary>
    /// These are the members every gauge control exposes; Thermometer backs each of them with a
    /// dependency property of the same name.
    /// </summary>
    public interface IGauge
    {
        double Value { get; set; }
        bool EnablePopups { get; set; }
        bool EnableAnimation { get; set; }
        Visibility BackgroundVisibility { get; set; }
        Visibility FrameVisibility { get; set; }
        Visibility CoverVisibility { get; set; }
    };
}
