using System;
using System.Windows;
using System.Windows.Threading;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Animator for a chart instance.
    /// </summary>
    public class ChartAnimator : CompositeAnimator
    {
        /// <summary>
        /// Initializes a new instance of the ChartAnimator class.
        /// </summary>
        public ChartAnimator()
            : base()
        {
        }


        /// <summary>
        /// Gets or sets animator for coordinate systems.
        /// </summary>
        public Animator CoordinateSystemAnimator
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets animator for update of series data.
        /// </summary>
        public Animator SeriesAnimator
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the chart instance associated with this animator.
        /// </summary>
        internal ChartBase Chart
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets begin time for coordinate systems animation.
        /// </summary>
        public TimeSpan CoordinateSystemBeginTime
        {
            get; 
            set; 
        }


        /// <summary>
        /// Gets or sets begin time for series animation.
        /// </summary>
        public TimeSpan SeriesBeginTime
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets animation duration for coordinate systems animation.
        /// </summary>
        public TimeSpan CoordinateSystemAnimationDuration
        {
            get; 
            set; 
        }


        /// <summary>
        /// Gets or sets animation duration for series animation.
        /// </summary>
        public TimeSpan SeriesAnimationDuration
        {
            get; 
            set; 
        }


        /// <summary>
        /// Sets to the given status.
        /// </summary>
        /// <param name="status">Target status</param>
        public override void SetStatus(AnimationStatus status)
        {
            if (Chart == null)
            {
                return;
            }

            // The sub-animator list is rebuilt only when entering the Initial status; other
            // statuses reuse whatever was registered at that point.
            if (status == AnimationStatus.Initial)
            {
                ///
                /// For background animators, we hypotheses that their animation
                /// is coordinated with the charting framework, so
                /// that they can directly set their animation status without any
                /// impact on animations of underlying elements.
                /// 
                ///   (1) CoordinateSystemAnimator is responsible for animation of chart grids,
                ///       axis lines, legends, etc.
                ///       
                ///   (2) SeriesAnimator is responsible for animation of Series visual 
                ///       tree elements: shapes, labels, highlighting marks, etc.
                ///       
                /// Those animations are executed by context-specific SeriesModels
                /// and ChartModels, because they are aware of all associated visual
                /// states and the possible management of delayed rendering.


                this.subAnimators.Clear();
                if (CoordinateSystemAnimator != null)
                {
                    this.Add(CoordinateSystemAnimator);
                }


                if (this.SeriesAnimator != null)
                {
                    // Added after the coordinate system animator, so the composite holds the
                    // coordinate system first and the series second.
                    this.Add(this.SeriesAnimator);

                    // The series animator is retargeted to the chart's current root series visual
                    // each time the Initial status is set, so a rebuilt series tree is picked up.
                    this.SeriesAnimator.TargetObject = Chart.RootSeries.MainVisual;
                }
            }

            // Reached only with a non-null Chart; without a chart the status change is ignored
            // entirely, including for the base composite.
            base.SetStatus(status);
        }
    }
}
