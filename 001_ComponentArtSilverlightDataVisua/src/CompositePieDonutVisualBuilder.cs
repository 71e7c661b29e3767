/*
 * Builds the 3D pie or donut visual for a composite series by flattening its visible sub-series
 * into one list and drawing each data point through its DataPointDonut3DVisualBuilder. Prepare
 * must run first. It marks the mapping as 3D, fills the list, sizes the palette and builds one
 * ascending angle list that every point builder uses for its polygons. Sides go on a back canvas
 * and tops on a front canvas, stacked above an optional shadow canvas and below a canvas for
 * selection shapes.
 */
using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    internal class CompositePieDonutVisualBuilder : CompositeSeriesVisualBuilder {
        /// <summary>
        /// Flattened visible leaf series in sub-series order, refilled by each Prepare.
        /// </summary>
        private Collection<Series> seriesList = new Collection<Series>();
        private Collection<double> angles;

        // rendering sides
        private Canvas backCanvas;
        // rendering tops
        private Canvas frontCanvas;
        private Canvas canvas;

        // rendering shadows
        private Canvas shadowCanvas;

        internal CompositePieDonutVisualBuilder(CompositeSeries series)
            : base(series) {
        }

        internal override void Prepare() {
            base.Prepare();

            this.Series.CoordinatesMapping.Is3D = true;

            this.seriesList.Clear();
            this.CollectSimpleSeries(series);
            if (this.seriesList.Count > 0) {
                Series s0 = this.seriesList[0];
                // One palette color per point of the first series, but at least one, so an empty
                // series still gets a count of 1.
                s0.OwningChart.ChartPalette.NumberOfColors = Math.Max(1, s0.DataPoints.Count);
            }

            this.CreateAngleList();

            // The back and front canvases are kept across builds and only emptied.
            if (this.backCanvas == null) {
                this.backCanvas = new Canvas();
            } else {
                this.backCanvas.Children.Clear();
            }
            if (this.frontCanvas == null) {
                this.frontCanvas = new Canvas();
            } else {
                this.frontCanvas.Children.Clear();
            }
        }

        /// <summary>
        /// An invisible series, composite or not, is not collected and gets an empty ChartVisual,
        /// so its whole subtree shows nothing.
        /// </summary>
        private void CollectSimpleSeries(SeriesBase s) {
            if (s.Visible) {
                CompositeSeries cs = s as CompositeSeries;
                if (cs != null) {
                    for (int i = 0; i < cs.SubSeries.Count; i++) {
                        this.CollectSimpleSeries(cs.SubSeries[i]);
                    }
                    return;
                } else {
                    this.seriesList.Add(s as Series);
                }
            } else {
                s.ChartVisual = new ChartVisual();
            }
        }

        private void CreateAngleList() {
            this.angles = new Collection<double>();

            double radius = Math.Min(this.series.CoordinateSystem.Width, this.series.CoordinateSystem.Height) / 2;

            // Forcing n odd makes n - 1 even, and the step splits 360 degrees into n - 1 pieces,
            // so samples run from startingAngle to startingAngle + 360 inclusive; n = 36 becomes
            // 37, giving step 10.
            int n = Utils.NumberOfApproximationPoints(radius, 360.0);
            if ((n % 2) == 0)
                n++;

            double step = 360.0 / (n - 1);
            double startingAngle = (this.Series.Chart as PieChart).StartingAngle;

            for (int i = 0; i < n; i++)
                this.angles.Add(i * step + startingAngle);

            // Each point's end angle goes before the first larger sample, keeping the list
            // ascending; an exact match is not duplicated and an angle past the last sample is not
            // added, so with samples 0, 10, 20 an end angle of 15 lands between 10 and 20.
            for (int k = 0; k < this.seriesList.Count; k++) {
                Series s = this.seriesList[k];
                for (int i = 0; i < s.DataPoints.Count; i++) {
                    s.DataPoints[i].PrepareForRendering();
                    double a = s.DataPoints[i].ActualAngle1;
                    for (int j = 0; j < this.angles.Count; j++) {
                        if (a == this.angles[j])
                            break;
                        else if (a < this.angles[j]) {
                            this.angles.Insert(j, a);
                            break;
                        }
                    }
                }
            }
        }

        internal override ChartVisual BuildVisual() {
            this.Prepare();

            if (this.Series.Chart.EnableShadows)
                this.shadowCanvas = new Canvas();
            else
                this.shadowCanvas = null;

            Canvas visualCanvas = new Canvas() { Width = this.Nx, Height = this.Ny };
            this.chartVisual["Main"] = visualCanvas;

            this.canvas = new Canvas() { Width = this.Nx, Height = this.Ny };

            // Polygons must exist before the sides and tops are rendered from them.
            this.PrepareDataPointBuilders();

            this.RenderSides(this.backCanvas);
            this.RenderTops(this.frontCanvas);

            if (this.shadowCanvas != null) {
                this.shadowCanvas.Effect = this.Series.Chart.ShadowEffect;
                visualCanvas.Children.Add(this.shadowCanvas);
            }

            // A UIElement can have only one parent, so the reused canvases are taken out of the
            // previous build's canvas before being added again.
            if (this.backCanvas.Parent is Panel)
                ((Panel)this.backCanvas.Parent).Children.Remove(this.backCanvas);
            if (this.frontCanvas.Parent is Panel)
                ((Panel)this.frontCanvas.Parent).Children.Remove(this.frontCanvas);
            // Children draw in the order added: shadows, sides, tops, then this.canvas on top.
            visualCanvas.Children.Add(this.backCanvas);
            visualCanvas.Children.Add(this.frontCanvas);

            // Selection shapes go on this.canvas, above the slices; each data point builds its own
            // annotations.
            visualCanvas.Children.Add(this.canvas);
            this.BuildDataPointAnnotations(this.canvas);
            this.BuildSelectionIndicator(this.canvas);

            return this.chartVisual;
        }

        /// <summary>
        /// Each point's builder is cast to DataPointDonut3DVisualBuilder, so all points here must
        /// use that builder.
        /// </summary>
        private void PrepareDataPointBuilders() {
            foreach (Series s in this.seriesList) {
                foreach (DataPoint dataPoint in s.DataPoints) {
                    DataPointDonut3DVisualBuilder pc = dataPoint.Builder as DataPointDonut3DVisualBuilder;
                    pc.CreatePolygons(this.angles);
                }
            }
        }

        /// <summary>
        /// First the far halves are drawn, with series from last to first, then the near halves
        /// from first to last; near parts cover far parts. Within a series, points follow
        /// PointsOrder and all sides come before any fronts.
        /// </summary>
        private void RenderSides(Canvas canvas) {
            bool farPart = true;
            for (int k = 0; k < this.seriesList.Count; k++) {
                Series s = this.seriesList[this.seriesList.Count - k - 1];
                DataPoint[] ps = this.PointsOrder(s, farPart);
                foreach (DataPoint dataPoint in ps) {
                    DataPointDonut3DVisualBuilder pc = dataPoint.Builder as DataPointDonut3DVisualBuilder;
                    pc.RenderPointSide(canvas, farPart);
                }

                foreach (DataPoint dataPoint in ps) {
                    DataPointDonut3DVisualBuilder pc = dataPoint.Builder as DataPointDonut3DVisualBuilder;
                    pc.RenderPointFront(canvas, farPart);
                }
            }

            farPart = false;
            for (int k = 0; k < this.seriesList.Count; k++) {
                Series s = this.seriesList[k];
                DataPoint[] ps = this.PointsOrder(s, farPart);
                foreach (DataPoint dataPoint in ps) {
                    DataPointDonut3DVisualBuilder pc = dataPoint.Builder as DataPointDonut3DVisualBuilder;
                    pc.RenderPointSide(canvas, farPart);
                }

                foreach (DataPoint dataPoint in ps) {
                    DataPointDonut3DVisualBuilder pc = dataPoint.Builder as DataPointDonut3DVisualBuilder;
                    pc.RenderPointFront(canvas, farPart);
                }
            }
        }

        private void RenderTops(Canvas canvas) {
            foreach (Series s in this.seriesList) {
                foreach (DataPoint dataPoint in s.DataPoints) {
                    DataPointDonut3DVisualBuilder pc = dataPoint.Builder as DataPointDonut3DVisualBuilder;
                    pc.RenderPointTop(canvas);
                }
            }
        }

        /// <summary>
        /// A slice whose start and end cosines differ in sign scores 1 for the far part or -1 for
        /// the near part; otherwise it takes the larger or smaller sine. Negated keys sort the
        /// highest score first: a far slice from 30 to 60 degrees scores 0.866, while one from 80
        /// to 100 scores 1 and comes first.
        /// </summary>
        private DataPoint[] PointsOrder(Series series, bool farPart) {
            int n = series.DataPoints.Count;
            DataPoint[] points = new DataPoint[n];
            double[] visibilities = new double[n];
            for (int i = 0; i < n; i++) {
                DataPoint dp = series.DataPoints[i];
                double angle0 = Math.PI / 180.0 * dp.ActualAngle0;
                double angle1 = Math.PI / 180.0 * dp.ActualAngle1;
                double sin0 = Math.Sin(angle0);
                double sin1 = Math.Sin(angle1);
                double cos0 = Math.Cos(angle0);
                double cos1 = Math.Cos(angle1);

                double visibility;
                // Math.Sign gives 0 for a zero cosine, so an end exactly at 90 or 270 degrees also
                // counts as a sign change.
                if (Math.Sign(cos0) != Math.Sign(cos1)) {
                    visibility = farPart ? 1.0 : -1.0;
                } else
                    visibility = farPart ? Math.Max(sin0, sin1) : Math.Min(sin0, sin1);

                points[i] = dp;
                visibilities[i] = -visibility;
            }

            // Sorts the points by their keys; Array.Sort is not stable, so ties have no guaranteed
            // order.
            Array.Sort<double, DataPoint>(visibilities, points);

            return points;
        }

        /// <summary>
        /// Only series with the Boundary hint get shapes; a selected point's shape is stored under
        /// its ToString key and drawn on the top canvas, and an unselected point's key is removed.
        /// </summary>
        private void BuildSelectionIndicator(Canvas canvas) {
            foreach (Series s in this.seriesList) {
                if (s.ActualSelectionVisualHint == SelectionVisualHint.Boundary) {
                    foreach (DataPoint dataPoint in s.DataPoints) {
                        if (dataPoint.Selected) {
                            System.Windows.Shapes.Shape visual = dataPoint.Builder.SelectedBoundaryShape();
                            this.chartVisual[dataPoint.ToString()] = visual;
                            canvas.Children.Add(visual);
                        } else
                            this.chartVisual.Remove(dataPoint.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Only visible series with point annotations on build them, and the target range is reset
        /// before each such series' points build.
        /// </summary>
        private void BuildDataPointAnnotations(Canvas canvas) {
            double parentCanvasLeft = (double)canvas.GetValue(Canvas.LeftProperty);
            double parentCanvasTop = (double)canvas.GetValue(Canvas.TopProperty);

            foreach (Series s in this.seriesList) {
                if (s.Visible && s.ShowPointAnnotations) {
                    s.InitiateDPAnnotationsTargetRange();
                    foreach (DataPoint dataPoint in s.DataPoints) {
                        dataPoint.BuildVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Device width of the owning chart's mapping, truncated to whole pixels; Ny does the same
        /// for height.
        /// </summary>
        private int Nx {
            get { return (int)this.series.OwningChart.CoordinatesMapping.Width; }
        }

        private int Ny {
            get { return (int)this.series.OwningChart.CoordinatesMapping.Height; }
        }
    }
}
