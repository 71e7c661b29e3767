/*
 * Defines one grouping level of a DataHierarchy. The base GetLabel returns null for every record,
 * so grouping stops at such a level, and the base adds no implied rules; subclasses override both.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    [ContentProperty("AggregationRules")]
    public class DataHierarchyLevel : DependencyObject
    {
        public DataHierarchyLevel()
        {
        }

        public DataHierarchy Hierarchy { get; set; }

        public virtual object GetLabel(object inputDataItem)
        {
            return null;
        }

        public virtual Collection<DataHierarchyAggregationRule> GetImpliedAggregationRules()
        {
            return null;
        }
    }

    public class DataHierarchyLevelCollection : Collection<DataHierarchyLevel>
    { }
}
