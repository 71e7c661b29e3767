using System;
using System.Collections.ObjectModel;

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

    public class FilterCollection : ObservableCollection<Filter>
    {
    }

    /// <summary>
    /// How a filter item treats its member: Match and Inclusive keep it, NotMatch and Exclusive
    /// leave it out, Excluded (a member whose children are filtered one by one) does neither.
    /// </summary>
    public enum MemberFilterType
    {
        Inclusive,
        Exclusive,
        Excluded,
        Match = Inclusive,
        NotMatch = Exclusive
    }

    public class MemberFilterItem
    {
        public Member Member { get; set; }

        public MemberFilterType FilterType { get; set; }
    }
}
