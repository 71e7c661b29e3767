/*
 * Builds, sizes and positions the text annotations around one radial range. Draw runs only after
 * the template is applied. It calls CreateAnnotations to fill the parallel values, angles and
 * texts arrays from the range's placement mode and to make the LayoutRoot children match them in
 * number. It then passes each child to PlotAnnotation, which places it on the circle according to
 * the range's orientation and inside/middle/outside position. Each plotted child keeps its angle,
 * value and text in Tag, so a later size change can re-place that one annotation without
 * rebuilding the others.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the collection of all annotations for a radial range.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    internal class RadialAnnotationGroup : Container
    {
        /// <summary>
        /// Represents a half Pi.
        /// </summary>
        private const double HALF_PI = Math.PI / 2;

        /// <summary>
        /// Contains the current range context.
        /// </summary>
        private RangeContext rangeContext;

        /// <summary>
        /// Contains the values of the annotations, if any.
        /// </summary>
        private double[] values;

        /// <summary>
        /// Contains the angular positions of the annotation, if any.
        /// </summary>
        private double[] angles = null;

        /// <summary>
        /// Contains the texts of the annotations, if any.
        /// </summary>
        private string[] texts = null;

        /// <summary>
        /// Indicates whether the template has been applied.
        /// </summary>
        private bool templateApplied;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialAnnotationGroup"/> class.
        /// </summary>
        /// <param name="rangeContext">The current range context.</param>
        internal RadialAnnotationGroup(RangeContext rangeContext)
        {
            // The context's Range and Scale are later cast with "as" to RadialRange and
            // RadialScale and used without a null check.
            this.rangeContext = rangeContext;
        }

        /// <summary>
        /// Applies template references.
        /// </summary>
        /// <summary>
        /// Invoked when the <see cref="T:System.Windows.Controls.Control"/> 
        /// template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The flag must be set before calling Draw, because Draw does nothing until it is
            // true.
            this.templateApplied = true;

            this.Draw();
        }

        /// <summary>
        /// Draws the annotations.
        /// </summary>
        internal void Draw()
        {
            if (!this.templateApplied) { return; }

            // This runs before the visibility check. When annotations are not Visible,
            // CreateAnnotations produces an empty value list and removes every child.
            this.CreateAnnotations();
            RadialRange range = this.rangeContext.Range as RadialRange;
            this.Visibility = range.AnnotationVisibility;
            if (this.Visibility == Visibility.Collapsed) { return; }

            // Child i is paired with entry i of the arrays that CreateAnnotations has just rebuilt
            // to match the child count.
            int len = this.LayoutRoot.Children.Count;
            for (int i = 0; i < len; i++)
            {
                Annotation annotation = this.LayoutRoot.Children[i] as Annotation;
                PlotAnnotation(annotation, this.angles[i], this.values[i], this.texts[i]);
            }
        }

        /// <summary>
        /// Plots the annotation using the specified <see cref="AnnotationPlot"/>.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        /// <param name="plot">The plot.</param>
        private void PlotAnnotation(Annotation annotation, AnnotationPlot plot)
        {
            // Re-places an annotation from the plot stored in its Tag, reusing the angle computed
            // during the last Draw.
            this.PlotAnnotation(annotation, plot.Angle, plot.Value, plot.Text);
        }

        /// <summary>
        /// Plots the annotation using the specified angle, value, and text.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="value">The value.</param>
        /// <param name="text">The text.</param>
        private void PlotAnnotation(Annotation annotation, double angle, double value, string text)
        {
            // The plot is stored in Tag so that annotation_SizeChanged can re-place this
            // annotation once its actual size is known.
            AnnotationPlot plot = new AnnotationPlot();
            plot.Angle = angle;
            plot.Value = value;
            plot.Text = text;
            annotation.Tag = plot;

            annotation.Value = value;
            annotation.Text = text;
            
            RadialRange range = this.rangeContext.Range as RadialRange;
            double offset = range.CalculatedSize;
            double padding = range.AnnotationOffset;
            // In relative mode AnnotationOffset is a fraction of the range size. For example, size
            // 20 and offset 0.5 give padding 10, so radius = 30.
            if (range.AnnotationMappingMode == RangeMappingMode.RelativeToRangeSize)
            {
                padding *= offset;
            }

            RadialScale scale = this.rangeContext.Scale as RadialScale;
            Point c = scale.CalculatedCenterPoint;
            double arcAngle = scale.NormalizeAngle(angle);
            // The direction perpendicular to the ray, used to shift the box sideways across the
            // ray in the rotated modes.
            double normalRadialAngle = arcAngle + HALF_PI;

            double blockHeight = annotation.ActualHeight;
            double blockWidth = annotation.ActualWidth;
            // Width-to-height ratio of the box. A zero height gives 0, which sends the horizontal
            // case to the centred branch.
            double rectangleRatio = (blockHeight == 0) ? 0 : blockWidth / blockHeight;
            // r and r2 are half the height and half the width. Subtracting them turns the box
            // centre into the top-left corner that Canvas.Left/Top expect.
            double r = blockHeight / 2;
            double r2 = blockWidth / 2;
            double radius = offset + padding;

            Point p = new Point();

            RotateTransform angleTransform = new RotateTransform();
            angleTransform.Angle = 0;

            RangePosition position = range.AnnotationPosition;

            switch (range.AnnotationOrientation)
            {
                case AnnotationOrientation.Horizontal:
                    // With no measured height, or with Middle position, the box centre sits
                    // exactly on the circle at the padded radius.
                    if (rectangleRatio == 0 || position == RangePosition.Middle)
                    {
                        p.X = c.X - r2 + radius * Math.Cos(arcAngle);
                        p.Y = c.Y - r - radius * Math.Sin(arcAngle);
                    }
                    else
                    {
                        // rn2 becomes the distance from the box centre to the box edge along the
                        // ray. Adding it makes the box touch the circle with an edge instead of
                        // its centre.
                        double rn2, pn2;
                        rn2 = 0;
                        if (Math.Sin(arcAngle) == 0)
                        {
                            rn2 = r2;
                        }
                        else if (Math.Cos(arcAngle) == 0)
                        {
                            rn2 = r;
                        }
                        else if (Math.Abs(Math.Cos(arcAngle) / Math.Sin(arcAngle)) > rectangleRatio)
                        {
                            rn2 = r2 * Math.Sin(HALF_PI) / Math.Sin((HALF_PI) - arcAngle);
                        }
                        else
                        {
                            rn2 = r * Math.Sin(HALF_PI) / Math.Sin(arcAngle);
                        }
                        // Inside moves the box toward the centre by that edge distance. Outside
                        // moves it away.
                        rn2 = ((position == RangePosition.Inside) ? -1 : 1) * Math.Abs(rn2);

                        p.X = c.X - r2 + (radius + rn2) * Math.Cos(arcAngle);
                        p.Y = c.Y - r - (radius + rn2) * Math.Sin(arcAngle);
                    }
                    break;
                case AnnotationOrientation.NormalToScale:
                    // The text is turned to lie along the radius. The angle is negated and
                    // converted to degrees because screen Y grows downward.
                    angleTransform.Angle = -180.0 * arcAngle / Math.PI;
                    // For angles strictly between π/2 and 3π/2, the text is turned a further 180°.
                    // The radius is then measured from the opposite end of the box: half its width
                    // for Middle, none for Inside, the full width for Outside.
                    if (((3 * Math.PI) / 2) > arcAngle && arcAngle > (Math.PI / 2))
                    {
                        radius = radius + ((position == RangePosition.Middle) ? r2 : ((position == RangePosition.Inside) ? 0 : blockWidth));
                        p.X = c.X + radius * Math.Cos(arcAngle) - r * Math.Cos(normalRadialAngle);
                        p.Y = c.Y - radius * Math.Sin(arcAngle) + r * Math.Sin(normalRadialAngle);
                        angleTransform.Angle += 180;
                    }
                    else
                    {
                        // In the other half the box extends inward from its anchor, so the radius
                        // is reduced instead: half width for Middle, none for Outside, full width
                        // for Inside.
                        radius = radius - ((position == RangePosition.Middle) ? r2 : ((position == RangePosition.Outside) ? 0 : blockWidth));
                        p.X = c.X + radius * Math.Cos(arcAngle) + r * Math.Cos(normalRadialAngle);
                        p.Y = c.Y - radius * Math.Sin(arcAngle) - r * Math.Sin(normalRadialAngle);
                    }
                    break;
                case AnnotationOrientation.TangentToScale:
                    // The text is turned a further quarter turn, so it runs along the arc instead
                    // of across it.
                    angleTransform.Angle = -180.0 * (arcAngle + HALF_PI) / Math.PI;
                    // The 180° flip and the outward radius shift apply only for angles strictly
                    // between 0 and π. There the shift is by half, none or all of the box height.
                    if (Math.PI > arcAngle && arcAngle > 0)
                    {
                        radius = radius + ((position == RangePosition.Middle) ? r : ((position == RangePosition.Inside) ? 0 : blockHeight));
                        p.X = c.X + radius * Math.Cos(arcAngle) + r2 * Math.Cos(normalRadialAngle);
                        p.Y = c.Y - radius * Math.Sin(arcAngle) - r2 * Math.Sin(normalRadialAngle);
                        angleTransform.Angle += 180;
                    }
                    else
                    {
                        radius = radius - ((position == RangePosition.Middle) ? r : ((position == RangePosition.Outside) ? 0 : blockHeight));
                        p.X = c.X + radius * Math.Cos(arcAngle) - r2 * Math.Cos(normalRadialAngle);
                        p.Y = c.Y - radius * Math.Sin(arcAngle) + r2 * Math.Sin(normalRadialAngle);
                    }
                    break;
            }

            annotation.SetValue(Canvas.TopProperty, p.Y);
            annotation.SetValue(Canvas.LeftProperty, p.X);
            annotation.RenderTransform = angleTransform;
            // Turning off layout rounding keeps the fractional positions and rotations from being
            // snapped to whole pixels.
            annotation.UseLayoutRounding = false;
        }

        /// <summary>
        /// Creates the annotations.
        /// </summary>
        private void CreateAnnotations()
        {
            // Defaults to no annotations. texts stays null unless Custom placement supplies it, in
            // which case the texts are formatted from the values below.
            this.values = new double[0];
            this.angles = null;
            this.texts = null;
            RadialRange range = this.rangeContext.Range as RadialRange;

            if (range.AnnotationVisibility == System.Windows.Visibility.Visible)
            {
                switch (range.AnnotationPlacement)
                {
                    case AnnotationPlacement.AtMinAndMaxValues:
                        this.values = new double[] { range.Minimum, range.Maximum };
                        break;
                    case AnnotationPlacement.AtZeroMinAndMaxValues:
                        // Zero is added only when it lies strictly inside the range. For example,
                        // −10..50 gives −10, 0, 50, while 0..50 gives 0, 50.
                        this.values = 
                            (range.Minimum < 0 && 0 < range.Maximum) ?
                                new double[] { range.Minimum, 0, range.Maximum } :
                                new double[] { range.Minimum, range.Maximum };
                        break;
                    case AnnotationPlacement.Custom:
                        int count = range.CustomAnnotations.Count;
                        this.values = new double[count];
                        this.texts = new string[count];
                        for (int i = 0; i < count; i++)
                        {
                            this.values[i] = range.CustomAnnotations[i].Value;
                            this.texts[i] = range.CustomAnnotations[i].Text;
                        }
                        break;
                    case AnnotationPlacement.AtMajorTickMarks:
                        this.values = range.TickMarks.MajorValues;
                        break;
                    case AnnotationPlacement.DefinedByStep:
                        this.values = range.CalculateValueRange(range.AnnotationStep);
                        break;
                }
            }
            int annotationCount = this.values.Length;
            RadialScale scale = this.rangeContext.Scale as RadialScale;
            // Computes one angle for the value list as a whole, so angles lines up with values.
            this.angles = scale.CalculateAngleRange(this.values);

            if (this.texts == null)
            {
                this.texts = new string[annotationCount];
                for (int i = 0; i < annotationCount; i++)
                {
                    // Each generated label is the value formatted with AnnotationFormatString.
                    this.texts[i] = this.values[i].ToString(range.AnnotationFormatString);
                }
            }

            // remove children until we have the desired number of children
            UIElementCollection c = this.LayoutRoot.Children;
            // Children are removed from the end, and each is unhooked from SizeChanged first so
            // that removed annotations no longer trigger re-plotting.
            while (c.Count > annotationCount)
            {
                Annotation removed = c[c.Count - 1] as Annotation;
                if (removed != null)
                {
                    removed.SizeChanged -= annotation_SizeChanged;
                }
                c.RemoveAt(c.Count - 1);
            }

            // add until we have reached the number of desired children
            while (c.Count < annotationCount)
            {
                // Style and template are set only when an annotation is created. Reused children
                // keep whatever they were given before.
                Annotation ann = new Annotation();
                ann.SizeChanged += annotation_SizeChanged;
                ann.UseLayoutRounding = false;
                if (range.AnnotationTextStyle != null)
                {
                    ann.TextStyle = range.AnnotationTextStyle;
                }
                if (range.AnnotationTemplate != null)
                {
                    ann.Template = range.AnnotationTemplate;
                }
                c.Add(ann);
            }
        }

        /// <summary>
        /// Annotations that are already plotted need to be repositioned
        /// if their size changes for some reason.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void annotation_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // An annotation that already has a stored plot is re-placed by itself. Any other
            // sender triggers a full Draw, which rebuilds and re-places every annotation.
            Annotation annotation = (sender as Annotation);
            if (annotation != null && annotation.Tag is AnnotationPlot)
            {
                this.PlotAnnotation(annotation, annotation.Tag as AnnotationPlot);
            }
            else
            {
                this.Draw();
            }
        }
    }
}
