/*
 * Rasterizes shaded, anti-aliased shapes into an in-memory pixel array and hands the result out as
 * a WriteableBitmap, ImageBrush or Canvas. Blocks, bubbles, donut sections, quadrilaterals and
 * convex polygons are all broken into triangles, and every triangle goes through the
 * seven-argument DrawTriangle. That method intersects three edge half-planes row by row into a
 * shared coverage buffer using eight sub-pixel samples, and interpolates a surface normal across
 * the triangle with LinearFunction. RenderScanLine rotates each interpolated normal by
 * RotateTemplate's angle and uses it to look up the light model's matrix. The value it finds
 * lightens or darkens the color before the color is blended into the pixels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    class BitmapBuilder
    {
        /// <summary>
        /// Pixel width and height of the target; the constructor raises both to at least 1.
        /// </summary>
        int nx = 0;
        int ny = 0;
        PixelArray Pixels;
        /// <summary>
        /// Per-row buffer of sub-pixel coverage masks, one byte per column; DrawTriangle rewrites
        /// the whole span it reads on each row before blending, so nothing in it carries over
        /// between rows.
        /// </summary>
        byte[] coverage;

        LightModel lightModel;
        static LightModel defaultLightModel;
        /// <summary>
        /// Light matrix of the model: a value above 0 blends the color toward white and a value
        /// below 0 darkens it, as RenderScanLine applies it.
        /// </summary>
        float[,] templateLight;
        /// <summary>
        /// Center and usable radius of the template in matrix cells, set by InitializePixelData; a
        /// normal component of ±1 maps to center ± rTemplate.
        /// </summary>
        float xcTemplate;
        float ycTemplate;
        float rTemplate;
        /// <summary>
        /// Largest valid indices of the light matrix (GetUpperBound), not its lengths.
        /// </summary>
        int nxTemplate;
        int nyTemplate;

        /// <summary>
        /// Switches the light lookup in RenderScanLine; the four-argument DrawTriangle sets it to
        /// false and nothing in this class sets it back, so every later draw on the instance is
        /// flat-colored.
        /// </summary>
        bool useReflection = true;
        /// <summary>
        /// Rotation applied to normals before the template lookup; cos starts at 1 and sin at 0,
        /// which leaves normals unrotated until RotateTemplate is called.
        /// </summary>
        float sin;
        float cos = 1;
        /// <summary>
        /// Example: 90 degrees gives sin 1 and cos 0, so a normal (1, 0) is looked up as (0, 1).
        /// </summary>
        internal void RotateTemplate(double angleDeg)
        {
            sin = (float)Math.Sin(angleDeg * Math.PI/180);
            cos = (float)Math.Cos(angleDeg * Math.PI/180);
        }
        /// <summary>
        /// All instances share this one default light model, created when the class is first used.
        /// </summary>
        static BitmapBuilder()
        {
            defaultLightModel =new LightModel();
        }
        /// <summary>
        /// Sizes below 1 are raised to 1 so the pixel array and coverage buffer are never empty;
        /// the light template is read once here, so InitializePixelData has to follow the
        /// lightModel assignment.
        /// </summary>
        public BitmapBuilder(int nx, int ny)
        {
            this.nx = Math.Max(1, nx);
            this.ny = Math.Max(1, ny);
            Pixels = new PixelArray(this.nx, this.ny);
            coverage = new byte[this.nx];
            lightModel = defaultLightModel;
            InitializePixelData();
            InvertY=true;
        }

        internal void Clear()
        {
            Pixels.Clear();
        }
        /// <summary>
        /// Stretch.Fill scales the bitmap to the size of whatever element the brush paints, which
        /// need not match Width and Height.
        /// </summary>
        public ImageBrush GetImageBrush()
        {
            ImageBrush brush = new ImageBrush();
            brush.Stretch = Stretch.Fill;
            brush.ImageSource = GetBitmap();
            return brush;
        }

        public Canvas GetCanvas()
        {
            Canvas canvas = new Canvas();
            canvas.Width = nx;
            canvas.Height = ny;
            canvas.Background = GetImageBrush();
            bool debug=false;
            if (debug)
            {
                Rectangle r = new Rectangle();
                r.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Blue);
                r.StrokeThickness = 1;
                r.Width = nx;
                r.Height = ny;
                canvas.Children.Add(r);
            }
            return canvas;
        }

        /// <summary>
        /// Example: a 101 by 101 light matrix gives upper bounds 100, center 50 and radius 48,
        /// leaving two cells between the radius and the matrix edge.
        /// </summary>
        void InitializePixelData()
        {
            templateLight = lightModel.LightMatrix;
            nxTemplate = templateLight.GetUpperBound(0);
            nyTemplate = templateLight.GetUpperBound(1);
            xcTemplate = nxTemplate / 2.0f;
            ycTemplate = nyTemplate / 2.0f;
            rTemplate = xcTemplate - 2;
        }

        public System.Windows.Media.Imaging.BitmapSource GetBitmap()
        {
            // The pixels are converted by PixelArray.GetBitmap, flipped or not according to
            // InvertY.
            WriteableBitmap bmp= Pixels.GetBitmap(InvertY);
            return bmp;
        }

        public int Width
        {
            get
            {
                return nx;
            }
        }
        public int Height
        {
            get
            {
                return ny;
            }
        }

        /// <summary>
        /// True if vertical axis is positive downwards.
        /// </summary>
        public bool InvertY { get; set; }

        /// <summary>
        /// Example: nx 100 gives a block from x 25 to 75 over the full height, the quarters rounded
        /// down by integer division.
        /// </summary>
        public void DrawBlock(System.Windows.Media.Color color, float smoothEdge)
        {
            DrawBlock(color, nx / 4, 3 * nx /4, 0, ny, smoothEdge);
        }
        /// <summary>
        /// Draws a rounded, shaded bar: the corners are swapped into order, then the smoothing
        /// radius is clamped between 0 and half the shorter side. Example: x 0..40, y 0..10,
        /// smoothEdge 8 gives rs 5, so the core spans x 5..35 with zero height, which DrawTriangle
        /// skips as degenerate, and each end becomes a full half-disc.
        /// </summary>
        public void DrawBlock(System.Windows.Media.Color color, float x0, float x1, float y0, float y1, float smoothEdge)
        {
            float auxf;
            if (x0 > x1)
            {
                auxf = x0;
                x0 = x1;
                x1 = auxf;
            }
            if (y0 > y1)
            {
                auxf=y0;
                y0=y1;
                y1=auxf;
            }
            float rs = Math.Max(0,Math.Min(Math.Min(x1-x0, y1-y0)/2, smoothEdge));
            float rs0 = (float)Math.Sqrt(2) / 2;
            // Flat core with zero normals, so it takes the light value at the template center.
            DrawRectangle(color, x0 + rs, x1 - rs, y0 + rs, y1 - rs, 0, 0, 0, 0, 0,0,0,0);
            // Four edge strips whose normals run from 0 on the core side to a unit vector pointing
            // outward at the block's edge; the twelve numbers give the normals at (x0,y0),
            // (x0,y1), (x1,y0) and (x1,y1) in DrawRectangle's order.
            DrawRectangle(color, x0, x0 + rs, y0 + rs, y1 - rs, -1,0,-1,0, 0,0,0,0);
            DrawRectangle(color, x1 - rs, x1, y0 + rs, y1 - rs, 0,0,0,0, 1,0,1,0);
            DrawRectangle(color, x0 + rs, x1 - rs, y1 - rs, y1, 0,0,0,1, 0,0,0,1);
            DrawRectangle(color, x0 + rs, x1 - rs, y0, y0 + rs, 0,-1,0,0, 0,-1,0,0);
            // Quarter bubbles fill the corners; each angle range faces the same way as the two
            // strips it joins, so the rim normals meet without a jump.
            DrawBubbleSection(color, new PointF(x0 + rs, y1 - rs), rs, rs, 90, 180);
            DrawBubbleSection(color, new PointF(x0 + rs, y0 + rs), rs, rs, 180, 270);
            DrawBubbleSection(color, new PointF(x1 - rs, y1 - rs), rs, rs, 0, 90);
            DrawBubbleSection(color, new PointF(x1 - rs, y0 + rs), rs, rs, 270, 360);
        }
        /// <summary>
        /// Splits the axis-aligned rectangle along the diagonal (x0,y0)-(x1,y1), with both halves
        /// in the vertex order DrawTriangle's edge tests count as inside; each corner's normal
        /// comes from its own pair of parameters and is interpolated linearly within each half.
        /// </summary>
        void DrawRectangle
            (Color c,
            float x0, float x1, float y0, float y1,
            float vx00, float vy00,
            float vx01, float vy01,
            float vx10, float vy10,
            float vx11, float vy11)
        {
            DrawTriangle(new PointF(x0, y0),new PointF(x0, y1),new PointF(x1, y1),
                new SizeF(vx00, vy00), new SizeF(vx01, vy01), new SizeF(vx11, vy11),          
                c);
            DrawTriangle(new PointF(x0, y0),new PointF(x1, y1),new PointF(x1, y0),
                new SizeF(vx00, vy00), new SizeF(vx11, vy11), new SizeF(vx10, vy10),
                c);
        }

        public void DrawBubble(Color color, PointF center, float rx, float ry)
        {
            DrawBubbleSection(color, center, rx, ry, 0, 360);
        }

        /// <summary>
        /// Fans n triangles out from the center, each with a zero normal at the center and the unit
        /// vector (cos a, sin a) at the rim, which gives dome-like shading. The step count comes
        /// from Utils.NumberOfApproximationPoints on the larger radius and the sweep; fewer than 2
        /// steps draws nothing. The rim normal is the circle's radial direction even when rx and ry
        /// differ.
        /// </summary>
        public void DrawBubbleSection(Color color, PointF center, float rx, float ry, float angle0Deg, float angle1Deg)
        {
            int n = Utils.NumberOfApproximationPoints(Math.Max(rx, ry), angle1Deg - angle0Deg);

            if (n < 2)
                return;

            float angle0 = (float)(Math.PI * angle0Deg / 180);
            float angle1 = (float)(Math.PI * angle1Deg / 180);
            double da = (angle1 - angle0) / n;
            double a = angle0;

            float cosa = (float)Math.Cos(angle0);
            float sina = (float)Math.Sin(angle0);
            PointF lp = new PointF(center.X + rx * cosa, center.Y + ry * sina);
            PointF cp;
            SizeF cnorm = new SizeF(cosa, sina);
            SizeF cnormLightness;
            for (int i = 0; i < n; i++)
            {
                a += da;
                cosa = (float)Math.Cos(a);
                sina = (float)Math.Sin(a);
                float x = center.X + rx * cosa;
                float y = center.Y + ry * sina;
                cp = new PointF(x, y);
                cnormLightness = new SizeF(cosa, sina);
                // The order center, new point, previous point keeps the slice on the inside of
                // each edge as the angle increases.
                DrawTriangle(center, cp, lp, new SizeF(0, 0), cnormLightness, cnorm, color);
                lp = cp;
                cnorm = cnormLightness;
            }
        }

        /// <summary>
        /// Draws an annular sector as three concentric bands per angular step. The inner smoothing
        /// band's normal runs from pointing at the center to zero, the solid band is flat, and the
        /// outer band's normal runs from zero to pointing outward. Nothing is drawn for a negative
        /// inner radius, an outer radius not above the inner one, an empty or reversed angle range,
        /// or fewer than 2 approximation points.
        /// </summary>
        public void DrawDonutSection(
            Color color, PointF center,
            float innerRadius, float outerRadius,
            float innerSmoothWidth, float outerSmoothWidth,
            float alpha0Deg, float alpha1Deg)
        {
            if (innerRadius < 0 || outerRadius <= innerRadius || alpha1Deg <= alpha0Deg)
                return;
            int n = Utils.NumberOfApproximationPoints(outerRadius, alpha1Deg - alpha0Deg);
            if (n < 2)
                return;

            float alpha0 = (float)(alpha0Deg * Math.PI / 180);
            float alpha1 = (float)(alpha1Deg * Math.PI / 180);
            // n points with n - 1 steps, so the last point lands exactly on alpha1Deg. Example: 0
            // to 90 degrees with n 10 steps by 10 degrees.
            float dAlpha = (alpha1 - alpha0) / (n - 1);

            //correct smooth width if outer and inner radii are too close to each other:
            float solidWidth = outerRadius - innerRadius - (innerSmoothWidth + outerSmoothWidth);
            // When the two bands together are wider than the ring, both are scaled by one factor
            // so they fill it exactly. Example: radii 10 and 16 with bands 4 and 4 give solid -2
            // and ks 6/8 = 0.75, so the bands become 3 and 3 with no solid band.
            if (solidWidth < 0)
            {
                float delta0 = outerRadius - innerRadius;
                float ks = delta0 / (innerSmoothWidth + outerSmoothWidth);
                innerSmoothWidth *= ks;
                outerSmoothWidth *= ks;
                solidWidth = 0;
            }
            float alpha=alpha0;
            PointF outerPointPrev = new PointF();
            PointF innerPointPrev = new PointF();
            PointF smooth0InnerPointPrev = new PointF();
            PointF smooth1OuterPointPrev = new PointF();
            PointF innerPoint = new PointF();
            PointF smooth0InnerPoint = new PointF();
            PointF smooth1OuterPoint = new PointF();
            PointF outerPoint = new PointF();
            SizeF zeroN = new SizeF(0, 0);
            SizeF ntStartPrev = new SizeF();
            SizeF nvStopPrev = new SizeF();
            SizeF ntStop = new SizeF();
            SizeF nvStop = new SizeF();
            for (int i = 0; i < n;i++ )
            {
                float cosAlpha = (float)Math.Cos(alpha);
                float sinAlpha = (float)Math.Sin(alpha);

                innerPoint=new PointF(center.X + innerRadius * cosAlpha, center.Y + innerRadius * sinAlpha);
                smooth0InnerPoint = new PointF(center.X + (innerRadius + innerSmoothWidth) * cosAlpha, center.Y + (innerRadius + innerSmoothWidth) * sinAlpha);
                smooth1OuterPoint = new PointF(center.X + (outerRadius - outerSmoothWidth) * cosAlpha, center.Y + (outerRadius - outerSmoothWidth) * sinAlpha);
                outerPoint = new PointF( center.X + outerRadius * cosAlpha,  center.Y + outerRadius * sinAlpha);

                ntStop = new SizeF(-cosAlpha, -sinAlpha);
                nvStop = new SizeF(cosAlpha, sinAlpha);
                // The first point only seeds the previous values; each later step draws the slice
                // between the previous angle and the current one.
                if (i > 0)
                {
                    if (innerSmoothWidth > 0)
                    {
                        DrawQuadrilateral(innerPoint, smooth0InnerPoint, smooth0InnerPointPrev, innerPointPrev,
                            ntStop, zeroN, zeroN, ntStartPrev, color);
                    }
                    if (solidWidth > 0)
                    {
                        // Solid band: two triangles with zero normals, so it is shaded flat.
                        DrawTriangle(smooth0InnerPoint, smooth1OuterPoint, smooth1OuterPointPrev, zeroN, zeroN, zeroN,
                            color);
                        DrawTriangle(smooth0InnerPoint, smooth1OuterPointPrev, smooth0InnerPointPrev, zeroN, zeroN, zeroN,
                                                 color);
                    }
                    if (outerSmoothWidth > 0)
                    {
                        DrawQuadrilateral(smooth1OuterPoint, outerPoint, outerPointPrev, smooth1OuterPointPrev,
                            zeroN, nvStop, nvStopPrev, zeroN, color);
                    }
                }
                //save values for next pass  
                innerPointPrev = innerPoint;
                // The inner smooth-band point is the previous inner band corner.
                smooth0InnerPointPrev = smooth0InnerPoint;
                smooth1OuterPointPrev = smooth1OuterPoint;
                outerPointPrev = outerPoint;
                ntStartPrev = new SizeF(ntStop.Width, ntStop.Height);
                nvStopPrev = new SizeF(nvStop.Width, nvStop.Height);
                alpha += dAlpha;
            }
        }

        /// <summary>
        /// Four gray strips 10 pixels wide with alpha 200 along the bitmap's borders; every corner
        /// normal is (0, 1), so while reflection is on, the whole frame takes the single light
        /// value at template point (center, center + rTemplate) when unrotated.
        /// </summary>
        public void DrawTestFrame()
        {
            float d = 10;
            System.Windows.Media.Color gray = System.Windows.Media.Color.FromArgb(200, 200, 200, 255);
            DrawRectangle(gray, 0, nx - 1, 0, d,
                0, 1, 0, 1,
                0, 1, 0, 1);
            DrawRectangle(gray, 0, nx-1, ny - d-1, ny-1,
                0, 1, 0, 1,
                0, 1, 0, 1);
            DrawRectangle(gray, 0, d, 0, ny-1,
                0, 1, 0, 1,
                0, 1, 0, 1);
            DrawRectangle(gray, nx-d-1, nx-1, 0, ny-1,
                0, 1, 0, 1,
                0, 1, 0, 1);
        }

        /// <summary>
        /// Flat-colored triangle with zero normals; clearing the reflection flag also turns off
        /// shading for every later draw on this builder.
        /// </summary>
        public void DrawTriangle(PointF p0, PointF p1, PointF p2, Color c)
        {
            SizeF z = new SizeF(0, 0);
            useReflection = false;
            DrawTriangle(p0, p1, p2, z, z, z, c);
        }

        /// <summary>
        /// Splits along the diagonal p0-p2, so the four points must run in order around the shape,
        /// in the winding DrawTriangle treats as inside; each vertex keeps its own normal.
        /// </summary>
        public void DrawQuadrilateral(PointF p0, PointF p1, PointF p2, PointF p3,
            SizeF v0, SizeF v1, SizeF v2, SizeF v3,
            Color c)
        {
            DrawTriangle(p0, p1, p2, v0, v1, v2, c);
            DrawTriangle(p0, p2, p3, v0, v2, v3, c);
        }

        /// <summary>
        /// Fan triangulation from points[0], which is correct only for convex outlines; fewer than
        /// 3 points draws nothing, and one normal v at every vertex gives the polygon a single
        /// shade.
        /// </summary>
        public void DrawConvexPolygon(PointF[] points, SizeF v, Color color)
        {
            for (int i = 2; i < points.Length; i++)
            {
                DrawTriangle(
                    points[0], points[i-1], points[i],
                    v, v, v,
                    color);
            }
        }

        public void DrawConvexPolygon(Point[] points, SizeF v, Color color)
        {
            for (int i = 2; i < points.Length; i++)
            {
                DrawTriangle(
                    (PointF)points[0], 
                    (PointF)points[i-1], 
                    (PointF)points[i],
                    v, v, v,
                    color);
            }
        }


        /// <summary>
        /// z part of a unit normal whose x and y are v, and 0 when the length of v is 1 or more.
        /// Example: v (0.6, 0) gives sqrt(1 - 0.36) = 0.8.
        /// </summary>
        float ZCoord(SizeF v)
        {
            return (float)Math.Sqrt(1 - Math.Min(1, v.Width * v.Width + v.Height * v.Height));
        }

        /// <summary>
        /// Returns x and y of the vector (v, z) scaled to length 1. Example: v (3, 0) and z 4 give
        /// length 5 and (0.6, 0).
        /// </summary>
        SizeF MakeUnit(SizeF v, float z)
        {
            float k = (float)Math.Sqrt(v.Width * v.Width + v.Height * v.Height + z * z);
            return new SizeF(v.Width / k, v.Height / k);
        }

        /// <summary>
        /// Draw triangle filled with subpixel accuracy
        /// </summary>
        /// <param name="v0">Projections of this vector onto coordinate axes define the values of X and Y of normalized normal towards outside the surface at point p0.</param>
        /// <param name="v1">(same as above, applied to point p1)</param>
        public void DrawTriangle(PointF p0, PointF p1, PointF p2, SizeF v0, SizeF v1, SizeF v2, Color c)
        {
            // A zero-length edge means a triangle with no area, and it is skipped.
            if (p0.Distance(p1) == 0 || p1.Distance(p2) == 0 || p2.Distance(p0) == 0)
                return;
            // z parts of the three vertex normals, by the same formula as ZCoord.
            float w0 = (float)Math.Sqrt(1 - Math.Min(1, v0.Width * v0.Width + v0.Height * v0.Height));
            float w1 = (float)Math.Sqrt(1 - Math.Min(1, v1.Width * v1.Width + v1.Height * v1.Height));
            float w2 = (float)Math.Sqrt(1 - Math.Min(1, v2.Width * v2.Width + v2.Height * v2.Height));

            // One half-plane per directed edge: a sample is inside the triangle only if it lies on
            // the positive side of the normal (dy, -dx) of all three edges. With y growing
            // downward, (0,0), (0,1), (1,1) is an inside order, and the reverse order leaves every
            // sample uncovered.
            SemiPlaneScanLineCoverage cover0 = new SemiPlaneScanLineCoverage(nx, ny, p0, p1);
            SemiPlaneScanLineCoverage cover1 = new SemiPlaneScanLineCoverage(nx, ny, p1, p2);
            SemiPlaneScanLineCoverage cover2 = new SemiPlaneScanLineCoverage(nx, ny, p2, p0);

            // Affine interpolation of the normal's x and y over the triangle's plane, so values
            // can be read at any pixel, including span ends that lie slightly outside the
            // triangle.
            LinearFunction fx = new LinearFunction(p0, p1, p2, v0.Width, v1.Width, v2.Width);
            LinearFunction fy = new LinearFunction(p0, p1, p2, v0.Height, v1.Height, v2.Height);
            LinearFunction fz = new LinearFunction(p0, p1, p2, w0, w1, w2);

            // Row range runs from the vertices' lowest y truncated to int through the highest y
            // plus 1, clipped to the bitmap's rows.
            int startY = (int)Math.Min(p0.Y, Math.Min(p1.Y, p2.Y));
            int stopY = (int)(Math.Max(p0.Y, Math.Max(p1.Y, p2.Y))+1);

            startY = Math.Max(0, startY);
            stopY = Math.Min(ny - 1, stopY);

            for (int iy = startY; iy <= stopY; iy++)
            {
                // Each row starts with the full width as the candidate span, and every edge's
                // MoveTo can only narrow it.
                int x0pCombined=0;
                int x0fCombined=0;
                int x1fCombined=nx-1;
                int x1pCombined=nx-1;

                cover0.MoveTo(iy, ref x0pCombined, ref x0fCombined, ref x1fCombined, ref x1pCombined);
                cover1.MoveTo(iy, ref x0pCombined, ref x0fCombined, ref x1fCombined, ref x1pCombined);
                cover2.MoveTo(iy, ref x0pCombined, ref x0fCombined, ref x1fCombined, ref x1pCombined);

                // Order matters: the first edge overwrites the buffer across the span, clearing
                // masks from earlier rows or triangles, and the other two AND their masks in,
                // leaving only samples inside all three edges.
                cover0.GetCoverage(x0pCombined, x1pCombined, coverage, false);
                cover1.GetCoverage(x0pCombined, x1pCombined, coverage, true);
                cover2.GetCoverage(x0pCombined, x1pCombined, coverage, true);

                // Because fx and fy are affine, their values at the span ends are enough;
                // RenderScanLine interpolates linearly between them with no loss.
                float v0x = fx.ValueAt(x0pCombined, iy);
                float v0y = fy.ValueAt(x0pCombined, iy);
                float v0z = fz.ValueAt(x0pCombined, iy);
                float v1x = fx.ValueAt(x1pCombined, iy);
                float v1y = fy.ValueAt(x1pCombined, iy);
                float v1z = fz.ValueAt(x1pCombined, iy);

                RenderScanLine(iy, x0pCombined, x1pCombined, c, new SizeF(v0x,v0y), new SizeF(v1x, v1y), coverage);
            }
        }

        /// <summary>
        /// Shades pixels x0..x1 of row y. The two end normals are rotated by the template angle,
        /// mapped to template coordinates center + normal × rTemplate, clamped inside the matrix
        /// and stepped linearly across the span. Each pixel's template value tints the color, and
        /// Pixels.CoverBy blends the result using the color's alpha and the pixel's coverage mask.
        /// </summary>
        void RenderScanLine(int y, int x0, int x1, Color color, SizeF v0, SizeF v1, byte[] coverage)
        {
            float v0cx = v0.Width * cos - v0.Height * sin;
            float v0cy = v0.Width * sin + v0.Height * cos;
            float v1cx = v1.Width * cos - v1.Height * sin;
            float v1cy = v1.Width * sin + v1.Height * cos;
            float a = 0;
            float r = 0;
            float g = 0;
            float b = 0;
            byte c = 0;

            float delta = 0;
            float x0t = xcTemplate + (v0cx - 0) * rTemplate;
            float y0t = ycTemplate + (v0cy - 0) * rTemplate;
            float x1t = xcTemplate + (v1cx - 0) * rTemplate;
            float y1t = ycTemplate + (v1cy - 0) * rTemplate;
            // Clamping to 0.01 .. nxTemplate - 1.01 keeps the floored indices between 0 and
            // nxTemplate - 2.
            x0t = Math.Max(0.01f, Math.Min(nxTemplate-1.01f, x0t));
            x1t = Math.Max(0.01f, Math.Min(nxTemplate-1.01f, x1t));
            y0t = Math.Max(0.01f, Math.Min(nxTemplate-1.01f, y0t));
            y1t = Math.Max(0.01f, Math.Min(nxTemplate-1.01f, y1t));
            // A one-pixel span keeps delta at 0 and uses the start normal.
            if (x0 != x1)
                delta = 1.0f / Math.Abs(x1 - x0);

            float cA = color.A / 255.0f;
            float cR = color.R / 255.0f;
            float cG = color.G / 255.0f;
            float cB = color.B / 255.0f;
            
            float xt = x0t;
            float yt = y0t;
            float dxt = delta * (x1t - x0t);
            float dyt = delta * (y1t - y0t);

            for (int ix = x0; ix <= x1; ix++)
            {
                if (useReflection)
                {
                    int xtInt = (int)Math.Floor(xt);
                    int ytInt = (int)Math.Floor(yt);
                    float reflectiveCoverage = templateLight[xtInt, ytInt];
                    // Positive light blends toward white and negative light scales toward black.
                    // Example: a channel of 0.2 with light 0.5 gives 0.5 + 0.5 × 0.2 = 0.6, and
                    // with light -0.25 it gives 0.75 × 0.2 = 0.15.
                    if (reflectiveCoverage > 0)
                    {
                        float ncc = 1 - reflectiveCoverage;
                        r = reflectiveCoverage + ncc * cR;
                        g = reflectiveCoverage + ncc * cG;
                        b = reflectiveCoverage + ncc * cB;
                    }
                    else
                    {
                        float k = 1 + reflectiveCoverage;
                        r = k * cR;
                        g = k * cG;
                        b = k * cB;
                    }
                }
                else
                {
                    r = cR;
                    g = cG;
                    b = cB;
                }
                // Lighting never changes alpha; partial edge coverage reaches the pixel only
                // through the mask c.
                a = cA;
                c = coverage[ix];

                Pixels.CoverBy(ix, y, a, r, g, b, c);
                xt += dxt;
                yt += dyt;
            }
        }

        /// <summary>
        /// Merges the other builder's pixels in place, at the same coordinates, through
        /// PixelArray.Ovelay.
        /// </summary>
        internal void DrawRasterImage(BitmapBuilder bmb)
        {
            Pixels.Ovelay(bmb.Pixels); 
        }

        /// <summary>
        /// Zero offsets go to the whole-array overlay; otherwise the copy is cut off at this
        /// builder's right and bottom edges. Example: a 50-pixel-wide source at xOffset 100 on a
        /// 120-pixel target copies 20 columns.
        /// </summary>
        internal void DrawRasterImage(BitmapBuilder bmb, int xOffset, int yOffset)
        {
            if (xOffset == 0 && yOffset == 0)
            {
                DrawRasterImage(bmb);
                return;
            }
            int nx = Math.Min(bmb.nx, this.nx - xOffset);
            int ny = Math.Min(bmb.ny, this.ny - yOffset);
            for (int iX=0;iX<nx;iX++)
            {
                int nX = iX + xOffset;
                for (int iY = 0; iY <ny; iY++)
                {
                    Pixel p = bmb.Pixels[iX, iY];
                    // Pixels with no coverage are skipped; a fully covered, opaque pixel replaces
                    // the target, and any other pixel is blended with CoverBy.
                    if (p.C != 0)
                    {//If a is 1, data is opaque. If it is 0, data is transparent.
                        int nY = iY + yOffset;
                        if (p.C == 255 && p.A > .999)
                            Pixels.Assign(nX, nY, p);
                        else
                            Pixels.CoverBy(nX, nY, p.A, p.R, p.G, p.B, p.C);
                    }
                }
            }
        }


        /// <summary>
        /// Class to compute coverage of a pixel by a semiplane.
        /// </summary>
        class SemiPlaneScanLineCoverage
        {
            /// <summary>
            /// offsets of semipixel centers minus linear function
            /// </summary>
            float[] subOffset;
            /// <summary>
            /// Start point of the edge and its unit normal (dy, -dx); a zero-length edge leaves the
            /// normal at 0.
            /// </summary>
            float P0x;
            float P0y;
            float NormX;
            float NormY;
            int nx;
            int ny;

            /// <summary>
            /// Coverage is constant to the left of //X0P.
            /// </summary>
            int p0;
            /// <summary>
            /// Coverage cpmprises partial coverage and interpolated coverage to the left of //X0F.
            /// </summary>
            int f0;
            /// <summary>
            /// Coverage is interpolated (due to pixel boundary effects) between //X0F and //X1F
            /// </summary>
            int f1;
            /// <summary>
            /// Coverage is constant (1) to the left of //X1F.
            /// </summary>
            int p1;
            /// <summary>
            /// NormY / NormX, or 0 for a horizontal edge. T0x and T1x are the smaller and larger x
            /// where the edge line crosses the current row's two boundaries. auxs holds the edge
            /// function at the corner of column 0 of that row.
            /// </summary>
            float NormYByNormX;
            float T0x;
            float T1x;
            float auxs;

            /// <summary>
            /// Precomputes, for each of the 8 sub-pixel samples, the value the edge function at a
            /// pixel's corner must reach for that sample to lie on the positive side of the edge.
            /// </summary>
            internal SemiPlaneScanLineCoverage(int nx, int ny, PointF P0, PointF P1)
            {
                this.nx = nx;
                this.ny = ny;
                P0x = P0.X;
                P0y = P0.Y;
                subOffset = new float[8];
                NormX = P1.Y - P0y;
                NormY = P0x - P1.X;
                float l = (float)Math.Sqrt(NormX * NormX + NormY * NormY);
                if (l > 0)
                {
                    NormX /= l;
                    NormY /= l;
                }
                else
                {
                    NormX = 0;
                    NormY = 0;
                }
                NormYByNormX = NormX != 0 ? NormY / NormX : 0;

                for (int i = 0; i < 8; i++)
                { //values of line function when the pixel wholly covers line's support
                    // A sample at (ix + subPxlX + 0.5, iy + subPxlY + 0.5) is inside when (ix -
                    // P0x)·NormX + (iy - P0y)·NormY ≥ subOffset[i], which is the test
                    // ComputeCoverage performs.
                    subOffset[i] = (float)(-(Pixel.subPxlX[i] + 0.5) * NormX - (Pixel.subPxlY[i] + 0.5) * NormY);
                }
            }

            /// <param name="x0pCombined">caller provides interval [x0pCombined, x1pCombined],</param>
            /// <param name="x1pCombined">beyond which already-computed inputs are full coverage</param>
            /// <returns>false when y is outside the support of the function</returns>
            internal bool MoveTo(int iy, ref int x0pCombined, ref int x0fCombined, ref int x1fCombined, ref int x1pCombined)
            {
                // Rows past the bottom of the bitmap are rejected before any state is updated.
                if (iy >= ny)
                    return false;
                auxs = -P0x * NormX + (iy - P0y) * NormY;
                // Sloped edge: with NormX > 0 the inside lies to the right, so pixels left of T0x
                // are out and those from T1x + 1 on are full; with NormX < 0 this is mirrored.
                // Example: edge (2,0) to (6,4) has normal (0.707, -0.707) and ratio -1. On row 0
                // that gives T0x 2 and T1x 3, so p0 is 2 and f0 is 4: pixels 2 and 3 are sampled
                // and pixels from 4 on are full.
                if (NormX != 0)
                {
                    if (NormYByNormX > 0)
                    {
                        T0x = P0x - ((iy + 1) - P0y) * NormYByNormX;
                        T1x = T0x + NormYByNormX;
                    }
                    else
                    {
                        T1x = P0x - ((iy + 1) - P0y) * NormYByNormX;
                        T0x = T1x + NormYByNormX;
                    }
                    
                    if (NormX > 0)
                    {
                        p0 = (int)T0x;
                        f0 = (int)(T1x + 1);
                        f1 = p1 = nx -1;
                    }
                    else
                    {
                        p0 = f0 = 0;
                        f1 = (int)(T0x - 1);
                        p1 = (int)T1x;
                    }
                    // Left bounds take the largest value and right bounds the smallest, giving the
                    // intersection of all edges seen so far.
                    x0pCombined = Math.Max(x0pCombined, p0);
                    x0fCombined = Math.Max(x0fCombined, f0);
                    x1fCombined = Math.Min(x1fCombined, f1);
                    x1pCombined = Math.Min(x1pCombined, p1);
                }
                else
                {
                    // Horizontal edge: the signed distance of the row's center from the line
                    // decides the whole row. More than half a pixel inside makes the row full,
                    // more than half a pixel outside makes it empty, and anything in between has
                    // every pixel sampled.
                    float s = (iy + 0.5f - P0y) * NormY;
                    if (s > 0.5)
                    {//function is positive, so everything is covered
                        p0 = f0 = 0;
                        p1 = f1 = nx - 1;
                    }
                    else if (s < -0.5)
                    { //function is negative, so nothing is covered
                        p0 = f0 = nx; p1 = f1 = -1;
                        return false;
                    }
                    else
                    {//part in, part out, so part of pixels are covered
                        // Partial row: f0 = nx and f1, p1 beyond nx send every column of the
                        // caller's span through ComputeCoverage.
                        p0 = 0; f0 = nx; 
                        f1 = nx + 1; p1 = nx + 1;
                        x0fCombined = nx + 1;
                        x1fCombined = nx + 1;
                    }
                }
                return true;
            }

            internal int X0P
            {
                get
                {
                    return p0;
                }
            }
            internal int X0F
            {
                get
                {
                    return f0;
                }
            }
            internal int X1F
            {
                get
                {
                    return f1;
                }
            }
            internal int X1P
            {
                get
                {
                    return p1;
                }
            }
            /// <param name="combine">true if coverage should be combined (and) with caller's values, false if coverage should be overwritten (except for regions between P0X and f0, and between f1 and P1X)</param>
            internal void GetCoverage(int x0, int x1, byte[] coverage, bool combine)
            {

                // Walks the span once through five regions: before p0 is outside (0), up to f0 is
                // sampled, through f1 is full, through p1 is sampled, then outside again up to x1.
                // In combine mode full pixels are left untouched, since ANDing with 255 would
                // change nothing, and sampled pixels are ANDed into the existing mask.
                int i=x0;
                for (;i < p0; i++)
                    coverage[i] = 0;


                for (; i < f0 && i <= x1; i++)
                {
                    if (combine)
                    {
                        coverage[i] &= ComputeCoverage(i);
                    }
                    else
                    {
                        coverage[i] = ComputeCoverage(i);
                    }
                }

                for (; i <= f1 && i <= x1; i++)
                {
                    if(!combine)
                        coverage[i] = 255;
                }

                for (; i <= p1 && i <= x1; i++)
                {

                    if (combine)
                    {
                        coverage[i] &= ComputeCoverage(i);
                    }
                    else
                    {
                        coverage[i] = ComputeCoverage(i);
                    }
                }

                for (; i <= x1; i++)
                    coverage[i] = 0;

            }

            /// <summary>
            /// Compute coverage of pixel of index ix
            /// </summary>
            byte ComputeCoverage(int ix)
            {
                byte res = 0;
                // Edge function at the pixel's corner; each sample whose threshold it reaches adds
                // its Pixel.covMask bit.
                float sx = ix * NormX + auxs;
                for (int i = 0; i < 8; i++)
                    if (sx >= subOffset[i])//crossing pixel sides?
                        res |= Pixel.covMask[i];

                return res;
            }
        }
        
        /// <summary>
        /// Affine function f(x, y) = f0 + a(x - P0x) + b(y - P0y) that takes the given values at
        /// three points; a and b come from inverting the 2×2 matrix of edge vectors p1 - p0 and p2
        /// - p0. Example: points (0,0), (1,0), (0,1) with values 0, 1, 0 give D 1, a 1 and b 0, so
        /// ValueAt(x, y) is x. Collinear points give D 0 and the constant f0.
        /// </summary>
        struct LinearFunction
        {
            float P0x;
            float P0y;
            float f0;
            float a, b, c;
            bool singular;
            internal LinearFunction(PointF p0, PointF p1, PointF p2, float f0, float f1, float f2)
            {
                P0x = p0.X;
                P0y = p0.Y;
                this.f0 = f0;
                float P01x = p1.X - p0.X;
                float P02x = p2.X - p0.X;
                float P01y = p1.Y - p0.Y;
                float P02y = p2.Y - p0.Y;
                float D = P01x * P02y - P02x * P01y;
                singular = D == 0;
                if (singular)
                {
                    a = 0;
                    b = 0;
                    c = 0;
                    return;
                }
                else
                {
                    float i00 = P02y / D;
                    float i01 = -P01y / D;
                    float i10 = -P02x / D;
                    float i11 = P01x / D;

                    a = i00 * (f1 - f0) + i01 * (f2 - f0);
                    b = i10 * (f1 - f0) + i11 * (f2 - f0);
                    c = f0 - a * p0.X - b * p0.Y;
                }
            }

            internal float ValueAt(float x, float y)
            {
                return f0 + a * (x - P0x) + b * (y - P0y);
            }

            /// <returns>true if the P0, P1 and P2, which define the
            /// function, are aligned (singular).</returns>
            internal bool IsSingular()
            {
                return singular;
            }

        }
    }
}
