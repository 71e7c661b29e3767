namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Represents a collection of TreeMapLevel objects.
    /// </summary>
    public class TreeMapLevelCollection : ObservableCollection<TreeMapLevel>
    {
        /// <summary>
        /// Gets or sets a reference to TreeMap.
        /// </summary>
        internal TreeMap TreeMap { get; set; }

        /// <summary>
        /// Inserts the level and adds it to the level members container of the tree map.
        /// </summary>
        /// <param name="index">Index for insert.</param>
        /// <param name="item">TreeMap Level.</param>
        protected override void InsertItem(int index, TreeMapLevel item)
        {
            // The level is also added to the tree map's container, which presumably lets its
            // bindings and inherited data context work. TreeMap must be set before any insert, or
            // this throws.
            base.InsertItem(index, item);
            this.TreeMap.LevelMembersContainer.Children.Add(item);
        }

        /// <summary>
        /// Removes the level from the level members container of the tree map and from the collection.
        /// </summary>
        /// <param name="index">Index for removing.</param>
        protected override void RemoveItem(int index)
        {
            // Read the item before the base removal, since the index is no longer valid
            // afterwards.
            TreeMapLevel level = this[index];
            this.TreeMap.LevelMembersContainer.Children.Remove(level);
            base.RemoveItem(index);
        }
    }
}
