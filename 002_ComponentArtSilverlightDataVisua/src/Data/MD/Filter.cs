using System;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// A filter on the members of one hierarchy.
    /// </summary>
    public abstract class Filter
    {
        public Hierarchy Hierarchy { get; set; }

        public event EventHandler FilterChanged;

        protected void OnFilterChanged()
        {
            if (FilterChanged != null)
                FilterChanged(this, EventArgs.Empty);
        }
    }
}
