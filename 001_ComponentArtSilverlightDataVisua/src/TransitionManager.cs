/*
 * Fades a chart in when new data arrives after a drill. BeginDrillDown and BeginDrillUp only
 * record the matching duration. The next set of DataSource passes the data to the chart and, if a
 * duration is pending, animates the chart's Opacity from 0 to 1 over it, raising
 * TransitionCompleted when the animation ends.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Charting;

namespace ComponentArt.Silverlight.DataVisualization.Transitions
{
    /// <summary>
    /// Takes a chart from one level of a drill to the next: the data of the new level, arriving
    /// after BeginDrillDown or BeginDrillUp, is shown fading in over the transition's duration.
    /// </summary>
    internal class TransitionManager
    {
        private readonly ChartBase chart;
        /// <summary>
        /// Null when no drill is waiting, so a set of DataSource with no Begin call before it
        /// changes the data without a fade.
        /// </summary>
        private TimeSpan? pendingDuration;
        private object dataSource;

        internal TransitionManager(ChartBase chart)
        {
            this.chart = chart;
        }

        internal TimeSpan DrillDownTransitionDuration { get; set; }

        internal TimeSpan DrillBackTransitionDuration { get; set; }

        internal event EventHandler TransitionCompleted;

        internal object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                chart.SetDataSource(value);
                if (pendingDuration == null)
                    return;
                DoubleAnimation fade = new DoubleAnimation() { From = 0, To = 1, Duration = new Duration(pendingDuration.Value) };
                // Cleared before the animation starts, so only the first data set after a Begin
                // call fades.
                pendingDuration = null;
                Storyboard.SetTarget(fade, chart);
                Storyboard.SetTargetProperty(fade, new PropertyPath("Opacity"));
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(fade);
                storyboard.Completed += (sender, e) =>
                {
                    if (TransitionCompleted != null)
                        TransitionCompleted(this, EventArgs.Empty);
                };
                storyboard.Begin();
            }
        }

        internal void BeginDrillDown(object drillTarget)
        {
            pendingDuration = DrillDownTransitionDuration;
        }

        internal void BeginDrillUp()
        {
            BeginDrillUp(1);
        }

        /// <summary>
        /// Every drill up uses DrillBackTransitionDuration whatever the step count; a second Begin
        /// call before the data arrives replaces the pending duration.
        /// </summary>
        internal void BeginDrillUp(int numberOfStepsBack)
        {
            pendingDuration = DrillBackTransitionDuration;
        }
    }
}
