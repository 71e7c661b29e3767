/*
 * Builds and places the major and minor tick marks of a linear gauge range on two canvases added
 * to the LayoutRoot template part. OnApplyTemplate creates the canvases and calls Draw; Draw does
 * nothing until that has happened. Draw first calls CreateTickMarks, which computes tick values
 * and points from the range and scale and grows or shrinks each canvas's children to match. It
 * then positions every tick through PlotTickMark, which records its inputs in the tick's Tag. When
 * a tick's size changes, it is re-placed from that record, and a tick not yet placed triggers a
 * full redraw instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
	[TemplatePart(Name = "LayoutRoot", Type = typeof(Canvas))]
	internal class LinearTickMarkGroup : Container {
		/// <summary>
		/// Supplies the Range and Scale, which this class casts to LinearRange and LinearScale.
		/// </summary>
		private RangeContext rangeContext;
		private Canvas majorTickMarks;
		private Canvas minorTickMarks;
		/// <summary>
		/// Set once OnApplyTemplate has created the canvases; Draw checks it because the canvases
		/// are null before that.
		/// </summary>
		private bool templateApplied;
		
		internal LinearTickMarkGroup(RangeContext rangeContext) { 
			this.rangeContext = rangeContext;
		}

		/// <summary>
		/// These start empty so the internal accessors return arrays, not null, before the first
		/// draw; each value array is index-aligned with its point array.
		/// </summary>
		private double[] majorValues = new double[] { };
		internal double[] MajorValues { get { return majorValues; } }
		private Point[] majorPoints = new Point[] { };
		internal Point[] MajorAngles { get { return majorPoints; } }
		private double[] minorValues = new double[] { };
		private Point[] minorPoints = new Point[] { };

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			minorTickMarks = new Canvas();
			majorTickMarks = new Canvas();
			LayoutRoot.Children.Add(minorTickMarks);
			LayoutRoot.Children.Add(majorTickMarks);
			templateApplied = true;
			Draw();
		}

		internal void Draw() {
			if (!templateApplied) { return; }
			CreateTickMarks();
            
			LinearRange range = rangeContext.Range as LinearRange;
			// Render major tickmarks
			majorTickMarks.Visibility = range.MajorTickMarkVisibility;
			minorTickMarks.Visibility = range.MinorTickMarkVisibility;

            // Indexing the children by i relies on CreateTickMarks having just made each canvas's
            // child count equal its value count.
            int majorCount = majorValues.Length;
			for (int i = 0; i < majorCount; i++) {
				if (majorTickMarks != null) {
                    MajorTickMark majorTickMark = (MajorTickMark)majorTickMarks.Children[i];
					PlotTickMark(majorTickMark,
						majorPoints[i],
						range.MajorTickMarkSize,
						range.MajorTickMarkOffset,
						range.MajorTickMarkPosition,
						range.MajorTickMarkStretch,
						range.MajorTickMarkMappingMode,
						range.MajorTickMarkOrientation);
				}
			}
			// Render minor tickmarks
            int minorCount = minorValues.Length;
			for (int i = 0; i < minorCount; i++) {
				if (minorTickMarks != null) {
                    MinorTickMark minorTickMark = (MinorTickMark)minorTickMarks.Children[i];
					
					PlotTickMark(minorTickMark,
						minorPoints[i],
						range.MinorTickMarkSize,
						range.MinorTickMarkOffset,
						range.MinorTickMarkPosition,
						range.MinorTickMarkStretch,
						range.MinorTickMarkMappingMode,
                        range.MinorTickMarkOrientation);
				}
			}
		}

		private void CreateTickMarks() {
            LinearRange range = rangeContext.Range as LinearRange;
            LinearScale scale = rangeContext.Scale as LinearScale;

            double majorTickMarkStep = range.MajorTickMarkStep;
            // A NaN step means none was set, so the range supplies a default.
            if (Double.IsNaN(range.MajorTickMarkStep))
            {
                majorTickMarkStep = range.CalculateDefaultStep();
            }

			// Major Tickmarks
            bool renderMajorTickMarks = range.MajorTickMarkVisibility == Visibility.Visible;
            // Hidden ticks get empty arrays, which leaves the canvas with no children after the
            // trimming below.
            majorValues = renderMajorTickMarks ? range.CalculateValueRange(majorTickMarkStep) : new double[] { };
            majorPoints = renderMajorTickMarks ? scale.CalculatePointRange(majorValues) : new Point[] { };

            int majorCount = majorValues.Length;
            UIElementCollection children = majorTickMarks.Children;
			// Removes surplus tick marks from the end until the child count equals the value
			// count. When there are too few, the next loop adds new ones, each with the size
			// handler and the range's template if one is set.
			while (children.Count > majorCount) {
				MajorTickMark p = children[majorCount] as MajorTickMark;
				p.SizeChanged -= new SizeChangedEventHandler(tickMark_SizeChanged);
				children.RemoveAt(children.Count - 1);
			}
			while (children.Count < majorCount) {
				MajorTickMark p = new MajorTickMark();
				p.SizeChanged += new SizeChangedEventHandler(tickMark_SizeChanged);
				if (range.MajorTickMarkTemplate != null) {
					p.Template = range.MajorTickMarkTemplate;
				}
				children.Add(p);
			}

			// Minor TickMarks
            double minorTickMarkStep;
            if (Double.IsNaN(range.MinorTickMarkStep))
            {
                // use the following rule when the minor tick interval is not specified:
                //  minorTickInterval = majorTickInterval / 5 if (majorTickInterval % 5 == 0)
                //                      majorTickInterval / 4 if (majorTickInterval % 2 == 0 && (majorTickInterval / 4) % 2 == 0)
                //                      majorTickInterval / 2 otherwise
                if (majorTickMarkStep % 5 == 0)
                {
                    minorTickMarkStep = majorTickMarkStep / 5;
                }
                else if (majorTickMarkStep % 2 == 0 && (majorTickMarkStep / 4) % 2 == 0)
                {
                    minorTickMarkStep = majorTickMarkStep / 4;
                }
                else
                {
                    minorTickMarkStep = majorTickMarkStep / 2;
                }
            }
            else
            {
                minorTickMarkStep = range.MinorTickMarkStep;
            }
            bool renderMinorTickMarks = range.MinorTickMarkVisibility == Visibility.Visible;
            minorValues = renderMinorTickMarks ? range.CalculateValueRange(minorTickMarkStep, 0, true) : new double[] { };
            minorPoints = renderMinorTickMarks ? scale.CalculatePointRange(minorValues) : new Point[] { };

            int minorCount = minorValues.Length;
			children = minorTickMarks.Children;
			while (children.Count > minorCount) {
				MinorTickMark p = children[minorCount] as MinorTickMark;
				p.SizeChanged -= new SizeChangedEventHandler(tickMark_SizeChanged);
				children.RemoveAt(children.Count - 1);
			}
			while (children.Count < minorCount) {
				MinorTickMark m = new MinorTickMark();
				m.SizeChanged += new SizeChangedEventHandler(tickMark_SizeChanged);
				if (range.MinorTickMarkTemplate != null) {
					m.Template = range.MinorTickMarkTemplate;
				}
				children.Add(m);
			}
		}

		/// <summary>
		/// A tick's actual size feeds its scale and position, so each size change re-places it.
		/// Before its first placement the Tag holds no TickMarkPlot, and a full Draw runs instead.
		/// </summary>
		void tickMark_SizeChanged(object sender, SizeChangedEventArgs e) {
			TickMark tickMark = sender as TickMark;
            if (tickMark != null && tickMark.Tag is TickMarkPlot) {
                // If tick is already positioned, just update location
                PlotTickMark(tickMark, tickMark.Tag as TickMarkPlot);
            } else {
                // Else execute a full rendering
                Draw();
            }
		}

        private void PlotTickMark(TickMark tickMark, TickMarkPlot plot)
        {
            PlotTickMark(tickMark, plot.Point, plot.Size, plot.Offset, plot.Position, plot.Stretch, plot.MappingMode, plot.Orientation);
        }

		private void PlotTickMark(TickMark tickMark, Point point, double size, double offset, RangePosition position, TickMarkStretch stretch,
            RangeMappingMode mappingMode, TickMarkOrientation orientation) {
            // Stored before any adjustment, so a later SizeChanged replays the raw inputs rather
            // than the values scaled below.
            tickMark.Tag = new TickMarkPlot { Point = point, Size = size, Offset = offset, Position = position, Stretch = stretch, MappingMode = mappingMode, Orientation = orientation};

			// Compute the scale and offset
			LinearRange range = rangeContext.Range as LinearRange;
			// UniformToSize keeps the tick at its natural width.
			if (stretch == TickMarkStretch.UniformToSize) { size = tickMark.ActualWidth; }
			
			double rangeSize = range.CalculatedSize;
			// Relative sizes are fractions of the range's calculated size; for example, a size of
			// 0.1 and an offset of 0.05 on a range of 20 become 2 and 1.
			if (mappingMode == RangeMappingMode.RelativeToRangeSize) {
				if (stretch != TickMarkStretch.UniformToSize) { size *= rangeSize; }
				offset *= rangeSize;
			}

			// This is the ratio of wanted to natural width; for example, a size of 10 on a tick 5
			// wide gives 2. A zero width, as before layout, falls back to 1. scaleFactorY is half
			// the tick's height, multiplied by the ratio only for Uniform stretch.
			double scaleFactor = tickMark.ActualWidth == 0 ? 1 : size / tickMark.ActualWidth;
			double scaleFactorY = (stretch == TickMarkStretch.Uniform ? scaleFactor : 1d) * tickMark.ActualHeight / 2;
			double scaleOffset = 0;
			// Scaling transform
			ScaleTransform scaleTransform = new ScaleTransform();
			// Rotate transform
			RotateTransform rotateTransform = new RotateTransform();
			LinearScale scale = rangeContext.Scale as LinearScale;
			bool horizontal = scale.Orientation == Orientation.Horizontal;
			// The full-size shift applies to Outside on a horizontal scale but to Inside on a
			// vertical one. Middle shifts by half the size, and any other position by nothing.
			if (position == (horizontal ? RangePosition.Outside : RangePosition.Inside )) {
				scaleOffset = 1 * size; 
			} else if (position == RangePosition.Middle) {
				scaleOffset = 0.5 * size; 
			}
			// Vertical scales negate the position shift before adding the offset. For example,
			// Middle with size 10 and offset 2 gives -5 + 2 = -3 on a vertical scale and 5 + 2 = 7
			// on a horizontal one.
			double offsetFactor = ((horizontal ? 1 : -1) * scaleOffset + offset);
			// Horizontal ticks are turned 90 degrees one way or the other and moved along X by
			// half their height. Vertical ticks are either left unrotated or turned 180 degrees,
			// and in the turned case the size is added to X and half the height to Y instead of
			// subtracted.
			if (horizontal) {
				if (orientation == TickMarkOrientation.Inverted) {
					point.X = point.X + scaleFactorY;
                    point.Y = point.Y - size+offsetFactor;
					rotateTransform.Angle = 90d;
				} else {
					point.X = point.X - scaleFactorY;
					point.Y = point.Y + offsetFactor;
					rotateTransform.Angle = -90d;
				}
			} else {
				if (orientation == TickMarkOrientation.Inverted) {
					point.X = point.X + offsetFactor;
					point.Y = point.Y - scaleFactorY;
				} else {
					point.X = point.X + offsetFactor + size;
					point.Y = point.Y + scaleFactorY;
					rotateTransform.Angle = 180d;
				}
			}
			// Move to appropriate position
			tickMark.SetValue(Canvas.LeftProperty, point.X);
			tickMark.SetValue(Canvas.TopProperty, point.Y);

			// TRANSFORMS
			// Apply scaling transform
			if (tickMark.ActualWidth > 0) {
				scaleTransform.ScaleX = scaleFactor;
				if (stretch == TickMarkStretch.Uniform) { scaleTransform.ScaleY = scaleFactor; }
			}
			// TransformGroup applies its children in order, so the tick is scaled before it is
			// rotated.
			TransformGroup transform = new TransformGroup();
			transform.Children.Add(scaleTransform);
			transform.Children.Add(rotateTransform);

			tickMark.RenderTransform = transform;
		}
	}
}
