using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Animator for an axis instance
    /// </summary>
    internal class AxisAnimator : CompositeAnimator
    {
        /// <summary>
        /// Animator for the Axis' grid lines
        /// </summary>
        private Animator gridAnimator;

        /// <summary>
        /// Animator for the Axis' stripes
        /// </summary>
        private Animator stripesAnimator;


        /// <summary>
        /// Initializes a new instance of the AxisAnimator class.
        /// </summary>
        public AxisAnimator() : base() { }


        /// <summary>
        /// Gets or sets the Animator instance for grid lines.
        /// </summary>
        public Animator GridAnimator
        {
            get { return gridAnimator; }
            set
            {
                gridAnimator = value;
                // Each assignment appends to the composite, so setting this twice leaves both the
                // old and the new animator among the sub-animators.
                base.Add(gridAnimator);
            }
        }


        /// <summary>
        /// Gets or sets the Animator instance for stripes.
        /// </summary>
        public Animator StripesAnimator
        {
            get { return stripesAnimator; }
            set
            {
                stripesAnimator = value;
                // Each assignment appends to the composite, so replacing the stripes animator
                // keeps the previous one registered as well.
                base.Add(stripesAnimator);
            }
        }


        /// <summary>
        /// Gets or sets the axis instance associated with this animator.
        /// </summary>
        internal Axis Axis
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
            base.SetStatus(status);
        }

    }
}
