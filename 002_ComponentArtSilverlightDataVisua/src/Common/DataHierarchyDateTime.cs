/*
 * Builds a data hierarchy whose trailing levels group items by calendar period, one level per time
 * unit flag set in TimeContext.Levels. InvalidateLevels rebuilds those time levels and then
 * expands the tree down to the nodes of the selected TimeUnit, collapsing those nodes.
 * OnFrontierCreated gives each output node an X range from its time label and merges neighbouring
 * output items that have equal time labels. The nodeMemberInfo field is set in OnFrontierCreated
 * and read by JoinDataItems, so joins can only run after OnFrontierCreated has read the first
 * item's type.
 */
using System; 
using System.Collections.ObjectModel; 
using System.Reflection; 
using System.Windows; 

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DataHierarchyDateTime : DataHierarchy
    {
        /// <summary>
        /// The reflected "Node" property, taken from the type of the first output item and reused
        /// for every item, so all output items are expected to share that type.
        /// </summary>
        PropertyInfo nodeMemberInfo;

        /// <summary>
        /// Always false; OnFrontierCreated instead sets each node's XMinimum and XMaximum from its
        /// time label.
        /// </summary>
        public override bool UseNodeWidthForPositioning
        {
            get
            {
                return false;
            }
        }

        #region TimeUnit DEPENDENCY PROPERTY
        public static readonly DependencyProperty TimeUnitProperty = DependencyProperty.Register( "TimeUnit", typeof( TimeUnit ), typeof( DataHierarchyDateTime ), new PropertyMetadata( OnTimeUnitChanged ) );
        public TimeUnit TimeUnit
        {
            get
            {
                return ( TimeUnit )GetValue( TimeUnitProperty );
            }
            set
            {
                SetValue( TimeUnitProperty, value );
            }
        }
        /// <summary>
        /// The new value is copied into TimeContext.Levels before InvalidateLevels, because
        /// InvalidateLevels reads TimeContext.Levels to choose which time levels to build.
        /// </summary>
        private static void OnTimeUnitChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            DataHierarchyDateTime hierarchy = ( DataHierarchyDateTime )o;
            hierarchy.TimeContext.Levels = ( TimeUnit )e.NewValue;
            hierarchy.InvalidateLevels();
            hierarchy.InvalidateDataSet( "TimeUnitChanged" );
        }
        #endregion /// TimeUnit DEPENDENCY PROPERTY

        #region DatePropertyName DEPENDENCY PROPERTY
        public static readonly DependencyProperty DatePropertyNameProperty = DependencyProperty.Register( "DatePropertyName", typeof( string ), typeof( DataHierarchyDateTime ), new PropertyMetadata( OnDatePropertyNameChanged ) );
        public string DatePropertyName
        {
            get
            {
                return ( string )GetValue( DatePropertyNameProperty );
            }
            set
            {
                SetValue( DatePropertyNameProperty, value );
            }
        }
        private static void OnDatePropertyNameChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            DataHierarchyDateTime thisHierarchy = o as DataHierarchyDateTime;
            // Time levels without their own DatePropertyName read this one, so their cached item
            // type is reset.
            foreach( DataHierarchyLevel level in thisHierarchy.Levels )
            {
                DataHierarchyLevelDateTime timeLevel = level as DataHierarchyLevelDateTime;
                if( timeLevel != null ) timeLevel.itemType = null;
            }
        }
        #endregion /// DatePropertyName PROPERTY

        /// <summary>
        /// Extends the base rules so that aggregated items also carry a DatePropertyName value,
        /// using AggregationKind.First.
        /// </summary>
        public override Collection<DataHierarchyAggregationRule> GetImpliedAggregationRules()
        {
            Collection<DataHierarchyAggregationRule> aggregationRules = base.GetImpliedAggregationRules();
            aggregationRules.Add( new DataHierarchyAggregationRule() { PropertyName = DatePropertyName, Rule = AggregationKind.First } );
            return aggregationRules;
        }


        public override void PrepareLevels()
        {
            base.PrepareLevels();
            // Make sure time levels are at the end of the Levels collection:
            DataHierarchyLevelCollection timeLevels = new DataHierarchyLevelCollection();
            // Removal happens in a separate pass so that Levels is not changed while it is being
            // enumerated; for example [T1, A, T2] becomes [A, T1, T2], keeping the time levels in
            // their relative order.
            foreach( DataHierarchyLevel level in Levels )
            {
                DataHierarchyLevelDateTime timeLevel = level as DataHierarchyLevelDateTime;
                if( timeLevel != null ) timeLevels.Add( timeLevel );
            }
            foreach( DataHierarchyLevelDateTime timeLevel in timeLevels )
            {
                Levels.Remove( timeLevel );
            }
            foreach( DataHierarchyLevelDateTime timeLevel in timeLevels )
            {
                Levels.Add( timeLevel );
            }
        }

        /// <summary>
        /// The array fixes the order of the rebuilt levels from coarsest to finest; for example,
        /// flags Year|Month give a Year level followed by a Month level, whatever order the flags
        /// were combined in.
        /// </summary>
        public override void InvalidateLevels()
        {
            TimeUnit[] timeUnits = new TimeUnit[] { 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Decade, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Year, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Quarter, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Month, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Week, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Day, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Hour, 
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Minute,
                ComponentArt.Silverlight.DataVisualization.Common.TimeUnit.Second 
            };

            if( Levels == null )
            {
                Levels = new DataHierarchyLevelCollection();
            }
            else
            {
                // Only a run of time levels at the end is stripped; PrepareLevels keeps time
                // levels there, so non-time levels survive the rebuild.
                while( ( Levels.Count > 0 ) && ( Levels[ Levels.Count - 1 ] is DataHierarchyLevelDateTime ) )
                {
                    Levels.RemoveAt( Levels.Count - 1 );
                }
            }

            TimeUnit units = TimeContext.Levels;
            foreach( TimeUnit unit in timeUnits )
            {
                // TimeUnit is treated as bit flags, and each set flag adds one level.
                if( ( units & unit ) != 0 )
                {
                    DataHierarchyLevelDateTime level = new DataHierarchyLevelDateTime() { Hierarchy = this, TimeUnit = unit };
                    Levels.Add( level );
                }
            }

            CollapseAtCurrentTimeLevel( Root );
        }

        /// <summary>
        /// Recursively expands each node from the given one downward, stopping at the first node
        /// whose TimeNode label has the hierarchy's TimeUnit; that node is collapsed and its
        /// subtree is left as it is. With TimeUnit Unspecified, no node is touched.
        /// </summary>
        private void CollapseAtCurrentTimeLevel( DataHierarchyNode node )
        {
            if( TimeUnit == TimeUnit.Unspecified ) return;
            TimeNode timeNode = node.Label as TimeNode;
            if( ( timeNode != null ) && ( timeNode.TimeUnit == TimeUnit ) )
            {
                node.Expanded = false;
                return;
            }
            node.Expanded = true;
            for( int i = 0; i < node.Children.Count; i++ )
            {
                CollapseAtCurrentTimeLevel( node.Children[ i ] );
            }
        }


        /// <summary>
        /// Output items arrive in order; index i-1 is recorded whenever item i has the same time
        /// label as item i-1. For example, labels [Jan, Feb, Feb, Mar] give splitItems [1], and
        /// items 1 and 2 become one joined item, leaving three items.
        /// </summary>
        public override void OnFrontierCreated( Collection<object> outputDataSet )
        {
            // A null or empty set is left unchanged.
            if( outputDataSet == null || outputDataSet.Count == 0 ) return;

            DataHierarchyNode lastNode = null;

            Collection<int> splitItems = new Collection<int>();

            nodeMemberInfo = outputDataSet[ 0 ].GetType().GetProperty( "Node" );
            for( int i = 0; i < outputDataSet.Count; i++ )
            {
                object outputDataItem = outputDataSet[ i ];
                DataHierarchyNode node = nodeMemberInfo.GetValue( outputDataItem, null ) as DataHierarchyNode;
                TimeNode timeNode = node.Label as TimeNode;
                if( lastNode != null )
                {
                    TimeNode prevTimeNode = lastNode.Label as TimeNode;
                    if( timeNode.Equals( prevTimeNode ) )
                    {
                        splitItems.Add( i - 1 );
                    }
                }
                node.XMinimum = timeNode.Start;
                node.XMaximum = timeNode.End;
                lastNode = node;
            }

            if( splitItems.Count > 0 )
            {
                // Merging runs from the last recorded index backward so that earlier indices still
                // point at the right items. For example, [A, A, A] gives [0, 1]: first 1 and 2 are
                // joined, then 0 and that joined item, leaving one item.
                for( int si = splitItems.Count - 1; si >= 0; si-- )
                {
                    int splitAtIndex = splitItems[ si ];
                    object joinedOutputDataItem = JoinDataItems( outputDataSet[ splitAtIndex ], outputDataSet[ splitAtIndex + 1 ] );
                    // Removing twice at the same index drops both neighbours, since the second
                    // item shifts down after the first removal.
                    outputDataSet.RemoveAt( splitAtIndex );
                    outputDataSet.RemoveAt( splitAtIndex );
                    outputDataSet.Insert( splitAtIndex, joinedOutputDataItem );
                }
            }
        }

        /// <summary>
        /// Builds a new node with item1's label, parent and expanded state, holding the children
        /// and input data of both nodes in order. Its X range comes from node1's label, which
        /// equals node2's. AggregateNode then produces the replacement output item.
        /// </summary>
        private object JoinDataItems( object item1, object item2 )
        {
            DataHierarchyNode node1 = nodeMemberInfo.GetValue( item1, null ) as DataHierarchyNode;
            DataHierarchyNode node2 = nodeMemberInfo.GetValue( item2, null ) as DataHierarchyNode;

            DataHierarchyNode joinedNode = new DataHierarchyNode() { Label = node1.Label, Parent = node1.Parent, Expanded = node1.Expanded };
            for( int i = 0; i < node1.Children.Count; i++ ) joinedNode.Children.Add( node1.Children[ i ] );
            for( int i = 0; i < node2.Children.Count; i++ ) joinedNode.Children.Add( node2.Children[ i ] );
            for( int i = 0; i < node1.InputDataCollection.Count; i++ ) joinedNode.InputDataCollection.Add( node1.InputDataCollection[ i ] );
            for( int i = 0; i < node2.InputDataCollection.Count; i++ ) joinedNode.InputDataCollection.Add( node2.InputDataCollection[ i ] );
            joinedNode.XMinimum = ( node1.Label as TimeNode ).Start;
            joinedNode.XMaximum = ( node1.Label as TimeNode ).End;

            object joinedOutputDataItem = AggregateNode( joinedNode );
            return joinedOutputDataItem;
        }
    }
}
