/*
 * Builds and positions the text labels of one linear gauge range on a canvas. Draw, which runs
 * only after the template is applied, calls CreateAnnotations. That method picks label values from
 * the range's placement mode, turns them into points through the linear scale, makes the label
 * texts, and grows or shrinks LayoutRoot's children to the same count. Draw then places each child
 * with PlotAnnotation, using the same index into the shared values, points and texts arrays. Each
 * label's placement depends on its measured size, so PlotAnnotation stores its inputs in the
 * label's Tag, and a SizeChanged handler re-places the label from them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Gauges 
{
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
    internal class LinearAnnotationGroup : Container 
    {
        #region Constants
        const double HALF_PI = (Math.PI / 2);
        #endregion

        #region Fields

        /// <summary>
        /// Supplies both the range and the scale. They are cast to LinearRange and LinearScale and
        /// used without null checks, so it must hold those types.
        /// </summary>
        private RangeContext rangeContext;
        /// <summary>
        /// Parallel arrays filled by CreateAnnotations: entry i of each describes the i-th child of
        /// LayoutRoot.
        /// </summary>
        private double[] values;
        private Point[] points;
        private string[] texts;

        #endregion
        #region Construct

        internal LinearAnnotationGroup(RangeContext rangeContext) 
        {
            this.rangeContext = rangeContext;
        }

        #endregion

        #region Drawing
        bool templateApplied = false;
        public override void OnApplyTemplate() 
        {
            base.OnApplyTemplate();
            this.templateApplied = true;
            this.Draw();
        }

        /// <summary>
        /// Children are rebuilt on every call; when the range hides its annotations,
        /// CreateAnnotations yields zero values and removes every child.
        /// </summary>
        internal void Draw() 
        {
            if (!templateApplied)
            {
                return;
            }

            this.CreateAnnotations();

            LinearRange range = this.rangeContext.Range as LinearRange;
            // set visibility
            this.Visibility = range.AnnotationVisibility;
            if (this.Visibility == Visibility.Visible) 
            {
                // After CreateAnnotations the child count equals values.Length, so i indexes all
                // three arrays consistently.
                int annotationCount = this.LayoutRoot.Children.Count;
                for (int i = 0; i < annotationCount; i++) 
                {
                    var annotation = this.LayoutRoot.Children[i] as Annotation;
                    this.PlotAnnotation(annotation, this.points[i], this.values[i], this.texts[i]);
                }
            }
        }

        // called in resize event handler
        private void PlotAnnotation(Annotation annotation, AnnotationPlot plot) 
        {
            this.PlotAnnotation(annotation, plot.Point, plot.Value, plot.Text);
        }

        /// <summary>
        /// The label's inputs are saved in Tag before placement so that annotation_SizeChanged can
        /// repeat this placement with new ActualWidth and ActualHeight.
        /// </summary>
        private void PlotAnnotation(Annotation annotation, Point point, double value, string text) 
        {
            AnnotationPlot plot = new AnnotationPlot { Point = point, Value = value, Text = text };
            annotation.Tag = plot;
            annotation.Value = value;
            annotation.Text = text;

            // set text position
            LinearRange range = this.rangeContext.Range as LinearRange;
            double rangeSize = range.CalculatedSize;
            double offset = range.AnnotationOffset;
            if (range.AnnotationMappingMode == RangeMappingMode.RelativeToRangeSize) 
            {
                // In relative mode the offset is a fraction of the range thickness, e.g.
                // AnnotationOffset 0.5 with CalculatedSize 20 gives 10 pixels.
                offset *= rangeSize;
            }
            LinearScale scale = this.rangeContext.Scale as LinearScale;

            double height = annotation.ActualHeight;
            double width = annotation.ActualWidth;
            double halfHeight = height / 2d;
            double halfWidth = width / 2d;

            double shift = 0d;
            RangePosition position = range.AnnotationPosition;
            RotateTransform t = new RotateTransform { Angle = 0d };
            if (scale.Orientation == Orientation.Horizontal) 
            {
                if (range.AnnotationOrientation == AnnotationOrientation.NormalToScale) 
                {
                    // The label is rotated -90, so its width lies along Y: Middle adds half the
                    // width, Outside nothing, and Inside the full width. For example, offset 5,
                    // width 30 and Middle gives shift 20. X moves back by half the height to
                    // center the label on the point.
                    shift += offset + (position == RangePosition.Middle ? halfWidth : (position == RangePosition.Outside ? 0 : width));
                    point.X -= halfHeight;
                    point.Y += shift;
                    t.Angle = -90;
                    
                } 
                else   // AnnotationOrientation.TangentToScale
                {
                    // The offset is negated and the result subtracted from Y, so a larger offset
                    // moves the label down. For example, offset 5, height 16 and Middle gives
                    // shift 3, so Y decreases by 3.
                    shift += (-1 * offset) + (position == RangePosition.Middle ? halfHeight : (position == RangePosition.Inside ? 0 : height));
                    point.X -= halfWidth;
                    point.Y -= shift;
                }
            } 
            else   // Vertical
            {
                // For a vertical scale the offset moves the label along X. For example,
                // NormalToScale, Outside, width 40 and offset 10 gives shift -30, moving it 30
                // pixels left.
                shift += offset;
                if (range.AnnotationOrientation == AnnotationOrientation.TangentToScale) 
                {
                    shift -= (position == RangePosition.Middle ? halfHeight : (position == RangePosition.Inside ? 0 : height));
                    point.X += shift;
                    point.Y += halfWidth;
                    t.Angle = -90;
                                        
                } 
                else  // AnnotationOrientation.NormalToScale
                {
                    shift -= (position == RangePosition.Middle ? halfWidth : (position == RangePosition.Inside ? 0 : width));
                    point.X += shift;
                    point.Y -= halfHeight;
                }
            }

            // offset relative to center
            annotation.SetValue(Canvas.TopProperty, point.Y);
            annotation.SetValue(Canvas.LeftProperty, point.X);
            annotation.RenderTransform = t;
        }

        /// <summary>
        /// values is reset to empty so a hidden range produces no labels. texts is reset to null so
        /// only Custom placement supplies texts, and every other mode formats them from the values.
        /// </summary>
        private void CreateAnnotations() {
            // calculate values

            this.values = new double[] { };

            this.points = null;
            this.texts = null;

            LinearRange range = this.rangeContext.Range as LinearRange;
            if (range.AnnotationVisibility == Visibility.Visible) 
            {
                AnnotationPlacement placement = range.AnnotationPlacement;
                switch (placement) 
                {
                    case AnnotationPlacement.AtMinAndMaxValues:
                        this.values = new double[] { range.Minimum, range.Maximum };
                        break;
                    case AnnotationPlacement.AtZeroMinAndMaxValues:
                        // Zero is added only when it lies strictly between the bounds, e.g.
                        // -10..10 gives {-10, 0, 10}, while 0..10 gives {0, 10}.
                        this.values = (range.Minimum < 0 && 0 < range.Maximum) ? new double[] { range.Minimum, 0, range.Maximum } : new double[] { range.Minimum, range.Maximum };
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

            // create points
            int annotationCount = this.values.Length;
            LinearScale scale = this.rangeContext.Scale as LinearScale;
            // Draw reads points by the same index as values, so each label lands on its own
            // value's position.
            this.points = scale.CalculatePointRange(this.values);

            string[] texts;
            if (this.texts != null)
                texts = this.texts;
            else {
                texts = new string[annotationCount];
                for (int i = 0; i < annotationCount; i++) {
                    // Formats with the range's format string in the current culture, e.g. 12.34
                    // with "0.0" gives "12.3".
                    texts[i] = this.values[i].ToString(range.AnnotationFormatString);
                }
            }

            this.texts = texts;

            // remove extraneous annotations
            var annotationElements = this.LayoutRoot.Children;
            // Surplus children are removed from the end of the list one at a time until the count
            // matches.
            while (annotationElements.Count > annotationCount) 
            {
                (annotationElements[annotationCount] as Annotation).SizeChanged -= this.annotation_SizeChanged;
                annotationElements.RemoveAt(annotationElements.Count - 1);
            }

            // create missing annotations
            while (annotationElements.Count < annotationCount) 
            {
                // Text style and template are applied only when a label is created; reused
                // children keep the settings they were created with.
                Annotation newAnnotation = new Annotation();
                newAnnotation.SizeChanged += this.annotation_SizeChanged;
                if (range.AnnotationTextStyle != null) 
                {
                    newAnnotation.TextStyle = range.AnnotationTextStyle;
                }
                if (range.AnnotationTemplate != null)
                {
                    newAnnotation.Template = range.AnnotationTemplate;
                }
                annotationElements.Add(newAnnotation);
            }
        }

        // used to correct positioning when size changes
        private void annotation_SizeChanged(object sender, SizeChangedEventArgs e) 
        {
            var annotation = sender as Annotation;
            if (annotation != null && annotation.Tag is AnnotationPlot) 
            {
                this.PlotAnnotation(annotation, annotation.Tag as AnnotationPlot);
            } 
            else 
            {
                this.Draw();
            }
        }

        
        #endregion
    }
}
