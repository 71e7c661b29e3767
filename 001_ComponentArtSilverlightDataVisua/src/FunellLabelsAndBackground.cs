using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The FunellLabelsAndBackground provides rendering labels and background for a Funnel visualization.
    /// </summary>
    internal class FunellLabelsAndBackground
    {

        //================================================================
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FunellLabelsAndBackground"/> class.
        /// </summary>
        /// <param name="funnel"></param>
        public FunellLabelsAndBackground(Funnel funnel)
        {
            Funnel = funnel;
        }

        //================================================================
        #endregion
        #region Properties

        /// <summary>
        /// Gets the funnel.
        /// </summary>
        /// <value>
        /// The funnel.
        /// </value>
        internal Funnel Funnel { get; private set; }

        /// <summary>
        /// Gets the geometry.
        /// </summary>
        /// <value>
        /// The geometry.
        /// </value>
        internal FunnelGeometry Geometry
        {
            get { return Funnel.Geometry; }
        }

        /// <summary>
        /// Gets the segments.
        /// </summary>
        /// <value>
        /// The segments.
        /// </value>
        internal FunnelSegments Segments
        {
            get { return Funnel.Segments; }
        }

        /// <summary>
        /// Gets or sets the left Y.
        /// </summary>
        /// <value>
        /// The left Y.
        /// </value>
        internal double[] LeftY { get; set; }

        /// <summary>
        /// Gets or sets the right Y.
        /// </summary>
        /// <value>
        /// The right Y.
        /// </value>
        internal double[] RightY { get; set; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        private Size Size
        {
            get { return Funnel.Size; }
        }

        /// <summary>
        /// Gets the left canvas.
        /// </summary>
        /// <value>
        /// The left canvas.
        /// </value>
        private Canvas LeftCanvas
        {
            get { return Funnel.LeftCanvas; }
        }
        /// <summary>
        /// Gets the right canvas.
        /// </summary>
        /// <value>
        /// The right canvas.
        /// </value>
        private Canvas RightCanvas
        {
            get { return Funnel.RightCanvas; }
        }
        /// <summary>
        /// Gets the center canvas.
        /// </summary>
        /// <value>
        /// The center canvas.
        /// </value>
        private Canvas CenterCanvas
        {
            get { return Funnel.CenterCanvas; }
        }
        /// <summary>
        /// Gets the background canvas.
        /// </summary>
        /// <value>
        /// The background canvas.
        /// </value>
        private Canvas BackgroundCanvas
        {
            get { return Funnel.BackgroundCanvas; }
        }

        /// <summary>
        /// Gets or sets the left annotations width.
        /// </summary>
        /// <value>
        /// The left annotations width.
        /// </value>
        private double LeftAnnotationsWidth
        {
            get { return Funnel.LeftAnnotationsWidth; }
            set { Funnel.LeftAnnotationsWidth = value; }
        }
        /// <summary>
        /// Gets or sets the right annotations width.
        /// </summary>
        /// <value>
        /// The right annotations width.
        /// </value>
        private double RightAnnotationsWidth
        {
            get { return Funnel.RightAnnotationsWidth; }
            set { Funnel.RightAnnotationsWidth = value; }
        }

        /// <summary>
        /// Gets a value indicating whether to show left stripes.
        /// </summary>
        /// <value>
        /// <c>true</c> if to show left stripes; otherwise, <c>false</c>.
        /// </value>
        private bool ShowLeftStripes
        {
            get { return Funnel.ShowLeftStripes; }
        }
        /// <summary>
        /// Gets a value indicating whether to show right stripes.
        /// </summary>
        /// <value>
        /// <c>true</c> if to show right stripes; otherwise, <c>false</c>.
        /// </value>
        private bool ShowRightStripes
        {
            get { return Funnel.ShowRightStripes; }
        }
        /// <summary>
        /// Gets a value indicating whether to show left segment lines.
        /// </summary>
        /// <value>
        /// <c>true</c> if to show left segment lines; otherwise, <c>false</c>.
        /// </value>
        private bool ShowLeftSegmentLines
        {
            get { return Funnel.ShowLeftSegmentLines; }
        }
        /// <summary>
        /// Gets a value indicating whether to show right segment lines.
        /// </summary>
        /// <value>
        /// <c>true</c> if to show right segment lines; otherwise, <c>false</c>.
        /// </value>
        private bool ShowRightSegmentLines
        {
            get { return Funnel.ShowRightSegmentLines; }
        }

        /// <summary>
        /// Gets the left stripes brush.
        /// </summary>
        /// <value>
        /// The left stripes brush.
        /// </value>
        private Brush LeftStripesBrush(FunnelSegment segment)
        {
            Funnel f = segment.Funnel;

            // An explicitly set brush wins; next comes the segment colour, optionally through a
            // shift gradient; otherwise the default.
            if (Utils.IsSet(Funnel.LeftStripesBrushProperty, f) && (f.LeftStripesBrush != null))
                return (f.LeftStripesBrush);
            if (f.LeftStripesUseSegmentColor || Utils.IsSet(Funnel.LeftStripesShiftGradientProperty, f))
            {
                if (f.LeftStripesShiftGradient != null)
                {
                    return (f.LeftStripesShiftGradient.GetBrush(segment.ActualSideColor));
                }
                return (new SolidColorBrush(segment.ActualSideColor));
            }
            return (f.DefaultValues()["LeftStripesBrush"] as Brush);
        }
        /// <summary>
        /// Gets the left segment lines brush.
        /// </summary>
        /// <value>
        /// The left segment lines brush.
        /// </value>
        private Brush LeftSegmentLinesBrush
        {
            get { return (Funnel.ActualLeftSegmentLinesBrush); }
        }

        /// <summary>
        /// Gets the right stripes brush.
        /// </summary>
        /// <value>
        /// The right stripes brush.
        /// </value>
        private Brush RightStripesBrush(FunnelSegment segment)
        {
            Funnel f = segment.Funnel;

            if (Utils.IsSet(Funnel.RightStripesBrushProperty, f) && (f.RightStripesBrush != null))
                return (f.RightStripesBrush);
            if (f.RightStripesUseSegmentColor || Utils.IsSet(Funnel.RightStripesShiftGradientProperty, f))
            {
                if (f.RightStripesShiftGradient != null)
                {
                    return (f.RightStripesShiftGradient.GetBrush(segment.ActualSideColor));
                }
                return (new SolidColorBrush(segment.ActualSideColor));
            }
            // The right side also falls back to the "LeftStripesBrush" default value.
            return (f.DefaultValues()["LeftStripesBrush"] as Brush);
        }
        /// <summary>
        /// Gets the right segment lines brush.
        /// </summary>
        /// <value>
        /// The right segment lines brush.
        /// </value>
        private Brush RightSegmentLinesBrush
        {
            get { return (Funnel.ActualRightSegmentLinesBrush); }
        }

        //================================================================
        #endregion
        #region Render

        /// <summary>
        /// Renders this element.
        /// </summary>
        internal void Render()
        {
            if (RenderLabels())
            {
                // Layout is flushed so the label sizes and funnel geometry are current before the
                // background shapes are placed.
                Funnel.UpdateLayout();
                RenderBackground();
            }
        }

        //================================================================
        #endregion
        #region RenderLabels

        /// <summary>
        /// Renders labels and calculates left/right side widths.
        /// </summary>
        /// <returns>True if labels are rendered; false otherwise.</returns>
        internal bool RenderLabels()
        {
            // Widths are reset first so an early return leaves no stale side space from an earlier
            // render.
            LeftAnnotationsWidth = 0;
            RightAnnotationsWidth = 0;

            // Nothing is drawn before the control is loaded and sized or when there are no
            // segments; the caller then skips the background.
            if (Size.IsEmpty || !Funnel.IsLoaded || Segments == null || Segments.Count == 0)
                return (false);

            // All canvases are cleared so repeated renders do not pile up children and the
            // index-based lookups stay aligned.
            BackgroundCanvas.Children.Clear();
            LeftCanvas.Children.Clear();
            RightCanvas.Children.Clear();
            CenterCanvas.Children.Clear();

            LeftAnnotationsWidth = 0;
            RightAnnotationsWidth = 0;

            for (int i = 0; i < Segments.Count; i++)
            {
                double w = 0;

                if (Funnel.ShowLeftLabels)
                {
                    w = CreateLabel(Segments[i], Funnel.ActualLeftLabelsTemplate, LeftCanvas, HorizontalAlignment.Left);
                    LeftAnnotationsWidth = Math.Max(LeftAnnotationsWidth, w);
                }

                if (Funnel.ShowRightLabels)
                {
                    w = CreateLabel(Segments[i], Funnel.ActualRightLabelsTemplate, RightCanvas, HorizontalAlignment.Right);
                    RightAnnotationsWidth = Math.Max(RightAnnotationsWidth, w);
                }
            }

            LeftCanvas.Width = LeftAnnotationsWidth;
            RightCanvas.Width = RightAnnotationsWidth;

            // The funnel is redrawn only when side labels take width, because the side widths
            // change the space left for the funnel shape.
            if ((RightAnnotationsWidth + LeftAnnotationsWidth) > 0)
                Funnel.RenderFunnel();

            // Left labels are stretched to the widest left label so right-aligned content lines up
            // against the funnel.
            foreach (var c in LeftCanvas.Children)
                if (c is FrameworkElement)
                    (c as FrameworkElement).Width = LeftAnnotationsWidth;

            // Centre labels are created after RenderFunnel so they use the geometry as resized for
            // the side widths.
            for (int i = 0; i < Segments.Count; i++)
            {
                if (Funnel.ShowCenterLabels)
                    CreateLabel(Segments[i], Funnel.ActualCenterLabelsTemplate, CenterCanvas, HorizontalAlignment.Center);
            }

            // After we know the side widths we must change the heights to satisfy the funnel geometry:
            if (Funnel.ShowLeftLabels)
                LeftY = RenderLabelsInSection(LeftCanvas, Funnel.BackgroundAreasSeparatorHeight);

            if (Funnel.ShowRightLabels)
                RightY = RenderLabelsInSection(RightCanvas, Funnel.BackgroundAreasSeparatorHeight);

            return (true);
        }

        /// <summary>
        /// Renders the labels in section.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="minDistance">The min distance.</param>
        /// <returns></returns>
        private double[] RenderLabelsInSection(Canvas canvas, double minDistance)
        {
            int c = Segments.Count;

            if (c == 0)
                return (null);

            // Now we adjust the positions of the labels:
            double[] y = CalculateLabelYCoordinates(canvas, minDistance);

            for (int i = 0; i < c; i++)
            {
                // Relies on children being in segment order, one per segment, as CreateLabel added
                // them.
                FrameworkElement fe = canvas.Children[i] as FrameworkElement;
                fe.SetValue(Canvas.TopProperty, y[i]);
                // The gap minDistance is left below every label except the last, so the separator
                // bars fit between labels. Example: boundaries 0 and 40 with a gap of 6 give a
                // height of 34.
                fe.Height = y[i + 1] - y[i] - (i == c - 1 ? 0 : minDistance);
                fe.Width = canvas.Width;
            }

            return (y);
        }

        /// <summary>
        /// Creates the label.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="dataTemplate">The data template.</param>
        /// <param name="canvas">The canvas.</param>
        /// <param name="alignment">The alignment.</param>
        private double CreateLabel(FunnelSegment segment, DataTemplate dataTemplate, Canvas canvas, HorizontalAlignment alignment)
        {
            if (dataTemplate == null)
                return (0.0);

            FrameworkElement fe = null;
            try
            {
                // If user defined wrong template
                fe = dataTemplate.LoadContent() as FrameworkElement;
            }
            catch
            {
                return (0);
            }
            fe.DataContext = segment;
            canvas.Children.Add(fe);
            fe.UpdateLayout();
            // Labels are measured against the funnel geometry size so one long label cannot grow
            // wider than the chart.
            fe.Measure(new Size(Geometry.Width, Geometry.Height));
            Size sz = fe.DesiredSize;
            double x, y;
            if (alignment == HorizontalAlignment.Center)
            {
                x = Geometry.Width / 2 - sz.Width / 2;
                // Centre labels are centred on the funnel axis at the segment's mid height, as
                // given by Geometry.Polar at angle pi/2.
                y = Geometry.Polar(Math.PI / 2, (segment.H0 + segment.H1) / 2).Y - sz.Height / 2;
            }
            else
            {
                x = 0;
                y = (segment.H0 + segment.H1) / 2 - sz.Height / 2;
            }
            // NaN coordinates are skipped so a degenerate geometry leaves the label at its default
            // position instead of setting an invalid value.
            if (!Double.IsNaN(x))
                fe.SetValue(Canvas.LeftProperty, x);
            if (!Double.IsNaN(y))
                fe.SetValue(Canvas.TopProperty, y);
            // Only the width is returned; the caller takes the maximum to size the side canvas.
            return (sz.Width);
        }

        /// <summary>
        /// Calculates the label Y coordinates.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="minDistance">The min distance.</param>
        /// <returns></returns>
        private double[] CalculateLabelYCoordinates(Canvas canvas, double minDistance)
        {
            int n = Segments.Count;

            if (n == 0)
                return (null);

            // Holds n+1 boundaries: y[i] is the top of label i and y[i+1] its bottom.
            double[] y = new double[n + 1];

            // With no label children the boundaries come straight from the segment edges, so
            // stripes still line up with the funnel.
            if (canvas.Children.Count == 0)
            {
                // If there are no labels, the separating lines must be positioned via the top/bottom of the relevant segments: 
                y[0] = Segments[0].H0;
                for (int i = 1; i <= n; i++)
                    y[i] = Segments[i - 1].H1;
            }
            else
            {
                double[] h = new double[n];
                for (int i = 0; i < n; i++)
                {
                    // Assumes child i belongs to segment i, so the canvas must hold exactly one
                    // label per segment in segment order; a template that fails to load leaves a
                    // child missing and breaks this indexing.
                    FrameworkElement fe = canvas.Children[i] as FrameworkElement;
                    // A fixed 1000x1000 bound is used for measuring here, unlike the geometry size
                    // used in CreateLabel, so wrapped labels may report a different height.
                    fe.Measure(new Size(1000, 1000));
                    h[i] = fe.DesiredSize.Height + minDistance;
                }

                double[] ytop = new double[n + 1];
                // Labels are packed downward from the funnel top: each boundary is at least the
                // previous one plus the label height and gap (h[i]), but never above the segment's
                // own bottom H1. Example: top 0, h = 30, segment 0 ends at 20, so boundary 1 is
                // max(0+30, 20) = 30.
                double yy = Geometry.FunnelH0;
                for (int i = 0; i <= n; i++)
                {
                    ytop[i] = yy;
                    if (i < n)
                        yy = Math.Max(yy + h[i], Segments[i].H1);
                }

                // A second pass packs labels upward from the funnel bottom, keeping each boundary
                // no lower than the segment's top H0. Averaging the two passes spreads any overlap
                // evenly above and below the segment edges.
                double[] ybottom = new double[n + 1];
                yy = Geometry.FunnelH1;
                for (int i = n; i >= 0; i--)
                {
                    ybottom[i] = yy;
                    if (i > 0)
                        yy = Math.Min(Segments[i - 1].H0, yy - h[i - 1]);
                }

                // Final boundary is the midpoint of both packings. Example: ytop 30 and ybottom 10
                // give 20.
                for (int i = 0; i <= n; i++)
                    y[i] = (ytop[i] + ybottom[i]) * 0.5;
            }

            return (y);
        }

        //================================================================
        #endregion
        #region RenderBackground

        /// <summary>
        /// Renders the background.
        /// </summary>
        private void RenderBackground()
        {
            if (Segments == null || Segments.Count == 0)
                return;
            RenderLeftSide();
            RenderRightSide();
        }

        /// <summary>
        /// Renders the left side.
        /// </summary>
        private void RenderLeftSide()
        {
            // Without side labels LeftY is unset, so the stripes fall back to the segment edges.
            if (LeftY == null)
                LeftY = GetYFromSegments();

            for (int i = 0; i < Segments.Count; i++)
            {
                if (ShowLeftStripes)
                {
                    Shape s = LeftSegmentStripe(i, LeftStripesBrush(Segments[i]));
                    BackgroundCanvas.Children.Add(s);
                }
                if (ShowLeftSegmentLines)
                {
                    Shape s = LeftSegmentPartition(i, LeftSegmentLinesBrush);
                    if (s != null)
                        BackgroundCanvas.Children.Add(s);
                }
            }
        }

        /// <summary>
        /// Lefts the segment stripe.
        /// </summary>
        /// <param name="iSegment">The index of segmet.</param>
        /// <param name="brush">The brush.</param>
        private Polygon LeftSegmentStripe(int iSegment, Brush brush)
        {
            double x, y0, y1;

            double hspace = Funnel.BackgroundAreasSeparatorHeight;

            Polygon p = new Polygon();
            p.Points = new PointCollection();

            // Stripes reach 10 units past the label column, towards the funnel.
            x = LeftAnnotationsWidth + 10;
            y0 = LeftY[iSegment];
            // Inner edges are pulled in by half the separator height so adjacent stripes leave
            // room for the separator bar; the outer top and bottom edges stay flush.
            if (iSegment > 0)
                y0 += hspace / 2;
            y1 = LeftY[iSegment + 1];
            if (iSegment < Segments.Count - 1)
                y1 -= hspace / 2;

            p.Points.Add(new Point(x, y0));
            p.Points.Add(new Point(0, y0));
            p.Points.Add(new Point(0, y1));
            p.Points.Add(new Point(x, y1));

            Point pt0 = Geometry.Polar(Math.PI, Segments[iSegment].H0);
            Point pt1 = Geometry.Polar(Math.PI, Segments[iSegment].H1);
            // The edge next to the funnel follows the funnel's left outline (angle pi), shifted by
            // the side width and kept hspace away from the funnel edge.
            p.Points.Add(new Point(pt1.X + LeftAnnotationsWidth - hspace, pt1.Y));
            // If the segment spans the neck, a vertex is added there so the stripe follows the
            // bend in the outline.
            if (Segments[iSegment].H0 < Geometry.FunnelHNeck && Geometry.FunnelHNeck < Segments[iSegment].H1)
            {
                Point ptNeck = Geometry.Polar(Math.PI, Geometry.FunnelHNeck);
                p.Points.Add(new Point(ptNeck.X + LeftAnnotationsWidth - hspace, ptNeck.Y));
            }
            p.Points.Add(new Point(pt0.X + LeftAnnotationsWidth - hspace, pt0.Y));

            p.Fill = brush;
            return (p);
        }

        /// <summary>
        /// Lefts the segment partition.
        /// </summary>
        /// <param name="iSegment">The index of segmet.</param>
        /// <param name="brush">The brush.</param>
        private Polygon LeftSegmentPartition(int iSegment, Brush brush)
        {
            // Separators sit only between segments, so the last segment has none.
            if (iSegment >= Segments.Count - 1)
                return null;

            double hspace = Funnel.BackgroundAreasSeparatorHeight;

            Polygon p = new Polygon();
            p.Points = new PointCollection();

            double x = LeftAnnotationsWidth + 10;
            // The bar is centred on the shared boundary and is hspace tall, filling the gap left
            // by the stripes.
            double ym = LeftY[iSegment + 1];
            double y0 = ym - hspace / 2;
            double y1 = ym + hspace / 2;

            p.Points.Add(new Point(x, y0));
            p.Points.Add(new Point(0, y0));
            p.Points.Add(new Point(0, y1));
            p.Points.Add(new Point(x, y1));

            Point pt0 = Geometry.Polar(Math.PI, Segments[iSegment].H1);
            Point pt1 = Geometry.Polar(Math.PI, Segments[iSegment + 1].H0);
            p.Points.Add(new Point(pt1.X + LeftAnnotationsWidth - hspace, pt1.Y));
            p.Points.Add(new Point(pt0.X + LeftAnnotationsWidth - hspace, pt0.Y));

            p.Fill = brush;
            return p;
        }

        /// <summary>
        /// Renders the right side.
        /// </summary>
        private void RenderRightSide()
        {
            if (RightY == null)
                RightY = GetYFromSegments();

            for (int i = 0; i < Segments.Count; i++)
            {
                if (ShowRightStripes)
                {
                    Shape s = RightSegmentStripe(i, RightStripesBrush(Segments[i]));
                    BackgroundCanvas.Children.Add(s);
                }
                if (ShowRightSegmentLines)
                {
                    Shape s = RightSegmentPartition(i, RightSegmentLinesBrush);
                    if (s != null)
                        BackgroundCanvas.Children.Add(s);
                }
            }
        }

        /// <summary>
        /// Rights the segment stripe.
        /// </summary>
        /// <param name="iSegment">The index of segmet.</param>
        /// <param name="brush">The brush.</param>
        private Polygon RightSegmentStripe(int iSegment, Brush brush)
        {
            Polygon p = new Polygon();
            p.Points = new PointCollection();

            double hspace = Funnel.BackgroundAreasSeparatorHeight;
            // The right band starts 10 units inside the right label column and runs to the chart's
            // right edge.
            double x0 = Funnel.Size.Width - RightAnnotationsWidth - 10;
            double x1 = Funnel.Size.Width;
            double y0 = RightY[iSegment];
            if (iSegment > 0)
                y0 += hspace / 2;
            double y1 = RightY[iSegment + 1];
            if (iSegment < Segments.Count - 1)
                y1 -= hspace / 2;

            p.Points.Add(new Point(x0, y0));
            p.Points.Add(new Point(x1, y0));
            p.Points.Add(new Point(x1, y1));
            p.Points.Add(new Point(x0, y1));

            Point pt0 = Geometry.Polar(0, Segments[iSegment].H0);
            Point pt1 = Geometry.Polar(0, Segments[iSegment].H1);
            // The right outline is found at angle 0 and also shifted by the left width, because
            // the funnel is drawn after the left label column.
            p.Points.Add(new Point(pt1.X + LeftAnnotationsWidth + hspace, pt1.Y));
            if (Segments[iSegment].H0 < Geometry.FunnelHNeck && Geometry.FunnelHNeck < Segments[iSegment].H1)
            {
                Point ptNeck = Geometry.Polar(0, Geometry.FunnelHNeck);
                p.Points.Add(new Point(ptNeck.X + LeftAnnotationsWidth + hspace, ptNeck.Y));
            }
            p.Points.Add(new Point(pt0.X + LeftAnnotationsWidth + hspace, pt0.Y));

            p.Fill = brush;
            return (p);
        }

        /// <summary>
        /// Shapes the segment partition.
        /// </summary>
        /// <param name="iSegment">The index of segmet.</param>
        /// <param name="brush">The brush.</param>
        private Polygon RightSegmentPartition(int iSegment, Brush brush)
        {
            if (iSegment >= Segments.Count - 1)
                return (null);

            double hspace = Funnel.BackgroundAreasSeparatorHeight;
            Polygon p = new Polygon();
            p.Points = new PointCollection();

            double x0 = Funnel.Size.Width - RightAnnotationsWidth - 10;
            double x1 = Funnel.Size.Width;
            double ym = RightY[iSegment + 1];
            double y0 = ym - hspace / 2;
            double y1 = ym + hspace / 2;

            p.Points.Add(new Point(x0, y0));
            p.Points.Add(new Point(x1, y0));
            p.Points.Add(new Point(x1, y1));
            p.Points.Add(new Point(x0, y1));

            Point pt0 = Geometry.Polar(0, Segments[iSegment].H1);
            Point pt1 = Geometry.Polar(0, Segments[iSegment + 1].H0);
            p.Points.Add(new Point(pt1.X + LeftAnnotationsWidth + hspace, pt1.Y));
            p.Points.Add(new Point(pt0.X + LeftAnnotationsWidth + hspace, pt0.Y));

            p.Fill = brush;
            return p;
        }

        /// <summary>
        /// Gets the Y coordinates from percents and segments height.
        /// </summary>
        /// <returns>Array of Y-coordinates, Count=Segments.Count+1.</returns>
        private double[] GetYFromSegments()
        {
            // Gives Segments.Count+1 boundaries: each segment's top, then the last segment's
            // bottom.
            int n = Segments.Count + 1;
            double[] y = new double[n];
            for (int i = 0; i < n - 1; i++)
                y[i] = Segments[i].H0;
            y[n - 1] = Segments[n - 2].H1;
            return (y);
        }
        //================================================================
        #endregion
    }
}
