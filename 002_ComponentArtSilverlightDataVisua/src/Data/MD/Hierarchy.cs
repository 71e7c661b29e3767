using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// This class is based on Microsoft Adomd schema for Hierarchy. Please consult with http://msdn.microsoft.com/en-us/library/ms126128.aspx
    /// for the complete text of definition
    /// </summary>
    public class Hierarchy:IUniqueMember
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public Hierarchy()
        {
            // Starts as an empty list so callers can add levels without a null check, though the
            // setter allows the list to be replaced or set to null.
            Levels = new List<Level>();
        }

        /// <summary>
        /// The name of the hierarchy.
        /// </summary>
        public string Name
        {
            get;set;
        }
        /// <summary>
        /// The friendly name of the hierarchy.
        /// </summary>
        public string Caption
        {
            get;set;
        }

        /// <summary>
        /// The unique name of the hierarchy.
        /// </summary>
        public string UniqueName
        {
            get;set;
        }

        /// <summary>
        /// The name of the display folder to which the hierarchy belongs. If the hierarchy does not have HierarchyOrigin as StandardHierarchy or MeasuresHierarchy,
        /// DisplayFolder will be an empty string.
        /// </summary>
        public string DisplayFolder
        {
            // Per the summary above, this is an empty string rather than null for hierarchies that
            // are not standard or measures hierarchies.
            get;set;
        }
        /// <summary>
        /// A user-friendly description of the hierarchy (if available)
        /// </summary>
        public string Description
        {
            get;set;
        }

        /// <summary>
        /// The type of hierarchy.
        /// </summary>
        public HierarchyOrigin HierarchyOrigin
        {
            get;set;
        }

        /// <summary>
        /// The name of the default member of the hierarchy.
        /// </summary>
        public string DefaultMember
        {
            get;set;
        }

        /// <summary>
        /// The dimension where this hierarchy belongs to
        /// </summary>
        public Dimension ParentDimension
        {
            // Not set by this class; whoever builds the model must assign it, otherwise it stays
            // null.
            get;
            set;
        }
        /// <summary>
        /// The levels in a hierarchy.
        /// </summary>
        public List<Level> Levels
        {
            get;set;
        }
    }
}
