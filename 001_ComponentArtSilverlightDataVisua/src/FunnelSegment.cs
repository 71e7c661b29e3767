/*
 * Draws one funnel band between heights H0 and H1 into its own Canvas. It uses a shared
 * FunnelGeometry, so Geometry, H0 and H1 must be set before Render. The result is an elliptical
 * top polygon and a side polygon, optionally overlaid with translucent reflection stripes. Colors
 * come from the owning Funnel's palette when an index is 0 or above, otherwise from TopColor and
 * SideColor. Next links to the following segment for PromotionFrequency.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    public class FunnelSegment : DependencyObject
    {
        internal FunnelSegment()
        {
            Visual = new Canvas();
            DataLinks = new DataLinks(this);
            TopColor = Color.FromArgb(200, 180, 180, 255);
            SideColor = Color.FromArgb(200, 255, 20, 25);
            // An index of -1 selects the plain TopColor and SideColor.
            SideColorPaletteIndex = -1;
            TopColorPaletteIndex = -1;
        }
        public double Value
        {
            get;
            set;
        }

        public Color TopColor
        {
            get;
            set;
        }
        public Color SideColor
        {
            get;
            set;
        }
        public Brush Brush
        {
            get
            {
                return new SolidColorBrush(ActualSideColor);
            }
            set
            {
            }
        }
        public double PromotionFrequency
        {
            get
            {
                // Gives the percentage of this value that the next segment holds. With Value 200
                // and Next.Value 50 this is 25. The last segment gives 0.
                if (Next == null)
                    return 0;
                else
                    return Next.Value / Value * 100;

            }
            set
            {
            }
        }
        public FunnelSegment Next
        {
            get;
            set;
        }

        public ChartAppearance Appearance
        {
            get
            {
                return Funnel.Appearance;
            }
        }
        public string Label
        {
            get;
            set;
        }


        internal Funnel Funnel
        {
            get;
            set;
        }
        internal int SideColorPaletteIndex
        {
            get;
            set;
        }
        internal int TopColorPaletteIndex
        {
            get;
            set;
        }
        internal Color ActualSideColor
        {
            get
            {
                // An index of 0 or above needs Funnel set, since the color is taken from its
                // palette.
                if (SideColorPaletteIndex >= 0)
                {
                    return Funnel.ActualSegmentColor(SideColorPaletteIndex);
                }
                else
                {
                    return SideColor;
                }
            }
        }

        internal Color ActualTopColor
        {
            get
            {
                if (TopColorPaletteIndex >= 0)
                {
                    return Funnel.ActualSegmentColor(TopColorPaletteIndex);
                }
                else
                {
                    return TopColor;
                }
            }
        }

        /// <summary>
        /// Vertical extent of the band in geometry coordinates. The neck vertices are only added
        /// when the neck lies strictly between H0 and H1.
        /// </summary>
        internal double H0 { get; set; }
        internal double H1 { get; set; }

        internal Canvas Visual { get; private set; }

        internal FunnelGeometry Geometry { get; set; }

        internal Canvas Render()
        {
            Visual.Children.Clear();
            Visual.Width = Geometry.Width;
            Visual.Height = Geometry.Height;
            // Refreshes the shared derived values from the current Width and Height before any
            // Polar call.
            Geometry.PrepareCoordinates();
            var FunnelHNeck = Geometry.FunnelHNeck;
            
            // Twenty steps over π give 9° per step.
            var stepCount = 20;
            var angleStep = Math.PI / stepCount;
            var width = Geometry.Width;
            
            #region Top
            var topPoints = new System.Collections.ObjectModel.Collection<Point>();
            // Forty points go fully around the rim at H0, and the first point is repeated to close
            // the ring.
            for (int i = 0; i < stepCount * 2; i++)
                topPoints.Add(Geometry.Polar(i * angleStep, H0));
            topPoints.Add(new Point(topPoints[0].X, topPoints[0].Y));
            #endregion Top
            #region Side

            var sidePoints = new System.Collections.ObjectModel.Collection<Point>();
            // Outline order: the lower arc at H0 from right to left (0 to π), then down the left
            // edge, then the lower arc at H1 from left to right, then up the right edge. Adding an
            // edge vertex at the neck makes the outline bend where the cone meets the tube.
            // Without it the side would cut straight across.
            for (int i = 0; i < stepCount + 1; i++)
                sidePoints.Add(Geometry.Polar(i * angleStep, H0));
            if (H0 < FunnelHNeck && FunnelHNeck < H1)
                sidePoints.Add(Geometry.Polar(Math.PI, FunnelHNeck));
            for (int i = 0; i < stepCount + 1; i++)
                sidePoints.Add(Geometry.Polar(Math.PI - i * angleStep, H1));
            if (H0 < FunnelHNeck && FunnelHNeck < H1)
                sidePoints.Add(Geometry.Polar(0, FunnelHNeck));
            sidePoints.Add(new Point(sidePoints[0].X, sidePoints[0].Y));
            #endregion Side

            // The top polygon is added first, so the side and its reflections paint over it.
            DrawTop(topPoints);
            DrawSide(sidePoints);
            return Visual;
        }

        void DrawTop(System.Collections.ObjectModel.Collection<Point> points)
        {
            FillLine(points, GetTopBrush());
        }

        void FillLine(System.Collections.ObjectModel.Collection<Point> points, Brush brush)
        {
            // Makes a fill-only Polygon and appends it. Later calls paint on top of earlier ones.
            var g = new Polygon();
            var points2 = new PointCollection();
            for (int i = 0; i < points.Count; i++)
                points2.Add(points[i]);
            g.Points = points2;
            g.Fill = brush;
            Visual.Children.Add(g);
        }

        Brush GetTopBrush()
        {
            var baseColor = TopColor;
            var brush = new GradientStopCollection();
            // Horizontal gradient, from black with the top color's alpha on the left to the top
            // color on the right, across the polygon's bounds.
            brush.Add(new GradientStop() { Color = Dark(ActualTopColor, 0), Offset = 0 });
            brush.Add(new GradientStop() { Color = ActualTopColor, Offset = 1 });
            return new LinearGradientBrush(brush, 0);
        }

        void DrawSide(System.Collections.ObjectModel.Collection<Point> points)
        {
            FillLine(points, GetSideBrush());

            // Four bands painted over the side: three layered white highlights around 140° (the
            // left part of the lower arc) and one dark band from 30° to 60°.
            if (Geometry.HasReflection)
            {
                DrawReflection(120, 155, Color.FromArgb(32, 255, 255, 255));
                DrawReflection(135, 145, Color.FromArgb(64, 255, 255, 255));
                DrawReflection(139, 141, Color.FromArgb(64, 255, 255, 255));
                DrawReflection(30, 60, Color.FromArgb(24, 0, 0, 0));
            }
        }

        private void DrawReflection(double angleDeg0, double angleDeg1, Color color)
        {
            // Builds a band between two rim angles from H0 to H1. It gets extra neck vertices so
            // the band follows the bend, as the side outline does.
            var points = new System.Collections.ObjectModel.Collection<Point>();
            var angle0 = angleDeg0 * Math.PI / 180;
            var angle1 = angleDeg1 * Math.PI / 180;
            points.Add(Geometry.Polar(angle0, H0));
            points.Add(Geometry.Polar(angle1, H0));
            if (H0 < Geometry.FunnelHNeck && Geometry.FunnelHNeck < H1)
                points.Add(Geometry.Polar(angle1, Geometry.FunnelHNeck));
            points.Add(Geometry.Polar(angle1, H1));
            points.Add(Geometry.Polar(angle0, H1));
            if (H0 < Geometry.FunnelHNeck && Geometry.FunnelHNeck < H1)
                points.Add(Geometry.Polar(angle0, Geometry.FunnelHNeck));

            FillLine(points, new SolidColorBrush(color));
        }
        Brush GetSideBrush()
        {
            // A flat color is used only when the rim is flat and there are no reflections.
            // Otherwise a horizontal gradient runs from the side color to black.
            if (Geometry.RadiusRatio == 0 && !Geometry.HasReflection)
            {
                return new SolidColorBrush(ActualSideColor);
            }
            else
            {
                var brush = new GradientStopCollection();
                brush.Add(new GradientStop() { Color = ActualSideColor, Offset = 0 });
                brush.Add(new GradientStop() { Color = Dark(ActualSideColor, 0), Offset = 1 });
                return new LinearGradientBrush(brush, 0);
            }
        }

        /// <summary>
        /// Scales each channel by brightness/255, so 0 gives black and 255 keeps the color. Alpha is
        /// kept.
        /// </summary>
        private Color Dark(Color c, int brightness)
        {
            return Color.FromArgb(c.A, (byte)(c.R * brightness / 255), (byte)(c.G * brightness / 255), (byte)(c.B * brightness / 255));
        }

        private Color Light(Color c, int whiteness)
        {
            // Adds whiteness to each channel and caps it at 255, keeping alpha. (200,100,50) with
            // 100 gives (255,200,150).
            return Color.FromArgb(c.A, (byte)(Math.Min(255, c.R + whiteness)), (byte)(Math.Min(255, c.G + whiteness)), (byte)(Math.Min(255, c.B + whiteness)));
        }

        #region DataLinks
        internal DataLinks DataLinks
        {
            get;
            private set;
        }

        private object dataSource;
        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                // Forwards to DataLinks only when the value actually changes, so assigning an
                // equal source again does not relink.
                if (!object.Equals(dataSource, value))
                {
                    dataSource = value;
                    DataLinks.SetDataSource(dataSource);
                }
            }
        }
        #endregion // DataLinks

        #region Animator
        FadeInAnimator actualAnimator;
        internal Animator ActualAnimator
        {
            get
            {
                // Made once on first use and reused afterwards. It fades in this segment's Visual.
                if (actualAnimator == null)
                {
                    actualAnimator = new FadeInAnimator()
                        {
                            TargetObject = Visual,
                            BeginTime = 0,
                            Duration = 1000
                        };
                }
                return actualAnimator;
            }
        }
        #endregion
    }
}
