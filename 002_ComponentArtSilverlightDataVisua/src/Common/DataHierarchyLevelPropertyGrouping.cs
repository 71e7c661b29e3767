/*
 * Groups input items by the value of a named property, and that raw value becomes the node label.
 * The reflected property is cached per input type. A GroupingProperty change clears the cached
 * type and invalidates the data set, but only when the level is attached to a hierarchy. The
 * implied aggregation rule keeps the First value of the grouping property.
 */
using System; 
using System.Collections.ObjectModel; 
using System.Reflection; 
using System.Windows; 

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DataHierarchyLevelPropertyGrouping : DataHierarchyLevel
    {
        Type dataType;
        PropertyInfo propertyInfo;

        #region GroupingProperty DEPENDENCY PROPERTY
        public static readonly DependencyProperty GroupingPropertyProperty = DependencyProperty.Register( "GroupingProperty", typeof( string ), typeof( DataHierarchyLevelPropertyGrouping ), new PropertyMetadata( OnGroupingPropertyChanged ) );
        public string GroupingProperty
        {
            get
            {
                return ( string )GetValue( GroupingPropertyProperty );
            }
            set
            {
                SetValue( GroupingPropertyProperty, value );
            }
        }
        private static void OnGroupingPropertyChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            DataHierarchyLevelPropertyGrouping level = ( DataHierarchyLevelPropertyGrouping )o;
            if( level.Hierarchy != null )
            {
                // The cache is cleared only inside this branch, so a change made before the level
                // is attached leaves dataType set; a later item of the same type would then reuse
                // the old propertyInfo.
                level.dataType = null;
                level.Hierarchy.InvalidateDataSet( "OnGroupingPropertyChanged" );
            }
        }
        #endregion /// GroupingProperty PROPERTY

        public override Collection<DataHierarchyAggregationRule> GetImpliedAggregationRules()
        {
            Collection<DataHierarchyAggregationRule> aggregationRules = new Collection<DataHierarchyAggregationRule>();
            aggregationRules.Add( new DataHierarchyAggregationRule() { Rule = AggregationKind.First, PropertyName = GroupingProperty } );
            return aggregationRules;
        }

        public override object GetLabel( object inputDataItem )
        {
            // The lookup runs again whenever the runtime type differs from the last item's type.
            if( inputDataItem.GetType() != dataType )
            {
                dataType = inputDataItem.GetType();
                propertyInfo = dataType.GetProperty( GroupingProperty );
                // The check runs only at lookup time, so a missing property fails on the first
                // item of each new type.
                if( propertyInfo == null ) throw new Exception( "Grouping property '" + GroupingProperty + "' does not exist in '" + dataType.Name + "' type of input data." );
            }
            // The label can be null or of any type, because it is the property value exactly as
            // read.
            object label = propertyInfo.GetValue( inputDataItem, null );
            return label;
        }
    }
}
