/*
 * Hierarchy sources; values start at 1, so a default of 0 matches no member.
 */
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public enum HierarchyOrigin
    {
        UserHierarchy = 1,
        AttributeHierarchy = 2,
        ParentChildHierarchy = 3,
    }
}
