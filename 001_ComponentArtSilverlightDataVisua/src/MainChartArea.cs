/*
 * Hosts a chart's plot area as a Grid. Members is an ordered list of series groups, frames, grid
 * lines and stripes, and its order sets drawing order. Mouse events are forwarded to every member.
 * CreateVisual rebuilds the children once RootSeries, CoordinatesMapping and a usable
 * AvailableSize are set. It adjusts the axis lengths, ensures RootSeries is a member, inserts
 * default frame, lines and stripes that were not supplied, and then builds each visible member's
 * visual. QueueCreateVisual merges repeated requests into one dispatcher call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Linq;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    [ContentProperty("Members")]
    internal class MainChartArea : Grid, IDisposable
    {
        internal Collection<MainChartAreaMember> Members { get; private set; }
        public MainChartArea(ChartAreasManager chartAreasManager)
        {
            this.ChartAreasManager = chartAreasManager;
            Members = new Collection<MainChartAreaMember>();
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            // DefaultCoordinateSystemFrameVisible stays false, so a default frame is only added
            // when it is turned on.
            DefaultGridLinesVisible = true;
            DefaultStripesVisible = true;
        }
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        internal void MembersClear()
        {
            Members.Clear();
        }
        internal void MembersAdd(MainChartAreaMember member)
        {
            // Both adding paths give the member the manager's chart before it joins the list.
            member.InternalySetChart = ChartAreasManager.Chart;
            Members.Add(member);
        }
        internal void MembersInsert(int index, MainChartAreaMember member)
        {
            member.InternalySetChart = ChartAreasManager.Chart;
            Members.Insert(index, member);
        }

        internal void Remove(object obj)
        {
            // Calls DetachAreaMember first. A series is taken out of RootSeries.SubSeries, after
            // being disposed if it is IDisposable, rather than out of Members. RootSeries itself
            // leaves Members with its last series. Objects that are not members are ignored.
            if (obj is MainChartAreaMember)
            {
                var mainChartAreaMember = obj as MainChartAreaMember;
                mainChartAreaMember.DetachAreaMember();
                if (obj is SeriesBase)
                {
                    if (obj is IDisposable)
                    {
                        (obj as IDisposable).Dispose();
                    }
                    RootSeries.SubSeries.Remove(obj as SeriesBase);
                    if (RootSeries.SubSeries.Count == 0)
                        Members.Remove(RootSeries);
                }
                else
                {
                    Members.Remove(obj as MainChartAreaMember);
                }
            }
        }

        internal ChartAreasManager ChartAreasManager { get; private set; }
        internal SeriesGroup RootSeries
        {
            get;
            set;
        }

        internal Size AvailableSize { get; set; }
        internal bool DefaultStripesVisible
        {
            get;
            set;
        }

        internal bool DefaultGridLinesVisible
        {
            get;
            set;
        }
        internal bool DefaultCoordinateSystemFrameVisible { get; set; }

        /// <summary>
        /// These handlers pass the position to every member in list order, whether or not the
        /// member is visible.
        /// </summary>
        internal void OnMouseEnter(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseEnter(position);
            }
        }
        internal void OnMouseLeave(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseLeave(position);
            }
        }
        internal void OnMouseMove(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseMove(position);
            }
        }
        internal void OnMouseLeftButtonDown(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseLeftButtonDown(position);
            }
        }
        internal void OnMouseLeftButtonUp(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseLeftButtonUp(position);
            }
        }
        internal void OnMouseRightButtonDown(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseRightButtonDown(position);
            }
        }
        internal void OnMouseRightButtonUp(Point position)
        {
            foreach (var areaMember in Members)
            {
                areaMember.OnMouseRightButtonUp(position);
            }
        }

        public ChartCoordinatesMapping CoordinatesMapping { get; set; }

        bool isVisualCreationQueued = false;
        internal void QueueCreateVisual()
        {
            // The flag allows only one pending call. CreateVisual clears it at its start, so
            // requests made after that queue again. A direct CreateVisual call does not cancel a
            // call that is already posted.
            if (isVisualCreationQueued)
                return;
            isVisualCreationQueued = true;
            Dispatcher.BeginInvoke(() => CreateVisual());
        }

        internal void CreateVisual()
        {
            isVisualCreationQueued = false;
            // Nothing is drawn while there is no root series or the size is empty, not positive or
            // NaN.
            if (RootSeries == null || AvailableSize.IsEmpty || AvailableSize.Width <= 0 || AvailableSize.Height <= 0
                || double.IsNaN(AvailableSize.Width) || double.IsNaN(AvailableSize.Height))
                return;

            // The whole child list is rebuilt on each pass.
            Children.Clear();
            UseLayoutRounding = true;
            Width = AvailableSize.Width;
            Height = AvailableSize.Height;

            //Set Axis length
            CoordinatesMapping.AdjustAxisLengths();

            // With no data points, nothing but an optional text block is drawn.
            if (RootSeries.HasDataPoints())
            {
                RootSeries.OwningChart.TraceEnter("Creating MainChartArea Visual");
                // The root series group is a member while it has series (Remove drops it with the
                // last one); it goes in first, so the defaults inserted next lie beneath it.
                if (!Members.Contains(RootSeries))
                    MembersInsert(0, RootSeries);
                CreateDefaultContents();

                // Visuals are added in Members order, so members earlier in the list lie
                // underneath.
                foreach (var areaMember in Members)
                {
                    if (areaMember.Visible)
                    {
                        RootSeries.OwningChart.Trace(areaMember.GetType().Name + ".CreateVisual");
                        if (areaMember.Visible)
                        {
                            areaMember.CreateVisual(ChartAreasManager);
                            if (!Children.Contains(areaMember.Visual))
                            {
                                Children.Add(areaMember.Visual);
                            }
                        }
                    }
                    else
                    {
                        if (Children.Contains(areaMember.Visual))
                        {
                            Children.Remove(areaMember.Visual);
                        }
                    }
                }
                RootSeries.OwningChart.TraceExit("Creating MainChartArea Visual");
            }
            else if (RootSeries.AssignedDataSource)
            {
                // Shown only when a data source is assigned but yields no points. It is centered
                // in light gray.
                var tbNoDataPoints = new TextBlock()
                {
                    Foreground = new SolidColorBrush(Colors.LightGray),
                    FontSize = 24,
                    FontWeight = FontWeights.Bold,
                    Text = "",
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                Children.Add(tbNoDataPoints);
            }
        }

        private void CreateDefaultContents()
        {
            // Only visible members count. Any CoordinateLines whose AxisId is not "XAxis" counts
            // as Y lines, and only non-X stripes count.
            bool coordinateSystemFrameExists = false;
            bool xLinesExists = false;
            bool yLinesExists = false;
            bool yStripesExists = false;
            foreach (var areaMember in Members)
            {
                if (areaMember.Visible)
                {
                    if (areaMember is CoordinateSystemFrame)
                    {
                        coordinateSystemFrameExists = true;
                    }
                    if (areaMember is CoordinateLines)
                    {
                        if ((areaMember as CoordinateLines).AxisId == "XAxis")
                            xLinesExists = true;
                        else
                            yLinesExists = true;
                    }
                    if (areaMember is CoordinateStripes)
                    {
                        if ((areaMember as CoordinateStripes).AxisId != "XAxis")
                            yStripesExists = true;
                    }
                }
            }

            // Pie charts get no frame, grid lines or stripes, but the scan still runs first.
            if (ChartAreasManager.Chart is PieChart)
                return;

            if (DefaultCoordinateSystemFrameVisible && !coordinateSystemFrameExists)
            {
                var coordinateSystemFrame = new CoordinateSystemFrame();
                coordinateSystemFrame.CreateVisual(ChartAreasManager);
                // Each default goes in at index 0, so the last one inserted is drawn first. With
                // every default added, the order is even stripes, odd stripes, Y lines, X lines,
                // frame, RootSeries, then the rest. Defaults stay in Members, so later passes find
                // them there (when visible) instead of adding more.
                MembersInsert(0, coordinateSystemFrame);
            }

            if (DefaultGridLinesVisible && !xLinesExists)
            {
                var xCoordinateLines = new CoordinateLines();
                xCoordinateLines.AxisId = "XAxis";
                MembersInsert(0, xCoordinateLines);
            }

            if (DefaultGridLinesVisible && !yLinesExists)
            {
                var yCoordinateLines = new CoordinateLines();
                yCoordinateLines.AxisId = "YAxis";
                MembersInsert(0, yCoordinateLines);
            }

            if (DefaultStripesVisible && !yStripesExists)
            {
                var yCoordinateStripes = new CoordinateStripes();
                yCoordinateStripes.Odd = true;
                yCoordinateStripes.AxisId = "YAxis";
                MembersInsert(0, yCoordinateStripes);
                yCoordinateStripes = new CoordinateStripes();
                yCoordinateStripes.Odd = false;
                yCoordinateStripes.AxisId = "YAxis";
                MembersInsert(0, yCoordinateStripes);
            }
        }

        internal void UpdateVisual()
        {
            // Rebuilds at once, without going through the dispatcher queue.
            CreateVisual();
        }
    }
}
