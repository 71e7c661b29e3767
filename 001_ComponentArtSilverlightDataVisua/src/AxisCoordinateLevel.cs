using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Reflection;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
	/// <summary>
	/// Lays out the labels of one coordinate level on a canvas. A level is reported as not fitting
	/// when two neighbouring labels overlap.
	/// </summary>
	class AxisCoordinateLevel
	{
		/// <summary>
		/// Gets/sets the level's index.
		/// </summary>
		internal int LevelIndex { get; set; }

		/// <summary>
		/// Immediately populates local canvas, measures, evaluates, decides whether results could fit, and eventually
		/// moves the canvas elements appropriately.
		/// </summary>
		/// <param name="breakIfOverlapping">If true, axisCoordinate elements are not positioned if they overlap, and method returns false. It is useful for detecting when
		/// it is impossible to display axisCoordinate elements inside the limit.</param>
		internal bool PopulateCanvas(Canvas localCanvas, AxisCoordinates axisCoordinates, Coordinates coordinates, bool breakIfOverlapping, string mergingPropertyName)
		{
			Collection<AxisCoordinateLabel> labels = new Collection<AxisCoordinateLabel>();
			Collection<double> positions = new Collection<double>(); // logical axis designation.
			PropertyInfo property = null;
			double maximumWidth = 0;
			double maximumHeight = 0;
			// Clearing at the start means each call rebuilds the canvas from nothing.
			localCanvas.Children.Clear();

			double elementMargin = axisCoordinates.LabelMargin;
			double elementGap = axisCoordinates.LabelGap;

			double previousOccupationStart = double.NaN, previousOccupationEnd = double.NaN;

			var cc = coordinates.GetCoordinateValues(LevelIndex);			
			// An empty level returns false, the same result as an overlap, so callers cannot tell
			// the two apart.
			if (cc == null || cc.Count == 0)
				return false;
			AxisCoordinatesMapping m = axisCoordinates.AxisMapping;
			Collection<object> data = new Collection<object>();
			for (int i = 0; i < cc.Count; i++)
			{
				double logicalPosition = coordinates.LogicalLabelReferenceValue(cc[i]);
				// Coordinates outside the visible logical range get no label at all.
				if (m.ActualLogicalMinValue <= logicalPosition && logicalPosition <= m.ActualLogicalMaxValue)
				{
					AxisCoordinateLabel axisCoordinateLabel = new AxisCoordinateLabel(cc[i], axisCoordinates, localCanvas);
					if (property == null && !string.IsNullOrEmpty(mergingPropertyName) && axisCoordinateLabel.Visual != null
						&& axisCoordinateLabel.Visual.DataContext != null)
					{
						var type = axisCoordinateLabel.Visual.DataContext.GetType();
						// The merge property is looked up once, from the first label's DataContext
						// type. Later labels are assumed to share that type.
						property = type.GetProperty(mergingPropertyName);
					}

					bool merge = false;

					if (property != null && labels.Count > 0)
					{
						var last = labels[labels.Count - 1];
						var lastvalue = property.GetValue(last.Visual.DataContext, null);
						var newvalue = property.GetValue(axisCoordinateLabel.Visual.DataContext, null);
						// A merged label is dropped, and the kept label is centred between the
						// start of the first run's data and the end of this coordinate.
						if (object.Equals(lastvalue, newvalue))
						{
							merge = true;
							// data holds only the first value of each run, so a run of three equal
							// labels spans from the first value to the third.
							positions[positions.Count - 1] = (m.Data2Logical(data[data.Count - 1], 0) + m.Data2Logical(cc[i].Value, 1)) * 0.5;
							Utils.Detach(axisCoordinateLabel.Visual);
						}
					}

					if (!merge)
					{
						logicalPosition = coordinates.LogicalLabelReferenceValue(cc[i]);
						positions.Add(logicalPosition);
						labels.Add(axisCoordinateLabel);
						data.Add(cc[i].Value);

						axisCoordinateLabel.Rotate(axisCoordinates.Angle);

						var b = axisCoordinateLabel.GetEnclosingRect();
						maximumWidth = Math.Max(maximumWidth, b.Width);
						maximumHeight = Math.Max(maximumHeight, b.Height);

						if (breakIfOverlapping)
						{
							if (axisCoordinates.AxisStackPanel.Position != AxisPosition.Bottom)
								m.Logical2Device(logicalPosition, 1);
							else
								m.Logical2Device(logicalPosition, 0);

							// The occupied interval starts at the label's device position and
							// extends one way by its rotated width.
							var actualDevicePosition = axisCoordinates.AxisMapping.Logical2Device(logicalPosition, 1);

							// Actual occupied width depends on how much the rotated label occupies.

							var occupiedEnd = actualDevicePosition + axisCoordinateLabel.OccupiedAxisWidth(axisCoordinates.AxisStackPanel.Position == AxisPosition.Top
								|| axisCoordinates.AxisStackPanel.Position == AxisPosition.Bottom);

							var overlapLength = Math.Min(previousOccupationEnd, occupiedEnd) - Math.Max(previousOccupationStart, actualDevicePosition);
							// Labels count as overlapping when the gap between intervals is less
							// than LabelGap, so touching labels fail whenever the gap is positive.
							// The first label has NaN bounds and is never rejected.
							if (overlapLength > -elementGap && !double.IsNaN(previousOccupationStart))
							{
								// On overlap the canvas is emptied so nothing stays partly laid
								// out.
								localCanvas.Children.Clear();
								return false;
							}


							previousOccupationStart = actualDevicePosition;
							previousOccupationEnd = occupiedEnd;
						}

					}

				}
			}

			// Have to rescale canvas, make it wide enough for the text

			if (m.IsHorizontal)
			{
				// The cross-axis size is the largest rotated label plus the margin, and the
				// along-axis size matches the mapping's target length.
				localCanvas.Height = maximumHeight + elementMargin;
				localCanvas.Width = m.TargetLength;
			}
			else
			{
				localCanvas.Width = maximumWidth + elementMargin;
				localCanvas.Height = m.TargetLength;
			}

			for (int j = 0; j < labels.Count; j++)
			{
				var label = labels[j];
				var logicalPosition = positions[j];
				switch (axisCoordinates.AxisStackPanel.Position)
				{
					case AxisPosition.Left:
						// Left labels are right-aligned at maximumWidth, so the margin lies on the
						// axis side of the canvas.
						label.MoveToTheLeftOf(new Point(maximumWidth, m.Logical2Device(logicalPosition, m.Depth)));
						break;
					case AxisPosition.Right:
						label.MoveToTheRightOf(new Point(elementMargin, m.Logical2Device(logicalPosition, m.Depth)));
						break;
					case AxisPosition.Top:
						label.MoveAbove(new Point(m.Logical2Device(logicalPosition, m.Depth), maximumHeight));
						break;
					case AxisPosition.Bottom:
						label.MoveBelow(new Point(m.Logical2Device(logicalPosition, 0), elementMargin));
						break;
				}
			}

			return true;
		}

		private double LogicalLabelReferenceValue(Coordinates coordinates, Coordinate coord)
		{
			// Returns the logical scale reference value for the actual coordinate. This is used to position labels
			// in the axis, such that they don't overlap. Axis positions are computed from the axis logical mapping, which
			// is a list of doubles. For datetime coordinates, which are intervals, it is useful to use the middle of the interval 
			// as a calculation reference.

			var dcoord = coordinates as DateTimeCoordinates;
			// Below the Day level the value is mapped as a point; from Day upward the interval's
			// midpoint is used.
			if (dcoord != null && dcoord.ActualDateLevel < DateTimeLevel.Day)
				return coordinates.Axis.AxisMapping.Data2Logical(coord.Value);
			else
				return 0.5 * (coordinates.Axis.AxisMapping.Data2Logical(coord.Value, 0) + coordinates.Axis.AxisMapping.Data2Logical(coord.Value, 1));
		}
	}
}
