/*
 * Builds the 3D donut slice from four parallel point lists and renders its faces piece by piece on
 * canvases supplied by the caller. CreatePolygons fills the lists with device points for the inner
 * and outer radius at the top and bottom of the rim, and must run before any Render method. The
 * lists must also be filled before the hit-test polygon is built. The top ring, the end caps, the
 * curved walls and the shadow are drawn by separate methods, so the caller chooses their order.
 * farPart picks which wall and which caps a call draws. BuildMainVisual adds nothing here.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using ComponentArt.Silverlight.DataVisualization.Common;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Visual builder for 3D donut-like data points
    /// </summary>
    internal class DataPointDonut3DVisualBuilder : DataPointVisualBuilder
    {
        /// <summary>
        /// Cached top-face ring; built lazily by HitTestPolygon and rebuilt every time
        /// CreatePolygons runs.
        /// </summary>
        MultiPolygon hitTestPolygon;
        double e = 4d;
        /// <summary>
        /// Inner and outer top edges (radius R0 and R1 at height pieThickness); entries share an
        /// index with the bottom lists below.
        /// </summary>
        Collection<Point> topPolygon1 = new Collection<Point>();
        Collection<Point> topPolygon2 = new Collection<Point>();
        /// <summary>
        /// Inner and outer bottom edges (radius R0 and R1 at height 0).
        /// </summary>
        Collection<Point> botPolygon1 = new Collection<Point>();
        Collection<Point> botPolygon2 = new Collection<Point>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointDonut3DVisualBuilder"/> class.
        /// </summary>
        /// <param name="dataPoint">The owning data point.</param>
        internal DataPointDonut3DVisualBuilder(DataPoint dataPoint)
            : base(dataPoint) { }

        /// <summary>
        /// Only delegates to the base preparation.
        /// </summary>
        internal override void PrepareForBuilding()
        {
            base.PrepareForBuilding();
        }

        internal override void BuildMainVisual()
        {
        }

        internal override MultiPolygon HitTestPolygon()
        {
            // If CreatePolygons has not run yet, this builds the ring from whatever the lists
            // hold, which may be nothing.
            if (hitTestPolygon == null)
            {
                CreateHitTestPolygon();
            }

            return hitTestPolygon;
        }

        /// <summary>
        /// Returns the device x of the points at angles 180 and 0 on the outer or inner radius,
        /// giving the horizontal span over which the wall gradient runs.
        /// </summary>
        internal void GetGradientRange(bool outerSide, out double x0, out double x1)
        {
            ChartCoordinatesMapping pieMapping = Series.CoordinatesMapping;
            double R0 = DataPoint.R0;
            double R1 = DataPoint.R1;
            double a = (DataPoint.ActualAngle0 + DataPoint.ActualAngle1) * 0.5;
            Point p0 = pieMapping.PieDevicePoint(outerSide ? R1 : R0, 180, 0, a, DataPoint.Shift);
            Point p1 = pieMapping.PieDevicePoint(outerSide ? R1 : R0, 0, 0, a, DataPoint.Shift);
            x0 = p0.X;
            x1 = p1.X;
        }

        /// <summary>
        /// Only the given angles that fall within [ActualAngle0, ActualAngle1] are used, in list
        /// order, so the caller's angle list sets both resolution and direction. All four lists
        /// gain one point per kept angle and keep equal counts.
        /// </summary>
        internal void CreatePolygons(Collection<double> angles)
        {
            double a0 = DataPoint.ActualAngle0;
            double a1 = DataPoint.ActualAngle1;
            topPolygon1.Clear();
            topPolygon2.Clear();
            botPolygon1.Clear();
            botPolygon2.Clear();
            ChartCoordinatesMapping pieMapping = Series.CoordinatesMapping;
            double R0 = DataPoint.R0;
            double R1 = DataPoint.R1;
            double pieThickness = pieMapping.ActualPieThickness;
            double a = (DataPoint.ActualAngle0 + DataPoint.ActualAngle1) * 0.5;
            double shift = DataPoint.Shift;

            for (int i = 0; i < angles.Count; i++)
            {
                double angle = angles[i];
                if (a0 <= angle && angle <= a1)
                {
                    // Every point uses the slice's mid-angle and shift, so an exploded slice moves
                    // as one piece.
                    Point p_bot_2 = pieMapping.PieDevicePoint(R0, angles[i], 0, a, shift);
                    Point p_top_2 = pieMapping.PieDevicePoint(R0, angles[i], pieThickness, a, shift);
                    Point p_top_3 = pieMapping.PieDevicePoint(R1, angles[i], pieThickness, a, shift);
                    Point p_bot_3 = pieMapping.PieDevicePoint(R1, angles[i], 0, a, shift);
                    topPolygon1.Add(p_top_2);
                    topPolygon2.Add(p_top_3);
                    botPolygon1.Add(p_bot_2);
                    botPolygon2.Add(p_bot_3);
                }
            }
            // Rebuilds the hit-test ring so it matches the new top edges.
            CreateHitTestPolygon();
        }

        /// <summary>
        /// The top face is the inner top edge forward followed by the outer top edge backward,
        /// giving one closed ring sector.
        /// </summary>
        internal void RenderPointTop(Canvas canvas)
        {
            // Render top polygon:
            PointCollection topPolygon = new PointCollection();
            int n = topPolygon1.Count - 1;

            for (int i = 0; i <= n; i++)
            {
                topPolygon.Add(topPolygon1[i]);
            }

            // Reading topPolygon2 from its end closes the outline without crossing; n comes from
            // topPolygon1, which CreatePolygons keeps the same length.
            for (int i = 0; i <= n; i++)
            {
                topPolygon.Add(topPolygon2[n - i]);
            }

            Color faceColor = DataPoint.ActualColor;

            // Stroking in the fill colour with width 1 widens the face by half a pixel on each
            // side.
            Brush brush = new SolidColorBrush(faceColor);
            UIElementCollection cs = canvas.Children;
            cs.Add(new Polygon()
                {
                    Points = topPolygon,
                    Fill = brush,
                    Stroke = brush,
                    StrokeThickness = 1d
                });
        }

        /// <summary>
        /// Draws the flat radial end caps at the first (index 0) and last (index n) angle. Whether
        /// a cap belongs to the far or the near pass depends on which way the outer top edge moves
        /// in x next to that end, and on whether the outer point lies right or left of the inner
        /// point there.
        /// </summary>
        internal void RenderPointSide(Canvas canvas, bool farPart)
        {
            // Render side polygons:
            // Nothing to render in 0-thickness rims
            if (topPolygon2.Count < 2) return;

            int n = topPolygon1.Count - 1;
            // Far pass: a cap is drawn where the outer edge runs leftward away from the end.
            if (farPart)
            {
                if (topPolygon2[0].X > topPolygon2[1].X)
                #region Side transformation:
                {
                    if (topPolygon2[0].X > topPolygon1[0].X)
                    {
                        RenderDataPointSide(canvas, topPolygon1[0], topPolygon2[0], botPolygon2[0], botPolygon1[0]);
                    }
                }
                #endregion

                if (topPolygon2[n - 1].X > topPolygon2[n].X)
                #region Side transformation:
                {
                    if (topPolygon1[n].X > topPolygon2[n].X)
                    {
                        RenderDataPointSide(canvas, topPolygon1[n], topPolygon2[n], botPolygon2[n], botPolygon1[n]);
                    }
                }
                #endregion
            }
            else
            {
                // Near pass: the start cap is drawn when the outer edge moves right from index 0
                // and the outer corner lies right of the inner one.
                if (topPolygon2[0].X < topPolygon2[1].X)
                    #region Side transformation:
                {
                    if (topPolygon1[0].X < topPolygon2[0].X)
                    {
                        RenderDataPointSide(canvas, topPolygon1[0], topPolygon2[0], botPolygon2[0], botPolygon1[0]);
                    }
                }
                #endregion

                if (topPolygon2[n - 1].X < topPolygon2[n].X)

                #region Side transformation:
                {
                    if (topPolygon1[n].X > topPolygon2[n].X)
                    {
                        RenderDataPointSide(canvas, topPolygon1[n], topPolygon2[n], botPolygon2[n], botPolygon1[n]);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Splits a curved wall into runs where the outer top edge keeps moving one way in x. Runs
        /// moving left are drawn on the far pass and runs moving right on the near pass. Each run
        /// becomes its own polygon.
        /// </summary>
        internal void RenderPointFront(Canvas canvas, bool farPart)
        {
            #region Front transformation:
            if (topPolygon2.Count < 2) return;
            int n = topPolygon2.Count - 1;
            // The far pass draws the inner wall (radius R0) and the near pass draws the outer wall
            // (radius R1), while the run test always reads the outer top edge.
            Collection<Point> S1 = farPart ? topPolygon1 : topPolygon2;
            Collection<Point> S2 = farPart ? botPolygon1 : botPolygon2;
            Collection<Point> contour = new Collection<Point>();
            int j;
            // The loop variable advances to j, so the next run starts where the previous scan
            // stopped; if the first step already fails the test, nothing is added and i moves on
            // by one.
            for (int i = 0; i < n; i = j)
            {
                j = i + 1;
                // && binds tighter than ||, so this reads as (farPart and x decreasing) or (near
                // part and x increasing).
                while (farPart && topPolygon2[j].X < topPolygon2[j - 1].X ||
                       !farPart && topPolygon2[j].X > topPolygon2[j - 1].X)
                {
                    if (contour.Count == 0)
                    {
                        contour.Add(S1[j - 1]);
                    }

                    contour.Add(S1[j]);

                    if (j == n)
                    {
                        break;
                    }
                    j++;
                }

                // The top edge of the run is followed by the bottom edge walked back from j to i,
                // which closes the outline before it is drawn and the buffer is cleared.
                if (contour.Count > 0)
                {
                    for (int k = j; k >= i; k--)
                    {
                        contour.Add(S2[k]);
                    }
                    RenderDataPointFront(canvas, contour, farPart);
                    contour.Clear();
                }
            }
            #endregion
        }

        /// <summary>
        /// Each cap is the quad top inner, top outer, bottom outer, bottom inner, filled with the
        /// slice colour darkened by a brightness shift of -0.2.
        /// </summary>
        internal void RenderDataPointSide(Canvas canvas,
                                          Point P0, Point P1,
                                          Point P2, Point P3)
        {
            Color faceColor = DataPoint.ActualColor;

            PointCollection visibleSidePolygon = new PointCollection();
            visibleSidePolygon.Add(P0);
            visibleSidePolygon.Add(P1);
            visibleSidePolygon.Add(P2);
            visibleSidePolygon.Add(P3);

            ColorShift cs = new ColorShift() { BrightnessShift = -0.2 };
            Polygon m_activeSide = new Polygon()
                {
                    Points = visibleSidePolygon,
                    Fill = new SolidColorBrush(cs.ApplyOn(faceColor))
                };

            canvas.Children.Add(m_activeSide);
        }

        /// <summary>
        /// Builds a horizontal gradient in absolute device x from one of two colour-shift stop
        /// specifications applied to the slice colour.
        /// </summary>
        private Brush GetDataPointGradient(bool frontSide, bool farPart)
        {
            Color faceColor = DataPoint.ActualColor;
            ColorShiftStopCollection cssc;
            if (frontSide)
            {
                cssc = new ColorShiftStopCollection("12 B-20 27 B60 S50 45 75 B-30 S25 100 B-30 S-40");
            }
            else
            {
                cssc = new ColorShiftStopCollection("12 B-20 27 B100 S50 45 75 B-30 S25 100 B-30 S-40");
            }

            GradientStopCollection gsc = cssc.GradientStopCollection(faceColor);

            double x0;
            double x1;
            // The far pass spans the inner radius and the near pass the outer one, matching the
            // wall RenderPointFront picks.
            GetGradientRange(!farPart, out x0, out x1);
            // The far pass swaps the start and end points, so its gradient runs in the opposite
            // direction to the near pass.
            LinearGradientBrush lgb = new LinearGradientBrush()
            {
                GradientStops = gsc,
                StartPoint = new Point(farPart ? x1 : x0, 0),
                EndPoint = new Point(farPart ? x0 : x1, 0),
                MappingMode = BrushMappingMode.Absolute
            };
            return lgb;
        }

        private void RenderDataPointFront(Canvas canvas, Collection<Point> contour, bool farPart)
        {
            PointCollection frontPolygon = new PointCollection();
            for (int i = 0; i < contour.Count; i++)
            {
                frontPolygon.Add(contour[i]);
            }

            Brush brush = GetDataPointGradient(true, farPart);
            Polygon frontSide = new Polygon()
                {
                    Points = frontPolygon,
                    Fill = brush,
                    Stroke = brush,
                    StrokeThickness = 1d,
                    StrokeLineJoin = PenLineJoin.Bevel
                };

            canvas.Children.Add(frontSide);
        }

        /// <summary>
        /// Builds one gray polygon from the inner bottom edge forward and the outer bottom edge
        /// backward, offset by (2, -1); a null canvas draws nothing.
        /// </summary>
        internal void RenderShadow(Canvas shadowCanvas)
        {
            if (shadowCanvas != null)
            {
                //Shadow offset
                double dx = 2;
                double dy = -1;

                Polygon shadowPolygon = new Polygon()
                {
                    Fill = new SolidColorBrush(Colors.Gray)
                };

                for (int i = 0; i < botPolygon1.Count; i++) //Back
                {
                    Point p = botPolygon1[i];
                    shadowPolygon.Points.Add(new Point(p.X + dx, p.Y + dy));
                }

                for (int i = 0; i < botPolygon2.Count; i++) //Cut
                {
                    Point p = botPolygon2[botPolygon2.Count - i - 1];
                    shadowPolygon.Points.Add(new Point(p.X + dx, p.Y + dy));
                }

                shadowCanvas.Children.Add(shadowPolygon);
            }
        }

        /// <summary>
        /// Reads the thickness from the series, while CreatePolygons takes it from the series
        /// coordinate mapping.
        /// </summary>
        internal double PieThickness
        {
            get { return Series.ActualPieThickness; }
        }

        /// <summary>
        /// The ring follows the same outline as RenderPointTop (inner top forward, outer top
        /// reversed), so hits are tested against the top face only.
        /// </summary>
        private void CreateHitTestPolygon()
        {
            SinglePolygon spg = new SinglePolygon();

            for (int i = 0; i < topPolygon1.Count; i++)
            {
                Point p = topPolygon1[i];
                spg.Add(new Point(p.X, p.Y));
            }

            for (int i = 0; i < topPolygon2.Count; i++)
            {
                Point p = topPolygon2[topPolygon2.Count - i - 1];
                spg.Add(new Point(p.X, p.Y));
            }

            hitTestPolygon = new MultiPolygon(spg);
        }

        /// <summary>
        /// xRelative blends the radius from R0 to R1 and yRelative blends the angle from
        /// ActualAngle0 to ActualAngle1; z is passed through as the height, with the slice's
        /// mid-angle and shift as for the polygons.
        /// </summary>
        internal override Point Relative2Device(double xRelative, double yRelative, double z)
        {
            ChartCoordinatesMapping pieMapping = Series.CoordinatesMapping;

            double R0 = DataPoint.R0;
            double R1 = DataPoint.R1;
            double a = (DataPoint.ActualAngle0 + DataPoint.ActualAngle1) * 0.5;
            double shift = DataPoint.Shift;
            double r = xRelative * R1 + (1 - xRelative) * R0;
            double a2 = yRelative * DataPoint.ActualAngle1 + (1 - yRelative) * DataPoint.ActualAngle0;

            return pieMapping.PieDevicePoint(r, a2, z, a, shift);
        }
    }
}
