/*
 * Maps chart coordinates through a chain of spaces. The X and Y axis mappings take data values to
 * logical values, then to target values. Target values go to device points, with the two axes
 * trading screen directions when IsHorizontal is set. Setting Width or Height rebuilds the
 * perspective mapping, but only once both are positive. The same setters recompute the pie radius
 * and the vertical centering offset, so pie values read after a resize match the new size. Radar
 * helpers wrap the X target range around a circle and scale the Y target range to a radius. Most
 * mapping members dereference XAxisMapping and YAxisMapping directly, so both must be assigned
 * first; only XCoordinate and YCoordinate return null when a mapping is missing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Chart and axis to target, logical and device space mapping functionality.
    /// Its properties are set when the chart renders itself and define the device area 
    /// assigned to it.
    /// </summary>
    public class ChartCoordinatesMapping : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Backing fields for Width and Height. Only assignments through the properties trigger
        /// perspective and pie recomputation.
        /// </summary>
        double width;
        double height;
        bool is3D;
        bool isHorizontal;
        double allowMaximumPieShift;
        double pieRadiusReduction;
        /// <summary>
        /// Null means ActualPieThickness falls back to a fraction of the smaller side in 3D.
        /// </summary>
        double? pieThickness;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Default constructor.Initializes a new instance of the <see cref="ChartCoordinatesMapping"/> class.
        /// </summary>
        public ChartCoordinatesMapping()
        {
            // The pie starts as a full circle, 0 to 360 degrees.
            PieAngleBegin = 0;
            PieAngleEnd = 360;
            RelativeOuterCircleRadius = defaultRelativeOuterCircleRadius;
            RelativeInnerCircleRadius = defaultRelativeInnerCircleRadius;
            // This depth only takes effect while Is3D is true, through ActualDepth.
            Depth = 10;

            // Created here so AddAxisMapping and InitializeComputedMinMaxValues can use it without
            // a null check.
            AxisMappingCollection = new Collection<AxisCoordinatesMapping>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sizes the mapping to the owning chart's inner grid. Width and Height are set one after
        /// the other, and each recomputes the pie, so the second assignment is the one that sees
        /// both final values. The label range is relative to the grid and reaches into the margins.
        /// For example, with left margin 20, grid width 300 and right margin 10, X0 = -20 and X1 =
        /// 310.
        /// </summary>
        internal void PreparePieDounutParameters(ChartBase OwningChart)
        {
            Size innerGridSize = Utils.MeaningFulSize(OwningChart.InnerGrid);

            // INSIDE PAGE TAB:
            // inner grid size = page tab size - 2 * tab margins 
            Width = innerGridSize.Width;
            Height = innerGridSize.Height;

            // PieLabelTargetRangeX0 --> tab left edge
            // PieLabelTargetRangeX1 --> tab right edge
            Thickness margin = OwningChart.GetInnerMarginsCorrectedForLegendSize();
            PieLabelTargetRangeX0 = -margin.Left;
            PieLabelTargetRangeX1 = innerGridSize.Width + margin.Right;
            PieLabelTargetRangeY0 = -margin.Top;
            PieLabelTargetRangeY1 = innerGridSize.Height + margin.Bottom;
        }    

        /// <summary>
        /// Resets computed limits only on mappings held in AxisMappingCollection. XAxisMapping and
        /// YAxisMapping are reset only if they were also added there.
        /// </summary>
        internal void InitializeComputedMinMaxValues()
        {
            foreach (AxisCoordinatesMapping axisMapping in AxisMappingCollection)
            {
                axisMapping.InitializeComputedMinMaxValues();
            }
        }

        #endregion

        #region Properties

        #region Perspective mapping

        internal PerspectiveMapping PerspectiveMapping
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates the perspective mapping on the first positive size and updates it in place
        /// afterwards. A zero or negative dimension leaves the previous mapping, or null,
        /// untouched.
        /// </summary>
        void AdjustPerspectiveMapping()
        {
            if (width > 0 && height > 0)
            {
                if (PerspectiveMapping == null)
                {
                    PerspectiveMapping = new PerspectiveMapping(width, height, 0.5, -1.5, 1.5);
                }
                else
                {
                    PerspectiveMapping.UpdateMapping(width, height);
                }
            }
        }

        #endregion Perspective mapping

        #region  Axes

        internal Collection<AxisCoordinatesMapping> AxisMappingCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds the mapping and immediately sets its target ranges from the current Width, Height
        /// and depth. A mapping added before the size is known gets zero-based ranges until
        /// AdjustAxisLengths runs again.
        /// </summary>
        internal void AddAxisMapping(AxisCoordinatesMapping axisMapping)
        {
            AxisMappingCollection.Add(axisMapping);
            AdjustAxisLenght(axisMapping);
        }
        /// <summary>
        /// Assigned separately from AxisMappingCollection and not added to it automatically.
        /// </summary>
        internal AxisCoordinatesMapping XAxisMapping
        {
            get;
            set;
        }

        internal AxisCoordinatesMapping YAxisMapping
        {
            get;
            set;
        }

        #endregion Axes

        /// <summary>
        /// Each assignment refreshes perspective and pie values. Axis target ranges are not
        /// refreshed here; AdjustAxisLengths or AdjustAxisLenght must be called for them.
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                AdjustPerspectiveMapping();
                ComputePieParameters();                
            }
        }
        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                AdjustPerspectiveMapping();
                ComputePieParameters();                
            }
        }
        public double Depth
        {
            get ;
            set ;
        }

        /// <summary>
        /// Collapses depth to 0 in 2D, so the depth offsets in AdjustAxisLenght vanish.
        /// </summary>
        public double ActualDepth
        {
            get
            {
                if (!Is3D)
                    return 0;
                return Depth;
            }
        }
        /// <summary>
        /// In a horizontal chart the X axis runs vertically and the Y axis horizontally, and both
        /// target ranges are recomputed for the new direction. If either axis mapping is still
        /// null, only the flag is stored and the axes are not reoriented.
        /// </summary>
        public bool IsHorizontal
        {
            get
            {
                return isHorizontal;
            }
            set
            {
                isHorizontal = value;
                if((XAxisMapping!=null) && (YAxisMapping!=null))
                {
                    XAxisMapping.IsHorizontal = !isHorizontal;
                    YAxisMapping.IsHorizontal = isHorizontal;
                    AdjustAxisLenght(XAxisMapping);
                    AdjustAxisLenght(YAxisMapping);
                }
            }
        }
        public bool Is3D
        {
            get
            {
                return is3D;
            }
            set
            {
                is3D = value;
            }
        }

        public bool IsRadar
        {
            get;
            set;
        }

        public bool IsNegative
        {
            // The result is the parity of three flips: horizontal, X reversed, Y reversed. For
            // example, horizontal with X reversed gives true, then false. Both axis mappings must
            // be non-null.
            get
            {
                // one reversion is positive, two reversions make it negative
                bool negative = false;
                if (IsHorizontal)
                    negative = true;
                if (XAxisMapping.Reversed)
                    negative = !negative;
                if (YAxisMapping.Reversed)
                    negative = !negative;
                return negative;
            }
        }




        /// <summary>
        /// Value to logical chart mapping.
        /// </summary>
        /// <param name="x">X coordinate value.</param>
        /// <param name="y">Y coordinate value</param>
        /// <returns>Logical x,y coordinates mapped from supplied values</returns>
        public Point Data2Logical(object x, object y)
        {
            return new Point(XAxisMapping.Data2Logical(x), YAxisMapping.Data2Logical(y));
        }

        /// <summary>
        /// Each fraction goes to its own axis mapping. TargetX2Angle passes 0.0 with the axis
        /// minimum and 1.0 with the maximum to span the whole axis.
        /// </summary>
        public Point Data2Logical(object x, double xWidthFraction, object y, double yWidthFraction)
        {
            return new Point(XAxisMapping.Data2Logical(x, xWidthFraction), YAxisMapping.Data2Logical(y, yWidthFraction));
        }

        /// <summary>
        /// Value to target chart mapping.
        /// </summary>
        /// <param name="x">X coordinate value</param>
        /// <param name="y">Y coordinate value</param>
        /// <returns>Target x,y coordinates mapped from supplied values</returns>
        public Point Data2Target(object x, object y)
        {
            // Composes the data-to-logical and logical-to-target steps.
            Point p = Data2Logical(x, y);
            return Logical2Target(p.X, p.Y);
        }

        public Point Data2Target(object x, double xWidthFraction, object y, double yWidthFraction)
        {
            Point p = Data2Logical(x, xWidthFraction, y, yWidthFraction);
            return Logical2Target(p.X, p.Y);
        }

        /// <summary>
        /// Value to 3D device or 2D chart mapping.
        /// </summary>
        /// <param name="x">X coordinate value</param>
        /// <param name="y">Y coordinate value</param>
        /// <param name="z">z device value</param>
        /// <returns>Device x, y coordinates mapped from supplied values</returns>
        public Point Data2Device(object x, object y, double z)
        {
            // The same z is passed to both axes' device mapping.
            Point p = Data2Target(x, y);
            return Target2Device(p.X, p.Y, z);
        }

        public Point Data2Device(object x, double xWidthFraction, object y, double yWidthFraction , double z)
        {
            Point p = Data2Target(x, xWidthFraction, y, yWidthFraction);
            return Target2Device(p.X, p.Y, z);
        }

        public Point Logical2Target(double x, double y)
        {
            return new Point(XAxisMapping.Logical2Target(x), YAxisMapping.Logical2Target(y));
        }

        public Point Logical2Device(double x, double y, double z)
        {
            Point p = Logical2Target(x, y);
            return Target2Device(p.X, p.Y, z);
        }

        public Point Target2Device(Point p, double z)
        {
            return Target2Device(p.X, p.Y, z);
        }
        /// <summary>
        /// When horizontal, the Y target drives device X and the X target drives device Y. For
        /// example, x = 50 and y = 120 give (YAxisMapping.Target2Device(120, z),
        /// XAxisMapping.Target2Device(50, z)).
        /// </summary>
        public Point Target2Device(double x, double y, double z)
        {
            if (IsHorizontal)
            {
                return new Point(YAxisMapping.Target2Device(y, z), XAxisMapping.Target2Device(x, z));
            }
            return new Point(XAxisMapping.Target2Device(x, z), YAxisMapping.Target2Device(y, z));
        }

        /// <summary>
        /// Inverse of Target2Device for the X axis. It reads device Y when horizontal, because the
        /// X axis then runs vertically, and returns null without an X mapping.
        /// </summary>
        internal object XCoordinate(Point devicePoint)
        {
            if (XAxisMapping == null)
                return null;

            if (IsHorizontal)
            {
                return XAxisMapping.Device2Data(devicePoint.Y);
            }
            return XAxisMapping.Device2Data(devicePoint.X);
        }
        /// <summary>
        /// Inverse for the Y axis. It reads device X when horizontal.
        /// </summary>
        public object YCoordinate(Point devicePoint)
        {
            // Suppose to be null for the pie chart.
            if (YAxisMapping == null)
                return null;

            if (IsHorizontal)
            {
                return YAxisMapping.Device2Data(devicePoint.X);
            }
            return YAxisMapping.Device2Data(devicePoint.Y);
        }

        /// <summary>
        /// A point centered across the area and half its length beyond it, with dimensions swapped
        /// when horizontal. For example, Width 400 and Height 200 give (200, 300), or (100, 600)
        /// when horizontal.
        /// </summary>
        public Point GetTargetViewPoint()
        {
            if (IsHorizontal)
                return new Point(Height * 0.5, Width * 1.5);
            return new Point(Width * 0.5, Height * 1.5);
        }

        /// <summary>
        /// Both axis mappings must be set, since AdjustAxisLenght dereferences its argument.
        /// </summary>
        internal void AdjustAxisLengths()
        {
            AdjustAxisLenght(XAxisMapping);
            AdjustAxisLenght(YAxisMapping);
        }

        /// <summary>
        /// A null collection is ignored, but every axis in it must have an AxisMapping.
        /// </summary>
        internal void AdjustAxisLengths(AxisCollection allAxes)
        {
            if (allAxes != null)
            {
                foreach (Axis axis in allAxes)
                {
                    AdjustAxisLenght(axis.AxisMapping);
                }
            }
        }


        /// <summary>
        /// A horizontal axis spans the full width, with a second range pulled in by half the depth
        /// at each end. A vertical axis spans 0 to Height minus half the depth, with a second range
        /// from the depth to Height. For example, 400x300 in 3D with depth 10 gives (0, 400, 5,
        /// 395) horizontally and (0, 295, 10, 300) vertically; in 2D the pairs match.
        /// </summary>
        internal void AdjustAxisLenght(AxisCoordinatesMapping axisMapping)
        {
            axisMapping.Depth = ActualDepth; 
            axisMapping.DrawingHeight = Height;
            if (axisMapping.IsHorizontal)
            {
                axisMapping.SetTargetRanges(0, Width, ActualDepth / 2, Width - ActualDepth / 2);
            }
            else
            {
                axisMapping.SetTargetRanges(0, Height - ActualDepth / 2, ActualDepth, Height);
            }
        }


        #endregion properties 

        #region Radar

        /// <summary>
        /// The radar is centered in the mapped area.
        /// </summary>
        internal double RadarCenterX
        {
            get { return Width / 2; }
        }

        internal double RadarCenterY
        {
            get { return Height / 2; }
        }

        /// <summary>
        /// Half the smaller side less RadarMargin, which is 0 here. For example, 400x300 gives 150.
        /// </summary>
        internal double RadarRadius
        {
            get { return (Math.Min(Width, Height) / 2) - RadarMargin; }
        }

        internal double RadarMargin
        {
            get { return 0; }
        }

        /// <summary>
        /// The X target picks the angle and the Y target picks the radius, then polar coordinates
        /// are converted around the radar center.
        /// </summary>
        Point Target2Radar(double targetX, double targetY)
        {
            double angle = TargetX2Angle(targetX);
            double r = TargetY2Radius(targetY);
            return new Point(RadarCenterX + r * Math.Cos(angle), RadarCenterY + r * Math.Sin(angle));
        }

        /// <summary>
        /// Subtracts the logical position of the axis minimum so X is measured from the start of
        /// the axis before angle mapping.
        /// </summary>
        internal Point Logical2Radar(double logicalX, double logicalY)
        {
            double minX = XAxisMapping.Data2Logical(XAxisMapping.ActualMinValue);
            Point p = Logical2Target(logicalX - minX, logicalY);
            return Target2Radar(p.X, p.Y);
        }

        internal double LogicalY2Radius(double logicalY)
        {
            return TargetY2Radius(YAxisMapping.Logical2Target(logicalY));
        }

        /// <summary>
        /// Linear scale: a target equal to the Y axis TargetLength lands on RadarRadius. For
        /// example, with TargetLength 300 and radius 150, target 100 gives 50.
        /// </summary>
        internal double TargetY2Radius(double targetY)
        {
            return RadarRadius * targetY / YAxisMapping.TargetLength;
        }

        internal double LogicalX2Angle(double logicalX)
        {
            return TargetX2Angle(XAxisMapping.Logical2Target(logicalX));
        }

        /// <summary>
        /// x0 is the start of the minimum value's slot and x1 the end of the maximum's, and their
        /// distance maps to a full 2π turn. Angles are measured from t0, the target of the radar
        /// logical minimum, and offset by π/2. For example, x0 = 0, x1 = 400 and t0 = 0 give π/2 at
        /// target 0 and π at target 100.
        /// </summary>
        internal double TargetX2Angle(double targetX)
        {
            double l0 = XAxisMapping.Dimension.GetRadarLogicalMin(XAxisMapping.ActualRegisteredMinValue);
            double x0 = XAxisMapping.Data2Target(XAxisMapping.ActualMinValue, 0.0);
            double t0 = XAxisMapping.Logical2Target(l0);
            double x1 = XAxisMapping.Data2Target(XAxisMapping.ActualMaxValue, 1.0);
            return Math.PI * (2 * (targetX - t0) / (x1 - x0) + 0.5);
        }

        #endregion

        #region Pie-Donut parameters

        /// <summary>
        /// Fractions of half the smaller side. The outer value scales PieRadius in
        /// ComputePieParameters.
        /// </summary>
        internal const double defaultRelativeOuterCircleRadius = 0.9;
        internal const double defaultRelativeInnerCircleRadius = 0.25;  // Donut

        /// <summary>
        /// Label bounds set by PreparePieDounutParameters, in grid coordinates that extend into the
        /// margins.
        /// </summary>
        internal double PieLabelTargetRangeX0
        {
            get;
            set;
        }

        internal double PieLabelTargetRangeX1
        {
            get ;
            set ;
        }
        
        internal double PieLabelTargetRangeY0
        {
            get ;
            set ;
        }
        
        internal double PieLabelTargetRangeY1
        {
            get ;
            set ;
        }
        
        /// <summary>
        /// A plain property. Changing it does not recompute PieRadius until Width, Height, shift,
        /// reduction or thickness is next assigned.
        /// </summary>
        internal double RelativeOuterCircleRadius
        {
            get;
            set;
        }

        internal double RelativeInnerCircleRadius
        {
            get;
            set;
        }

        /// <summary>
        /// Subtracted from the pie radius. The setter recomputes pie parameters at once.
        /// </summary>
        internal double AllowMaximumPieShift
        {
            get { return allowMaximumPieShift; }
            set { allowMaximumPieShift = value; ComputePieParameters(); }
        }

        internal double PieRadiusReduction
        {
            get { return pieRadiusReduction; }
            set { pieRadiusReduction = value; ComputePieParameters(); }
        }


        /// <summary>
        /// Gets or sets the pie angle begin.
        /// </summary>
        /// <value>The pie angle begin.</value>
        public double PieAngleBegin
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the pie angle end.
        /// </summary>
        /// <value>The pie angle end.</value>
        public double PieAngleEnd
        {
            get;
            set;
        }

        public double CenterOffsetX
        {
            get;
            internal set;
        }

        public double CenterOffsetY
        {
            get;
            internal set;
        }

        /// <summary>
        /// The setter recomputes because CenterOffsetY depends on ActualPieThickness.
        /// </summary>
        public double? PieThickness
        {
            get { return pieThickness; }
            internal set { pieThickness = value; ComputePieParameters(); }
        }

        // Get the center of target of pie chart, it is the same as the center of the page tab 
        public Point PieCenter
        {
            get
            {
                double x = Width * 0.5;
                double y = Height * 0.5;
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Worked example: 400x300 gives 150, times 0.9 is 135, minus a shift of 5 is 130, and the
        /// result is floored at 10. Next, CenterOffsetY is zeroed so the two probe points are not
        /// shifted by the old offset. The offset then moves the midpoint of the 90 degree base
        /// point and the 270 degree point at pie height onto Height / 2. In 2D the points are 280
        /// and 20, so the offset is 0. While Height is still 0, the radius floors to 10.
        /// </summary>
        internal void ComputePieParameters()
        {   
            PieRadius = Math.Min(Width, Height) * 0.5;
            PieRadius *= RelativeOuterCircleRadius;
            PieRadius -= AllowMaximumPieShift;
            PieRadius -= PieRadiusReduction;
            PieRadius = Math.Max(defaultMinimumOuterRadius, PieRadius);

            // Calculate CenterOffsetY
            CenterOffsetY = 0;
            Point p0 = PieDevicePoint(PieRadius, 90.0, 0.0, 0.0, 0.0);
            Point p1 = PieDevicePoint(PieRadius, 270.0, ActualPieThickness, 0.0, 0.0);
            CenterOffsetY = -(p0.Y + p1.Y - Height) * 0.5;
        }

        const double defaultMinimumOuterRadius = 10.0;
        const double defaultPieThicknessRatio = 0.15;

        /// <summary>
        /// Returns 0 in 2D. An explicit PieThickness wins; otherwise the thickness is 15% of the
        /// smaller side, so 400x300 gives 45.
        /// </summary>
        public double ActualPieThickness
        {
            get
            {
                if (!Is3D)
                    return 0;
                double? thickness = PieThickness;
                if (thickness.HasValue)
                    return PieThickness.Value;

                return defaultPieThicknessRatio * Math.Min(Width, Height);
            }
        }

        public double PieRadius
        {
            get;
            internal set;
        }

        /// <summary>
        /// Function mapping pie sector side angles to target space coordinates.
        /// </summary>
        /// <param name="radius">Radius at which to map the target point.</param>
        /// <param name="angle">Angle from 0 to (2*PI) at which to map the target point.</param>
        /// <param name="height">Vertical coordiante in 3d.</param>
        /// <param name="shiftAngle">Angle of coordinate in logical charting coordinates</param>
        /// <param name="shift">Shift distance in target coordinates for exploded charts</param>
        /// <returns>Point in the target space representing the supplied angle and 
        /// distance from pie center point for 2D or 3D charts.
        /// </returns>
        public Point PieDevicePoint(double radius, double angle, double height, double shiftAngle, double shift)
        {
            Point pieCenter = PieCenter;
            double pieCenterX = pieCenter.X + Math.Cos(shiftAngle * Math.PI / 180.0 ) * shift;
            double pieCenterY = PieCenter.Y + Math.Sin(shiftAngle * Math.PI / 180.0) * shift;

            double deltaX = Math.Cos(angle * Math.PI / 180.0);
            double deltaY = Math.Sin(angle * Math.PI / 180.0);
            double x = pieCenterX + radius * deltaX;
            double y = pieCenterY + radius * deltaY;
            if (is3D && (PerspectiveMapping != null))
            {
                Point p1 = PerspectiveMapping.MapPerspective(x, y, height);
                Point p0 = PerspectiveMapping.MapPerspective(x, y, 0);
                return new Point(p0.X + CenterOffsetX, p1.Y + CenterOffsetY);
            }
            return new Point(x, y);
        }




        #endregion Pie-Donut parameters

    }
}
