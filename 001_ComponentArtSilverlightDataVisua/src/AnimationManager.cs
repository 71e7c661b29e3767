using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{

    /// <summary>
    /// The AnimationManager object serializes the execution of concurrent requests
    /// for various Chart-related animations which might overlap. It ensures
    /// that animations are executed in the order of their request, and waits
    /// until postponed elements (such as Axis instances, for example) are fully
    /// initialized before rendering its animation frame. Note that explicitly
    /// scheduled elements are still animated as soon as possible.
    /// </summary>
    internal class AnimationManager : DependencyObject
    {
        #region AnimationItem class
        
        /// <summary>
        /// AnimationItem is a container class for a target, the associated
        /// Animator instance, and the animation duration.
        /// </summary>
        private class AnimationItem
        {
            /// <summary>
            /// The animation target as an object supporting IAnimationProvider
            /// interface
            /// </summary>
            public ComponentArt.Silverlight.DataVisualization.Utils.IAnimationProvider target;


            /// <summary>
            /// The Animator instance to animate the target.
            /// </summary>
            public Animator animator;


            /// <summary>
            /// The animation duration.
            /// </summary>
            public TimeSpan duration;
        }



        #endregion // AnimationItem class
        #region Nested enumerations
        
        /// <summary>
        /// OnLoadAnimationStatus describes the various phases of animations
        /// upon Chart load.
        /// </summary>
        private enum OnLoadAnimationStatus
        {
            /// <summary>
            /// In this status, preparation work necessary for animation has
            /// not been scheduled. This is usually set when the underlying
            /// data collection is modified by the user application.
            /// </summary>
            NotScheduled,


            /// <summary>
            /// In this status preparation work has been scheduled.
            /// </summary>
            Scheduled,


            /// <summary>
            /// The status remains in this value when the preparation work is
            /// completed. The status remains at this value until a modification
            /// is made to the data collection.
            /// </summary>
            Completed
        }

        #endregion // Nested enumerations



        #region Fields

        /// <summary>
        /// An initial animation is in progress
        /// </summary>
        private OnLoadAnimationStatus onLoadAnimationStatus =
            OnLoadAnimationStatus.NotScheduled;


        /// <summary>
        /// Animations are enabled.
        /// </summary>
        private bool animationEnabled;


        /// <summary>
        /// An animation chain has completed and new animations can be rendered.
        /// </summary>
        private bool canAnimate; 


        /// <summary>
        /// The Animator instance already in charge of an animation chain.
        /// </summary>
        private Animator activeAnimator;


        /// <summary>
        /// The Chart instance for ChartAnimator animations.
        /// </summary>
        private ChartBase chart;


        /// <summary>
        /// The Animator instance associated with a Chart instance.
        /// </summary>
        private Animator chartAnimator;
        #endregion // Fields


        #region Properties


        /// <summary>
        /// The Chart is currently in building mode.
        /// </summary>
        internal bool ChartInBuildingMode
        {
            get;
            set;
        }
        #endregion // Properties



        #region Internal methods


        /// <summary>
        /// Processes the ChartAnimator instances associated with a Chart
        /// instance if an initializing animation should take place.
        /// </summary>
        internal void ProcessChartAnimation(ChartBase chart)
        {
            // With animations disabled nothing is scheduled and the on-load status stays
            // NotScheduled, so queued items are never started from here.
            if (animationEnabled == false)
            {
                return;
            }

            // Verify if an initial animation should take place

            if (this.onLoadAnimationStatus == OnLoadAnimationStatus.NotScheduled)
            {
                this.chart = chart;
                this.chartAnimator = chart.ActualAnimator;

                if (chartAnimator != null)
                {
                    // CanAnimate is cleared before the status is set so that queued items cannot
                    // start while the on-load animation is pending.
                    CanAnimate = false;
                    chartAnimator.SetStatus(Animator.AnimationStatus.Initial);
                    onLoadAnimationStatus = OnLoadAnimationStatus.Scheduled;
                    // The handler is added on every scheduling; since scheduling happens only from
                    // NotScheduled, it is attached once per load cycle.
                    chartAnimator.Completed += new EventHandler(ChartAnimatorCompleted);

                    // Animate is deferred to the dispatcher so the current layout pass finishes
                    // before the first frame is rendered.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.chartAnimator.Animate(this.chart.AnimationDuration);
                    });
                }
                else
                {
                    // No 'ChartAnimator' associated as an 'ActualAnimator' with this chart
                    HandleOnLoadAnimationCompleted();
                }
            }
            else if (this.onLoadAnimationStatus == OnLoadAnimationStatus.Completed)
            {
                // Proceed with initial rendering and/or other animations which
                // might have been postponed.
                this.Proceed();
            }
            return;
        }


        private void ChartAnimatorCompleted(object sender, EventArgs e)
        {
            ((Animator)sender).Completed -= ChartAnimatorCompleted;
            // Reactivate animations for Axis instances if axes could be
            // updated while rendering the initial frame.
            this.HandleOnLoadAnimationCompleted(); 
        }


        /// <summary>
        /// Mark the status of load animation to 'animation completed' so as
        /// to start accepting animations only when this animation is complete
        /// and all service updates have been handled and performed.
        /// </summary>
        private void HandleOnLoadAnimationCompleted()
        {
            onLoadAnimationStatus = OnLoadAnimationStatus.Completed;

            // The chart is notified before the queue is touched and before CanAnimate is set, so
            // it can react while animations are still held back.
            this.chart.HandleAnimationOnLoadCompleted();

            // The chart's own queued item is dropped because the load animation has already
            // covered it; only the first such item is removed.
            this.RemoveChartAnimation();            
            // Setting CanAnimate to true runs Proceed, which starts the first remaining queued
            // item.
            CanAnimate = true;
        }


        /// <summary>
        /// Removes the queued animation item whose target is a chart.
        /// </summary>
        private void RemoveChartAnimation()
        {
            int chartIndex = -1;
            for (int i = 0; i < this.animationItems.Count; i++)
            {
                if (animationItems[i].target is ChartBase)
                {
                    chartIndex = i;
                    break;
                }
            }
            if (chartIndex >= 0)
            {
                this.animationItems.RemoveAt(chartIndex);
            }

            return;
        }


        /// <summary>
        /// Gets or sets a value indicating whether animations are enabled.
        /// </summary>
        internal bool AnimationEnabled
        {
            get { return animationEnabled; }
            set
            {
                animationEnabled = value;
                return;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether a new animation target
        /// can be declared, i.e., if the previous animation sequence has
        /// completed. 
        /// </summary>
        internal bool CanAnimate
        {
            get { return this.canAnimate; }
            set 
            { 
                this.canAnimate = value;
                // Setting true starts the next item immediately; setting false only blocks new
                // ones and does not stop a running animation.
                if (canAnimate)
                {
                    this.Proceed();
                }
                return;
            }
        }


        /// <summary>
        /// Extends the end of the animation queue with the specified target. If
        /// an element is already animated in the queue its new end time is adjusted.
        /// </summary> 
        internal void AppendAnimator(IAnimationProvider target, TimeSpan duration)
        {
            if (target == null)
            {
                return;
            }

            bool found = false;
            for (int i = 0; i < this.animationItems.Count; i++)
            {
                // Targets are matched by reference; a repeated request updates the duration in
                // place and keeps the item's original queue position.
                if (this.animationItems[i].target == target)
                {
                    found = true;
                    this.animationItems[i].duration = duration;
                    // The stored animator is cleared so the target's ActualAnimator is looked up
                    // again when the item starts.
                    this.animationItems[i].animator = null;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Animation target is not yet in the animationItems list
                this.animationItems.Add(
                    new AnimationItem()
                    {
                        target = target,
                        duration = duration,
                        animator = null
                    });
            }

            this.Proceed();
            return;
        }


        /// <summary>
        /// Handle the event of animator completing an animation step.
        /// </summary>
        private void AnimatorCompleted(object sender, EventArgs e)
        {
            Animator animator = sender as Animator;
            // The handler is detached so a later run of the same animator does not release the
            // queue a second time.
            animator.Completed -= AnimatorCompleted;

            this.CanAnimate = true;
        }


        /// <summary>
        /// Proceeds by taking the first animation request in the queue.
        /// </summary>
        private void Proceed()
        {
            // Starts at most one item, and only after the load animation completed and while the
            // chart is not being built; otherwise the item stays queued.
            if (CanAnimate && 
                animationItems.Count > 0 &&
                onLoadAnimationStatus == OnLoadAnimationStatus.Completed && 
                !ChartInBuildingMode)
            {
                CanAnimate = false;

                // The queue is first-in first-out; index 0 is the oldest pending request.
                IAnimationProvider target = animationItems[0].target;

                this.activeAnimator = (animationItems[0].animator == null) ?
                    target.ActualAnimator :
                    animationItems[0].animator;

                TimeSpan duration = this.animationItems[0].duration;
                animationItems.RemoveAt(0);
                if (activeAnimator != null)
                {
                    activeAnimator.Completed += this.AnimatorCompleted;
                    activeAnimator.Animate(duration);
                }
                else
                {
                    // A target with no animator is skipped; setting CanAnimate back to true calls
                    // Proceed again, so the next item is taken at once.
                    CanAnimate = true;
                }
            }
            return;
        }


        /// <summary>
        /// A queue containing animations to deal with.
        /// </summary>
        private Collection<AnimationItem> animationItems = 
            new Collection<AnimationItem>(); 


        /// <summary>
        /// Sets the initial status of Animator instances related to an Animator,
        /// IAnimationProvider pair, or reset the Chart's load status if relevant.
        /// </summary>
        internal void SetInitialAnimationState()
        {
            foreach (AnimationItem animationItem in animationItems)
            {
                // The resolved animator is cached in the item, so a later Proceed uses it instead
                // of querying ActualAnimator again.
                if (animationItem.animator == null)
                {
                    animationItem.animator = animationItem.target.ActualAnimator;
                }
                if (animationItem.animator != null)
                {
                    animationItem.animator.SetStatus(Animator.AnimationStatus.Initial);
                }
            }

            return;
        }
        #endregion // Internal methods
    }
}
