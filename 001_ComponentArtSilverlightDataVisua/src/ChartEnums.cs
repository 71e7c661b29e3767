namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// How a series draws its points: the XY kinds, then the pie and donut kinds. Auto, the
    /// default, takes the kind of the owning series or chart.
    /// </summary>
    public enum ChartKind
    {
        Auto,
        None,
        Block,
        RoundedBlock,
        Rectangle,
        Cylinder,
        Line,
        Area,
        Area2D,
        Marker,
        Bubble,
        Candlestick,
        OpenHighLowClose,
        Pie,
        Pie2D,
        Donut,
        Donut2D
    }

    /// <summary>
    /// The chart kinds of an XY chart's series.
    /// </summary>
    public enum XYChartKind
    {
        None,
        Auto,
        Block,
        RoundedBlock,
        Rectangle,
        Cylinder,
        Line,
        Area,
        Area2D,
        Marker,
        Bubble,
        Candlestick,
        OpenHighLowClose
    }

    /// <summary>
    /// The chart kinds of a pie chart's series.
    /// </summary>
    public enum PieChartKind
    {
        Pie,
        Pie2D,
        Donut,
        Donut2D
    }

    /// <summary>
    /// The chart kinds of a radar chart's series.
    /// </summary>
    public enum RadarChartKind
    {
        Auto,
        Line,
        Area,
        Marker
    }

    /// <summary>
    /// The family of charts a series or a composition of series belongs to.
    /// </summary>
    public enum ChartCategory
    {
        Unknown,
        XY,
        XYChart = XY,
        Pie,
        Donut,
        Radar,
        Conflicting
    }

    public enum LineKind
    {
        Auto,
        Polygon
    }

    public enum LineDashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }

    public enum BarKind
    {
        Block,
        RoundedBlock,
        Rectangle,
        Cylinder
    }

    public enum TextureKind
    {
        None
    }

    /// <summary>
    /// How the size of a bubble follows its value.
    /// </summary>
    public enum ScalingType
    {
        ScaleByArea,
        ScaleByHeight
    }

    /// <summary>
    /// Whether a data point holds a value of the source, is missing from it, or was interpolated
    /// in its place.
    /// </summary>
    public enum DataPointState
    {
        Regular,
        Value = Regular,
        Missing,
        Interpolated
    }

    /// <summary>
    /// The stages a chart goes through while it builds; the stages after 5 have its visuals
    /// built, so a changed point redraws itself.
    /// </summary>
    public enum BuildState
    {
        Loading,
        CreatingDataTree,
        DataTreeCreated,
        CreatingVisualTree,
        CustomDrawing = 6,
        LayoutCompleted
    }

    public enum SelectionVisualHint
    {
        InvertedColor,
        Boundary,
        DashedLine
    }

    public enum ChartLabelOrientation
    {
        Horizontal,
        Vertical
    }

    public enum ValueToColorInterpolationMode
    {
        Linear
    }

    /// <summary>
    /// How a composite series places its sub-series: beside each other, stacked, or stacked to
    /// 100%.
    /// </summary>
    public enum CompositionKind
    {
        Merged,
        Stacked,
        Stacked100
    }

    public enum DataPointAnimationKind
    {
        Default,
        Growing,
        Bouncing,
        Dropping,
        FadeIn,
        FadeOut
    }

    public enum DataDimensionKind
    {
        Numeric,
        String,
        DateTime,
        HierarchyNode
    }

    /// <summary>
    /// What the segments of a funnel are sized by.
    /// </summary>
    public enum ProportionMeasure
    {
        Height,
        Area,
        Volume
    }

    public enum AxisPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// The periods date-time coordinates step by, from the finest to the coarsest.
    /// </summary>
    public enum DateTimeLevel
    {
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year
    }
}
